/*
 * Decodes PDF stream data by running each named filter in order (Flate, LZW, run-length, JBIG2,
 * JPX, DCT, CCITT, ASCII85, ASCIIHex), then undoing row predictors when the decode parameters call
 * for them. DecodeStream is the entry point: it reads the filter list and the matching
 * /DecodeParms from the stream dictionary, passes the bytes through each decoder in turn, and
 * feeds each result into the next. ReadXrefStream decodes a cross-reference stream the same way
 * and then splits it into fixed-width records. ApplyPredictor reverses PNG-style row filtering
 * using the previous row.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing.Imaging;

class StreamFilters
{

    public static void DoNothing(byte[] a)
    {
    }

    /// <summary>
    /// Returns the stream's raw bytes unchanged when there is no dictionary or no filter, and null
    /// when there are no bytes at all.
    /// </summary>
    public static byte[] DecodeStream(PdfDictionary3 a, PdfDocument3 b)
    {
        if (a.aoyy == null)
        {
            return null;
        }

        byte[] d = a.aoyy;

        if (a.Dictionary == null) return d;

        string e = b.gct(a.Dictionary);

        if (e == null) return d;

        // A filter array such as "[/FlateDecode /DCTDecode]" loses its brackets and spaces to
        // become "/FlateDecode/DCTDecode"; after the leading slash is dropped, the split gives
        // ["FlateDecode","DCTDecode"].
        if (PdfValueParser.StartsWith(e, '[')) e = e.Substring(1, e.Length - 2).Replace(" ", "");

        if (PdfValueParser.StartsWith(e, '/')) e = e.Substring(1);

        string[] f = e.Split('/');

        PdfDictionary2[] g = null;

        string i = a.Dictionary["/DecodeParms"];

        if (i != null)
        {
            // Literal null entries are removed. Three tokens ending in R, such as "12 0 R", are an
            // indirect reference, so object 12 is loaded as the only parameter dictionary.
            i = i.Trim('[', ']', ' ');
            string[] j = i.Split(' ');

            List<string> k = new List<string>(j);
            k.RemoveAll(p => p == "null");
            j = k.ToArray();

            if (j.Length == 3 && j[2].ToUpper() == "R")
            {
                int l = PdfValueParser.IntParseFast(j[0]);
                PdfDictionary2 m = b.getDictionaryFromID(l);
                List<PdfDictionary2> n = new List<PdfDictionary2>();
                n.Add(m);
                g = n.ToArray();
            }
            else g = a.Dictionary.aows;
        }
        
        // Each filter uses the parameter dictionary at its own index. Filters with no matching
        // entry get an empty dictionary, so the key lookups below return defaults instead of
        // failing.
        PdfDictionary2 _decodeDictionary = (g != null && g.Length > 0) ? g[0] : new PdfDictionary2("<<>>");

        for (int index = 0; index < f.Length; index++)
        {
            if (g != null) _decodeDictionary = index < g.Length ? g[index] : new PdfDictionary2("<<>>");

            string o = f[index].Trim();

            if (o == "LZW" || o == "LZWDecode")
            {
                // When b.aoxo is set, the LZW branch clears aoxp and calls fzj(ReadFlags.gjn)
                // before decoding.
                if (b.aoxo)
                {
                    b.aoxp = false;
                    b.fzj(ReadFlags.gjn);
                }

                d = DecodeLzw(d, _decodeDictionary);
            }
            else if (o == "RL" || o == "RunLengthDecode")
            {
                d = DecodeRunLength(d);
            }
            else if (o == "Fl" || o == "FlateDecode")
            {
                d = DecodeFlate(d);
            }
            else if (o == "JBIG2Decode" || o == "JBIG2")
            {
                d = DecodeJbig2(d, _decodeDictionary, b, a.Dictionary);
            }
            else if (o == "JPXDecode" || o == "JPX")
            {
                // Any failure here, including a missing JPX decoder, leaves d null. The remaining
                // filters then receive null.
                try
                {
                    if (DecoderSupport.ghj())
                        d = DecodeJpx(d, b, a);
                    else
                        throw new MissingDecoderException("jpx");
                }
                catch
                {
                    d = null;
                }
            }
            else if (o == "DCTDecode" || o == "DCT")
            {
                // DCT data is decoded only when the color space is exactly "/DeviceCMYK". In every
                // other case the JPEG bytes pass through unchanged.
                if (a.Dictionary.aoww == "/DeviceCMYK")
                {
                    d = DecodeDct(d, a.Dictionary);
                }
            }
            else if (o == "CCITTFaxDecode" || o == "CCF")
            {
                d = DecodeCcitt(d, a, _decodeDictionary, b);
            }
            else if (o == "ASCII85Decode" || o == "A85")
            {
                d = Ascii85Decoder.jwh(d);
            }
            else if (o == "ASCIIHexDecode" || o == "AHx")
            {
                d = AsciiHexDecoder.jwk(d);
            }
            else if (o == "Crypt")
            {
                throw new UnsupportedFilterException("Crypt filter is not implemented.");
            }

            // The predictor is undone after each filter whose parameters have aowt of 10 or more.
            // The bit depth comes from the parameters when they name /BitsPerComponent or /BPC,
            // and otherwise from the stream dictionary.
            if (g != null && _decodeDictionary.aowt >= 10)
            {
                int bpc = (_decodeDictionary.ContainsKey("/BitsPerComponent") || _decodeDictionary.ContainsKey("/BPC")) ? _decodeDictionary.aowu : a.Dictionary.aowu;

                int colors = _decodeDictionary.aowv;

                if (colors < 1) colors = a.Dictionary.aowv;

                // fix for indexed
                if (a.Dictionary["/BitsPerComponent"] != null && a.Dictionary["/BitsPerComponent"] == "1" && colors == 1) bpc = 1;

                // When no color count is given, it is inferred from the color-space text: Indexed,
                // Separation or any "/G" gives 1, RGB gives 3, Gray gives 1 and CMYK gives 4.
                if (colors < 1 && !a.Dictionary.fwp("/XRef"))
                {
                    if ((a.Dictionary.aoww.IndexOf("/Indexed") > -1 || a.Dictionary.aoww.IndexOf("/Separation") > -1) || a.Dictionary.aoww.IndexOf("/G") > -1) // indexed
                        colors = 1;
                    else if (a.Dictionary.aoww.IndexOf("DeviceRGB") > -1)
                        colors = 3;
                    else if (a.Dictionary.aoww.IndexOf("DeviceGray") > -1)
                        colors = 1;
                    else if (a.Dictionary.aoww.IndexOf("DeviceCMYK") > -1)
                        colors = 4;
                }

                // Cross-reference streams are skipped here because ReadXrefStream undoes their
                // predictor itself, using the record length as the row width.
                if (!a.Dictionary.fwp("/XRef"))
                {
                    try
                    {
                        d = ApplyPredictor(d, b.gcs(a.Dictionary), colors, bpc);
                    }
                    catch (Exception e2)
                    {
                        // When a bad predictor byte appears in 1-bit single-color data, the data
                        // is reprocessed as 8-bit single-component rows. The error is ignored when
                        // aowt is 15, and rethrown in every other case.
                        if (e2.Message == "invalid predictor type" && colors == 1 && bpc == 1)
                        {
                            d = ApplyPredictor(d, b.gcs(a.Dictionary), 1, 8);
                        }
                        else if (e2.Message == "invalid predictor type" && _decodeDictionary.aowt == 15)
                        {
                            // ignore
                        }
                        else throw;
                    }
                }
            }
        }
        return d;
    }

    private static byte[] FindIccProfile(byte[] a)
    {
        int b = -1;
        int c = a.Length - 2;
        int d = 0;
        while (d < c)
        {
            if (a[d] != 0xFF) break;

            byte f = a[d + 1];
            d += 2;
            if (f == 0xDA)
            {
                d = d + ((a[d] & 0xff) << 8) + (a[d + 1] & 0xff);
                while (true)
                {
                    for (; d < c; d++)
                    {
                        if ((a[d] & 0xff) == 0xff && a[d + 1] != 0x00) break;
                    }
                    byte e = a[d + 1];
                    if (e < 0xD0 || e > 0xD7) break;
                    d += 2;
                }
            }
            else if (f == 0xE2)
            {
                byte[] g = new byte[] { a[d + 2], a[d + 3], a[d + 4], a[d + 5], a[d + 6], a[d + 7], a[d + 8], a[d + 9], a[d + 10], a[d + 11], a[d + 12] };
                string i = Encoding.ASCII.GetString(g);
                if (i == "ICC_PROFILE")
                {
                    b = a[d + 13];
                    break;
                }
            }
        }
        return null;
    }

    private enum ColorTransform
    {
        None = 0,
        YCbCr = 1,
        YCCK = 2,
        Unknown = -1
    }

    /// <summary>
    /// Scans JPEG bytes for an Adobe APP14 segment (0xFF 0xEE) and stops at the first quantization
    /// table marker (0xFF 0xDB). After the marker it skips the two length bytes, compares five
    /// bytes to "Adobe", and reads the transform byte 13 bytes further on.
    /// </summary>
    private static ColorTransform GetColorTransform(byte[] a)
    {
        bool b = false;
        int c = -1;
        int e = a.Length - 2;
        int d = 0;
        while (d < e)
        {
            if (a[d] == 0xff && a[d + 1] == 0xdb) { break; }
            if (a[d] == 0xff && a[d + 1] == 0xee)
            {
                d += 2;
                byte[] g = new byte[] { a[d + 2], a[d + 3], a[d + 4], a[d + 5], a[d + 6] };
                string f = Encoding.ASCII.GetString(g);
                if (f == "Adobe")
                {
                    c = a[d + 13];
                    b = true;
                    break;
                }
            }
            else d++;
        }

        if (b) return ColorTransform.YCCK;

        switch (c)
        {
            case -1:
                break;
            case 0:
                return ColorTransform.None;
            case 1:
                return ColorTransform.YCbCr;
            case 2:
                return ColorTransform.YCCK;
        }
        return ColorTransform.Unknown;
    }

    /// <summary>
    /// Matches the image's flags by their enum names, so both the ColorSpaceCmyk and ColorSpaceYcck
    /// flags count as CMYK.
    /// </summary>
    public static bool IsCmykImage(Image a)
    {
        ImageFlags e = (ImageFlags)Enum.Parse(typeof(ImageFlags), a.Flags.ToString());

        string d = e.ToString();

        if (d.IndexOf("Ycck") > -1)
        {
            return true;
        }

        return d.IndexOf("Cmyk") > -1;
    }

    /// <summary>
    /// Copies the whole bitmap into 24-bit RGB and disposes the source, so the caller must use only
    /// the returned bitmap afterwards.
    /// </summary>
    public static Bitmap CloneAsArgb(Bitmap a)
    {
        Bitmap b = a.Clone(new Rectangle(0, 0, a.Width, a.Height), PixelFormat.Format24bppRgb);

        PdfValueParser.DisposeBitmap(ref a);

        return b;
    }

    /// <summary>
    /// Chooses JpegDecoder.jyo's two flags from the resolved color space: Indexed spaces set the
    /// second flag, and an exact "/DeviceCMYK" sets the first.
    /// </summary>
    private static byte[] DecodeJpx(byte[] a, PdfDocument3 b, PdfDictionary3 c)
    {
        string d = b.gcf(ref c);

        string e = d;

        if (e.IndexOf("/Indexed") > -1)
        {
            return JpegDecoder.jyo(a, false, true);
        }
        else if (e == "/DeviceCMYK")
        {
            return JpegDecoder.jyo(a, true, false);
        }
        return JpegDecoder.jyo(a, false, false);
    }

    private static byte[] DecodeDct(byte[] a, PdfDictionary2 b)
    {
        byte[] c = null;
        bool d = false;

        // A /Decode array of [1 0] is taken out of the dictionary and passed to jzm as a flag
        // instead, so it is not applied a second time later.
        if (b.ContainsKey("/Decode"))
        {
            string e = b["/Decode"];
            e = e.Substring(1, e.Length - 2).Trim();
            string[] f = e.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (PdfValueParser.FloatParse(f[0]) == 1 && PdfValueParser.FloatParse(f[1]) == 0)
            {
                b.Remove("/Decode");
                d = true;
            }
        }

        c = JpegTransformer.jzm(a, d);
        if (c == null || c.Length == 0) return null;

        MemoryStream g = new MemoryStream(c);
        Bitmap h = (Bitmap)Image.FromStream(g);
        // The bitmap is built from the stream, which must stay open while the bitmap lives, so the
        // stream is kept on Tag.
        h.Tag = g;

        if (h == null) return null;

        // CMYK and YCCK images are converted to 24-bit RGB before being saved, so the result is
        // always plain BMP file bytes.
        Bitmap i = IsCmykImage(h) ? CloneAsArgb(h) : h;

        MemoryStream j = new MemoryStream();
        i.Save(j, ImageFormat.Bmp);
        j.Flush();

        PdfValueParser.DisposeBitmap(ref i);

        return j.ToArray();
    }

    private static byte[] DecodeJbig2(byte[] a, PdfDictionary2 b, PdfDocument3 c, PdfDictionary2 e)
    {
        byte[] d = null;

        // /JBIG2Globals names another object. Its stream is decoded recursively through
        // DecodeStream, and an empty result counts as having no globals.
        if (b["/JBIG2Globals"] != null)
        {
            int f = PdfValueParser.getObjectID(b["/JBIG2Globals"]);
            
            PdfDictionary3 g = c.getObjectFromID(f);

            d = DecodeStream(g, c);
            if (d != null && d.Length == 0) { d = null; }
        }

        return Jbig2Decoder.jyn(a, d);
    }

    private static byte[] DecodeCcitt(byte[] a, PdfDictionary3 b, PdfDictionary2 c, PdfDocument3 e)
    {
        // The width defaults to gcs for the stream and is replaced by /Columns when that key is
        // present. The row count comes from gcr.
        int T = e.gcs(b.Dictionary);

        if (c.ContainsKey("/Columns"))
        {
            PdfValueParser.TryIntParseFast(c["/Columns"], ref T);
        }

        int R = e.gcr(b.Dictionary);
        bool d = false;
        bool f = false;
        int g = 0;
        int objectNumber = 0;

        string T1;

        // /K may be an indirect reference. In that case the referenced object's text, with
        // newlines trimmed, is parsed, and g stays 0 if that parse fails.
        if (PdfValueParser.isPDFObject(c["/K"], out objectNumber))
        {
            T1 = e.gce(objectNumber).Trim('\n');
        }
        else T1 = c["/K"];

        PdfValueParser.TryIntParseFast(T1, ref g);

        string i = c["/BlackIs1"];
        // bool.Parse accepts only true/false text (case-insensitive). Any other value throws here,
        // outside the decoder's error handling.
        if (i != null) d = bool.Parse(i);

        i = c["/EncodedByteAlign"];
        if (i != null) f = bool.Parse(i);

        int j = 0;
        bool k = false;

        i = c["/DamagedRowsBeforeError"];
        if (i != null) PdfValueParser.TryIntParseFast(i, ref j);

        i = c["/EndOfLine"];
        if (i != null) k = bool.Parse(i);

        try
        {
            byte[] Z1 = new byte[] { };

            try
            {
                // jyk is used only when /EndOfLine is true and /DamagedRowsBeforeError is
                // positive. If decoding throws, it is retried once with jyj and the byte-align
                // flag inverted.
                if (k && j > 0)
                {
                    Z1 = CcittDecoder.jyk(a, g, T, R, f, j);
                }
                else
                    Z1 = CcittDecoder.jyj(a, g, T, R, f);
            }
            catch
            {
                Z1 = CcittDecoder.jyj(a, g, T, R, !f);
            }
            
            // Unless /BlackIs1 is true, every byte is inverted so that the bit polarity matches
            // the PDF default, in which 0 is black.
            if (!d)
            {
                for (int index = 0; index < Z1.Length; index++) 
                {
                    Z1[index] ^= 0xFF; // bitwise NOT
                }
            }

            return Z1;
        }
        catch (CcittException)
        {
            return null;
        }
    }

    public static byte[] DecodeRunLength(byte[] a)
    {
        return RunLengthDecoder.jzl(a);
    }

    private static byte[] DecodeLzw(byte[] a, PdfDictionary2 b)
    {
        MemoryStream c = new MemoryStream(a);
        MemoryStream d = LzwDecoder.jtu(c, b);

        return d.ToArray();
    }

    /// <summary>
    /// A normal inflate with a 4092-byte buffer is tried first. If it throws, the data is inflated
    /// again one byte at a time, and whatever was produced before the error is kept.
    /// </summary>
    public static byte[] DecodeFlate(byte[] a)
    {
        byte[] b = Inflate(a, true);

        if (b == null)
        {
            b = Inflate(a, false);
        }
        
        return b;
    }

    private static byte[] Inflate(byte[] a, bool b)
    {
        using (MemoryStream w = new MemoryStream(a))
        using (InflaterStream h = new InflaterStream(w))
        using (MemoryStream data = new MemoryStream())
        {
            int lengthBufferSize = 1;
            if (b)
            {
                lengthBufferSize = 4092;
            }

            byte[] buf1 = new byte[lengthBufferSize];
            int numRead;

            try
            {
                while ((numRead = h.Read(buf1, 0, buf1.Length)) > 0)
                {
                    data.Write(buf1, 0, numRead);
                }
                h.Close();
                data.Close();
            }
            catch
            {
                // In the byte-at-a-time pass the error is swallowed, so data holds every byte read
                // before the failure. ToArray still works on a closed MemoryStream.
                if (b) return null;
            }
            return data.ToArray();
        }
    }

    public static XrefObject ReadXrefStream(PdfDictionary3 a, PdfDocument3 b)
    {
        XrefObject ret = new XrefObject(a.aoyv);

        ret.aozq = XrefObject.EntryKind.aozu;

        PdfDictionary2 _dictionary = null;

        if (a.Dictionary.aows != null)
        {
            // Only the first parameter dictionary is checked, for aowt of 10 or more, and only
            // when a filter is present.
            _dictionary = a.Dictionary.aows[0];
        }

        byte[] decoded = DecodeStream(a, b);

        int[] q = null;

        // /W gives the byte width of the three fields. For example, W [1 2 1] makes each record 4
        // bytes, and a 40-byte stream holds 10 records.
        int[] _fieldSize = PdfValueParser.goc(a.Dictionary["/W"]);

        int _recordLength = _fieldSize[0] + _fieldSize[1] + _fieldSize[2];

        if (b.gct(a.Dictionary) != null && _dictionary != null && _dictionary.aowt >= 10)
        {
            decoded = ApplyPredictorDefaults(decoded, _recordLength);
        }

        int recordCount = _recordLength > 0 ? decoded.Length / _recordLength : 0;

        // /Index holds pairs of first object number and count. For example, [0 3 10 2] numbers the
        // records 0, 1, 2, 10, 11, and the list is capped at the record count. Without /Index,
        // records are numbered from 0.
        if (a.Dictionary.Contains("/Index"))
        {
            int[] index = PdfValueParser.goc(a.Dictionary["/Index"]);

            if (index.Length % 2 == 0)
            {
                List<int> numbers = new List<int>(Math.Min(index.Length / 2, recordCount));

                for (int k = 0; k < index.Length && numbers.Count < recordCount; k += 2)
                {
                    numbers.Add(index[k]);

                    for (int m = 1; m < index[k + 1] && numbers.Count < recordCount; m++)
                    {
                        numbers.Add(index[k] + m);
                    }
                }

                q = numbers.ToArray();
            }
        }

        int offset = 0;

        for (int i = 0; _recordLength > 0 && offset < decoded.Length && decoded.Length - offset >= _recordLength; ++i)
        {
            byte[] type = new byte[_fieldSize[0]];
            Array.Copy(decoded, offset, type, 0, type.Length);
            // Fields are stored big-endian. Reversing them gives little-endian order, so padding
            // with zeros on the right supplies the high bytes. For example, 01 2C reversed is 2C
            // 01, padded to 2C 01 00 00, which reads as 300.
            Array.Reverse(type);

            byte[] b1 = new byte[_fieldSize[1]];
            Array.Copy(decoded, offset + type.Length, b1, 0, b1.Length);
            Array.Reverse(b1);

            byte[] data = new byte[_fieldSize[2]];
            Array.Copy(decoded, offset + type.Length + b1.Length, data, 0, data.Length);
            Array.Reverse(data);
            
            long ofsetReverse = BitConverter.ToInt32(PadToInt32(b1), 0);
            int number = BitConverter.ToInt32(PadToInt32(data), 0);
            // A zero-width type field makes every entry type 1. Types 0, 1 and 2 become 'f', 'n'
            // and 'c', and any other type defaults to 'n'.
            int atype = _fieldSize[0] == 0 ? 1 : BitConverter.ToInt32(PadToInt32(type), 0);

            char c = 'n';

            switch (atype)
            {
                case 0: c = 'f'; break;
                case 1: c = 'n'; break;
                case 2: c = 'c'; break;
            }

            if (q != null && q.Length > i)
            {
                ret.gge(q[i], new XrefEntry(ofsetReverse, number, c));
            }
            else
            {
                ret.gge(i, new XrefEntry(ofsetReverse, number, c));
            }

            offset += _recordLength;
        }

        return ret;
    }

    /// <summary>
    /// Arrays of four or more bytes are returned as they are. Shorter ones are copied into the low
    /// end of a zeroed 4-byte array.
    /// </summary>
    private static byte[] PadToInt32(byte[] a)
    {
        if (a.Length > 3)
        {
            return a;
        }

        byte[] ret = new byte[4];

        for (int n = 0; n < a.Length; n++)
        {
            ret[n] = a[n];
        }

        return ret;
    }

    /// <summary>
    /// Treats each row as b single-component 8-bit samples, which is how ReadXrefStream undoes the
    /// predictor using the record length as the row width.
    /// </summary>
    public static byte[] ApplyPredictorDefaults(byte[] a, int b)
    {
        return ApplyPredictor(a, b, 1, 8);
    }

    /// <summary>
    /// Here b is the number of columns, c the number of colors and e the bits per component. bpp is
    /// the number of bytes per pixel (at least 1), and h is the number of bytes per row. For
    /// example, 3 colors at 8 bits over 100 columns gives bpp 3 and h 300. Each row starts with a
    /// one-byte filter type.
    /// </summary>
    public static byte[] ApplyPredictor(byte[] a, int b, int c, int e)
    {
        MemoryStream f = new MemoryStream(a);
        MemoryStream g = new MemoryStream(a.Length);
        int bpp = (c * e + 7) / 8;
        int h = (c * b * e + 7) / 8;
        byte[] i = new byte[h];
        // n holds the previous decoded row. It starts as all zeros, which is what the Up, Average
        // and Paeth filters assume above the first row.
        byte[] n = new byte[h];


        while (f.Position < f.Length)
        {
            int t = 0;
            try
            {
                t = f.ReadByte();

                if (t < 0) return g.ToArray();

                for (int j = 0; j < h;)
                {
                    // A short read at the end of the data shrinks h to the bytes actually read, so
                    // the filter loops cover only those bytes.
                    int k = f.Read(i, j, h - j);
                    if (k <= 0)
                    {
                        h = j;
                        break;
                    }

                    j += k;
                }
            }
            catch
            {
                return g.ToArray();
            }
            switch (t)
            {
                case 0:
                    break;
                case 1:
                    // Sub filter: each byte adds the byte one pixel to its left. Byte arithmetic
                    // wraps modulo 256.
                    for (int j = bpp; j < h; ++j)
                        i[j] += i[j - bpp];
                    break;
                case 2:
                    for (int j = 0; j < h; ++j)
                        i[j] += n[j];
                    break;
                case 3:
                    // Average filter: each byte adds the floor of the mean of its left neighbor
                    // and the byte above it. For the first pixel the left neighbor counts as 0, so
                    // only half of the byte above is added.
                    for (int j = 0; j < bpp; ++j)
                        i[j] += (byte)(n[j] / 2);
                    for (int j = bpp; j < h; ++j)
                        i[j] += (byte)(((i[j - bpp] & 0xff) + (n[j] & 0xff)) / 2);
                    break;
                case 4:
                    for (int j = 0; j < bpp; ++j)
                        i[j] += n[j];
                    for (int j = bpp; j < h; ++j)
                    {
                        int x = i[j - bpp] & 0xff;
                        int y = n[j] & 0xff;
                        int z = n[j - bpp] & 0xff;
                        int v = x + y - z;
                        int p = Math.Abs(v - x);
                        int q = Math.Abs(v - y);
                        int r = Math.Abs(v - z);
                        int c1;
                        if (p <= q && p <= r) c1 = x;
                        else if (q <= r) c1 = y;
                        else c1 = z;
                        i[j] += (byte)c1;
                    }
                    break;
                default:
                    throw new Exception("invalid predictor type");
            }
            g.Write(i, 0, i.Length);
            // The decoded row becomes the previous row for the next pass. The arrays are swapped
            // instead of copied.
            byte[] tmp = n;
            n = i;
            i = tmp;
        }
        return g.ToArray();
    }
}
