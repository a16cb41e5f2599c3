/*
 * Design-time limit with no data of its own. It writes a bare parameter element that carries only
 * its type, and it passes itself to the design-time Apply and Append methods of SmartLicense.
 */
namespace Braritor.Licensing.Client
{
	using System.Xml;

	internal class DesigntimeLimit : LicenseBase
	{
		internal DesigntimeLimit() { 
			base._limitType = LicenseType.Designtime; 
		}

		/// <summary>
		/// Returns null for a null document instead of throwing.
		/// </summary>
		internal override XmlElement WriteXml(XmlDocument document)
		{
			if(document == null)
			{
				return null;
			}
			XmlElement limitElement = document.CreateElement(LicenseParameterDefaults.XMLTAG_LICENSEPARAMETER);
			limitElement.SetAttribute(SmartLicense.SMARTLICENSEPARAMETERTYPE, base._limitType.ToString());
			return limitElement;
		}

		internal override void ApplyTo(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.ApplyDesigntimeItem(this);
		}

		internal override void ValidateWith(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.AppendDesigntime(this);
		}

	}
}
