using System.Globalization;

namespace Braritor.HyperDAL
{
	internal class GlobalResourceManager
	{
		/// <summary>
		/// The value a licence holds under the name for the edition. An edition without a resource
		/// gets a text no licence can hold (XML cannot carry a NUL), so it is never granted.
		/// </summary>
		internal static string GetLicenceString(string name, string edition)
		{
			string value = PersistenceBroker.Resources.GetString(name + "_" + edition, CultureInfo.InvariantCulture);
			return value == null || value == "" ? "\0" : value;
		}
	}
}
