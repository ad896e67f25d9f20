/*
 * Turns System.Drawing bitmaps into 8-bit indexed grayscale or 1-bit ordered-dithered images, and
 * works out and applies Otsu thresholds on 24-bit pixel data. ApplyOrderedDither first runs
 * ConvertToIndexedGrayscale, then reads each gray byte and sets bits in a new 1bpp bitmap through
 * WriteBit. Both ref methods dispose the bitmap passed in and point the caller's variable at the
 * new one, so other references to the old bitmap become unusable. The ThresholdFilters helpers
 * lock the bitmap as 24bpp and work on a managed copy of its rows. A histogram of the first byte
 * of each pixel feeds the Otsu search, and ApplyThreshold then binarizes with the level it
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;

class BitmapFilters
{
    /// <summary>
    /// Throws on a null list, otherwise accepts only 0..Count-1; for an empty list Count-1 is -1,
    /// so every index is rejected.
    /// </summary>
    public static bool IsValidIndex(System.Collections.IList list, int index)
    {
        if (list is null)
        {
            throw new System.ArgumentException(null, (string)null);
        }
        if (index < 0 || index > list.Count - 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Math.Round uses banker's rounding here, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public static Int32 RoundToInt(Single a)
    {
        return (Int32)Math.Round(a, 0);
    }

    public static Int32 RoundToInt(Double a)
    {
        return (Int32)Math.Round(a, 0);
    }

    /// <summary>
    /// Linear search over the installed GDI+ encoders; the string == compare is ordinal and
    /// case-sensitive, and null comes back when no encoder has that MIME type.
    /// </summary>
    static internal System.Drawing.Imaging.ImageCodecInfo FindImageEncoder(String mimeType)
    {
        System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
        for (int j = 0;
        j < encoders.Length;
        ++j)
        {
            if (encoders[j].MimeType == mimeType)
            {
                return encoders[j];
            }
        }
        return null;
    }

    /// <summary>
    /// Resolution is read first because the source bitmap is disposed at the end. data is the RGB
    /// byte count: 4000x4000 gives 48,000,000 and stays in memory, while 5000x4000 gives 60,000,000
    /// and takes the temp-file branch.
    /// </summary>
    static internal void ConvertToIndexedGrayscale(ref System.Drawing.Bitmap bmp)
    {
        Single res = bmp.HorizontalResolution;
        Single vr = bmp.VerticalResolution;
        System.Int32 data = 3 * bmp.Width * bmp.Height;
        if (data < 50000000)
        {
            Byte[] originalData = new Byte[data];
            Int32 k1 = 0;
            for (Int32 j1 = 0;
            j1 < bmp.Height;
            ++j1)
            {
                for (Int32 i = 0;
                i < bmp.Width;
                ++i)
                {
                    System.Drawing.Color col = bmp.GetPixel(i, j1);
                    originalData[k1] = col.R;
                    ++k1;
                    originalData[k1] = col.G;
                    ++k1;
                    originalData[k1] = col.B;
                    ++k1;
                }
            }
            // ColorPalette has no public constructor, so a 256-entry palette is taken from a
            // throwaway 8bpp bitmap and then filled with a gray ramp.
            System.Drawing.Bitmap demoBitmap = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.ColorPalette grayscalePalette = demoBitmap.Palette;
            demoBitmap.Dispose();
            for (Int32 k = 0;
            k < 256;
            ++k)
            {
                grayscalePalette.Entries[k] = System.Drawing.Color.FromArgb(0xff, k, k, k);
            }
            Int32 nColorTableEntries = data / 3;
            Byte[] grayscaleData = new Byte[nColorTableEntries];
            for (Int32 i1 = 0, j = 0;
            i1 < nColorTableEntries;
            ++i1)
            {
                // Integer luma: the weights sum to 1024, so >>10 divides by 1024 and white stays
                // 255. Pure red (255,0,0) gives 78030>>10 = 76. The j++ operands run left to
                // right, reading R, G, B in order.
                var value1 = (((originalData[j++] & 0xff) * 306 + (originalData[j++] & 0xff) * 601 + (originalData[j++] & 0xff) * 117) >> 10);
                grayscaleData[i1] = (Byte)value1;
            }
            originalData = null;//free some memory
            System.Drawing.Bitmap grayscaleBmp = new System.Drawing.Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            grayscaleBmp.Palette = grayscalePalette;
            // Rows in the locked buffer are padded to Stride bytes (a 10-pixel row takes 12), so
            // each row is copied on its own to j1*Stride rather than in one block.
            System.Drawing.Imaging.BitmapData bmpData = grayscaleBmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            Int64 ptrDest = bmpData.Scan0.ToInt64();
            for (Int32 j1 = 0;
            j1 < bmp.Height;
            ++j1)
            {
                var ptr = new IntPtr(ptrDest + System.Convert.ToInt32(j1 * bmpData.Stride));
                Marshal.Copy(grayscaleData, j1 * bmp.Width, ptr, bmp.Width);
            }
            grayscaleBmp.UnlockBits(bmpData);
            grayscaleBmp.SetResolution(res, vr);
            // The caller's bitmap is released and replaced, which is why the parameter is passed
            // by ref.
            bmp.Dispose();
            bmp = grayscaleBmp;
        }
        else
        {
            // Large-image path: the same R,G,B stream is written to a temp file, rewound, and read
            // back three bytes at a time, so only one output row is held in memory.
            var tmpDest = System.IO.Path.GetTempFileName();
            FileStream sourceStream = new System.IO.FileStream(tmpDest, System.IO.FileMode.Create);
            for (int j1 = 0;
            j1 < bmp.Height;
            ++j1)
            {
                for (int i = 0;
                i < bmp.Width;
                ++i)
                {
                    System.Drawing.Color col = bmp.GetPixel(i, j1);
                    sourceStream.WriteByte(col.R);
                    sourceStream.WriteByte(col.G);
                    sourceStream.WriteByte(col.B);
                }
            }
            sourceStream.Flush();
            sourceStream.Position = 0;
            System.Drawing.Bitmap demoBitmap = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.ColorPalette grayscalePalette = demoBitmap.Palette;
            demoBitmap.Dispose();
            for (Int32 k = 0;
            k < 256;
            ++k)
            {
                grayscalePalette.Entries[k] = System.Drawing.Color.FromArgb(0xff, k, k, k);
            }
            var nColorTableEntries = data / 3;
            var tmpDest2 = System.IO.Path.GetTempFileName();
            var destStream = new System.IO.FileStream(tmpDest2, System.IO.FileMode.Create);
            for (Int32 i1 = 0;
            i1 < nColorTableEntries;
            ++i1)
            {
                var red = sourceStream.ReadByte();
                var green = sourceStream.ReadByte();
                var blue = sourceStream.ReadByte();
                // Same weights as the in-memory path, only written in B, G, R order, so both
                // branches give the same gray values.
                var value1 = (((blue & 0xff) * 117 + (green & 0xff) * 601 + (red & 0xff) * 306) >> 10);
                destStream.WriteByte((Byte)value1);
            }
            // The source file is closed before it is deleted; a failed delete is ignored so the
            // conversion still finishes.
            sourceStream.Close();
            try
            {
                System.IO.File.Delete(tmpDest);
            }
            catch (Exception ex) { }
            destStream.Flush();
            destStream.Position = 0;
            System.Drawing.Bitmap grayscaleBmp = new System.Drawing.Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            grayscaleBmp.Palette = grayscalePalette;
            System.Drawing.Imaging.BitmapData bmpData = grayscaleBmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            Int64 ptrDest = bmpData.Scan0.ToInt64();
            var row = new byte[bmp.Width];
            for (Int32 j1 = 0;
            j1 < bmp.Height;
            ++j1)
            {
                var ptr = new IntPtr(ptrDest + System.Convert.ToInt32(j1 * bmpData.Stride));
                // Gray bytes are stored unpadded, width per row, and go into the padded bitmap row
                // by row, as in the in-memory branch.
                destStream.Read(row, 0, bmp.Width);
                Marshal.Copy(row, 0, ptr, bmp.Width);
            }
            destStream.Close();
            try
            {
                System.IO.File.Delete(tmpDest2);
            }
            catch (Exception ex) { }
            grayscaleBmp.UnlockBits(bmpData);
            grayscaleBmp.SetResolution(res, vr);
            bmp.Dispose();
            bmp = grayscaleBmp;
        }
    }

    /// <summary>
    /// Resolution is captured before the grayscale step, and the result keeps it. The grayscale
    /// step makes bmp 8bpp, so within is 1 byte per pixel.
    /// </summary>
    internal static void ApplyOrderedDither(ref System.Drawing.Bitmap bmp)
    {
        Single res = bmp.HorizontalResolution;
        Single vr = bmp.VerticalResolution;
        ConvertToIndexedGrayscale(ref bmp);
        System.Drawing.Bitmap bmp8bit = new System.Drawing.Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
        bmp8bit.SetResolution(res, vr);
        System.Drawing.Imaging.BitmapData srcData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
        System.Drawing.Imaging.BitmapData dstData = bmp8bit.LockBits(new System.Drawing.Rectangle(0, 0, bmp8bit.Width, bmp8bit.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
        int within = System.Drawing.Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
        Int32 T_2 = 4;
        // T_2 = 4 gives a 4x4 matrix with 16 cells.
        Int32 dSize = (1 << (T_2 << 1));
        Byte[] dither = new Byte[dSize];
        for (Int32 index = 0;
        index < dSize;
        ++index)
        {
            // Builds each threshold by interleaving the bits of the column (m) and of the column
            // XOR row (k). Four passes yield 8 bits, so the values are multiples of 16 from 0 to
            // 240. Index 1 gives 3, then 12, 48 and finally 192. Index 4 (x=0, y=1) gives 128.
            Int32 i = 0;
            Int32 j1 = T_2;
            Int32 k = index / j1;
            Int32 m = index % j1;
            while ((j1--) > 0)
            {
                i = ((i << 1) | ((k & 1) ^ (m & 1))) << 1 | (m & 1);
                k >>= 1;
                m >>= 1;
            }
            dither[index] = (Byte)i;
        }
        Int32 height = srcData.Height;
        Int32 width = srcData.Width;
        Int32 stride = srcData.Stride;
        IntPtr ptr = srcData.Scan0;
        // With T_2 = 4 this shift is 0, so the full 0..255 gray value is compared with the 0..240
        // thresholds.
        int bits = System.Math.Max(0, 8 - (T_2 << 1));
        for (Int32 y = 0;
        y < height;
        ++y)
        {
            for (Int32 x = 0;
            x < width;
            ++x)
            {
                // Source rows are addressed through Stride because the 8bpp buffer is padded per
                // row.
                var ss = System.Runtime.InteropServices.Marshal.ReadByte(ptr, y * stride + x * within);
                var level = ss >> bits;
                // Matrix cell picked by x%4 and y%4. For example, gray 100 at (1,0) meets
                // threshold 192 and is not set, while the same gray at (0,0) meets threshold 0 and
                // sets the bit.
                Int32 diter = dither[((x % T_2) + (T_2 * (y % T_2)))];
                if (level > diter)
                {
                    // Only bits above the threshold are set (palette index 1); other pixels are
                    // left as the new bitmap holds them.
                    WriteBit(dstData, x, y, true);
                }
            }
        }
        bmp8bit.UnlockBits(dstData);
        bmp.UnlockBits(srcData);
        bmp.Dispose();
        bmp = bmp8bit;
    }

    /// <summary>
    /// 1bpp rows pack pixels most significant bit first: x=10 is byte 1 with mask 0x80&gt;&gt;2 =
    /// 0x20. The byte is read, changed and written back so the other seven pixels in it are kept.
    /// </summary>
    private static void WriteBit(System.Drawing.Imaging.BitmapData data, Int32 x, Int32 y, Boolean write)
    {
        Int32 index = y * data.Stride + (x >> 3);
        var read = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, index);
        Byte mask = (Byte)(0x80 >> (x & 0x7));
        if (write)
        {
            read |= mask;
        }
        else
        {
            read &= (Byte)(mask ^ 0xff);
        }
        System.Runtime.InteropServices.Marshal.WriteByte(data.Scan0, index, read);
    }

    internal class ThresholdFilters
    {
        /// <summary>
        /// Counts the pixels in bins m..n inclusive, which is the Otsu class weight.
        /// </summary>
        private static Single omegagetter(Int32 m, Int32 n, System.Int32[] his)
        {
            Int32 sum = 0;
            for (Int32 i = m;
            i <= n;
            ++i)
            {
                sum += his[i];
            }
            return sum;
        }

        /// <summary>
        /// Sum of bin index times count over m..n, the unnormalized class mean mass.
        /// </summary>
        private static Single mugetter(Int32 m, Int32 n, System.Int32[] his)
        {
            Int32 weightedSum = 0;
            for (Int32 i = m;
            i <= n;
            ++i)
            {
                weightedSum += i * his[i];
            }
            return weightedSum;
        }

        /// <summary>
        /// Scans indices 1..l-2 and keeps the first strict maximum, so ties take the lowest
        /// threshold. If no score is above 0, it returns 0.
        /// </summary>
        private static Int32 maxsigmaerorflga(Single[] sigmab, Int32 l)
        {
            Single max = 0;
            Int32 result = 0;
            for (Int32 i = 1;
            i < l - 1;
            ++i)
            {
                if (sigmab[i] > max)
                {
                    max = sigmab[i];
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the first byte of each 3-byte pixel into a 256-bin histogram the caller supplies,
        /// already zeroed. Stride skips the row padding.
        /// </summary>
        private static void Build_Histogram(Byte[] list, System.Int32 imageWindth, System.Int32 imageHeight, System.Int32 stride, System.Int32[] histogram)
        {
            for (Int32 i = 0;
            i < imageHeight;
            ++i)
            {
                for (Int32 j = 0;
                j < imageWindth * 3;
                j += 3)
                {
                    histogram[list[stride * i + j]]++;
                }
            }
        }

        ///<returns>0-255;</returns>
        public static Int32 ComputeOtsuThreshold(System.Drawing.Bitmap input)
        {
            // LockBits asks for 24bppRgb, so other formats are converted to that layout while
            // locked.
            Int32 index = 0;
            System.Int32[] h_p = new System.Int32[256];
            System.Single[] sigmas = new Single[256];
            Single[] list = sigmas;
            System.Int32[] his = h_p;
            System.Drawing.Imaging.BitmapData bitmapData = input.LockBits(new System.Drawing.Rectangle(0, 0, input.Width, input.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Int32 byteCount = bitmapData.Stride * bitmapData.Height;
            Byte[] array = new Byte[byteCount];
            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, array, 0, byteCount);
            Build_Histogram(array, bitmapData.Width, bitmapData.Height, bitmapData.Stride, his);
            // Checks thresholds 1..254. (mu0*w1 - mu1*w0)^2/(w0*w1) equals w0*w1*(mean0-mean1)^2,
            // the between-class variance on raw counts. When one class is empty, tmp is already 0,
            // so setting Summa to 1 only avoids 0/0.
            for (Int32 i = 1;
            i != 255;
            ++i)
            {
                var omegaa = omegagetter(0, i, his);
                var omegab = omegagetter(i + 1, 255, his);
                var Summa = omegaa * omegab;
                if (Summa == 0f)
                {
                    Summa = 1;
                }
                Single tmp = mugetter(0, i, his) * omegab - mugetter(i + 1, 255, his) * omegaa;
                list[i] = tmp * tmp / Summa;
            }
            input.UnlockBits(bitmapData);
            // Worked case: half the pixels at 50 and half at 200 score the same for every i from
            // 50 to 199. The first of these, 50, is returned, and ApplyThreshold's strict > then
            // makes 50 black and 200 white.
            var z = maxsigmaerorflga(list, 256);
            index = (Byte)z;
            return index;
        }

        ///<returns>0-255;</returns>
        public static Int32 ComputeOtsuThresholdFromBytes(Byte[] imageByte, System.Int32 h, System.Int32 w, System.Int32 stride)
        {
            Int32 index = 0;
            System.Int32[] h_p = new System.Int32[256];
            System.Single[] sigmas = new Single[256];
            Single[] list = sigmas;
            System.Int32[] his = h_p;
            Build_Histogram(imageByte, w, h, stride, his);
            for (Int32 i = 1;
            i != 255;
            ++i)
            {
                Single omegaa = omegagetter(0, i, his);
                Single omegab = omegagetter(i + 1, 255, his);
                Single Summa = omegaa * omegab;
                if (Summa == 0f)
                {
                    Summa = 1;
                }
                Single tmp = mugetter(0, i, his) * omegab - mugetter(i + 1, 255, his) * omegaa;
                list[i] = tmp * tmp / Summa;
            }
            var max = maxsigmaerorflga(list, 256);
            index = (Byte)max;
            return index;
        }

        public static void ConvertToGrayscale(System.Drawing.Bitmap input)
        {
            Int32 imageWindth = input.Width;
            Int32 height = input.Height;
            // Format24bppRgb stores bytes as B, G, R, so +2 is red. The weighted sum is truncated
            // by the cast, and all three inputs are read before the blue byte is overwritten and
            // then copied to green and red.
            System.Drawing.Imaging.BitmapData grayImage = input.LockBits(new System.Drawing.Rectangle(0, 0, imageWindth, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Int32 bitmapByteSize = grayImage.Stride * grayImage.Height;
            Byte[] k = new Byte[bitmapByteSize];
            System.Runtime.InteropServices.Marshal.Copy(grayImage.Scan0, k, 0, bitmapByteSize);
            for (Int32 i = 0;
            i < height;
            ++i)
            {
                for (Int32 j = 0;
                j < imageWindth;
                ++j)
                {
                    Int32 stackIndex = (grayImage.Stride * i + j * 3);
                    k[stackIndex] = (Byte)(0.299 * k[stackIndex + 2] + 0.587 * k[stackIndex + 1] + 0.114 * k[stackIndex]);
                    k[stackIndex + 1] = k[stackIndex];
                    k[stackIndex + 2] = k[stackIndex];
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(k, 0, grayImage.Scan0, bitmapByteSize);
            input.UnlockBits(grayImage);
        }

        /// <summary>
        /// Each channel is set to 255 only when it is strictly above level, otherwise to 0. On a
        /// grayscale image the three channels agree, giving pure black and white.
        /// </summary>
        public static void ApplyThreshold(System.Drawing.Bitmap input, System.Int32 level)
        {
            Int32 imageWindth = input.Width;
            Int32 height = input.Height;
            System.Drawing.Imaging.BitmapData grayImage = input.LockBits(new System.Drawing.Rectangle(0, 0, imageWindth, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Int32 bitmapByteSize = grayImage.Stride * grayImage.Height;
            Byte[] k = new Byte[bitmapByteSize];
            System.Runtime.InteropServices.Marshal.Copy(grayImage.Scan0, k, 0, bitmapByteSize);
            for (Int32 i = 0;
            i < height;
            ++i)
            {
                for (Int32 j = 0;
                j < imageWindth;
                ++j)
                {
                    Int32 stackIndex = (grayImage.Stride * i + j * 3);
                    k[stackIndex] = k[stackIndex] > level ? (Byte)0xFF : (Byte)0;
                    k[stackIndex + 1] = k[stackIndex + 1] > level ? (Byte)0xFF : (Byte)0;
                    k[stackIndex + 2] = k[stackIndex + 2] > level ? (Byte)0xFF : (Byte)0;
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(k, 0, grayImage.Scan0, bitmapByteSize);
            input.UnlockBits(grayImage);
        }
    }
}
