using System;
using System.Text;

namespace PDFCore.Font
{
    partial class CP949
    {
        private static ushort[] table;

        /// <summary>
        /// Unicode of each two-byte CP949 (Korean) code, indexed by the code; from the system's
        /// code page 949. Zero where a code has no character.
        /// </summary>
        public static ushort[] Table
        {
            get
            {
                if (table == null)
                {
                    ushort[] result = new ushort[65536];
                    Encoding encoding = Encoding.GetEncoding(949, EncoderFallback.ReplacementFallback, new DecoderReplacementFallback("\0"));
                    for (int code = 0; code < 65536; code++)
                    {
                        string s = code < 128 ? ((char)code).ToString() : encoding.GetString(new byte[] { (byte)(code >> 8), (byte)code });
                        result[code] = s.Length == 1 ? s[0] : (ushort)0;
                    }
                    table = result;
                }
                return table;
            }
        }
    }
}
