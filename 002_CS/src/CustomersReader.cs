/*
 * Gives typed, read-only access to customer rows from an IDataReader by wrapping the base reader's
 * positional indexer. The slot order matches CustomersPersistenceObject, so one position means the
 * same column in both classes.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Braritor.HyperDAL;

namespace CS
{
	public class CustomersReader : PersistenceReader
	{
		#region Constructors

		public CustomersReader(PersistenceObject persistenceObject, IDataReader reader, int count) : base(persistenceObject, reader, count) {}
		/// <summary>
		/// This overload passes a StringCollection of retrieve attributes to the base reader along
		/// with the object, reader and count.
		/// </summary>
		public CustomersReader(PersistenceObject persistenceObject, IDataReader reader, int count, StringCollection retrieveAttributes) : base(persistenceObject, reader, count, retrieveAttributes) {}
		#endregion

		#region Properties

		public String CustomerID
		{
			// Position 0 must agree with the column order the base reader fills. Convert.ToString
			// turns a null value into an empty string rather than null.
			get {return Convert.ToString(base[0]); }
		}
		
		public String ContactName
		{
			get {return Convert.ToString(base[1]); }
		}
		
		public String ContactTitle
		{
			get {return Convert.ToString(base[2]); }
		}
		
		public String Address
		{
			get {return Convert.ToString(base[3]); }
		}
		
		public String PostalCode
		{
			get {return Convert.ToString(base[4]); }
		}
		
		public String Phone
		{
			get {return Convert.ToString(base[5]); }
		}
		
		#endregion
	}
}
