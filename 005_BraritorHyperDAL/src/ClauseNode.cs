namespace Braritor.HyperDAL
{
	public class ClauseNode : CriteriaNode
	{
		//是否包含括号
		private bool _includeBracket;
		//是否存在连续的两个非逻辑值
		private bool _isTwoCriteria;
		//节点的子节点
		private CriteriaNodeCollection _criteriaNodes;

		//构造函数
		internal ClauseNode(CriteriaNode parentNode) : base (parentNode) 
		{
			//设置此节点的类别为Clause
			_nodeType = Braritor.HyperDAL.NodeType.Clause;
			//初始化_includeBracket为false
			_includeBracket = false;
			//初始化_isTwoCriteria为false
			_isTwoCriteria = false;
			//初始化节点子集合
			_criteriaNodes = new CriteriaNodeCollection();
		}

		/// <summary>
		/// 判定是否增加括号
		/// </summary>
		public bool  IncludeBracket
		{
			set
			{
				//设置是否增加括号的标志
				_includeBracket = value;
			}
			get{return _includeBracket;}
		}

		/// <summary>
		/// 返回子节点
		/// </summary>
		public CriteriaNodeCollection  CriteriaNodes
		{
			get{return _criteriaNodes;}
		}

		//判定子节点集合中的节点顺序是否有误
		internal bool TryAddOperator(CriteriaNode addNode)
		{
			//判定增加的节点类型
			switch(addNode.NodeType)
			{
				//若为逻辑运算符
				case Braritor.HyperDAL.NodeType.Operator:
					//先加入现有的表达式
					if (_isTwoCriteria)
					{
						//恢复
						_isTwoCriteria = false;
						//加入现有的关系表达式
						_criteriaNodes.Add(addNode);
						//正常退出
						return true;
					}
					//加入现有的关系表达式
					else
						//无需修改
						return false;
				//其他情况，则暂时存储现有的Node
				default:
					//若为已连续两个表达式，则退出
					if (_isTwoCriteria)
						//无需修改
						return false;
					//重置
					_isTwoCriteria = true;
					//增加此节点到节点集合中
					_criteriaNodes.Add(addNode);
					//正常退出
					return true;
			}
		}

		//创建SQL语句（连接方式设置为解析式）
		internal override void AcceptVisitor(PersistenceCriteria criteria)
		{
			//加入条件语句
			criteria.ProcessClauseNode(this);
		}

	}
}
