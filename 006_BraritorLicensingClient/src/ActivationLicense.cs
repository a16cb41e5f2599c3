/*
 * Holds an activation license item: a sequence count and a date read from XML attributes, written
 * back as a parameter element tagged with its type, and handed to a SmartLicense for applying and
 * for validating. The constructor sets the type and the defaults, and ReadXml overwrites only the
 * attributes it finds.
 */
using System;
using System.Xml;

namespace Braritor.Licensing.Client
{
	class ActivationLicense : LicenseBase
	{
		#region Construct

		internal ActivationLicense()
		{
			this._limitType = LicenseType.Activation;

			_sequence = 0;
			// Stays MinValue, as _sequence stays 0, when ReadXml finds no instanceId attribute.
			_instanceId = DateTime.MinValue;

		} // END: ActivationLicense

		#endregion

		#region Members

		private Int32 _sequence;

		internal Int32 ActivationCount
		{ 
			get
			{
				return _sequence;
			}
		} // END: ActivationCount

		private DateTime _instanceId;

		internal DateTime ExpiryDate
		{ 
			get
			{
				return _instanceId;
			}
		} // END: ExpiryDate

		#endregion

		#region Methods

		internal override void ReadXml(System.Xml.XmlNode xmlNode)
		{
			// Parse errors are reported through pushed messages and are not rethrown; a value
			// parsed before the failure stays set.
			try
			{
				XmlAttribute xa = null;

				xa = xmlNode.Attributes[@"sequence"];
				if(xa != null)
				{
					_sequence = Int32.Parse(xa.Value);
				}

				xa = xmlNode.Attributes[@"instanceId"];
				if(xa != null)
				{
					// Parses with the current culture, as WriteXml's ToString formats with it, so
					// a round trip relies on the same culture.
					_instanceId = DateTime.Parse(xa.Value);
				}
			}
			catch(Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(
					SmartLicenseProvider.Resources.GetString(@"Msg_7", System.Globalization.CultureInfo.CurrentCulture));
			}

		} // END: ReadXml

		internal override XmlElement WriteXml(XmlDocument xmlDoc)
		{
			if( xmlDoc == null )
			{
				return null;
			}

			XmlElement xmlElement = xmlDoc.CreateElement(LicenseParameterDefaults.XMLTAG_LICENSEPARAMETER);
			xmlElement.SetAttribute(SmartLicense.SMARTLICENSEPARAMETERTYPE, this._limitType.ToString());
			xmlElement.SetAttribute(@"sequence", _sequence.ToString());
			xmlElement.SetAttribute(@"instanceId", _instanceId.ToString());

			return xmlElement;

		} // END: WriteXml

		internal override void ApplyTo(SmartLicense smartLicense)
		{
			if(smartLicense == null)
			{
				return;
			}

			smartLicense.ApplyActivationItem(this);
		} // END: ApplyTo

		internal override void ValidateWith(SmartLicense smartLicense)
		{
			if(smartLicense == null)
			{
				return;
			}

			smartLicense.AppendExpiry(this);
		} // END: ValidateWith
		
		#endregion
	}
}
