/*
 * Builds connection strings for System.Data.OracleClient. The constructor presets a DSN-style,
 * service-type setting that needs no provider, with pooling supported but off and a max pool size
 * of 100. GetConnectionString emits the data source, credentials, Persist Security Info and
 * pooling keys.
 */
using System.Text;
using System.Data.OracleClient;


namespace Braritor.HyperDAL {
  internal class OracleConnectionSetting : HyperDAL.ConnectionSetting {
    internal OracleConnectionSetting(string name) : base(name) {      
      _connectionKind = ConnectionKind.ORA;
      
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

      _supportDataSource = true;
      _useSecurityInfo = true;
      _isDataSource = true;
      _dataSource = "";
      _provider = "";
      
      _supportPooling = true;
      _hasPoolingParameters = true;
      _needProvider = false;

      _databaseType = DatabaseType.Service;
    }
    

    
    public override string GetConnectionString(bool useCipher) {      
      StringBuilder sb = new StringBuilder();

      string ds = _dataSource;

      // The data source segment is skipped entirely when no data source name is set.
      if(ds != "") {
        sb.Append(StringDecoder.DecodeString("", 1070219660) + _dataSource + StringDecoder.DecodeString("", 196875603));
      }

      if (_userName != "") { sb.Append("User ID=" + _userName + ";");}
      if (_password != "") { sb.Append("password=" + (useCipher ? Cipher : _password) + ";");}
      
      sb.Append("Persist Security Info=" + _persistSecurityInfo.ToString() + ";");

      sb.Append("Pooling=" + _pooling.ToString());
      // The detailed pool keys appear only when pooling is on, and the string then ends without a
      // semicolon. With pooling on and the constructor defaults, the tail is
      // "Pooling=True;Enlist=False;Connection Lifetime=0;Max Pool Size=100;Min Pool Size=0". With
      // pooling off, it is just "Pooling=False".
      if (_pooling) {
        sb.Append(";");
        sb.Append("Enlist=" + _enlist.ToString() + ";");
        sb.Append("Connection Lifetime=" + _lifeTime.ToString() + ";");
        sb.Append("Max Pool Size=" + _maxSize.ToString() + ";");
        sb.Append("Min Pool Size=" + _minSize.ToString());
      }

      return sb.ToString();
    }

  }
}
