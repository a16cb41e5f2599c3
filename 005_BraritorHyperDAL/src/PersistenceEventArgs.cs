/*
 * Carries the persistence broker, the transaction broker and the IDbCommand involved in a
 * persistence event to its handlers.
 */
using System;
using System.Data;

namespace Braritor.HyperDAL {
  public class PersistenceEventArgs : EventArgs {
    #region Fields

    private PersistenceBroker _persistenceBroker;
    private TransactionBroker _transactionBroker;
    private IDbCommand _command;

    #endregion


    #region Constructor

    /// <summary>
    /// The three values are stored as given, with no null checks, and are exposed read-only
    /// afterwards.
    /// </summary>
    public PersistenceEventArgs(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker,  IDbCommand command) {
      _persistenceBroker = persistenceBroker;
      _transactionBroker = transactionBroker;
      _command = command;
    }

    #endregion


    #region Properties

    public PersistenceBroker PersistenceBroker {
      get { return _persistenceBroker; }
    }

    public TransactionBroker TransactionBroker {
      get { return _transactionBroker; }
    }

    public IDbCommand Command {
      get { return _command; }      
    }

    #endregion

  }
}
