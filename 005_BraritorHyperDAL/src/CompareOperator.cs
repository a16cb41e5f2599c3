/*
 * Int-backed comparison operators in which Equal is zero, the default value.
 */
namespace Braritor.HyperDAL
{
	public enum CompareOperator : int
	{
		Equal,
		LessOrGreater,
		NotEqual,
		Greater,
		GreaterOrEqual,
		NotGreater,
		Less,
		LessOrEqual,
		NotLess
	}
}
