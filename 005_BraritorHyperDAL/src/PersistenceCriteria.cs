/*
 * Builds a query condition as a tree of criteria nodes, then turns it into clause text and command
 * parameters. Callers add predicate and operator nodes at a current insertion point, and
 * BeginBracket and EndBracket move that point into a new bracketed sub-clause and back to its
 * parent. A subclass sets _clauseBuilder, _command and optionally _countCommand, then calls
 * ProcessClause, which visits the tree from the root. The Process methods append text for each
 * kind of node and apply predicate values to the commands, and _status records whether every
 * predicate applied. BeforePerform and AfterPerform are raised through the On methods, carrying
 * the brokers and the command.
 */
using System;
using System.Data;
using System.Text;

namespace Braritor.HyperDAL
{
	/// <summary>
	///PersistenceCriteria 可以根據 Table , View ,Stored Procedure 而來，這些功能在不同的機器上會仿真。
	///在執行時，PersisCriteria 會根據用途、時間選擇是否有功能可以使用。
	/// </summary>
	public abstract class PersistenceCriteria : MarshalByRefObject
	{
		/// <summary>
		/// 在每一個 PersistenceObject 之前執行。
		/// </summary>
		public event PersistenceEventHandler BeforePerform;
	
		/// <summary>
		/// 在每一個 PersistenceObject 之後執行。
		/// </summary>
		public event PersistenceEventHandler AfterPerform;
		#region Protected Attributes

		/// <summary>
		/// 儲存 PersistenceObject 物件。
		/// </summary>
		protected PersistenceObject _persistenceObject;


		/// <summary>
		/// Root clause of the tree, created with a null parent; EndBracket never climbs above it.
		/// </summary>
		protected ClauseNode _clauseNode;
		/// <summary>
		/// Stays true unless a predicate failed to apply to _command during the last ProcessClause.
		/// </summary>
		protected bool _status;
		protected IDbCommand _command;
		/// <summary>
		/// Optional second command that receives the same predicate parameters; failures there do
		/// not affect _status.
		/// </summary>
		protected IDbCommand _countCommand;

		/// <summary>
		/// 對應資料庫系統型式列舉
		/// </summary>
		protected ConnectionKind _kind;
		/// <summary>
		/// Null until a subclass supplies it, and while it is null, processing appends nothing.
		/// </summary>
		protected StringBuilder _clauseBuilder;
		/// <summary>
		/// Where new nodes are added; it starts at the root and moves with BeginBracket and
		/// EndBracket.
		/// </summary>
		protected ClauseNode _currentNode;

		#endregion


		#region Constructors and Destructors


		public PersistenceCriteria( string tableName )
		{
			this._persistenceObject = new PersistenceObject( tableName );
			this._clauseNode = new ClauseNode( null );

			this._status = true;
			this._command = null;
			this._countCommand = null;
			this._clauseBuilder = null;
			// OLE is the starting kind in every constructor, and it is passed to each predicate
			// when its text and parameters are built.
			this._kind = ConnectionKind.OLE;
			this._currentNode = this._clauseNode;
		}


		public PersistenceCriteria( string databaseName, string tableName )
		{
			this._persistenceObject = new PersistenceObject( databaseName, tableName );
			this._clauseNode = new ClauseNode( null );

			this._status = true;
			this._command = null;
			this._countCommand = null;
			this._clauseBuilder = null;
			this._kind = ConnectionKind.OLE;
			this._currentNode = this._clauseNode;
		}




		public PersistenceCriteria(  PersistenceObject persistenceObject )
		{
			this._persistenceObject = persistenceObject;
			this._clauseNode = new ClauseNode( null );

			this._status = true;
			this._command = null;
			this._countCommand = null;
			this._clauseBuilder = null;
			this._kind = ConnectionKind.OLE;
			this._currentNode = this._clauseNode;
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// 取得 PersistenceCriteria 使用的 PersistenceObject 物件。
		/// </summary>
		public PersistenceObject PersistenceObject
		{
			get
			{
				return this._persistenceObject;
			}
		}

		#endregion


		#region SmartDMX Interface


		public PredicateNode CreatePredicateNode( PredicateKind kind )
		{
			PredicateNode returnVal = null;
			// The predicate is tied to the current clause and to this criteria's persistence
			// object.
			returnVal = PredicateNode.Create( this._currentNode, this._persistenceObject, kind );
			return returnVal;
		}

		public bool AddNode( CriteriaNode criteriaNode )
		{
			// The current clause decides whether the node is accepted, and its answer is returned
			// as is.
			return this._currentNode.TryAddOperator( criteriaNode );
		}


		/// <summary>
		/// Assuming each node is accepted, the sequence BeginBracket, predicate A,
		/// AddOperator(false), predicate B, EndBracket, AddOperator(true), predicate C gives (A OR
		/// B) AND C once processed, each letter standing for its predicate's text.
		/// </summary>
		public void BeginBracket()
		{
			ClauseNode temporaryNode = this.CreateClauseNode( true );
			// The insertion point moves into the new clause only when that clause was accepted;
			// otherwise later nodes keep going to the enclosing clause.
			if( this._currentNode.TryAddOperator( temporaryNode ) )
			{
				this._currentNode = temporaryNode;
			}
		}


		public void EndBracket()
		{
			// At the root, an extra EndBracket does nothing.
			if( this._currentNode != this._clauseNode )
			{
				this._currentNode = this._currentNode.ParentNode as ClauseNode;
			}
		}


		public bool AddOperator( bool isAndOperator )
		{
			OperatorNode operatorNode = this.CreateOperatorNode( isAndOperator );
			return this.AddNode( operatorNode );
		}


		internal ClauseNode CreateClauseNode( bool includeBracket )
		{
			ClauseNode returnVal = null;
			returnVal = new ClauseNode( _currentNode );
			returnVal.IncludeBracket = includeBracket;
			return returnVal;
		}

		internal OperatorNode CreateOperatorNode( bool isAndOperator )
		{
			OperatorNode returnVal = null;
			returnVal = new OperatorNode( _currentNode );
			returnVal.IsAndOperator = isAndOperator;
			return returnVal;
		}


		internal void ProcessClauseNode( CriteriaNode criteriaNode )
		{
			if( criteriaNode is ClauseNode )
			{
				ClauseNode node = (ClauseNode)criteriaNode;
				if( node != null && this._clauseBuilder != null )
				{
					if( node.IncludeBracket )
					{
						// Parentheses surround the children only when IncludeBracket is set, which
						// BeginBracket does.
						this._clauseBuilder.Append( string.Intern( "(" ) );
					}

					foreach( CriteriaNode _node in node.CriteriaNodes )
                    {
                        // Children are visited in insertion order, so operators land between
                        // predicates in the order they were added.
                        _node.AcceptVisitor(this);
					}

					if( node.IncludeBracket )
					{
						this._clauseBuilder.Append( string.Intern( ")" ) );
					}
				}
			}
		}

		internal void ProcessPredicateNode( CriteriaNode criteriaNode )
		{
			if( criteriaNode is PredicateNode )
			{
				PredicateNode node = (PredicateNode)criteriaNode;

				// A predicate is written only when both a clause builder and a command are
				// present, which keeps the text and the parameters in step.
				if( node != null && this._clauseBuilder != null && this._command != null )
				{
					string desc = node.GetCommandText( this._kind );
					this._clauseBuilder.Append( desc );

					if( !node.ApplyToCommand( this._command, this._kind ) ) {
						// A failed apply on the main command marks the whole clause as failed, but
						// processing still continues through the remaining nodes.
						this._status = false;
					}

					if( this._countCommand != null ) {
						node.ApplyToCommand( this._countCommand, this._kind );
					}
				}
			}
		}

		internal void ProcessOperatorNode( CriteriaNode criteriaNode )
		{
			if( criteriaNode is OperatorNode )
			{
				OperatorNode node = (OperatorNode)criteriaNode;
				if( node != null && this._clauseBuilder != null )
				{
					if( node.IsAndOperator )
					{
						this._clauseBuilder.Append( string.Intern( " AND " ) );
					}
					else
					{
						this._clauseBuilder.Append( string.Intern( " OR " ) );
					}
				}
			}
		}

		/// <summary>
		/// 依據循序，獲得完整的Clause，設定 PersistenceCriteria 的 _status。
		/// </summary>
		protected void ProcessClause()
		{
			// Reset first, so a failure from an earlier pass does not carry over.
			this._status = true;
			this._clauseNode.AcceptVisitor( this );
		}


		protected void OnBeforePerform( PersistenceBroker persistenceBroker, 
			TransactionBroker transactionBroker, IDbCommand command )
		{
			// Event arguments are built only when a handler is attached.
			if( this.BeforePerform != null )
			{
				PersistenceEventArgs e = new PersistenceEventArgs( 
				    persistenceBroker, transactionBroker, command );
				this.BeforePerform( this, e );
			}
		}


		/// <summary>
		/// Triggers the event any time a table is accessed.
		/// </summary>
		protected void OnAfterPerform( PersistenceBroker persistenceBroker, 
			TransactionBroker transactionBroker, IDbCommand command )
		{
			if( this.AfterPerform != null )
			{
				PersistenceEventArgs e = new PersistenceEventArgs( 
				    persistenceBroker, transactionBroker, command );
				this.AfterPerform( this, e );
			}
		}
		#endregion
	}
}
