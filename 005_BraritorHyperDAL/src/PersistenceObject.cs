/*
 * Wraps one mapped table row (a Record found by table name or passed in) and persists it through a
 * PersistenceBroker, building INSERT or UPDATE, DELETE and SELECT commands with StatementProvider
 * and binding one parameter per column. Parent and child objects are held per relation name in two
 * hashtables seeded from the table's relation lists. Assigning a parent copies its key values into
 * this row's child columns. Save, Delete and Retrieve each check the connection, the map and the
 * proxy flag, then raise Before and After events around execution. When the license product name
 * matches one of two resource strings, each also repeats its operation on child collections marked
 * for automatic handling, with a count cap on trial licenses.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Resources;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Every constructor validates the license through LicenseManager and the SmartLicenseProvider;
	/// the license object is kept and released in Dispose.
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class PersistenceObject : MarshalByRefObject, ICloneable, IDisposable
	{
		/// <summary>
		/// Each Before event fires after all parameters are bound, and each After event fires right
		/// after execution, whether or not any rows changed.
		/// </summary>
		public event PersistenceEventHandler BeforeSave;
		public event PersistenceEventHandler AfterSave;
		public event PersistenceEventHandler BeforeDelete;
		public event PersistenceEventHandler AfterDelete;
		public event PersistenceEventHandler BeforeRetrieve;
		public event PersistenceEventHandler AfterRetrieve;

		/// <summary>
		/// Holds the row values, the tracked state and the table description (columns, relations,
		/// proxy flag); while it is null, members return null or false, or do nothing.
		/// </summary>
		private Record _classMap;
		/// <summary>
		/// Keyed by parent relation name; each value is the assigned parent PersistenceObject, or
		/// null if none is assigned.
		/// </summary>
		protected Hashtable _parentObjects;
		/// <summary>
		/// Keyed by child relation name; each value is a PersistenceObjectCollection, recreated on
		/// demand if it is missing.
		/// </summary>
		protected Hashtable _childObjects;
		private bool _disposed;
		private SmartLicense _license;

		/// <summary>
		/// Clone calls this with an already cloned record, and the record is marked New here.
		/// </summary>
		internal PersistenceObject(Record classMap) 
		{
			this._disposed = false;
			this._license = LicenseManager.Validate(typeof(PersistenceObject), this) as SmartLicense;
			this._classMap = classMap;
			this._classMap.State = TrackedState.New;
			this._parentObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ParentRelations)
				{
					// Registers each parent relation name with a null parent, so
					// ImportPersistenceObject and the lookups see every relation.
					this._parentObjects[relationMap.Name] = null;
				}
			}
			this._childObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ChildRelations)
				{
					// Each child relation starts with an empty collection, so the cascade loops in
					// Save, Delete and Retrieve find a collection for every relation.
					this._childObjects[relationMap.Name] = new PersistenceObjectCollection();
				}
			}
		}

		/// <summary>
		/// Looks the table descriptor up by name; if none is found the map stays null and the
		/// object does nothing.
		/// </summary>
		public PersistenceObject(String tableName) 
		{
			this._disposed = false;
			this._license = LicenseManager.Validate(typeof(PersistenceObject), this) as SmartLicense;
			this._classMap = PersistenceBroker.FindTableDescriptor(tableName);
			this._parentObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ParentRelations)
				{
					this._parentObjects[relationMap.Name] = null;
				}
			}
			this._childObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ChildRelations)
				{
					this._childObjects[relationMap.Name] = new PersistenceObjectCollection();
				}
			}
		}

		/// <summary>
		/// Same as the single-name constructor, but the descriptor lookup also takes a database
		/// name.
		/// </summary>
		public PersistenceObject(String databaseName, String tableName) 
		{
			this._disposed = false;
			this._license = LicenseManager.Validate(typeof(PersistenceObject), this) as SmartLicense;
			this._classMap = PersistenceBroker.FindTableDescriptor(databaseName, tableName);
			this._parentObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ParentRelations)
				{
					this._parentObjects[relationMap.Name] = null;
				}
			}
			this._childObjects = new Hashtable();
			if (this._classMap != null)
			{
				foreach (RelationMap relationMap in this._classMap.Table.ChildRelations)
				{
					this._childObjects[relationMap.Name] = new PersistenceObjectCollection();
				}
			}
		}

		/// <summary>
		/// Converts between the public ObjectState and the record's TrackedState by integer value,
		/// so the two enums only line up while their numeric values match. Without a map the getter
		/// returns New and the setter ignores writes.
		/// </summary>
		public ObjectState State
		{
			get
			{
				if (this._classMap != null)
				{
					ObjectState state = (ObjectState)Enum.ToObject(typeof(ObjectState), (int)this._classMap.State);
					return state;
				}
				return ObjectState.New;
			}
			set
			{
				if (this._classMap != null)
				{
					TrackedState state = (TrackedState)Enum.ToObject(typeof(TrackedState), (int)value);
					this._classMap.State = state;
				}
			}
		}

		/// <summary>
		/// Column access by position, passed to the record; returns null and drops writes when
		/// there is no map.
		/// </summary>
		public object this[int index] 
		{
			get 
			{ 
				if (this._classMap != null)
				{
					return this._classMap[index];
				}
				return null;
			}
			set 
			{
				if (this._classMap != null)
				{
					this._classMap[index] = value;
				}
			}
		}

		/// <summary>
		/// Column access by name; the relation code uses it with each column's MarkCaption.
		/// </summary>
		public object this[string name] 
		{
			get 
			{ 
				if (this._classMap != null)
				{
					return this._classMap[name];
				}
				return null;
			}
			set 
			{
				if (this._classMap != null)
				{
					this._classMap[name] = value;
				}
			}
		}

		/// <summary>
		/// Works only with the first parent relation of the table; GetParentObject and
		/// SetParentObject reach the others by name.
		/// </summary>
		public PersistenceObject ParentObject
		{
			get
			{ 
				if (this._classMap == null)
				{
					return null;
				}
				RelationMap childRelationMap = this._classMap.Table.ParentRelations[0];
				if (childRelationMap != null)
				{
					return this._parentObjects[childRelationMap.Name] as PersistenceObject;
				}
				return null;
			}
			set
			{
				if (this._classMap == null)
				{
					return;
				}
				RelationMap childRelationMap = this._classMap.Table.ParentRelations[0];
				if (childRelationMap != null)
				{
					// Copies each mapped parent key column into the matching child column. For
					// example, a parent Id of 7 becomes this row's foreign key value 7. A null
					// parent leaves the key columns unchanged and only clears the link.
					if (value != null)
					{
						foreach (KeyMap keyMap in childRelationMap.KeyMaps)
						{
							if (keyMap.ChildColumn != null && keyMap.ParentColumn != null)
							{
								this[keyMap.ChildColumn.MarkCaption] = value[keyMap.ParentColumn.MarkCaption];
							}
						}
					}
					this._parentObjects[childRelationMap.Name] = value;
				}
			}
		}
	
		/// <summary>
		/// Returns the first object in the first child relation's collection, creating the
		/// collection first if it is missing.
		/// </summary>
		public PersistenceObject ChildObject
		{
			get
			{
				if (this._classMap == null)
				{
					return null;
				}
				RelationMap childRelationMap = this._classMap.Table.ChildRelations[0];
				if (childRelationMap != null)
				{
					if (this._childObjects[childRelationMap.Name] == null)
					{
						this._childObjects[childRelationMap.Name] = new PersistenceObjectCollection();
					}
					PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
					return persistenceObjects[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the whole collection for the first child relation, created on demand so callers
		/// can add to it directly.
		/// </summary>
		public PersistenceObjectCollection ChildObjects
		{
			get
			{
				if (this._classMap == null)
				{
					return null;
				}
				RelationMap childRelationMap = this._classMap.Table.ChildRelations[0];
				if (childRelationMap != null)
				{
					if (this._childObjects[childRelationMap.Name] == null)
					{
						this._childObjects[childRelationMap.Name] = new PersistenceObjectCollection();
					}
					return this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
				}
				return null;
			}
		}

		internal Record ClassMap
		{
			get
			{
				return this._classMap;
			}
		}

		/// <summary>
		/// Finds the relation by name among the table's parent relations; an unknown name gives
		/// null.
		/// </summary>
		public PersistenceObject GetParentObject(string relationName)
		{
			if (this._classMap == null)
			{
				return null;
			}
			RelationMap childRelationMap = this._classMap.Table.ParentRelations[relationName];
			if (childRelationMap != null)
			{
				return this._parentObjects[childRelationMap.Name] as PersistenceObject;
			}
			return null;
		}

		/// <summary>
		/// Unlike the ParentObject setter, this stores the parent under the relation name passed
		/// in, after copying the mapped key values.
		/// </summary>
		public void SetParentObject(string relationName, PersistenceObject persistenceObject)
		{
			if (this._classMap == null)
			{
				return;
			}
			RelationMap childRelationMap = this._classMap.Table.ParentRelations[relationName];
			if (childRelationMap == null)
			{
				return;
			}
			if (persistenceObject != null)
			{
				foreach (KeyMap keyMap in childRelationMap.KeyMaps)
				{
					if (keyMap.ChildColumn != null && keyMap.ParentColumn != null)
					{
						this[keyMap.ChildColumn.MarkCaption] = persistenceObject[keyMap.ParentColumn.MarkCaption];
					}
				}
			}
			this._parentObjects[relationName] = persistenceObject;
		}

		/// <summary>
		/// Returns the child collection for the named relation, created on first use; an unknown
		/// name gives null.
		/// </summary>
		public PersistenceObjectCollection GetChildObjects(string relationName)
		{
			if (this._classMap == null)
			{
				return null;
			}
			RelationMap childRelationMap = this._classMap.Table.ChildRelations[relationName];
			if (childRelationMap != null)
			{
				if (this._childObjects[childRelationMap.Name] == null)
				{
					this._childObjects[childRelationMap.Name] = new PersistenceObjectCollection();
				}
				PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
				return persistenceObjects;
			}
			return null;
		}

		/// <summary>
		/// Adds to the first child relation. A relation that is not OneToMany accepts only one
		/// child, so the add is refused once its collection holds an object. Returns the index from
		/// the collection's Add, or -1 when the add is refused or the object, map or relation is
		/// missing.
		/// </summary>
		public int AddChildObject(PersistenceObject persistenceObject)
		{
			int result = -1;
			if (persistenceObject != null)
			{
				if (this._classMap != null)
				{
					RelationMap childRelationMap = this._classMap.Table.ChildRelations[0];
					if (childRelationMap != null)
					{
						if (this._childObjects[childRelationMap.Name] == null)
						{
							this._childObjects[childRelationMap.Name] = new PersistenceObjectCollection();
						}
						PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
						if (childRelationMap.RelationType == RelationType.OneToMany || persistenceObjects.Count == 0)
						{
							// The parent is set before the child joins the collection, so this
							// row's key values are already copied into the child's foreign key
							// columns.
							persistenceObject.ParentObject = this;
							result = persistenceObjects.Add(persistenceObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Named-relation form; the child is linked through SetParentObject under the same relation
		/// name.
		/// </summary>
		public int AddChildObject(string relationName, PersistenceObject persistenceObject)
		{
			int result = -1;
			if (persistenceObject != null)
			{
				if (this._classMap != null)
				{
					RelationMap childRelationMap = this._classMap.Table.ChildRelations[relationName];
					if (childRelationMap != null)
					{
						if (this._childObjects[childRelationMap.Name] == null)
						{
							this._childObjects[childRelationMap.Name] = new PersistenceObjectCollection();
						}
						PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
						if (childRelationMap.RelationType == RelationType.OneToMany || persistenceObjects.Count == 0)
						{
							persistenceObject.SetParentObject(relationName, this);
							result = persistenceObjects.Add(persistenceObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs with no transaction broker.
		/// </summary>
		public bool Save(PersistenceBroker persistenceBroker)
		{
			return this.Save(persistenceBroker, null);
		}

		/// <summary>
		/// Returns true only when the statement changed at least one row and every cascaded child
		/// save succeeded. Any exception is caught, pushed to the broker as two messages and
		/// reported as false.
		/// </summary>
		public bool Save(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker)
		{
			bool result;

			try
			{
				bool failed = false;
				IDbDataParameter parameter = null;
				if (persistenceBroker.Connection == null)
				{
					return false;
				}
				if (this._classMap == null)
				{
					return false;
				}
				if (this._classMap.Table.Proxy)
				{
					return false;
				}
				IDbCommand command = persistenceBroker.CreateCommand();
				command.CommandType = CommandType.Text;
				// NewDirty rows are inserted and OldClean, OldDirty or OldDelete rows are updated;
				// any other state sets no statement text before execution.
				if (this._classMap.State == TrackedState.NewDirty)
				{
#region INSERT
					command.CommandText = StatementProvider.Insert.BuildStatement(this._classMap, persistenceBroker.ConnectionSetting.Kind);
					for (int counter = 0; counter < this._classMap.Columns.Count; counter++)
					{
						// Auto-increment columns are left out of the insert parameters; the rest
						// are added in column order.
						if (!this._classMap.Columns[counter].ColumnDefinition.AutoIncrement)
						{
							parameter = command.CreateParameter();
							if (!(this._classMap.Columns[counter].SetParameter(parameter, persistenceBroker.ConnectionSetting.Kind)))
							{
								failed = true;
							}
							((IList)command.Parameters).Add(parameter);
						}
					}
#endregion
				}
				else if (this._classMap.State == TrackedState.OldClean || this._classMap.State == TrackedState.OldDirty || this._classMap.State == TrackedState.OldDelete)
				{
#region UPDATE
					command.CommandText = StatementProvider.Update.BuildStatement(this._classMap, persistenceBroker.ConnectionSetting.Kind);
					for (int counter = 0; counter < this._classMap.Columns.Count; counter++)
					{
						// Non-key columns are bound first, then key columns are added in a second
						// pass. The extra false argument is passed only for key parameters, here
						// and in Delete and Retrieve.
						if (!this._classMap.Columns[counter].ColumnDefinition.Key)
						{
							parameter = command.CreateParameter();
							if (!(this._classMap.Columns[counter].SetParameter(parameter, persistenceBroker.ConnectionSetting.Kind)))
							{
								failed = true;
							}
							((IList)command.Parameters).Add(parameter);
						}
					}
					for (int counter = 0; counter < this._classMap.Columns.Count; counter++)
					{
						if (this._classMap.Columns[counter].ColumnDefinition.Key)
						{
							parameter = command.CreateParameter();
							if (!(this._classMap.Columns[counter].SetParameter(parameter, persistenceBroker.ConnectionSetting.Kind, false)))
							{
								failed = true;
							}
							((IList)command.Parameters).Add(parameter);
						}
					}
#endregion
				}
				// If any column fails to bind, the method returns before execution, so no events
				// are raised.
				if (failed)
				{
					return false;
				}
				OnBeforeSave(persistenceBroker, transactionBroker, command);
				int changedRows = persistenceBroker.ExecuteNonQuery(command, transactionBroker);
				OnAfterSave(persistenceBroker, transactionBroker, command);
				// Zero changed rows, for example an update whose key matched nothing, counts as
				// failure and leaves the state unchanged.
				if (changedRows <= 0)
				{
					return false;
				}
				// The state becomes OldClean before the children are saved, so a failing child
				// still leaves this object marked clean.
				this._classMap.State = TrackedState.OldClean;
				// The child cascade runs only when the license product name equals one of two
				// resource strings.
				if (this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query3") || this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query2"))
				{
					foreach (RelationMap childRelationMap in this._classMap.Table.ChildRelations)
					{
						if (childRelationMap.IsSaveAuto)
						{
							PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
							if (persistenceObjects != null)
							{
								int autoSaveCount = 0;
								int maxAutoSaveCount = 0;
								// Only trial licenses read a cap, and 0 or a missing value means
								// no limit. With a cap of 3 and five children, the loop stops
								// after the third successful save.
								if (this._license.IsTrial)
								{
									string autoSaveCountString = this._license["TrialMaxAutoSaveCount"];
									if (autoSaveCountString != null)
									{
										maxAutoSaveCount = Convert.ToInt32(autoSaveCountString);
									}
								}
								foreach (PersistenceObject persistenceObject in persistenceObjects)
								{
									foreach (KeyMap keyMap in childRelationMap.KeyMaps)
									{
										if (keyMap.ChildColumn != null && keyMap.ParentColumn != null)
										{
											// Only parent keys flagged auto-increment are copied
											// again into each child before its save; other keys
											// keep what ParentObject or SetParentObject copied.
											if (keyMap.ParentColumn.AutoIncrement)
											{
												persistenceObject[keyMap.ChildColumn.MarkCaption] = this[keyMap.ParentColumn.MarkCaption];
											}
										}
									}
									// The first child failure ends this relation's loop; later
									// relations are still processed, and the overall result
									// becomes false.
									if (persistenceObject.Save(persistenceBroker, transactionBroker))
									{
										autoSaveCount++;
									}
									else
									{
										failed = true;
										break;
									}
									if (maxAutoSaveCount > 0)
									{
										if (autoSaveCount >= maxAutoSaveCount)
										{
											break;
										}
									}
								}
							}
						}
					}
				}
				result = !failed;
			}
			catch (Exception exception)
			{
				PersistenceBroker.PushMessage(exception.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("PersistenceObject.Save.Error", CultureInfo.CurrentCulture));
				result = false;
			}
			return result;
		}

		public bool Delete(PersistenceBroker persistenceBroker)
		{
			return this.Delete(persistenceBroker, null);
		}

		/// <summary>
		/// Children marked for automatic delete are deleted before this row. A failing child stops
		/// everything before the parent's DELETE is built.
		/// </summary>
		public bool Delete(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker)
		{
			bool result;

			try
			{
				bool failed = false;
				IDbDataParameter parameter = null;
				if (persistenceBroker.Connection == null)
				{
					return false;
				}
				if (this._classMap == null)
				{
					return false;
				}
				if (this._classMap.Table.Proxy)
				{
					return false;
				}
				// Same product name check as in Save, with the two resource strings compared in
				// the other order.
				if (this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query2") || this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query3"))
				{
					foreach (RelationMap childRelationMap in this._classMap.Table.ChildRelations)
					{
						if (childRelationMap.IsDeleteAuto)
						{
							PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
							if (persistenceObjects != null)
							{
								int autoDeleteCount = 0;
								int maxAutoDeleteCount = 0;
								// Same trial cap rule as in Save: a missing value or 0 means no
								// limit, and the count rises only on successful deletes.
								if (this._license.IsTrial)
								{
									string autoDeleteCountString = this._license["TrialMaxAutoDeleteCount"];
									if (autoDeleteCountString != null)
									{
										maxAutoDeleteCount = Convert.ToInt32(autoDeleteCountString);
									}
								}
								foreach (PersistenceObject persistenceObject in persistenceObjects)
								{
									if (persistenceObject.Delete(persistenceBroker, transactionBroker))
									{
										autoDeleteCount++;
									}
									else
									{
										failed = true;
										break;
									}
									if (maxAutoDeleteCount > 0)
									{
										if (autoDeleteCount >= maxAutoDeleteCount)
										{
											break;
										}
									}
								}
							}
						}
					}
				}
				if (failed)
				{
					return false;
				}
				IDbCommand command = persistenceBroker.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = StatementProvider.Delete.BuildStatement(this._classMap, persistenceBroker.ConnectionSetting.Kind);
				// Only key columns are bound, as the match values for the delete.
				for (int counter = 0; counter < this._classMap.Columns.Count; counter++)
				{
					if (this._classMap.Columns[counter].ColumnDefinition.Key)
					{
						parameter = command.CreateParameter();
						if (!(this._classMap.Columns[counter].SetParameter(parameter, persistenceBroker.ConnectionSetting.Kind, false)))
						{
							failed = true;
						}
						((IList)command.Parameters).Add(parameter);
					}
				}
				if (failed)
				{
					return false;
				}
				OnBeforeDelete(persistenceBroker, transactionBroker, command);
				int changedRows = persistenceBroker.ExecuteNonQuery(command, transactionBroker);
				OnAfterDelete(persistenceBroker, transactionBroker, command);
				// On success the row is marked OldDelete; Save treats OldDelete like the other Old
				// states and would issue an UPDATE for it.
				if (changedRows > 0)
				{
					this._classMap.State = TrackedState.OldDelete;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			catch (Exception exception)
			{
				PersistenceBroker.PushMessage(exception.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("PersistenceObject.Delete.Error", CultureInfo.CurrentCulture));
				result = false;
			}
			return result;
		}

		public bool Retrieve(PersistenceBroker persistenceBroker)
		{
			return this.Retrieve(persistenceBroker, null);
		}

		/// <summary>
		/// Returns true only when the key-matched SELECT found a row and every cascaded child
		/// retrieve succeeded.
		/// </summary>
		public bool Retrieve(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker)
		{
			bool result;

			try
			{
				bool failed = false;
				IDbDataParameter parameter = null;
				if (persistenceBroker.Connection == null)
				{
					return false;
				}
				if (this._classMap == null)
				{
					return false;
				}
				if (this._classMap.Table.Proxy)
				{
					return false;
				}
				IDbCommand command = persistenceBroker.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = StatementProvider.Select.BuildStatement(this._classMap, persistenceBroker.ConnectionSetting.Kind);
				// Only key columns are bound, so the key values must be set on this object before
				// calling.
				for (int counter = 0; counter < this._classMap.Columns.Count; counter++)
				{
					if (this._classMap.Columns[counter].ColumnDefinition.Key)
					{
						parameter = command.CreateParameter();
						if (!(this._classMap.Columns[counter].SetParameter(parameter, persistenceBroker.ConnectionSetting.Kind, false)))
						{
							failed = true;
						}
						((IList)command.Parameters).Add(parameter);
					}
				}
				if (failed)
				{
					return false;
				}
				bool retrievedDataFound = false;
				IDataReader dataReader = null;
				OnBeforeRetrieve(persistenceBroker, transactionBroker, command);
				dataReader = persistenceBroker.ExecuteReader(command, this._classMap.HasLargeObjects, transactionBroker);
				OnAfterRetrieve(persistenceBroker, transactionBroker, command);
				if (dataReader != null)
				{
					// Only the first row is loaded into the record; the reader is then closed
					// here.
					retrievedDataFound = dataReader.Read();
					if (retrievedDataFound)
					{
						this._classMap.LoadFromReader(dataReader);
					}
					dataReader.Close();
				}

				// Children are retrieved even when no parent row was found.
				if (this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query3") || this._license["productname"] == GlobalResourceManager.GetLicenceString("productname", "Query2"))
				{
					foreach (RelationMap childRelationMap in this._classMap.Table.ChildRelations)
					{
						if (childRelationMap.IsRetrieveAuto)
						{
							PersistenceObjectCollection persistenceObjects = this._childObjects[childRelationMap.Name] as PersistenceObjectCollection;
							if (persistenceObjects != null)
							{
								int retrievedRows = 0;
								int maxRetrievedRows = 0;
								if (this._license.IsTrial)
								{
									string retrievedString = this._license["TrialMaxAutoRetrieveCount"];
									if (retrievedString != null)
									{
										maxRetrievedRows = Convert.ToInt32(retrievedString);
									}
								}
								foreach (PersistenceObject persistenceObject in persistenceObjects)
								{
									// Unlike Save and Delete, a failing child does not stop the
									// loop, and the trial cap counts attempts rather than
									// successes.
									if (!persistenceObject.Retrieve(persistenceBroker, transactionBroker))
									{
										failed = true;
									}
									retrievedRows++;
									if (maxRetrievedRows > 0)
									{
										if (retrievedRows >= maxRetrievedRows)
										{
											break;
										}
									}
								}
							}
						}
					}
				}
				if (failed)
				{
					result = false;
				}
				else
				{
					result = retrievedDataFound;
				}
			}
			catch (Exception exception)
			{
				PersistenceBroker.PushMessage(exception.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("PersistenceObject.Retrieve.Error", CultureInfo.CurrentCulture));
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Accepts only a non-null object whose table name matches. It replaces this record with a
		/// clone of the other's and links to the same parent objects and to the same child
		/// collection instances.
		/// </summary>
		public bool ImportPersistenceObject(PersistenceObject persistenceObject)
		{
			if (persistenceObject == null)
			{
				return false;
			}
			else if (persistenceObject.ClassMap.Table.Name != this._classMap.Table.Name)
			{
				return false;
			}
			else
			{
				this._classMap = persistenceObject.ClassMap.Clone() as Record;
				this._parentObjects.Clear();
				if (this._classMap != null)
				{
					foreach (RelationMap relationMap in this._classMap.Table.ParentRelations)
					{
						this._parentObjects[relationMap.Name] = persistenceObject.GetParentObject(relationMap.Name);
					}
				}
				this._childObjects.Clear();
				if (this._classMap != null)
				{
					foreach (RelationMap relationMap in this._classMap.Table.ChildRelations)
					{
						// GetChildObjects returns the other object's own collections, so adding a
						// child to either object later shows in both.
						this._childObjects[relationMap.Name] = persistenceObject.GetChildObjects(relationMap.Name);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Creates a new object with a cloned class map and the parent and child objects of this instance.
		/// </summary>
		/// <returns>An object clone of this instance </returns>
		public object Clone()
		{
			// The constructor gets one clone of the record, and ImportPersistenceObject then
			// replaces it with another clone of this object's record.
			PersistenceObject persistenceObject = new PersistenceObject(this._classMap.Clone() as Record);
			persistenceObject.ImportPersistenceObject(this);
			return persistenceObject;
		}

		/// <summary>
		/// Each On helper raises its event only when handlers are attached and passes the broker,
		/// the transaction and the command to the handlers.
		/// </summary>
		private void OnBeforeSave(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (BeforeSave != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				BeforeSave(this, e);
			}
		}

		private void OnAfterSave(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (AfterSave != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				AfterSave(this, e);
			}
		}

		private void OnBeforeDelete(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (BeforeDelete != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				BeforeDelete(this, e);
			}
		}

		private void OnAfterDelete(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (AfterDelete != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				AfterDelete(this, e);
			}
		}

		private void OnBeforeRetrieve(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (BeforeRetrieve != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				BeforeRetrieve(this, e);
			}
		}

		private void OnAfterRetrieve(PersistenceBroker persistenceBroker, TransactionBroker transactionBroker, IDbCommand command) 
		{
			if (AfterRetrieve != null)
			{
				PersistenceEventArgs e = new PersistenceEventArgs(persistenceBroker, transactionBroker, command);
				AfterRetrieve(this, e);
			}
		}
		
		/// <summary>
		/// Releases the license once; the _disposed flag makes any later call from Dispose or the
		/// finalizer do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (this._license != null)
				{
					this._license.Dispose(this.GetType());
					this._license = null;
				}
				_disposed = true;
			}
		}
		~PersistenceObject()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Finalization is suppressed after the release, since the finalizer would only repeat it.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
