/*
 * Holds FieldValue objects together with a parallel StringCollection of their captions, so a field
 * can be found by position or by caption. Every add, insert, clear and positional remove updates
 * both lists at the same index, so that entry i in each list describes the same field. Lookups by
 * name match captions (MarkCaption), not column names, and follow StringCollection's
 * case-sensitive comparison.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	[Serializable]
	internal class FieldValueCollection : ReadOnlyCollectionBase
	{
		internal FieldValueCollection()
		{
			_nameCollection = new StringCollection();
		}

		internal StringCollection CaptionList
		{
			get { return _nameCollection; }
		}

		internal FieldValue this[ int index ]
		{
			get { return ( InnerList[ index ] as FieldValue ); }
		}
	
		/// <summary>
		/// Returns null for an unknown caption. When captions repeat, IndexOf finds the first
		/// match.
		/// </summary>
		internal FieldValue this[ string name ]
		{
			get 
			{
				int index = _nameCollection.IndexOf( name );
				if( index >= 0 )
					return ( InnerList[ index ] as FieldValue );

				return null;
			}
		}

		/// <summary>
		/// The caption is copied at insertion time. The returned value is the new position in both
		/// lists.
		/// </summary>
		internal int AddField( FieldValue columnStatus )
		{
			_nameCollection.Add( columnStatus.Caption );
			return InnerList.Add( columnStatus );
		}

		internal void Clear()
		{
			_nameCollection.Clear();
			InnerList.Clear();
		}

		internal bool Contains( string   name)
		{
			return _nameCollection.Contains( name );
		}

		internal bool Contains( FieldValue columnStatus )
		{
			return InnerList.Contains( columnStatus );
		}

		internal int IndexOf( string name )
		{
			return _nameCollection.IndexOf( name );
		}

		internal int IndexOf( FieldValue columnStatus )
		{
			return InnerList.IndexOf( columnStatus );
		}

		internal void Insert( int index, FieldValue columnStatus )
		{
			_nameCollection.Insert( index, columnStatus.Caption );
			InnerList.Insert( index, columnStatus );
		}

		internal void Remove( FieldValue columnStatus )
		{
			_nameCollection.Remove( columnStatus.Caption );
			InnerList.Remove( columnStatus );
		}

		internal void RemoveAt( int index )
		{
			_nameCollection.RemoveAt( index );
			InnerList.RemoveAt( index );
		}

		StringCollection _nameCollection;
	}
}
