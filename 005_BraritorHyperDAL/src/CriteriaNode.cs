/*
 * Builds the nodes of a criteria tree, where each node keeps a link to its parent node and a node
 * type, and leaf predicates are handed to a PersistenceCriteria visitor. PredicateNode.Create maps
 * a PredicateKind to one of six predicate subclasses. The base predicate adds empty command text
 * and applies nothing to a command, so each subclass must supply its own SQL text and parameters.
 * Dispose does nothing except stop finalization.
 */
using System;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Summary description for CriteriaNode.
	/// </summary>
	public abstract class CriteriaNode : MarshalByRefObject, IDisposable
	{	
		/// <summary>
		/// The type starts as Unknown, and derived constructors overwrite it; PredicateNode, for
		/// example, sets Predicate.
		/// </summary>
		internal CriteriaNode( CriteriaNode parentNode)
		{
			_parentNode = parentNode;
			_nodeType = NodeType.Unknown;
		}

		public CriteriaNode ParentNode
		{
			get { return _parentNode; }
		}

		public NodeType NodeType
		{
			get { return _nodeType; }
		}

		/// <summary>
		/// This is the double-dispatch hook for the visitor. The base does nothing, so a node kind
		/// that does not override it is skipped when the visitor walks the tree.
		/// </summary>
		internal virtual void AcceptVisitor( PersistenceCriteria visitor )
		{
		}

		#region Dispose()
		// *******************************************************************
		// Dispose()
		// *******************************************************************
		private void Dispose( bool disposing )
		{
		}
		
		/// <summary>
		/// Both the finalizer and Dispose() call the empty Dispose(bool). SuppressFinalize then
		/// keeps the finalizer from running once the node has been disposed explicitly.
		/// </summary>
		~CriteriaNode()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion

		protected CriteriaNode _parentNode;
		protected NodeType _nodeType;
	}

	/// <summary>
	/// Summary description for PredicateNode.
	/// </summary>
	public class PredicateNode : CriteriaNode
	{
		/// <summary>
		/// Returns null for PredicateKind.Unknown and for any kind not listed below, so callers
		/// must check the result. Every branch passes the same parent and persistence object to the
		/// new predicate.
		/// </summary>
		internal static PredicateNode Create( CriteriaNode parentNode, PersistenceObject persistenceObject, PredicateKind kind )
		{
			PredicateNode predicateNode = null;

			switch( kind )
			{
				case PredicateKind.NullPredicate:
					predicateNode = new NullPredicate( parentNode, persistenceObject );
					break;

				case PredicateKind.StringPredicate:
					predicateNode = new StringPredicate( parentNode, persistenceObject );
					break;

				case PredicateKind.CustomPredicate:
					predicateNode = new CustomPredicate( parentNode, persistenceObject );
					break;

				case PredicateKind.BetweenPredicate:
					predicateNode = new BetweenPredicate( parentNode, persistenceObject );
					break;

				case PredicateKind.CommonPredicate:
					predicateNode = new CommonPredicate( parentNode, persistenceObject );
					break;

				case PredicateKind.InPredicate:
					predicateNode = new InPredicate( parentNode, persistenceObject );
					break;
			}

			return predicateNode;
		}

		/// <summary>
		/// Being protected, it can only be reached through Create or a subclass. This constructor
		/// leaves _kind as Unknown, so Kind reports whatever a subclass assigns afterwards.
		/// </summary>
		protected PredicateNode( CriteriaNode parentNode, PersistenceObject persistenceObject ) : base ( parentNode )
		{
			_nodeType = NodeType.Predicate;

			_kind = PredicateKind.Unknown;
			_attributeName = "";
			_values = null;
			_persistenceObject = persistenceObject;
		}

		public PredicateKind Kind
		{
			get { return _kind; }
		}

		public PersistenceObject PersistenceObject
		{
			get { return _persistenceObject; }
		}

		public string AttributeName
		{
			get { return _attributeName; }
			set { _attributeName = value; }
		}

		public object[] Values
		{
			get { return _values; }
			set { _values = value; }
		}

		internal override void AcceptVisitor( PersistenceCriteria visitor )
		{
			visitor.ProcessPredicateNode( this );
		}

		/// <summary>
		/// The defaults, empty text here and true from ApplyToCommand, mean that a predicate
		/// contributes nothing and still counts as applied successfully.
		/// </summary>
		internal virtual string GetCommandText( ConnectionKind connectionKind )
		{
			return "";
		}

		internal virtual bool ApplyToCommand( System.Data.IDbCommand command, ConnectionKind connectionKind )
		{
			return true;
		}

		protected PredicateKind _kind;
		protected string _attributeName;
		protected object[] _values;
		protected PersistenceObject _persistenceObject;
	}
}
