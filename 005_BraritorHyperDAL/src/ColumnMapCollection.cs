using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	#region Classes (ColumnMapCollection)

	/// <summary>
	/// Represents a collection of <see cref="ColumnMap"/> objects.<br />
	/// You can use the return value of the property <see cref="ClassMap.ClassName" />
	/// and the <see cref="Item(String)"/> indexer to locate a specified ColumnMap object.
	/// </summary>
	[Serializable()]
	public class ColumnMapCollection : ReadOnlyCollectionBase
	{
		private StringCollection _names;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnMapCollection"/> class
		/// </summary>
		internal ColumnMapCollection()
		{
			_names = new StringCollection();
		}

		#endregion // Constructor

		/// <summary>
		/// Represents the names of columns in the collection.
		/// </summary>
		public StringCollection Names
		{
			get { return _names; }
		}

		/// <summary>
		/// Gets the <see cref="ColumnMap" /> object at the specified index in the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the value to be retrieved
		/// from the collection</param>
		/// <returns>The <see cref="ColumnMap" /> object stored in the collection at the specified index</returns>
		/// <exception cref="ArgumentOutOfRangeException">This parameter is outside the valid range of indexes for the collection</exception>
		public ColumnMap this[int index]
		{
			get { return base.InnerList[index] as ColumnMap; }
		}

		/// <summary>
		/// Gets the <see cref="ColumnMap" /> object stored in the collection with the specified name.
		/// </summary>
		/// <param name="name">The property name, on which type name of return value depended</param>
		/// <returns>The <see cref="ColumnMap" /> object stored in the collectionwith the specified name</returns>
		public ColumnMap this[string name]
		{
			get
			{
				int index = _names.IndexOf(name);
				if (index >= 0)
				{
					return base.InnerList[index] as ColumnMap;
				}

				return null;
			}
		}

		#region Collection members encapsulation (receive parameters & return value from public wrapping members)

		internal int AddColumnMap(ColumnMap value)
		{
			value.InternalOrdinal = base.InnerList.Count;   // sets ordinal in the meantime
			_names.Add(value.Name);
			return this.InnerList.Add(value);
		}

		internal void Clear()
		{
			_names.Clear();
			this.InnerList.Clear();
		}

		internal bool Contains(string value)
		{
			return _names.Contains(value);
		}

		internal bool Contains(ColumnMap value)
		{
			return this.InnerList.Contains(value);
		}

		internal int IndexOf(string value)
		{
			return _names.IndexOf(value);
		}

		internal int IndexOf(ColumnMap value)
		{
			return this.InnerList.IndexOf(value);
		}

		internal void Insert(int index, ColumnMap value)
		{
			value.InternalOrdinal = index;
			_names.Insert(index, value.Name);
			this.InnerList.Insert(index, value);
			RenumberFrom(index + 1);
		}

		internal void Remove(ColumnMap value)
		{
			int index = this.InnerList.IndexOf(value);
			_names.Remove(value.Name);
			this.InnerList.Remove(value);
			RenumberFrom(Math.Max(index, 0));
		}

		internal void RemoveAt(int index)
		{
			_names.RemoveAt(index);
			this.InnerList.RemoveAt(index);
			RenumberFrom(index);
		}

		/// <summary>
		/// Gives the columns from the position on their ordinals anew, so that each is its list position.
		/// </summary>
		private void RenumberFrom(int index)
		{
			for (int i = index; i < this.InnerList.Count; i++)
				((ColumnMap)this.InnerList[i]).InternalOrdinal = i;
		}

		#endregion // Collection members encapsulation
	}
	#endregion // Classes
}
