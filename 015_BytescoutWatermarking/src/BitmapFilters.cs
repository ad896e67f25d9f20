/*
 * Converts and filters System.Drawing bitmaps. It can reduce an image to a quantized 8-bit
 * palette, convert it to 8-bit grayscale, ordered-dither it to 1 bit per pixel, or apply 3x3
 * convolution kernels. The format-changing methods take the bitmap by ref. Each builds a new
 * bitmap of the same size and resolution, disposes the old one and swaps the caller's reference.
 * OrderedDither runs ToGrayscale first so it can read exactly one gray byte per pixel.
 * ApplySharpen fills a ConvolutionKernel for ApplyKernel, which writes into the given bitmap while
 * reading from a clone, so earlier writes never feed later neighbourhoods.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;

internal static unsafe partial class BitmapFilters
{
    #region Quantize
    /// <summary>
    /// Recreate the image in the PixelFormat.Format8bppIndexed pixel format with a quantized palette
    /// </summary>
    public unsafe static void Quantize(ref Bitmap bitmap, System.Drawing.Color inverted)
    {
        // Resolution is captured before the source is disposed and is restored on the new bitmap
        // at the end.
        float horRes = bitmap.HorizontalResolution;
        float verRes = bitmap.VerticalResolution;

        Bitmap monoBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);

        // Pixels are stored tightly packed as R, G, B triples, row after row, with no stride
        // padding.
        byte[] rawData = new byte[bitmap.Width * bitmap.Height * 3];

        // get the points first
        for (int y=0;y<bitmap.Height;y++)
        {
            for (int x=0; x<bitmap.Width; x++)
            {
                // For a 4-pixel-wide image, pixel (x=2, y=1) lands at offset 1*4*3 + 2*3 = 18.
                System.Drawing.Color pixelColor = bitmap.GetPixel(x, y);

                // save it to the rawData
                rawData[y * bitmap.Width * 3 + x * 3] = pixelColor.R;
                rawData[y * bitmap.Width * 3 + x * 3 + 1] = pixelColor.G;
                rawData[y * bitmap.Width * 3 + x * 3 + 2] = pixelColor.B;
            }
        }


        int rawDataLength = rawData.Length;
        int byteColorCount = rawDataLength / 3;
        byte[] indexes = new byte[byteColorCount];

        bool[] colorUsed = new bool[256];

        int invertedIndex = -1;

        // build the reduced palette
        PaletteQuantizer quantizer = new PaletteQuantizer(rawData, rawDataLength, 10);
        // The returned table holds RGB triples, one per palette index. The palette loop below
        // reads n*3 through n*3+2 for every entry of an 8bpp palette, so the table must cover all
        // of them.
        byte[] quantizedData = quantizer.BuildColorTable();

        Array.Clear(colorUsed, 0, colorUsed.Length);

        // quantize everything
        int i = 0;
        int srcIndex = 0;

        for (i = 0; i < byteColorCount; i++)
        {
            // C# evaluates arguments left to right, so the three post-increments consume one
            // pixel's R, G and B in order and leave srcIndex on the next pixel.
            int index = quantizer.SearchNearestIndex((int)rawData[srcIndex++] & 0xff, (int)rawData[srcIndex++] & 0xff, (int)rawData[srcIndex++] & 0xff);

            colorUsed[index] = true;
            indexes[i] = (byte)index;
        }

        // When a colour is supplied, its nearest palette index becomes the one transparent entry;
        // passing Color.Empty keeps every entry opaque.
        if (inverted != System.Drawing.Color.Empty)
        {
            invertedIndex = quantizer.SearchNearestIndex(inverted.R, inverted.G, inverted.B);
        }

        // release raw data
        rawData = null;

        // create the color palette
        Bitmap tmpBitmap = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
        // ColorPalette has no public constructor, so a throwaway 8bpp bitmap supplies an instance
        // of the right size.
        ColorPalette palette = tmpBitmap.Palette;
        tmpBitmap.Dispose();

        for (int n=0; n<palette.Entries.Length; n++)
        {
            // If invertedIndex is 5, entry 5 gets alpha 0 and every other entry gets alpha 255;
            // with -1, no entry matches.
            palette.Entries[n] = System.Drawing.Color.FromArgb(n == invertedIndex ? 0 : 255, quantizedData[n*3+0], quantizedData[n*3+1], quantizedData[n*3+2]);
        }

        // Bitmap.Palette returns a copy, so the edited palette only takes effect once it is
        // assigned back.
        monoBitmap.Palette = palette;


        BitmapData bitmapData = monoBitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
        long scan0 = bitmapData.Scan0.ToInt64();

        for (int j = 0; j < bitmap.Height; j++)
        {
            // Locked rows are Stride bytes apart (padded), while indexes has exactly Width bytes
            // per row. With width 10 and stride 12, row j is copied from offset 10j to offset 12j.
            IntPtr pointer = new IntPtr(scan0 + Convert.ToInt32(j * bitmapData.Stride));
            Marshal.Copy(indexes, j * bitmap.Width, pointer, bitmap.Width);
        }

        monoBitmap.UnlockBits(bitmapData);

        monoBitmap.SetResolution(horRes, verRes);

        // dispose of the old bitmap
        bitmap.Dispose();

        // use new bitmap
        bitmap = monoBitmap;
    }

    /// <summary>
    /// Linear scan over RGB triples by squared Euclidean distance, restricted to indices flagged in
    /// colorUsedMap. The strict less-than keeps the lowest index on ties, and 0 is returned when no
    /// index is flagged.
    /// </summary>
    private static int ClosestColorIndex(byte[] quantizedData, bool[] colorUsedMap, System.Drawing.Color sourceColor)
    {
        byte sR = sourceColor.R;
        byte sG = sourceColor.G;
        byte sB = sourceColor.B;

        // Starts above the largest possible distance, 3*255*255 = 195075, so the first flagged
        // entry always replaces it.
        int minDistance = 0x1000000;
        int closestColorIndex = 0;

        int dataLength = quantizedData.Length;
        
        for (int i = 0; i < dataLength; i += 3)
        {
            int r = ((int)quantizedData[i + 0]) & 0xff;
            int g = ((int)quantizedData[i + 1]) & 0xff;
            int b = ((int)quantizedData[i + 2]) & 0xff;

            int distance =
                (sR - r) * (sR - r) +
                (sG - g) * (sG - g) +
                (sB - b) * (sB - b);

            // colors with minimum distance are preferred
            if (colorUsedMap[i / 3] && distance < minDistance)
            {
                minDistance = distance;
                closestColorIndex = i / 3;
            }
        }
        return closestColorIndex;
    }


    /// <summary>
    /// Writes 1 bit as black/white for the paticular pixel in BitmapData
    /// </summary>
    private static void WriteBitColor(BitmapData bitmapData, int x, int y, bool isBlackPixel)
    {
        // position of the required bit in data 
        int bitPos = y * bitmapData.Stride + (x >> 3);
        
        // position of bit in bitmapData
        byte b = (byte)(0x80 >> (x & 0x7));

        // One byte holds eight pixels with the leftmost pixel in the high bit. For x=10 the byte
        // is y*Stride+1 and the mask is 0x80>>2 = 0x20; the byte is read, modified and written
        // back so the other seven pixels survive.
        byte currentPixel = Marshal.ReadByte(bitmapData.Scan0, bitPos);

        // set or unset bit
        if (isBlackPixel)
        {
            currentPixel |= b;
        }
        else
        {
            // ANDing with the inverted mask clears just this pixel, e.g. 0x20 ^ 0xff = 0xDF.
            currentPixel &= (byte)(b ^ 0xff);
        }

        Marshal.WriteByte(bitmapData.Scan0, bitPos, currentPixel);
    }
    #endregion

    #region ToGrayscale
    /// <summary>
    /// Converts the bitmap to a grayscale image in the Format8bppIndexed pixel format
    /// </summary>
    public static void ToGrayscale(ref Bitmap bitmap)
    {
        float horRes = bitmap.HorizontalResolution;
        float verRes = bitmap.VerticalResolution;

        int rgbLength = 3 * bitmap.Width * bitmap.Height;

        // Below 50,000,000 bytes of RGB the work stays in memory, otherwise temp files are used. A
        // 4000x4000 image (48,000,000) stays in memory, and a 5000x4000 image (60,000,000) goes to
        // files.
        if (rgbLength < 50000000)
        {
            byte[] clrRGB = new byte[rgbLength];

            // get the pixels first
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    System.Drawing.Color pixelColor = bitmap.GetPixel(x, y);

                    // keep them in clrRGB
                    clrRGB[y * bitmap.Width * 3 + x * 3] = pixelColor.R;
                    clrRGB[y * bitmap.Width * 3 + x * 3 + 1] = pixelColor.G;
                    clrRGB[y * bitmap.Width * 3 + x * 3 + 2] = pixelColor.B;
                }
            }

            // create the color palette
            Bitmap tmpBitmap = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            ColorPalette palette = tmpBitmap.Palette;
            tmpBitmap.Dispose();

            for (int n = 0; n < 256; n++)
            {
                // Identity gray palette: index n shows gray level n, so each output byte is its
                // own brightness.
                palette.Entries[n] = System.Drawing.Color.FromArgb(255, n, n, n);
            }

            // convert to grayscale
            int res,
                byteCnt = rgbLength / 3;

            byte[] clrByteData = new byte[byteCnt];

            // convert them to indexed pixels
            int cnt = 0,
                i = 0;

            while (cnt < byteCnt)
            {
                // The weights 306, 601 and 117 sum to 1024, so the shift by 10 divides by 1024,
                // giving roughly 0.299R + 0.587G + 0.114B. Pure red gives 255*306 = 78030 >> 10 =
                // 76, and white stays 255.
                res = (clrRGB[i++] & 0xff) * 306 + (clrRGB[i++] & 0xff) * 601 + (clrRGB[i++] & 0xff) * 117;
                res >>= 10;

                // Because the weights sum to 1024, the result never exceeds 255 and the cast
                // cannot wrap.
                clrByteData[cnt++] = (byte)res;
            }

            clrRGB = null;

            // create the bitmap
            Bitmap grayBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
            grayBitmap.Palette = palette;

            // set the bitmap Raw Data
            BitmapData bitmapData = grayBitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            long scan0 = bitmapData.Scan0.ToInt64();

            for (int j = 0; j < bitmap.Height; ++j)
            {
                // Same per-row copy as in Quantize, skipping the stride padding of the
                // destination.
                IntPtr pointer = new IntPtr(scan0 + Convert.ToInt32(j * bitmapData.Stride));
                Marshal.Copy(clrByteData, j * bitmap.Width, pointer, bitmap.Width);
            }

            grayBitmap.UnlockBits(bitmapData);

            grayBitmap.SetResolution(horRes, verRes);

            // dispose of the old bitmap
            bitmap.Dispose();

            // use new bitmap
            bitmap = grayBitmap;
        }
        else
        {
            // Big image - using files rather that byte arrays (large than 50 Mb)
            string firstFile = Path.GetTempFileName();
            // The first temp file holds the RGB triples in the same order the in-memory path uses.
            FileStream fsFirst = new FileStream(firstFile, FileMode.Create);

            for (int j = 0; j < bitmap.Height; j++)
            {
                for (int i = 0; i < bitmap.Width; i++)
                {
                    System.Drawing.Color _pixColor = bitmap.GetPixel(i, j);
                    fsFirst.WriteByte(_pixColor.R);
                    fsFirst.WriteByte(_pixColor.G);
                    fsFirst.WriteByte(_pixColor.B);
                }
            }

            fsFirst.Flush();
            // Rewinds so the conversion pass reads the triples from the start.
            fsFirst.Position = 0;


            // create the color palette
            Bitmap tmpBitmap = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            ColorPalette palette = tmpBitmap.Palette;
            tmpBitmap.Dispose();

            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = System.Drawing.Color.FromArgb(255, i, i, i);
            }


            int byteCntF = rgbLength / 3;
            string firstIntFile = Path.GetTempFileName();
            FileStream fsFirstInt = new FileStream(firstIntFile, FileMode.Create);

            for (int j = 0; j < byteCntF; j++)
            {
                // Same weighted sum as the in-memory path, reading one pixel's three bytes per
                // iteration.
                int resF = ((fsFirst.ReadByte() & 0xff) * 306 + (fsFirst.ReadByte() & 0xff) * 601 + (fsFirst.ReadByte() & 0xff) * 117) >> 10;
                fsFirstInt.WriteByte((byte)resF);
            }

            fsFirst.Close();
            try
            {
                // A failed delete is ignored and leaves the temp file behind; conversion continues
                // either way.
                System.IO.File.Delete(firstFile);
            }
            catch { }
            fsFirstInt.Flush();
            // Rewinds the gray file so the row copy below starts at pixel (0, 0).
            fsFirstInt.Position = 0;

            // create the bitmap
            Bitmap grayBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
            grayBitmap.Palette = palette;

            // set the bitmap Raw Data
            BitmapData bitmapData = grayBitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            long scan0 = bitmapData.Scan0.ToInt64();

            // A single row buffer is reused for every row: each row's gray bytes go in, then out
            // to the locked bitmap.
            byte[] bet = new byte[bitmap.Width];

            for (int j = 0; j < bitmap.Height; ++j)
            {
                IntPtr pointer = new IntPtr(scan0 + Convert.ToInt32(j * bitmapData.Stride));
                fsFirstInt.Read(bet, 0, bitmap.Width);
                Marshal.Copy(bet, 0, pointer, bitmap.Width);
            }

            fsFirstInt.Close();
            try
            {
                System.IO.File.Delete(firstIntFile);
            }
            catch { }

            grayBitmap.UnlockBits(bitmapData);

            grayBitmap.SetResolution(horRes, verRes);

            // dispose of the old bitmap
            bitmap.Dispose();

            // use new bitmap
            bitmap = grayBitmap;
        }
    }
    #endregion

    #region OrderedDither
    public unsafe static void OrderedDither(ref Bitmap bitmap)
    {
        // Captured before ToGrayscale replaces the bitmap and then applied to the 1bpp result.
        float horRes = bitmap.HorizontalResolution;
        float verRes = bitmap.VerticalResolution;

        // work on the grayscale version of the image
        BitmapFilters.ToGrayscale(ref bitmap);

        // The loop only ever sets bits, so any pixel it leaves alone keeps palette index 0.
        Bitmap monoBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format1bppIndexed);

        monoBitmap.SetResolution(horRes, verRes);
        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        BitmapData monoBitmapData = monoBitmap.LockBits(new System.Drawing.Rectangle(0, 0, monoBitmap.Width, monoBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);

        int pixelSize = Bitmap.GetPixelFormatSize(bitmap.PixelFormat) / 8;

        const int halftoneDim = 4;                      // d
        // Only the first 16 entries are read by the loop, because indices come from w%4 + 4*(h%4).
        const int halftoneMax = 1 << (2 * halftoneDim); // m = 2^2d = 256

        // halftoning pattern index
        byte[] d = new byte[halftoneMax];

        // Build the threshold pattern by interleaving the bits of the cell coordinates.
        // A pixel is set when its intensity is greater than the pattern value at x and y modulo dim.
        for (int y0 = 0; y0 < halftoneMax; y0++)
        {
            int x = y0 % halftoneDim, y = y0 / halftoneDim;
            int j = halftoneDim, a = 0;

            while (j-- != 0)
            {
                // Bit pairs of x and y are interleaved starting from their lowest bits. For x,y
                // below 4 this yields a 4x4 Bayer matrix scaled by 16. For example, (0,0) gives 0,
                // (1,1) gives 64, (0,1) gives 128 and (1,0) gives 192.
                a = (a << 2 | ((y & 1 ^ x & 1)) << 1 | (x & 1));
                y >>= 1;
                x >>= 1;
            }
            d[y0] = (byte)a;
        }
        int bitmapHeight = bitmapData.Height;
        int bitmapWidth = bitmapData.Width;
        int bitmapStride = bitmapData.Stride;
        IntPtr bitmapScan0 = bitmapData.Scan0;
        int monoBitmapStride = monoBitmapData.Stride;
        IntPtr monoBitmapScan0 = monoBitmapData.Scan0;

        // With halftoneDim 4 this is max(0, 0) = 0, so intensities are compared unshifted over
        // 0..255.
        int limit = Math.Max(0, 8 - halftoneDim * 2);

        int pixelIntensity;
        byte* bd = (byte*)((void*)bitmapScan0);
        int bitmapOffsetWidth = bitmapStride - (bitmapWidth * pixelSize);
        byte* monoBD = (byte*)((void*)monoBitmapScan0);

        byte* bPointer = null;

        byte color;

        for (int h = 0; h < bitmapHeight; h++)
        {
            for (int w = 0; w < bitmapWidth; w++)
            {
                pixelIntensity = (*bd) >> limit;
                
                // For gray 200, the pixel at (w=1, h=0) meets threshold 192 and is set, while a
                // nonzero gray at (0,0) always beats threshold 0.
                if (pixelIntensity > d[((w) % halftoneDim) + (halftoneDim * ((h) % halftoneDim))])
                {
                    // Subtraction binds tighter than shift, so this is 1 << (7 - (w & 7)), MSB
                    // first: w=10 gives 0x20 in byte w>>3 = 1.
                    color = (byte)(1 << 7 - (w & 7));
                    bPointer = monoBD + (h) * monoBitmapStride + ((w) >> 3);
                    *bPointer |= color;
                }
                bd += pixelSize;
            }
            // Skips the source row padding, Stride minus Width*pixelSize bytes.
            bd += bitmapOffsetWidth;
        }

        // unlock both bitmaps
        monoBitmap.UnlockBits(monoBitmapData);

        // The source is unlocked before being disposed and replaced by the dithered bitmap.
        bitmap.UnlockBits(bitmapData);

        // dispose of the old bitmap
        bitmap.Dispose();

        // use new bitmap
        bitmap = monoBitmap;
    }
    #endregion

    #region ApplySharpen
    /// <summary>
    /// Builds the kernel 1 2 1 / 2 thrd 2 / 1 2 1 with divisor thrd+6 and bias 0. With thrd=10 the
    /// weights sum to 22 and the divisor is 16, so a flat region of 100 becomes 2200/16 = 137. thrd
    /// = -6 gives divisor 0, and the image is returned unchanged with false.
    /// </summary>
    public static bool ApplySharpen(System.Drawing.Bitmap bmpImg, int thrd)
    {
        // convolution kernel
        ConvolutionKernel TM = new ConvolutionKernel();
        TM.SetAll(1);
        TM.MiddleCenter = thrd;
        TM.TopCenter = TM.MiddleLeft = TM.MiddleRight = TM.BottomCenter = 2;
        TM.Divisor = thrd + 6;

        return (BitmapFilters.ApplyKernel(bmpImg, TM));
    }

    /// <summary>
    /// Reads every 3x3 window from a clone and writes the result into the centre pixel of the
    /// original, at offset stride+3 from the window's top-left. The one-pixel border is never
    /// written. The method returns false only for a zero divisor.
    /// </summary>
    private unsafe static bool ApplyKernel(Bitmap bitmap, ConvolutionKernel m)
    {
        if (m.Divisor == 0) 
            return false;

        Bitmap workingBitmap = (Bitmap)bitmap.Clone();

        // GDI+ still lies to us - the return format is BGR and NOT RGB.
        BitmapData bmData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        BitmapData srcData = workingBitmap.LockBits(new System.Drawing.Rectangle(0, 0, workingBitmap.Width, workingBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

        int stride = bmData.Stride;
        int stride2 = stride * 2;

        System.IntPtr Scan0 = bmData.Scan0;
        System.IntPtr SrcScan0 = srcData.Scan0;

        byte* p = (byte*)(void*)Scan0;
        byte* pSrc = (byte*)(void*)SrcScan0;

        // Each row's inner loop advances (Width-2)*3 bytes, and this offset brings the pointer to
        // the next row's start. For width 10 and stride 32 it is 32+6-30 = 8, and 24+8 = 32.
        int nOffset = stride + 6 - bitmap.Width * 3;

        // Images narrower or shorter than 3 pixels give a non-positive count, so nothing is
        // written and true is still returned.
        int nWidth = bitmap.Width - 2;
        int nHeight = bitmap.Height - 2;
        int nPixel;

        for (int y = 0; y < nHeight; ++y)
        {
            for (int x = 0; x < nWidth; ++x)
            {
                nPixel = ((((pSrc[2] * m.TopLeft) +
                            (pSrc[5] * m.TopCenter) +
                            (pSrc[8] * m.TopRight) +
                            (pSrc[2 + stride] * m.MiddleLeft) +
                            (pSrc[5 + stride] * m.MiddleCenter) +
                            (pSrc[8 + stride] * m.MiddleRight) +
                            (pSrc[2 + stride2] * m.BottomLeft) +
                            (pSrc[5 + stride2] * m.BottomCenter) +
                            (pSrc[8 + stride2] * m.BottomRight)) / m.Divisor) + m.Bias);

                // Clamps before the byte cast so large sums saturate at 255 instead of wrapping.
                if (nPixel < 0) nPixel = 0;
                if (nPixel > 255) nPixel = 255;

                p[5 + stride] = (byte)nPixel;

                nPixel = ((((pSrc[1] * m.TopLeft) +
                            (pSrc[4] * m.TopCenter) +
                            (pSrc[7] * m.TopRight) +
                            (pSrc[1 + stride] * m.MiddleLeft) +
                            (pSrc[4 + stride] * m.MiddleCenter) +
                            (pSrc[7 + stride] * m.MiddleRight) +
                            (pSrc[1 + stride2] * m.BottomLeft) +
                            (pSrc[4 + stride2] * m.BottomCenter) +
                            (pSrc[7 + stride2] * m.BottomRight)) / m.Divisor) + m.Bias);

                if (nPixel < 0) nPixel = 0;
                if (nPixel > 255) nPixel = 255;

                p[4 + stride] = (byte)nPixel;

                nPixel = ((((pSrc[0] * m.TopLeft) +
                            (pSrc[3] * m.TopCenter) +
                            (pSrc[6] * m.TopRight) +
                            (pSrc[0 + stride] * m.MiddleLeft) +
                            (pSrc[3 + stride] * m.MiddleCenter) +
                            (pSrc[6 + stride] * m.MiddleRight) +
                            (pSrc[0 + stride2] * m.BottomLeft) +
                            (pSrc[3 + stride2] * m.BottomCenter) +
                            (pSrc[6 + stride2] * m.BottomRight)) / m.Divisor) + m.Bias);

                if (nPixel < 0) nPixel = 0;
                if (nPixel > 255) nPixel = 255;

                p[3 + stride] = (byte)nPixel;

                // move to the next pixel
                p += 3;
                pSrc += 3;
            }
            p += nOffset;
            pSrc += nOffset;
        }

        // unlock both bitmaps
        bitmap.UnlockBits(bmData);
        workingBitmap.UnlockBits(srcData);
        // The clone served only as unchanged source data and is released once both locks are gone.
        workingBitmap.Dispose();

        return true;
    }
    #endregion

    #region ApplyEmboss
    /// <summary>
    /// The three preset filters differ only in their 3x3 matrix; each passes 1 and 127 as the last
    /// two arguments to conv.
    /// </summary>
    public static bool ApplyEmboss(ref Bitmap bitmap)
    {
        // threshold matrix
        int[,] _tm = new int[,] { { 2, 0, 0 }, { 0, -1, 0 }, { 0, 0, -1 } };

        return BitmapFilters.conv(ref bitmap, _tm, 1, 127);
    }
    #endregion


    #region ApplyDiagonalEdge
    public static bool ApplyDiagonalEdge(ref Bitmap bitmap)
    {
        // threshold matrix
        int[,] _tm = new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, -1 } };

        return BitmapFilters.conv(ref bitmap, _tm, 1, 127);
    }
    #endregion

    #region ApplyLaplacianSharpen
    public static bool ApplyLaplacianSharpen(ref Bitmap bitmap)
    {
        // threshold matrix
        int[,] _tm = new int[,] { { 0, 0, 0 }, { 0, 4, -1 }, { 0, -1, -2 } };

        return BitmapFilters.conv(ref bitmap, _tm, 1, 127);
    }
    #endregion

    #region Misc methods
    /// <summary>
    /// Saturates rather than wraps: 300 gives 255 and -5 gives 0.
    /// </summary>
    public static byte ClampToByte(int i)
    {
        if (i < 0)
            return 0;
        if (i > 255)
            return (byte)255;
        return (byte)i;
    }

    public static byte ClampDoubleToByte(double d)
    {
        if (d < 0)
            return 0;
        if (d > 255)
            return 255;
        // The cast truncates toward zero, so 12.9 gives 12.
        return (byte)d;
    }

    /// <summary>
    /// Disposes in array order; a null element throws and the remaining items are not disposed.
    /// </summary>
    public static void DisposeAll(params System.IDisposable[] ds)
    {
        if (ds.Length > 0)
        {
            for (int i = 0; i < ds.Length; i++)
            {
                ds[i].Dispose();
            }
        }
    }
    #endregion

    /// <summary>
    /// 3x3 convolution kernel with divisor and bias
    /// </summary>
    private class ConvolutionKernel
    {
        public int TopLeft;
        public int TopCenter;
        public int TopRight;
        public int MiddleLeft;
        public int MiddleRight;
        public int BottomLeft;
        public int BottomCenter;
        public int BottomRight;
        /// <summary>
        /// Added after the division in ApplyKernel; stays 0 unless assigned.
        /// </summary>
        public int Bias;

        public void SetAll(int value)
        {
            // This also overwrites MiddleCenter, so a distinct centre weight must be set after
            // calling it, as ApplySharpen does.
            TopLeft = TopCenter = TopRight = MiddleLeft = MiddleCenter = MiddleRight = BottomLeft = BottomCenter = BottomRight = value;
        }

        /// <summary>
        /// With MiddleCenter and Divisor at 1 and the other weights at 0, a fresh kernel copies
        /// each pixel unchanged.
        /// </summary>
        public int MiddleCenter = 1;
        public int Divisor = 1;
    }
}
