/*
 * Attribute carrying a product GUID string, stored as given and exposed read-only.
 */
namespace Braritor.Licensing.Client
{
	using System;

	public class ProductGuidAttribute : Attribute
	{
		public ProductGuidAttribute(string productGuid)
		{
			_productGuid = productGuid;
		}

		public string ProductGuid
		{
			get { return _productGuid; }
		}

		private string _productGuid;
	}
}
