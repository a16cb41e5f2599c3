/*
 * Keeps licenses in the InnerList of ReadOnlyCollectionBase and, beside it, a StringCollection of
 * their LicenseGuid values, so a license can be found by position or by guid. Every method that
 * changes the collection updates both lists at the same position, so entry i of the guid list
 * belongs to license i; the guid indexer and IndexOf(string) depend on that match.
 */
using System;
using System.Collections.Specialized;

namespace Braritor.Licensing.Client
{
	[Serializable]
	internal class LicenseCollection: System.Collections.ReadOnlyCollectionBase 
	{
		#region Private Fields

		/// <summary>
		/// Parallel to InnerList: entry i is the LicenseGuid of the license at position i.
		/// </summary>
		private StringCollection _keys;

		#endregion

		#region Ctor

		internal LicenseCollection()
		{
			_keys = new StringCollection();
		}

		#endregion

		#region Internal Properties

		internal StringCollection Guids
		{ 
			get 
			{
				return _keys; 
			}
		}

		#endregion

		#region Internal Indexers

		internal SmartLicense this[int index]
		{
			get 
			{
				return InnerList[index] as SmartLicense;
			}
		}

		/// <summary>
		/// Returns null when the guid is absent; with duplicate guids the first match wins, because
		/// StringCollection.IndexOf finds the first.
		/// </summary>
		internal SmartLicense this[string guid]
		{
			get 
			{
				int index = _keys.IndexOf(guid);
				if (index >= 0) 
				{
					return InnerList[index] as SmartLicense; 
				}
				return null;
			}
		}

		#endregion

		#region Internal Methods

		internal int Add(SmartLicense license)
		{
			_keys.Add(license.LicenseGuid);
			return InnerList.Add(license);
		}

		internal void Clear()
		{
			_keys.Clear();
			InnerList.Clear();
		}

		internal bool Contains(string guid)
		{
			return _keys.Contains(guid);
		}

		internal bool Contains(SmartLicense license)
		{
			return InnerList.Contains(license);
		}

		internal int IndexOf(string guid)
		{
			return _keys.IndexOf(guid);
		}

		internal int IndexOf(SmartLicense license)
		{
			return InnerList.IndexOf(license);
		}

		internal void Insert(int index, SmartLicense license)
		{
			_keys.Insert(index, license.LicenseGuid);
			InnerList.Insert(index, license);
		}

		internal void Remove(SmartLicense license)
		{
			_keys.Remove(license.LicenseGuid);
			InnerList.Remove(license);
		}

		/// <summary>
		/// Both lists shift down by one after removal, so the positions after index stay matched.
		/// </summary>
		internal void RemoveAt(int index)
		{
			_keys.RemoveAt(index);
			InnerList.RemoveAt(index);
		}

		#endregion
	}
}
