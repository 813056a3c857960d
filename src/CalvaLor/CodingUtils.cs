/*
 * Round-trips a string through UTF-8 bytes and returns the decoded text as a new string.
 */
using System.Text;

namespace CalvaLor
{

    public class CodingUtils
    {
        public static string ConvertToUTF8(string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            byte[] encodedBytes = utf8.GetBytes(unicodeString);
            string decodedString = utf8.GetString(encodedBytes);
            return decodedString;
        }
    }
}
