using System;
using System.Data;
using System.Globalization;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Represents a pattern of one transaction to a database.
	/// </summary>
	public class TransactionBroker : MarshalByRefObject, IDisposable
	{
		private bool _inDisposing;
		private IDbTransaction _transaction;
		private PersistenceBroker _broker;

		internal TransactionBroker( PersistenceBroker broker )
			: this( broker, IsolationLevel.Unspecified )
		{
		}

		internal TransactionBroker( PersistenceBroker broker, IsolationLevel iso )
		{
			_inDisposing = false;
			if( broker != null && broker.Connection != null )
			{
				try
				{
					if( iso == IsolationLevel.Unspecified )
						_transaction = broker.Connection.BeginTransaction();
					else
						_transaction = broker.Connection.BeginTransaction(iso);
				}
				catch( Exception err )
				{
					PersistenceBroker.PushMessage( err.Message );
					PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
						"TransactionBroker_Create_Failed", CultureInfo.CurrentCulture ) );
				}
			}
			else
			{
				_transaction = null;
			}
			_broker = broker;
		}

		/// <summary>
		/// Gets the connection broker.
		/// </summary>
		public PersistenceBroker PersistenceBroker
		{
			get { return _broker; }
		}

		/// <summary>
		/// Gets the current transaction.
		/// </summary>
		public IDbTransaction Transaction
		{
			get { return _transaction; }
		}

		/// <summary>
		/// Gets the connection to database.
		/// </summary>
		public IDbConnection Connection
		{
			get { return ( _transaction != null ) ? _transaction.Connection : null; }
		}

		/// <summary>
		/// Gets the isolation level of the transaction.
		/// </summary>
		public IsolationLevel IsolationLevel
		{
			get { return ( _transaction != null ) ? _transaction.IsolationLevel : IsolationLevel.Unspecified; }
		}

		/// <summary>
		/// Commits the current transaction.
		/// </summary>
		/// <returns>True if the transaction was committed, otherwise false</returns>
		public bool Commit()
		{
			if( _transaction != null )
			{
				try
				{
					_transaction.Commit();
					return Complete();
				}
				catch( Exception err )
				{
					PersistenceBroker.PushMessage( err.Message );
					PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
						"TransactionBroker_Commit_Failed", CultureInfo.CurrentCulture ) );
				}
			}
			return false;
		}

		/// <summary>
		/// Rollback the current transaction.
		/// </summary>
		/// <returns>True if the transaction was rolled back, otherwise false</returns>
		public bool Rollback()
		{
			if( _transaction != null )
			{
				try
				{
					_transaction.Rollback();
					return Complete();
				}
				catch( Exception err )
				{
					PersistenceBroker.PushMessage( err.Message );
					PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
						"TransactionBroker_Rollback_Failed", CultureInfo.CurrentCulture ) );
				}
			}
			return false;
		}

		/// <summary>
		/// Releases the transaction that was committed or rolled back.
		/// </summary>
		private bool Complete()
		{
			_transaction.Dispose();
			_transaction = null;
			return true;
		}

		private void Dispose( bool disposing )
		{
			if( !_inDisposing )
			{
				Rollback();
				if( _transaction != null && disposing )
					_transaction.Dispose();
				_inDisposing = true;
			}
		}

		~TransactionBroker()
		{
			this.Dispose( false );
		}

		/// <summary>
		/// Dispose this instance of this class.
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}
	}
}
