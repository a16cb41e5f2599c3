using System;
using System.Globalization;
using System.Xml;

namespace Braritor.HyperDAL {
	/// <summary>
	/// The <see cref="Braritor.HyperDAL.KeyMap"/> class represents a 
	/// key map for a relationship between a column of a table and a column of another table.
	/// </summary>
	/// <remarks>The key map specifies the columns that map the tables together. 
	/// It specifies the column in the table for which the <see cref="Braritor.HyperDAL.RelationMap"/> 
	/// Is the source, which columns in childtable correspond to which columns of the root 
	/// table (parent), to take a relational recordset.
	/// </remarks>
	public class KeyMap : MarshalByRefObject, ICloneable, IDisposable {
		private const string _PARENT_COLUMN = "parentColumn";
		private const string _CHILD_COLUMN = "childColumn";

		private ColumnMap _parentColumn;
		private ColumnMap _childColumn;
		private RelationMap _relation;

		internal KeyMap(RelationMap relationMap) {
			_parentColumn = null;
			_childColumn = null;
			_relation = relationMap;
		}
		
		/// <summary>
		/// Gets the column in the parent table map.
		/// </summary>
		public ColumnMap ParentColumn {
			get { return _parentColumn; }
		}

		internal ColumnMap ParentColumnWriter {
			set { _parentColumn = value;}
		}
		
		/// <summary>
		/// Gets the column in the child table that corresponds to the column in the table.
		/// </summary>
		public ColumnMap ChildColumn {
			get { return _childColumn;}
		}

		internal ColumnMap ChildColumnWriter {
			set { _childColumn = value; }
		}

		/// <summary>
		/// Gets the relational.
		/// </summary>
		public RelationMap Relation {
			get { return _relation; }
		}

		public object Clone(){
			KeyMap key = new KeyMap(_relation);
			key.ChildColumnWriter = _childColumn;
			key.ParentColumnWriter = _parentColumn;
			return key;
		}

		internal bool LoadFromXml(System.Xml.XmlNode keyMapNode) {
			try {
				if(keyMapNode.Name != "childColumn") return false;
				if(_relation == null) return false;
				//Set the parentcolumn
				if(_relation.ParentTable != null)
					_parentColumn = _relation.ParentTable.ColumnMaps[keyMapNode.Attributes["parentColumn"].Value];
				if(_relation.ChildTable != null)
					_childColumn = _relation.ChildTable.ColumnMaps[keyMapNode.Attributes[StringDecoder.DecodeString("", 1465863672)].Value];
				return true;
			}
			catch(Exception app) {
				PersistenceBroker.PushMessage(app.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("XMLError", CultureInfo.CurrentCulture));
				return false;
			}
		}

		internal XmlElement ToXml(XmlDocument document) {
			if(document == null) return null;

			XmlElement keyMapNode = document.CreateElement("childColumn");

			if(_parentColumn != null)
				keyMapNode.SetAttribute("parentColumn", _parentColumn.Name);
			else keyMapNode.SetAttribute("parentColumn","");

			if(_childColumn != null)
				keyMapNode.SetAttribute("childColumn", _childColumn.Name);
			else keyMapNode.SetAttribute("childColumn","");

			return keyMapNode;
		}
		
		#region IDisposable Members

		private void Dispose(bool disposing){
		}

		~KeyMap(){
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}	
}
