using System;
using System.Data;
using System.Xml;
using System.Globalization;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Represents a mapping of a table in a database.
	/// </summary>
	public class TableMap : MarshalByRefObject, ICloneable, IDisposable
	{
		/// <summary>
		/// A const string object represents "ColumnName".
		/// </summary>
		private const string cs_attrColumnName = "ColumnName";

		/// <summary>
		/// A const string object represents "name".
		/// </summary>
		private const string cs_attrName = "name";

		/// <summary>
		/// A const string object represents "proxy".
		/// </summary>
		private const string cs_attrProxy = "proxy";

		/// <summary>
		/// A const string object represents "command".
		/// </summary>
		private const string cs_attrCommand = "command";

		/// <summary>
		/// A string object represents the name of the table.
		/// </summary>
		private string _name;

		/// <summary>
		/// A DatabaseMap object represents the owner of this TableMap.
		/// </summary>
		private DatabaseMap _databaseMap;

		/// <summary>
		/// A boolean value indicates whether is a proxy table.
		/// </summary>
		private bool _proxy;

		/// <summary>
		/// A string object contains the command.
		/// </summary>
		private string _command;

		/// <summary>
		/// A ColumnMapCollection contains all ColumnMaps that composes this TableMap.
		/// </summary>
		private ColumnMapCollection _columns;

		/// <summary>
		/// A ColumnMapCollection contains all keys that composes this TableMap.
		/// </summary>
		private ColumnMapCollection _keys;

		/// <summary>
		/// A RelationMapCollection contains all relative parents define in other TableMaps.
		/// </summary>
		private RelationMapCollection _parents;

		/// <summary>
		/// A RelationMapCollection contains all relative children belong to this TableMap.
		/// </summary>
		private RelationMapCollection _children;

		/// <summary>
		/// The construct function.
		/// </summary>
		/// <param name="name">the name of the TableMap.</param>
		/// <param name="databaseMap">a DatabaseMap object as the owner of this TableMap.</param>
		internal TableMap( string name, DatabaseMap databaseMap )
		{
			_name = name;
			_databaseMap = databaseMap;
			_proxy = false;
			_command = "";
			_columns = new ColumnMapCollection();
			_keys = new ColumnMapCollection();
			_children = new RelationMapCollection();
			_parents = new RelationMapCollection();
		}

		/// <summary>
		/// Gets the name of the table.
		/// </summary>
		/// <value>a string object contains the name of the table.</value>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the marked name of the table.
		/// </summary>
		/// <value>a string object contains the marked name of the table.</value>
		public string MarkName
		{
			get { return DatabaseMapMgr.GetMarkName( _name ); }
		}

		/// <summary>
		/// Gets the owner name of the table.
		/// </summary>
		/// <value>a string object contains the owner name of the table.</value>
		public string TokenName
		{
			get { return DatabaseMapMgr.GetTokenName( _name ); }
		}

		/// <summary>
		/// Gets the owner of this TableMap.
		/// </summary>
		/// <value>a DatabaseMap object contains the owner of this TableMap.</value>
		public DatabaseMap DatabaseMap
		{
			get { return _databaseMap; }
		}

		/// <summary>
		/// Gets a bool value that indicates whether the command will be defined by manual input.
		/// </summary>
		/// <value>The bool value true indicates the command will be manully defined;
		/// The bool value false indicates the command will be automatically generated.</value>
		public bool Proxy
		{
			get { return _proxy; }
		}

		internal bool IsProxy
		{
			set { _proxy = value; }
		}

		/// <summary>
		/// Gets the string object that contains the command.
		/// </summary>
		/// <value>the string object that contains the command.</value>
		public string Command
		{
			get { return _command; }
		}

		internal string CommandText
		{
			set { _command = value; }
		}


		/// <summary>
		/// Gets the ColumnMapCollection.
		/// </summary>
		/// <value>Returns a ColumnMapCollection contains all ColumnMaps
		/// that composes the TableMap.</value>
		public ColumnMapCollection ColumnMaps
		{
			get { return _columns; }
		}

		/// <summary>
		/// Gets the ColumnMapCollection of the primary keys.
		/// </summary>
		/// <value>Returns a ColumnMapCollection contains all keys that composes the TableMap.</value>
		public ColumnMapCollection PrimaryKeys
		{
			get { return _keys; }
		}

		/// <summary>
		/// Gets the RelationMapCollection of children.
		/// </summary>
		/// <value>Returns a RelationMapCollection contains all relative children belong to this TableMap.</value>
		public RelationMapCollection ChildRelations
		{
			get { return _children; }
		}

		/// <summary>
		/// Gets the RelationMapCollection of parents.
		/// </summary>
		/// <value>Returns a RelationMapCollection contains all
		/// relative parents define in other TableMaps.</value>
		public RelationMapCollection ParentRelations
		{
			get { return _parents; }
		}

		/// <summary>
		/// Gets whether property LargeOject of columns are true in this TableMap.
		/// </summary>
		/// <value>returns true if there is at least one ColumnMap whose property LargeOject is true.</value>
		public bool HasLargeObject
		{
			get
			{
				bool result = false;
				foreach( ColumnMap map in _columns )
				{
					if( map.LargeObject )
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}

		public void UpdateTableMap()
		{
			_proxy = false;
			_command = @"SELECT * FROM " + MarkName;
		}

		public void UpdateTableMap( string command )
		{
			_proxy = true;
			_command = command;
		}

		public void UpdateTableMap( TableMap tableMap )
		{
			if( tableMap.Name != _name ) return;

			_proxy = tableMap.Proxy;
			_command = tableMap.Command;
			this.ColumnMaps.Clear();
			this.PrimaryKeys.Clear();
			foreach( ColumnMap column in tableMap.ColumnMaps )
			{
				_columns.AddColumnMap( column.Clone() as ColumnMap );
				if( column.Key )
					_keys.AddColumnMap( column.Clone() as ColumnMap );
			}
		}

		/// <summary>
		/// Fills this TableMap with the data in database.
		/// </summary>
		/// <param name="connection">a <see cref="IDbConnection"/> object
		/// presenting the connection to database.</param>
		/// <returns>bool value indicating whether action successfully completed.</returns>
		public bool FillTableMap( IDbConnection connection )
		{
			return FillTableMap( connection, null );
		}

		/// <summary>
		/// Fills this TableMap with the data in database.
		/// </summary>
		/// <param name="connection">a <see cref="IDbConnection"/> object
		/// presenting the connection to database.</param>
		/// <param name="transaction">a <see cref="IDbTransaction"/> object
		/// presenting the transaction to database.</param>
		/// <returns>bool value indicating whether action successfully completed.</returns>
		public bool FillTableMap( IDbConnection connection, IDbTransaction transaction )
		{
			bool hasError = false;
			DataTable table = null;
			IDataReader dataReader = null;

			if( connection == null )
			{
				return false;
			}
			try
			{
				IDbCommand command = connection.CreateCommand();
				command.Transaction = transaction;
				command.CommandType = CommandType.Text;
				if( _proxy )
					command.CommandText = _command;
				else
					command.CommandText = @"SELECT * FROM " + this.MarkName;
				try
				{
					dataReader = command.ExecuteReader(
						CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo );
					table = dataReader.GetSchemaTable();
					dataReader.Close();

					if( table.Rows.Count > 0 )
						hasError = !this.LoadColumnsFromSchema( table );
					else
						hasError = true;
				}
				catch( Exception err )
				{
					PersistenceBroker.PushMessage( err.Message );
					PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
						"TableMap_Schema_Unknown", CultureInfo.CurrentCulture ) );
					if( dataReader != null )
						dataReader.Close();
					hasError = true;
				}

				return !hasError;
			}
			catch( Exception err )
			{
				PersistenceBroker.PushMessage( err.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
					"TableMap_Schema_Failed", CultureInfo.CurrentCulture ) );
				return false;
			}
		}

		/// <summary>
		/// Clones this TableMap.
		/// </summary>
		/// <returns>a object identical to this TableMap.</returns>
		public object Clone()
		{
			TableMap map = new TableMap( _name, _databaseMap );
			map.IsProxy = _proxy;
			map.CommandText = _command;

			foreach( ColumnMap column in _columns )
			{
				map.ColumnMaps.AddColumnMap( column.Clone() as ColumnMap );
				if( column.Key )
					map.PrimaryKeys.AddColumnMap( column.Clone() as ColumnMap );
			}

			return map;
		}

		internal bool LoadFromXml( XmlNode node )
		{
			try
			{
				if( node.Name == "TableMap" )
				{
					_columns.Clear();
					_keys.Clear();
					this.IsProxy = Boolean.Parse( node.Attributes[cs_attrProxy].Value );
					_command = node.Attributes[cs_attrCommand].Value;

					foreach( XmlNode childNode in node.ChildNodes )
					{
						if( childNode.Name == cs_attrColumnName )
						{
							string columnName = childNode.Attributes[cs_attrName].Value;
							ColumnMap columnMap = new ColumnMap( columnName, this );
							columnMap.LoadFromXml( childNode );
							_columns.AddColumnMap( columnMap );
							if( columnMap.Key )
								_keys.AddColumnMap( columnMap.Clone() as ColumnMap );
						}
					}

					return true;
				}
				else
				{
					return false;
				}
			}
			catch( Exception err )
			{
				PersistenceBroker.PushMessage( err.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
					"TableMap_Xml_ParseFailed", CultureInfo.CurrentCulture ) );
				return false;
			}
		}

		internal XmlElement ToXml( XmlDocument doc )
		{
			if( doc == null ) return null;

			XmlElement table = doc.CreateElement( "TableMap" );
			table.SetAttribute( cs_attrName, this.Name );
			table.SetAttribute( cs_attrProxy, this.Proxy.ToString() );
			table.SetAttribute( cs_attrCommand, this.Command );

			foreach( ColumnMap column in this.ColumnMaps )
			{
				XmlElement colnode = column.SaveIntoXml( doc );
				if( colnode != null )
					table.AppendChild( colnode );
			}

			return table;
		}

		internal bool LoadColumnsFromSchema( DataTable table )
		{
			try
			{
				this.ColumnMaps.Clear();
				this.PrimaryKeys.Clear();

				foreach( DataRow row in table.Rows )
				{
					string columnName = (string)row[cs_attrColumnName];
					ColumnMap map = new ColumnMap( columnName, this );
					map.AddRow( row );
					_columns.AddColumnMap( map );
					if( map.Key )
					{
						int index = _keys.AddColumnMap( map.Clone() as ColumnMap );
					}
				}
				return true;
			}
			catch( Exception err )
			{
				PersistenceBroker.PushMessage( err.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString(
					"TableMap_Schema_SyncFailed", CultureInfo.CurrentCulture ) );
				return false;
			}
		}

		internal Record CreateEntityMap()
		{
			Record record = new Record( this );
			foreach( ColumnMap map in _columns )
			{
				FieldValue field = new FieldValue( record, map );
				record.Columns.AddField( field );
			}
			record.UpdateState();
			return record;
		}

		private void Dispose( bool disposing )
		{
		}

		~TableMap()
		{
			this.Dispose( false );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}
	}
}
