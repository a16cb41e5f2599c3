using System.Text;
using System.Web;
using System.Security.Cryptography;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	internal class SqlConnectionSetting : ConnectionSetting
	{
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

			if (_hostName != "")
				sb.Append(ShareNames.SqlConnectionString1 + _hostName + ShareNames.SqlConnectionString2);
			if (_databaseName != "")
				sb.Append(ShareNames.SqlConnectionString3 + _databaseName + ShareNames.SqlConnectionString4);
			if (_useTrustedConnection)
				sb.Append(ShareNames.SqlConnectionString5);
			else
			{
				if (_userName != "")
					sb.Append(ShareNames.SqlConnectionString6 + _userName + ShareNames.SqlConnectionString7);
				if (_password != "")
					sb.Append(ShareNames.SqlConnectionString8 + (useCipher ? ShareNames.SqlConnectionString9 : _password) + ShareNames.SqlConnectionString10);
			}

			sb.Append(ShareNames.SqlConnectionString11 + _persistSecurityInfo.ToString() + ShareNames.SqlConnectionString12);
			sb.Append(string.Intern(StringDecoder.DecodeString("", 2039043360)) + _pooling.ToString());
			if (_pooling)
			{
				sb.Append(ShareNames.SqlConnectionString13);
				sb.Append(ShareNames.SqlConnectionString19 + _enlist.ToString() + string.Intern(StringDecoder.DecodeString("", 1678818250)));
				sb.Append(ShareNames.SqlConnectionString14 + _lifeTime.ToString() + ShareNames.SqlConnectionString15);
				sb.Append(ShareNames.SqlConnectionString16 + _maxSize.ToString() + ShareNames.SqlConnectionString17);
				sb.Append(ShareNames.SqlConnectionString18 + _minSize.ToString());
			}

			return sb.ToString();
		}
	}
}
