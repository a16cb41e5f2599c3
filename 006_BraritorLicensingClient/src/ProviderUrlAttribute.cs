/*
 * Attribute carrying a provider URL string, stored unchanged and exposed through CompanyUrl.
 */
namespace Braritor.Licensing.Client
{
	using System;

	public class ProviderUrlAttribute : Attribute
	{
		public ProviderUrlAttribute(string companyUrl)
		{
			_companyUrl = companyUrl;
		}

		public string CompanyUrl
		{
			get { return _companyUrl; }
		}

		private string _companyUrl;
	}
}
