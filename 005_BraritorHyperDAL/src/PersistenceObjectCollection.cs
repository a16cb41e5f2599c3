/*
 * Holds PersistenceObject instances in a list that code outside the assembly can only read by
 * index; adding, inserting, removing and clearing are internal and pass straight to the base
 * class's InnerList. An out-of-range index throws from that list.
 */
using System;
using System.Collections;

namespace Braritor.HyperDAL
{
	[Serializable]
	public  class PersistenceObjectCollection : System.Collections.ReadOnlyCollectionBase
	{
		internal PersistenceObjectCollection()
		{
		}

		public PersistenceObject this[int index]
		{
			get { return this.InnerList[index] as PersistenceObject; }
		}

		internal int Add(PersistenceObject value)
		{
			return InnerList.Add(value);
		}

		internal void Clear()
		{
			InnerList.Clear();
		}

		internal bool Contains(PersistenceObject value)
		{
			return InnerList.Contains(value);
		}

		internal int IndexOf(PersistenceObject value)
		{
			return InnerList.IndexOf(value);
		}

		internal void Insert(int index, PersistenceObject value)
		{
			InnerList.Insert(index, value);
		}

		internal void Remove(PersistenceObject value)
		{
			InnerList.Remove(value);
		}

		internal void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}
	}
}
