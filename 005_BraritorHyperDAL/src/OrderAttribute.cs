/*
 * Names one attribute to sort by and its OrderType. It starts with an empty name and
 * OrderType.Default.
 */
using System;

namespace Braritor.HyperDAL {
  public class OrderAttribute : MarshalByRefObject, IDisposable {
    #region Fields

    private string _attributeName;
    private OrderType _orderType;
    
    #endregion


    #region Constructor

    internal OrderAttribute() {
      _attributeName = "";
      _orderType = OrderType.Default;
    }

    /// <summary>
    /// Holds no resources, so both Dispose() and the finalizer reach an empty body.
    /// </summary>
    private void Dispose(bool disposing) {      
    }

    #endregion


    #region Properties

    public string AttributeName {
      get { return _attributeName; }

      set { _attributeName = value; }
    }

    public OrderType OrderType {
      get { return _orderType; }

      set { _orderType = value; }
    }

    #endregion


    #region Methods
    
    ~OrderAttribute() {
      Dispose(false);
    }

    #region IDisposable Members

    public void Dispose() {      
      Dispose(true);
      // Prevent GC from calling the finalizer, otherwise we call Dispose() twice.
      GC.SuppressFinalize(this);
    }

    #endregion
    
    #endregion

  }
}
