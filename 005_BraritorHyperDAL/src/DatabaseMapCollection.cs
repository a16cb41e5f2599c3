using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL{
	/// <summary>
	/// Represents a read-only collection of DatabaseMap objects.
	/// </summary>
	[Serializable]
	public class DatabaseMapCollection: ReadOnlyCollectionBase{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the DatabaseMapCollection class that is empty.
		/// </summary>
		internal DatabaseMapCollection(){
			this._names = new StringCollection();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a StringCollection containing the name of database map instances in this collection.
		/// </summary>
		public StringCollection Names{get{return _names;}}
		#endregion

		#region Operators
		/// <summary>
		/// Gets the DatabaseMap instance at the specified zero-based index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get.</param>
		public DatabaseMap this[int index]{
			get{return (InnerList[index]) as DatabaseMap;}
		}

		/// <summary>
		/// Gets the DatabaseMap instance with the specified name.
		/// </summary>
		/// <param name="name">The name of the DatabaseMap instance to get.</param>
		public DatabaseMap this[string name]{
			get{
				int index = _names.IndexOf(name);
				if(index >= 0){return (InnerList[index]) as DatabaseMap;}
				return null;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds an instance of DatabaseMap to the end of the collection.
		/// </summary>
		/// <param name="databaseMap">The DatabaseMap instance to add.</param>
		internal int Add(DatabaseMap databaseMap){
			_names.Add(databaseMap.Name);
			return InnerList.Add(databaseMap);
		}

		/// <summary>
		/// Removes all of the items from the collection.
		/// </summary>
		internal void Clear(){
			_names.Clear();
			InnerList.Clear();
		}

		/// <summary>
		/// Determines if a given DatabaseMap exists within this DatabaseMapCollection.
		/// </summary>
		/// <param name="name">The name of the DatabaseMap that identifies the DatabaseMap within this collection.</param>
		internal bool ContainsName(string name){
			return _names.Contains(name);
		}

		/// <summary>
		/// Determines if a given DatabaseMap exists within this DatabaseMapCollection.
		/// </summary>
		/// <param name="databaseMap">The DatabaseMap instance within this collection.</param>
		internal bool Contains(DatabaseMap databaseMap){
			return InnerList.Contains(databaseMap);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified DatabaseMap object for the specified name.
		/// </summary>
		/// <param name="name">The name of the DatabaseMap that identifies the DatabaseMap within this collection.</param>
		internal int IndexOfName(string name){
			return _names.IndexOf(name);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified DatabaseMap object.
		/// </summary>
		/// <param name="databaseMap">The DatabaseMap instance within this collection.</param>
		internal int IndexOf(DatabaseMap databaseMap){
			return InnerList.IndexOf(databaseMap);
		}

		/// <summary>
		/// Insert a DatabaseMap instance in this DatabaseMapCollection at the specified position.
		/// </summary>
		/// <param name="index">The position of the DatabaseMap in this DatabaseMapCollection instance.</param>
		/// <param name="databaseMap">The DatabaseMap instance to be inserted.</param>
		internal void Insert(int index, DatabaseMap databaseMap){
			_names.Insert(index, databaseMap.Name);
			InnerList.Insert(index, databaseMap);
		}

		/// <summary>
		/// Removes a specific DatabaseMap instance from this DatabaseMapCollection instance.
		/// </summary>
		/// <param name="databaseMap">The specific instance of the DatabaseMap to be removed.</param>
		internal void Remove(DatabaseMap databaseMap){
			_names.Remove(databaseMap.Name);
			InnerList.Remove(databaseMap);
		}

		/// <summary>
		/// Removes a DatabaseMap instance at a given position from this DatabaseMapCollection instance.
		/// </summary>
		/// <param name="index">The position of the DatabaseMap instance to be removed.</param>
		internal void RemoveAt(int index){
			_names.RemoveAt(index);
			InnerList.RemoveAt(index);
		}
		#endregion

		#region Fields
		/// <summary>
		/// This field holds a collection of StringCollection objects that contain the names of database map
		/// instance present in this DatabaseMapCollection collection.
		/// </summary>
		private StringCollection _names;
		#endregion
	}
}
