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
		UpdateAttributeCollection _updateAttributeCollection;
		/// <summary>
		/// Ensures if component disposed
		/// </summary>
		private bool disposed = false;
		private Braritor.Licensing.Client.SmartLicense _license;

		#region "--- Constructors ---"

		public UpdateCriteria (string tableName): base(tableName)
		{	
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
			return Perform(broker,null);
		}

		public int Perform (PersistenceBroker broker,TransactionBroker transactionBroker)
		{
			if (!_persistenceObject.ClassMap.Table.Proxy) 
			{
				// Return if there is no update attribute...
				if (this._updateAttributeCollection.Count == 0) {return 0;}

				_command = broker.CreateCommand();
				_command.CommandType = CommandType.Text;
				StringBuilder _sqlCommand = new StringBuilder();
				// This builder will be used for storing the fitlers...
				this._clauseBuilder = new StringBuilder();
				
				_sqlCommand.Append("UPDATE " + _persistenceObject.ClassMap.Table.MarkName);
				_sqlCommand.Append(" SET ");

				for (int i=0; i<this._updateAttributeCollection.Count; i++)
				{
					UpdateAttribute updateAttribute = this._updateAttributeCollection[i];
					string temp = updateAttribute.BuildAssignment(broker.ConnectionSetting.Kind);
					_sqlCommand.Append(temp);
					if (i < this._updateAttributeCollection.Count-1)
					{
						_sqlCommand.Append(",");
					}
					updateAttribute.AddParameter(_command, broker.ConnectionSetting.Kind);
				}

				// Create Clause if there's. 
				_kind = broker.ConnectionSetting.Kind;
				ProcessClause();
				if (this._clauseBuilder.ToString() != "")
				{
					_sqlCommand.Append(" WHERE ");
					_sqlCommand.Append(this._clauseBuilder.ToString());
				}
				_command.CommandText = _sqlCommand.ToString();
				int result = 0;
				if (this._status == true) 
				{
					OnBeforePerform(broker,transactionBroker,_command);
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
			updateAttribute = new UpdateAttribute(this._persistenceObject);
			return updateAttribute;
		}

		public int AddUpdateAttribute (UpdateAttribute updateAttribute)
		{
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
			GC.SuppressFinalize(this);
		}

		#endregion
	}

    class UpdateCommandTextBuilder : StatementProvider
	{
		const string SqlTemplate      = "UPDATE {table} SET {evaluators} WHERE {filters}";

		internal UpdateCommandTextBuilder() {}

		internal override string BuildStatement(Record descriptor, ConnectionKind connectionKind)
		{
			StringBuilder sbuf    = new StringBuilder();
			StringBuilder sbuf2   = new StringBuilder();
			StringBuilder sbuf3   = new StringBuilder();
			FieldValueCollection cols = descriptor.Columns;

			string uuid = descriptor.TableName.ToLower();
			
			/*
			 * Caching support.
			 */
			
			if(_statments[uuid]!=null)
				return _statments[uuid];

			/*
				 * Building "SET" clause.
				 */

			for(int i=0; i<cols.Count; i++)
			{
				ColumnMap map = cols[i].ColumnDefinition;

				if(!map.Key)
				{
					string paramName = "";

					if(connectionKind == ConnectionKind.ORA)
						paramName = SqlUtils.ORA_PARAM_DELIMITOR + map.MarkName;
					else if(connectionKind == ConnectionKind.SQL)
						paramName = SqlUtils.OTHER_PARAM_DELIMITOR + map.MarkName;
					else
						paramName = "?";

					sbuf.Append(map.MarkName + "=" + paramName);

					sbuf.Append(", ");
				}
			}

			// Remove last ", " 
			sbuf.Remove(sbuf.Length-2, 2);
						
			/*
			 * Building "WHERE" clause.
			 */

			for(int i=0; i<cols.Count; i++)
			{
				ColumnMap map = cols[i].ColumnDefinition;

				if(map.Key)
				{
					string paramName = "";

					if(connectionKind == ConnectionKind.ORA)
						paramName = SqlUtils.ORA_PARAM_DELIMITOR + cols[i].ColumnDefinition.MarkName;
					else if(connectionKind == ConnectionKind.SQL)
						paramName = SqlUtils.OTHER_PARAM_DELIMITOR + cols[i].ColumnDefinition.MarkName;
					else 
						paramName = "?";


					sbuf2.Append(
						map.MarkName + "=" + paramName);

					sbuf2.Append(" AND ");
				}
			}

			// Remove last " AND "
			sbuf2.Remove(sbuf2.Length-5, 5);
			
			/*
				 * Substitution in template.
				 */

			sbuf3.Append(SqlTemplate);

			sbuf3.Replace("{table}", descriptor.TableName);
			sbuf3.Replace("{evaluators}", sbuf.ToString());
			sbuf3.Replace("{filters}",    sbuf2.ToString());

			_statments[uuid] = sbuf3.ToString();
			return _statments[uuid];
		}
	}

}
