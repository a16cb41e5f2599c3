/*
 * Serves as the base for license items. Create turns a type name into the matching subclass
 * instance. The virtual XML, apply and validate methods do nothing or return null unless a
 * subclass overrides them.
 */
using System;
using System.Xml;

namespace Braritor.Licensing.Client
{
	abstract class LicenseBase
	{
		#region Construct

		static internal LicenseBase Create(string type)
		{
			LicenseBase _limit = null;

			try
			{
				// Enum.Parse here is case-sensitive and also accepts numeric strings. A null or
				// unparseable name pushes two messages and returns null. A parsed value with no
				// case, such as Unknown, returns null silently.
				LicenseType _type = (LicenseType)Enum.Parse(typeof(LicenseType), type);

				switch(_type)
				{
					case LicenseType.Designtime:
						_limit = new DesigntimeLimit();
						break;
					case LicenseType.Instance:
						_limit = new InstanceLimit();
						break;
					case LicenseType.Runtime:
						_limit = new RuntimeLimit();
						break;
					case LicenseType.Activation:
						_limit = new ActivationLicense();
						break;
					case LicenseType.Trial:
						_limit = new TrialLimit();
						break;
					case LicenseType.Type:
						_limit = new StringListLimit();
						break;
					case LicenseType.Custom:
						_limit = new CustomLimit();
						break;
				}
			}
			catch(Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(
					SmartLicenseProvider.Resources.GetString(@"Msg_4", System.Globalization.CultureInfo.CurrentCulture));

				_limit = null;
			}

			return _limit;

		} // END: Create
		
		internal LicenseBase()
		{
			// The base constructor runs first, so subclass constructors replace this with their
			// own type.
			_limitType = LicenseType.Unknown;

		} // END: LicenseBase

		#endregion

		#region Members

		protected LicenseType _limitType;

		internal LicenseType LimitType
		{ 
			get
			{
				return _limitType;
			}
		} // END: LimitType

		#endregion

		#region Methods

		internal virtual void ReadXml(System.Xml.XmlNode xmlNode)
		{

		} // END: ReadXml

		internal virtual System.Xml.XmlElement WriteXml(XmlDocument xmlDoc)
		{
			return null;

		} // END: WriteXml

		internal virtual void ApplyTo(SmartLicense smartLicense)
		{

		} // END: ApplyTo

		internal virtual void ValidateWith(SmartLicense smartLicense)
		{

		} // END: ValidateWith
		
		#endregion
	}
}
