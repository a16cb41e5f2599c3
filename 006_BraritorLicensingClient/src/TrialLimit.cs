/*
 * Represents a trial limit holding one integer that is read from and written to the LimitValues
 * attribute of a license parameter element. ApplyTo passes the limit to a SmartLicense through
 * ApplyTrialItem, and ValidateWith passes it through AppendTrial. The value starts at 0 and stays
 * 0 when the attribute is missing.
 */
using System;
using System.Xml;

namespace Braritor.Licensing.Client
{
	internal class TrialLimit: LicenseBase
	{
		#region Private Fields

		private const String LIMITVALUES = "LimitValues";
		private int _limitValues;

		#endregion

		#region Ctor

		internal TrialLimit(): base()
		{
			_limitType = LicenseType.Trial;

			_limitValues = 0;
		}

		#endregion

		#region Internal Properties

		internal int Count
		{
			get 
			{
				return _limitValues;
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// A value that int.Parse rejects is reported on the message stack and leaves the previous
		/// value in place.
		/// </summary>
		internal override void ReadXml (XmlNode node)
		{
			try
			{
				XmlAttribute tmp_Attr = null;

				tmp_Attr = node.Attributes[LIMITVALUES];
				if (tmp_Attr != null)
				{
					_limitValues = int.Parse(tmp_Attr.Value);
				}
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage (e.Message);
				SmartLicenseProvider.PushMessage (SmartLicenseProvider.Resources.GetString ("LoadError", System.Globalization.CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// The element also records the limit type, which the constructor sets to Trial.
		/// </summary>
		internal override XmlElement WriteXml (XmlDocument doc)
		{
			if (doc == null)
			{
				return null;
			}
			else
			{
				XmlElement node = doc.CreateElement(LicenseParameterDefaults.XMLTAG_LICENSEPARAMETER);

				node.SetAttribute(SmartLicense.SMARTLICENSEPARAMETERTYPE, _limitType.ToString());
				node.SetAttribute(TrialLimit.LIMITVALUES, _limitValues.ToString());

				return node;
			}
		}

		/// <summary>
		/// A null license is ignored, here and in ValidateWith.
		/// </summary>
		internal override void ApplyTo (SmartLicense license)
		{
			if (license == null)
			{
				return;
			}

			license.ApplyTrialItem(this);
		}

		internal override void ValidateWith (SmartLicense license)
		{
			if (license == null)
			{
				return;
			}

			license.AppendTrial(this);
		}

		#endregion
	}
}
