namespace Braritor.HyperDAL
{
	internal class SqlUtils
	{
		internal const string ORA_PARAM_DELIMITOR = ":";
		internal const string OTHER_PARAM_DELIMITOR = "@";
	}
}
