/*
 * Gives a read-only typed view over rows that the base reader pulls from an IDataReader for a
 * persistence object. Each property converts one positional field to a string, using the same slot
 * order 0 to 5 as CustomersPersistenceObject.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using Braritor.HyperDAL;
using Microsoft.VisualBasic.CompilerServices;

namespace VB
{
    public class CustomersReader : PersistenceReader
    {
        public CustomersReader(ref PersistenceObject persistenceObject, ref IDataReader reader, int count) : base(persistenceObject, reader, count)
        {
        }
        /// <summary>
        /// Works like the first constructor but also hands the base a collection of attributes to
        /// retrieve. The ref arguments are passed on by value, so the base cannot reassign the
        /// caller's variables.
        /// </summary>
        public CustomersReader(ref PersistenceObject persistenceObject, ref IDataReader reader, int count, ref StringCollection retrieveAttributes) : base(persistenceObject, reader, count, retrieveAttributes)
        {
        }
        public string CustomerID
        {
            get { return System.Convert.ToString(base[0]); }
        }
        public string ContactName
        {
            get { return System.Convert.ToString(base[1]); }
        }
        public string ContactTitle
        {
            get { return System.Convert.ToString(base[2]); }
        }
        public string Address
        {
            get { return System.Convert.ToString(base[3]); }
        }
        public string PostalCode
        {
            get { return System.Convert.ToString(base[4]); }
        }
        public string Phone
        {
            get { return System.Convert.ToString(base[5]); }
        }
    }
}
