using Braritor.SmartCore;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// ExpressionNode 表达式节点.
	/// </summary>
	internal class ExpressionNode:SourceSegment
	{
		/// <summary>
		/// 构造 ExpressionNode 对象.
		/// </summary>
		internal ExpressionNode(string text):base(text)
		{
			_type=NodeKind.Expression;
		}
	
		/// <summary>
		/// 执行处理.
		/// </summary>
		internal override void Accept(SourceSegment owner)
		{
			TemplateTranslator translator=owner as TemplateTranslator;

			if(translator==null)
				return;

			translator.RenderExpression(this);
		}
	}
}
