using System;
using System.Collections;
using System.Collections.Specialized;

namespace Braritor.HyperDAL
{
	/// <summary>Represents a collection of TableMaps.</summary>
	/// <seealso cref="TableMap"/>
	[Serializable()]
	public class TableMapCollection : System.Collections.ReadOnlyCollectionBase
	{
		private StringCollection _names;

		/// <overloads>Initializes a new instance of the <see cref="TableMapCollection"/> class.</overloads>
		/// <summary>Initializes a new instance of the <see cref="TableMapCollection"/> class.</summary>
		internal TableMapCollection()
		{
			_names = new StringCollection();
		}

		/// <summary>Gets the names of all <see cref="TableMap"/>s in the <see cref="TableMapCollection"/>.</summary>
		/// <value>A <see cref="StringCollection"/> containing the names of all <see cref="TableMap"/> in the <see cref="TableMapCollection"/>.</value>
		public StringCollection Names
		{
			get { return _names; }
		}

		/// <summary>Gets a <see cref="TableMap"/> object from the <see cref="TableMapCollection"/>.</summary>
		/// <param name="index">The index of the <see cref="TableMap"/> to retrieve.</param>
		/// <value>A <see cref="TableMap"/> object at the position defined by index.</value>
		/// <seealso cref="TableMap"/>
		public TableMap this[int index]
		{
			get { return base.InnerList[index] as TableMap; }
		}

		/// <summary>Gets a <see cref="TableMap"/> object from the <see cref="TableMapCollection"/>.</summary>
		/// <param name="name">The name of the <see cref="TableMap"/> to retrieve.</param>
		/// <value>A <see cref="TableMap"/> object with the name defined by name.</value>
		/// <seealso cref="TableMap"/>
		public TableMap this[string name]
		{
			get
			{
				int i = _names.IndexOf( name );
				if( i >= 0 )
				{
					return base.InnerList[i] as TableMap;
				}
				else
				{
					return null;
				}

			}
		}


		/// <overloads>Adds a <see cref="TableMap"/> to the <see cref="TableMapCollection"/>.</overloads>
		/// <summary>Adds a specified <see cref="TableMap"/> to the <see cref="TableMapCollection"/>.</summary>
		/// <param name="tableMap">The <see cref="TableMap"/> to add to the <see cref="TableMapCollection"/>.</param>
		/// <returns>The position at which the <see cref="TableMap"/> value has been inserted.</returns>
		internal int Add( TableMap tableMap )
		{
			_names.Add( tableMap.Name );
			return base.InnerList.Add( tableMap );
		}

		/// <summary>Removes all <see cref="TableMap"/> values from the <see cref="TableMapCollection"/>.</summary>
		internal void Clear()
		{
			_names.Clear();
			base.InnerList.Clear();
		}

		/// <overloads>Checks whether a <see cref="TableMap"/> exists in the <see cref="TableMapCollection"/>.</overloads>
		/// <summary>Checks whether a specified <see cref="TableMap"/>'s name is stored in the <see cref="TableMapCollection"/>.</summary>
		/// <param name="tableMapName">The name of the <see cref="TableMap"/> to check for.</param>
		/// <returns>True if the specified <see cref="TableMap"/>'s name is found; otherwise, false.</returns>
		internal bool ContainsName( string tableMapName )
		{
			return _names.Contains( tableMapName );
		}

		/// <summary>Checks whether a specified <see cref="TableMap"/> is stored in the <see cref="TableMapCollection"/>.</summary>
		/// <param name="tableMap">The <see cref="TableMap"/> to check for.</param>
		/// <returns>True if the <see cref="TableMap"/> is found; otherwise, false.</returns>
		internal bool Contains( TableMap tableMap )
		{
			return base.InnerList.Contains( tableMap );
		}

		/// <overloads>Determines the index of a specific <see cref="TableMap"/> in the <see cref="TableMapCollection"/>.</overloads>
		/// <summary>Determines the index of a <see cref="TableMap"/> in the <see cref="TableMapCollection"/> by its name.</summary>
		/// <param name="tableMapName">The name of the <see cref="TableMap"/> to locate.</param>
		/// <returns>The index of the <see cref="TableMap"/> whose name is specified by tableMapName.</returns>
		internal int IndexOfName( string tableMapName )
		{
			return _names.IndexOf( tableMapName );
		}

		/// <summary>Determines the index of a <see cref="TableMap"/> in the <see cref="TableMapCollection"/>.</summary>
		/// <param name="tableMap">The <see cref="TableMap"/> to locate.</param>
		/// <returns>The index of the <see cref="TableMap"/> whose index is specified by tableMap.</returns>
		internal int IndexOf( TableMap tableMap )
		{
			return base.InnerList.IndexOf( tableMap );
		}

		/// <summary>Inserts a <see cref="TableMap"/> into the <see cref="TableMapCollection"/> at the specified index.</summary>
		/// <param name="index">The zero-based index where tableMap should be inserted.</param>
		/// <param name="tableMap">The <see cref="TableMap"/> to insert.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><i>index</i> is less than zero<br/>-or-<br/><i>index</i> is equal to or greater than <see cref="System.Collections.ReadOnlyCollectionBase.Count"/>.</exception>
		internal void Insert( int index, TableMap tableMap )
		{
			_names.Insert( index, tableMap.Name );
			base.InnerList.Insert( index, tableMap );
		}

		/// <summary>Removes a specified <see cref="TableMap"/> from the <see cref="TableMapCollection"/>.</summary>
		/// <param name="tableMap">The <see cref="TableMap"/> to remove from the <see cref="TableMapCollection"/>.</param>
		/// <exception cref="System.ArgumentException"><paramref name="tableMap"/> is not found in the Collection.</exception>
		internal void Remove( TableMap tableMap )
		{
			_names.Remove( tableMap.Name );
			base.InnerList.Remove( tableMap );
		}

		/// <summary>Removes the <see cref="TableMap"/> at the specified index of the <see cref="TableMapCollection"/>.</summary>
		/// <param name="index">The zero-based index of the <see cref="TableMap"/> to remove.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><i>index</i> is less than zero<br/>-or-<br/><i>index</i> is equal to or greater than <see cref="System.Collections.ReadOnlyCollectionBase.Count"/>.</exception>
		internal void RemoveAt( int index )
		{
			_names.RemoveAt( index );
			base.InnerList.RemoveAt( index );
		}
	}
}
