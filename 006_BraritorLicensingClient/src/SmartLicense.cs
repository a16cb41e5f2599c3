/*
 * Holds one product's license, loaded from an XML node by ReadXml and written back by ToXml.
 * ValidateLicense checks it against the ProviderUrl, ProductGuid and ProductKey attributes of the
 * licensed type's assembly and enables it only when ten separate checks all pass. DecodeKey and
 * BuildActiveKey accept a serial or activation key only after DES decryption and comparison with
 * bytes derived by LicenseStore; they then re-encrypt the key and store it. An RSA signature over
 * the serial, the activation key and the trial counter guards local state, and a second signature
 * over the feature text is verified with the product's public key. A one-minute timer lowers the
 * trial counter and saves the store under its file mutex.
 */
using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Timers;

namespace Braritor.Licensing.Client
{
	/// <summary>
	/// License of a single product, loaded from the license file and validated against the licensed assembly.
	/// </summary>
	public partial class SmartLicense : License
	{
		/// <summary>
		/// XML attribute names shared by ReadXml and ToXml; ReadXml never reads ATTR_GUID, because
		/// the license GUID comes from the constructor.
		/// </summary>
		private const string ATTR_GUID = "licenseGuid";
		private const string ATTR_PROD  = "productGuid";
		private const string ATTR_URL  = "companyUrl";
		private const string ATTR_EXPR = "expires";
		private const string ATTR_MASTER_KEY = "masterKey";
		private const string ATTR_SLAVE_KEY = "slaveKey";
		private const string ATTR_MASTER_SIGN = "masterSign";
		private const string ATTR_SLAVE_SIGN = "slaveSign";
		private const string ATTR_TAG = "tag";
		private const string ATTR_TYPE = "type";

		/// <summary>
		/// Results of the individual checks; ValidateLicense clears all of them before each new
		/// validation.
		/// </summary>
		private bool bProductMatched = false;
		private bool bValidateSlaveKey = false;
		private bool bValidateMasterKey = false;
		private bool bExpired = false;
		private bool bValidSerial = false;
		private bool bActivated = false;
		private bool bTrialEnd = false;
		private bool bTypeNotListed = false;
		private bool bInstanceExceeded = false;
		private bool bEnabled = false;
		private bool bNeedActivate = false;
		private bool bRuntime = false;
		private bool bDesigntime = false;
		private bool bTrial = false;
		private bool bCheckType = false;
		private bool bCheckInstance = false;

		private string strLicenseGuid = "";
		private string strProductGuid = "";
		private string strCompanyUrl = "";
		private DateTime dtExpires = DateTime.MinValue;
		private string strSerialNumber = "";
		private string strActiveKey = "";
		private string strMasterSign = "";
		private string strSlaveSign = "";
		/// <summary>
		/// Trial counter decoded from the tag attribute. It is part of the signed local state, and
		/// OnTimedEvent lowers it by one on each tick while that signature is valid.
		/// </summary>
		private int nTrialDays = 0;
		private Type type;
		/// <summary>
		/// Last instance validated; ValidateLicense returns early for the same instance, so
		/// instances of one type are not counted twice.
		/// </summary>
		private object instance;
		/// <summary>
		/// Builder shared by buildSignText, buildFeatureText and the Append* methods. Each build
		/// call replaces it, so the Append* methods only work while a build is in progress, and
		/// they throw before the first build.
		/// </summary>
		private StringBuilder key = null;
		/// <summary>
		/// Feature text from the last buildFeatureText call; checkSerialNumber reads it without
		/// rebuilding it.
		/// </summary>
		private string strMasterKeyForValidate = "";
		/// <summary>
		/// Encoded RSA public key taken from ProductKeyAttribute, set only when the assembly
		/// matches this license's URL and product GUID.
		/// </summary>
		private string strProductKey = "";
		/// <summary>
		/// Machine fingerprint, computed once on first use and then reused. It is copied to offset
		/// 16 of a 32-byte buffer, so it must not exceed 16 bytes.
		/// </summary>
		private byte[] hardwareinfoForValidate = null;

		/// <summary>
		/// Last Custom feature read from XML; the string indexer looks names up here.
		/// </summary>
		private CustomLimit featureValues = null;
		/// <summary>
		/// Count of validated instances per type, keyed by Type.FullName and holding boxed ints.
		/// </summary>
		private Hashtable typeTag = new Hashtable();

		private LicenseLimitCollection featureCollection = new LicenseLimitCollection();
		private System.Timers.Timer m_Timer = new System.Timers.Timer();
		/// <summary>
		/// Owning store: it supplies the file mutex, the loaded file path, Save and the Modified
		/// flag.
		/// </summary>
		private LicenseStore licenseMgr;

		#region Public Interface

		/// <summary>
		/// Whether the license passed all checks.
		/// </summary>
		public bool IsEnabled
		{
			get{ return bEnabled; }
		}

		/// <summary>
		/// Whether the license needs an activation key.
		/// </summary>
		public bool NeedActivate
		{
			get{ return bNeedActivate; }
		}
		
		/// <summary>
		/// Whether the license is valid at run time.
		/// </summary>
		public bool AllowRuntime
		{
			get{ return bRuntime; }
		}

		/// <summary>
		/// Whether the license is valid at design time.
		/// </summary>
		public bool AllowDesigntime
		{
			get{ return bDesigntime; }
		}
		
		/// <summary>
		/// Whether the license is a trial license.
		/// </summary>
		public bool IsTrial
		{
			get{ return bTrial; }
		}
		
		/// <summary>
		/// Whether the licensed types are restricted.
		/// </summary>
		public bool CheckType
		{
			get{ return bCheckType; }
		}

		/// <summary>
		/// Whether the number of instances is restricted.
		/// </summary>
		public bool CheckInstance
		{
			get{ return bCheckInstance; }
		}

		/// <summary>
		/// GUID of the license.
		/// </summary>
		public string LicenseGuid
		{
			get{ return strLicenseGuid; }
		}

		/// <summary>
		/// GUID of the product.
		/// </summary>
		public string ProductGuid
		{
			get{ return strProductGuid; }
		}

		/// <summary>
		/// Address of the licensing service.
		/// </summary>
		public string CompanyUrl
		{
			get{ return strCompanyUrl; }
		}

		/// <summary>
		/// Expiry date.
		/// </summary>
		public DateTime Expires
		{
			get{ return dtExpires; }
		}
		
		/// <summary>
		/// Serial number.
		/// </summary>
		public string SerialNumber
		{
			get{ return strSerialNumber; }
		}

		/// <summary>
		/// Activation key.
		/// </summary>
		public string ActiveKey
		{
			get{ return strActiveKey; }
		}

		/// <summary>
		/// Signature of the license data.
		/// </summary>
		public string MasterSign
		{
			get{ return strMasterSign; }
		}

		/// <summary>
		/// Signature of the local license state.
		/// </summary>
		public string SlaveSign
		{
			get{ return strSlaveSign; }
		}

		/// <summary>
		/// Exposes the trial counter, not a count of tags.
		/// </summary>
		internal int TagCount
		{
			get{ return nTrialDays; }
		}

		/// <summary>
		/// Value of a custom license entry, or null.
		/// </summary>
		public string this[string name]
		{
			// Returns null when there is no custom feature or the name is absent; a value that is
			// not a string also yields null through the as-cast.
			get
			{
				if(featureValues == null)
					return null;
				int index = featureValues.Names.IndexOf(name);
				if(index < 0)
					return null;
				return featureValues.Values[index] as string;
			}
		}

		internal LicenseLimitCollection Items
		{
			get{ return featureCollection; }
		}

		internal LicenseStore Manager
		{
			get{ return licenseMgr; }
		}

		/// <summary>
		/// Null unless the last validation enabled the license; otherwise a key built only from
		/// hashes of the URL, product GUID and license GUID.
		/// </summary>
		public override string LicenseKey
		{
			get
			{
				if(bEnabled)
					return buildLicenseKey();
				return null;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the license.
		/// </summary>
		/// <param name="licenseMgr">LicenseStore</param>
		/// <param name="licenseGuid">GUID of the license</param>
		internal SmartLicense(LicenseStore licenseMgr, string licenseGuid)
		{
			// The license GUID is fixed here; ReadXml never overwrites it.
			this.licenseMgr = licenseMgr;
			strLicenseGuid = licenseGuid;
			strSerialNumber = "";

			// The timer starts at once and fires on a thread-pool thread every 60000 ms. Until a
			// positive counter is loaded, OnTimedEvent returns immediately.
			m_Timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
			m_Timer.Interval = 60000;
			m_Timer.Enabled = true;
		}

		/// <summary>
		/// Checks a serial key and stores it as the serial number.
		/// </summary>
		/// <param name="strKey"></param>
		internal void DecodeKey(string strKey)
		{
			// The decoded key must hold at least 32 bytes: seed at 0-3, check at 4-15 and a
			// DES-encrypted body at 16-31. Every failure clears the serial number rather than
			// keeping the old one.
			int i = 0;
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] pKey = null;
		
			try
			{
				pKey = KeyCodec.Decode(strKey);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("Marshal_Issue_20086", System.Globalization.CultureInfo.CurrentCulture));
				strSerialNumber = "";
				return;
			}

			if(pKey == null)
			{
				strSerialNumber = "";
				return;
			}

			byte[] seed = new byte[4];
			byte[] check = new byte[12];
			byte[] body = new byte[16];
			for(i = 0; i < 4; i++)
				seed[i] = pKey[i];
			for(i = 4; i < 16; i++)
				check[i - 4] = pKey[i];
			for(i = 16; i < 32; i++)
				body[i - 16] = pKey[i];

			// The seed, read as an Int32, salts both derivations, so the body and the check bytes
			// are tied to the same key.
			int salt = BitConverter.ToInt32(seed, 0);
			byte[] block = new byte[16];
			seed.CopyTo(block, 0);
			check.CopyTo(block, 4);
			// The clear 16-byte block of seed plus check; the decrypted body must match the block
			// derived from it.
			byte[] expected = LicenseStore.DeriveBlock(block, salt);

			// The DES key and IV come from hash codes of the company URL and product GUID, so a
			// key made for another URL or product fails to decrypt or to match.
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("Marshal_Issue_20088", System.Globalization.CultureInfo.CurrentCulture));
				strSerialNumber = "";
				return;
			}
			// IV is prodMask followed by urlHash; the key is urlHash followed by the seed, so each
			// serial uses its own DES key.
			byte[] initKey = new byte[8];
			prodMask.CopyTo(initKey, 0);
			urlHash.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			urlHash.CopyTo(desKey, 0);
			seed.CopyTo(desKey, 4);

			byte[] temp2 = null;
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				// With the provider's default PKCS7 padding, the 16-byte body decrypts to at most
				// 15 bytes, so the loop below compares 15 bytes.
				temp2 = desDecrypt.TransformFinalBlock(body, 0, body.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("Marshal_Issue_202", System.Globalization.CultureInfo.CurrentCulture));
				strSerialNumber = "";
				return;
			}

			bool bOK = true;
			for(i = 0; i < 15; i++)
			{
				if(expected[i] != temp2[i])
				{
					bOK = false;
					break;
				}
			}
			if(!bOK)
			{
				strSerialNumber = "";
				return;
			}

			// The check bytes must equal the first 12 bytes derived from the current feature text,
			// which binds the serial to the GUIDs, URL, expiry and features loaded from XML.
			buildFeatureText();
			byte[] featureBytes = encoding.GetBytes(strMasterKeyForValidate);
			byte[] derived = LicenseStore.DeriveKey(featureBytes, salt);
			for(i = 0; i < 12; i++)
			{
				if(check[i] != derived[i])
				{
					bOK = false;
					break;
				}
			}
			if(!bOK)
			{
				strSerialNumber = "";
				return;
			}

			// The accepted block is re-encrypted under key 0|prodMask and IV 0|urlMask. A 16-byte
			// block padded with PKCS7 gives 32 bytes, the same layout checkSerialNumber decrypts
			// and reads back as seed 0-3 and check 4-15.
			byte[] zero = BitConverter.GetBytes(0);
			byte[] urlMask = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			initKey = new byte[8];
			zero.CopyTo(initKey, 0);
			urlMask.CopyTo(initKey, 4);
			desKey = new byte[8];
			zero.CopyTo(desKey, 0);
			prodMask.CopyTo(desKey, 4);

			byte[] result = null;
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desEncrypt = des.CreateEncryptor(desKey, initKey);
				result = desEncrypt.TransformFinalBlock(block, 0, block.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1590899081), System.Globalization.CultureInfo.CurrentCulture));
				result = null;
			}
			if(result == null)
			{
				strSerialNumber = "";
				return;
			}

			// The old signature is checked before the serial changes and is renewed only if it was
			// valid. A license whose local state was already unsigned stays unsigned after taking
			// a new serial.
			verifySlaveSign();
			strSerialNumber = KeyCodec.Encode(result);
			if(bValidateSlaveKey)
				signSlave();
		}

		/// <summary>
		/// Checks an activation key bound to this machine and stores it as the active key.
		/// </summary>
		/// <param name="strKey"></param>
		internal void BuildActiveKey(string strKey)
		{
			// Layout differs from DecodeKey: check at 0-11, seed at 12-15, body at 16-31. The key
			// and IV halves are also arranged differently, so a serial key cannot pass as an
			// activation key.
			int i = 0;
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] pKey = null;

			try
			{
				pKey = KeyCodec.Decode(strKey);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1937283807), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}
			if(pKey == null)
			{
				strActiveKey = "";
				return;
			}

			byte[] seed = new byte[4];
			byte[] check = new byte[12];
			byte[] body = new byte[16];
			for(i = 0; i < 12; i++)
				check[i] = pKey[i];
			for(i = 12; i < 16; i++)
				seed[i - 12] = pKey[i];
			for(i = 16; i < 32; i++)
				body[i - 16] = pKey[i];

			int salt = BitConverter.ToInt32(seed, 0);
			byte[] block = new byte[16];
			check.CopyTo(block, 0);
			seed.CopyTo(block, 12);
			// The derived block is compared with the decrypted body in the same 15-byte way as in
			// DecodeKey.
			byte[] expected = LicenseStore.DeriveBlock(block, salt);

			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 300482602), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}
			// IV is urlHash followed by prodMask; the key is the seed followed by urlHash.
			byte[] initKey = new byte[8];
			urlHash.CopyTo(initKey, 0);
			prodMask.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			seed.CopyTo(desKey, 0);
			urlHash.CopyTo(desKey, 4);

			byte[] temp2 = null;
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				temp2 = desDecrypt.TransformFinalBlock(body, 0, body.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 2101932548), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}

			bool bOK = true;
			for(i = 0; i < 15; i++)
			{
				if(expected[i] != temp2[i])
				{
					bOK = false;
					break;
				}
			}
			if(!bOK)
			{
				strActiveKey = "";
				return;
			}

			// Key and IV for decrypting the stored serial; they match those DecodeKey used to
			// encrypt it, so a serial must be stored first.
			byte[] zero = BitConverter.GetBytes(0);
			byte[] urlMask = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			initKey = new byte[8];
			zero.CopyTo(initKey, 0);
			urlMask.CopyTo(initKey, 4);
			desKey = new byte[8];
			zero.CopyTo(desKey, 0);
			prodMask.CopyTo(desKey, 4);

			byte[] temp = null;
			try
			{
				temp = KeyCodec.Decode(strSerialNumber);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1181107758), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}
			if(temp == null)
			{
				strActiveKey = "";
				return;
			}

			byte[] serial = null;
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				serial = desDecrypt.TransformFinalBlock(temp, 0, temp.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 69975395), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}

			// The serial's 16-byte clear block fills bytes 0-15 and the fingerprint fills bytes 16
			// onward. The check bytes therefore bind the activation to both this serial and this
			// machine.
			if(hardwareinfoForValidate == null)
				hardwareinfoForValidate = HardwareInfo.BuildFingerprintBytes();

			byte[] signOrgKey = new byte[32];
			serial.CopyTo(signOrgKey, 0);
			hardwareinfoForValidate.CopyTo(signOrgKey, 16);
			byte[] derived = LicenseStore.DeriveKey(signOrgKey, salt);
			for(i = 0; i < 12; i++)
			{
				if(check[i] != derived[i])
				{
					bOK = false;
					break;
				}
			}
			if(!bOK)
			{
				strActiveKey = "";
				return;
			}

			// The license GUID enters the key used to store the activation, so the activation is
			// accepted only for this license GUID.
			byte[] licenseMask = null;
			try
			{
				System.Guid licenseId = new System.Guid(strLicenseGuid);
				licenseMask = System.BitConverter.GetBytes(licenseId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1725647507), System.Globalization.CultureInfo.CurrentCulture));
				strActiveKey = "";
				return;
			}
			// Stores the block under key urlHash|licenseMask and IV urlHash|prodMask, the pair
			// checkActivation uses to read check 0-11 and seed 12-15.
			initKey = new byte[8];
			urlHash.CopyTo(initKey, 0);
			prodMask.CopyTo(initKey, 4);
			desKey = new byte[8];
			urlHash.CopyTo(desKey, 0);
			licenseMask.CopyTo(desKey, 4);

			byte[] result = null;
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desEncrypt = des.CreateEncryptor(desKey, initKey);
				result = desEncrypt.TransformFinalBlock(block, 0, block.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("Marshal_Issue_20090", System.Globalization.CultureInfo.CurrentCulture));
				result = null;
			}
			if(result == null)
			{
				strActiveKey = "";
				return;
			}

			// As in DecodeKey, the state is re-signed only if its signature was valid before the
			// key changed.
			verifySlaveSign();
			strActiveKey = KeyCodec.Encode(result);
			if(bValidateSlaveKey)
				signSlave();
		}
		
		/// <summary>
		/// Releases the license for the given type.
		/// </summary>
		public void Dispose(Type type)
		{
			// The parameterless Dispose has an empty body, so this overload's work is the
			// typeCheck call.
			Dispose();
			typeCheck(type);
		}

		/// <summary>
		/// Releases the license.
		/// </summary>
		public override void Dispose()
		{
		}

		#region XML

		/// <summary>
		/// Loads the license from its XML node.
		/// </summary>
		/// <param name="e"></param>
		internal void ReadXml(XmlNode e)
		{
			// Each attribute is optional and keeps its default when missing. Any exception ends
			// loading at that point and only posts messages, leaving the fields read so far in
			// place.
			try
			{
				XmlAttribute attrib = null;
				attrib = e.Attributes[ATTR_PROD];
				if(attrib != null)
					strProductGuid = attrib.Value;
				attrib = e.Attributes[ATTR_URL];
				if(attrib != null)
					strCompanyUrl = attrib.Value;
				attrib = e.Attributes[ATTR_EXPR];
				// DateTime.Parse uses the current culture, while ToXml writes a fixed yyyy-MM-dd
				// HH:mm:ss form.
				if(attrib != null)
					dtExpires = DateTime.Parse(attrib.Value);
				attrib = e.Attributes[ATTR_MASTER_KEY];
				if(attrib != null)
					strSerialNumber = attrib.Value;
				attrib = e.Attributes[ATTR_SLAVE_KEY];
				if(attrib != null)
					strActiveKey = attrib.Value;
				attrib = e.Attributes[ATTR_MASTER_SIGN];
				if(attrib != null)
					strMasterSign = attrib.Value;
				attrib = e.Attributes[ATTR_SLAVE_SIGN];
				if(attrib != null)
					strSlaveSign = attrib.Value;
				attrib = e.Attributes[ATTR_TAG];
				if(attrib != null)
				{
					// A tag that fails to decode gives a trial counter of 0, which ApplyTrialItem
					// treats as an ended trial.
					try
					{
						nTrialDays = decodeTag(attrib.Value);
					}
					catch
					{
						nTrialDays = 0;
					}
				}
				if(e.ChildNodes.Count > 0)
				{
					foreach(XmlNode node in e.ChildNodes)
					{
						if(node.Name == "Feature")
						{
							// A Feature node without a tag attribute throws here, and the outer
							// catch stops loading every later node. Unknown tags, for which Create
							// returns null, are skipped.
							string tagName = node.Attributes["tag"].Value;
							LicenseBase feature = LicenseBase.Create(tagName);

							if(feature == null)
								continue;

							feature.ReadXml(node);
							// With several Custom features, the last one read serves the indexer,
							// but every feature is added to the collection.
							if(feature.LimitType == LicenseType.Custom)
								featureValues = feature as CustomLimit;

							featureCollection.Add(feature);
						}
					}
				}

				// A license with neither a serial nor a local signature gets a fresh signature at
				// once. The store is marked modified because its file content has changed.
				if((strSerialNumber == "") && (strSlaveSign == ""))
				{
					signSlave();
					licenseMgr.Modified = true;
				}
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("License_Loading_Issue_20096", System.Globalization.CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// Saves the license to XML.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		internal XmlElement ToXml(XmlDocument doc)
		{
			// Returns null for a null document instead of throwing.
			if(doc == null)
				return null;

			XmlElement node = doc.CreateElement("BrariTorProduct");
			node.SetAttribute(ATTR_GUID, strLicenseGuid);
			node.SetAttribute(ATTR_PROD, strProductGuid);
			node.SetAttribute(ATTR_URL, strCompanyUrl);
			node.SetAttribute(ATTR_EXPR, dtExpires.ToString("yyyy-MM-dd HH:mm:ss"));
			node.SetAttribute(ATTR_MASTER_KEY, strSerialNumber);
			node.SetAttribute(ATTR_SLAVE_KEY, strActiveKey);
			node.SetAttribute(ATTR_MASTER_SIGN, strMasterSign);
			node.SetAttribute(ATTR_SLAVE_SIGN, strSlaveSign);
			// encodeTag returns an empty string on failure, and that empty string is saved as the
			// tag.
			node.SetAttribute(ATTR_TAG, encodeTag(nTrialDays));

			foreach(LicenseBase feature in featureCollection)
			{
				XmlElement subElem = feature.WriteXml(doc);
				node.AppendChild(subElem);
			}
			return node;
		}

		#endregion
	
		#region Internal Services

		/// <summary>
		/// The instance must not be null, because it is dereferenced before any check. The type is
		/// stored even when the early return below is taken.
		/// </summary>
		internal void ValidateLicense(System.ComponentModel.LicenseContext context, Type type, object instance)
		{
			byte checkType = 0;

			this.type = type;

			// Same instance again: the previous flags stand and instance counts are not raised a
			// second time.
			if(instance.Equals(this.instance))
				return;
			this.instance = instance;

			bProductMatched = false;
			bValidateSlaveKey = false;
			bValidateMasterKey = false;
			bExpired = false;
			bValidSerial = false;
			bActivated = false;
			bTrialEnd = false;
			bTypeNotListed = false;
			bInstanceExceeded = false;
			bEnabled = false;
			bNeedActivate = false;
			bRuntime = false;
			bDesigntime = false;
			bTrial = false;
			bCheckType = false;
			bCheckInstance = false;

			ProductGuidAttribute pgAttr;
			ProductKeyAttribute akAttr;
			ProviderUrlAttribute puAttr;
			// All three assembly attributes must exist and be non-empty, and the URL and product
			// GUID must equal this license's values exactly.
			puAttr = (ProviderUrlAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ProviderUrlAttribute));
			pgAttr = (ProductGuidAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ProductGuidAttribute));
			akAttr = (ProductKeyAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ProductKeyAttribute));

			if( puAttr != null && pgAttr != null && akAttr != null 
				&& puAttr.CompanyUrl != null && puAttr.CompanyUrl != "" 
				&& pgAttr.ProductGuid != null && pgAttr.ProductGuid != ""
				&& ( akAttr.ProductKey != null && akAttr.ProductKey != "" ) && puAttr.CompanyUrl == strCompanyUrl && pgAttr.ProductGuid == strProductGuid )
			{
				strProductKey = akAttr.ProductKey;
				bProductMatched = true;
			}

			// One point per passed check, ten in all: product, local signature, master signature,
			// expiry, serial, usage mode, trial, activation, type list and instance count.
			if(bProductMatched)
				checkType++;
			verifySlaveSign();
			if(bValidateSlaveKey)
				checkType++;
			// Besides setting its flag, verifyMasterSign rebuilds the feature text that
			// checkSerialNumber compares against; when the master signature is empty it returns
			// before rebuilding.
			verifyMasterSign();
			if(bValidateMasterKey)
				checkType++;

			// DateTime.MinValue means the license never expires. One day is added before
			// comparing: an expiry at midnight of the day before today gives exactly zero and
			// still passes, and only an earlier expiry makes the span negative.
			if(dtExpires != DateTime.MinValue)
			{
				TimeSpan ts;
				ts = (dtExpires - DateTime.Today + TimeSpan.FromDays(1));
				if(ts < TimeSpan.Zero)
					bExpired = true;
			}
			if(!bExpired)
				checkType++;

			checkSerialNumber();
			if(bValidSerial)
			{
				// The last five points can be earned only here. Feature flags are set only when
				// the serial is valid, so an invalid serial can score at most 4.
				checkType++;

				foreach(LicenseBase feature in featureCollection)
				{
					// ApplyRuntimeCountItem reads bTypeNotListed. If it runs during this loop, it
					// sees only type-check results already applied, so the order of features in
					// the collection matters.
					feature.ApplyTo(this);
				}

				// Runtime and design-time permissions are counted separately; a license granting
				// only one of them fails in the other mode.
				if (context.UsageMode == LicenseUsageMode.Runtime)
				{
					if(bRuntime)
						checkType++;
				}
				else
				{
					if(bDesigntime)
						checkType++;
				}

				// Each of these four points is earned when the restriction is absent or satisfied,
				// for example when the trial has not ended or activation has succeeded.
				if(!bTrial || !bTrialEnd)
					checkType++;
				if(!bNeedActivate || bActivated)
					checkType++;
				if(!bCheckType || !bTypeNotListed)
					checkType++;
				if(!bCheckInstance || !bInstanceExceeded)
					checkType++;
			}

			bEnabled = (checkType == 10);
		}

		internal void ApplyActivationItem(LicenseBase feature)
		{
			ActivationLicense fea = feature as ActivationLicense;
			if(fea == null)
				return;
			// Needing activation and verifying it happen together, so bActivated is current
			// whenever bNeedActivate is set.
			bNeedActivate = true;
			checkActivation();
		}

		internal void ApplyDesigntimeItem(LicenseBase feature)
		{
			DesigntimeLimit fea = feature as DesigntimeLimit;
			if(fea == null)
				return;
			bDesigntime = true;
		}

		internal void ApplyRuntimeItem(LicenseBase feature)
		{
			RuntimeLimit fea = feature as RuntimeLimit;
			if(fea == null)
				return;
			bRuntime = true;
		}

		internal void ApplyTrialItem(LicenseBase feature)
		{
			TrialLimit fea = feature as TrialLimit;
			if(fea == null)
				return;
			bTrial = true;
			// A counter of zero or less ends the trial; OnTimedEvent brings it there one tick at a
			// time.
			if(nTrialDays <= 0)
				bTrialEnd = true;
		}

		internal void ApplyTypeCheckItem(LicenseBase feature)
		{
			StringListLimit fea = feature as StringListLimit;
			if(fea == null)
				return;
			bCheckType = true;
			// The type's full name must appear in the list; matching is exact and case-sensitive,
			// as IndexOf on strings is.
			if(fea.Entries.IndexOf(type.FullName) < 0)
				bTypeNotListed = true;
		}

		internal void ApplyRuntimeCountItem(LicenseBase feature)
		{
			InstanceLimit fea = feature as InstanceLimit;
			if(fea == null)
				return;
			bCheckInstance = true;
			// A type not in the type list is reported as over its instance limit as well.
			if(bTypeNotListed)
			{
				bInstanceExceeded = true;
				return;
			}

			int num = getCount(type);
			int count = 0;
			// Types without an entry have no limit but are still counted. With a limit of 2, the
			// first two validations see 0 and 1 and pass, and the third sees 2 >= 2 and is
			// refused.
			int index = fea.Names.IndexOf(type.FullName);
			if(index >= 0)
			{
				count = Convert.ToInt32(fea.Values[index]);
				if(num >= count)
				{
					bInstanceExceeded = true;
					return;
				}
			}

			// The count rises only after the limit check passes, so refused validations are not
			// counted.
			if(instance != null)
				addCount(type);
		}

		internal void ApplyCustomItem(LicenseBase feature)
		{
			CustomLimit fea = feature as CustomLimit;
			if(fea == null)
				return;
		}

		/// <summary>
		/// Adds the activation feature's limit type, expiry date and activation count to the
		/// feature text. This text is hashed for the master signature and salted for the serial
		/// check, so changing its order or format invalidates existing keys.
		/// </summary>
		internal void AppendExpiry(LicenseBase feature)
		{
			ActivationLicense fea = feature as ActivationLicense;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 1859785266));
			key.Append(TextDecoder.DecodeText("", 2031992577));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 97283218));
			key.Append(TextDecoder.DecodeText("", 1712379979));
			key.Append(fea.ExpiryDate.ToString(TextDecoder.DecodeText("", 712167183)));
			key.Append(TextDecoder.DecodeText("", 923430575));
			key.Append(TextDecoder.DecodeText("", 104423939));
			key.Append(fea.ActivationCount.ToString());
			key.Append(TextDecoder.DecodeText("", 2029577848));
			key.Append(TextDecoder.DecodeText("", 1763534574));
		}

		/// <summary>
		/// Adds only the limit type, wrapped in the fixed strings this feature uses.
		/// </summary>
		internal void AppendDesigntime(LicenseBase feature)
		{
			DesigntimeLimit fea = feature as DesigntimeLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 1756554442));
			key.Append(TextDecoder.DecodeText("", 837908689));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 1556551192));
			key.Append(TextDecoder.DecodeText("", 1565925380));
		}

		/// <summary>
		/// Adds only the limit type, wrapped in the fixed strings this feature uses.
		/// </summary>
		internal void AppendRuntime(LicenseBase feature)
		{
			RuntimeLimit fea = feature as RuntimeLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 154104929));
			key.Append(TextDecoder.DecodeText("", 2057719502));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 2108779888));
			key.Append(TextDecoder.DecodeText("", 819018992));
		}

		/// <summary>
		/// Adds the limit type and the trial feature's Count. The Count comes from the signed
		/// feature text, unlike the locally signed counter nTrialDays.
		/// </summary>
		internal void AppendTrial(LicenseBase feature)
		{
			TrialLimit fea = feature as TrialLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 1110655051));
			key.Append(TextDecoder.DecodeText("", 1651021394));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 1590214926));
			key.Append(TextDecoder.DecodeText("", 1218515599));
			key.Append(fea.Count.ToString());
			key.Append(TextDecoder.DecodeText("", 517177676));
			key.Append(TextDecoder.DecodeText("", 400646550));
		}

		/// <summary>
		/// Each listed type name is followed by a separator, so the order of entries changes the
		/// signed text.
		/// </summary>
		internal void AppendTypeCheck(LicenseBase feature)
		{
			StringListLimit fea = feature as StringListLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 1918946332));
			key.Append(TextDecoder.DecodeText("", 13021701));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 1173807935));
			key.Append(TextDecoder.DecodeText("", 1268890541));
			foreach(string entry in fea.Entries)
			{
				key.Append(entry);
				key.Append(TextDecoder.DecodeText("", 1721071481));
			}
			key.Append(TextDecoder.DecodeText("", 1239553046));
			key.Append(TextDecoder.DecodeText("", 497854202));
		}

		/// <summary>
		/// Adds every name/value pair in list order, with values converted by Convert.ToString.
		/// </summary>
		internal void AppendRuntimeCount(LicenseBase feature)
		{
			InstanceLimit fea = feature as InstanceLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 246039547));
			key.Append(TextDecoder.DecodeText("", 1813372873));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 348196324));
			for(int i = 0; i < fea.Names.Count; i++)
			{
				key.Append(fea.Names[i] as string);
				key.Append(TextDecoder.DecodeText("", 135117713));
				key.Append(Convert.ToString(fea.Values[i]));
				key.Append(TextDecoder.DecodeText("", 1516495977));
			}
			key.Append(TextDecoder.DecodeText("", 1545205795));
		}

		/// <summary>
		/// Values that are not strings become null through the as-cast, and StringBuilder appends
		/// nothing for a null string.
		/// </summary>
		internal void AppendCustom(LicenseBase feature)
		{
			CustomLimit fea = feature as CustomLimit;
			if(fea == null)
				return;
			key.Append(TextDecoder.DecodeText("", 639466041));
			key.Append(TextDecoder.DecodeText("", 1534021926));
			key.Append(fea.LimitType.ToString());
			key.Append(TextDecoder.DecodeText("", 201706107));
			for(int i = 0; i < fea.Names.Count; i++)
			{
				key.Append(fea.Names[i] as string);
				key.Append(TextDecoder.DecodeText("", 733029459));
				key.Append(fea.Values[i] as string);
				key.Append(TextDecoder.DecodeText("", 1775058500));
			}
			key.Append(TextDecoder.DecodeText("", 9726477));
		}

		/// <summary>
		/// Signs the local state text with the RSA key in a named CSP key container, which ties the
		/// signature to the key held for that container. If signing fails, the previous signature
		/// is kept.
		/// </summary>
		private void signSlave()
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] temp = encoding.GetBytes(buildSignText());
			byte[] hashbyte = LicenseStore.ComputeMd5(temp);

			byte[] keyEnc = null;
			try
			{
				CspParameters cp = new CspParameters();
				cp.KeyContainerName = TextDecoder.DecodeText("", 1755453362);
				RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);
				keyEnc = rsa.SignHash(hashbyte, CryptoConfig.MapNameToOID(TextDecoder.DecodeText("", 2011018659)));
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1726666104), System.Globalization.CultureInfo.CurrentCulture));
				keyEnc = null;
			}

			if(keyEnc != null)
				strSlaveSign = KeyCodec.Encode(keyEnc);
		}

		/// <summary>
		/// Any decode or verify failure counts as invalid. Because the signed text holds the
		/// serial, the activation key and the trial counter, changing any of them without
		/// re-signing makes this fail.
		/// </summary>
		private void verifySlaveSign()
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] temp = encoding.GetBytes(buildSignText());
			byte[] hashbyte = LicenseStore.ComputeMd5(temp);
			byte[] signCheck = null;
			bool bOK = true;

			try
			{
				signCheck = KeyCodec.Decode(strSlaveSign);
				if(signCheck == null)
				{
					bValidateSlaveKey = false;
					return;
				}
				CspParameters cp = new CspParameters();
				cp.KeyContainerName = TextDecoder.DecodeText("", 610129519);
				RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);
				bOK = rsa.VerifyHash(hashbyte, CryptoConfig.MapNameToOID(TextDecoder.DecodeText("", 1470641343)), signCheck);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1992888581), System.Globalization.CultureInfo.CurrentCulture));
				bOK = false;
			}

			bValidateSlaveKey = bOK;
		}

		/// <summary>
		/// An empty master signature fails at once, before the feature text is rebuilt.
		/// </summary>
		private void verifyMasterSign()
		{
			if(strMasterSign == "")
			{
				bValidateMasterKey = false;
				return;
			}

			ASCIIEncoding encoding = new ASCIIEncoding();
			buildFeatureText();
			byte[] temp = encoding.GetBytes(strMasterKeyForValidate);
			byte[] hashbyte = LicenseStore.ComputeMd5(temp);
			byte[] signCheck = null;
			bool bOK = false;

			try
			{
				signCheck = KeyCodec.Decode(strMasterSign);
				if(signCheck == null)
				{
					bValidateMasterKey = false;
					return;
				}
				RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
				// The product key decodes to an ASCII RSA key in XML form, loaded with
				// FromXmlString. It is set only after a product match, so otherwise it keeps the
				// value left by an earlier validation.
				byte[] bytesPubKey = KeyCodec.Decode(strProductKey);
				if(bytesPubKey == null)
				{
					bValidateMasterKey = false;
					return;
				}
				rsa.FromXmlString(encoding.GetString(bytesPubKey));
				bOK = rsa.VerifyHash(hashbyte, CryptoConfig.MapNameToOID(TextDecoder.DecodeText("", 966998955)), signCheck);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 31318857), System.Globalization.CultureInfo.CurrentCulture));
				bOK = false;
			}

			bValidateMasterKey = bOK;
		}

		/// <summary>
		/// Decrypts the stored serial with the key pair DecodeKey used to store it, then checks
		/// only the 12 check bytes against the current feature text. Editing any feature after the
		/// serial was issued makes this fail.
		/// </summary>
		private void checkSerialNumber()
		{
			int i = 0;
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] zero = BitConverter.GetBytes(0);
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1488738993), System.Globalization.CultureInfo.CurrentCulture));
				bValidSerial = false;
				return;
			}
			byte[] initKey = new byte[8];
			zero.CopyTo(initKey, 0);
			urlHash.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			zero.CopyTo(desKey, 0);
			prodMask.CopyTo(desKey, 4);

			byte[] temp = null;
			byte[] serial = null;
			try
			{
				temp = KeyCodec.Decode(strSerialNumber);
				if(temp == null)
				{
					bValidSerial = false;
					return;
				}
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				serial = desDecrypt.TransformFinalBlock(temp, 0, temp.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 900585848), System.Globalization.CultureInfo.CurrentCulture));
				bValidSerial = false;
				return;
			}

			byte[] seed = new byte[4];
			byte[] check = new byte[12];
			for(i = 0; i < 4; i++)
				seed[i] = serial[i];
			for(i = 4; i < 16; i++)
				check[i - 4] = serial[i];

			int salt = BitConverter.ToInt32(seed, 0);
			byte[] featureBytes = encoding.GetBytes(strMasterKeyForValidate);
			byte[] derived = LicenseStore.DeriveKey(featureBytes, salt);

			bool bOK = true;
			for(i = 0; i < 12; i++)
			{
				if(check[i] != derived[i])
				{
					bOK = false;
					break;
				}
			}
			bValidSerial = bOK;
		}

		/// <summary>
		/// Rebuilds the check that BuildActiveKey performed: decrypt the activation key, decrypt
		/// the serial, then derive from the serial block plus the fingerprint. A different machine
		/// fingerprint fails the comparison.
		/// </summary>
		private void checkActivation()
		{
			int i = 0;
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1208629436), System.Globalization.CultureInfo.CurrentCulture));
				bActivated = false;
				return;
			}
			byte[] licenseMask = null;
			try
			{
				System.Guid licenseId = new System.Guid(strLicenseGuid);
				licenseMask = System.BitConverter.GetBytes(licenseId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 155711710), System.Globalization.CultureInfo.CurrentCulture));
				bActivated = false;
				return;
			}
			byte[] initKey = new byte[8];
			urlHash.CopyTo(initKey, 0);
			prodMask.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			urlHash.CopyTo(desKey, 0);
			licenseMask.CopyTo(desKey, 4);

			// A null decode result ends the check as not activated. Exceptions from decoding are
			// not caught here.
			byte[] temp = KeyCodec.Decode(strActiveKey);
			byte[] active = null;
			if(temp == null)
			{
				bActivated = false;
				return;
			}
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				active = desDecrypt.TransformFinalBlock(temp, 0, temp.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1918865646), System.Globalization.CultureInfo.CurrentCulture));
				bActivated = false;
				return;
			}

			byte[] seed = new byte[4];
			byte[] check = new byte[12];
			for(i = 0; i < 12; i++)
				check[i] = active[i];
			for(i = 12; i < 16; i++)
				seed[i - 12] = active[i];
			int salt = BitConverter.ToInt32(seed, 0);

			byte[] zero = BitConverter.GetBytes(0);
			initKey = new byte[8];
			zero.CopyTo(initKey, 0);
			urlHash.CopyTo(initKey, 4);
			desKey = new byte[8];
			zero.CopyTo(desKey, 0);
			prodMask.CopyTo(desKey, 4);

			temp = KeyCodec.Decode(strSerialNumber);
			byte[] serial = null;
			if(temp == null)
			{
				bActivated = false;
				return;
			}
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				serial = desDecrypt.TransformFinalBlock(temp, 0, temp.Length);
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 583650495), System.Globalization.CultureInfo.CurrentCulture));
				bActivated = false;
				return;
			}

			if(hardwareinfoForValidate == null)
				hardwareinfoForValidate = HardwareInfo.BuildFingerprintBytes();

			byte[] signOrgKey = new byte[32];
			serial.CopyTo(signOrgKey, 0);
			hardwareinfoForValidate.CopyTo(signOrgKey, 16);
			byte[] derived = LicenseStore.DeriveKey(signOrgKey, salt);

			bool bOK = true;
			for(i = 0; i < 12; i++)
			{
				if(check[i] != derived[i])
				{
					bOK = false;
					break;
				}
			}
			bActivated = bOK;
		}

		/// <summary>
		/// When a GUID fails to parse, four zero bytes take its place, so a key is always returned.
		/// Layout: urlHash, prodMask, urlHash, licenseMask, 16 bytes in all.
		/// </summary>
		private string buildLicenseKey()
		{
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1628931298), System.Globalization.CultureInfo.CurrentCulture));
				prodMask = BitConverter.GetBytes(0);
			}
			byte[] licenseMask = null;
			try
			{
				System.Guid licenseId = new System.Guid(strLicenseGuid);
				licenseMask = System.BitConverter.GetBytes(licenseId.GetHashCode());
			}
			catch(Exception ex)
			{
				SmartLicenseProvider.PushMessage(ex.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString(TextDecoder.DecodeText("", 1897106287), System.Globalization.CultureInfo.CurrentCulture));
				licenseMask = BitConverter.GetBytes(0);
			}

			byte[] data = new byte[16];
			urlHash.CopyTo(data, 0);
			prodMask.CopyTo(data, 4);
			urlHash.CopyTo(data, 8);
			licenseMask.CopyTo(data, 12);
			return KeyCodec.Encode(data);
		}

		/// <summary>
		/// The signed local state: serial, activation key and trial counter, each between fixed
		/// strings. Changing the format invalidates every stored local signature.
		/// </summary>
		private string buildSignText()
		{
			key = new StringBuilder();
			key.Append(TextDecoder.DecodeText("", 792439531));
			key.Append(TextDecoder.DecodeText("", 240058465));
			key.Append(strSerialNumber);
			key.Append(TextDecoder.DecodeText("", 1214525777));
			key.Append(TextDecoder.DecodeText("", 702790976));
			key.Append(strActiveKey);
			key.Append(TextDecoder.DecodeText("", 983017045));
			key.Append(TextDecoder.DecodeText("", 325820533));
			key.Append(nTrialDays.ToString());
			key.Append(TextDecoder.DecodeText("", 42463093));
			key.Append(TextDecoder.DecodeText("", 1846763565));
			return key.ToString();
		}

		/// <summary>
		/// Appends the GUIDs, URL and expiry, then lets each feature add its own part through
		/// ValidateWith in collection order. The finished text is kept in strMasterKeyForValidate.
		/// </summary>
		private void buildFeatureText()
		{
			key = new StringBuilder();
			key.Append(TextDecoder.DecodeText("", 1890661966));
			key.Append(TextDecoder.DecodeText("", 2025195282));
			key.Append(strLicenseGuid);
			key.Append(TextDecoder.DecodeText("", 1580488449));
			key.Append(TextDecoder.DecodeText("", 1016809492));
			key.Append(strProductGuid);
			key.Append(TextDecoder.DecodeText("", 1724116772));
			key.Append(TextDecoder.DecodeText("", 2043051679));
			key.Append(strCompanyUrl);
			key.Append(TextDecoder.DecodeText("", 756382781));
			key.Append(TextDecoder.DecodeText("", 282661002));
			// The expiry's format string is part of the hashed text, so it must match the format
			// used when the license was signed.
			key.Append(dtExpires.ToString(TextDecoder.DecodeText("", 1319885833)));
			key.Append(TextDecoder.DecodeText("", 1760583564));
			key.Append(TextDecoder.DecodeText("", 85989533));

			foreach(LicenseBase feature in featureCollection)
			{
				feature.ValidateWith(this);
			}
			strMasterKeyForValidate = key.ToString();
		}

		private int getCount(Type type)
		{
			// Null type returns -1; a type never counted returns 0.
			if(type == null)
				return -1;

			int ret = 0;
			if(typeTag[type.FullName] != null) 
				ret = (int)typeTag[type.FullName];
			
			return ret;
		}

		private void addCount(Type type)
		{
			if(type == null)
				return;

			// First use stores 1; later uses add one to the stored count.
			int ret = 1;
			if(typeTag[type.FullName] != null) 
			{
				ret = (int)typeTag[type.FullName] + 1;
			}
			typeTag[type.FullName] = ret;
		}

		/// <summary>
		/// Encrypts the 4-byte counter under key urlHash|fixedPart and IV prodMask|fixedPart; PKCS7
		/// pads the 4 bytes to one 8-byte block. Returns an empty string on failure.
		/// </summary>
		private string encodeTag(int value)
		{
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch
			{
				return "";
			}
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] fixedPart = BitConverter.GetBytes(13487565);
			byte[] initKey = new byte[8];
			prodMask.CopyTo(initKey, 0);
			fixedPart.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			urlHash.CopyTo(desKey, 0);
			fixedPart.CopyTo(desKey, 4);

			byte[] result = null;
			byte[] data = BitConverter.GetBytes(value);
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desEncrypt = des.CreateEncryptor(desKey, initKey);
				result = desEncrypt.TransformFinalBlock(data, 0, data.Length);
			}
			catch
			{
				return "";
			}
			return KeyCodec.Encode(result);
		}

		/// <summary>
		/// Reverses encodeTag with the same key and IV and returns 0 on any failure. A null decode
		/// result fails inside the try block, so it also gives 0.
		/// </summary>
		private int decodeTag(string value)
		{
			byte[] prodMask = null;
			try
			{
				System.Guid productId = new System.Guid(strProductGuid);
				prodMask = System.BitConverter.GetBytes(productId.GetHashCode());
			}
			catch
			{
				return 0;
			}
			byte[] urlHash = BitConverter.GetBytes(strCompanyUrl.GetHashCode());
			byte[] fixedPart = BitConverter.GetBytes(13487565);
			byte[] initKey = new byte[8];
			prodMask.CopyTo(initKey, 0);
			fixedPart.CopyTo(initKey, 4);
			byte[] desKey = new byte[8];
			urlHash.CopyTo(desKey, 0);
			fixedPart.CopyTo(desKey, 4);

			byte[] result = null;
			byte[] data = KeyCodec.Decode(value);
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				ICryptoTransform desDecrypt = des.CreateDecryptor(desKey, initKey);
				result = desDecrypt.TransformFinalBlock(data, 0, data.Length);
			}
			catch
			{
				return 0;
			}
			// Only the first four decrypted bytes are read as the counter.
			return BitConverter.ToInt32(result, 0);
		}

		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			// With no counter left, nothing is verified or saved.
			if(nTrialDays <= 0)
				return;

			// The mutex guards the check, the decrement and the save against other users of the
			// license file. WaitOne blocks this timer thread until the mutex is free.
			licenseMgr.FileMutex.WaitOne();
			verifySlaveSign();
			// The counter is lowered only while the local signature is valid, then re-signed over
			// its new value. A counter of 3 reaches 0 after three valid ticks, about three
			// minutes.
			if(bValidateSlaveKey)
			{
				nTrialDays = nTrialDays - 1;
				signSlave();
			}
			// The store is saved on every tick with a positive counter, whether or not the counter
			// changed.
			if(licenseMgr.LoadedFile != "")
				licenseMgr.Save(licenseMgr.LoadedFile);
			licenseMgr.FileMutex.ReleaseMutex();
		}
		#endregion

		#endregion
	}
}
