namespace Braritor.Licensing.Client
{
	internal partial class TextDecoder
	{
		/// <summary>
		/// The name under which the template translator and the code builder call DecodeText.
		/// </summary>
		public static string Decode(string text, int key)
		{
			return DecodeText(text, key);
		}
	}
}
