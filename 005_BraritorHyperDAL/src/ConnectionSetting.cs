/*
 * Holds the settings for a database connection of one of four kinds (ODBC, OLE DB, Oracle, SQL
 * Server) and turns them into ADO.NET objects. CreateConnectionSetting picks the subclass for a
 * ConnectionKind and returns null when construction fails or the license's platform list leaves
 * that kind out. Protected capability flags, which this class only reads, gate every property
 * below: when a flag is off, setters ignore the value and getters return "", false or 0.
 * CreateConnection, CreateDbDataAdapter, TestConnectionSetting and GetDatabaseTableNames switch on
 * the kind and use the subclass's GetConnectionString. ToXmlElement and ReadFromXml round-trip the
 * fields as "param" elements, with the password DES-encrypted and Base64-encoded. Failures are
 * generally logged through PersistenceBroker.PushMessage and turned into null, false or "" rather
 * than thrown.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.OracleClient;
using System.Data.SqlClient;

using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// information about connection setting
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public abstract class ConnectionSetting : MarshalByRefObject , ICloneable , IDisposable
	{
		#region [for encryption key]
		/// <summary>
		/// Encryption and Decryption use this constant's Encoding.Default bytes as the DES
		/// initialization vector for every kind, and the four constants below as the DES key for
		/// the matching ConnectionKind. Changing any of them makes passwords already saved by
		/// ToXmlElement fail to decrypt. DES needs 8-byte keys and IVs, so a value of another
		/// length makes the assignment throw, and the caller gets "".
		/// </summary>
		private const string ENCRYPTION_KEY = "U21hcnQ=";					/// SMART
		private const string ENCRYPTION_KEY_ODBC = "e09EQkN9";				/// {ODBC}
		private const string ENCRYPTION_KEY_OLE = "e09MRX0=";				/// {OLE}
		private const string ENCRYPTION_KEY_ORACLE = "e09SQX0=";			/// {ORA}
		private const string ENCRYPTION_KEY_SQLSERVER = "e1NRTH0=";			/// {SQL}
		#endregion

		/// <summary>
		/// Stands for the password in a connection string that is shown.
		/// </summary>
		internal const string Cipher = "********";

		#region [protected members]
		protected	string				_name;						/// Setting name
		protected	ConnectionKind		_connectionKind;			/// ConnectionKind
		/// Optional Settings
		protected	bool				_supportDataSource;			/// Specifies whether support DataSource or not
		protected	bool				_supportPooling;			/// Specifies whether support Pooling or not
		protected	bool				_hasPoolingParameters;		/// Specifies whether has Pooling parameters or not
		protected	bool				_needProvider;				/// Specifies whether need Provider or not
		protected	bool				_useSecurityInfo;			/// Specifies whether to use security informations or not
		/// common settings
		protected	bool				_isDataSource;				/// Specifies whether database name is datasource name or not
		protected	string				_dataSource;				/// Datasource
		protected	string				_provider;					/// Provider
		protected	DatabaseType		_databaseType;				/// DatabaseType
		protected	string				_hostName;					/// HostName
		protected	string				_databaseName;				/// DatabaseName
		protected	string				_userName;					/// UserName
		protected	string				_password;					/// Password
		protected	bool				_persistSecurityInfo;		/// Security information
		protected	bool				_useTrustedConnection;		/// Trusted Connection
		protected	bool				_pooling;					/// Pooling
		/// Connection Pooling settings
		protected	bool				_enlist;					/// Enlist
		protected	int					_lifeTime;					/// Connection Lifetime
		protected	int					_maxSize;					/// Maximum Pool Size
		protected	int					_minSize;					/// Minimum Pool Size
		#endregion

		#region [GetConnectionString]
		/// <summary>
		/// Get connection string base on this setting
		/// </summary>
		/// <returns>ConnectionString</returns>
		public abstract string GetConnectionString(bool useCipher);
		#endregion

		/// <summary>
		/// Makes Dispose idempotent, so the license is released at most once whether Dispose() or
		/// the finalizer runs first.
		/// </summary>
		private bool _disposed =false;
		private SmartLicense _license;

		#region [Static method]
		/// <summary>
		/// Create ConnectionSetting object
		/// </summary>
		/// <param name="name">setting name</param>
		/// <param name="kind">connection type</param>
		/// <returns>ConnectionSetting object</returns>
		public static ConnectionSetting CreateConnectionSetting(string name , ConnectionKind kind)
		{
			// A constructor that throws, for example when LicenseManager.Validate rejects the
			// license, is caught below and reported as a null result. A kind outside the four
			// cases also leaves setting null.
			ConnectionSetting setting = null;
			string odataSource;

			try
			{
				switch(kind)
				{
					case ConnectionKind.ODBC:
						setting = new OdbcConnectionSetting(name);
						break;
					case ConnectionKind.OLE:
						setting = new OleConnectionSetting(name);
						break;
					case ConnectionKind.ORA:
						setting = new OracleConnectionSetting(name);
						break;
					case ConnectionKind.SQL:
						setting = new SqlConnectionSetting(name);
						break;
				}
			}
			catch
			{
				setting = null;
			}

			if (setting == null )
			{
				return null;
			}

			// A null license or a missing PLATFORM_EXT entry allows every kind. Otherwise the
			// entry is a ';'-separated list of ConnectionKind names, compared without regard to
			// case: with "odbc;SQL", kinds ODBC and SQL are returned and ORA gives null. Each item
			// must be a valid name, because Enum.Parse runs outside the try and any exception it
			// throws reaches the caller.
			if ( setting.License != null )
			{
				string[] list;
				odataSource = (string)setting.License[SmartLicense.PLATFORM_EXT];
				if ( odataSource != null )
				{
					list = odataSource.Split( new char[]{ ';' } );;
					bool found = false;
					foreach ( string tp in list )
					{
						ConnectionKind ckind = (ConnectionKind)Enum.Parse(typeof(ConnectionKind) , tp , true );
						if ( ckind == kind )
						{
							found = true;
							break;
						}
					}
					if ( !found )
					{
						return null;
					}
				}
			}

			return setting;
		}
		#endregion

		#region [constructor]
		/// <summary>
		/// Create ConnectionSetting object
		/// </summary>
		/// <param name="name">setting name</param>
		protected ConnectionSetting(string name )
		{
			// LicenseManager.Validate throws when no valid license is granted. The 'as' cast
			// leaves _license null for a license of another type, which CreateConnectionSetting
			// treats as no platform restriction.
			_license = LicenseManager.Validate(typeof(ConnectionSetting) , this ) as SmartLicense;
			_name = name;
		}
		#endregion

		#region [properties]
		public string	Name
		{
			get{return _name;}
		}
		public ConnectionKind Kind
		{
			get{return _connectionKind;}
		}
		/// Support Datasource
		public bool SupportDataSource
		{
			get{return _supportDataSource;}
		}
		/// Support Pooling
		public bool SupportPooling
		{
			get{return _supportPooling;}
		}
		/// Has Pooling Parameters
		public bool HasPoolingParameters
		{
			get{return _hasPoolingParameters;}
		}
		/// Need Provider
		public bool NeedProvider
		{
			get{return _needProvider;}
		}
		/// Use Security Informations
		public bool UseSecurityInfo
		{
			get{return _useSecurityInfo;}
		}

		internal SmartLicense License
		{
			get
			{
				return _license;
			}
		}

		/// Use Datasource
		public virtual bool IsDataSource
		{
			// Reports true only while data sources are supported. The setter drops the value
			// otherwise, so the field keeps its earlier state.
			get{return _supportDataSource&&_isDataSource;}
			set{if( _supportDataSource ){_isDataSource=value;}}
		}
		/// Datasource Name
		public string DataSource
		{
			// Gives "" instead of the stored value when data sources are unsupported. Null
			// assignments are ignored, so the field keeps its previous value.
			get
			{
				if (_supportDataSource)
				{
					return _dataSource;
				}
				return "";
			}

			set
			{
				if (_supportDataSource&&value!=null)
				{
					_dataSource = value;
				}
			}
		}
		/// Provider
		public string Provider
		{
			get
			{
				if (_needProvider)
				{
					return _provider;
				}
				return "";
			}
			set
			{
				if (_needProvider&&value!=null)
				{
					_provider = value;
				}
			}
		}
		/// DatabaseType
		public	DatabaseType Type
		{
			get{return _databaseType;}
			set{_databaseType=value;}
		}
		/// HostName
		public string HostName
		{
			get
			{
				// Tests the raw _isDataSource field, which ReadFromXml can set without the
				// _supportDataSource check that IsDataSource applies.
				if (!_isDataSource)
				{
					return _hostName;
				}
				return "";
			}
			set{if(!_isDataSource&&value!=null){_hostName=value;}}
		}
		/// DatabaseName
		public string DatabaseName
		{
			get
			{
				if(!_isDataSource){return _databaseName;}
				return "";
			}
			set{if(!_isDataSource&&value!=null){_databaseName=value;}}
		}
		/// UserName
		public string UserName
		{
			get
			{
				// The same rule covers Password, PersistSecurityInfo and UseTrustedConnection:
				// with _useSecurityInfo false, they read as "" or false and ignore assignments.
				if (_useSecurityInfo)
				{
					return _userName;
				}
				return "";
			}
			set
			{
				if (_useSecurityInfo&&value!=null)
				{
					_userName = value;
				}
			}
		}
		/// Password
		public string Password
		{
			get
			{
				if (_useSecurityInfo)
				{
					return _password;
				}
				return "";
			}
			set
			{
				if (_useSecurityInfo&&value!=null)
				{
					_password = value;
				}
			}
		}
		/// Persist Security Info
		public bool PersistSecurityInfo
		{
			get{return _useSecurityInfo&&_persistSecurityInfo;}
			set{if(_useSecurityInfo)_persistSecurityInfo = value;}
		}
		/// Use Trusted Connection
		public bool UseTrustedConnection
		{
			get{return _useSecurityInfo&&_useTrustedConnection;}
			set{if(_useSecurityInfo)_useTrustedConnection = value;}
		}
		/// Connection Pooling
		public bool Pooling
		{
			get{return _supportPooling&&_pooling;}
			set{if(_supportPooling)_pooling = value;}
		}
		/// Enlist
		public bool Enlist
		{
			// Enlist needs both pooling flags, unlike Pooling, which needs only _supportPooling.
			get{return _supportPooling&&_hasPoolingParameters&&_enlist;}
			set{if(_supportPooling&&_hasPoolingParameters)_enlist = value;}
		}
		/// Connection Lifetime
		public int LifeTime
		{
			get
			{
				// Reads as 0 when pooling parameters are off, so a 0 cannot tell an unsupported
				// value from a stored 0.
				if (_supportPooling&&_hasPoolingParameters)
				{
					return _lifeTime;
				}
				return 0;
			}
			set
			{
				if (_supportPooling&&_hasPoolingParameters)
				{
					_lifeTime = value;
				}
			}
		}
		/// Maximum Pool Size
		public int MaxSize
		{
			get
			{
				if (_supportPooling&&_hasPoolingParameters)
				{
					return _maxSize;
				}
				return 0;
			}
			set
			{
				if (_supportPooling&&_hasPoolingParameters)
				{
					_maxSize = value;
				}
			}
		}
		/// Minimum Pool Size
		public int MinSize
		{
			get
			{
				if (_supportPooling&&_hasPoolingParameters)
				{
					return _minSize;
				}
				return 0;
			}
			set
			{
				if (_supportPooling&&_hasPoolingParameters)
				{
					_minSize = value;
				}
			}
		}
		#endregion

		#region [public methods]
		/// <summary>
		/// Build connection string base on this setting
		/// </summary>
		/// <returns>connection string</returns>
		public string GetConnectionString( )
		{
			// Every connection this class builds gets its string through this overload, with
			// useCipher false.
			return GetConnectionString(false);
		}

		#region [GetDatabaseTableNames]
		/// <summary>
		/// Retrieve database TableNames from OleDbConnection
		/// </summary>
		/// <returns>database table names</returns>
		public string[] GetDatabaseTableNames( )
		{
			string[] tableNames = null;
			DataTable schemaTable = null;

			// Only OLE DB is handled. For any other kind the result is null, the same value a
			// failure gives.
			if (_connectionKind != ConnectionKind.OLE)
			{
				return null;
			}

			OleDbConnection conn = new OleDbConnection();

			try
			{
				conn.ConnectionString = GetConnectionString( );
				conn.Open();

				// The restriction array matches the OLE DB TABLES columns (catalog, schema, name,
				// type). Only the type is fixed, to "TABLE", so views and system tables are left
				// out.
				schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
					new object[] { null, null, null, "TABLE" });
				// The schema rows are already in the DataTable, so the connection can close before
				// they are read.
				conn.Close();

				tableNames = new string[schemaTable.Rows.Count];

				for (int i = 0; i < schemaTable.Rows.Count; i++)
				{
					DataRow row = schemaTable.Rows[i];
					string tableName;
					tableName = row["TABLE_NAME"] as string;
					// A DBNull name becomes "", so the array keeps one entry per row. Rows named
					// A, null and C give {"A", "", "C"}.
					tableNames[i] = tableName == null ? "" : tableName;
				}
			}
			catch (Exception ex)
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_GETDATABASENAMES" , System.Globalization.CultureInfo.CurrentCulture ) );

				// The connection is closed only if it is still open, for instance when
				// GetOleDbSchemaTable failed after Open succeeded.
				if (conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
				tableNames = null;
			}
			return tableNames;
		}
		#endregion

		#region [CreateDbDataAdapter]
		/// <summary>
		/// Build X DataAdapter object base on this setting.
		/// </summary>
		/// <returns>X DataAdapter object</returns>
		public DbDataAdapter CreateDbDataAdapter( )
		{
			DbDataAdapter adapter = null;
			// The adapter comes back without a connection or commands; a kind outside the four
			// returns null.
			switch(_connectionKind)
			{
				case ConnectionKind.ODBC:
					adapter = new OdbcDataAdapter();
					break;
				case ConnectionKind.OLE:
					adapter = new OleDbDataAdapter();
					break;
				case ConnectionKind.ORA:
					adapter = new OracleDataAdapter();
					break;
				case ConnectionKind.SQL:
					adapter = new SqlDataAdapter();
					break;
			}
			return adapter;
		}
		#endregion

		#region [CreateConnection]
		/// <summary>
		/// Build X Connection object base on this setting.
		/// </summary>
		/// <returns>X Connection object</returns>
		public IDbConnection CreateConnection( )
		{
			IDbConnection conn = null;
			switch(_connectionKind)
			{
				case ConnectionKind.ODBC:
					conn = new OdbcConnection();
					break;
				case ConnectionKind.OLE:
					conn = new OleDbConnection();
					break;
				case ConnectionKind.ORA:
					conn = new OracleConnection();
					break;
				case ConnectionKind.SQL:
					conn = new SqlConnection();
					break;
			}
			// For a kind outside the four, conn is still null here. The resulting exception, like
			// a connection string the provider rejects, is caught, so the caller gets null either
			// way.
			try
			{
				conn.ConnectionString = GetConnectionString( );
			}
			catch(Exception ex)
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_CREATECONNECTION" , System.Globalization.CultureInfo.CurrentCulture ) );
				conn = null;
			}

			return conn;
		}
		#endregion

		#region [TestConnectionSetting]
		/// <summary>
		/// Test connection
		/// </summary>
		/// <returns>Test result</returns>
		public bool TestConnectionSetting()
		{
			// A null connection means creation already failed and was logged. Otherwise success
			// means Open and Close both completed.
			IDbConnection conn = CreateConnection( );
			if ( conn == null )
			{
				return false;
			}
			try
			{
				conn.Open( );
				conn.Close( );
				return true;
			}
			catch(Exception ex)
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_TESTCONNECTION" , System.Globalization.CultureInfo.CurrentCulture ) );
				return false;
			}
		}
		#endregion

		#region [Clone]
		/// <summary>
		/// Clone setting object
		/// </summary>
		/// <returns>Cloned setting object</returns>
		public object Clone()
		{
			// The copy goes through CreateConnectionSetting, so it can be null when the license no
			// longer allows this kind. Values pass through the property setters, so the copy drops
			// any value its flags do not support, and null strings are skipped.
			ConnectionSetting setting = CreateConnectionSetting( _name , _connectionKind );
			if ( setting == null )
			{
				return null;
			}
			setting.DataSource = _dataSource;
			setting.DatabaseName = _databaseName;
			setting.Enlist = _enlist;
			// HostName and DatabaseName are assigned before IsDataSource. That way they are copied
			// while the new object's data-source flag has not yet been set from this one's.
			setting.HostName = _hostName;
			setting.IsDataSource = _isDataSource;
			setting.LifeTime = _lifeTime;
			setting.MaxSize = _maxSize;
			setting.MinSize = _minSize;
			setting.Password = _password;
			setting.PersistSecurityInfo = _persistSecurityInfo;
			setting.Pooling = _pooling;
			setting.Provider = _provider;
			setting.Type = _databaseType;
			setting.UserName = _userName;
			setting.UseTrustedConnection = _useTrustedConnection;
			return setting;
		}
		#endregion

		#region [internal methods]
		/// <summary>
		/// Reads the "param" children written by ToXmlElement and assigns fields directly,
		/// bypassing the capability checks in the property setters. Names it does not recognize are
		/// skipped. A missing name or value attribute, or a value that fails to parse, stops the
		/// loop at that entry: earlier entries stay applied, later ones are lost, and the error is
		/// logged.
		/// </summary>
		internal void ReadFromXml(XmlNode node)
		{
			try 
			{
				if (node.ChildNodes.Count > 0)
				{
					string key, value;
					foreach ( XmlNode subNode in node.ChildNodes )
					{
						if (subNode.Name != "param")
						{
							continue;						
						}
						key = subNode.Attributes["name"].Value;
						value = subNode.Attributes["value"].Value;

						if ( key == null )
						{
							continue;
						}

						switch( key )
						{
							case "_isDataSource":
								// bool.Parse accepts the "True"/"False" text that WriteElement
								// writes through bool.ToString, in any case.
								_isDataSource = bool.Parse(value);
								break;
							case "_persistSecurityInfo":
								_persistSecurityInfo = bool.Parse(value);
								break;
							case "_useTrustedConnection":
								_useTrustedConnection = bool.Parse(value);
								break;
							case "_pooling":
								_pooling = bool.Parse(value);
								break;
							case "_enlist":
								_enlist = bool.Parse(value);
								break;
							case "_lifeTime":
								_lifeTime = int.Parse(value);
								break;
							case "_maxSize":
								_maxSize = int.Parse(value);
								break;
							case "_minSize":
								_minSize = int.Parse(value);
								break;
							case "_dataSource":
								_dataSource = value;
								break;
							case "_provider":
								_provider = value;
								break;
							case "_hostName":
								_hostName = value;
								break;
							case "_databaseName":
								_databaseName = value;
								break;
							case "_userName":
								_userName = value;
								break;
							case "_password":
								// Decryption gives "" when security info is off or the text cannot
								// be decrypted, so a bad stored value leaves an empty password
								// rather than an error.
								_password = Decryption(value);
								break;
							case "_databaseType":
								// Parsed without regard to case, to match the enum name
								// WriteElement writes; an unknown name throws and ends the read as
								// above.
								_databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType),value,true);
								break;
						}
					}
				}
			}
			catch (Exception ex) 
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_LOADCONN" , System.Globalization.CultureInfo.CurrentCulture ) );
			}
		}

		/// <summary>
		/// Writes a "database" element with the setting name and kind name, plus one "param" child
		/// per field in a fixed order. WriteElement returns null for empty string fields, so those
		/// are left out, and ReadFromXml then keeps whatever value the new object already has.
		/// </summary>
		internal XmlElement ToXmlElement(XmlDocument doc)
		{
			if ( doc == null )
			{
				return null;
			}

			XmlElement root = doc.CreateElement( "database" );
			root.SetAttribute( "name" , _name );
			root.SetAttribute( "typename" , _connectionKind.ToString() );

			XmlElement child = WriteElement(doc,"_isDataSource");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_persistSecurityInfo");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_useTrustedConnection");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_pooling");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_enlist");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_lifeTime");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_maxSize");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_minSize");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_dataSource");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_provider");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_hostName");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_databaseName");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_userName");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_password");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			child = WriteElement(doc,"_databaseType");
			if ( child != null )
			{
				root.AppendChild( child );
			}

			return root;
		}
		#endregion
		#endregion

		#region [private methods]
		#region [utility]
		/// <summary>
		/// Builds a single name/value "param" element for the field called name. Bool, int and enum
		/// fields are always written. String fields equal to "" give null, and so does any name not
		/// listed.
		/// </summary>
		private XmlElement WriteElement(XmlDocument doc , string name )
		{
			if ( doc == null )
			{
				return null;
			}
			XmlElement item = doc.CreateElement("param");
			item.SetAttribute("name" , name);
			switch( name )
			{
				case "_isDataSource":
					item.SetAttribute("value",_isDataSource.ToString());
					break;
				case "_persistSecurityInfo":
					item.SetAttribute("value",_persistSecurityInfo.ToString());
					break;
				case "_useTrustedConnection":
					item.SetAttribute("value",_useTrustedConnection.ToString());
					break;
				case "_pooling":
					item.SetAttribute("value",_pooling.ToString());
					break;
				case "_enlist":
					item.SetAttribute("value",_enlist.ToString());
					break;
				case "_lifeTime":
					item.SetAttribute("value",_lifeTime.ToString());
					break;
				case "_maxSize":
					item.SetAttribute("value",_maxSize.ToString());
					break;
				case "_minSize":
					item.SetAttribute("value",_minSize.ToString());
					break;
				case "_dataSource":
					if (_dataSource != "")
					{
						item.SetAttribute("value",_dataSource);						
					}
					else
					{
						item = null;
					}
					break;
				case "_provider":
					if (_provider != "")
					{
						item.SetAttribute("value",_provider);
					}
					else
					{
						item = null;
					}
					break;
				case "_hostName":
					if (_hostName != "")
					{
						item.SetAttribute("value",_hostName);
					}
					else
					{
						item = null;
					}
					break;
				case "_databaseName":
					if (_databaseName != "")
					{
						item.SetAttribute("value",_databaseName);
					}
					else
					{
						item = null;
					}
					break;
				case "_userName":
					if (_userName != "")
					{
						item.SetAttribute("value",_userName);
					}
					else
					{
						item = null;
					}
					break;
				case "_password":
					if (_password != "")
					{
						// The password is stored encrypted and Base64-encoded. When Encryption
						// returns "", the attribute is still written, with an empty value.
						item.SetAttribute("value",Encryption(_password));
					}
					else
					{
						item = null;
					}
					break;
				case "_databaseType":
					item.SetAttribute("value" , _databaseType.ToString());
					break;
				default:
					item = null;
					break;
			}

			return item;
		}
		#endregion

		#region [ Encryption/Decryption ]
		/// <summary>
		/// Protect Password by Encryption
		/// </summary>
		/// <returns>Encrypted Password text</returns>
		private string Encryption(string PasswordString)
		{
			// Returns "" when security info is off. Otherwise the Encoding.Default bytes are
			// encrypted with DES in the provider's default CBC mode and PKCS7 padding, then
			// Base64-encoded. For example, a 5-byte password pads to one 8-byte block, which is 12
			// Base64 characters, and an 8-byte password gains a full padding block, giving 16
			// bytes and 24 characters.
			if (!_useSecurityInfo)
			{
				return "";
			}

			try
			{
				// Encoding.Default depends on the machine's code page, so passwords with non-ASCII
				// characters decrypt correctly only under the same code page.
				byte[] bytesData = Encoding.Default.GetBytes( PasswordString );
				DES des = new DESCryptoServiceProvider();

				switch (_connectionKind)
				{
					case ConnectionKind.ORA:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_ORACLE);
						break;
					case ConnectionKind.SQL:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_SQLSERVER);
						break;
					case ConnectionKind.ODBC:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_ODBC);
						break;
					case ConnectionKind.OLE:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_OLE);
						break;
				}
				des.IV = Encoding.Default.GetBytes(ENCRYPTION_KEY);

				ICryptoTransform encrypter = des.CreateEncryptor();
				byte[] encBytes = encrypter.TransformFinalBlock( bytesData, 0, bytesData.Length );
				return Convert.ToBase64String(encBytes);
			}
			catch(Exception ex)
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_ENCRYPTIONTOSECURITYINFO" , System.Globalization.CultureInfo.CurrentCulture ) );
				return "";
			}
		}

		/// <summary>
		/// Restore Password by Decryption
		/// </summary>
		/// <returns>Decrypted Password text</returns>
		private string Decryption( string PasswordString )
		{
			if (!_useSecurityInfo)
			{
				return "";
			}

			try
			{
				// Reverses Encryption with the same per-kind key and IV. Text that is not Base64,
				// or that was encrypted under another kind's key, throws; the error is logged and
				// "" is returned.
				byte[] bytesData = Convert.FromBase64String( PasswordString );

				DES des = new DESCryptoServiceProvider();

				switch (_connectionKind)
				{
					case ConnectionKind.ORA:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_ORACLE);
						break;
					case ConnectionKind.SQL:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_SQLSERVER);
						break;
					case ConnectionKind.ODBC:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_ODBC);
						break;
					case ConnectionKind.OLE:
						des.Key = Encoding.Default.GetBytes(ENCRYPTION_KEY_OLE);
						break;
				}
				des.IV = Encoding.Default.GetBytes(ENCRYPTION_KEY);

				ICryptoTransform decrypter = des.CreateDecryptor();
				byte[] decBytes = decrypter.TransformFinalBlock( bytesData, 0, bytesData.Length );
				return Encoding.Default.GetString(decBytes);
			}
			catch(Exception ex)
			{
				PersistenceBroker.PushMessage ( ex.Message );
				PersistenceBroker.PushMessage ( PersistenceBroker.Resources.GetString( "LOG_DECRYPTIONFROMSECURITYINFO" , System.Globalization.CultureInfo.CurrentCulture ) );
				return "";
			}
		}
		#endregion

		/// <summary>
		/// Runs both from Dispose() and from the finalizer, and releases the license obtained in
		/// the constructor. The disposing argument does not change what is done.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if ( this._license != null )
				{
					_license.Dispose( this.GetType() );
					this._license = null;
				}

				this._disposed = true;
			}
		}

		~ConnectionSetting()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			// The license has already been released, so the finalizer is not needed and is
			// suppressed.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
