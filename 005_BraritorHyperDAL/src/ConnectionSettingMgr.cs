using System;
using System.Xml;
using System.IO;
using System.ComponentModel;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL {
	/// <summary>
	/// Represents an ConnectionSetting manager instance.
	/// </summary>
	/// <remarks>Uses the singleton pattern and keeps a current connection.</remarks>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class ConnectionSettingMgr : MarshalByRefObject, IDisposable {
		private const string EXTENSION = "csx";

		static ConnectionSettingMgr() {
			_defaultMgr = null;
			_runtimeMgr = null;

			if (_defaultMgr == null ) _defaultMgr = new ConnectionSettingMgr(false);
			if (_runtimeMgr == null ) _runtimeMgr = new ConnectionSettingMgr(true );
		}

		#region Class Instances
		private static ConnectionSettingMgr _defaultMgr;
		private static ConnectionSettingMgr _runtimeMgr;

		/// <summary>
		/// Represents an instance of default connection setting manager
		/// </summary>
		public static ConnectionSettingMgr DefaultMgr {
			get {
				return _defaultMgr;
			}
		}
		internal static ConnectionSettingMgr RuntimeMgr {
			get {
				return _runtimeMgr;
			}
		}
		internal static bool LoadDefaultDocument() {
			return LoadDefaultDocument(null);
		}
		internal static bool LoadDefaultDocument(string fileName) {
			string name = "";
			if ( fileName == null ){
				name = Path.ChangeExtension(AppDomain.CurrentDomain.FriendlyName, "CSX");
			} else {
				name = fileName;
			}
			if ( _runtimeMgr == null ) return false;
			return _runtimeMgr.LoadDocument(name);
		}

		private static string CreatePath(string fileName) {
			string fullName = "";
			string directory = "";
			string basePath = "";
			if ( fileName == null || fileName == "" ) return "";
			fullName = fileName;
			try {
				basePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
				if ( Path.GetDirectoryName(fullName) == "" ) {
					fullName = basePath + Path.DirectorySeparatorChar + fullName;
				}
				fullName = Path.GetFullPath(fullName);
				directory = Path.GetDirectoryName(fullName);
				if ( Directory.Exists(directory) == false ) {
					Directory.CreateDirectory(directory);
				}
				return fullName;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("CannotCreateFileDir",
					System.Globalization.CultureInfo.CurrentCulture));
				return "";
			}
		}
		#endregion

		private bool _isDirty;
		private string _fileName;
		private string _default;
		private ConnectionSettingCollection _connectionSettings;

		private bool _isDesigntime;
		private bool _disposed = false;
		private SmartLicense _smartLicense;

		private ConnectionSettingMgr(bool isRuntime) {
			_smartLicense = LicenseManager.Validate(typeof(ConnectionSettingMgr), this) as SmartLicense;
			this._isDesigntime = !isRuntime;
			_isDirty = false;
			_default = "";
			_fileName = "";
			_connectionSettings = new ConnectionSettingCollection();
		}

		/// <summary>
		/// Flags if any changes were made to the current connection
		/// </summary>
		public bool IsDirty {
			get {
				return _isDirty;
			}
		}
		/// <summary>
		/// The filename where the connection settings are stored.
		/// </summary>
		public string FileName {
			get {
				return _fileName;
			}
		}
		/// <summary>
		/// Get/Set the name of the default connection
		/// </summary>
		public string Default {
			get {
				return _default;
			}
			set {
				if ( value != null ) {
					if ( value != "" ) {
						if ( this._connectionSettings.Contains(value)) {
							_default = value;
							_isDirty = true;
						}
					} else {
						_default = "";
						_isDirty = true;
					}
				}
			}
		}
		/// <summary>
		/// A collection of <see cref="ConnectionSetting"/>
		/// </summary>
		public ConnectionSettingCollection ConnectionSettings {
			get {
				return this._connectionSettings;
			}
		}

		/// <summary>
		/// Initialise an instance of a Connection Setting
		/// </summary>
		public void NewDocument() {
			if ( this._isDesigntime ) {
				if ( !_smartLicense.AllowDesigntime ) {
					return;
				}
			} else {
				if ( !_smartLicense.AllowRuntime ) {
					return;
				}
			}

			this._isDirty = false;
			this._fileName = "";
			_default = "";
			this._connectionSettings.Clear();
		}
		/// <summary>
		/// Load a <see cref="ConnectionSettingMgr"/> from a physical file
		/// </summary>
		/// <param name="fileName">String representing a fully qualified filename</param>
		/// <returns>True if the method completed successfully, otherwise false</returns>
		public bool LoadDocument(string fileName) {
			string path = "";
			XmlDocument doc;
			XmlNode dbNode;
			XmlNodeList dbNodes;
			try {
				if ( this._isDesigntime ) {
					if ( !_smartLicense.AllowDesigntime ) {
						return false;
					}
				} else {
					if ( !_smartLicense.AllowRuntime ) {
						return false;
					}
				}

				dbNode = null;
				path = CreatePath(fileName);

				this.NewDocument();
				doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(path);

				dbNode = doc.SelectSingleNode("connection");
				try {
					this._default = dbNode.Attributes["default"].Value;
				} catch ( Exception e ) {
					PersistenceBroker.PushMessage(e.Message);
					PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("LoadDefaultSectionError",
						System.Globalization.CultureInfo.CurrentCulture));
					this._default = "";
				}
				dbNodes = doc.SelectNodes("connection/database");

				ConnectionKind knd;
				foreach ( XmlNode node in dbNodes ) {
					string typeName = node.Attributes["typename"].Value;
					knd = ConnectionKind.OLE;
					try {
						XmlAttribute attribute = node.Attributes["name"];
						if ( attribute != null ) {
							string name;
							name = attribute.Value;
							knd = (ConnectionKind) Enum.Parse(typeof(ConnectionKind), typeName, true);
							ConnectionSetting cs = ConnectionSetting.CreateConnectionSetting(name, knd);
							if ( cs != null ) {
								cs.ReadFromXml(node);
								this._connectionSettings.Add(cs);
							}
						}
					} catch ( Exception e ) {
						PersistenceBroker.PushMessage(e.Message);
						PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("LoadSectionError",
							System.Globalization.CultureInfo.CurrentCulture));
					}
				}

				this._isDirty = false;
				this._fileName = fileName;
				return true;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("LoadConnectionFileError",
					System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}
		/// <summary>
		/// Save a <see cref="ConnectionSettingMgr"/> to a physical file
		/// </summary>
		/// <param name="fileName">String representing a fully qualified output file</param>
		/// <returns>True if the method completed successfully, otherwise false</returns>
		public bool SaveDocument(string fileName) {
			string path = "";
			XmlNode connectionNode;
			XmlDocument doc;
			XmlElement settingElement;
			try {
				if ( this._isDesigntime ) {
					if ( !_smartLicense.AllowDesigntime ) {
						return false;
					}
				} else {
					if ( !_smartLicense.AllowRuntime ) {
						return false;
					}
				}

				connectionNode = null;

				doc = new XmlDocument();
				doc.LoadXml("<connection default=\"\" version=\"0\"></connection>");
				connectionNode = doc.SelectSingleNode("connection");
				connectionNode.Attributes["default"].Value = this._default;

				foreach ( ConnectionSetting setting in this._connectionSettings ) {
					settingElement = setting.ToXmlElement(doc);
					connectionNode.AppendChild(settingElement);
				}

				path = CreatePath(fileName);
				doc.Save(path);
				this._isDirty = false;
				this._fileName = fileName;
				return true;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("SaveFileError",
					System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}
		/// <summary>
		/// Add a <see cref="ConnectionSetting"/> to a <see cref="ConnectionSettingMgr"/>
		/// </summary>
		/// <param name="connectionSetting">An instance of a <see cref="ConnectionSetting"/></param>
		/// <returns>True if the method completed successfully, otherwise false</returns>
		public bool AddConnectionSetting(ConnectionSetting connectionSetting) {
			try {
				if ( this._isDesigntime ) {
					if ( !_smartLicense.AllowDesigntime ) {
						return false;
					}
				} else {
					if ( !_smartLicense.AllowRuntime ) {
						return false;
					}
				}

				if ( this._connectionSettings.Contains(connectionSetting.Name) ) {
					// Already an entry for this Connection Setting
					return false;
				}
				this._connectionSettings.Add(connectionSetting);
				if ( this._connectionSettings.Count == 1 ) {
					this._default = connectionSetting.Name;
				}
				this._isDirty = true;
				return true;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AddConnectionError",
					System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}
		/// <summary>
		/// Update a <see cref="ConnectionSetting"/> to a <see cref="ConnectionSettingMgr"/>
		/// </summary>
		/// <param name="connectionSetting">An instance of a <see cref="ConnectionSetting"/></param>
		/// <returns>True if the method completed successfully, otherwise false</returns>
		public bool UpdateConnectionSetting(ConnectionSetting connectionSetting) {
			try {
				if ( this._isDesigntime ) {
					if ( !_smartLicense.AllowDesigntime ) {
						return false;
					}
				} else {
					if ( !_smartLicense.AllowRuntime ) {
						return false;
					}
				}

				if ( !this._connectionSettings.Contains(connectionSetting.Name) ) {
					// Not already an entry for this Connection Setting
					return false;
				}
				ConnectionSetting tSetting = this._connectionSettings[connectionSetting.Name];

				tSetting.DatabaseName = connectionSetting.DatabaseName;
				tSetting.DataSource = connectionSetting.DataSource;
				tSetting.Enlist = connectionSetting.Enlist;
				tSetting.HostName = connectionSetting.HostName;
				tSetting.IsDataSource = connectionSetting.IsDataSource;
				tSetting.LifeTime = connectionSetting.LifeTime;
				tSetting.MaxSize = connectionSetting.MaxSize;
				tSetting.MinSize = connectionSetting.MinSize;
				tSetting.Password = connectionSetting.Password;
				tSetting.PersistSecurityInfo = connectionSetting.PersistSecurityInfo;
				tSetting.Pooling = connectionSetting.Pooling;
				tSetting.Provider = connectionSetting.Provider;
				tSetting.Type = connectionSetting.Type;
				tSetting.UserName = connectionSetting.UserName;
				tSetting.UseTrustedConnection = connectionSetting.UseTrustedConnection;

				this._isDirty = true;
				return true;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("UpdateConnectionError",
					System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}
		/// <summary>
		/// Remove a <see cref="ConnectionSetting"/> to a <see cref="ConnectionSettingMgr"/>
		/// </summary>
		/// <param name="name">String representing the <see cref="ConnectionSetting"/> Name</param>
		/// <returns>True if the method completed successfully, otherwise false</returns>
		public bool DeleteConnectionSetting(string name) {
			try {
				if ( this._isDesigntime ) {
					if ( !_smartLicense.AllowDesigntime ) {
						return false;
					}
				} else {
					if ( !_smartLicense.AllowRuntime ) {
						return false;
					}
				}

				int pos;
				pos = this._connectionSettings.IndexOf(name);
				this._connectionSettings.RemoveAt(pos);
				int count, index;
				count = this._connectionSettings.Count;
				if ( count > 0 ) {
					if ( this._default == name ) {
						index = pos;
						if ( index >= count ) {
							index = count;
						}
						this._default = this._connectionSettings[index > 0 ? index - 1 : 0].Name;
					}
				} else {
					this._default = "";
				}
				this._isDirty = true;
				return true;
			} catch ( Exception e ) {
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("DeleteConnectionError",
					System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		/// <summary>
		/// Free any unmanaged objects in this Class
		/// </summary>
		/// <param name="disposing">Parameter representing the object status</param>
		private void Dispose(bool disposing) {
			if ( !this._disposed ) {
				if ( _smartLicense != null ) {
					_smartLicense.Dispose(this.GetType());
				}
				_smartLicense = null;
				_disposed = true;
			}
		}

		/// <summary>
		/// Destructor for this Class
		/// </summary>
		~ConnectionSettingMgr() {
			Dispose(false);
		}
		/// <summary>
		/// Free any unmanaged objects in this Class
		/// </summary>
		public void Dispose(){
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
