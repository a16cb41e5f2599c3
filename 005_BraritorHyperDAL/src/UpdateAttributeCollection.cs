using System;
using System.Collections;

namespace Braritor.HyperDAL
{
	/// <summary>Represents a collection of UpdateAttributes.</summary>
	[Serializable()]
	public class UpdateAttributeCollection : ReadOnlyCollectionBase
	{
		internal UpdateAttributeCollection()
		{
		}

		/// <summary>Gets a <see cref="UpdateAttribute"/> object from the <see cref="UpdateAttributeCollection"/>.</summary>
		/// <param name="index">The index of the <see cref="UpdateAttribute"/> to retrieve.</param>
		/// <value>A <see cref="UpdateAttribute"/> object at the position defined by index.</value>
		/// <exception cref="System.ArgumentOutOfRangeException"><i>index</i> is less than zero<br/>-or-<br/><i>index</i> is equal to or greater than <see cref="System.Collections.ReadOnlyCollectionBase.Count"/>.</exception>
		public UpdateAttribute this[int index]
		{
			get { return base.InnerList[index] as UpdateAttribute; }
		}

		internal int Add( UpdateAttribute updateAttribute )
		{
			return base.InnerList.Add( updateAttribute );
		}

		internal void Clear()
		{
			base.InnerList.Clear();
		}

		internal bool Contains( UpdateAttribute updateAttribute )
		{
			return base.InnerList.Contains( updateAttribute );
		}

		internal int IndexOf( UpdateAttribute updateAttribute )
		{
			return base.InnerList.IndexOf( updateAttribute );
		}

		internal void Insert( int index, UpdateAttribute updateAttribute )
		{
			base.InnerList.Insert( index, updateAttribute );
		}

		internal void Remove( UpdateAttribute updateAttribute )
		{
			base.InnerList.Remove( updateAttribute );
		}

		internal void RemoveAt( int index )
		{
			base.InnerList.RemoveAt( index );
		}
	}
}
