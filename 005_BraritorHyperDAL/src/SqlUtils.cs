namespace Braritor.HyperDAL
{
	internal class SqlUtils
	{
		internal const string ORA_PARAM_DELIMITER = ":";
		internal const string OTHER_PARAM_DELIMITER = "@";
	}
}
