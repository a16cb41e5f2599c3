/*
 * Describes one relation between a parent and a child TableMap of a DatabaseMap, with its key maps
 * and flags for automatic save, retrieve and delete. LoadFromXml reads a "relation" element,
 * resolves the table names through the owning DatabaseMap, adds itself to both tables' relation
 * lists and loads each "keyMap" child. ToXml writes the same attributes and children back. Clone
 * copies the flags and table links and clones each key map, but does not add the copy to the
 * tables' relation lists.
 */
using System;
using System.Xml;

namespace Braritor.HyperDAL
{
	public  class RelationMap : MarshalByRefObject, System.ICloneable, System.IDisposable
	{
		internal RelationMap(string name, DatabaseMap databaseMap)
		{
			_name = name;
			_databaseMap = databaseMap;
			_relationType = Braritor.HyperDAL.RelationType.Unknown;
			_parentTable = null;
			_childTable = null;
			_isSaveAuto = false;
			_isRetrieveAuto = false;
			_isDeleteAuto = false;
			_keyMaps = new KeyMapCollection();
		}

		public string Name
		{
			get { return _name; }
		}

		public DatabaseMap DatabaseMap
		{
			get { return _databaseMap; }
		}

		public RelationType RelationType
		{
			get { return _relationType; }
			set { _relationType = value; }
		}

		public TableMap ParentTable
		{
			get { return _parentTable; }
		}

		/// <summary>
		/// These write-only internal links let the assembly set the tables, which callers can
		/// otherwise only read.
		/// </summary>
		internal TableMap ParentTableLink
		{
			set { _parentTable = value; }
		}

		public TableMap ChildTable
		{
			get { return _childTable; }
		}

		internal TableMap ChildTableLink
		{
			set { _childTable = value; }
		}

		public bool IsSaveAuto
		{
			get { return _isSaveAuto; }
			set { _isSaveAuto = value; }
		}

		public bool IsRetrieveAuto
		{
			get { return _isRetrieveAuto; }
			set { _isRetrieveAuto = value; }
		}

		public bool IsDeleteAuto
		{
			get { return _isDeleteAuto; }
			set { _isDeleteAuto = value; }
		}

		public KeyMapCollection KeyMaps
		{
			get { return _keyMaps; }
		}

		public object Clone()
		{
			// The clone shares this DatabaseMap and these TableMap objects; each key map is
			// replaced by the result of its own Clone.
			RelationMap relationMap = new RelationMap(_name, _databaseMap);
			relationMap.ChildTableLink = _childTable;
			relationMap.ParentTableLink = _parentTable;
			relationMap.IsDeleteAuto = _isDeleteAuto;
			relationMap.IsRetrieveAuto = _isRetrieveAuto;
			relationMap.IsSaveAuto = _isSaveAuto;
			relationMap.RelationType = _relationType;

			foreach (KeyMap keyMap in _keyMaps)
			{
				relationMap.KeyMaps.Add(keyMap.Clone() as KeyMap);
			}
			return relationMap;
		}

		internal bool LoadFromXml(XmlNode node)
		{
			try
			{
				// Any element other than "relation" is rejected before any field changes.
				if (node.Name != "relation")
				{
					return false;
				}

				// Key maps are cleared first so a reload replaces them. A missing attribute, an
				// unknown type name or a flag that is not a boolean throws into the catch, and any
				// fields already assigned keep their new values.
				_keyMaps.Clear();
				_relationType = (RelationType)Enum.Parse(typeof(RelationType), node.Attributes["type"].Value);
				_parentTable = _databaseMap.TableMaps[node.Attributes["parentTable"].Value];
				_childTable = _databaseMap.TableMaps[node.Attributes["childTable"].Value];
				_isDeleteAuto = bool.Parse(node.Attributes["isDeleteAuto"].Value);
				_isRetrieveAuto = bool.Parse(node.Attributes["isRetrieveAuto"].Value);
				_isSaveAuto = bool.Parse(node.Attributes["isSaveAuto"].Value);
				// The relation is linked into the tables only when both table names resolved to a
				// map.
				if (_parentTable != null && _childTable != null)
				{
					_parentTable.ChildRelations.Add(this);
					_childTable.ParentRelations.Add(this);
				}

				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (childNode.Name == "keyMap")
					{
						KeyMap keyMap = new KeyMap(this);
						keyMap.LoadFromXml(childNode);
						_keyMaps.Add(keyMap);
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				// The exception text is pushed first, then a localized message from the broker's
				// resources; the caller only sees false.
				PersistenceBroker.PushMessage(exception.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("錯誤:無法解讀關係映射檔", System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		internal XmlElement ToXml(XmlDocument document)
		{
			if (document != null)
			{
				XmlElement relationElement;
				relationElement = document.CreateElement("relation");
				relationElement.SetAttribute("name", _name);
				relationElement.SetAttribute("type", _relationType.ToString());
				if (_parentTable != null)
				{
					relationElement.SetAttribute("parentTable", _parentTable.Name);
				}
				else
				{
					// A missing table is written as an empty attribute, so the element always
					// carries both table attributes.
					relationElement.SetAttribute("parentTable", "");
				}

				if (_childTable != null)
				{
					relationElement.SetAttribute("childTable", _childTable.Name);
				}
				else
				{
					relationElement.SetAttribute("childTable", "");
				}

				// bool.ToString writes True or False, which bool.Parse in LoadFromXml reads back.
				relationElement.SetAttribute("isRetrieveAuto", _isRetrieveAuto.ToString());
				relationElement.SetAttribute("isSaveAuto", _isSaveAuto.ToString());
				relationElement.SetAttribute("isDeleteAuto", _isDeleteAuto.ToString());

				foreach (KeyMap keyMap in _keyMaps)
				{
					XmlElement xmlElement = keyMap.ToXml(document);
					// Key maps whose ToXml returns null are left out of the element.
					if (xmlElement != null)
					{
						relationElement.AppendChild(xmlElement);
					}
				}
				return relationElement;
			}

			return null;
		}

		private void Dispose(bool isDisposing)
		{
		}

		~RelationMap()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		private const string name = "name";
		private const string kind = "type";
		private const string sourceSchema = "parentTable";
		private const string targetSchema = "childTable";
		private const string isSaveAuto = "isSaveAuto";
		private const string isRetrieveAuto = "isRetrieveAuto";
		private const string isDeleteAuto = "isDeleteAuto";
		private string _name;
		private RelationType _relationType;
		private TableMap _parentTable;
		private TableMap _childTable;
		private KeyMapCollection _keyMaps;
		private DatabaseMap _databaseMap;
		private bool _isSaveAuto;
		private bool _isRetrieveAuto;
		private bool _isDeleteAuto;
	}
}
