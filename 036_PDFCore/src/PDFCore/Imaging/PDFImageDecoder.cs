using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using PDFCore.Rendering;
using PDFCore.Utils;

namespace PDFCore.Imaging
{
    /// <summary>
    /// Turns an image XObject (or inline image) into a bitmap: the stream is decoded by
    /// PDFObjectDecoder, DCT data is read by GDI+, other samples are converted from their colour
    /// space (gray, RGB, CMYK, indexed, separation) and /Decode. DoMasks applies /SMask and /Mask.
    /// </summary>
    internal static class PDFImageDecoder
    {
        public static Bitmap ImageDecode(PDFObject o, PDFDocument doc)
        {
            byte[] data = PDFObjectDecoder.ByteDecoder(o, doc);
            if (data == null || data.Length == 0)
                return null;
            string filter = doc.findFilter(o.Dictionary) ?? "";
            if (filter.IndexOf("DCT", StringComparison.Ordinal) > -1 || filter.IndexOf("JPX", StringComparison.Ordinal) > -1)
            {
                MemoryStream ms = new MemoryStream(data);
                Bitmap jpeg = new Bitmap(Image.FromStream(ms));
                return PDFObjectDecoder.IsCMYK(jpeg) ? PDFObjectDecoder.ConvertCMYK(jpeg) : jpeg;
            }

            int width = doc.findWidth(o.Dictionary);
            int height = doc.findHeight(o.Dictionary);
            if (width <= 0 || height <= 0)
                return null;
            bool isMask = o.Dictionary["/ImageMask"] == "true" || o.Dictionary["/IM"] == "true";
            int bpc = isMask ? 1 : o.Dictionary.BitsPerComponent;
            if (bpc <= 0)
                bpc = 8;
            if (filter.IndexOf("CCITT", StringComparison.Ordinal) > -1 || filter.IndexOf("CCF", StringComparison.Ordinal) > -1 || filter.IndexOf("JBIG2", StringComparison.Ordinal) > -1)
                bpc = 1;

            string colorSpace = isMask ? "/DeviceGray" : doc.findColorSpace(ref o);
            byte[] palette = null;
            int components = 1;
            PDFSeparationColorspace separation = null;
            string baseSpace = colorSpace;
            if (colorSpace.StartsWith("[/Indexed", StringComparison.Ordinal) || colorSpace.StartsWith("/Indexed", StringComparison.Ordinal))
            {
                string[] parts = colorSpace.Trim('[', ']', ' ').Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                baseSpace = parts.Length > 1 ? parts[1] : "/DeviceRGB";
                string rest = parts.Length > 2 ? parts[2] : "";
                int lt = rest.IndexOf('<');
                palette = lt > -1 ? PDFUtils.HexToBytes(rest.Substring(lt + 1, Math.Max(0, rest.IndexOf('>', lt) - lt - 1))) : new byte[0];
            }
            else if (colorSpace.StartsWith("/Separation", StringComparison.Ordinal) || colorSpace.StartsWith("[/Separation", StringComparison.Ordinal))
                separation = new PDFSeparationColorspace(colorSpace, doc);
            int baseComponents = baseSpace.IndexOf("CMYK", StringComparison.Ordinal) > -1 ? 4 : baseSpace.IndexOf("RGB", StringComparison.Ordinal) > -1 || baseSpace.IndexOf("Lab", StringComparison.Ordinal) > -1 ? 3 : 1;
            if (palette == null)
                components = baseComponents;

            double[] decode = null;
            if (o.Dictionary["/Decode"] != null || o.Dictionary["/D"] != null)
                decode = PDFUtils.PDFArrayToDoubleArray(o.Dictionary["/Decode"] ?? o.Dictionary["/D"]);
            bool invert = decode != null && decode.Length >= 2 && decode[0] > decode[1];
            if (isMask)
                invert = !invert;

            int rowBits = width * components * bpc;
            int rowBytes = (rowBits + 7) / 8;
            int max = (1 << Math.Min(bpc, 16)) - 1;
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[bd.Stride * height];
            int[] sample = new int[Math.Max(components, 4)];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * rowBytes;
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < components; c++)
                    {
                        int bit = (x * components + c) * bpc;
                        int value = ReadBits(data, rowStart, bit, bpc);
                        if (invert)
                            value = max - value;
                        sample[c] = value;
                    }
                    byte r, g, b, a = 255;
                    if (palette != null)
                    {
                        int index = sample[0] * baseComponents;
                        ToRgb(palette, index, baseComponents, 255, out r, out g, out b);
                    }
                    else if (separation != null)
                    {
                        int[] rgb = separation.getSample(sample[0] / (double)max);
                        r = (byte)rgb[0]; g = (byte)rgb[Math.Min(1, rgb.Length - 1)]; b = (byte)rgb[Math.Min(2, rgb.Length - 1)];
                    }
                    else
                    {
                        byte[] scaled = new byte[components];
                        for (int c = 0; c < components; c++)
                            scaled[c] = (byte)(sample[c] * 255 / max);
                        ToRgb(scaled, 0, components, 255, out r, out g, out b);
                    }
                    if (isMask)
                    {
                        // an image mask paints where the sample is 0, in the fill colour (black here)
                        a = r == 0 ? (byte)255 : (byte)0;
                        r = g = b = 0;
                    }
                    int p = y * bd.Stride + x * 4;
                    pixels[p] = b;
                    pixels[p + 1] = g;
                    pixels[p + 2] = r;
                    pixels[p + 3] = a;
                }
            }
            Marshal.Copy(pixels, 0, bd.Scan0, pixels.Length);
            bmp.UnlockBits(bd);
            return bmp;
        }

        private static int ReadBits(byte[] data, int rowStart, int bit, int bpc)
        {
            if (bpc == 8)
            {
                int i = rowStart + bit / 8;
                return i < data.Length ? data[i] : 0;
            }
            if (bpc == 16)
            {
                int i = rowStart + bit / 8;
                return i + 1 < data.Length ? (data[i] << 8) | data[i + 1] : 0;
            }
            int value = 0;
            for (int k = 0; k < bpc; k++, bit++)
            {
                int i = rowStart + bit / 8;
                int v = i < data.Length ? (data[i] >> (7 - (bit & 7))) & 1 : 0;
                value = (value << 1) | v;
            }
            return value;
        }

        private static void ToRgb(byte[] s, int i, int components, int max, out byte r, out byte g, out byte b)
        {
            Func<int, byte> at = k => i + k < s.Length ? s[i + k] : (byte)0;
            if (components == 4)
            {
                int k = at(3);
                r = (byte)((255 - at(0)) * (255 - k) / 255);
                g = (byte)((255 - at(1)) * (255 - k) / 255);
                b = (byte)((255 - at(2)) * (255 - k) / 255);
            }
            else if (components == 3)
            {
                r = at(0); g = at(1); b = at(2);
            }
            else
            {
                r = g = b = at(0);
            }
        }

        /// <summary>
        /// Applies the soft mask (/SMask, its gray values become alpha) or the mask (/Mask: a
        /// stencil image, or colour-key ranges) of an image to its bitmap.
        /// </summary>
        public static void DoMasks(PDFDictionary dict, PDFDocument doc, ref Bitmap bitmap, PDFRenderingSnapshot snap)
        {
            if (bitmap == null || dict == null)
                return;
            string smask = dict["/SMask"];
            string mask = dict["/Mask"];
            if (smask != null && PDFUtils.getObjectID(smask) > 0)
            {
                Bitmap alpha = ImageDecode(doc.getObjectFromID(PDFUtils.getObjectID(smask)), doc);
                ApplyAlpha(ref bitmap, alpha, false);
            }
            else if (mask != null && PDFUtils.StartsWith(mask.Trim(), '['))
            {
                int[] ranges = PDFUtils.PDFArrayToIntArray(mask);
                Bitmap32 image = null;
                using (image = new Bitmap32(ConvertTo32(ref bitmap)))
                {
                    for (int y = 0; y < bitmap.Height; y++)
                        for (int x = 0; x < bitmap.Width; x++)
                        {
                            image.SetXY(x, y);
                            if (ranges.Length >= 2 && InRange(image.R, ranges, 0) && (ranges.Length < 6 || (InRange(image.G, ranges, 2) && InRange(image.B, ranges, 4))))
                                image.A = 0;
                        }
                }
            }
            else if (mask != null && PDFUtils.getObjectID(mask) > 0)
            {
                Bitmap stencil = ImageDecode(doc.getObjectFromID(PDFUtils.getObjectID(mask)), doc);
                ApplyAlpha(ref bitmap, stencil, true);
            }
        }

        private static bool InRange(int value, int[] ranges, int i)
        {
            return value >= ranges[i] && value <= ranges[i + 1];
        }

        private static Bitmap ConvertTo32(ref Bitmap bitmap)
        {
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                Bitmap converted = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(converted))
                    g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                PDFUtils.DisposeBitmap(ref bitmap);
                bitmap = converted;
            }
            return bitmap;
        }

        private static void ApplyAlpha(ref Bitmap bitmap, Bitmap alpha, bool stencil)
        {
            if (alpha == null)
                return;
            ConvertTo32(ref bitmap);
            Bitmap scaled = alpha;
            if (alpha.Width != bitmap.Width || alpha.Height != bitmap.Height)
            {
                scaled = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(scaled))
                    g.DrawImage(alpha, 0, 0, bitmap.Width, bitmap.Height);
            }
            using (Bitmap32 target = new Bitmap32(bitmap))
            using (Bitmap32 source = new Bitmap32(scaled))
            {
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        target.SetXY(x, y);
                        source.SetXY(x, y);
                        target.A = stencil ? source.A : source.R;
                    }
            }
            if (scaled != alpha)
                scaled.Dispose();
            alpha.Dispose();
        }
    }
}
