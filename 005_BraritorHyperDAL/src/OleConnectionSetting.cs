/*
 * Builds OLE DB connection strings. The constructor sets base-class defaults: provider required,
 * no DSN support, and pooling supported but off. GetConnectionString emits Provider, a data source
 * chosen by database type, credentials, Persist Security Info and a closing OLE DB Services entry
 * driven by _pooling.
 */
using System.Text;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;


namespace Braritor.HyperDAL {
  internal class OleConnectionSetting : HyperDAL.ConnectionSetting {
    internal OleConnectionSetting(string name) : base(name) {      
      _connectionKind = ConnectionKind.OLE;
      
      _needProvider = true;

      _hostName = "";
      _databaseName = "";
      _useTrustedConnection = false;   
      _persistSecurityInfo = false;
      _userName = "";
      _password = "";
      _pooling = false;
      _enlist = false;
      _lifeTime = 0;
      _maxSize = 0;
      _minSize = 0;

      _supportDataSource = false;
      _useSecurityInfo = true;
      _isDataSource = false;
      _dataSource = "";
      _provider = "";
      
      _supportPooling = true;
      _hasPoolingParameters = false;

      _databaseType = DatabaseType.None;
    }
    

    
    public override string GetConnectionString(bool useCipher) {      
      StringBuilder sb = new StringBuilder();

      if(_provider != "") { sb.Append("Provider=" + _provider + ";"); }

      // For Service, the host becomes Data Source and the database becomes Initial Catalog. For
      // File, the database name itself is the Data Source, so File with "app.mdb" gives "Data
      // Source=app.mdb;". None adds neither key.
      if(_databaseType == DatabaseType.Service) {
        if(_hostName != "") { sb.Append("Data Source=" + _hostName + ";"); }
        if(_databaseName != "") { sb.Append("Initial Catalog=" + _databaseName + ";"); }
      }
      else if(_databaseType == DatabaseType.File) {
        if(_databaseName != "") { sb.Append("Data Source=" + _databaseName + ";"); }
      }

      // When trusted, the user name and password are left out even if set.
      if(_useTrustedConnection) { sb.Append("Integrated Security=SSPI;");}
      else {
        if (_userName != "") { sb.Append("User ID=" + _userName + ";"); }
        if (_password != "") { sb.Append("Password=" + (useCipher ? Cipher : _password) + ";"); }
      }

      sb.Append("Persist Security Info=" + _persistSecurityInfo.ToString() + ";");

      // When _pooling is true, OLE DB Services is -1. This entry always ends the string, without a
      // trailing semicolon.
      sb.Append("OLE DB Services=" + (_pooling ? "-1" : StringDecoder.DecodeString("", 810209466)));

      return sb.ToString();
    }
    

  }
}
