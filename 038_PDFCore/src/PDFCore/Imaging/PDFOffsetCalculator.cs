/*
 * Works out, for each cross reference section in a list, how many bytes it will grow or shrink
 * once stored object offsets past given positions are shifted. Both methods walk the sections in
 * order and return one pair per section: the section's offset and a size change. Table sections
 * get a fixed 10, and streams whose middle /W width is already 4 or more get a fixed 20. Narrower
 * streams are re-encoded with a 4-byte offset field and run through the predictor and Flate steps
 * the stream declares. They report their new length minus the stored length, plus 20. getOffsets2
 * applies a list of shift rules, while getOffsets applies one threshold and amount.
 */
using System;
using System.Collections.Generic;
using PDFCore.CompressionCodecs.Zlib;
using System.IO;
using PDFCore.Utils;

namespace PDFCore.Imaging
{
    /// <summary>
    /// This class calculates, for each cross reference section of the PDF document, its offset and how much its length changes
    /// when the object offsets it holds are shifted. Cross reference streams are rebuilt with 4-byte offset fields to measure the new length.
    /// </summary>
    class PDFOffsetCalculator
    {

        /// <summary>
        /// Returns one {section offset, size change} pair per section, in list order; of each
        /// images element only index 0 (threshold) and index 3 (amount added) are read.
        /// </summary>
        public static List<int[]> getOffsets2(ref List<PDFXref> xx, List<int[]> images, PDFObjectWriter ow)
        {
            List<int[]> things = new List<int[]>();


            for (int i = 0; i < xx.Count; i++)
            {

                PDFXref xref = xx[i];

                if (xref.xreftype== PDFXref.enumXrefType.stream)
                {

                    // /W arrives as text such as "[1  2 1]": the brackets are stripped and runs of
                    // spaces collapsed so Split(' ') yields exactly {"1","2","1"}.
                    String fixThis = xref.Trailer["/W"];
                    fixThis = fixThis.Substring(1, fixThis.Length - 2).Trim();

                    while (fixThis.IndexOf("  ") > -1)
                    {
                        fixThis = fixThis.Replace("  ", " ");
                    }

                    string[] W = fixThis.Split(' ');

                    if (W.Length < 3)
                    {
                        throw new InvalidDataException("Invalid /W entry in cross reference stream.");
                    }

                    // A middle width of 4 bytes already fits any shifted offset held as uint, so
                    // only narrower fields force a rebuild and a length measurement.
                    if (PDFUtils.IntParseFast(W[1]) < 4)
                    {


                        fixThis = xref.Trailer["/W"];
                        fixThis = fixThis.Substring(1, fixThis.Length - 2).Trim();

                        while (fixThis.IndexOf("  ") > -1)
                        {
                            fixThis = fixThis.Replace("  ", " ");
                        }


                        // The type and third fields keep their declared widths, while the offset
                        // field is forced to 4 bytes.
                        uint[] Wfastees = new uint[3];

                        Wfastees[0] = (uint)PDFUtils.IntParseFast(fixThis.Split(new char[]{' '})[0]);
                        Wfastees[1] = 4;
                        Wfastees[2] = (uint)PDFUtils.IntParseFast(fixThis.Split(new char[] { ' ' })[2]);

                        // The parsed widths are cast to uint, so a negative width such as -1
                        // becomes 4294967295 and is rejected here; the sum is taken as long so
                        // large widths cannot wrap before the comparison.
                        if (Wfastees[0] > int.MaxValue || Wfastees[2] > int.MaxValue ||
                            (long)Wfastees[0] + Wfastees[1] + Wfastees[2] > int.MaxValue)
                        {
                            throw new InvalidDataException("Invalid /W entry in cross reference stream.");
                        }

                        // step is the byte length of one entry row, which the predictor needs;
                        // widths 1, 4 and 2 give 7-byte rows.
                        uint step = Wfastees[0] + Wfastees[1] + Wfastees[2];

                        MemoryStream st = new MemoryStream();

                        // Each entry holds the offset (or object stream number) in data[0], the
                        // third field in data[1] and a type letter in data[2].
                        foreach (string[] data in xref.Xrefs)
                        {
                            byte[] t = new byte[Wfastees[0]];
                            byte[] g = new byte[Wfastees[1]];
                            byte[] b = new byte[Wfastees[2]];

                            if (t.Length > 0)
                            {
                                // The letters f, n and c map to types 0, 1 and 2, and any other
                                // letter leaves 0; with a zero type width nothing is written. Only
                                // byte 0 is set, and the Reverse moves it last, so a width of 2
                                // with "n" gives {0,1}.
                                switch (data[2])
                                {
                                    case "f":
                                        t[0] = 0;
                                        break;
                                    case "n":
                                        t[0] = 1;
                                        break;
                                    case "c":
                                        t[0] = 2;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            Array.Reverse(t);

                            // The third field is filled lowest byte first, then reversed to
                            // big-endian; bytes beyond the width are dropped, and widths over 4
                            // get leading zeros because temp shifts down to 0. "3" at width 2
                            // gives {0,3}.
                            uint temp = (uint)PDFUtils.IntParseFast (data[1]);

                            for (int x = 0; x < b.Length; x++)
                            {
                                b[x] = (byte)(temp & 0xff);
                                temp >>= 8;
                            }

                            Array.Reverse(b);
                            temp = (uint)PDFUtils.IntParseFast(data[0]);

                            // Rules apply in list order, and each comparison sees the offset
                            // already raised by earlier rules: offset 1000 with thresholds 500
                            // (+250) then 1200 (+100) becomes 1250, then 1350.
                            for (int x = 0; x < images.Count; x++)
                            {

                                int[] pair = images[x];

                                // Type c entries hold an object stream number rather than a byte
                                // offset, so they are never shifted.
                                if (data[2] != "c")
                                {
                                    if (temp > pair[0])
                                    {
                                        temp += (uint)pair[3];
                                    }
                                }    

                            }

                            // The offset is written as 4 big-endian bytes, so 1350 (0x546) gives
                            // {0,0,5,0x46}.
                            for (int x = 0; x < g.Length; x++)
                            {
                                g[x] = (byte)(temp & 0xff);
                                temp >>= 8;
                            }

                    

                            Array.Reverse(g);

                            // Each row is written in /W order: type, offset, third field.
                            st.Write(t, 0, t.Length);
                            st.Write(g, 0, g.Length);
                            st.Write(b, 0, b.Length);


                        }


                        string filter = ow.original.findFilter(xref.Trailer);


                        PDFDictionary decodeParms = null;
                        int predictor = -1;

                        // Only the first DecodeParms dictionary is consulted; without one the
                        // predictor stays -1 and no prediction is applied.
                        if (xref.Trailer.DecodeParms != null)
                        {
                            decodeParms = xref.Trailer.DecodeParms[0];
                            predictor = decodeParms.Predictor;
                        }

                        // Predictor values of 10 and above are the PNG predictors, which work row
                        // by row, hence the row length step.
                        if (predictor >= 10)
                        {
                            st = PDFObjectWriter.predictorIt(st.ToArray(), step);
                        }

                        // Filters other than FlateDecode are not applied, so for them the measured
                        // length is the unfiltered size.
                        if (filter == "/FlateDecode")
                        {
                            MemoryStream fin = new MemoryStream();
                            ZDeflaterOutputStream st2 = new ZDeflaterOutputStream(fin, 5);
                            st2.Write(st.ToArray(), 0, (int)st.Length); st2.Finish();
                            st = fin;
                        }



                        // The length is read before Close. oldLen then becomes the new length
                        // minus the stream's stored length, so 640 rebuilt bytes against 600
                        // stored give 40 and a reported change of 60.
                        int oldLen = (int)st.Length;

                        st.Close();

                        oldLen -= ow.original.findLength(xref.Trailer);

                        things.Add(new int[] { (int)xref.offset, oldLen + 20 });

                    }
                    else
                    {
                        // Streams with a wide enough offset field report a fixed 20 without
                        // re-encoding.
                        things.Add(new int[] { (int)xref.offset, 20 });
                    }

                }
                else
                {
                    // Table sections report a fixed 10.
                    things.Add(new int[] { (int)xref.offset, 10 });
                }

            }
            return things;
        }


        /// <summary>
        /// Works like getOffsets2, but with a single rule: adjustment is added to every
        /// non-compressed offset strictly greater than offset.
        /// </summary>
        public static List <int[]> getOffsets(ref List<PDFXref> xx, int offset,  PDFObjectWriter ow, int adjustment)
        {
            List<int[]> things = new List<int[]>();


            for (int i = 0; i < xx.Count; i++)
            {

                PDFXref xref = xx[i];

                if (xref.xreftype == PDFXref.enumXrefType.stream)
                {

                    String fixThis = xref.Trailer["/W"];
                    fixThis = fixThis.Substring(1, fixThis.Length - 2).Trim();

                    while (fixThis.IndexOf("  ") > -1)
                    {
                        fixThis = fixThis.Replace("  ", " ");
                    }

                    string[] W = fixThis.Split(' ');

                    if (W.Length < 3)
                    {
                        throw new InvalidDataException("Invalid /W entry in cross reference stream.");
                    }

                    // Only streams whose middle width is below 4 are rebuilt and measured; all
                    // others fall through to the fixed 20.
                    if (PDFUtils.IntParseFast(W[1]) < 4)
                    {


                        fixThis = xref.Trailer["/W"];
                        fixThis = fixThis.Substring(1, fixThis.Length - 2).Trim();

                        while (fixThis.IndexOf("  ") > -1)
                        {
                            fixThis = fixThis.Replace("  ", " ");
                        }


                        uint[] Wfastees = new uint[3];

                        Wfastees[0] = (uint)PDFUtils.IntParseFast(fixThis.Split(new char[]{' '})[0]);
                        Wfastees[1] = 4;
                        Wfastees[2] = (uint)PDFUtils.IntParseFast(fixThis.Split(new char[] { ' ' })[2]);

                        if (Wfastees[0] > int.MaxValue || Wfastees[2] > int.MaxValue ||
                            (long)Wfastees[0] + Wfastees[1] + Wfastees[2] > int.MaxValue)
                        {
                            throw new InvalidDataException("Invalid /W entry in cross reference stream.");
                        }

                        uint step = Wfastees[0] + Wfastees[1] + Wfastees[2];

                        MemoryStream st = new MemoryStream();

                        foreach (string[] data in xref.Xrefs)
                        {
                            byte[] t = new byte[Wfastees[0]];
                            byte[] g = new byte[Wfastees[1]];
                            byte[] b = new byte[Wfastees[2]];

                            if (t.Length > 0)
                            {
                                switch (data[2])
                                {
                                    case "f":
                                        t[0] = 0;
                                        break;
                                    case "n":
                                        t[0] = 1;
                                        break;
                                    case "c":
                                        t[0] = 2;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            Array.Reverse(t);

                            uint temp = (uint)PDFUtils.IntParseFast (data[1]);

                            for (int x = 0; x < b.Length; x++)
                            {
                                b[x] = (byte)(temp & 0xff);
                                temp >>= 8;
                            }

                            Array.Reverse(b);
                            // temp now holds the entry's stored offset, or its object stream
                            // number for type c.
                            temp = (uint)PDFUtils.IntParseFast(data[0]);

                            if (data[2] != "c")
                            {
                                // The comparison is strict, so an object at exactly offset keeps
                                // its position. adjustment is cast to uint, so a negative value
                                // wraps and, under unsigned arithmetic, ends up subtracting: 1000
                                // with -5 gives 995.
                                if (temp >offset)
                                {
                                    temp += (uint)adjustment;
                                }
                            }    



                            for (int x = 0; x < g.Length; x++)
                            {
                                g[x] = (byte)(temp & 0xff);
                                temp >>= 8;
                            }

                    

                            Array.Reverse(g);

                            st.Write(t, 0, t.Length);
                            st.Write(g, 0, g.Length);
                            st.Write(b, 0, b.Length);


                        }


                        string filter = ow.original.findFilter(xref.Trailer);


                        PDFDictionary decodeParms = null;
                        int predictor = -1;

                        if (xref.Trailer.DecodeParms != null)
                        {
                            decodeParms = xref.Trailer.DecodeParms[0];
                            predictor = decodeParms.Predictor;
                        }

                        // As in getOffsets2, PNG-style prediction uses the row length step.
                        if (predictor >= 10)
                        {
                            st = PDFObjectWriter.predictorIt(st.ToArray(), step);
                        }

                        if (filter == "/FlateDecode")
                        {
                            MemoryStream fin = new MemoryStream();
                            ZDeflaterOutputStream st2 = new ZDeflaterOutputStream(fin, 5);
                            st2.Write(st.ToArray(), 0, (int)st.Length); st2.Finish();
                            st = fin;
                        }



                        int oldLen = (int)st.Length;

                        st.Close();

                        // The rebuilt length minus the stored length can be negative when the new
                        // stream compresses smaller.
                        oldLen -= ow.original.findLength(xref.Trailer);

                        things.Add(new int[] { (int)xref.offset, oldLen + 20});

                    }
                    else
                    {
                        things.Add(new int[] { (int)xref.offset, 20 });
                    }

                }
                else
                {
                    // Table sections again report a fixed 10, so the result always has one pair
                    // per section.
                    things.Add(new int[] { (int)xref.offset, 10 });
                }

            }
            return things;
        }
   
    }
}
