/*
 * Builds ODBC connection strings for a named connection setting. The constructor gives the shared
 * base-class fields empty or off defaults and marks the setting as needing a provider, with DSN
 * support available but off. GetConnectionString then turns those fields into semicolon-separated
 * keys, taking either a DSN route or a provider-and-server route.
 */
using System.Text;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;


namespace Braritor.HyperDAL {
  internal class OdbcConnectionSetting : HyperDAL.ConnectionSetting {
    internal OdbcConnectionSetting(string name) : base(name) {      
      _connectionKind = ConnectionKind.ODBC;
      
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

      _supportDataSource = true;
      _useSecurityInfo = true;
      _isDataSource = false;
      _dataSource = "";
      _provider = "";
      
      // Pooling is unsupported here, and GetConnectionString never emits pooling keys whatever
      // _pooling holds.
      _supportPooling = false;
      _hasPoolingParameters = false;
      _needProvider = true;

      _databaseType = DatabaseType.None;
    }
    
    public override string GetConnectionString(bool useCipher) {      
      StringBuilder sb = new StringBuilder();

      // The DSN route is used only when a DSN is both chosen and non-empty. It returns early, so
      // provider, database type and Persist Security Info are ignored. For example, DSN "Sales"
      // with user "u" gives "DSN=Sales;User ID=u;Password=..." with no trailing semicolon.
      if(_isDataSource && _dataSource != "") {
        sb.Append("DSN=" + _dataSource + ";");
        if(_userName != "") { sb.Append("User ID=" + _userName + ";"); }
        if(_password != "") { sb.Append("Password=" + (useCipher ? Cipher : _password)); }
        return sb.ToString();
      }

      if(_provider != "") { sb.Append("Provider=" + _provider + ";"); }

      // DatabaseType.None falls through both cases and adds no server or catalog keys.
      switch(_databaseType) {
        case DatabaseType.Service:
          if(_hostName != "") { sb.Append("Server=" + _hostName + ";"); }
          if(_databaseName != "") { sb.Append("Initial Catalog=" + _databaseName + ";"); }
          break;

        case DatabaseType.File:
          if(_databaseName != "") { sb.Append("Data Source=" + _databaseName + ";"); }
          break;
      }

      // A trusted connection replaces the user and password. For example, Service with host "srv",
      // database "db" and trusted gives "Server=srv;Initial
      // Catalog=db;Trusted_Connection=Yes;Integrated Security=SSPI;Persist Security Info=False".
      if(_useTrustedConnection) { sb.Append("Trusted_Connection=Yes;Integrated Security=SSPI;");}
      else {
        if(_userName != "") { sb.Append("User ID=" + _userName + ";"); }
        if(_password != "") { sb.Append("Password=" + (useCipher ? Cipher : _password) + ";"); }
      }
      sb.Append("Persist Security Info=" + _persistSecurityInfo.ToString());

      return sb.ToString();
    }
    
  }
}
