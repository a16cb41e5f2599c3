/*
 * Typed, serializable list of template segments. ReadOnlyCollectionBase keeps it read-only to
 * outside code, while the internal methods change the inner ArrayList directly.
 */
using System;
using System.Collections;

namespace Braritor.HyperDTT
{
	[Serializable]
	internal class NodeCollection : ReadOnlyCollectionBase
	{
		internal NodeCollection()
		{
		}

		internal SourceSegment this[int index] {
			// Items are only added as SourceSegment, so the cast yields the stored node. An index
			// outside the list throws.
			get { return InnerList[index] as SourceSegment; }
		}

		internal int AddNode(SourceSegment node)
		{
			return InnerList.Add(node);
		}

		internal void ClearNodes()
		{
			InnerList.Clear();
		}

		internal bool ContainsNode(SourceSegment node)
		{
			return InnerList.Contains(node);
		}

		internal int IndexOfNode(SourceSegment node)
		{
			return InnerList.IndexOf(node);
		}

		internal void InsertNode(int index, SourceSegment node)
		{
			InnerList.Insert(index, node);
		}

		internal void RemoveNode(SourceSegment node)
		{
			InnerList.Remove(node);
		}

		internal void RemoveNodeAt(int index)
		{
			InnerList.RemoveAt(index);
		}
	}
}
