using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using Braritor.Licensing.Client;
using System.Globalization;
using System.Xml;

namespace Braritor.HyperDAL{
	/// <summary>
	/// This class contains the definition of a target database.
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class DatabaseMap: MarshalByRefObject, ICloneable, IDisposable{
		#region Constructors
		/// <summary>
		/// Initializes the class by initializing static members.
		/// </summary>
		static DatabaseMap(){
			if(_instance == null){_instance = CreateDatabaseMap(string.Intern(StringDecoder.DecodeString("", 1085009159)));}
		}

		/// <summary>
		/// Creates a database map with the specified information.
		/// </summary>
		/// <param name="name">The name for the database map.</param>
		public static DatabaseMap CreateDatabaseMap(string name){
			return CreateDatabaseMap(name, "", "");
		}

		/// <summary>
		/// Creates a database map with the specified information.
		/// </summary>
		/// <param name="name">The name for the database map.</param>
		/// <param name="vendor">The vendor for the database map.</param>
		public static DatabaseMap CreateDatabaseMap(string name, string vendor){
			return CreateDatabaseMap(name, vendor, "");
		}

		/// <summary>
		/// Creates a database map with the specified information.
		/// </summary>
		/// <param name="name">The name for the database map.</param>
		/// <param name="vendor">The vendor for the database map.</param>
		/// <param name="version">The version for the database map.</param>
		public static DatabaseMap CreateDatabaseMap(string name, string vendor, string version){
			DatabaseMap dm = null;
			try{
				dm = new DatabaseMap(name);
				if(dm == null){return null;}
				dm.VendorSetter = vendor;
				dm.VersionSetter = version;
				return dm;
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 982534377)), CultureInfo.CurrentCulture));
				return null;
			}
		}

		/// <summary>
		/// Creates a new database map with the specified name.
		/// </summary>
		/// <param name="name">The name for the datbase map.</param>
		private DatabaseMap(string name){
			this._disposed = false;
			this._license = LicenseManager.Validate(typeof(DatabaseMap), this) as SmartLicense;
			this._name = name;
			this._databaseVendor = ""; this._databaseVersion = "";
			this._tables = new TableMapCollection();
			this._relations = new RelationMapCollection();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the name of the database map.
		/// </summary>
		public string Name{get{return _name;}}

		/// <summary>
		/// Gets the vendor of the database map.
		/// </summary>
		public string Vendor{get{return _databaseVendor;}}

		/// <summary>
		/// Sets the vendor of the database map.
		/// </summary>
		internal string VendorSetter{
			set{_databaseVendor = value;}
		}

		/// <summary>
		/// Gets the datamodel version of the database map.
		/// </summary>
		public string Version{get{return _databaseVersion;}}

		/// <summary>
		/// Sets the version of the database map.
		/// </summary>
		internal string VersionSetter{
			set{_databaseVersion = value;}
		}

		/// <summary>
		/// Returns a collection of TableMap objects associated to this database map.
		/// </summary>
		public TableMapCollection TableMaps{get{return _tables;}}

		/// <summary>
		/// Returns a collection of RelationMap objects associated to this database map.
		/// </summary>
		public RelationMapCollection RelationMaps{get{return _relations;}}

		/// <summary>
		/// Returns true if the database map has been fully persistent until now. Otheriwse returns false.
		/// </summary>
		public bool IsPersistent{
			get{
				int count = 0;
				foreach(TableMap t in _tables){if(t.ColumnMaps.Count>0){count++;}}
				if(count == _tables.Count){return true;}
				return false;
			}
		}

		/// <summary>
		/// Gets the license for the database map.
		/// </summary>
		internal SmartLicense License{
			get{return _license;}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates a TableMap instance with the specified name and returns it.
		/// </summary>
		/// <param name="name">The name of the TableMap instance to be created.</param>
		public TableMap CreateTableMap(string name){
			TableMap tm = null;
			if(name == null){return null;}
			try{
				tm = new TableMap(name, this);
				tm.IsProxy = false;
				tm.CommandText = string.Intern(StringDecoder.DecodeString("", 1502124094)) + name;
				return tm;
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 913634991)), CultureInfo.CurrentCulture));
				return null;
			}
		}

		/// <summary>
		/// Creates a TableMap instance with the specified name and returns it.
		/// </summary>
		/// <param name="name">The name of the TableMap instance to be created.</param>
		/// <param name="command">The command associated to the table map.</param>
		public TableMap CreateTableMap(string name, string command){
			TableMap tm = null;
			if(name == null || command == null){return null;}
			try{
				tm = new TableMap(name, this);
				tm.IsProxy = true;
				tm.CommandText = command;
				return tm;
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 570750350)), CultureInfo.CurrentCulture));
				return null;
			}
		}

		/// <summary>
		/// Adds a specified TableMap instance to the database map.
		/// </summary>
		/// <param name="tableMap">The instance of the TableMap to be added.</param>
		public bool AddTableMap(TableMap tableMap){
			if(_tables.ContainsName(tableMap.Name)){return false;}
			_tables.Add(tableMap);
			return true;
		}

		/// <summary>
		/// Removes a given table map from this database map.
		/// </summary>
		/// <param name="name">The name of the table map to be removed.</param>
		public bool RemoveTableMap(string name){
			if(_tables.ContainsName(name) == false){return false;}
			int index = _tables.IndexOfName(name);
			_tables.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Creates a RelationMap instance with the specified parameters and returns it.
		/// </summary>
		/// <param name="name">The name of the RelationMap instance to be created.</param>
		/// <param name="parentTableName">The name of the parent table in this relation map.</param>
		/// <param name="childTableName">The name of the child table in this relation map.</param>
		/// <param name="parentColumnNames"> An array containing the column names of the parent table within the relation key pairs.</param>
		/// <param name="childColumnNames"> An array containing the column names of the child table within the relation key pairs.</param>
		public RelationMap CreateRelationMap(string name, string parentTableName, string childTableName, string[] parentColumnNames, string[] childColumnNames){
			TableMap parent = null; TableMap child = null;
			RelationMap rm = null;
			if(name == null){return null;}
			try{
				rm = new RelationMap(name, this);
				parent = _tables[parentTableName];
				if(parent != null && parent.Proxy == false){rm.ParentTableLink = parent;}
				child = _tables[childTableName];
				if(child != null && child.Proxy == false){rm.ChildTableLink = child;}
				if(rm.ParentTable != null){
					//relation map is complete relative to parent table.
					ColumnMapCollection columns = rm.ParentTable.ColumnMaps;
					ColumnMap treeSourceColumn = null; ColumnMap treeDestinationColumn = null;
					KeyMap keyMap = null;
					string sourceColumn = null; string destinationColumn = null;
					for(int i=0; i<parentColumnNames.Length; i++){
						sourceColumn = parentColumnNames[i];
						destinationColumn = childColumnNames[i];
						treeSourceColumn = columns[sourceColumn];
						if(rm.ChildTable != null){treeDestinationColumn = rm.ChildTable.ColumnMaps[destinationColumn];}
						if(treeSourceColumn == null || treeDestinationColumn == null){continue;}
						keyMap = new KeyMap(rm);
						keyMap.ParentColumnWriter = treeSourceColumn;
						keyMap.ChildColumnWriter = treeDestinationColumn;
						rm.KeyMaps.Add(keyMap);
						if(rm.ChildTable == null){
							treeDestinationColumn = null; treeSourceColumn = null;
						}
					}
				}
				return rm;
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 1939293469)), CultureInfo.CurrentCulture));
				return null;
			}
		}

		/// <summary>
		/// Adds a specified RelationMap instance to this database map.
		/// </summary>
		/// <param name="relationMap">The instance of the RelationMap to be added.</param>
		public bool AddRelationMap(RelationMap relationMap){
			if(relationMap == null){return false;}
			if(_relations.Contains(relationMap.Name)){return false;}
			if(relationMap.ParentTable != null && relationMap.ChildTable != null){
				relationMap.ParentTable.ChildRelations.Add(relationMap);
				relationMap.ChildTable.ParentRelations.Add(relationMap);
			}
			_relations.Add(relationMap);
			return true;
		}

		/// <summary>
		/// Removes a given relation map from the table maps in this database map.
		/// </summary>
		/// <param name="name">The name of the relation map to be removed.</param>
		public bool RemoveRelationMap(string name){
			if(_relations.Contains(name) == false){return false;}
			RelationMap rm = _relations[name];
			TableMap parent = rm.ParentTable;
			TableMap child = rm.ChildTable;
			if(parent != null){parent.ChildRelations.Remove(rm);}
			if(child != null){child.ParentRelations.Remove(rm);}
			RelationMapCollection rmc = _relations;
			int index = rmc.IndexOf(name);
			_relations.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Updates the specified settings of the DatabaseMap instance.
		/// </summary>
		/// <param name="vendor">The specified vendor.</param>
		/// <param name="version">The specified version.</param>
		public void UpdateDatabaseMap(string vendor, string version){
			_databaseVendor = vendor; _databaseVersion = version;
		}

		/// <summary>
		/// Updates all of the settings of the DatabaseMap instance with the specified settings.
		/// </summary>
		/// <param name="databaseMap">The database map that hold the new settings.</param>
		public void UpdateDatabaseMap(DatabaseMap databaseMap){
			if(databaseMap.Name != _name){return;}
			_databaseVendor = databaseMap.Vendor;
			_databaseVersion = databaseMap.Version;
			_tables.Clear();
			_relations.Clear();
			foreach(TableMap tm in databaseMap.TableMaps){_tables.Add(tm.Clone() as TableMap);}
			foreach(RelationMap rm in databaseMap.RelationMaps){_relations.Add(rm.Clone() as RelationMap);}
		}

		/// <summary>
		/// Fills the settings on database map utilizing specified database connection.
		/// </summary>
		/// <param name="connection">The connection to be utilized for filling the database map information.</param>
		public bool FillDatabaseMap(IDbConnection connection){
			if(connection == null){return false;}
			try{
                StringCollection discardList = new StringCollection();
				foreach(TableMap tm in _tables){if(tm.FillTableMap(connection) == false){discardList.Add(tm.Name);}}
				foreach(string name in discardList){
					int index = _tables.IndexOfName(name);
					_tables.RemoveAt(index);
				}
				return true;
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 99674628)), CultureInfo.CurrentCulture));
				return false;
			}
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Gets a deep clone of the database map.
		/// </summary>
		public object Clone(){
			DatabaseMap databaseMap = new DatabaseMap(_name);
			if(databaseMap == null){return null;}
			databaseMap.VendorSetter = _databaseVendor; databaseMap.VersionSetter = _databaseVersion;
			foreach(TableMap tm in _tables){databaseMap.TableMaps.Add(tm.Clone() as TableMap);}
			foreach(RelationMap rm in _relations){databaseMap.RelationMaps.Add(rm.Clone() as RelationMap);}
			return databaseMap;
		}
		#endregion

		#region Methods(xml)
		/// <summary>
		/// Loads the database map information from a DatabaseMap element in a given XML document.
		/// </summary>
		/// <param name="element">The DatabaseMap element containing the required database map information.</param>
		internal void LoadXml(XmlNode element){
			try{
				XmlAttribute attribute = null;
				attribute = element.Attributes[string.Intern(StringDecoder.DecodeString("", 1841236381))];
				if(attribute != null){_databaseVendor = attribute.Value;}
				attribute = element.Attributes[string.Intern(StringDecoder.DecodeString("", 119506440))];
				if(attribute != null){_databaseVersion = attribute.Value;}
				string name = "";
				TableMap table = null;
				foreach(XmlNode node in element.SelectNodes(string.Intern(StringDecoder.DecodeString("", 982890219)))){
					name = node.Attributes[string.Intern(StringDecoder.DecodeString("", 1459576334))].Value;
					table = new TableMap(name, this);
					table.LoadFromXml(node);
					_tables.Add(table);
				}
				RelationMap rm = null;
				foreach(XmlNode node in element.SelectNodes(string.Intern(StringDecoder.DecodeString("", 930155686)))){
					name = node.Attributes[string.Intern(StringDecoder.DecodeString("", 2132109862))].Value;
					rm = new RelationMap(name, this);
					rm.LoadFromXml(node);
					_relations.Add(rm);
				}
			}
			catch(Exception e){
				PersistenceBroker.PushMessage(e.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString(string.Intern(StringDecoder.DecodeString("", 836863)), CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// Gets an XmlElement containing the database map information.
		/// </summary>
		/// <param name="document">The XmlDocument that contains the XmlElement that is returned from this method.</param>
		internal XmlElement SaveXml(XmlDocument document){
			if(document == null){return null;}
			XmlElement database = document.CreateElement(string.Intern(StringDecoder.DecodeString("", 2121472778)));
			XmlElement table, relation;
			database.SetAttribute(string.Intern(StringDecoder.DecodeString("", 971938384)), _name);
			database.SetAttribute(string.Intern(StringDecoder.DecodeString("", 1722955051)), _databaseVendor);
			database.SetAttribute(string.Intern(StringDecoder.DecodeString("", 1658732899)), _databaseVersion);
			foreach(TableMap tm in _tables){
				table = tm.ToXml(document);
				database.AppendChild(table);
			}
			foreach(RelationMap rm in _relations){
				relation = rm.ToXml(document);
				database.AppendChild(relation);
			}
			return database;
		}
		#endregion

		#region Destructor&IDisposable
		/// <summary>
		/// Identifies if the instance has been disposed.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Disposes of the resources, other than memory, used by the instance.
		/// </summary>
		/// <param name="disposing">Dummy entry for this purpose.</param>
		private void Dispose(bool disposing){
			if(_disposed){return;}
			if(_license != null){
				_license.Dispose(GetType());
				_license = null;
			}
			_disposed = true;
		}

		~DatabaseMap(){
			Dispose(false);
		}

		public void Dispose(){
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Static properties
		/// <summary>
		/// Gets the runtime database map available.
		/// </summary>
		internal static DatabaseMap SharedInstance{get{return _instance;}}
		#endregion

		#region Fields - Static
		/// <summary>
		/// This constant holds the root element name of the database map.
		/// </summary>
		private const string RootElementName = "RuntimeDatabaseMap";

		/// <summary>
		/// This constant holds the name attribute name for the configuration element.
		/// </summary>
		private const string NameAttribute = "name";

		/// <summary>
		/// This constant holds the vendor attribute name for the configuration element.
		/// </summary>
		private const string VendorAttribute = "vendor";

		/// <summary>
		/// This constant holds the version attribute name for the configuration element.
		/// </summary>
		private const string VersionAttribute = "version";

		/// <summary>
		/// This static field holds the only run time instance of the persistenmce information for the
		/// runtime database.
		/// </summary>
		private static DatabaseMap _instance;
		#endregion

		#region Fields - Instance
		/// <summary>
		/// This field holds the name for the database map.
		/// </summary>
		private string _name;

		/// <summary>
		/// This field holds the vendor for the database map.
		/// </summary>
		private string _databaseVendor;

		/// <summary>
		/// This field holds the version for the target database data model.
		/// </summary>
		private string _databaseVersion;

		/// <summary>
		/// This field holds a reference to the tables collection.
		/// </summary>
		private TableMapCollection _tables;

		/// <summary>
		/// This field holds a reference to the relations collection.
		/// </summary>
		private RelationMapCollection _relations;

		/// <summary>
		/// This field holds the license of the database map.
		/// </summary>
		private SmartLicense _license;
		#endregion
	}
}
