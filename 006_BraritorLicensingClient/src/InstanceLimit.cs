/*
 * Holds an instance limit as parallel lists of machine serial strings and integer instance counts.
 * The lists are read from machine nodes and written back as one child element per pair. ApplyTo
 * and ValidateWith only pass this object to the runtime-count methods of SmartLicense.
 */
namespace Braritor.Licensing.Client
{
	using System;
	using System.Collections;
	using System.Xml;

	internal class InstanceLimit : LicenseBase
	{
		/// <summary>
		/// Entry i pairs with values[i], which holds boxed ints after ReadXml. WriteXml indexes
		/// both lists together.
		/// </summary>
		private ArrayList names;
		private ArrayList values;

		internal InstanceLimit() { 
			base._limitType = LicenseType.Instance;
			this.names = new ArrayList();
			this.values = new ArrayList();
		}

		internal ArrayList Names { 
			get { return this.names; } 
		}

		internal ArrayList Values { 
			get { return this.values; } 
		}

		/// <summary>
		/// Clears both lists, then adds a pair only when a node has both attributes. A count that
		/// Convert.ToInt32 cannot parse, or that overflows Int32, throws. The exception is caught
		/// and reported through PushMessage, and reading stops at that node.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			try
			{
				this.names.Clear();
				this.values.Clear();

				XmlNodeList machineNodes = node.SelectNodes(TextDecoder.DecodeText("product_license_commercial_instances", 1511000093));
				if(machineNodes != null)
				{
					foreach(object item in machineNodes)
					{
						XmlNode machineNode = (XmlNode)item;
						XmlAttribute serialAttribute = machineNode.Attributes[TextDecoder.DecodeText("machine_serium", 930848041)];
						XmlAttribute countAttribute = machineNode.Attributes[TextDecoder.DecodeText("instances_count", 1021659748)];
						if(serialAttribute != null && countAttribute != null)
						{
							this.names.Add(serialAttribute.Value);
							this.values.Add(Convert.ToInt32(countAttribute.Value));
						}
					}
				}
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("Error_XML_data_file_parsing", 1581404925), System.Globalization.CultureInfo.CurrentCulture));
			}
			return;
		}

		internal override XmlElement WriteXml(XmlDocument document)
		{
			if(document == null)
			{
				return null;
			}
			XmlElement limitElement = document.CreateElement(LicenseParameterDefaults.XMLTAG_LICENSEPARAMETER);
			limitElement.SetAttribute(SmartLicense.SMARTLICENSEPARAMETERTYPE, base._limitType.ToString());
			for(int index = new int(); index < this.names.Count; index++)
			{
				XmlElement machineElement = document.CreateElement(TextDecoder.DecodeText("Machine", 1215992330));
				machineElement.SetAttribute(TextDecoder.DecodeText("machine_serium", 1517504924), this.names[index] as string);
				// Convert.ToString turns the stored count back into text, so 3 is written as "3".
				machineElement.SetAttribute(TextDecoder.DecodeText("instances_count", 1656472390), Convert.ToString(values[index]));
				limitElement.AppendChild(machineElement);
			}
			return limitElement;
		}

		internal override void ApplyTo(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.ApplyRuntimeCountItem(this);
		}

		internal override void ValidateWith(SmartLicense license)
		{
			if(license == null)
			{
				return;
			}
			license.AppendRuntimeCount(this);
		}

	}
}
