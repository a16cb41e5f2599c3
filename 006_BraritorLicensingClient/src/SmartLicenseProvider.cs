/*
 * Plugs into the .NET component licensing model as a LicenseProvider and offers static calls that
 * read, unlock and activate licenses stored in a license file. Each static call finds or creates
 * the LicenseStore for the file path in the shared table, takes that store's mutex, reloads the
 * file and works on its licenses. It saves when a license changes and releases the mutex before
 * returning. Errors from the whole library are pushed as text onto one process-wide stack, which
 * callers read back with GetAllMessages or PeekMessage. GetLicense derives the license file from
 * the type's assembly path and returns the first license that validates.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;

namespace Braritor.Licensing.Client
{
	public class SmartLicenseProvider : LicenseProvider
	{
		#region Const and Static fields

		/// <summary>
		/// Built from this type's namespace, so the error message resources must be embedded under
		/// that namespace.
		/// </summary>
		private readonly static String MSGRESOURCEFILE = (typeof(SmartLicenseProvider)).Namespace+".Resources.ErrorMessages";
		/// <summary>
		/// Shared by all callers; it keeps growing until ClearMessages is called.
		/// </summary>
		private static Stack _messages = new Stack();
		private static System.Resources.ResourceManager _resmgr;

		#endregion

		#region Ctor

		static SmartLicenseProvider()
		{
			_resmgr = new System.Resources.ResourceManager (MSGRESOURCEFILE, typeof (SmartLicenseProvider).Assembly);	
		}

		#endregion

		#region Internal static properties

		internal static System.Resources.ResourceManager Resources
		{
			get 
			{
				return _resmgr;
			}
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Stack.ToArray returns items in pop order, so the newest message comes first.
		/// </summary>
		public static String[] GetAllMessages()
		{
			String[] g = new String[_messages.Count];
			_messages.ToArray().CopyTo (g, 0);
			return g;
		} 

		/// <summary>
		/// Throws InvalidOperationException when no message has been pushed.
		/// </summary>
		public static String PeekMessage()
		{
			return _messages.Peek() as String;
		} 

		public static void ClearMessages()
		{
			_messages.Clear();
		}

		internal static void PushMessage (String msg)
		{
			_messages.Push (msg);
		}

		internal static void PopMessage ()
		{
			_messages.Pop();
		}

		/// <summary>
		/// Returns two halves of the serial number joined with the hardware fingerprint. It returns
		/// two empty strings when the guid is unknown or the license has no serial number.
		/// </summary>
		public static String[] GetActiveTicket (String licenseFile, String licenseGuid) 
		{ 
			LicenseStore licenseBuilder = LicenseStore.Instances[licenseFile] as LicenseStore; 

			if (licenseBuilder == null)
			{
				licenseBuilder = LicenseStore.Create();
				LicenseStore.Instances[licenseFile] = licenseBuilder;
			}

			// Held across Load and the lookup so both see one file state; each return path below
			// releases it.
			licenseBuilder.FileMutex.WaitOne();
			licenseBuilder.Load (licenseFile);

			SmartLicense license = licenseBuilder.Licenses[licenseGuid];

			if (license == null)
			{
				licenseBuilder.FileMutex.ReleaseMutex();
				return new string [] {"", ""};
			}

			if (license.SerialNumber != "")
			{
				String[] ticket = new String[2];

				String s = license.SerialNumber + HardwareInfo.GetFingerprint();
				int n = s.Length;
				// With an odd length the second half is one character longer: a 9-character string
				// splits into 4 and 5 characters.
				ticket[0] = s.Substring (0, s.Length / 2);
				ticket[1] = s.Substring (n / 2);

				licenseBuilder.FileMutex.ReleaseMutex();
				return ticket;
			}

			licenseBuilder.FileMutex.ReleaseMutex();
			return new String[2] {"", ""}; 
		} 

		/// <summary>
		/// Tries the serial number on each license in file order and saves after the first one
		/// whose SerialNumber becomes non-empty; later licenses are not tried.
		/// </summary>
		public static bool UnlockLicense (String licenseFile, String serialNumber) 
		{            
			LicenseStore licenseBuilder = LicenseStore.Instances[licenseFile] as LicenseStore; 
			if (licenseBuilder == null)
			{
				licenseBuilder = LicenseStore.Create();
				LicenseStore.Instances[licenseFile] = licenseBuilder;
			}

			licenseBuilder.FileMutex.WaitOne();
			licenseBuilder.Load (licenseFile);

			bool unlocked = false; 
			foreach (SmartLicense license in licenseBuilder.Licenses) 
			{ 
				license.DecodeKey (serialNumber);
				if (license.SerialNumber != "") 
				{ 
					licenseBuilder.Save (licenseFile); 
					unlocked = true; 
					break; 
				} 
			} 
			licenseBuilder.FileMutex.ReleaseMutex();
			return unlocked; 
		}

		/// <summary>
		/// Tries only the license with the given guid, and returns false when that guid is unknown
		/// or decoding leaves SerialNumber empty.
		/// </summary>
		public static bool UnlockLicense(String licenseFile, String licenseGuid, String serialNumber) 
		{ 
			LicenseStore licenseBuilder = LicenseStore.Instances[licenseFile] as LicenseStore; 

			if (licenseBuilder == null)
			{
				licenseBuilder = LicenseStore.Create();
				LicenseStore.Instances[licenseFile] = licenseBuilder;
			}

			licenseBuilder.FileMutex.WaitOne();
			licenseBuilder.Load (licenseFile);

			SmartLicense license = licenseBuilder.Licenses[licenseGuid];
			if (license == null)
			{
				licenseBuilder.FileMutex.ReleaseMutex();
				return false; 
			}

			license.DecodeKey (serialNumber); 

			if (license.SerialNumber == "") 
			{
				licenseBuilder.FileMutex.ReleaseMutex();
				return false; 
			}
			
			licenseBuilder.Save (licenseFile); 
			licenseBuilder.FileMutex.ReleaseMutex();
			
			return true; 
		} 
	
		/// <summary>
		/// Only licenses with NeedActivate set receive the key; the first whose ActiveKey becomes
		/// non-empty is saved and ends the search.
		/// </summary>
		public static bool ActiveLicense (String licenseFile, String activeKey) 
		{ 
			bool actived = false; 
			LicenseStore licenseBuilder = LicenseStore.Instances[licenseFile] as LicenseStore; 

			if (licenseBuilder == null)
			{
				licenseBuilder = LicenseStore.Create();
				LicenseStore.Instances[licenseFile] = licenseBuilder;
			}

			licenseBuilder.FileMutex.WaitOne();
			licenseBuilder.Load (licenseFile);

			foreach (SmartLicense license in licenseBuilder.Licenses) 
			{ 
				if (license.NeedActivate) 
				{ 
					license.BuildActiveKey (activeKey); 

					if (license.ActiveKey != "") 
					{ 
						licenseBuilder.Save (licenseFile); 
						actived = true; 
						break; 
					} 
				} 
			}
			licenseBuilder.FileMutex.ReleaseMutex();

			return actived; 
		} 

		public static bool ActiveLicense (String licenseFile, String licenseGuid, String activeKey) 
		{
			LicenseStore licenseBuilder = LicenseStore.Instances[licenseFile] as LicenseStore; 

			if (licenseBuilder == null)
			{
				licenseBuilder = LicenseStore.Create();
				LicenseStore.Instances[licenseFile] = licenseBuilder;
			}

			licenseBuilder.FileMutex.WaitOne();
			licenseBuilder.Load (licenseFile);

			SmartLicense license = licenseBuilder.Licenses[licenseGuid];

			if (license == null)
			{
				licenseBuilder.FileMutex.ReleaseMutex();
				return false; 
			}

			// An already activated license returns true at once, without using activeKey or
			// saving.
			if (license.ActiveKey != "")
			{
				licenseBuilder.FileMutex.ReleaseMutex();
				return true;
			}

			license.BuildActiveKey (activeKey); 
			if (license.ActiveKey == "") 
			{ 
				licenseBuilder.FileMutex.ReleaseMutex();
				return false; 
			} 

			licenseBuilder.Save (licenseFile); 
			licenseBuilder.FileMutex.ReleaseMutex();
			
			return true; 
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// With allowExceptions false, each failure path returns null instead of throwing.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (type == null)
			{
				if (!allowExceptions)
					return null;

				Exception exLicense = new Exception (SmartLicenseProvider.Resources.GetString ("TypeModelError", System.Globalization.CultureInfo.CurrentCulture));
				throw exLicense;
			}

			String licenseFilePath = "";

			try
			{
				// The license file sits next to the type's assembly with the extension changed; a
				// path ending Widget.dll becomes one ending Widget.licenses.
				licenseFilePath = Path.ChangeExtension (type.Assembly.Location, ".licenses");
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage (e.Message);
				SmartLicenseProvider.PushMessage (SmartLicenseProvider.Resources.GetString ("GetLicenseFilePathError", System.Globalization.CultureInfo.CurrentCulture));
				licenseFilePath = "";
			}

			if (licenseFilePath == "") 
				if (allowExceptions) 
					throw new Exception (SmartLicenseProvider.Resources.GetString ("LicenseNotFound", System.Globalization.CultureInfo.CurrentCulture));
				else 
					return null;

			bool isFileExists = false;

			try
			{
				isFileExists = File.Exists (licenseFilePath);
			}
			catch (Exception e)
			{
				SmartLicenseProvider.PushMessage (e.Message);
				SmartLicenseProvider.PushMessage (SmartLicenseProvider.Resources.GetString ("GetLicenseFilePathError", System.Globalization.CultureInfo.CurrentCulture));
				isFileExists = false;
			}
			
			if (isFileExists)
			{
				// Unlike the static calls, a cached store is not reloaded here, so GetLicense does
				// not see changes made to the file after its first load.
				LicenseStore lb = LicenseStore.Instances[licenseFilePath] as LicenseStore;
				if (lb == null)
				{
					lb = LicenseStore.Create();
					lb.Load (licenseFilePath);
					LicenseStore.Instances[licenseFilePath] = lb;
				}

				lb.FileMutex.WaitOne();
				foreach (SmartLicense license in lb.Licenses)
				{
					license.ValidateLicense (context, type, instance);


					// A non-null LicenseKey after ValidateLicense marks the license as valid for
					// this type, and the first such license is returned.
					if (license.LicenseKey != null)
					{
						lb.FileMutex.ReleaseMutex();
						return license;
					}
				}

				lb.FileMutex.ReleaseMutex();
				if (allowExceptions)
				{
					throw new Exception (SmartLicenseProvider.Resources.GetString ("AssertLicenseError", System.Globalization.CultureInfo.CurrentCulture));
				}
				return null;
			}

			// Reached when the license file does not exist or its existence could not be checked.
			if (allowExceptions)
				throw new Exception (SmartLicenseProvider.Resources.GetString ("LicenseNotFound", System.Globalization.CultureInfo.CurrentCulture));

			return null;
		}

		#endregion
	}
}
