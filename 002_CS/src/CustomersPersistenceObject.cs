/*
 * Maps the "Customers" table onto the base persistence object and exposes six string properties,
 * each reading and writing a fixed slot of the base indexer. Getters pass values through
 * Convert.ToString, so a null slot reads as an empty string.
 */
using System;
using Braritor.HyperDAL;

namespace CS
{
	public class CustomersPersistenceObject : PersistenceObject
	{
		#region Constructors

		public CustomersPersistenceObject() : base(CustomersPersistenceObject.TABLE_NAME) {}

		#endregion

		#region Properties

		public String CustomerID
		{
			// Slots 0 to 5 follow the property order here, and CustomersReader reads the same
			// positions, so reordering columns means changing both classes.
			get {return Convert.ToString(base[0]); }
			set {base[0] = value; }
		}
		
		public String ContactName
		{
			get {return Convert.ToString(base[1]); }
			set {base[1] = value; }
		}
		
		public String ContactTitle
		{
			get {return Convert.ToString(base[2]); }
			set {base[2] = value; }
		}
		
		public String Address
		{
			get {return Convert.ToString(base[3]); }
			set {base[3] = value; }
		}
		
		public String PostalCode
		{
			get {return Convert.ToString(base[4]); }
			set {base[4] = value; }
		}
		
		public String Phone
		{
			get {return Convert.ToString(base[5]); }
			set {base[5] = value; }
		}
		
		#endregion

		#region  Const Members
		/// <summary>
		/// This is a mutable static rather than a const, so assigning it changes the table name for
		/// every object constructed afterwards.
		/// </summary>
		public static String TABLE_NAME = "Customers";
		#endregion
	}
}
