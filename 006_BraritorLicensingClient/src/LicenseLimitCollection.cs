/*
 * Holds LicenseBase items in the InnerList of ReadOnlyCollectionBase and offers internal add,
 * insert, remove and lookup methods that pass straight to that list. Only code in this assembly
 * can change the contents; callers outside see a read-only collection.
 */
using System;

namespace Braritor.Licensing.Client
{
	[Serializable]
	internal class LicenseLimitCollection: System.Collections.ReadOnlyCollectionBase
	{
		#region Ctor

		internal LicenseLimitCollection()
		{
		}

		#endregion

		#region Internal Indexers
		/// <summary>
		/// Gives null rather than throwing when the stored item is not a LicenseBase; an
		/// out-of-range index still throws.
		/// </summary>
		internal LicenseBase this[int index]
		{
			get 
			{
				return InnerList[index] as LicenseBase;
			}
		}
		#endregion

		#region Methods
		internal int Add(LicenseBase parameter)
		{
			return InnerList.Add(parameter);
		}

		internal void Clear()
		{
			InnerList.Clear();
		}

		internal bool Contains(LicenseBase parameter)
		{
			return InnerList.Contains(parameter);
		}

		internal int IndexOf(LicenseBase parameter)
		{
			return InnerList.IndexOf(parameter);
		}

		internal void Insert(int index, LicenseBase parameter)
		{
			InnerList.Insert(index, parameter);
		}

		internal void Remove(LicenseBase parameter)
		{
			InnerList.Remove(parameter);
		}

		internal void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}
		#endregion
	}
}
