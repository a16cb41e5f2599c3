/*
 * Builds a machine fingerprint from WMI data. Five private helpers each run one query through a
 * shared searcher and join selected property values. BuildFingerprintBytes joins their output with
 * fixed separators in a set order, ASCII-encodes the text and hashes it, and GetFingerprint turns
 * that hash into text through KeyCodec. The static constructor prepares the searcher and all five
 * queries once, and every helper reuses them. Changing any query, property name, separator or step
 * order changes the fingerprint produced for the same machine.
 */
namespace Braritor.Licensing.Client
{
	using System;
	using System.Security.Cryptography;
	using System.Text;
	using System.Management;

	public class HardwareInfo
	{
		static HardwareInfo()
		{
			HardwareInfo.Searcher = new ManagementObjectSearcher();
			HardwareInfo.IpAddressQuery = new ObjectQuery(TextDecoder.DecodeText("SELECT IPAddress FROM Win32_NetworkAdapterConfiguration where IPEnabled = True AND DHCPEnabled = True", 1529642851));
			HardwareInfo.ProcessorQuery = new ObjectQuery(TextDecoder.DecodeText("SELECT Manufacturer, Name, ProcessorId FROM Win32_Processor", 1044799995));
			HardwareInfo.VolumeQuery = new ObjectQuery(TextDecoder.DecodeText("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID = 'C:'", 1530197157));
			HardwareInfo.BaseBoardQuery = new ObjectQuery(TextDecoder.DecodeText("SELECT Manufacturer, Product, SerialNumber FROM Win32_BaseBoard ", 1819931117));
			HardwareInfo.MacAddressQuery = new ObjectQuery(TextDecoder.DecodeText("SELECT MacAddress FROM Win32_NetworkAdapterConfiguration where IPEnabled = True AND DHCPEnabled = True", 828360923));
		}

		internal static string GetFingerprint()
		{
			byte[] fingerprint = BuildFingerprintBytes();
			return KeyCodec.Encode(fingerprint);
		}

		/// <summary>
		/// The append order is part of the result: swapping two helpers gives different bytes.
		/// ASCIIEncoding turns any non-ASCII character into a question mark before hashing, so
		/// values that differ only in such characters hash alike.
		/// </summary>
		internal static byte[] BuildFingerprintBytes()
		{
			string text = "";
			StringBuilder builder = new StringBuilder();
			builder.Append(TextDecoder.DecodeText("feature = system_info##", 555025162));

			builder.Append(GetIpAddresses());
			builder.Append(TextDecoder.DecodeText("##", 1172187371));
			builder.Append(GetProcessorInfo());
			builder.Append(TextDecoder.DecodeText("##", 1157505011));
			builder.Append(GetVolumeSerials());

			builder.Append(TextDecoder.DecodeText("ipaddr = ", 402795995));
			builder.Append(GetBaseBoardInfo());
			builder.Append(TextDecoder.DecodeText("##", 1228593583));
			builder.Append(GetNetworkAdapters());
			builder.Append(TextDecoder.DecodeText("##", 2147462602));
			text = builder.ToString();

			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] bytes = encoding.GetBytes(text);
			return LicenseStore.ComputeMd5(bytes);
		}

		/// <summary>
		/// Each value found is trimmed and preceded by the separator. Two values a and b give
		/// separator, a, separator, b, and no values give an empty string. Items whose property is
		/// missing or is not a string are skipped.
		/// </summary>
		private static string GetIpAddresses()
		{
			StringBuilder builder = new StringBuilder();
			// The searcher is shared, so each helper sets its own query just before Get. Helpers
			// running at the same time could overwrite each other's query.
			HardwareInfo.Searcher.Query = HardwareInfo.IpAddressQuery;
			foreach(ManagementObject item in HardwareInfo.Searcher.Get())
			{
				string value = item[TextDecoder.DecodeText("IPAddress", 1536054624)] as string;
				if(value == null)
				{
					continue;
				}
				builder.Append(TextDecoder.DecodeText(",", 1648069021));
				builder.Append(value.Trim());
			}
			return builder.ToString();
		}

		private static string GetProcessorInfo()
		{
			StringBuilder builder = new StringBuilder();
			HardwareInfo.Searcher.Query = HardwareInfo.ProcessorQuery;
			foreach(ManagementObject item in HardwareInfo.Searcher.Get())
			{
				string value = item[TextDecoder.DecodeText("LogicalDeviceId", 1902830205)] as string;
				if(value == null)
				{
					continue;
				}
				builder.Append(TextDecoder.DecodeText(",", 366846009));
				builder.Append(value.Trim());
			}
			return builder.ToString();
		}

		private static string GetVolumeSerials()
		{
			StringBuilder builder = new StringBuilder();
			HardwareInfo.Searcher.Query = HardwareInfo.VolumeQuery;
			foreach(ManagementObject item in HardwareInfo.Searcher.Get())
			{
				string value = item[TextDecoder.DecodeText("VolumeSerialNumber", 78721837)] as string;
				if(value == null)
				{
					continue;
				}
				builder.Append(TextDecoder.DecodeText(",", 1392511544));
				builder.Append(value.Trim());
			}
			return builder.ToString();
		}

		private static string GetBaseBoardInfo()
		{
			StringBuilder builder = new StringBuilder();
			HardwareInfo.Searcher.Query = HardwareInfo.BaseBoardQuery;
			foreach(ManagementObject item in HardwareInfo.Searcher.Get())
			{
				string value = item[TextDecoder.DecodeText("ProcessorId", 1822930725)] as string;
				if(value == null)
				{
					continue;
				}
				builder.Append(TextDecoder.DecodeText(",", 846427204));
				builder.Append(value.Trim());
			}
			return builder.ToString();
		}

		/// <summary>
		/// Only adapters whose MAC value is present and does not start with the decoded prefix
		/// contribute. They contribute their PNP device id, not the MAC address itself.
		/// </summary>
		private static string GetNetworkAdapters()
		{
			StringBuilder builder = new StringBuilder();
			HardwareInfo.Searcher.Query = HardwareInfo.MacAddressQuery;
			foreach(ManagementObject item in HardwareInfo.Searcher.Get())
			{
				string macAddress = item[TextDecoder.DecodeText("MACAddress", 1782355374)] as string;
				if(macAddress != null && !macAddress.StartsWith(TextDecoder.DecodeText("0", 2057037044)))
				{
					string deviceId = item[TextDecoder.DecodeText("PNPDeviceID", 627708849)] as string;
					if(deviceId == null)
					{
						continue;
					}
					builder.Append(TextDecoder.DecodeText(",", 1065616688));
					builder.Append(deviceId.Trim());
				}
			}
			return builder.ToString();
		}
		/// <summary>
		/// Shared by all helpers and set once in the static constructor.
		/// </summary>
		private static ManagementObjectSearcher Searcher;
		private static ObjectQuery IpAddressQuery;
		private static ObjectQuery ProcessorQuery;
		private static ObjectQuery VolumeQuery;
		private static ObjectQuery BaseBoardQuery;
		private static ObjectQuery MacAddressQuery;
	}
}
