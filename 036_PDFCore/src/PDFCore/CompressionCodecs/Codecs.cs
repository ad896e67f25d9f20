using System;
using System.Collections.Generic;
using System.IO;
using BitMiracle.LibTiff.Classic;
using PDFCore.Utils;

namespace PDFCore.CompressionCodecs
{
    /// <summary>
    /// RunLengthDecode filter.
    /// </summary>
    class RunLengthCodec
    {
        public static byte[] Encode(byte[] b)
        {
            MemoryStream ms = new MemoryStream();
            int i = 0;
            while (i < b.Length)
            {
                int run = 1;
                while (i + run < b.Length && run < 128 && b[i + run] == b[i])
                    run++;
                if (run > 1)
                {
                    ms.WriteByte((byte)(257 - run));
                    ms.WriteByte(b[i]);
                    i += run;
                    continue;
                }
                int literal = 1;
                while (i + literal < b.Length && literal < 128 && (i + literal + 1 >= b.Length || b[i + literal] != b[i + literal + 1]))
                    literal++;
                ms.WriteByte((byte)(literal - 1));
                ms.Write(b, i, literal);
                i += literal;
            }
            ms.WriteByte(128);
            return ms.ToArray();
        }

        public static byte[] Decode(byte[] b)
        {
            MemoryStream ms = new MemoryStream();
            int i = 0;
            while (i < b.Length)
            {
                int length = b[i++];
                if (length == 128)
                    break;
                if (length < 128)
                {
                    int n = Math.Min(length + 1, b.Length - i);
                    ms.Write(b, i, n);
                    i += n;
                }
                else if (i < b.Length)
                {
                    for (int j = 0; j < 257 - length; j++)
                        ms.WriteByte(b[i]);
                    i++;
                }
            }
            return ms.ToArray();
        }
    }

    /// <summary>
    /// LZWDecode filter, compressing side (EarlyChange 1).
    /// </summary>
    class LZWCodec
    {
        public static byte[] Encode(byte[] b)
        {
            BitWriter writer = new BitWriter();
            Dictionary<string, int> table = new Dictionary<string, int>();
            int codeLength = 9;
            int next = 258;
            writer.Write(256, codeLength);
            string current = "";
            foreach (byte value in b)
            {
                string candidate = current + (char)value;
                if (current.Length == 0 || table.ContainsKey(candidate))
                {
                    current = candidate;
                    continue;
                }
                writer.Write(current.Length == 1 ? current[0] : table[current], codeLength);
                table[candidate] = next++;
                if (next + 1 > (1 << codeLength) && codeLength < 12)
                    codeLength++;
                if (next >= 4094)
                {
                    writer.Write(256, codeLength);
                    table.Clear();
                    next = 258;
                    codeLength = 9;
                }
                current = ((char)value).ToString();
            }
            if (current.Length > 0)
                writer.Write(current.Length == 1 ? current[0] : table[current], codeLength);
            writer.Write(257, codeLength);
            return writer.ToArray();
        }

        private class BitWriter
        {
            private MemoryStream ms = new MemoryStream();
            private int buffer;
            private int bits;

            public void Write(int code, int length)
            {
                buffer = (buffer << length) | code;
                bits += length;
                while (bits >= 8)
                {
                    ms.WriteByte((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
                buffer &= (1 << bits) - 1;
            }

            public byte[] ToArray()
            {
                if (bits > 0)
                    ms.WriteByte((byte)(buffer << (8 - bits)));
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// LZWDecode filter, expanding side; /EarlyChange of the parameters is honoured.
    /// </summary>
    class LZWDecoder
    {
        public static MemoryStream Decode(MemoryStream input, PDFDictionary parms)
        {
            int early = parms == null || parms.EarlyChange ? 1 : 0;
            byte[] data = input.ToArray();
            MemoryStream output = new MemoryStream();
            List<byte[]> table = new List<byte[]>();
            Action reset = () =>
            {
                table.Clear();
                for (int i = 0; i < 256; i++)
                    table.Add(new byte[] { (byte)i });
                table.Add(null);
                table.Add(null);
            };
            reset();
            int codeLength = 9;
            int bitPos = 0;
            byte[] previous = null;
            while (bitPos + codeLength <= data.Length * 8)
            {
                int code = 0;
                for (int i = 0; i < codeLength; i++, bitPos++)
                    code = (code << 1) | ((data[bitPos >> 3] >> (7 - (bitPos & 7))) & 1);
                if (code == 256)
                {
                    reset();
                    codeLength = 9;
                    previous = null;
                    continue;
                }
                if (code == 257)
                    break;
                byte[] entry;
                if (code < table.Count && table[code] != null)
                    entry = table[code];
                else if (previous != null)
                {
                    entry = new byte[previous.Length + 1];
                    Array.Copy(previous, entry, previous.Length);
                    entry[previous.Length] = previous[0];
                }
                else
                    break;
                output.Write(entry, 0, entry.Length);
                if (previous != null)
                {
                    byte[] added = new byte[previous.Length + 1];
                    Array.Copy(previous, added, previous.Length);
                    added[previous.Length] = entry[0];
                    table.Add(added);
                }
                previous = entry;
                if (table.Count + early >= (1 << codeLength) && codeLength < 12)
                    codeLength++;
            }
            output.Position = 0;
            return output;
        }
    }

    /// <summary>
    /// CCITTFaxDecode filter through LibTiff's fax codecs: the data is wrapped as the single strip
    /// of an in-memory TIFF. Decoded rows have 1 for black.
    /// </summary>
    class CCITTCodec
    {
        public static byte[] Decode(byte[] b, int k, int columns, int rows, bool byteAlign)
        {
            return Decode(b, k, columns, rows, byteAlign, 0);
        }

        public static byte[] Decode(byte[] b, int k, int columns, int rows, bool byteAlign, int damagedRowsBeforeError)
        {
            int rowBytes = (columns + 7) / 8;
            if (rows <= 0)
                rows = Math.Max(1, b.Length * 8 / Math.Max(1, columns));
            MemoryStream ms = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "w", ms, new TiffStream()))
            {
                SetFields(tiff, k, columns, rows, byteAlign);
                tiff.WriteRawStrip(0, b, b.Length);
                tiff.WriteDirectory();
                tiff.Flush();
            }
            byte[] result = new byte[rowBytes * rows];
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "r", new MemoryStream(ms.ToArray()), new TiffStream()))
            {
                byte[] line = new byte[tiff.ScanlineSize()];
                for (int row = 0; row < rows; row++)
                {
                    if (!tiff.ReadScanline(line, row))
                        break;
                    Array.Copy(line, 0, result, row * rowBytes, Math.Min(rowBytes, line.Length));
                }
            }
            return result;
        }

        /// <summary>
        /// Compresses 1 bpp rows (1 for black): k &lt; 0 Group 4, k = 0 Group 3 1-D, k &gt; 0
        /// Group 3 2-D.
        /// </summary>
        public static byte[] Encode(byte[] b, int k, int columns, int rows)
        {
            int rowBytes = (columns + 7) / 8;
            MemoryStream ms = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "w", ms, new TiffStream()))
            {
                SetFields(tiff, k, columns, rows, false);
                byte[] line = new byte[rowBytes];
                for (int row = 0; row < rows; row++)
                {
                    Array.Copy(b, row * rowBytes, line, 0, Math.Min(rowBytes, b.Length - row * rowBytes));
                    tiff.WriteScanline(line, row);
                }
                tiff.WriteDirectory();
                tiff.Flush();
            }
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "r", new MemoryStream(ms.ToArray()), new TiffStream()))
            {
                int size = (int)tiff.RawStripSize(0);
                byte[] raw = new byte[size];
                tiff.ReadRawStrip(0, raw, 0, size);
                return raw;
            }
        }

        private static void SetFields(Tiff tiff, int k, int columns, int rows, bool byteAlign)
        {
            tiff.SetField(TiffTag.IMAGEWIDTH, columns);
            tiff.SetField(TiffTag.IMAGELENGTH, rows);
            tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            tiff.SetField(TiffTag.ROWSPERSTRIP, rows);
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
            tiff.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
            if (k < 0)
                tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
            else
            {
                tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX3);
                Group3Opt options = k > 0 ? Group3Opt.ENCODING2D : 0;
                if (byteAlign)
                    options |= Group3Opt.FILLBITS;
                tiff.SetField(TiffTag.GROUP3OPTIONS, options);
            }
        }
    }

    /// <summary>
    /// JBIG2Decode filter. No JBIG2 decoder is at hand: the image is reported as not decodable.
    /// </summary>
    class JBig2Codec
    {
        public static byte[] Decode(byte[] data, byte[] globals)
        {
            throw new ImageFormatException("jbig2");
        }
    }

    /// <summary>
    /// DCT data in YCCK (Adobe CMYK JPEG): handed on as the JPEG file, which the image decoder
    /// reads; inverted (Adobe) data is marked by the caller's /Decode.
    /// </summary>
    class YCCKCodec
    {
        public static byte[] Decode(byte[] data, bool inverted)
        {
            return data;
        }
    }

    /// <summary>
    /// JPXDecode filter. No JPEG 2000 decoder is at hand: the image is reported as not decodable.
    /// </summary>
    class JPEG2000Wrapper
    {
        public static byte[] Decode(byte[] data, bool cmyk, bool indexed)
        {
            throw new ImageFormatException("jpx");
        }
    }
}
