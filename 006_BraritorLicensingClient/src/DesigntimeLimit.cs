namespace Braritor.Licensing.Client
{
	using System.Xml;

	internal class DesigntimeLimit : LicenseBase
	{
		internal DesigntimeLimit() { 
			base._limitType = LicenseType.Designtime; 
		}

		internal override XmlElement WriteXml(XmlDocument document)
		{
			if(document == null)
			{
				return null;
			}
			XmlElement limitElement = document.CreateElement(TextDecoder.DecodeText("design_time_only", 336663897));
			limitElement.SetAttribute(TextDecoder.DecodeText("type", 955221421), base._limitType.ToString());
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
