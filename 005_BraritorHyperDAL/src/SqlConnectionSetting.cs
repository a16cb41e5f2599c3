/*
 * Holds SQL Server connection settings with their defaults and renders them into a connection
 * string of separated key-value entries.
 */
using System.Text;
using System.Web;
using System.Security.Cryptography;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	internal class SqlConnectionSetting : ConnectionSetting
	{
		/// <summary>
		/// Defaults are pooling off, no trusted connection, pool sizes 0 to 100 and lifetime 0,
		/// with host, database and credentials empty.
		/// </summary>
		internal SqlConnectionSetting(string name) : base(name)
		{
			_connectionKind = ConnectionKind.SQL;
			_supportDataSource = false;
			_supportPooling = true;
			_hasPoolingParameters = true;
			_needProvider = false;
			_useSecurityInfo = true;
			_isDataSource = false;
			_dataSource = "";
			_provider = "";
			_databaseType = DatabaseType.Service;
			_hostName = "";
			_databaseName = "";
			_useTrustedConnection = false;
			_persistSecurityInfo = false;
			_userName = "";
			_password = "";
			_pooling = false;
			_enlist = false;
			_lifeTime = 0;
			_maxSize = 100;
			_minSize = 0;
		}

		public override string GetConnectionString(bool useCipher)
		{
			StringBuilder sb = new StringBuilder();

			// Host and database entries are left out when empty.
			if (_hostName != "")
				sb.Append(ShareNames.SqlDataSource + _hostName + ShareNames.SqlSeparator);
			if (_databaseName != "")
				sb.Append(ShareNames.SqlInitialCatalog + _databaseName + ShareNames.SqlSeparator);
			// Integrated security replaces user id and password, which are then left out even if
			// they are set.
			if (_useTrustedConnection)
				sb.Append(ShareNames.SqlIntegratedSecurity);
			else
			{
				if (_userName != "")
					sb.Append(ShareNames.SqlUserId + _userName + ShareNames.SqlSeparator);
				if (_password != "")
					sb.Append(ShareNames.SqlPassword + (useCipher ? ShareNames.SqlPasswordCipher : _password) + ShareNames.SqlSeparator);
			}

			// Booleans render through bool.ToString, giving True or False.
			sb.Append(ShareNames.SqlPersistSecurityInfo + _persistSecurityInfo.ToString() + ShareNames.SqlSeparator);
			sb.Append(string.Intern(StringDecoder.DecodeString("", 2039043360)) + _pooling.ToString());
			// Pool entries are added only when pooling is on; otherwise the string ends with the
			// pooling entry and no separator.
			if (_pooling)
			{
				sb.Append(ShareNames.SqlSeparator);
				sb.Append(ShareNames.SqlEnlist + _enlist.ToString() + string.Intern(StringDecoder.DecodeString("", 1678818250)));
				sb.Append(ShareNames.SqlConnectionLifetime + _lifeTime.ToString() + ShareNames.SqlSeparator);
				sb.Append(ShareNames.SqlMaxPoolSize + _maxSize.ToString() + ShareNames.SqlSeparator);
				sb.Append(ShareNames.SqlMinPoolSize + _minSize.ToString());
			}

			return sb.ToString();
		}
	}
}
