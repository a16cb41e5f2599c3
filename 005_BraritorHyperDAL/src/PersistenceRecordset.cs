/*
 * Pages through a query result by filling a DataSet one page at a time from a DbDataAdapter and
 * copying the current row into a shared PersistenceObject. The constructors and the PageSize
 * setter recompute the page count, fill the current page and refresh the object, in that order;
 * the AbsolutePage setter reruns the last two steps, and the RecordIndex setter only refreshes.
 * The count passed in is taken as the total number of records and drives all the page arithmetic.
 * Stepping past the last page or row lands on an empty position where the object is reset with no
 * row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	public  class PersistenceRecordset : MarshalByRefObject, System.IDisposable
	{
		private const int  defaultPageSize = 10;

		public PersistenceRecordset(PersistenceObject persistenceObject, DbDataAdapter adapter, int count)
		{
			_index = 0;
			_count = count;
			_adapter = adapter;
			_persistenceObject = persistenceObject;
			_pageSize = defaultPageSize;
			_pageCount = 0;
			_absolutePage = 1;
			_table = null;
			_dataSet = new DataSet();
			this.PrePageCount();
			this.FillPage();
			this.RefreshData();
			_retrieveAttributes = new StringCollection();
		}

		public PersistenceRecordset(PersistenceObject persistenceObject, DbDataAdapter adapter, int count, StringCollection retrieveAttributes)
		{
			_index = 0;
			_count = count;
			_adapter = adapter;
			_persistenceObject = persistenceObject;
			_pageSize = defaultPageSize;
			_pageCount = 0;
			_absolutePage = 1;
			_table = null;
			_dataSet = new DataSet();
			_retrieveAttributes = retrieveAttributes;
			this.PrePageCount();
			this.FillPage();
			this.RefreshData();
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

		public int PageRecordCount
		{
			get
			{
				if (_table != null)
				{
					return _table.Rows.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		public int PageCount
		{
			get { return _pageCount; }
		}

		public int RecordCount
		{
			get { return _count; }
		}

		public bool HasPage
		{
			// HasPage is true up to the last page; AbsolutePage may also be set one past it, the
			// position NextPage uses to signal the end.
			get { return (_absolutePage <= _pageCount); }
		}

		public bool HasRow
		{
			get { return ((_table != null) && (_index <= _table.Rows.Count - 1)); }
		}

		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value >= 0)
				{
					_pageSize = value;
					this.PrePageCount();
					this.FillPage();
					this.RefreshData();
				}
			}
		}

		public int AbsolutePage
		{
			get { return _absolutePage; }
			set
			{
				// Valid pages run from 1 to _pageCount, plus one past-the-end page where FillPage
				// loads nothing; other values are ignored without an error.
				if ((value > 0) && (value <= _pageCount + 1))
				{
					_absolutePage = value;
					this.FillPage();
					this.RefreshData();
				}
			}
		}

		public int RecordIndex
		{
			get { return _index; }
			set
			{
				// Rows.Count is allowed as a past-the-end index, where RefreshData resets the
				// object with a null row.
				if ((_table != null) && (value >= 0) && (value <= _table.Rows.Count))
				{
					_index = value;
					this.RefreshData();
				}
			}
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

		public bool PrevPage()
		{
			if (this.AbsolutePage <= 1)
			{
				return false;
			}

			this.AbsolutePage--;
			return true;
		}

		public bool NextPage()
		{
			// NextPage returns false both when already past the end and when the step lands there;
			// with 3 pages, moving from page 3 goes to 4 and returns false.
			if (this.AbsolutePage > _pageCount)
			{
				return false;
			}

			this.AbsolutePage++;

			if (this.AbsolutePage > _pageCount)
			{
				return false;
			}

			return true;
		}

		public bool PrevRecord()
		{
			if (this.RecordIndex == 0)
			{
				return false;
			}

			this.RecordIndex--;
			return true;
		}

		public bool NextRecord()
		{
			// Same pattern as NextPage: stepping onto index PageRecordCount moves the cursor but
			// reports false.
			if (this.RecordIndex >= this.PageRecordCount)
			{
				return false;
			}

			this.RecordIndex++;

			if (this.RecordIndex >= this.PageRecordCount)
			{
				return false;
			}

			return true;
		}

		private void PrePageCount()
		{
			if (_pageSize > 0)
			{
				// For 25 records and a page size of 10: 25 / 10 is 2 with remainder 5, so there
				// are 3 pages; 20 records give exactly 2. A page size of 0 counts as one page.
				_pageCount = _count / _pageSize;

				int
					Remainder = _count % _pageSize;
				if (Remainder > 0)
				{
					_pageCount++;
				}
			}
			else
			{
				_pageCount = 1;
			}
		}

		private void FillPage()
		{
			try
			{
				// The old page's rows are cleared because Fill adds rows to an existing table of
				// the same name.
				_table = _dataSet.Tables[_persistenceObject.ClassMap.Table.MarkName];
				if (_table != null)
				{
					_table.Rows.Clear();
				}

				if (_absolutePage <= _pageCount)
				{
					// Page 3 with a page size of 10 starts at record 20; with a page size of 0,
					// Fill's maxRecords of 0 loads every record from the start.
					int startRecord = (_absolutePage - 1) * _pageSize;
					_adapter.Fill(_dataSet, startRecord, _pageSize, _persistenceObject.ClassMap.Table.MarkName);
					_table = _dataSet.Tables[_persistenceObject.ClassMap.Table.MarkName];
					if (_table != null)
					{
						// AcceptChanges marks the freshly filled rows as unchanged.
						_table.AcceptChanges();
					}
				}

				// Every successful fill, including the past-the-end page with no rows, puts the
				// cursor back on the first row.
				_index = 0;
			}
			catch (Exception e)
			{
				// On failure the message goes to the broker and _table is nulled, which makes
				// HasRow false, PageRecordCount 0 and RefreshData do nothing.
				PersistenceBroker.PushMessage(e.Message);
				_table = null;
			}
		}

		private void RefreshData()
		{
			if (_table != null)
			{
				DataRow row = null;
				// An index at or past the row count leaves row null, so ResetFromRow gets no row.
				if (_index < _table.Rows.Count)
				{
					row = _table.Rows[_index];
				}

				_persistenceObject.ClassMap.ResetFromRow(row, _retrieveAttributes);
			}
		}

		private void Dispose(bool isDisposing)
		{
		}

		~PersistenceRecordset()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected int _index;
		protected int _count;
		protected DbDataAdapter _adapter;
		protected PersistenceObject _persistenceObject;
		protected int _pageSize;
		protected int _pageCount;
		protected int _absolutePage;
		protected DataTable _table;
		protected DataSet _dataSet;
		protected StringCollection _retrieveAttributes;
	}
}
