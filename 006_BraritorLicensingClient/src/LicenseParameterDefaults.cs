namespace Braritor.Licensing.Client
{
	internal class LicenseParameterDefaults
	{
		/// <summary>
		/// Element of a limit within a license, read back by SmartLicense.ReadXml.
		/// </summary>
		internal const string XMLTAG_LICENSEPARAMETER = "Feature";
	}
}
