/*
 * Works out how many bytes each cross-reference section of a PDF will grow when it is rewritten
 * after earlier content has moved. Both public methods walk the PDFXref sections in order and
 * return one pair per section: the section offset and its growth. A cross-reference stream whose
 * offset field is under four bytes is rebuilt with a 4-byte offset field. Each entry offset is
 * shifted past the moved content, the predictor and Flate compression from the stream's dictionary
 * are applied again, and the new length is measured against the stored length. getOffsets2 takes a
 * list of moved regions, getOffsets takes one position and one adjustment, and fieldWidth checks
 * the /W numbers for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PDFCore.CompressionCodecs.Zlib;
using System.IO;
using PDFCore.Utils;

namespace PDFCore.Imaging
{
    class PDFOffsetCalculator
    {

        /// <summary>
        /// Only index 0 (a position) and index 3 (a byte count) of each images element are read, so
        /// every element needs at least four items. The counts of all elements whose position lies
        /// below an entry's offset are added up.
        /// </summary>
        public static List<int[]> getOffsets2(ref List<PDFXref> xx, List<int[]> images, PDFObjectWriter ow)
        {

            List<int[]> localXref = new List<int[]>();

            for (int i = 0; i < xx.Count; i++)
            {
                PDFXref p = xx[i];
                if (p.XReftype == PDFXref.XrefType.Stream)
                {

                    #region create new xref stream
                    string w = p.Trailer["/W"];
                    // Drops the first and last character of the /W value (the brackets of an array
                    // such as "[1 2 1]") and collapses repeated spaces, so Split yields the three
                    // widths with no empty items.
                    w = w.Substring(1, w.Length - 2).Trim();
                    while (w.IndexOf("  ") > -1)
                    {
                        w = w.Replace("  ", " ");
                    }
                    string[] W = w.Split(' ');
                    // Only streams with an offset field narrower than 4 bytes are rebuilt; wider
                    // ones fall to the else branch.
                    if (PDFUtils.IntParseFast(W[1]) < 4)
                    {

                        w = p.Trailer["/W"];
                        w = w.Substring(1, w.Length - 2).Trim();
                        while (w.IndexOf("  ") > -1)
                        {
                            w = w.Replace("  ", " ");
                        }

                        uint[] W2 = new uint[3];
                        W2[0] = fieldWidth(w.Split(' ')[0]);
                        // The offset field is forced to 4 bytes, so /W [1 2 1] becomes 1, 4, 1 and
                        // sizeofW is 6 bytes per entry.
                        W2[1] = 4;
                        W2[2] = fieldWidth(w.Split(' ')[2]);

                        // Adds the widths as ulong so that large uint widths cannot wrap around
                        // before the check.
                        if ((ulong)W2[0] + W2[1] + W2[2] > int.MaxValue)
                        {
                            throw new InvalidDataException("Invalid /W entry in cross-reference stream.");
                        }
                        uint sizeofW = W2[0] + W2[1] + W2[2];

                        MemoryStream bb = new MemoryStream();
                        foreach (XrefEntry xf in p.XRefs)
                        {
                            // Keeps the buffer length within int range, because it is cast to int
                            // after compression.
                            if (bb.Length + sizeofW > int.MaxValue)
                            {
                                throw new InvalidDataException("Cross-reference stream is too large.");
                            }

                            byte[] b1 = new byte[W2[0]];
                            byte[] b2 = new byte[W2[1]];
                            byte[] b3 = new byte[W2[2]];
                            // The type number goes into index 0 and the Reverse moves it to the
                            // last, least significant byte of a big-endian field. A zero width
                            // writes nothing.
                            if (b1.Length > 0)
                            {
                                b1[0] = xf.TypeN;
                            }
                            Array.Reverse(b1);
                            uint ofs = (uint)(xf.GenNo);
                            // Writes the generation number low byte first, and the Reverse makes
                            // it big-endian. Any bits beyond the field width are dropped.
                            for (int k = 0; k < b3.Length; k++)
                            {
                                b3[k] = (byte)(ofs & 255);
                                ofs = ofs >> 8;
                            }
                            Array.Reverse(b3);


                            ofs = (uint)xf.Offset;
                            // origOfs keeps the unshifted value, so each region is compared with
                            // the entry's original position and not with one already shifted. For
                            // example, offset 1000 with regions (500, +200) and (1100, +50)
                            // matches only the first region and becomes 1200.
                            uint origOfs = ofs;
                            foreach (int[] ix in images)
                            {
                                // Entries whose Type is 'c' keep their stored value unshifted.
                                if (xf.Type != 'c')
                                {
                                    if (origOfs > ix[0])
                                    {
                                        ofs += (uint)ix[3];
                                    }
                                }
                            }

                            for (int k = 0; k < b2.Length; k++)
                            {
                                b2[k] = (byte)(ofs & 255);
                                ofs = ofs >> 8;
                            }
                            Array.Reverse(b2);

                            bb.Write(b1, 0, b1.Length);
                            bb.Write(b2, 0, b2.Length);
                            bb.Write(b3, 0, b3.Length);
                        }
                        // The filter comes from this stream's dictionary in the original document,
                        // so the rebuilt body is encoded the same way.
                        String filter = ow.original.findFilter(p.Trailer);
                        PDFDictionary dp = null;
                        int predictor = -1;
                        // Only the first DecodeParms dictionary is read. Without one, predictor
                        // stays -1 and no predictor is applied.
                        if (p.Trailer.DecodeParms != null)
                        {
                            dp = p.Trailer.DecodeParms[0];
                            predictor = dp.Predictor;
                        }
                        if (predictor >= 10)
                        {
                            // Predictor values of 10 and above go through predictorIt with row
                            // size sizeofW, so the rows match the new wider entries.
                            bb = PDFObjectWriter.predictorIt(bb.ToArray(), sizeofW);
                        }
                        if (filter == "/FlateDecode")
                        {
                            MemoryStream bb1 = new MemoryStream();
                            // Deflates at level 5. Finish flushes the compressor so that bb1 holds
                            // the complete output before its length is read.
                            ZDeflaterOutputStream zlib = new ZDeflaterOutputStream(bb1, 5);
                            zlib.Write(bb.ToArray(), 0, (int)bb.Length);
                            zlib.Finish();
                            bb = bb1;
                        }



                        int newLen = (int)bb.Length;
                        bb.Close();





                        // newLen becomes the rebuilt size minus the stored length. It can be
                        // negative if the new body compresses smaller.
                        newLen = newLen - ow.original.findLength(p.Trailer);


                        // Records the section offset and the length difference plus a fixed 20.
                        localXref.Add(new int[] { p.Offset, newLen + 20 });
                    }
                    else
                    {
                        // The offset field is already 4 bytes or wider, so the body is not rebuilt
                        // and only the fixed 20 is recorded.
                        localXref.Add(new int[] { p.Offset, +20 });

                    }
                    #endregion
                }
                else
                {
                    // Non-stream sections get a fixed growth of 10.
                    localXref.Add(new int[] { p.Offset, 10 });
                }



            }
            return localXref;
        }

        /// <summary>
        /// Follows the same steps as getOffsets2, but with one shift: each non-'c' entry whose
        /// offset is above offset gets adjustment added once.
        /// </summary>
        public static List<int[]> getOffsets(ref List<PDFXref> xx, int offset, PDFObjectWriter ow, int adjustment)
        {

            List<int[]> localXref = new List<int[]>();

            for (int i = 0; i < xx.Count; i++)
            {
                PDFXref p = xx[i];
                if (p.XReftype == PDFXref.XrefType.Stream)
                {
                    #region create new xref stream
                    string w = p.Trailer["/W"];
                    w = w.Substring(1, w.Length - 2).Trim();
                    while (w.IndexOf("  ") > -1)
                    {
                        w = w.Replace("  ", " ");
                    }
                    string[] W = w.Split(' ');
                    if (PDFUtils.IntParseFast(W[1]) < 4)
                    {

                        w = p.Trailer["/W"];
                        w = w.Substring(1, w.Length - 2).Trim();
                        while (w.IndexOf("  ") > -1)
                        {
                            w = w.Replace("  ", " ");
                        }

                        uint[] W2 = new uint[3];
                        W2[0] = fieldWidth(w.Split(' ')[0]);
                        W2[1] = fieldWidth(w.Split(' ')[1]);
                        // Raises the width to at least 4. Because this branch runs only when the
                        // width is under 4, the result is always 4 here.
                        W2[1] = W2[1] < 4 ? 4 : W2[1];
                        W2[2] = fieldWidth(w.Split(' ')[2]);

                        if ((ulong)W2[0] + W2[1] + W2[2] > int.MaxValue)
                        {
                            throw new InvalidDataException("Invalid /W entry in cross-reference stream.");
                        }
                        uint sizeofW = W2[0] + W2[1] + W2[2];

                        MemoryStream bb = new MemoryStream();
                        foreach (XrefEntry xf in p.XRefs)
                        {
                            if (bb.Length + sizeofW > int.MaxValue)
                            {
                                throw new InvalidDataException("Cross-reference stream is too large.");
                            }

                            byte[] b1 = new byte[W2[0]];
                            byte[] b2 = new byte[W2[1]];
                            byte[] b3 = new byte[W2[2]];
                            if (b1.Length > 0)
                            {
                                b1[0] = xf.TypeN;
                            }
                            Array.Reverse(b1);
                            uint ofs = (uint)(xf.GenNo);
                            for (int k = 0; k < b3.Length; k++)
                            {
                                b3[k] = (byte)(ofs & 255);
                                ofs = ofs >> 8;
                            }
                            Array.Reverse(b3);


                            ofs = (uint)xf.Offset;
                            if (xf.Type != 'c')
                            {
                                // The uint is compared with the int after both are promoted to
                                // long, so a negative offset argument shifts every non-'c' entry.
                                if (ofs > offset)
                                {
                                    ofs += (uint)adjustment;
                                }
                            }

                            for (int k = 0; k < b2.Length; k++)
                            {
                                b2[k] = (byte)(ofs & 255);
                                ofs = ofs >> 8;
                            }
                            Array.Reverse(b2);

                            bb.Write(b1, 0, b1.Length);
                            bb.Write(b2, 0, b2.Length);
                            bb.Write(b3, 0, b3.Length);
                        }
                        String filter = ow.original.findFilter(p.Trailer);
                        PDFDictionary dp = null;
                        int predictor = -1;
                        if (p.Trailer.DecodeParms != null)
                        {
                            dp = p.Trailer.DecodeParms[0];
                            predictor = dp.Predictor;
                        }
                        if (predictor >= 10)
                        {
                            // The predictor rows use the rebuilt entry size, as in getOffsets2.
                            bb = PDFObjectWriter.predictorIt(bb.ToArray(), sizeofW);
                        }
                        if (filter == "/FlateDecode")
                        {
                            MemoryStream bb1 = new MemoryStream();
                            ZDeflaterOutputStream zlib = new ZDeflaterOutputStream(bb1, 5);
                            zlib.Write(bb.ToArray(), 0, (int)bb.Length);
                            zlib.Finish();
                            bb = bb1;
                        }



                        int newLen = (int)bb.Length;
                        bb.Close();

                        // Gives the growth over the stream's stored length, which is negative if
                        // the rebuilt body is smaller.
                        newLen = newLen - ow.original.findLength(p.Trailer);


                        // Records the section offset with the length difference plus the fixed 20.
                        localXref.Add(new int[] { p.Offset, newLen + 20 });
                    }
                    else
                    {
                        localXref.Add(new int[] { p.Offset, +20 });

                    }
                    #endregion
                }
                else
                {
                    localXref.Add(new int[] { p.Offset, 10 });
                }



            }
            return localXref;
        }

        /// <summary>
        /// Parses one /W number and rejects values below zero or above int.MaxValue. This lets the
        /// width size a byte array and be cast to uint without wrapping.
        /// </summary>
        private static uint fieldWidth(string value)
        {
            long n = PDFUtils.IntParseFast(value);
            if (n < 0 || n > int.MaxValue)
            {
                throw new InvalidDataException("Invalid /W entry in cross-reference stream.");
            }
            return (uint)n;
        }
    }
}
