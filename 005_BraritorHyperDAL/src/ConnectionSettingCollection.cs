/*
 * Stores connection settings in the base class's inner list and keeps each setting's Name in a
 * string list at the same position, so a name found at position n maps to the setting at n. Each
 * internal mutator changes both lists together, names first, to keep that pairing.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL {
	/// <summary>
	/// Represents a collection of connection names
	/// </summary>
	[Serializable]
	public class ConnectionSettingCollection : ReadOnlyCollectionBase {
		/// <summary>
		/// Parallel to InnerList: entry n is the Name of setting n.
		/// </summary>
		private StringCollection _names;

		internal ConnectionSettingCollection() {
			_names = new StringCollection();
		}

		/// <summary>
		/// Represents a read only collection of <see cref="ConnectionSetting"/> names
		/// </summary>
		public StringCollection Names {
			get {
				return _names;
			}
		}
		/// <summary>
		/// Gets an instance of a <see cref="ConnectionSetting"/>
		/// </summary>
		public ConnectionSetting this[int index] {
			get {
				return InnerList[index] as ConnectionSetting;
			}
		}
		/// <summary>
		/// Gets an instance of a <see cref="ConnectionSetting"/>
		/// </summary>
		public ConnectionSetting this[string name] {
			get {
				// An unknown name gives -1, so the getter returns null rather than throwing.
				int pos = _names.IndexOf(name);
				if ( pos >= 0 ) {
					return InnerList[pos] as ConnectionSetting;
				} else {
					return null;
				}
			}
		}

		internal int Add(ConnectionSetting connectionSetting) {
			this._names.Add(connectionSetting.Name);
			// Returns the new setting's position, which matches the position of the name just
			// added.
			return InnerList.Add(connectionSetting);
		}
		internal void Clear() {
			this._names.Clear();
			InnerList.Clear();
		}
		internal bool Contains(string name) {
			return this._names.Contains(name);
		}
		internal bool Contains(ConnectionSetting connectionSetting) {
			return InnerList.Contains(connectionSetting);
		}
		internal int IndexOf(string name) {
			return this._names.IndexOf(name);
		}
		internal int IndexOf(ConnectionSetting connectionSetting) {
			return InnerList.IndexOf(connectionSetting);
		}
		internal void Insert(int index, ConnectionSetting connectionSetting) {
			this._names.Insert(index, connectionSetting.Name);
			InnerList.Insert(index, connectionSetting);
		}
		internal void Remove(ConnectionSetting connectionSetting) {
			this._names.Remove(connectionSetting.Name);
			InnerList.Remove(connectionSetting);
		}
		internal void RemoveAt(int index) {
			// An index out of range throws here before InnerList is touched, so both lists stay
			// the same length.
			this._names.RemoveAt(index);
			InnerList.RemoveAt(index);
		}
	}
}
