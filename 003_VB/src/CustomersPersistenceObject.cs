/*
 * Wraps the base persistence object as a typed record for the Customers table. The constructor
 * passes the table name to the base. Each string property reads or writes one slot of the base
 * indexer by fixed position, so positions 0 to 5 must match the column order the base uses.
 */
using System;
using Braritor.HyperDAL;
using Microsoft.VisualBasic.CompilerServices;

namespace VB
{
    public class CustomersPersistenceObject : PersistenceObject
    {
        public const string TABLE_NAME = "Customers";
        public CustomersPersistenceObject() : base(TABLE_NAME)
        {
        }
        /// <summary>
        /// Getters pass the slot through Convert.ToString, so a null slot comes back as an empty
        /// string rather than null.
        /// </summary>
        public string CustomerID
        {
            get { return System.Convert.ToString(base[0]); }
            set { base[0] = value; }
        }
        public string ContactName
        {
            get { return System.Convert.ToString(base[1]); }
            set { base[1] = value; }
        }
        public string ContactTitle
        {
            get { return System.Convert.ToString(base[2]); }
            set { base[2] = value; }
        }
        public string Address
        {
            get { return System.Convert.ToString(base[3]); }
            set { base[3] = value; }
        }
        public string PostalCode
        {
            get { return System.Convert.ToString(base[4]); }
            set { base[4] = value; }
        }
        public string Phone
        {
            get { return System.Convert.ToString(base[5]); }
            set { base[5] = value; }
        }
    }
}
