/*
 * Attribute carrying a product key string, stored unchanged and exposed read-only.
 */
namespace Braritor.Licensing.Client
{
	using System;

	public class ProductKeyAttribute : Attribute
	{

		public ProductKeyAttribute(string productKey)
		{
			_productKey = productKey;
		}

		public string ProductKey
		{
			get { return _productKey; }
		}

		private string _productKey;
	}
}
