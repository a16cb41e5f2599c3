/*
 * Shifts each character down by a key that grows by 1789 per position, and returns the shifted
 * string.
 */
namespace Braritor.Licensing.Client
{
    internal partial class TextDecoder
    {
        public static string DecodeText(string text, int key)
        {
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // The char cast wraps modulo 65536, so any key gives a valid character.
                chars[i] = (char)(chars[i] - key);
                key += 1789;
            }
            return new string(chars);
        }
    }
}
