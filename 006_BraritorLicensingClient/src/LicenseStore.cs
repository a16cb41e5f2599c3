/*
 * Holds the licenses read from one XML license file and writes them back. A static table maps file
 * paths to store instances, which the provider fills, and each store has its own Mutex that
 * callers hold around Load, lookups and Save. Load clears the store and parses each license
 * element into a SmartLicense; if anything set Modified during parsing, it saves the file straight
 * back. The static helpers hash a key with MD5 and cut bytes out of the 16-byte digest, and
 * resolve bare file names against the application base directory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Collections;
using System.Threading;

namespace Braritor.Licensing.Client
{
	internal class LicenseStore
	{
		#region Private Fields

		private const String LICENSEGUIDKEY = "licenseGuid";
		/// <summary>
		/// Keyed by the license file path exactly as the caller passes it; the static constructor
		/// creates it once.
		/// </summary>
		private static Hashtable _instances;
		private bool _hasChanged;
		private String _loadedFile;
		LicenseCollection _licenses;
		/// <summary>
		/// An unnamed Mutex, so it orders threads within this process only, not separate processes.
		/// </summary>
		private Mutex _globalMutex;

		#endregion

		#region Ctor

		static LicenseStore()
		{
			if (_instances == null)
			{
				_instances = new Hashtable();
			};
		}

		private LicenseStore()
		{
			_hasChanged = false;
			_loadedFile = "";
			_licenses = new LicenseCollection();
			_globalMutex = new Mutex();
		}

		#endregion

		#region Internal Properties

		internal static Hashtable Instances
		{
			get 
			{
				return _instances;
			}
		}

		internal bool Modified
		{
			get 
			{
				return _hasChanged;
			}
			set 
			{
				_hasChanged = value;
			}
		}

		internal String LoadedFile
		{
			get 
			{
				return _loadedFile;
			}
		}

		internal LicenseCollection Licenses
		{
			get 
			{
				return _licenses;
			}
		}

		internal Mutex FileMutex
		{
			get 
			{
				return _globalMutex;
			}
		}

		#endregion

		#region Internal Static Methods

		internal static LicenseStore Create()
		{
			return new LicenseStore();
		}

		internal static byte[] ComputeMd5(byte[] Key)
		{        
			
			MD5 md5Hash = new MD5CryptoServiceProvider();
			
			// Hash the key.
			byte[] hashKey = md5Hash.ComputeHash(Key);
			return hashKey;
		}

		/// <summary>
		/// Drops four of the 16 MD5 bytes and returns the other 12 in order. Each BitConverter byte
		/// of nValue picks a position mod 16, stepping to the next free slot on a collision, so
		/// exactly four distinct positions are marked. Example: bytes 5, 0, 0, 0 (nValue 5 on a
		/// little-endian machine) mark positions 5, 0, 1 and 2, and result holds digest bytes 3, 4
		/// and 6 to 15.
		/// </summary>
		internal static byte[] DeriveKey(byte[] Key, int nValue)
		{
			byte[] hashKey = ComputeMd5(Key);
			bool[] used = new bool[hashKey.Length];
			byte[] result = new byte[12];
			byte[] btArrValue = BitConverter.GetBytes(nValue);

			for (int i=0; i<4; i++)
			{
				int pos = btArrValue[i] % 16;
				while (used[pos])
				{
					pos = (pos+1) % 16;
				}
				used[pos] = true;
			}

			int j = 0;
			for (int i=0; i<16; i++)
			{
				if (!used[i])
				{
					result[j] = hashKey[i];
					j++;
				}
			}
			return result;
		}


		/// <summary>
		/// Returns the 15 digest bytes left after removing the one at nValue mod 16. The sign fix
		/// maps a negative remainder into 0..15, so nValue -1 gives z 15 and drops the last byte.
		/// </summary>
		internal static byte[] DeriveBlock(byte[] Key, int nValue)
		{
			int z = nValue % 16;
			if (z < 0)
			{
				z += 16;
			}
				
			byte[] buffer1 = ComputeMd5(Key);
				
			byte[] buffer2 = new byte[15];

			int q = 0;
			for (int i=0; i<16; i++)
			{
				if (i != z)
				{
					buffer2[q] = buffer1[i];
					q++;
				}
			}

			return buffer2;
		}


		/// <summary>
		/// Empty input and any failure both give an empty string; on failure the error text goes
		/// onto the provider's message stack.
		/// </summary>
		internal static String ResolveFilePath(String path)
		{
			String fullPath = "";
			String dir = "";
			String rootPath;
			
			if ("" == path)
			{
				return "";
			}

			fullPath = path;
			try
			{
				rootPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);

				//Checking if it needs a root path
				if (Path.GetDirectoryName(fullPath) == "")
				{
					fullPath = rootPath + "\\" + fullPath;
				}

				//Making the  full path
				fullPath = Path.GetFullPath(fullPath);

				//Translating the path
				dir = Path.GetDirectoryName(fullPath);

				//Checking if exists
				if (Directory.Exists(dir) == false)
				{
					Directory.CreateDirectory(dir);
				}

				return fullPath;
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("TraversePathError", System.Globalization.CultureInfo.CurrentCulture));
				return "";
			}
		}

		#endregion

		#region Internal Methods

		internal void Reset()
		{
			_hasChanged = false;
			_loadedFile = "";
			_licenses.Clear();
		}

		
		/// <summary>
		/// Returns false only when resolving, opening or parsing the file fails. A license element
		/// that fails to read is reported and skipped, and the rest still load.
		/// </summary>
		internal bool Load(String licenseFile)
		{
			String translatedPath;

			try
			{
				translatedPath = ResolveFilePath(licenseFile);
				// Reset runs before the file is opened, so a failed load leaves the store empty
				// rather than holding the previous contents.
				Reset();

				XmlDocument doc = new XmlDocument();
				// A null resolver stops the parser from fetching external DTDs or entities.
				doc.XmlResolver = null;

				doc.Load(translatedPath);

				XmlNodeList nodes = doc.SelectNodes(SmartLicense.XMLTAG_GLOBAL + '/' + SmartLicense.XMLTAG_LICENSE);

				foreach (XmlNode node in nodes)
				{
					try
					{
						// A missing licenseGuid attribute gives the license an empty guid.
						String guid = "";
						XmlAttribute guidAttribute = node.Attributes[LicenseStore.LICENSEGUIDKEY];

						if (guidAttribute != null)
						{
							guid = guidAttribute.Value;
						}

						SmartLicense license = new SmartLicense(this, guid);

						license.ReadXml(node);

						_licenses.Add(license);

					}
					catch (Exception e)
					{
						SmartLicenseProvider.PushMessage(e.Message);
						SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("LoadError", System.Globalization.CultureInfo.CurrentCulture));
					}
				}

				if (_hasChanged)
				{
					// Passes the caller's original name, which Save resolves again.
					Save(licenseFile);
				}

				_hasChanged = false;
				_loadedFile = licenseFile;
				return true;
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("LoadError", System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		/// <summary>
		/// Builds a new document from the XMLNODE_GLOBAL template and appends each license's
		/// element under its licenses node. The file is written only after every element is built,
		/// so an exception in ToXml leaves the existing file untouched and returns false.
		/// </summary>
		internal bool Save(String licenseFile)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml (SmartLicense.XMLNODE_GLOBAL);

				XmlNode licensesNode = doc.SelectSingleNode(SmartLicense.XMLTAG_GLOBAL + '/' + SmartLicense.XMLTAG_LICENSES);

				foreach (SmartLicense license in _licenses)
				{
					XmlElement xmlLicense = license.ToXml(doc);
					licensesNode.AppendChild (xmlLicense);
				}

				String translatedPath = ResolveFilePath(licenseFile);
				doc.Save (translatedPath);
				
				_hasChanged = false;
				_loadedFile = licenseFile;
				return true;
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("SaveError", System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		internal bool AddLicense(SmartLicense license)
		{
			try
			{
				// Duplicates are judged by guid, not by object, so a second license with an
				// existing guid is refused and false is returned.
				if ( !_licenses.Contains(license.LicenseGuid) )
				{
					_licenses.Add(license);
					_hasChanged = true;
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("AddLicenseError", System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		internal bool RemoveLicense(String guid)
		{

			try
			{
				// An unknown guid gives index -1; RemoveAt then throws, and the catch turns that
				// into pushed messages and a false result.
				int index = _licenses.IndexOf(guid);
				_licenses.RemoveAt(index);
				_hasChanged = true;
				return true;
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage(e.Message);
				SmartLicenseProvider.PushMessage(SmartLicenseProvider.Resources.GetString("RemoveLicenseError", System.Globalization.CultureInfo.CurrentCulture));
				return false;
			}
		}

		#endregion
	}
}
