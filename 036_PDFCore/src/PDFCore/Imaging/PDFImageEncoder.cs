/*
 * Rebuilds a PDF image XObject from a GDI+ bitmap so it can replace an existing image in a
 * document while keeping that image's pixel size and a set of its dictionary entries. A make call
 * reads the original image's dictionary and decides whether the image is a soft mask, an image
 * mask or a color-keyed image, which may change the compression. It then draws the bitmap onto a
 * 24-bit canvas of the original size and saves the canvas as BMP into a MemoryStream. compress
 * takes the BMP pixel rows, converts them to PDF sample layout (RGB, 8-bit gray or 1-bit), applies
 * the chosen filter and rewrites /Mask and /Decode to fit the new samples. The flags, the original
 * object and the dictionary set by the make call are instance state that compress reads, so
 * compress only works after a make call has set them.
 */
using PDFCore.CompressionCodecs;
using PDFCore.CompressionCodecs.Zlib;
using PDFCore.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;

namespace PDFCore.Imaging
{
    /// <summary>
    /// One instance handles one image. The constructor stores the bitmap and seeds the dictionary,
    /// a make call fills the dictionary and encodes, and Dispose releases the bitmap. Nothing here
    /// resets dict, imagemask or softmask, so a second make call on the same instance starts from
    /// the state the first one left.
    /// </summary>
    class PDFImageEncoder : IDisposable
    {
        /// <summary>
        /// compress maps these values to PDF filters. RLE, ASCII85, None, Flate and LZW share the
        /// raw-sample path, and DCT is re-encoded as JPEG through GDI+. The three CCITT values
        /// share the 1-bit fax path: CCITT31D writes K as 0, CCITT32D writes a positive K chosen
        /// from the height, and CCITT4 writes K as -1.
        /// </summary>
        public enum Compression { None, LZW, Flate, DCT, CCITT4, CCITT31D, CCITT32D, RLE, ASCII85 };
        /// <summary>
        /// Holds the caller's choice at first, but a make call may overwrite it before compress
        /// reads it. This happens when the original turns out to be a soft mask, or when it is a
        /// masked image that the DCT path cannot carry.
        /// </summary>
        public Compression compression = Compression.None;
        private PDFDocument od;
        /// <summary>
        /// The original image object, set by a make call. compress reads its ColorSpace and
        /// BitsPerComponent while rewriting /Mask and /Decode, so compress must not run before oi
        /// is assigned.
        /// </summary>
        private PDFObject oi;
        private Bitmap image;
        /// <summary>
        /// Pixel size of the original image as the document reports it. MakeCompatibleImageObject
        /// sizes its canvas from these values, so the new image keeps the old width and height
        /// whatever size the bitmap has.
        /// </summary>
        private int originalheight = 0;
        private int originalwidth = 0;
        /// <summary>
        /// The output image dictionary. It starts empty, gets /Type and /Subtype in the
        /// constructor, and collects every other key during a make call and compress.
        /// </summary>
        private PDFDictionary dict = new PDFDictionary("<<>>");
        /// <summary>
        /// When true the bitmap is scaled into the canvas. When false it is drawn at its own size
        /// and centered.
        /// </summary>
        private bool autofit = true;
        /// <summary>
        /// Read only when autofit is true. True scales uniformly and leaves canvas-colored bars,
        /// false stretches the bitmap over the whole canvas.
        /// </summary>
        private bool keepaspectratio = true;
        /// <summary>
        /// The canvas is cleared to this color before the bitmap is drawn. It shows wherever the
        /// drawn bitmap leaves the canvas uncovered.
        /// </summary>
        private Color canvascolor = Color.White;
        /// <summary>
        /// Set when the original's /ImageMask starts with true. compress then writes 1-bit samples
        /// where light pixels become set bits.
        /// </summary>
        private bool imagemask = false;
        /// <summary>
        /// Set when another image in the document names the original in its /SMask. compress then
        /// writes 8-bit gray samples.
        /// </summary>
        private bool softmask = false;
        /// <summary>
        /// Text drawn centered over the canvas after the bitmap. The empty string skips drawing.
        /// </summary>
        private string message = "";
        /// <summary>
        /// Quality value passed to the GDI+ JPEG encoder. Only the DCT path reads it.
        /// </summary>
        public int jpegQuality = 75;

        /// <summary>
        /// True if the last make call treated the original as a soft mask. It stays false until a
        /// make call runs.
        /// </summary>
        public bool wasSoftMask
        {
            get { return softmask; }
        }

        /// <summary>
        /// True if the last make call found /ImageMask true on the original. It stays false until a
        /// make call runs.
        /// </summary>
        public bool wasImageMask
        {
            get { return imagemask; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public bool AutoFit
        {
            get { return autofit; }
            set { autofit = value; }
        }

        public bool KeepAspectRatio
        {
            get { return keepaspectratio; }
            set { keepaspectratio = value; }
        }

        public Color CanvasColor
        {
            get { return canvascolor; }
            set { canvascolor = value; }
        }

        /// <summary>
        /// Stores the bitmap reference and marks the dictionary as an image XObject. No drawing or
        /// encoding happens until a make call.
        /// </summary>
        public PDFImageEncoder(Bitmap bitmap, PDFImageEncoder.Compression compression)
        {
            this.image = bitmap;
            this.compression = compression;
            dict.Add("/Type", "/XObject");
            dict.Add("/Subtype", "/Image");
        }

        /// <summary>
        /// Same as the two-argument constructor, then replaces the default JPEG quality of 75.
        /// </summary>
        public PDFImageEncoder(Bitmap bitmap, PDFImageEncoder.Compression compression, int jpegQuality)
            : this(bitmap, compression)
        {
            this.jpegQuality = jpegQuality;
        }

        /// <summary>
        /// Turns the BMP held in ms into PDF stream bytes for the current compression and adds the
        /// matching dictionary entries. w and h must equal the BMP's pixel size, because the row
        /// converters compute their strides from them. ms must hold a complete BMP file, and
        /// compress closes it on every path. For Flate the ref parameter ends up pointing at the
        /// closed buffer that received the deflated data.
        /// </summary>
        private byte[] compress(ref MemoryStream ms, int w, int h)
        {
            Compression cmp = compression;
            byte[] tmp = new byte[4];
            byte[] bytes;
            // Bytes 10 to 13 of a BMP file header hold the offset of the pixel data, read below as
            // a little-endian int. The raw and CCITT paths use it. The DCT path ignores it and
            // decodes the whole stream instead.
            ms.Seek(10, SeekOrigin.Begin);
            ms.Read(tmp, 0, 4);
            if ((cmp == Compression.RLE ||
                cmp == Compression.ASCII85 ||
                cmp == Compression.None ||
                cmp == Compression.Flate ||
                cmp == Compression.LZW))
            {
                // Everything after the offset is taken as pixel rows. For the 24-bit canvas these
                // are bottom-up rows of B, G, R bytes, each padded to a multiple of four bytes,
                // which is the layout the converters expect.
                int dataOffset = BitConverter.ToInt32(tmp, 0);
                bytes = new byte[ms.Length - dataOffset];
                ms.Position = dataOffset;

                ms.Read(bytes, 0, bytes.Length);
                ms.Close();

                // The sample format follows the role set by the make call: image masks get 1-bit
                // gray, soft masks 8-bit gray, everything else 8-bit RGB. imagemask is tested
                // first, so if both flags are set the image is encoded as an image mask. At most
                // one of the filter blocks below runs, because cmp holds a single value, and None
                // adds no /Filter at all.
                if (imagemask)
                {
                    dict.Add("/ColorSpace", "/DeviceGray");
                    dict.Add("/BitsPerComponent", "1");
                    bytes = makeAdobeRawImageMask(bytes, w, h);
                }
                else if (softmask)
                {
                    dict.Add("/ColorSpace", "/DeviceGray");
                    dict.Add("/BitsPerComponent", "8");
                    bytes = makeAdobeRawImageSoftMask(bytes, w, h);
                }
                else
                {
                    dict.Add("/ColorSpace", "/DeviceRGB");
                    dict.Add("/BitsPerComponent", "8");
                    bytes = makeAdobeRawImage24(bytes, w, h);
                }

                if (cmp == PDFImageEncoder.Compression.RLE)
                {
                    dict.Add("/Filter", "/RunLengthDecode");
                    bytes = RunLengthCodec.Encode(bytes);
                }

                if (cmp == PDFImageEncoder.Compression.ASCII85)
                {
                    dict.Add("/Filter", "/ASCII85Decode");
                    bytes = ASCII85Codec.Encode(bytes);
                }

                // Deflates into a fresh MemoryStream that replaces the ref parameter. The bytes
                // are taken with ToArray only after Finish has been called on the deflater.
                if (cmp == PDFImageEncoder.Compression.Flate)
                {
                    dict.Add("/Filter", "/FlateDecode");
                    ms = new MemoryStream();
                    ZDeflaterOutputStream zip = new ZDeflaterOutputStream(ms, 5);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.Finish();
                    bytes = ms.ToArray();
                    ms.Close();
                }

                // The dictionary declares EarlyChange 0, so readers decode the LZW codes without
                // the early code-width switch. The bytes from LZWCodec.Encode have to follow that
                // same convention.
                if (cmp == PDFImageEncoder.Compression.LZW)
                {
                    bytes = LZWCodec.Encode(bytes);
                    dict.Add("/Filter", "/LZWDecode");
                    dict.Add("/DecodeParms", "<</EarlyChange 0>>");
                }

                // /Length is added after filtering so it counts the encoded bytes, not the raw
                // samples.
                dict.Add("/Length", bytes.Length.ToString());

                // A /Mask array copied from the original is a color key expressed in the
                // original's sample terms. Each branch below turns it into six bounds, as min and
                // max for R, G and B, to fit the new 8-bit RGB samples. A /Mask that is an
                // indirect reference does not start with '[' and is kept unchanged.
                if (dict["/Mask"] != null)
                {
                    if (PDFUtils.StartsWith(dict["/Mask"], '['))
                    {
                        string mask = dict["/Mask"];
                        // Strips the brackets and collapses runs of spaces so Split yields one
                        // token per number; for example '[ 3  5 ]' becomes '3 5'.
                        // AllowDecimalPoint accepts no sign or exponent, and a token that fails to
                        // parse throws out of compress uncaught.
                        mask = mask.Substring(1, mask.Length - 2).Trim();
                        while (mask.IndexOf("  ") > -1)
                        {
                            mask = mask.Replace("  ", " ");
                        }
                        List<double> mck = new List<double>();
                        string[] toko = mask.Split(' ');
                        foreach (string s in toko)
                        {
                            mck.Add(double.Parse(s, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        }

                        // Two entries come from a single-component original. [0 0] and [1 1] map
                        // straight to all-zero and all-255 keys. Other pairs are scaled for a gray
                        // color space or looked up in an indexed palette.
                        if (mck.Count == 2)
                        {
                            if (mck[0] == 0 && mck[1] == 0)
                            {
                                dict["/Mask"] = "[0 0 0 0 0 0]";
                            }
                            else if (mck[0] == 1 && mck[1] == 1)
                            {
                                dict["/Mask"] = "[255 255 255 255 255 255]";
                            }
                            else if (oi.Dictionary.ColorSpace.IndexOf("/G") > -1 || oi.Dictionary.ColorSpace.IndexOf("/DeviceGray") > -1)
                            {
                                int m1 = 8 / oi.Dictionary.BitsPerComponent;
                                dict["/Mask"] = "[" + (mck[0] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + (mck[1] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + (mck[0] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + (mck[1] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + (mck[0] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + (mck[1] * m1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
                            }
                            else
                            {
                                // Otherwise the color space is read as an indexed one whose lookup
                                // table is a hex string between '<' and '>'. ofs counts components
                                // per palette entry from the base space: 1 for DeviceGray, 4 for
                                // DeviceCMYK, 3 for anything else.
                                string cs = oi.Dictionary.ColorSpace;
                                int ofs = 0;
                                if (cs.IndexOf("/DeviceGray") > -1)
                                {
                                    ofs = 1;
                                }
                                else if (cs.IndexOf("/DeviceCMYK") > -1)
                                {
                                    ofs = 4;
                                }
                                else
                                {
                                    ofs = 3;
                                }
                                cs = cs.Substring(cs.IndexOf("<") + 1);
                                cs = cs.Substring(0, cs.IndexOf(">"));
                                // Each palette entry takes ofs bytes, which is 2*ofs hex digits,
                                // so the key's low index starts at character mck[0]*2*ofs. For an
                                // RGB palette and index 2, the entry starts at character 12 and
                                // spans 6 digits.
                                int ind = (int)(mck[0] * 2 * ofs);
                                string tmpk = cs.Substring(ind, ofs * 2);
                                int rMin = 0;
                                int gMin = 0;
                                int bMin = 0;
                                int rMax = 0;
                                int gMax = 0;
                                int bMax = 0;
                                // CMYK entries are converted as R = (255-K)*(255-C)/255, and G and
                                // B likewise from M and Y. With C = 0x33 (51) and K = 0 this gives
                                // R = 255*204/255 = 204.
                                if (ofs == 4)
                                {
                                    int c2 = int.Parse(tmpk.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    int m2 = int.Parse(tmpk.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    int y2 = int.Parse(tmpk.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                    int k2 = int.Parse(tmpk.Substring(6, 2), NumberStyles.AllowHexSpecifier);
                                    int k21 = 255 - k2;
                                    rMin = k21 * (255 - c2) / 255;
                                    gMin = k21 * (255 - m2) / 255;
                                    bMin = k21 * (255 - y2) / 255;
                                }
                                else if (ofs == 1)
                                {
                                    int gr = int.Parse(tmpk, NumberStyles.AllowHexSpecifier);
                                    bMin = gr;
                                    gMin = gr;
                                    rMin = gr;
                                }
                                else
                                {
                                    rMin = int.Parse(tmpk.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    gMin = int.Parse(tmpk.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    bMin = int.Parse(tmpk.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                }
                                // Repeats the lookup for the key's high index, giving the upper
                                // bound of each channel.
                                ind = (int)(mck[1] * 2 * ofs);
                                tmpk = cs.Substring(ind, ofs * 2);
                                if (ofs == 4)
                                {
                                    int c2 = int.Parse(tmpk.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    int m2 = int.Parse(tmpk.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    int y2 = int.Parse(tmpk.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                    int k2 = int.Parse(tmpk.Substring(6, 2), NumberStyles.AllowHexSpecifier);
                                    int k21 = 255 - k2;
                                    rMax = k21 * (255 - c2) / 255;
                                    gMax = k21 * (255 - m2) / 255;
                                    bMax = k21 * (255 - y2) / 255;
                                }
                                else if (ofs == 1)
                                {
                                    int gr = int.Parse(tmpk, NumberStyles.AllowHexSpecifier);
                                    bMax = gr;
                                    gMax = gr;
                                    rMax = gr;
                                }
                                else
                                {
                                    rMax = int.Parse(tmpk.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    gMax = int.Parse(tmpk.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    bMax = int.Parse(tmpk.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                }
                                // Written as [Rmin Rmax Gmin Gmax Bmin Bmax], the
                                // one-pair-per-channel layout of a PDF color key mask on an RGB
                                // image.
                                dict["/Mask"] = "[" + rMin + " " + rMax + " " +
                                    gMin + " " + gMax + " " + bMin + " " + bMax + "]";
                            }
                        }
                        else if (mck.Count == 8)
                        {
                            int m1 = 8 / oi.Dictionary.BitsPerComponent;
                            int d1 = (int)(255 - mck[6] * m1);
                            int r1 = (int)(d1 * (255 - mck[0] * m1) / 255);
                            int g1 = (int)(d1 * (255 - mck[2] * m1) / 255);
                            int b1 = (int)(d1 * (255 - mck[4] * m1) / 255);
                            int d2 = 255 - (int)mck[7] * m1;
                            int r2 = (int)(d2 * (255 - mck[1] * m1) / 255);
                            int g2 = (int)(d2 * (255 - mck[3] * m1) / 255);
                            int b2 = (int)(d2 * (255 - mck[5] * m1) / 255);
                            dict["/Mask"] = "[" + r1 + " " + r2 + " " +
                            g1 + " " + g2 + " " + b1 + " " + b2 + "]";
                        }
                        else
                        {
                            int m1 = 8 / oi.Dictionary.BitsPerComponent;
                            dict["/Mask"] = "[" + (mck[0] * m1).ToString(CultureInfo.InvariantCulture) +
                                    " " + (mck[1] * m1).ToString(CultureInfo.InvariantCulture) +
                                    " " + (mck[2] * m1).ToString(CultureInfo.InvariantCulture) +
                                    " " + (mck[3] * m1).ToString(CultureInfo.InvariantCulture) +
                                    " " + (mck[4] * m1).ToString(CultureInfo.InvariantCulture) +
                                    " " + (mck[5] * m1).ToString(CultureInfo.InvariantCulture) + "]";
                        }
                    }
                }

                // /Decode is reduced to what fits the new samples. For both mask kinds, the first
                // entries of all pairs are averaged, and likewise the second entries. For example,
                // [0 1 1 0 0 1] sums to 1 and 2, and dividing by 3 gives about 0.33 and 0.67.
                if (dict["/Decode"] != null)
                {
                    string s = dict["/Decode"];
                    s = s.Substring(1, s.Length - 2).Trim();
                    while (s.IndexOf("  ") > -1)
                    {
                        s = s.Replace("  ", " ");
                    }
                    string[] dk = s.Split(' ');
                    List<double> dcc = new List<double>();
                    foreach (string ss in dk)
                    {
                        dcc.Add(double.Parse(ss, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                    }

                    if (imagemask || softmask)
                    {
                        for (int ii = 2; ii < dcc.Count; ii++)
                        {
                            if (ii % 2 == 0)
                            {
                                dcc[0] = dcc[0] + dcc[ii];
                            }
                            else
                            {
                                dcc[1] = dcc[1] + dcc[ii];
                            }
                        }
                        dcc[0] = dcc[0] / (dcc.Count / 2);
                        dcc[1] = dcc[1] / (dcc.Count / 2);
                        // An image mask keeps only the direction: [0.0 1.0] when the averaged
                        // first value does not exceed the second, otherwise the inverted [1.0
                        // 0.0].
                        if (imagemask)
                        {
                            if (dcc[0] <= dcc[1])
                            {
                                dict["/Decode"] = "[0.0 1.0]";
                            }
                            else
                            {
                                dict["/Decode"] = "[1.0 0.0]";
                            }
                        }
                        else
                        {
                            if (dcc[0] == 0 && dcc[1] == 1)
                            {
                                dict["/Decode"] = "[0.0 255.0]";
                            }
                            else if (dcc[0] == 1 && dcc[1] == 0)
                            {
                                dict["/Decode"] = "[255.0 0.0]";
                            }
                            else
                            {
                                dict["/Decode"] = "[" + dcc[0].ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " " + dcc[1].ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
                            }
                        }
                    }
                    else
                    {
                        // Color images: m1 scales values from the original bit depth toward 8
                        // bits, as in the /Mask case.
                        int m1 = 8 / oi.Dictionary.BitsPerComponent;
                        // An eight-entry array is read as CMYK values in a different order from
                        // the /Mask case: positions 0 to 3 give C, M, Y, K for the first bound and
                        // 4 to 7 for the second. The converted values are stored under /Mask as
                        // [r1 g1 b1 r2 g2 b2], and /Decode stays as copied.
                        if (dcc.Count == 8)
                        {
                            int diff = (int)(255 - dcc[3] * m1);
                            int r1 = (int)(diff * (255 - dcc[0] * m1) / 255);
                            int g1 = (int)(diff * (255 - dcc[1] * m1) / 255);
                            int b1 = (int)(diff * (255 - dcc[2] * m1) / 255);
                            diff = (int)(255 - dcc[7] * m1);
                            int r2 = (int)(diff * (255 - dcc[4] * m1) / 255);
                            int g2 = (int)(diff * (255 - dcc[5] * m1) / 255);
                            int b2 = (int)(diff * (255 - dcc[6] * m1) / 255);
                            dict["/Mask"] = "[" + r1 + " " + g1 + " " + b1 + " " + r2 + " " + g2 + " " + b2 + "]";
                        }
                        else if (dcc.Count == 6)
                        {
                            dict["/Decode"] = "[" + (dcc[0] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[1] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[2] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[3] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[4] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[5] * m1).ToString(CultureInfo.InvariantCulture) + "]";
                        }
                        else
                        {
                            if (dcc[0] < dcc[1])
                            {
                                dict["/Decode"] = "[0 1 0 1 0 1]";
                            }
                            else
                            {
                                dict["/Decode"] = "[1 0 1 0 1 0]";
                            }
                        }
                    }
                }

            }
            else if (cmp == PDFImageEncoder.Compression.DCT)
            {
                // The DCT path decodes the BMP with GDI+ and saves it again as JPEG at
                // jpegQuality, so its output is always declared as 8-bit DeviceRGB whatever the
                // mask flags say.
                dict.Add("/Filter", "/DCTDecode");
                dict.Add("/ColorSpace", "/DeviceRGB");
                dict.Add("/BitsPerComponent", "8");
                // Rewound to the start so GDI+ reads the whole BMP, including the header bytes
                // that were consumed above.
                ms.Seek(0, SeekOrigin.Begin);
                Image i = Image.FromStream(ms);
                MemoryStream jpegStream = new MemoryStream();
                ImageCodecInfo imageCodecInfo = GetEncoderInfo(ImageFormat.Jpeg);
                EncoderParameters encoderParameters = new EncoderParameters(1);
                encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)jpegQuality);
                i.Save(jpegStream, imageCodecInfo, encoderParameters);
                // The decoded image is disposed before ms is closed. GDI+ may read from the source
                // stream for as long as an image created from it is alive.
                i.Dispose();
                ms.Close();
                bytes = jpegStream.ToArray();
                jpegStream.Close();

                dict.Add("/Length", bytes.Length.ToString());

                // Tokens are split on single spaces. Empty tokens from doubled spaces are skipped
                // and unparsable ones are dropped silently, so dcc can hold fewer numbers than the
                // array had.
                if (dict["/Decode"] != null)
                {
                    string s = dict["/Decode"];
                    string[] sck = s.Substring(1, s.Length - 2).Split(' ');
                    List<double> dcc = new List<double>();
                    foreach (string ss in sck)
                    {
                        if (ss == "")
                        {
                            continue;
                        }
                        try
                        {
                            dcc.Add(double.Parse(ss, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        }
                        catch { }
                    }
                    // Same conversions as the color branch of the raw path. The six-entry test is
                    // not chained to the eight-entry one, so an eight-entry array also reaches the
                    // final branch. It ends up with a three-pair /Decode in addition to the
                    // converted /Mask.
                    int m1 = 8 / oi.Dictionary.BitsPerComponent;
                    if (dcc.Count == 8)
                    {
                        int diff = (int)(255 - dcc[3] * m1);
                        int r1 = (int)(diff * (255 - dcc[0] * m1) / 255);
                        int g1 = (int)(diff * (255 - dcc[1] * m1) / 255);
                        int b1 = (int)(diff * (255 - dcc[2] * m1) / 255);
                        diff = (int)(255 - dcc[7] * m1);
                        int r2 = (int)(diff * (255 - dcc[4] * m1) / 255);
                        int g2 = (int)(diff * (255 - dcc[5] * m1) / 255);
                        int b2 = (int)(diff * (255 - dcc[6] * m1) / 255);
                        dict["/Mask"] = "[" + r1 + " " + g1 + " " + b1 + " " + r2 + " " + g2 + " " + b2 + "]";
                    }
                    if (dcc.Count == 6)
                    {
                        dict["/Decode"] = "[" + (dcc[0] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[1] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[2] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[3] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[4] * m1).ToString(CultureInfo.InvariantCulture) +
                                " " + (dcc[5] * m1).ToString(CultureInfo.InvariantCulture) + "]";
                    }
                    else
                    {
                        if (dcc[0] < dcc[1])
                        {
                            dict["/Decode"] = "[0 1 0 1 0 1]";
                        }
                        else
                        {
                            dict["/Decode"] = "[1 0 1 0 1 0]";
                        }
                    }
                }
            }
            else
            {
                // The remaining values are the three CCITT modes. The BMP rows are reduced to
                // 1-bit samples in which dark pixels become set bits, and the output is declared
                // as 1-bit DeviceGray.
                int dataOffset = BitConverter.ToInt32(tmp, 0);
                bytes = new byte[ms.Length - dataOffset];
                ms.Position = dataOffset;

                ms.Read(bytes, 0, bytes.Length);
                ms.Close();

                bytes = makeAdobeRawImage1(bytes, w, h);

                dict.Add("/Filter", "/CCITTFaxDecode");
                dict.Add("/ColorSpace", "/DeviceGray");
                dict.Add("/BitsPerComponent", "1");
                // CCITT31D declares K 0, pure one-dimensional coding, with byte-aligned rows; the
                // other two modes declare no byte alignment. Columns and Rows come from the canvas
                // size, which is also what the codec receives.
                if (cmp == PDFImageEncoder.Compression.CCITT31D)
                {
                    dict.Add("/DecodeParms", "<</K 0/Columns " + w + "/Rows " + h + "/EncodedByteAlign true/EndOfBlock false>>");
                    bytes = CCITTCodec.Encode(bytes, 0, w, h);
                }
                else if (cmp == PDFImageEncoder.Compression.CCITT32D)
                {
                    // For mixed coding, K grows with height: it is 1 under 200 rows and 4 from
                    // 200, up to 32 from 1600. Each test overwrites the previous one, so a 700-row
                    // image passes the 200, 300, 400 and 600 thresholds and ends with 12. In PDF,
                    // a positive K allows at most K-1 two-dimensional lines after each
                    // one-dimensional line.
                    int metr = 1;
                    if (h >= 200)
                    {
                        metr = 4;
                    }
                    if (h >= 300)
                    {
                        metr = 6;
                    }
                    if (h >= 400)
                    {
                        metr = 8;
                    }
                    if (h >= 600)
                    {
                        metr = 12;
                    }
                    if (h >= 800)
                    {
                        metr = 16;
                    }
                    if (h >= 1200)
                    {
                        metr = 24;
                    }
                    if (h >= 1600)
                    {
                        metr = 32;
                    }
                    dict.Add("/DecodeParms", "<</K " + metr + "/Columns " + w + "/Rows " + h + "/EndOfLine false/EncodedByteAlign false/EndOfBlock false>>");
                    bytes = CCITTCodec.Encode(bytes, metr, w, h);

                }
                else if (cmp == PDFImageEncoder.Compression.CCITT4)
                {
                    // K -1 selects pure two-dimensional coding, the Group 4 scheme.
                    dict.Add("/DecodeParms", "<</K -1/Columns " + w + "/Rows " + h + "/EndOfLine false/EncodedByteAlign false/EndOfBlock false>>");
                    bytes = CCITTCodec.Encode(bytes, -1, w, h);
                }

                // Counted after CCITT encoding, so it is the size of the fax data.
                dict.Add("/Length", bytes.Length.ToString());

                // A 1-bit image can only key on the values 0 and 1, so a /Mask array holding any
                // other value is removed entirely. For example, [0 0] stays and [0 255] is
                // dropped. Empty tokens from double spaces are skipped.
                if (dict["/Mask"] != null)
                {
                    if (PDFUtils.StartsWith(dict["/Mask"], '['))
                    {
                        string mask = dict["/Mask"];
                        mask = mask.Substring(1, mask.Length - 2).Trim();
                        bool wrong = false;
                        string[] toko = mask.Split(' ');
                        foreach (string s in toko)
                        {
                            if (s == "")
                            {
                                continue;
                            }
                            double mk = double.Parse(s, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                            if (mk != 1 && mk != 0)
                            {
                                wrong = true;
                                break;
                            }
                        }
                        if (wrong)
                        {
                            dict.Remove("/Mask");
                        }
                    }
                }

                // The /Decode array is summed pairwise, first entries and second entries
                // separately, and only the direction is kept: [0 1] when the first-entry sum does
                // not exceed the second, otherwise [1 0]. For an even-length array both sums have
                // the same number of terms, so comparing sums gives the same answer as comparing
                // averages.
                if (dict["/Decode"] != null)
                {
                    string s = dict["/Decode"];
                    string[] sck = s.Substring(1, s.Length - 2).Split(' ');
                    List<double> dcc = new List<double>();
                    foreach (string ss in sck)
                    {
                        if (ss == "")
                        {
                            continue;
                        }
                        try
                        {
                            dcc.Add(double.Parse(ss, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        }
                        catch { }
                    }

                    for (int ii = 2; ii < dcc.Count; ii++)
                    {
                        if (ii % 2 == 0)
                        {
                            dcc[0] = dcc[0] + dcc[ii];
                        }
                        else
                        {
                            dcc[1] = dcc[1] + dcc[ii];
                        }
                    }
                    if (dcc[0] <= dcc[1])
                    {
                        dict["/Decode"] = "[0 1]";
                    }
                    else
                    {
                        dict["/Decode"] = "[1 0]";
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Builds the replacement image object for originalimage. It sets the shared state (size,
        /// oi, the mask flags, possibly a new compression), renders the bitmap on a canvas of the
        /// original size, copies the pass-through keys, and then calls compress. The result is a
        /// new PDFObject made from dict and the encoded bytes.
        /// </summary>
        public PDFObject MakeCompatibleImageObject(PDFObject originalimage, PDFDocument originaldocument)
        {
            originalwidth = originaldocument.findWidth(originalimage.Dictionary);
            originalheight = originaldocument.findHeight(originalimage.Dictionary);
            oi = originalimage;
            od = originaldocument;
            // Scans every image object in the document for a /SMask value that starts with this
            // image's id and ends in R, i.e. a reference to it. A match means the original is some
            // image's soft mask. Compression is then taken from the original's filter name, and
            // unknown names, including DCT and CCITT, fall back to Flate. The loop stops at the
            // first match.
            foreach (PDFObject po in originaldocument.PDFImageObjects)
            {
                if (po.Dictionary["/SMask"] != null)
                {
                    if (po.Dictionary["/SMask"].StartsWith(oi.Id + " "))
                    {
                        if (PDFUtils.EndsWith(po.Dictionary["/SMask"], 'R'))
                        {
                            softmask = true;
                            string filter = originaldocument.findFilter(originalimage.Dictionary);
                            if (filter == null)
                            {
                                compression = PDFImageEncoder.Compression.None;
                                break;
                            }
                            else if (filter.IndexOf("RunLength") > -1)
                            {
                                compression = PDFImageEncoder.Compression.RLE;
                                break;
                            }
                            else if (filter.IndexOf("LZW") > -1)
                            {
                                compression = PDFImageEncoder.Compression.LZW;
                                break;
                            }
                            else if (filter.IndexOf("Flate") > -1)
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                                break;
                            }
                            else if (filter.IndexOf("ASCII85") > -1)
                            {
                                compression = PDFImageEncoder.Compression.ASCII85;
                                break;
                            }
                            else
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                                break;
                            }
                        }
                    }
                }
            }
            // For a color-key /Mask array, DCT is replaced, because lossy coding shifts the exact
            // sample values the key compares against. The replacement follows the original's
            // filter: no filter gives None, CCITTFax gives CCITT4, and unknown names give Flate.
            // Any compression other than DCT is left as chosen.
            if (softmask == false)
            {
                if (originalimage.Dictionary["/Mask"] != null)
                {
                    if (PDFUtils.StartsWith(originalimage.Dictionary["/Mask"], '['))
                    {
                        if (compression == PDFImageEncoder.Compression.DCT)
                        {
                            string filter = originaldocument.findFilter(originalimage.Dictionary);
                            if (filter == null)
                            {
                                compression = PDFImageEncoder.Compression.None;
                            }
                            else if (filter.IndexOf("CCITTFax") > -1)
                            {
                                compression = PDFImageEncoder.Compression.CCITT4;
                            }
                            else if (filter.IndexOf("RunLength") > -1)
                            {
                                compression = PDFImageEncoder.Compression.RLE;
                            }
                            else if (filter.IndexOf("LZW") > -1)
                            {
                                compression = PDFImageEncoder.Compression.LZW;
                            }
                            else if (filter.IndexOf("Flate") > -1)
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                            }
                            else if (filter.IndexOf("ASCII85") > -1)
                            {
                                compression = PDFImageEncoder.Compression.ASCII85;
                            }
                            else
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                            }
                        }
                    }
                }
            }
            // An original whose /ImageMask starts with true is marked as an image mask. DCT is
            // replaced the same way, because compress's DCT path always writes 8-bit DeviceRGB
            // rather than 1-bit samples.
            if (originalimage.Dictionary["/ImageMask"] != null)
            {
                if (PDFUtils.StartsWith(originalimage.Dictionary["/ImageMask"], "true"))
                {
                    imagemask = true;
                    if (compression == PDFImageEncoder.Compression.DCT)
                    {
                        string filter = originaldocument.findFilter(originalimage.Dictionary);
                        if (filter == null)
                        {
                            compression = PDFImageEncoder.Compression.None;
                        }
                        else if (filter.IndexOf("CCITTFax") > -1)
                        {
                            compression = PDFImageEncoder.Compression.CCITT4;
                        }
                        else if (filter.IndexOf("RunLength") > -1)
                        {
                            compression = PDFImageEncoder.Compression.RLE;
                        }
                        else if (filter.IndexOf("LZW") > -1)
                        {
                            compression = PDFImageEncoder.Compression.LZW;
                        }
                        else if (filter.IndexOf("Flate") > -1)
                        {
                            compression = PDFImageEncoder.Compression.Flate;
                        }
                        else if (filter.IndexOf("ASCII85") > -1)
                        {
                            compression = PDFImageEncoder.Compression.ASCII85;
                        }
                        else
                        {
                            compression = PDFImageEncoder.Compression.Flate;
                        }
                    }
                }
            }

            // The canvas is always 24-bit RGB at the original size, so the BMP has 3 bytes per
            // pixel, which is the layout compress's row converters assume.
            MemoryStream ms = new MemoryStream();
            Bitmap temp = new Bitmap(originalwidth, originalheight, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(temp))
            {
                g.Clear(canvascolor);
                PDFUtils.SetupGraphicsHighQuality(g);
                // Unscaled drawing centers the bitmap and clamps negative offsets to 0. A bitmap
                // larger than the canvas is therefore cut off at the right and bottom instead of
                // being centered.
                if (autofit == false)
                {
                    int x = (originalwidth - image.Width) / 2;
                    x = x < 0 ? 0 : x;
                    int y = (originalheight - image.Height) / 2;
                    y = y < 0 ? 0 : y;
                    g.DrawImageUnscaled(image, x, y, temp.Width, temp.Height);
                }
                else
                {
                    if (keepaspectratio == false)
                    {
                        // Stretching fills the whole canvas and changes the aspect ratio whenever
                        // the two shapes differ.
                        g.DrawImage(image, 0, 0, temp.Width, temp.Height);
                    }
                    else
                    {
                        if (image != null)
                        {
                            // The smaller ratio keeps the whole bitmap inside the canvas. For a
                            // 200x100 canvas and a 400x400 bitmap, d1 = min(0.25, 0.5) = 0.25, so
                            // the bitmap is drawn 100x100 at x = 50, y = 0, leaving canvas-colored
                            // bars at the left and right.
                            double d1 = Math.Min((double)originalheight / (double)image.Height, (double)originalwidth / (double)image.Width);
                            int neww1 = (int)(image.Width * d1);
                            int newh1 = (int)(image.Height * d1);
                            int x = (temp.Width - neww1) / 2;
                            int y = (temp.Height - newh1) / 2;

                            g.DrawImage(image, x, y, neww1, newh1);
                        }
                    }
                }
                // The message is sized in pixels at a twentieth of the canvas width, but at least
                // 16: 20 px on a 400-px canvas, 16 px on a 200-px one. Image masks get white text,
                // because compress sets mask bits for light pixels; other images get red text.
                if (message != "")
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    if (imagemask)
                    {
                        g.DrawString(message, new System.Drawing.Font("Microsoft Sans Serif", Math.Max((float)(temp.Width) / 20, 16), GraphicsUnit.Pixel), Brushes.White, new RectangleF(0, 0, (float)temp.Width, (float)temp.Height), format);
                    }
                    else
                    {
                        g.DrawString(message, new System.Drawing.Font("Microsoft Sans Serif", Math.Max((float)(temp.Width) / 20, 16), GraphicsUnit.Pixel), Brushes.Red, new RectangleF(0, 0, (float)temp.Width, (float)temp.Height), format);
                    }
                }
            }
            // Saved as BMP so compress can find the pixel data through the header offset. The keys
            // below are added before compress so it can rewrite /Mask and /Decode in place.
            temp.Save(ms, ImageFormat.Bmp);
            // Entries that do not depend on the sample format are copied unchanged when present.
            // /Width, /Height, /ColorSpace, /BitsPerComponent, /Filter and /Length are always
            // produced afresh.
            if (originalimage.Dictionary["/Name"] != null)
            {
                dict.Add("/Name", originalimage.Dictionary["/Name"]);
            }
            if (originalimage.Dictionary["/ImageMask"] != null)
            {
                dict.Add("/ImageMask", originalimage.Dictionary["/ImageMask"]);
            }
            if (originalimage.Dictionary["/Mask"] != null)
            {
                dict.Add("/Mask", originalimage.Dictionary["/Mask"]);
            }
            if (originalimage.Dictionary["/SMask"] != null)
            {
                dict.Add("/SMask", originalimage.Dictionary["/SMask"]);
            }
            if (originalimage.Dictionary["/Intent"] != null)
            {
                dict.Add("/Intent", originalimage.Dictionary["/Intent"]);
            }
            if (originalimage.Dictionary["/Interpolate"] != null)
            {
                dict.Add("/Interpolate", originalimage.Dictionary["/Interpolate"]);
            }
            if (originalimage.Dictionary["/Alternates"] != null)
            {
                dict.Add("/Alternates", originalimage.Dictionary["/Alternates"]);
            }
            if (originalimage.Dictionary["/StructParent"] != null)
            {
                dict.Add("/StructParent", originalimage.Dictionary["/StructParent"]);
            }
            if (originalimage.Dictionary["/ID"] != null)
            {
                dict.Add("/ID", originalimage.Dictionary["/ID"]);
            }
            if (originalimage.Dictionary["/OPI"] != null)
            {
                dict.Add("/OPI", originalimage.Dictionary["/OPI"]);
            }
            if (originalimage.Dictionary["/OC"] != null)
            {
                dict.Add("/OC", originalimage.Dictionary["/OC"]);
            }
            if (originalimage.Dictionary["/Metadata"] != null)
            {
                dict.Add("/Metadata", originalimage.Dictionary["/Metadata"]);
            }
            if (originalimage.Dictionary["/Matte"] != null)
            {
                dict.Add("/Matte", originalimage.Dictionary["/Matte"]);
            }
            // /Decode is carried over only for Flate, so on this path compress rewrites /Decode
            // only when the output is Flate.
            if (originalimage.Dictionary["/Decode"] != null)
            {
                if (compression == Compression.Flate)
                {
                    dict.Add("/Decode", originalimage.Dictionary["/Decode"]);
                }
            }
            // compress gets the canvas size, which matches the BMP in ms. /Height and /Width are
            // added after it returns, and then the canvas is released.
            byte[] bt = compress(ref ms, temp.Width, temp.Height);
            dict.Add("/Height", temp.Height.ToString());
            dict.Add("/Width", temp.Width.ToString());
            PDFUtils.DisposeBitmap(ref temp);
            return new PDFObject(0, 0, dict, bt);
        }

        /// <summary>
        /// Same setup and dictionary handling as MakeCompatibleImageObject, but the pixels come
        /// from a new newWidth by newHeight bitmap that is saved without any drawing. The member
        /// bitmap, autofit, keepaspectratio and message play no part here. The output takes the new
        /// size even though originalwidth and originalheight are still read.
        /// </summary>
        public PDFObject MakeCompatibleDummyImageObject(PDFObject originalimage, PDFDocument originaldocument, int newWidth, int newHeight)
        {
            originalwidth = originaldocument.findWidth(originalimage.Dictionary);
            originalheight = originaldocument.findHeight(originalimage.Dictionary);
            oi = originalimage;
            od = originaldocument;
            foreach (PDFObject po in originaldocument.PDFImageObjects)
            {
                if (po.Dictionary["/SMask"] != null)
                {
                    if (po.Dictionary["/SMask"].StartsWith(oi.Id + " "))
                    {
                        if (PDFUtils.EndsWith(po.Dictionary["/SMask"], 'R'))
                        {
                            softmask = true;
                            string filter = originaldocument.findFilter(originalimage.Dictionary);
                            if (filter == null)
                            {
                                compression = PDFImageEncoder.Compression.None;
                                break;
                            }
                            else if (filter.IndexOf("RunLength") > -1)
                            {
                                compression = PDFImageEncoder.Compression.RLE;
                                break;
                            }
                            else if (filter.IndexOf("LZW") > -1)
                            {
                                compression = PDFImageEncoder.Compression.LZW;
                                break;
                            }
                            else if (filter.IndexOf("Flate") > -1)
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                                break;
                            }
                            else if (filter.IndexOf("ASCII85") > -1)
                            {
                                compression = PDFImageEncoder.Compression.ASCII85;
                                break;
                            }
                            else
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                                break;
                            }
                        }
                    }
                }
            }
            if (softmask == false)
            {
                if (originalimage.Dictionary["/Mask"] != null)
                {
                    if (PDFUtils.StartsWith(originalimage.Dictionary["/Mask"], '['))
                    {
                        if (compression == PDFImageEncoder.Compression.DCT)
                        {
                            string filter = originaldocument.findFilter(originalimage.Dictionary);
                            if (filter == null)
                            {
                                compression = PDFImageEncoder.Compression.None;
                            }
                            else if (filter.IndexOf("CCITTFax") > -1)
                            {
                                compression = PDFImageEncoder.Compression.CCITT4;
                            }
                            else if (filter.IndexOf("RunLength") > -1)
                            {
                                compression = PDFImageEncoder.Compression.RLE;
                            }
                            else if (filter.IndexOf("LZW") > -1)
                            {
                                compression = PDFImageEncoder.Compression.LZW;
                            }
                            else if (filter.IndexOf("Flate") > -1)
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                            }
                            else if (filter.IndexOf("ASCII85") > -1)
                            {
                                compression = PDFImageEncoder.Compression.ASCII85;
                            }
                            else
                            {
                                compression = PDFImageEncoder.Compression.Flate;
                            }
                        }
                    }
                }
            }
            if (originalimage.Dictionary["/ImageMask"] != null)
            {
                if (PDFUtils.StartsWith(originalimage.Dictionary["/ImageMask"], "true"))
                {
                    imagemask = true;
                    if (compression == PDFImageEncoder.Compression.DCT)
                    {
                        string filter = originaldocument.findFilter(originalimage.Dictionary);
                        if (filter == null)
                        {
                            compression = PDFImageEncoder.Compression.None;
                        }
                        else if (filter.IndexOf("CCITTFax") > -1)
                        {
                            compression = PDFImageEncoder.Compression.CCITT4;
                        }
                        else if (filter.IndexOf("RunLength") > -1)
                        {
                            compression = PDFImageEncoder.Compression.RLE;
                        }
                        else if (filter.IndexOf("LZW") > -1)
                        {
                            compression = PDFImageEncoder.Compression.LZW;
                        }
                        else if (filter.IndexOf("Flate") > -1)
                        {
                            compression = PDFImageEncoder.Compression.Flate;
                        }
                        else if (filter.IndexOf("ASCII85") > -1)
                        {
                            compression = PDFImageEncoder.Compression.ASCII85;
                        }
                        else
                        {
                            compression = PDFImageEncoder.Compression.Flate;
                        }
                    }
                }
            }
            MemoryStream ms = new MemoryStream();
            Bitmap temp = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
            // The undrawn canvas is saved as BMP so compress sees the same header and 24-bit row
            // layout as on the normal path.
            temp.Save(ms, ImageFormat.Bmp);
            if (originalimage.Dictionary["/Name"] != null)
            {
                dict.Add("/Name", originalimage.Dictionary["/Name"]);
            }
            if (originalimage.Dictionary["/ImageMask"] != null)
            {
                dict.Add("/ImageMask", originalimage.Dictionary["/ImageMask"]);
            }
            if (originalimage.Dictionary["/Mask"] != null)
            {
                dict.Add("/Mask", originalimage.Dictionary["/Mask"]);
            }
            if (originalimage.Dictionary["/SMask"] != null)
            {
                dict.Add("/SMask", originalimage.Dictionary["/SMask"]);
            }
            if (originalimage.Dictionary["/Intent"] != null)
            {
                dict.Add("/Intent", originalimage.Dictionary["/Intent"]);
            }
            if (originalimage.Dictionary["/Interpolate"] != null)
            {
                dict.Add("/Interpolate", originalimage.Dictionary["/Interpolate"]);
            }
            if (originalimage.Dictionary["/Alternates"] != null)
            {
                dict.Add("/Alternates", originalimage.Dictionary["/Alternates"]);
            }
            if (originalimage.Dictionary["/StructParent"] != null)
            {
                dict.Add("/StructParent", originalimage.Dictionary["/StructParent"]);
            }
            if (originalimage.Dictionary["/ID"] != null)
            {
                dict.Add("/ID", originalimage.Dictionary["/ID"]);
            }
            if (originalimage.Dictionary["/OPI"] != null)
            {
                dict.Add("/OPI", originalimage.Dictionary["/OPI"]);
            }
            if (originalimage.Dictionary["/OC"] != null)
            {
                dict.Add("/OC", originalimage.Dictionary["/OC"]);
            }
            if (originalimage.Dictionary["/Metadata"] != null)
            {
                dict.Add("/Metadata", originalimage.Dictionary["/Metadata"]);
            }
            if (originalimage.Dictionary["/Matte"] != null)
            {
                dict.Add("/Matte", originalimage.Dictionary["/Matte"]);
            }
            // Unlike the normal path, /Decode is copied whatever the compression, so compress
            // rewrites it in every mode here.
            if (originalimage.Dictionary["/Decode"] != null)
            {
                dict.Add("/Decode", originalimage.Dictionary["/Decode"]);
            }
            // compress gets the new size, so the dictionary declares newWidth and newHeight rather
            // than the original's dimensions.
            byte[] bt = compress(ref ms, temp.Width, temp.Height);
            dict.Add("/Height", temp.Height.ToString());
            dict.Add("/Width", temp.Width.ToString());
            PDFUtils.DisposeBitmap(ref temp);
            return new PDFObject(0, 0, dict, bt);
        }

        /// <summary>
        /// Converts bottom-up 24-bit BMP rows to top-down 8-bit gray, one byte per pixel with no
        /// row padding. For w = 5 the input stride is 16 bytes and each output row is 5 bytes.
        /// </summary>
        private byte[] makeAdobeRawImageSoftMask(byte[] bin, int w, int h)
        {
            int bppin = 24;
            int bppout = 8;
            // Bits needed to reach the next 32-bit boundary. When a row already ends on a boundary
            // this is set to 0, not 32.
            int zeroBitsIn = 32 - (w * bppin) % 32;
            if (zeroBitsIn == 32)
            {
                zeroBitsIn = 0;
            }
            int padwin = (w * bppin + zeroBitsIn) / 8;
            // 8*w is always a whole number of bytes, so zeroBits always drops to 0 and padw equals
            // w.
            int zeroBits = 8 - (bppout * w) % 8;
            if (zeroBits == 8)
            {
                zeroBits = 0;
            }
            int padw = (w * bppout + zeroBits) / 8;
            int sizeout = padw * h;
            byte[] temp = new byte[sizeout];
            int bufIndexIn = 0;
            // Output is filled from the last row upward, because BMP stores the bottom row first
            // and PDF samples start at the top.
            int bufIndexOut = temp.Length - padw;
            int wvim = w * 3;
            int iplus = 0;
            for (int j = 0; j < h; j++)
            {
                iplus = 0;
                // wvim = 3*w covers the pixel bytes of one row. The padding bytes up to padwin are
                // never read.
                for (int i = bufIndexIn; i < bufIndexIn + wvim; i = i + 3)
                {
                    // Pixels come in B, G, R order, so the weights 0.114, 0.587 and 0.299 apply to
                    // blue, green and red. Pure white gives 255, pure red (0, 0, 255) gives 76.
                    temp[bufIndexOut + iplus] = (byte)(0.114 * bin[i] + 0.587 * bin[i + 1] + 0.299 * bin[i + 2]);
                    iplus++;
                }
                bufIndexIn += padwin;
                bufIndexOut -= padw;
            }

            return temp;
        }

        /// <summary>
        /// Packs each pixel into one bit, most significant bit first, and sets the bit when gray
        /// luminance is above 127. Output rows are w/8 bytes rounded up; for w = 10, zeroBits is 6
        /// and padw is 2, and the last 6 bits of each row stay 0.
        /// </summary>
        private byte[] makeAdobeRawImageMask(byte[] bin, int w, int h)
        {
            int bppin = 24;
            int bppout = 1;
            int zeroBitsIn = 32 - (w * bppin) % 32;
            if (zeroBitsIn == 32)
            {
                zeroBitsIn = 0;
            }
            int padwin = (w * bppin + zeroBitsIn) / 8;
            int zeroBits = 8 - (bppout * w) % 8;
            if (zeroBits == 8)
            {
                zeroBits = 0;
            }
            int padw = (w * bppout + zeroBits) / 8;
            int sizeout = padw * h;
            byte[] temp = new byte[sizeout];
            int bufIndexIn = 0;
            int bufIndexOut = temp.Length - padw;
            byte[] line = new byte[padw];
            int zeroBitCountnow = 0;
            int fillbytenow = 0;
            int wvim = w * 3;
            byte b = 0;

            for (int j = 0; j < h; j++)
            {
                // line is cleared for each row so bits set in the previous row never leak into
                // this row or its padding bits.
                Array.Clear(line, 0, line.Length);
                zeroBitCountnow = 0;
                fillbytenow = 0;
                for (int i = bufIndexIn; i < bufIndexIn + wvim; i = i + 3)
                {

                    b = (byte)(0.114 * bin[i] + 0.587 * bin[i + 1] + 0.299 * bin[i + 2]);
                    if (b > 127)
                    {
                        // Additive operators bind tighter than shifts in C#, so this is 1 << (7 -
                        // zeroBitCountnow). The first pixel of each byte lands in bit 7 and the
                        // eighth in bit 0.
                        line[fillbytenow] |= (byte)(1 << 7 - zeroBitCountnow);
                    }
                    zeroBitCountnow++;
                    if (zeroBitCountnow == 8)
                    {
                        zeroBitCountnow = 0;
                        fillbytenow++;
                    }
                }

                // Each finished row is copied whole, padding included, into its top-down position.
                Array.Copy(line, 0, temp, bufIndexOut, padw);
                bufIndexIn += padwin;
                bufIndexOut -= padw;
            }

            return temp;
        }

        /// <summary>
        /// Same packing as makeAdobeRawImageMask with the opposite test: a bit is set for dark
        /// pixels, luminance below 128. Pure black becomes 1 and pure white 0. Only the CCITT path
        /// calls it.
        /// </summary>
        private byte[] makeAdobeRawImage1(byte[] bin, int w, int h)
        {
            int bppin = 24;
            int bppout = 1;
            int zeroBitsIn = 32 - (w * bppin) % 32;
            if (zeroBitsIn == 32)
            {
                zeroBitsIn = 0;
            }
            int padwin = (w * bppin + zeroBitsIn) / 8;
            int zeroBits = 8 - (bppout * w) % 8;
            if (zeroBits == 8)
            {
                zeroBits = 0;
            }
            int padw = (w * bppout + zeroBits) / 8;
            int sizeout = padw * h;
            byte[] temp = new byte[sizeout];
            int bufIndexIn = 0;
            int bufIndexOut = temp.Length - padw;
            byte[] line = new byte[padw];
            int zeroBitCountnow = 0;
            int fillbytenow = 0;
            int wvim = w * 3;
            byte b = 0;

            for (int j = 0; j < h; j++)
            {
                Array.Clear(line, 0, line.Length);
                zeroBitCountnow = 0;
                fillbytenow = 0;
                for (int i = bufIndexIn; i < bufIndexIn + wvim; i = i + 3)
                {

                    b = (byte)(0.114 * bin[i] + 0.587 * bin[i + 1] + 0.299 * bin[i + 2]);
                    if (b < 128)
                    {
                        line[fillbytenow] |= (byte)(1 << 7 - zeroBitCountnow);
                    }
                    zeroBitCountnow++;
                    if (zeroBitCountnow == 8)
                    {
                        zeroBitCountnow = 0;
                        fillbytenow++;
                    }
                }

                Array.Copy(line, 0, temp, bufIndexOut, padw);
                bufIndexIn += padwin;
                bufIndexOut -= padw;
            }

            return temp;
        }

        /// <summary>
        /// Copies each bottom-up BMP row of 3*w bytes to its top-down place and swaps the first and
        /// third byte of each pixel, turning B, G, R into R, G, B. For w = 5, each 16-byte input
        /// row yields a 15-byte output row.
        /// </summary>
        private byte[] makeAdobeRawImage24(byte[] bin, int w, int h)
        {
            int bppin = 24;

            int zeroBitsIn = 32 - (w * bppin) % 32;
            if (zeroBitsIn == 32)
            {
                zeroBitsIn = 0;
            }
            int padwin = (w * bppin + zeroBitsIn) / 8;

            // 24*w is always a multiple of 8, so zeroBits always becomes 0 and padw is exactly
            // 3*w.
            int zeroBits = 8 - bppin * w % 8;
            if (zeroBits == 8)
            {
                zeroBits = 0;
            }
            int padw = (w * bppin + zeroBits) / 8;

            int sizeout = padw * h;
            byte[] temp = new byte[sizeout];
            int bufIndexIn = 0;
            int bufIndexOut = temp.Length - padw;
            byte b = 0;
            int k = 0;
            while (k < h)
            {
                // Only padw bytes are copied. Advancing bufIndexIn by padwin skips the input's
                // four-byte padding.
                Array.Copy(bin, bufIndexIn, temp, bufIndexOut, padw);
                // Steps one pixel at a time. padw is a multiple of 3, so i + 2 stays inside the
                // row.
                for (int i = bufIndexOut; i < bufIndexOut + padw; i = i + 3)
                {
                    b = temp[i];
                    temp[i] = temp[i + 2];
                    temp[i + 2] = b;
                }
                bufIndexIn += padwin;
                bufIndexOut -= padw;
                k++;
            }

            return temp;
        }

        /// <summary>
        /// Linear search over the installed GDI+ encoders by format GUID. Returns the first match,
        /// or null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(ImageFormat imageFormat)
        {
            ImageCodecInfo[] array = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo t in array)
            {
                if (t.FormatID == imageFormat.Guid)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Hands the constructor's bitmap to PDFUtils.DisposeBitmap. MakeCompatibleImageObject
        /// draws from that bitmap, so any make call must come before Dispose.
        /// </summary>
        public void Dispose()
        {
            PDFUtils.DisposeBitmap(ref image);
        }
    }
}
