/*
 * Decodes raw PDF stream bytes by running each filter named in an object's dictionary in turn,
 * with each stage's output becoming the next stage's input. ByteDecoder is the entry point: it
 * resolves the filter list and DecodeParms, dispatches to one codec per filter name, and then
 * undoes PNG-style prediction with DePredict when a Predictor of 10 or more is set. DCT data
 * passes through unchanged unless scanDCT classifies it as YCCK in a /DeviceCMYK image, in which
 * case YCCKDecode replaces it with BMP file bytes. XrefDecode reuses ByteDecoder to decode a
 * cross-reference stream, then splits it into fixed-width records that become PDFXref entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using PDFCore.CompressionCodecs;
using PDFCore.CompressionCodecs.Zlib;

namespace PDFCore.Utils
{
  class PDFObjectDecoder
  {

    /// <summary>
    /// Classification of a JPEG's color transform; None means the scan could not determine one.
    /// </summary>
    private enum DCTInternal
    {
      CMYK = 0,
      YCbCr = 1,
      YCCK = 2,
      None = -1,
    }

    public static void dumpBin(byte[] b)
    {
    }

    /// <summary>
    /// Returns null when there is no data, and the raw bytes unchanged when there is no dictionary
    /// or no filter. An unrecognised filter name leaves the bytes as they are for the next stage.
    /// </summary>
    public static byte[] ByteDecoder(PDFObject o, PDFDocument doc)
    {
      if (o.Data == null)
        return null;

      byte[] deco = o.Data;

      if (o.Dictionary == null)
        return deco;

      // get the filter type
      string filter = doc.findFilter(o.Dictionary);
      if (filter == null)
        return deco;

      // A filter array such as "[/FlateDecode /DCTDecode]" becomes "/FlateDecode/DCTDecode"; after
      // the leading slash is dropped, the split gives {"FlateDecode","DCTDecode"}. A single name
      // "/FlateDecode" gives {"FlateDecode"}.
      if (PDFUtils.StartsWith(filter, '['))
        filter = filter.Substring(1, filter.Length - 2).Replace(" ", "");

      if (PDFUtils.StartsWith(filter, '/'))
        filter = filter.Substring(1);


      // parse the codecs into an array
      string[] codecs = filter.Split('/');


      // convert the decode parms to an easier structure

      PDFDictionary[] parmsa = null;
      string decparms = o.Dictionary["/DecodeParms"];
      if (decparms != null)
      {
        // Exactly three tokens ending in R, e.g. "12 0 R", are read as an indirect reference, and
        // that object's dictionary becomes the only parms entry. Anything else uses the
        // dictionary's own parsed DecodeParms array.
        string[] tmpse = decparms.Split(' ');
        if (tmpse.Length == 3 && tmpse[2].ToUpper() == "R")
        {
          // we have a reference
          int rn = PDFUtils.IntParseFast(tmpse[0]);
          PDFDictionary tmp = doc.getDictionaryFromID(rn);
          List<PDFDictionary> tmpsd = new List<PDFDictionary>();
          tmpsd.Add(tmp);
          parmsa = tmpsd.ToArray();
        }
        else
          parmsa = o.Dictionary.DecodeParms;
      }


      // decode all the filters

      for (int i = 0; i < codecs.Length; i++)
      {
        PDFDictionary parms;

        // Parms are matched to filters by position. A filter past the end of the array, or any
        // filter when there are no DecodeParms, gets an empty dictionary.
        if (parmsa == null)
          parms = new PDFDictionary("<<>>");
        else
          parms = (i < parmsa.Length) ? parmsa[i] : new PDFDictionary("<<>>");

        switch (codecs[i])
        {
          case "LZWDecode":
          case "LZW":
            {
              // Under PDF/A checking, LZW marks the document non-conforming and records an error,
              // but decoding still goes ahead.
              if (doc.CheckPDFA)
              {
                doc.PDFA = false;
                doc.PDFA_Errors_Add(PDFAErrorMsg.LZWDecodeShallNotBePermitted);
              }
              deco = LZWDecode(deco, parms);
              break;
            }
          case "RunLengthDecode":
          case "RL":
            deco = RunLengthDecode(deco);
            break;
          case "FlateDecode":
          case "Fl":
            deco = FlateDecode(deco);
            break;
          case "JBIG2Decode":
          case "JBIG2":
            deco = JBIG2Decode(deco, parms, doc, o.Dictionary);
            break;
          case "JPXDecode":
          case "JPX":
            // Any failure here, including OpenJPEG being unavailable, sets the result to null, and
            // later filters then receive null.
            try
            {
              if (ExternalDLLs.isOpenJpegAvailable())
                deco = JPEG2000Decoder(deco, doc, o);
              else
                throw new ImageFormatException("jpx");
            }
            catch { deco = null; }
            break;
          case "DCTDecode":
          case "DCT":

            // Only YCCK data declared as DeviceCMYK is re-decoded. In every other case the JPEG
            // bytes pass through unchanged.
            if ((scanDCT(deco) == DCTInternal.YCCK) && (o.Dictionary.ColorSpace == "/DeviceCMYK"))
            {
              scanICC(deco);
              deco = YCCKDecode(deco);
            }


            break;
          case "CCITTFaxDecode":
          case "CCF":
            deco = CCITTFaxDecode(deco, o, parms, doc);
            break;
          case "ASCII85Decode":
          case "A85":
            deco = ASCII85Codec.Decode(deco);
            break;
          case "Crypt":
            {
              throw new DecoderException("Encryption decode not implemented");
            }
          case "ASCIIHexDecode":
          case "AHx":
            deco = ASCIIHexCodec.Decode(deco);
            break;
          default:
            break;
        }

        // Prediction is undone after each filter stage, but only when DecodeParms were present.
        // Bits per component and colors fall back to the object dictionary when parms gives -1 or
        // less than 1.
        if (parmsa != null && parms.Predictor >= 10)
        {
          int mebpc = parms.BitsPerComponent;
          if (mebpc == -1)
            mebpc = o.Dictionary.BitsPerComponent;

          int mecolors = parms.Colors;
          if (mecolors < 1)
            mecolors = o.Dictionary.Colors;

          // If the color count is still unknown, it is inferred from the ColorSpace name. For
          // example, "/DeviceRGB" gives 3, so an 8-bit row of width 100 spans 300 bytes.
          if (mecolors < 1 && !o.Dictionary.IsType("/XRef"))
          {
            if (o.Dictionary.ColorSpace.IndexOf("/Indexed") > -1 || o.Dictionary.ColorSpace.IndexOf("/Separation") > -1)
              mecolors = 1;
            else if (o.Dictionary.ColorSpace.IndexOf("DeviceRGB") > -1)
              mecolors = 3;
            else if (o.Dictionary.ColorSpace.IndexOf("DeviceGray") > -1)
              mecolors = 1;
            else if (o.Dictionary.ColorSpace.IndexOf("DeviceCMYK") > -1)
              mecolors = 4;
          }

          // XRef streams are left predicted here because XrefDecode undoes prediction itself,
          // using the record width as the row width.
          if (!o.Dictionary.IsType("/XRef"))
            deco = DePredict(deco, doc.findWidth(o.Dictionary), mecolors, mebpc);

        }

      }
      return deco;
    }

    /// <summary>
    /// Walks JPEG markers from the start, and each marker must begin with 0xFF or the walk stops.
    /// It returns null on every path.
    /// </summary>
    private static byte[] scanICC(byte[] data)
    {
      int JPEG_APP2 = 0xE2;
      int JPEG_FILLER = 0xff;
      int JPEG_SOS = 0xDA;
      int max = data.Length - 2;
      int PosMarker = 0;
      while (PosMarker < max)
      {
        if (data[PosMarker] != JPEG_FILLER)
        {
          break;
        }

        int nextbyte = data[PosMarker + 1];
        PosMarker += 2;

        if (nextbyte == JPEG_SOS)
        {
          // The SOS segment length is a big-endian two-byte value. The entropy-coded data after it
          // is then scanned for an 0xFF not followed by the stuffed 0x00 byte. Restart markers
          // 0xD0 to 0xD7 are stepped over and scanning resumes.
          int length = ((data[PosMarker] & 0xFF) << 8) + (data[PosMarker + 1] & 0xFF);
          PosMarker += length;

          while (true)
          {
            while ((PosMarker < max) && ((data[PosMarker] & 0xFF) != JPEG_FILLER || (data[PosMarker + 1] == 0x00)))
            {
              ++PosMarker;
            }

            byte nextbyte2 = data[PosMarker + 1];
            if (nextbyte2 < 0xD0 || nextbyte2 > 0xD7)
            {
              break;
            }
            PosMarker += 2;
          }
        }
        else if (nextbyte == JPEG_APP2)
        {
          // The 11 bytes after the APP2 length field are compared with "ICC_PROFILE". On a match
          // the sequence number is read and the walk ends.
          byte[] temp = new byte[11];
          temp[0] = data[PosMarker + 2];
          temp[1] = data[PosMarker + 3];
          temp[2] = data[PosMarker + 4];
          temp[3] = data[PosMarker + 5];
          temp[4] = data[PosMarker + 6];
          temp[5] = data[PosMarker + 7];
          temp[6] = data[PosMarker + 8];
          temp[7] = data[PosMarker + 9];
          temp[8] = data[PosMarker + 10];
          temp[9] = data[PosMarker + 11];
          temp[10] = data[PosMarker + 12];

          string test = Encoding.ASCII.GetString(temp);
          if (test == "ICC_PROFILE")
          {
            byte SeqNo = data[PosMarker + 13];
            break;
          }
        }
      }
      return null;
    }

    /**
       * This method determines whether a DCT is has been encoded using Adobe CMYK,
       * Adobe YCbCr or some other application (Photoshop for instance).
       */
    private static DCTInternal scanDCT(byte[] data)
    {
      bool Adobe = false;
      int transformMode = -1;
      int len = data.Length - 2;
      int pos = 0;

      while (pos < len)
      {
        /* stop at JPEG's quantization table marker */
        if ((data[pos] == (byte)(255)) && (data[pos + 1] == (byte)(219)))
        {
          break;

        }
        else if ((data[pos] == (byte)(255)) && (data[pos + 1] == (byte)(238)))
        {

          /* JPEG's APP14 segment Adobe */
          pos += 2;

          byte[] temp = new byte[5];
          temp[0] = data[pos + 2];
          temp[1] = data[pos + 3];
          temp[2] = data[pos + 4];
          temp[3] = data[pos + 5];
          temp[4] = data[pos + 6];
          string test = Encoding.ASCII.GetString(temp);
          if (test == "Adobe")
          {
            transformMode = data[pos + 13];
            Adobe = true;
            break;
          }
          continue;
        }
        ++pos;
      }

      if (Adobe == true)
      {
        return DCTInternal.YCCK;
      }
      else
      {
        /* DCT encoded file don't have Adobe APP14 */
        switch (transformMode)
        {
          case -1:
            break; /* Adobe marker not found, no modification */

          case 0:
            return DCTInternal.CMYK;

          case 1:
            return DCTInternal.YCbCr;

          case 2:
            return DCTInternal.YCCK;
        }
      }
      return DCTInternal.None;
    }

    public static bool IsCMYK(Image MyImage)
    {
      // Formats the image's flag bits as text and looks for the Ycck or Cmyk flag names.
      ImageFlags imgFlag = (ImageFlags)Enum.Parse(typeof(ImageFlags), MyImage.Flags.ToString());
      string str = imgFlag.ToString();
      if (str.IndexOf("Ycck") > -1 || str.IndexOf("Cmyk") > -1)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static Bitmap ConvertCMYK(Bitmap bitmap)
    {
      // Returns a 24bpp RGB copy and disposes the source, so the caller must not use the passed
      // bitmap afterwards.
      Bitmap res = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      PDFUtils.DisposeBitmap(ref bitmap);
      return res;
    }

    private static byte[] JPEG2000Decoder(byte[] buff, PDFDocument doc, PDFObject o)
    {
      // The CMYK flag passed to the wrapper depends on the resolved color space.
      if (doc.findColorSpace(ref o) == "/DeviceCMYK")
        return JPEG2000Wrapper.Decode(buff, true);
      else
        return JPEG2000Wrapper.Decode(buff, false);
    }

    private static byte[] YCCKDecode(byte[] ba)
    {
      byte[] res = null;

      // Throws ImageFormatException when the YCCK library is unavailable; ByteDecoder does not
      // catch it. A null or empty codec result returns null.
      if (ExternalDLLs.isYCCKAvailable())
        res = YCCKCodec.Decode(ba);
      else
        throw new ImageFormatException("ycck.jpg");

      if (res == null || res.Length == 0)
        return null;

      MemoryStream ms = new MemoryStream(res);
      Bitmap tmp = (Bitmap)Image.FromStream(ms);
      // The stream is kept reachable through Tag because a GDI+ image created from a stream needs
      // that stream for its lifetime.
      tmp.Tag = ms;
      Bitmap tmp2 = (IsCMYK(tmp) == true) ? ConvertCMYK(tmp) : tmp;

      MemoryStream fms = new MemoryStream();
      // The result is a complete BMP file, header included, not raw pixel rows.
      tmp2.Save(fms, ImageFormat.Bmp);
      fms.Flush();

      PDFUtils.DisposeBitmap(ref tmp2);

      return fms.ToArray();

    }

    private static byte[] JBIG2Decode(byte[] ba, PDFDictionary parms, PDFDocument doc, PDFDictionary dict)
    {
      byte[] gb = null;
      int gbref;
      byte[] res;

      // JBIG2Globals holds a reference such as "5 0 R". Only the object number is used, and that
      // object's raw Data is passed as the global segments without going through ByteDecoder.
      if (parms["/JBIG2Globals"] != null)
      {
        gbref = PDFUtils.IntParseFast(parms["/JBIG2Globals"].Split(' ')[0]);
        gb = doc.getObjectFromID(gbref).Data;
      }

      res = JBig2Codec.Decode(ba, gb);
      return res;

    }

    private static byte[] CCITTFaxDecode(byte[] b, PDFObject o, PDFDictionary parms, PDFDocument doc)
    {
      int w = doc.findWidth(o.Dictionary);
      int h = doc.findHeight(o.Dictionary);
      int kval = 0;
      bool blackIs1 = false;
      bool byteAlign = false;

      // K stays 0 when absent. Boolean.Parse accepts true or false in any case and throws on other
      // text.
      PDFUtils.TryIntParseFast(parms["/K"], ref kval);
      string tb = parms["/BlackIs1"];

      if (tb != null)
        blackIs1 = Boolean.Parse(tb);

      tb = parms["/EncodedByteAlign"];
      if (tb != null)
        byteAlign = Boolean.Parse(tb);

      byte[] res;

      // A failed decode is retried once with the opposite byte alignment, and a second failure
      // propagates to the caller.
      try
      {
        res = CCITTCodec.Decode(b, kval, w, h, byteAlign);
      }
      catch
      {
        // swap byte alignment and try again
        res = CCITTCodec.Decode(b, kval, w, h, !byteAlign);
      }
      // Every byte is inverted when BlackIs1 is false; for example, 0x0F becomes 0xF0.
      if (!blackIs1)
      {
        // Switch white to black
        for (int i = 0x0, len = res.Length; i < len; ++i)
          res[i] ^= 0xFF;
      }

      return res;
    }

    public static byte[] RunLengthDecode(byte[] b)
    {
      byte[] res = RunLengthCodec.Decode(b);
      return res;
    }


    private static byte[] LZWDecode(byte[] buff, PDFDictionary d)
    {
      return LZWCodec.Decode(buff, d.EarlyChange);
    }


    /// <summary>
    /// Tries strict mode first, where any exception gives null. It then falls back to a lenient
    /// pass that reads one byte at a time and keeps whatever was inflated before an error. A stream
    /// that breaks after 1000 good output bytes therefore returns those 1000 bytes.
    /// </summary>
    public static byte[] FlateDecode(byte[] inp)
    {
      byte[] retVal = FlateDecode(inp, true);

      if (retVal == null)
      {
        retVal = FlateDecode(inp, false);
      }

      return retVal;
    }

    private static byte[] FlateDecode(byte[] inp, bool strict)
    {
      MemoryStream memIn = new MemoryStream(inp);

      ZInflaterInputStream zipIn = new ZInflaterInputStream(memIn);
      MemoryStream memOut = new MemoryStream();
      int sz = 0;
      byte[] b = new byte[strict ? 4092 : 1];

      try
      {
        while ((sz = zipIn.Read(b, 0, b.Length)) > 0)
        {
          memOut.Write(b, 0, sz);
        }
        zipIn.Close();
        memOut.Close();
        return memOut.ToArray();
      }
      catch (Exception e)
      {
        if (strict == true)
          return null;
        else
          return memOut.ToArray();
      }
    }

    // Xref streams
    public static PDFXref XrefDecode(PDFObject o, PDFDocument doc)
    {
      // Only the first DecodeParms entry is consulted for the predictor.
      PDFXref xr = new PDFXref(o.Offset);
      xr.xreftype = PDFXref.XrefType.Stream;
      PDFDictionary parms = null;
      if (o.Dictionary.DecodeParms != null)
        parms = o.Dictionary.DecodeParms[0];

      // A value such as "[1 2 1]" becomes "1 2 1", with doubled spaces collapsed so the split
      // yields three numeric fields.
      string W = o.Dictionary["/W"];
      W = W.Substring(1, W.Length - 2).Trim();
      while (W.IndexOf("  ") > -1) W = W.Replace("  ", " ");

      byte[] xrefData = ByteDecoder(o, doc);

      int xrefLen = xrefData.Length;

      // Each width must be 0 to 4 bytes, because fields are read into 32-bit ints, and the total
      // must be positive.
      int[] w = new int[3] {PDFUtils.IntParseFast(W.Split(' ')[0]),  PDFUtils.IntParseFast(W.Split(' ')[1]),  PDFUtils.IntParseFast(W.Split(' ')[2])  };
      for (int k = 0; k < w.Length; k++)
      {
        if (w[k] < 0 || w[k] > 4)
          throw new DecoderException("Invalid /W entry in xref stream");
      }
      int trl = w[0] + w[1] + w[2];
      if (trl <= 0)
        throw new DecoderException("Invalid /W entry in xref stream");

      if (parms != null && parms.Predictor >= 10)
      {
        // Uses the record length as the row width, with 1 color at 8 bits, so each predicted row
        // is exactly one record.
        xrefData = DePredict(xrefData, trl);
      }

      int maxEntries = xrefData.Length / trl + 1;

      int[] indexs = null;
      // Each /Index pair (start, count) expands to consecutive object numbers, so [0 3 10 2] gives
      // 0,1,2,10,11. Every pair contributes at least its start, and the list is capped at
      // maxEntries. An odd-length array leaves indexs null.
      if (o.Dictionary.Contains("/Index"))
      {
        int[] indexa = PDFUtils.PDFArrayToIntArray(o.Dictionary["/Index"]);
        if (indexa.Length % 2 == 0)
        {
          List<int> lindexs = new List<int>(Math.Min(indexa.Length / 2, maxEntries));
          for (int i = 0; i < indexa.Length && lindexs.Count < maxEntries; i += 2)
          {
            lindexs.Add(indexa[i]);
            for (int j = 1; j < indexa[i + 1] && lindexs.Count < maxEntries; j++)
            {
              lindexs.Add(indexa[i] + j);
            }
          }
          indexs = lindexs.ToArray();
        }
      }

      // Each big-endian field is reversed and zero-padded to 4 bytes so BitConverter reads it
      // correctly on a little-endian machine. For example, with w = [1 2 1], the record 01 00 0F
      // 00 gives type 1, v2 = 15, v3 = 0, and the entry "15 0 n".
      for (int pos = 0, skip = 0; pos + trl <= xrefData.Length; pos += trl, skip++)
      {
        byte[] rec = new byte[trl];

        Array.Copy(xrefData, pos, rec, 0, trl);
        string xref = "";

        byte[] mw0 = new byte[w[0]];
        Array.Copy(xrefData, pos, mw0, 0, mw0.Length);
        Array.Reverse(mw0);

        byte[] mw1 = new byte[w[1]];
        Array.Copy(xrefData, pos + mw0.Length, mw1, 0, mw1.Length);
        Array.Reverse(mw1);

        byte[] mw2 = new byte[w[2]];
        Array.Copy(xrefData, pos + mw0.Length + mw1.Length, mw2, 0, mw2.Length);
        Array.Reverse(mw2);

        // A zero-width type field defaults to type 1, an in-use object.
        int v1 = (w[0] == 0) ? 1 : BitConverter.ToInt32(pad(mw0), 0);
        int v2 = BitConverter.ToInt32(pad(mw1), 0);
        int v3 = BitConverter.ToInt32(pad(mw2), 0);

        // Types 0, 1 and 2 map to f, n and c. For type 2, v2 is the containing object stream and
        // v3 is the index within it. Other types get no letter.
        switch (v1)
        {
          case 0:
            xref = xref + " f";
            break;

          case 1:
            xref = xref + " n";
            break;

          case 2:
            xref = xref + " c";
            break;
        }

        xref = v3 + xref;
        xref = v2 + " " + xref;
        xr.AddXref(xref);
        // When /Index supplies object numbers, the entry at position skip is renumbered to match.
        if (indexs != null && indexs.Length > skip)
          xr.objIDs[skip] = indexs[skip];
      }

      return xr;
    }

    /// <summary>
    /// Copies into the low bytes of a 4-byte array. The /W check guarantees that the input has no
    /// more than 4 bytes.
    /// </summary>
    private static byte[] pad(byte[] b)
    {
      byte[] ret = new byte[4];
      for (int i = 0; i < b.Length; i++)
      {
        ret[i] = b[i];
      }
      return ret;
    }

    public static byte[] DePredict(byte[] inp, int columns)
    {
      return DePredict(inp, columns, 1, 8);
    }

    /// <summary>
    /// Each row is one PNG filter-type byte followed by bpl data bytes, and bpp is the byte width
    /// of a whole pixel, rounded up to at least 1. For example, width 100, 3 colors and 8 bits give
    /// bpp 3 and bpl 300, so each row occupies 301 input bytes. End of input or a short final row
    /// returns the rows decoded so far.
    /// </summary>
    public static byte[] DePredict(byte[] inp, int width, int colors, int bpc)
    {
      MemoryStream s0 = new MemoryStream(inp);
      MemoryStream s1 = new MemoryStream(inp.Length);

      int bpp = (colors * bpc + 7) / 8;
      int bpl = ((colors * width * bpc) + 7) / 8;
      byte[] cpl = new byte[bpl];
      // ppl starts zeroed, so the first row's Up and Average predictors see a previous row of
      // zeros.
      byte[] ppl = new byte[bpl];
      int n, i;

      while (true)
      {

        int type = 0;
        try
        {
          type = s0.ReadByte();
          if (type < 0)
          {
            return s1.ToArray();
          }
          n = 0;
          while (n < bpl)
          {
            i = s0.Read(cpl, n, bpl - n);
            if (i <= 0)
            {
              return s1.ToArray();
            }
            n += i;
          }

        }
        catch
        {
          return s1.ToArray();
        }

        switch (type)
        {
          case 0:
            break;

          // Type 1 (Sub) adds the byte one pixel to the left. Byte addition wraps modulo 256.
          case 1:
            for (i = bpp; i < bpl; i++)
            {
              cpl[i] += cpl[i - bpp];
            }
            break;

          case 2:

            for (i = 0; i < bpl; i++)
            {
              cpl[i] += ppl[i];
            }
            break;

          // Type 3 (Average) adds the floor of the mean of the left and upper bytes, and the left
          // neighbour counts as zero for the first pixel.
          case 3:
            for (i = 0; i < bpp; i++)
            {
              cpl[i] += (byte)(ppl[i] / 2);
            }
            for (i = bpp; i < bpl; i++)
            {
              cpl[i] += (byte)(((cpl[i - bpp] & 0xff) + (ppl[i] & 0xff)) / 2);
            }
            break;

          case 4:
            for (i = 0; i < bpp; i++)
            {
              cpl[i] += ppl[i];
            }
            for (i = bpp; i < bpl; i++)
            {
              int a = cpl[i - bpp] & 0xff;
              int b = ppl[i] & 0xff;
              int c = ppl[i - bpp] & 0xff;
              // Paeth picks the neighbour closest to a+b-c, with ties preferring a, then b. For
              // a=10, b=20, c=15: p=15, pa=5, pb=5, pc=0, so c is chosen.
              int p = a + (int)b - (int)c;
              int pa = System.Math.Abs(p - (int)a);
              int pb = System.Math.Abs(p - (int)b);
              int pc = System.Math.Abs(p - (int)c);
              int pr;
              if ((pa <= pb) && (pa <= pc))
              {
                pr = a;
              }
              else if (pb <= pc)
              {
                pr = b;
              }
              else
              {
                pr = c;
              }
              cpl[i] += (byte)pr;
            }
            break;

          default:
            // An unknown row type throws instead of being skipped, and ByteDecoder does not catch
            // this exception.
            throw new System.Exception("invalid predictor type");
        }

        s1.Write(cpl, 0, cpl.Length);

        // Swapping buffers makes the decoded row the previous row without copying. cpl is then
        // overwritten by the next read.
        byte[] tmp = ppl;
        ppl = cpl;
        cpl = tmp;


      }
    }

  }
}
