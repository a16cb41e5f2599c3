/*
 * Holds OrderAttribute items in order behind a read-only public face. Outside callers can only
 * index and enumerate it, while code inside the assembly adds, inserts and removes entries through
 * InnerList.
 */
using System;
using System.Collections;

namespace Braritor.HyperDAL {
  [Serializable]
  public class OrderAtrributeCollection : ReadOnlyCollectionBase {
    #region Constructor

    internal OrderAtrributeCollection() : base() {}    

    #endregion
    

    #region Index accessor

    public OrderAttribute this[int index] {
      // An index outside the list throws from the underlying ArrayList.
      get { return base.InnerList[index] as OrderAttribute; }      
    }

    #endregion


    #region Methods

    internal int Add(OrderAttribute value) {
      return base.InnerList.Add(value);      
    }

    internal void Clear() {
      base.InnerList.Clear();
    }

    /// <summary>
    /// Contains, IndexOf and Remove match by reference, because OrderAttribute does not override
    /// Equals.
    /// </summary>
    internal bool Contains(OrderAttribute value) {
      return base.InnerList.Contains(value);
    }

    internal int IndexOf(OrderAttribute value) {
      return base.InnerList.IndexOf(value);
    }

    internal void Insert(int index, OrderAttribute value) {
      base.InnerList.Insert(index, value);
    }

    internal void Remove(OrderAttribute value) {
      base.InnerList.Remove(value);          
    }

    internal void RemoveAt(int index) {
      base.InnerList.RemoveAt(index);
    }

    #endregion

  }
}
