using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL {
	/// <summary>
	/// <see cref="Braritor.HyperDAL.DeleteCriteria"/> represents for an object-based delete.
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class DeleteCriteria : PersistenceCriteria, IDisposable {
		private bool _disposed = false;
		private SmartLicense _license;

		/// <summary>
		/// Initializes a new instance of the <see cref="Braritor.HyperDAL.DeleteCriteria"/> class.
		/// </summary>
		/// <param name="tableName">Specify the name of the table,  managed by HyperDAL to perform the delete operation.</param>
		public DeleteCriteria(string tableName) : base(tableName) {
			_license = LicenseManager.Validate(typeof(DeleteCriteria), this) as SmartLicense;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Braritor.HyperDAL.DeleteCriteria"/> class.
		/// </summary>
		/// <param name="databaseName">The name of the database, in which your table belongs.</param>
		/// <param name="tableName">Specify the name of the table, managed by HyperDAL to perform the delete operation.</param>
		public DeleteCriteria(string databaseName, string tableName) : base(databaseName, tableName) {
			_license = LicenseManager.Validate(typeof(DeleteCriteria), this) as SmartLicense;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Braritor.HyperDAL.DeleteCriteria"/> class.
		/// </summary>
		/// <param name="persistenceObject">Specify an object-based entity to perform the delete operation.</param>
		public DeleteCriteria(PersistenceObject persistenceObject) : base(persistenceObject) {
			_license = LicenseManager.Validate(typeof(DeleteCriteria), this) as SmartLicense;
		}

		/// <summary>
		/// Performs an object delete criteria.
		/// </summary>
		/// <param name="broker">The object that manages persistence within a connection to a data source.</param>
		public int Perform(PersistenceBroker broker) {
			return Perform(broker, null);
		}

		/// <summary>
		/// Performs an object delete criteria.
		/// </summary>
		/// <param name="broker">The object that manages persistence within a connection to a data source.</param>
		/// <param name="transactionBroker">The object that represent a transaction.</param>
		public int Perform(PersistenceBroker broker, TransactionBroker transactionBroker) {
			if(_persistenceObject.ClassMap.Table.Proxy) return 0;

			StringBuilder SQLBuilder = new StringBuilder();
			_command = broker.CreateCommand();
			_clauseBuilder = new StringBuilder();

			_command.CommandType = CommandType.Text;
			SQLBuilder.Append("DELETE FROM ");
			SQLBuilder.Append(_persistenceObject.ClassMap.Table.MarkName);

			_kind = broker.ConnectionSetting.Kind;
			ProcessClause();

			if(_clauseBuilder.ToString() != "") {
				SQLBuilder.Append(StringDecoder.DecodeString("", 92795041));
				SQLBuilder.Append(_clauseBuilder.ToString());
			}

			_command.CommandText = SQLBuilder.ToString();

			int result = 0;
			if(_status){
				OnBeforePerform(broker, transactionBroker, _command);
				result = broker.ExecuteNonQuery(_command, transactionBroker);
				OnAfterPerform(broker, transactionBroker, _command);
			}

			return result;
		}
		
		#region IDisposable Members
		
		private void Dispose(bool disposing) {
			if(! _disposed) {
				if(_license != null) {
					_license.Dispose(this.GetType());
					_license = null;
				}
				_disposed = true;
			}
		}

		~DeleteCriteria() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
