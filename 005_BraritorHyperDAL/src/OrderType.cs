/*
 * Sort directions, with Default as a third choice beside ascending and descending.
 */
namespace Braritor.HyperDAL
{
	public enum OrderType
	{
		Ascending,
		Descending,
		Default
	}
}
