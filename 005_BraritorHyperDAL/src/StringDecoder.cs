using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
	internal class StringDecoder
	{
		/// <summary>
		/// This forwards to the licensing client, so both assemblies decode text the same way.
		/// </summary>
		internal static string DecodeString(string text, int key)
		{
			return TextDecoder.DecodeText(text, key);
		}
	}
}
