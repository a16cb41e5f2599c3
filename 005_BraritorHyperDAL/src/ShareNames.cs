namespace Braritor.HyperDAL
{
	/// <summary>
	/// Texts the data layer shares: SQL keywords, connection string keywords and resource keys.
	/// </summary>
	internal class ShareNames
	{
		internal const string UnhandledExceptionInPBroker = "UnhandledExceptionInPBroker";

		/// <summary>
		/// The leading and trailing spaces let these pieces be joined with no separator added
		/// between them.
		/// </summary>
		internal const string CommandCountStatement = "SELECT ";
		internal const string CommandFromStatement = " FROM ";
		internal const string CommandProxyWhereStatement = "(";
		internal const string CommandWhereStatement = " WHERE ";
		internal const string CommandOrderAscStatement = " ASC";
		internal const string CommandOrderDescStatement = " DESC";
		internal const string CommandOrderByStatement = " ORDER BY ";
		/// <summary>
		/// This closes a wrapped query as a derived table named CountTable.
		/// </summary>
		internal const string CommandCountEndStatement = ") CountTable";

		/// <summary>
		/// Parameter markers: ':' prefixes Oracle parameter names and '@' prefixes all others.
		/// SqlUtils reuses both.
		/// </summary>
		internal const string CommandOracleDataMarkLiteral = ":";
		internal const string CommandSQLDataMarkLiteral = "@";
		internal const string CommandMatchStatement = " AND ";
		/// <summary>
		/// Placeholders in statement templates, replaced by the table, the column list and the
		/// filters.
		/// </summary>
		internal const string CommandTableKeyword = "{table}";
		internal const string CommandUpdateColumnsKeyword = "{columns}";
		internal const string CommandFilterKeyword = "{filters}";

		/// <summary>
		/// Each keyword ends with '=' so that its value follows directly. SqlSeparator closes each
		/// pair.
		/// </summary>
		internal const string SqlDataSource = "Data Source=";
		internal const string SqlSeparator = ";";
		internal const string SqlInitialCatalog = "Initial Catalog=";
		/// <summary>
		/// This entry carries its own value and separator.
		/// </summary>
		internal const string SqlIntegratedSecurity = "Integrated Security=SSPI;";
		internal const string SqlUserId = "User ID=";
		internal const string SqlPassword = "Password=";
		internal const string SqlPasswordCipher = ConnectionSetting.Cipher;
		internal const string SqlPersistSecurityInfo = "Persist Security Info=";
		internal const string SqlConnectionLifetime = "Connection Lifetime=";
		internal const string SqlMaxPoolSize = "Max Pool Size=";
		internal const string SqlMinPoolSize = "Min Pool Size=";
		internal const string SqlEnlist = "Enlist=";
	}
}
