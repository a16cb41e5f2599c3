/*
 * Holds a custom license limit as two parallel lists of feature ids and feature values. ReadXml
 * fills the lists from feature nodes, and WriteXml writes them back as one child element per pair.
 * ApplyTo and ValidateWith do no work of their own; they pass this object to the matching
 * SmartLicense method, so the license decides what the pairs mean.
 */
namespace Braritor.Licensing.Client
{
	using System;
	using System.Collections;
	using System.Xml;

	internal class CustomLimit : LicenseBase
	{
		/// <summary>
		/// Parallel to values: entry i here pairs with entry i there. WriteXml reads both lists by
		/// the same index, so anything that adds through Names or Values must keep the two lengths
		/// equal.
		/// </summary>
		private ArrayList names;
		private ArrayList values;

		internal CustomLimit() {
			base._limitType = LicenseType.Custom;
			this.names = new ArrayList();
			this.values = new ArrayList(); 
		}

		internal ArrayList Names
		{ 
			get { return this.names; } 
		}

		internal ArrayList Values
		{ 
			get { return this.values; } 
		}

		/// <summary>
		/// Clears both lists first, so a repeated read replaces the earlier pairs rather than
		/// appending to them. A node missing either attribute is skipped whole, which keeps the
		/// lists aligned. Any exception, including one from a null node, is caught and reported
		/// through two PushMessage calls, and the pairs read before it stay in the lists.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			try
			{
				this.names.Clear();
				this.values.Clear();

				XmlNodeList featureNodes = node.SelectNodes(TextDecoder.DecodeText("product_license_replace_newer_versions", 1111953912));
				if(featureNodes != null)
				{
					foreach(XmlNode featureNode in featureNodes)
					{
						XmlAttribute idAttribute = featureNode.Attributes[TextDecoder.DecodeText("feature_id", 1012991682)];
						XmlAttribute valueAttribute = featureNode.Attributes[TextDecoder.DecodeText("feature_value", 448934484)];
						if (idAttribute != null && valueAttribute != null)
						{
							this.names.Add(idAttribute.Value);
							this.values.Add(valueAttribute.Value);
						}
					}
				}
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("Error_XML_data_file_parsing", 1182646554), System.Globalization.CultureInfo.CurrentCulture));
			}
			return;
		}

		/// <summary>
		/// Returns null for a null document. With no pairs, the element carries only its type
		/// attribute.
		/// </summary>
		internal override XmlElement WriteXml(XmlDocument document)
		{
			XmlDocument ownerDocument = document;
			if(ownerDocument == null)
			{
				return null;
			}
			XmlElement limitElement = document.CreateElement(LicenseParameterDefaults.XMLTAG_LICENSEPARAMETER);
			limitElement.SetAttribute(SmartLicense.SMARTLICENSEPARAMETERTYPE, base._limitType.ToString());

			for(int index = new int(); index < this.names.Count; index++)
			{
				XmlElement featureElement = document.CreateElement(TextDecoder.DecodeText("Feature", 1198194864));
				featureElement.SetAttribute(TextDecoder.DecodeText("feature_id", 917851437), this.names[index] as string);
				featureElement.SetAttribute(TextDecoder.DecodeText("feature_value", 82481295), this.values[index] as string);
				limitElement.AppendChild(featureElement);
			}

			return limitElement;
		}

		internal override void ApplyTo(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.ApplyCustomItem(this);
		}

		internal override void ValidateWith(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.AppendCustom(this);
		}

	}
}
