using System.Collections;

namespace Braritor.HyperDAL {
	/// <summary>
	/// Represents a list of Braritor.HyperDAL.KeyMap objects.
	/// </summary>
	[System.Serializable()]
	public  class KeyMapCollection : ReadOnlyCollectionBase {
		internal KeyMapCollection() {
		}

		/// <summary>
		/// Get the Braritor.HyperDAL.KeyMap object at the specified index position in the KeyMapCollection. 
		/// </summary>
		public KeyMap this[int index]  {
			get {
				return InnerList[index] as KeyMap;
			}
		}

		internal int Add(KeyMap value) {
			return InnerList.Add(value);
		}

		internal void Clear() {
			InnerList.Clear();
		}

		internal bool Contains(KeyMap value) {
			return InnerList.Contains(value);
		}

		internal int IndexOf(KeyMap value) {
			return InnerList.IndexOf(value);
		}

		internal void Insert(int index, KeyMap value) {
			InnerList.Insert(index, value);
		}

		internal void Remove(KeyMap value) {
			InnerList.Remove(value);
		}

		internal void RemoveAt(int index) {
			InnerList.RemoveAt(index);
		}
	}
}
