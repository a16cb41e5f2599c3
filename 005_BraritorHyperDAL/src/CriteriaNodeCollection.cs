/*
 * Holds CriteriaNode objects in the base class's inner list. Only a typed index getter is public;
 * add, insert, remove and clear are internal, so only this assembly changes the contents.
 */
using System;
using System.Collections;
namespace Braritor.HyperDAL {
	/// <summary>
	/// Represents a collection of <see cref="CriteriaNode"/>s
	/// </summary>
	[Serializable]
	public class CriteriaNodeCollection : ReadOnlyCollectionBase {
		internal CriteriaNodeCollection() {
		}
		/// <summary>
		/// Gets an instance of a <see cref="CriteriaNode"/>
		/// </summary>
		public CriteriaNode this[int index] {
			get {
				// Entries enter only through the typed internal methods, so the cast returns the
				// stored node; an index out of range throws from the inner list.
				return InnerList[index] as CriteriaNode;
			}
		}
		internal int Add(CriteriaNode criteriaNode) {
			return InnerList.Add(criteriaNode);
		}
		internal void Clear() {
			InnerList.Clear();
		}
		internal bool Contains(CriteriaNode criteriaNode) {
			return InnerList.Contains(criteriaNode);
		}
		internal int IndexOf(CriteriaNode criteriaNode) {
			return InnerList.IndexOf(criteriaNode);
		}
		internal void Insert(int index, CriteriaNode criteriaNode) {
			InnerList.Insert(index, criteriaNode);
		}
		internal void Remove(CriteriaNode criteriaNode) {
			InnerList.Remove(criteriaNode);
		}
		internal void RemoveAt(int index) {
			InnerList.RemoveAt(index);
		}
	}
}
