using System;
using System.IO;

namespace Braritor.Tests.Licensing
{
	/// <summary>
	/// Writes licence files in the layout LicenseStore reads.
	/// </summary>
	internal static class LicenseFiles
	{
		internal const string ProductGuid = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";

		internal static string Licence(string guid, string serial, string features = "")
		{
			return "<BrariTorProduct licenseGuid=\"" + guid + "\" productGuid=\"" + ProductGuid +
				"\" companyUrl=\"http://localhost/\" expires=\"2000-01-01 00:00:00\" masterKey=\"" + serial +
				"\" slaveKey=\"\" masterSign=\"\" slaveSign=\"unsigned\">" + features + "</BrariTorProduct>";
		}

		internal static string Write(string path, params string[] licences)
		{
			File.WriteAllText(path, "<BrariTor><Products>" + string.Concat(licences) + "</Products></BrariTor>");
			return path;
		}

		internal static string NewPath()
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".licenses");
		}
	}
}
