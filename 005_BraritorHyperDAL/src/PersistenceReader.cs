/*
 * Walks an IDataReader forward one row at a time and loads each row into a single shared
 * PersistenceObject, so the object's values are those of the current row. Callers call Next before
 * reading any value; Next reports whether a row was loaded, and after the last row it marks the
 * object New. The indexers and AttributeCount read through the PersistenceObject, not the reader.
 * Close or Dispose closes the reader and detaches the object, after which every read returns null
 * or zero.
 */
using System;
using System.Data;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	public  class PersistenceReader : MarshalByRefObject, System.IDisposable
	{
		public PersistenceReader(PersistenceObject persistenceObject, IDataReader reader, int count)
		{
			// _hasRow has three states: -1 before the first Next or after Close, 1 while on a row,
			// and 0 once the reader has no more rows.
			_hasRow = -1;
			_reader = reader;
			_count = count;
			_persistenceObject = persistenceObject;
			// This form gives LoadFromReader an empty list of retrieve attributes instead of one
			// supplied by the caller.
			_retrieveAttributes = new StringCollection();
		}

		public PersistenceReader(PersistenceObject persistenceObject, IDataReader reader, int count, StringCollection retrieveAttributes)
		{
			_hasRow = -1;
			_reader = reader;
			_count = count;
			_persistenceObject = persistenceObject;
			_retrieveAttributes = retrieveAttributes;
		}

		public bool HasRow
		{
			get { return (_hasRow == 1); }
		}

		public PersistenceObject PersistenceObject
		{
			get { return _persistenceObject; }
		}

		public int AttributeCount
		{
			get
			{
				if (_persistenceObject != null)
				{
					return _persistenceObject.ClassMap.Columns.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		public int RecordCount
		{
			get { return _count; }
		}

		public object this[int index]
		{
			get
			{
				if (_persistenceObject != null)
				{
					return _persistenceObject[index];
				}
				else
				{
					return null;
				}
			}
		}

		public object this[string name]
		{
			get
			{
				if (_persistenceObject != null)
				{
					return _persistenceObject[name];
				}
				else
				{
					return null;
				}
			}
		}

		public StringCollection RetrieveAttributes
		{
			get { return _retrieveAttributes; }
		}

		public bool Next()
		{
			// Once the reader is exhausted, Next returns false without reading again, so the
			// object keeps the New state set at the end.
			if (_hasRow == 0)
			{
				return false;
			}

			if (_persistenceObject != null)
			{
				if (_reader != null)
				{
					if (_reader.Read() == true)
					{
						_hasRow = 1;
						_persistenceObject.ClassMap.LoadFromReader(_reader, _retrieveAttributes);
					}
					else
					{
						_hasRow = 0;
						_persistenceObject.State = ObjectState.New;
					}
				}
			}

			// With a null object or reader nothing changes, so the result is false unless a row
			// was already loaded.
			return (_hasRow == 1);
		}

		public void Close()
		{
			if (_persistenceObject != null)
			{
				_persistenceObject = null;
			}

			if (_reader != null)
			{
				if (_reader.IsClosed == false)
				{
					_reader.Close();
				}
				_reader = null;
			}

			_hasRow = -1;
		}

		private void Dispose(bool isDisposing)
		{
			if (isDisposing)
				Close();
		}

		~PersistenceReader()
		{
			// The finalizer passes false, so the reader is only closed by an explicit Dispose or
			// Close.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected sbyte _hasRow;
		protected IDataReader _reader;
		protected int _count;
		protected PersistenceObject _persistenceObject;
		protected StringCollection _retrieveAttributes;
	}
}
