/*
 * Defines a criteria-tree node that combines criteria with AND when IsAndOperator is true. New
 * nodes default to AND.
 */
namespace Braritor.HyperDAL {
  public class OperatorNode : CriteriaNode {
    #region Fields

    private bool _isAndOperator;
        
    #endregion


    #region Constructor

    internal OperatorNode(CriteriaNode parentNode) : base(parentNode) {      
      _nodeType = HyperDAL.NodeType.Operator;

      _isAndOperator = true;
    }

    #endregion


    #region Properties

    public bool IsAndOperator {
      get { return _isAndOperator; }

      set { _isAndOperator = value; }
    }

    #endregion

    
    #region Methods
    
    /// <summary>
    /// Double dispatch lets PersistenceCriteria, not the node, decide how the operator is
    /// processed.
    /// </summary>
    internal override void AcceptVisitor(PersistenceCriteria pc) {
      pc.ProcessOperatorNode(this);
    }
    
    #endregion    
  }
}
