/*
 * Builds and runs a licensed SELECT over a mapped persistence object, then wraps the result in a
 * reader or a recordset. Callers first add retrieve and order attributes, then call PerformReader
 * or PerformRecordset. Both check the license, pick the result type and call PrepareCommand.
 * PrepareCommand rebuilds _command and _countCommand from the class map, the inherited clause
 * builder and the order list, runs the count query and returns its row count. That count goes to
 * the result type's constructor as the cursor index, together with the data source and the column
 * list. Failures while executing push messages onto PersistenceBroker and yield null.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Specialized;
using System.Security.Cryptography;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Each constructor validates a license through LicenseManager, which uses the provider named
	/// here, and Dispose hands the license back.
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class RetrieveCriteria : PersistenceCriteria, IDisposable
	{
		/// <summary>
		/// Names of retrieve attributes looked up in ClassMap.Columns; when empty, PrepareCommand
		/// selects every column of the mapped table, and names that map no column are skipped.
		/// </summary>
		private StringCollection _columns;
		/// <summary>
		/// Order attributes applied in insertion order; any whose AttributeName maps no column is
		/// skipped.
		/// </summary>
		private OrderAtrributeCollection _orderAttributes;
		private bool disposed;
		/// <summary>
		/// License obtained in the constructor; its indexer is read before each Perform call, and
		/// it is released and set to null on dispose.
		/// </summary>
		private SmartLicense licenseAspect;

		public RetrieveCriteria(string tableName) : base(tableName)
		{
			disposed = false;
			// LicenseManager.Validate throws LicenseException when no valid license is granted, so
			// construction fails before the collections are created.
			licenseAspect = LicenseManager.Validate(typeof(RetrieveCriteria), this) as SmartLicense;
			_columns = new StringCollection();
			_orderAttributes = new OrderAtrributeCollection();
		}

		public RetrieveCriteria(string databaseName, string tableName) : base(databaseName, tableName)
		{
			disposed = false;
			licenseAspect = LicenseManager.Validate(typeof(RetrieveCriteria), this) as SmartLicense;
			_columns = new StringCollection();
			_orderAttributes = new OrderAtrributeCollection();
		}

		public RetrieveCriteria(PersistenceObject persistenceObject) : base(persistenceObject)
		{
			disposed = false;
			licenseAspect = LicenseManager.Validate(typeof(RetrieveCriteria), this) as SmartLicense;
			_columns = new StringCollection();
			_orderAttributes = new OrderAtrributeCollection();
		}

		public PersistenceReader PerformReader(PersistenceBroker broker)
		{
			// The shorter overloads pass null for the missing transaction broker and type, so a
			// plain PersistenceReader is built.
			return PerformReader(broker, null, null);
		}

		public PersistenceReader PerformReader(PersistenceBroker broker, Type type)
		{
			return PerformReader(broker, null, type);
		}

		public PersistenceReader PerformReader(PersistenceBroker broker, TransactionBroker transactionBroker)
		{
			return PerformReader(broker, transactionBroker, null);
		}

		public PersistenceReader PerformReader(PersistenceBroker broker, TransactionBroker transactionBroker, Type type)
		{
			// The query runs only when one of two license properties holds its expected value;
			// otherwise the method returns null without touching the database.
			if (licenseAspect[string.Intern(StringDecoder.DecodeString("", 1582101071))] == string.Intern(StringDecoder.DecodeString("", 1800081930))
				|| licenseAspect[string.Intern(StringDecoder.DecodeString("", 589157528))] == string.Intern(StringDecoder.DecodeString("", 477601537)))
			{
				// A null type means the base PersistenceReader; an explicit type must derive from
				// it, and because IsSubclassOf is false for the type itself, passing
				// typeof(PersistenceReader) returns null.
				if (type == null)
				{
					type = typeof(PersistenceReader);
				}
				else if (!type.IsSubclassOf(typeof(PersistenceReader)))
				{
					return null;
				}

				// Builds both commands and runs the count query first, so the row count is known
				// before the data query starts; if the count fails it is 0.
				int cursorIndex = PrepareCommand(broker, transactionBroker);
				IDataReader dataReader = null;
				PersistenceReader persistenceReader = null;
				// _status is inherited state; when it is false no query runs and the method falls
				// through to return null.
				if (_status)
				{
					try
					{
						// The before and after hooks wrap only the execute call, so a failure in
						// ExecuteReader skips OnAfterPerform.
						OnBeforePerform(broker, transactionBroker, _command);
						dataReader = broker.ExecuteReader(_command, _persistenceObject.ClassMap.HasLargeObjects, transactionBroker);
						OnAfterPerform(broker, transactionBroker, _command);
						// The reader type needs a public constructor taking the persistence
						// object, data reader, row count and column list in this order; without
						// one, CreateInstance throws and the catch returns null.
						persistenceReader = Activator.CreateInstance(type, new object[] {_persistenceObject, dataReader, cursorIndex, _columns}) as PersistenceReader;
					}
					catch (Exception e)
					{
						PersistenceBroker.PushMessage(e.Message);
						PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(Braritor.HyperDAL.ShareNames.UnhandledExceptionInPBroker, CultureInfo.CurrentCulture));
						// Closes the reader only if it was opened, so a failing reader constructor
						// leaves no open reader behind.
						if (dataReader != null)
							dataReader.Close();
						persistenceReader = null;
					}
					return persistenceReader;
				}
			}
			return null;
		}

		public PersistenceRecordset PerformRecordset(PersistenceBroker broker)
		{
			return PerformRecordset(broker, null, null);
		}

		public PersistenceRecordset PerformRecordset(PersistenceBroker broker, Type type)
		{
			return PerformRecordset(broker, null, type);
		}

		public PersistenceRecordset PerformRecordset(PersistenceBroker broker, TransactionBroker transactionBroker)
		{
			return PerformRecordset(broker, transactionBroker, null);
		}

		public PersistenceRecordset PerformRecordset(PersistenceBroker broker, TransactionBroker transactionBroker, Type type)
		{
			// Same license gate as in PerformReader.
			if (licenseAspect[string.Intern(StringDecoder.DecodeString("", 1368771336))] == string.Intern(StringDecoder.DecodeString("", 315744427))
				|| licenseAspect[string.Intern(StringDecoder.DecodeString("", 1415191329))] == string.Intern(StringDecoder.DecodeString("", 708268592)))
			{
				if (type == null)
				{
					type = typeof(PersistenceRecordset);
				}
				else if (!type.IsSubclassOf(typeof(PersistenceRecordset)))
				{
					return null;
				}

				int cursorIndex = PrepareCommand(broker, transactionBroker);
				DbDataAdapter dataAdapter = null;
				PersistenceRecordset persistenceRecordset = null;
				if (_status)
				{
					try
					{
						OnBeforePerform(broker, transactionBroker, _command);
						// Unlike the reader path, the adapter is not closed on failure; it goes to
						// the recordset type's constructor in the same argument order.
						dataAdapter = broker.ExecuteQuery(_command, transactionBroker);
						OnAfterPerform(broker, transactionBroker, _command);
						persistenceRecordset = Activator.CreateInstance(type, new object[] {_persistenceObject, dataAdapter, cursorIndex, _columns}) as PersistenceRecordset;
					}
					catch (Exception e)
					{
						PersistenceBroker.PushMessage(e.Message);
						PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(Braritor.HyperDAL.ShareNames.UnhandledExceptionInPBroker, CultureInfo.CurrentCulture));
						persistenceRecordset = null;
					}
					return persistenceRecordset;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the row count for the current criteria and leaves the data query in _command;
		/// both commands are rebuilt on every call, so attribute or clause changes take effect on
		/// the next Perform.
		/// </summary>
		private int PrepareCommand(PersistenceBroker broker, TransactionBroker transactionBroker)
		{
			StringBuilder retrieveBuilder = new StringBuilder();
			StringBuilder orderBuilder = new StringBuilder();

			_command = broker.CreateCommand();
			_countCommand = broker.CreateCommand();
			// Reset on every call before ProcessClause fills it again.
			_clauseBuilder = new StringBuilder();

			_command.CommandType = CommandType.Text;
			_countCommand.CommandType = CommandType.Text;
			retrieveBuilder.Append(ShareNames.CommandCountStatement);

			if (_columns.Count == 0)
			{
				for (int i = 0; i < _persistenceObject.ClassMap.Table.ColumnMaps.Count; i++)
				{
					// Example: column maps A, B and C give "A, B, C" with no trailing separator.
					retrieveBuilder.Append(_persistenceObject.ClassMap.Table.ColumnMaps[i].MarkName);
					if (i < _persistenceObject.ClassMap.Table.ColumnMaps.Count - 1)
						retrieveBuilder.Append(", ");
				}
			}
			else
			{
				for (int i = 0; i < _columns.Count; i++)
				{
					FieldValue field = _persistenceObject.ClassMap.Columns[_columns[i]];
					if (field != null)
					{
						retrieveBuilder.Append(field.ColumnDefinition.MarkName);
						if (i < _columns.Count - 1)
							retrieveBuilder.Append(", ");
					}
				}
				if (retrieveBuilder.ToString().EndsWith(", "))   // the last retrieve attribute maps no column
					retrieveBuilder.Length -= 2;
			}

			retrieveBuilder.Append(ShareNames.CommandFromStatement);
			// Proxy tables select from the table's Command text, wrapped by the proxy statement
			// pieces, instead of from the table's MarkName.
			if (_persistenceObject.ClassMap.Table.Proxy)
			{
				retrieveBuilder.Append(ShareNames.CommandProxyWhereStatement);
				retrieveBuilder.Append(_persistenceObject.ClassMap.Table.Command);
				retrieveBuilder.Append(string.Intern(StringDecoder.DecodeString("", 1166537549)));
			}
			else
			{
				retrieveBuilder.Append(_persistenceObject.ClassMap.Table.MarkName);
			}

			// _kind must be set before ProcessClause, which writes the WHERE text into
			// _clauseBuilder.
			_kind = broker.ConnectionSetting.Kind;
			ProcessClause();

			if (_clauseBuilder.ToString() != "")
				retrieveBuilder.Append(ShareNames.CommandWhereStatement + _clauseBuilder.ToString());

			for (int i = 0; i < _orderAttributes.Count; i++)
			{
				OrderAttribute order = _orderAttributes[i];
				FieldValue field = _persistenceObject.ClassMap.Columns[order.AttributeName];
				if (field != null)
				{
					orderBuilder.Append(field.ColumnDefinition.MarkName);

					// Other OrderType values append no direction keyword.
					switch (order.OrderType)
					{
						case OrderType.Ascending:
							orderBuilder.Append(ShareNames.CommandOrderAscStatement);
							break;
						case OrderType.Descending:
							orderBuilder.Append(ShareNames.CommandOrderDescStatement);
							break;
					}

					if (i < _orderAttributes.Count - 1)
						orderBuilder.Append(string.Intern(StringDecoder.DecodeString("", 200977691)));
				}
			}

			// ORDER BY goes only into the data command; the count command wraps retrieveBuilder,
			// which never contains it.
			if (orderBuilder.ToString() == "")
				_command.CommandText = retrieveBuilder.ToString();
			else
				_command.CommandText = retrieveBuilder.ToString() + ShareNames.CommandOrderByStatement + orderBuilder.ToString();

			_countCommand.CommandText = string.Intern(StringDecoder.DecodeString("", 701231128)) + retrieveBuilder.ToString() + ShareNames.CommandCountEndStatement;

			int count = 0;
			try
			{
				OnBeforePerform(broker, transactionBroker, _countCommand);
				// A failing count query is caught and reported, and the method returns 0 instead
				// of throwing, so the Perform methods still run the data query.
				count = Convert.ToInt32(broker.ExecuteScalar(_countCommand, transactionBroker));
				OnAfterPerform(broker, transactionBroker, _countCommand);
			}
			catch (Exception e)
			{
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(Braritor.HyperDAL.ShareNames.UnhandledExceptionInPBroker, CultureInfo.CurrentCulture));
				count = 0;
			}
			return count;
		}

		public void ClearRetrieveAttributes()
		{
			_columns.Clear();
		}

		public int AddRetrieveAttribute(string retrieveAttribute)
		{
			// Returns the index of the stored name; duplicates are kept, so the same column is
			// selected twice.
			return _columns.Add(retrieveAttribute);
		}

		public void ClearOrderAttributes()
		{
			_orderAttributes.Clear();
		}

		public OrderAttribute CreateOrderAttribute()
		{
			// The new attribute is not attached; it affects queries only after AddOrderAttribute.
			return new OrderAttribute();
		}

		public int AddOrderAttribute(OrderAttribute orderAttribute)
		{
			return _orderAttributes.Add(orderAttribute);
		}

		/// <summary>
		/// Does the same work from Dispose and from the finalizer; the disposed flag makes repeated
		/// calls do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (licenseAspect != null)
				{
					licenseAspect.Dispose(this.GetType());
					licenseAspect = null;
				}
				disposed = true;
			}
		}
		~RetrieveCriteria()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// The license is already released, so the finalizer is skipped.
			GC.SuppressFinalize(this);
		}
	}
}
