/*
 * Int-backed predicate kinds, where BetweenPredicate is zero and Unknown comes last.
 */
namespace Braritor.HyperDAL
{
	public enum PredicateKind : int
	{
		BetweenPredicate,
		CommonPredicate,
		InPredicate,
		NullPredicate,
		StringPredicate,
		CustomPredicate,
		Unknown
	}
}
