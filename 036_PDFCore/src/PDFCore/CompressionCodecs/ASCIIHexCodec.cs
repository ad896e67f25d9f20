/*
 * Converts byte arrays to and from the ASCII hexadecimal text form used for PDF stream data.
 * Encode writes every input byte as two uppercase hex characters and appends '>' as the end
 * marker. Decode reverses this: it skips spaces and line breaks, collects digits in pairs, and
 * stops at the first '>'.
 */
using System;
using System.IO;

using PDFCore.Utils;

namespace PDFCore.CompressionCodecs
{
    class ASCIIHexCodec
    {
        public static byte[] Encode(byte[] b)
        {
            MemoryStream ms = new MemoryStream(b);
            MemoryStream toStream = new MemoryStream();
            ms.Seek(0, SeekOrigin.Begin);
            int k = 0;
            string s = "";
            byte[] bb = null;
            while ((k = ms.ReadByte()) != -1)
            {
                // The "X2" format always yields two digits, for example 10 becomes "0A", so
                // exactly two bytes are written per input byte.
                s = ((byte)k).ToString("X2");
                bb = PDFUtils.StringtoBytes(s);
                toStream.Write(bb,0,2);
            }
            ms.Close();
            toStream.WriteByte((byte)'>');
            return toStream.ToArray();
        }

        public static byte[] Decode(byte[] b)
        {
            MemoryStream toStream = new MemoryStream();
            MemoryStream ms = new MemoryStream(b);
            ms.Seek(0, SeekOrigin.Begin);
            string s = "";
            char h = ' ';
            bool endReached = false;

            // Any bytes after '>' are ignored because endReached ends the loop.
            while ((ms.Position < ms.Length) && !endReached)
            {
                h = Convert.ToChar(ms.ReadByte());
                if ((h != ' ') && (h != '\r') && (h != '\n'))
                {
                    if (h == '>')
                    {
                        // A lone digit before '>' is padded with "0", so "A>" decodes to 0xA0.
                        if (s.Length == 1) s += "0";
                        endReached = true;
                    }
                    else
                    {
                        s += h.ToString();
                    }
                    if (s.Length == 2)
                    {
                        toStream.WriteByte((byte)PDFUtils.HexToInt(s));
                        s = "";
                    }
                }

            }
            ms.Close();
            return toStream.ToArray();
        }
    }
}
