using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Braritor.Licensing.Client
{
    #region Limits

    #region LimitType
    /// <summary>
    /// Designs a what type of limit is.
    /// Notice that there could be custom limit types as long as they inherit from it <see cref="LicenseBase"/>.
    /// </summary>
    internal enum LicenseType
    {
        /// <summary>
        /// Designs a conventional limit type.
        /// </summary> 
        Type, 

        /// <summary>
        /// Designs a trial limit type.
        /// </summary>
        Trial,

        /// <summary>
        /// Designs a custom limit type.
        /// </summary>
        Custom, 

        /// <summary>
        /// Designs a runtime limit type.
        /// </summary>
        Runtime,

        /// <summary>
        /// Designs a instance limit type.
        /// </summary>
        Instance,

        /// <summary>
        /// Designs a activation limit type.
        /// </summary>
        Activation,

        /// <summary>
        /// Designs designtime limit type.
        /// </summary>
        Designtime,

        /// <summary>
        /// Designs a unknown limit type.
        /// </summary>
        Unknown 
    }
    #endregion

    #region StringListLimit
    /// <summary>
    /// A <see cref="LicenseBase"/> inherited class that holds a list of text entries.
    /// </summary>
    internal class StringListLimit : LicenseBase
    {
        private StringCollection _entries;

        internal StringListLimit()
        {
            _limitType = LicenseType.Type;
            _entries = new StringCollection();
        }

        internal StringCollection Entries
        {
            get { return _entries; }
        }

        internal override void ReadXml(XmlNode limNode)
        {
            try
            {
                XmlAttribute attribute = limNode.Attributes[string.Intern(TextDecoder.DecodeText("", 150755510))];
                if (attribute != null)
                {
                    _entries.Clear();
                    string[] parts = attribute.Value.Split(new char[] { ';' });
                    foreach (string part in parts)
                    {
                        if (part != "")
                        {
                            _entries.Add(part);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SmartLicenseProvider.PushMessage(ex.Message);
                SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(string.Intern(TextDecoder.DecodeText("", 232305017)), CultureInfo.CurrentCulture));
            }
        }

        internal override XmlElement WriteXml(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement(string.Intern(TextDecoder.DecodeText("", 814596315)));
            element.SetAttribute(string.Intern(TextDecoder.DecodeText("", 2055734191)), _limitType.ToString());

            StringBuilder builder = new StringBuilder();
            foreach (string entry in _entries)
            {
                builder.Append(entry);
                builder.Append(string.Intern(TextDecoder.DecodeText("", 210616174)));
            }
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }

            element.SetAttribute(string.Intern(TextDecoder.DecodeText("", 1896141502)), builder.ToString());
            return element;
        }

        internal override void ApplyTo(SmartLicense license)
        {
            if (license == null)
            {
                return;
            }
            license.ApplyTypeCheckItem(this);
        }

        internal override void ValidateWith(SmartLicense license)
        {
            if (license == null)
            {
                return;
            }
            license.AppendTypeCheck(this);
        }
    }
    #endregion

    #endregion
}
