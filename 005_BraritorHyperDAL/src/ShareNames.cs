namespace Braritor.HyperDAL
{
	/// <summary>
	/// Texts the data layer shares: SQL keywords, connection string keywords and resource keys.
	/// </summary>
	internal class ShareNames
	{
		internal const string UnhandledExceptionInPBroker = "UnhandledExceptionInPBroker";

		internal const string CommandCountStatement = "SELECT ";
		internal const string CommandFromStatement = " FROM ";
		internal const string CommandProxyWhereStatement = "(";
		internal const string CommandWhereStatement = " WHERE ";
		internal const string CommandOrderAscStatement = " ASC";
		internal const string CommandOrderDescStatement = " DESC";
		internal const string CommandOrderByStatement = " ORDER BY ";
		internal const string CommandCountEndStatement = ") CountTable";

		internal const string CommandOracleDataMarkLitteral = ":";
		internal const string CommandSQLDataMarkLitteral = "@";
		internal const string CommandMatchStatement = " AND ";
		internal const string CommandTableKeyword = "{table}";
		internal const string CommandUpdateColumnsKeyword = "{columns}";
		internal const string CommandFilterKeyword = "{filters}";

		internal const string SqlConnectionString1 = "Data Source=";
		internal const string SqlConnectionString2 = ";";
		internal const string SqlConnectionString3 = "Initial Catalog=";
		internal const string SqlConnectionString4 = ";";
		internal const string SqlConnectionString5 = "Integrated Security=SSPI;";
		internal const string SqlConnectionString6 = "User ID=";
		internal const string SqlConnectionString7 = ";";
		internal const string SqlConnectionString8 = "Password=";
		internal const string SqlConnectionString9 = ConnectionSetting.Cipher;
		internal const string SqlConnectionString10 = ";";
		internal const string SqlConnectionString11 = "Persist Security Info=";
		internal const string SqlConnectionString12 = ";";
		internal const string SqlConnectionString13 = ";";
		internal const string SqlConnectionString14 = "Connection Lifetime=";
		internal const string SqlConnectionString15 = ";";
		internal const string SqlConnectionString16 = "Max Pool Size=";
		internal const string SqlConnectionString17 = ";";
		internal const string SqlConnectionString18 = "Min Pool Size=";
		internal const string SqlConnectionString19 = "Enlist=";
	}
}
