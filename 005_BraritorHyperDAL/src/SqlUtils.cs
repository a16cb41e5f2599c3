namespace Braritor.HyperDAL
{
	internal class SqlUtils
	{
		/// <summary>
		/// These alias the ShareNames markers, so the two can never differ.
		/// </summary>
		internal const string ORA_PARAM_DELIMITER = ShareNames.CommandOracleDataMarkLiteral;
		internal const string OTHER_PARAM_DELIMITER = ShareNames.CommandSQLDataMarkLiteral;
	}
}
