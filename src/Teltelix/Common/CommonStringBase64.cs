/*
 * Converts between text and Base64 through UTF-8 bytes. ToUTF8 reverses ToBase64 and throws
 * FormatException when its input is not valid Base64.
 */
using System;
using System.Text;

namespace Teltelix.Common
{
    public class CommonStringBase64
    {
        const string enc_str = "UTF-8";

        public static string ToBase64(string str)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(enc_str).GetBytes(str));
        }
        public static string ToUTF8(string str)
        {
            return Encoding.GetEncoding(enc_str). GetString(Convert.FromBase64String(str));
        }
    }
}
