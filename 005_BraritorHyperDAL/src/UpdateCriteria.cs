/*
 * Builds SQL UPDATE statements for a mapped table and runs them. UpdateCriteria collects
 * UpdateAttribute entries bound to its persistence object. Perform turns them into a SET list with
 * matching command parameters, adds a WHERE part from the inherited clause handling, and runs the
 * command through the broker between before and after hooks. Each constructor takes a license, and
 * Dispose gives it back once. UpdateCommandTextBuilder separately builds a keyed UPDATE from a
 * Record, setting the non-key columns and filtering on the key columns, and caches the text for
 * each table name.
 */
namespace Braritor.HyperDAL
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Text;

	
	/// <summary>
	/// Summary description for UpdateCriteria.
	/// </summary>
	[LicenseProvider(typeof(Braritor.Licensing.Client.SmartLicenseProvider))]
	public class UpdateCriteria : PersistenceCriteria, IDisposable
	{
		/// <summary>
		/// Assignments in insertion order; Perform emits one SET item and one command parameter for
		/// each entry.
		/// </summary>
		UpdateAttributeCollection _updateAttributeCollection;
		/// <summary>
		/// Ensures if component disposed
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Set in every constructor and set to null once Dispose has released it, so it is released
		/// only once.
		/// </summary>
		private Braritor.Licensing.Client.SmartLicense _license;

		#region "--- Constructors ---"

		public UpdateCriteria (string tableName): base(tableName)
		{	
			// LicenseManager.Validate throws when no valid license is granted, so construction
			// stops before the collection is created.
			_license = LicenseManager.Validate(typeof(UpdateCriteria), this) as Braritor.Licensing.Client.SmartLicense;
			this._updateAttributeCollection = new UpdateAttributeCollection();
		}

		public UpdateCriteria (string databaseName, string tableName): base(databaseName, tableName)
		{
			_license = LicenseManager.Validate(typeof(UpdateCriteria), this) as Braritor.Licensing.Client.SmartLicense;
			this._updateAttributeCollection = new UpdateAttributeCollection();
		}

		public UpdateCriteria (PersistenceObject persistenceObject) : base (persistenceObject)
		{
			_license = LicenseManager.Validate(typeof(UpdateCriteria), this) as Braritor.Licensing.Client.SmartLicense;
			this._updateAttributeCollection = new UpdateAttributeCollection();
		}

		#endregion

		#region "--- Main ---"

		public int Perform (PersistenceBroker broker)
		{
			// Runs outside any transaction by passing a null transaction broker.
			return Perform(broker,null);
		}

		public int Perform (PersistenceBroker broker,TransactionBroker transactionBroker)
		{
			// A proxy table builds no statement and reports 0 rows.
			if (!_persistenceObject.ClassMap.Table.Proxy) 
			{
				// Return if there is no update attribute...
				if (this._updateAttributeCollection.Count == 0) {return 0;}

				_command = broker.CreateCommand();
				_command.CommandType = CommandType.Text;
				StringBuilder sqlCommand = new StringBuilder();
				// This builder will be used for storing the filters...
				this._clauseBuilder = new StringBuilder();
				
				sqlCommand.Append("UPDATE " + _persistenceObject.ClassMap.Table.MarkName);
				sqlCommand.Append(" SET ");

				// For two attributes A and B this appends "A,B", with a comma after every item but
				// the last, and each item's parameter goes onto the command in the same order.
				for (int i=0; i<this._updateAttributeCollection.Count; i++)
				{
					UpdateAttribute updateAttribute = this._updateAttributeCollection[i];
					sqlCommand.Append(updateAttribute.BuildAssignment(broker.ConnectionSetting.Kind));
					if (i < this._updateAttributeCollection.Count-1)
					{
						sqlCommand.Append(",");
					}
					updateAttribute.AddParameter(_command, broker.ConnectionSetting.Kind);
				}

				// Create Clause if there's. 
				_kind = broker.ConnectionSetting.Kind;
				// _kind is assigned just before this call; if the clause builder is still empty
				// afterwards, no WHERE is appended and the UPDATE applies to every row.
				ProcessClause();
				if (this._clauseBuilder.ToString() != "")
				{
					sqlCommand.Append(" WHERE ");
					sqlCommand.Append(this._clauseBuilder.ToString());
				}
				_command.CommandText = sqlCommand.ToString();
				int result = 0;
				// When _status is false the command is built but never run, and 0 is returned.
				if (this._status == true) 
				{
					OnBeforePerform(broker,transactionBroker,_command);
					// The hooks bracket only this execution and receive the same command object.
					result = broker.ExecuteNonQuery(_command,transactionBroker);
					OnAfterPerform(broker, transactionBroker, _command);
				}
				return result;
			}
			return 0;
		}

		public void ClearUpdateAttributes ()
		{
			_updateAttributeCollection.Clear();
		}

		public UpdateAttribute CreateUpdateAttribute()
		{
			UpdateAttribute updateAttribute = null;
			// The attribute is bound to this criteria's persistence object but is not added to it;
			// pass it to AddUpdateAttribute to include it.
			updateAttribute = new UpdateAttribute(this._persistenceObject);
			return updateAttribute;
		}

		public int AddUpdateAttribute (UpdateAttribute updateAttribute)
		{
			// Returns the index that the collection's Add reports.
			return _updateAttributeCollection.Add(updateAttribute);
		}
		#endregion

		#region IDisposable Members

		
         ///<summary>
/// Releases resources before the object is reclaimed by the garbage collection engine
///</summary>
      ~UpdateCriteria() {Dispose(false);}
		/// <summary>
		/// Release the ressources associated for this component.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// The disposed flag makes repeated calls do nothing after the first.
			if(!this.disposed)
			{
				if(this._license != null)
				{
					this._license.Dispose(this.GetType());
					this._license = null;
				}
				this.disposed=true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// The license is already released, so the finalizer is no longer needed.
			GC.SuppressFinalize(this);
		}

		#endregion
	}

    class UpdateCommandTextBuilder : StatementProvider
	{
		/// <summary>
		/// The placeholders are replaced as plain text once both parts are built.
		/// </summary>
		const string SqlTemplate      = "UPDATE {table} SET {evaluators} WHERE {filters}";

		internal UpdateCommandTextBuilder() {}

		internal override string BuildStatement(Record descriptor, ConnectionKind connectionKind)
		{
			StringBuilder assignmentBuilder    = new StringBuilder();
			StringBuilder filterBuilder   = new StringBuilder();
			StringBuilder statementBuilder   = new StringBuilder();
			FieldValueCollection cols = descriptor.Columns;

			// Cache key; table names that differ only in case share one cached statement.
			string uuid = descriptor.TableName.ToLower();
			
			/*
			 * Caching support.
			 */
			
			if(_statements[uuid]!=null)
				return _statements[uuid];

			/*
				 * Building "SET" clause.
				 */

			for(int i=0; i<cols.Count; i++)
			{
				ColumnMap map = cols[i].ColumnDefinition;

				// Non-key columns become assignments: with ORA or SQL the parameter is the
				// delimiter plus the column name, and with any other kind it is a positional "?".
				if(!map.Key)
				{
					string paramName = "";

					if(connectionKind == ConnectionKind.ORA)
						paramName = SqlUtils.ORA_PARAM_DELIMITER + map.MarkName;
					else if(connectionKind == ConnectionKind.SQL)
						paramName = SqlUtils.OTHER_PARAM_DELIMITER + map.MarkName;
					else
						paramName = "?";

					assignmentBuilder.Append(map.MarkName + "=" + paramName);

					assignmentBuilder.Append(", ");
				}
			}

			// Remove last ", " 
			assignmentBuilder.Remove(assignmentBuilder.Length-2, 2);
						
			/*
			 * Building "WHERE" clause.
			 */

			for(int i=0; i<cols.Count; i++)
			{
				ColumnMap map = cols[i].ColumnDefinition;

				// Key columns become equality filters, named the same way as the assignments, and
				// are joined with AND.
				if(map.Key)
				{
					string paramName = "";

					if(connectionKind == ConnectionKind.ORA)
						paramName = SqlUtils.ORA_PARAM_DELIMITER + cols[i].ColumnDefinition.MarkName;
					else if(connectionKind == ConnectionKind.SQL)
						paramName = SqlUtils.OTHER_PARAM_DELIMITER + cols[i].ColumnDefinition.MarkName;
					else 
						paramName = "?";


					filterBuilder.Append(
						map.MarkName + "=" + paramName);

					filterBuilder.Append(" AND ");
				}
			}

			// Remove last " AND "
			filterBuilder.Remove(filterBuilder.Length-5, 5);
			
			/*
				 * Substitution in template.
				 */

			statementBuilder.Append(SqlTemplate);

			// With table T, key Id and columns Name and Age under SQL, the result is "UPDATE T SET
			// Name=<d>Name, Age=<d>Age WHERE Id=<d>Id", where <d> is the delimiter constant and
			// the trailing ", " and " AND " have already been cut.
			statementBuilder.Replace("{table}", descriptor.TableName);
			statementBuilder.Replace("{evaluators}", assignmentBuilder.ToString());
			statementBuilder.Replace("{filters}",    filterBuilder.ToString());

			// Stored so that later calls for the same table return this text without building it
			// again.
			_statements[uuid] = statementBuilder.ToString();
			return _statements[uuid];
		}
	}

}
