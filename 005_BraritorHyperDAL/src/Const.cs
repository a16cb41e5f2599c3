namespace Braritor.HyperDAL
{
	internal class Const
	{
		/// <summary>
		/// Ends the name of the upper bound's parameter of a BETWEEN predicate.
		/// </summary>
		internal const string HDAL_BETWEEN_ALIAS = "_Between";
	}
}
