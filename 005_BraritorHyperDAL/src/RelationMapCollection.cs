/*
 * Keeps RelationMap instances in the base class's InnerList alongside a parallel StringCollection
 * of their names, so a relation can be found by position or by name. Each internal mutator changes
 * both lists at the same position, which lets the name indexer take a position from the name list
 * and use it in InnerList. Name lookups are case-sensitive and return the first match; an unknown
 * name gives null from the indexer and -1 from IndexOf.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	[Serializable]
	public  class RelationMapCollection : System.Collections.ReadOnlyCollectionBase
	{
		internal RelationMapCollection()
		{
			_nameCollection = new StringCollection();
		}

		/// <summary>
		/// Names returns the live name list, so changing it directly would put it out of step with
		/// InnerList.
		/// </summary>
		public StringCollection Names
		{
			get { return _nameCollection; }
		}

		public RelationMap this[int index]
		{
			get { return this.InnerList[index] as RelationMap; }
		}

		public RelationMap this[string name]
		{
			get
			{
				int index = _nameCollection.IndexOf(name);
				if (index >= 0)
				{
					return InnerList[index] as RelationMap;
				}
				else
				{
					return null;
				}
			}
		}

		internal int Add(RelationMap value)
		{
			// The name is read before either list changes, so a null relation throws with both
			// lists left as they were.
			_nameCollection.Add(value.Name);
			return InnerList.Add(value);
		}

		internal void Clear()
		{
			_nameCollection.Clear();
			InnerList.Clear();
		}

		internal bool Contains(string name)
		{
			return _nameCollection.Contains(name);
		}

		internal bool Contains(RelationMap value)
		{
			return InnerList.Contains(value);
		}

		internal int IndexOf(string name)
		{
			return _nameCollection.IndexOf(name);
		}

		internal int IndexOf(RelationMap value)
		{
			return InnerList.IndexOf(value);
		}

		internal void Insert(int index, RelationMap value)
		{
			_nameCollection.Insert(index, value.Name);
			InnerList.Insert(index, value);
		}

		internal void Remove(RelationMap value)
		{
			_nameCollection.Remove(value.Name);
			InnerList.Remove(value);
		}

		internal void RemoveAt(int index)
		{
			_nameCollection.RemoveAt(index);
			InnerList.RemoveAt(index);
		}
		private StringCollection _nameCollection;
	}
}
