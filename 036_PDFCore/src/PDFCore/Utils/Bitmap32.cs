using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace PDFCore.Utils
{
    /// <summary>
    /// Pixel cursor over a bitmap locked as 32 bpp ARGB: SetXY moves it, R/G/B/A read and write
    /// the pixel. Dispose writes the pixels back.
    /// </summary>
    internal unsafe class Bitmap32 : IDisposable
    {
        private Bitmap bitmap;
        private BitmapData data;
        private byte* pixel;

        public Bitmap32(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            pixel = (byte*)data.Scan0;
        }

        public void SetXY(int x, int y)
        {
            pixel = (byte*)data.Scan0 + y * data.Stride + x * 4;
        }

        public byte B
        {
            get { return pixel[0]; }
            set { pixel[0] = value; }
        }

        public byte G
        {
            get { return pixel[1]; }
            set { pixel[1] = value; }
        }

        public byte R
        {
            get { return pixel[2]; }
            set { pixel[2] = value; }
        }

        public byte A
        {
            get { return pixel[3]; }
            set { pixel[3] = value; }
        }

        public void Dispose()
        {
            if (data != null)
            {
                bitmap.UnlockBits(data);
                data = null;
            }
        }
    }

    /// <summary>
    /// A set of values.
    /// </summary>
    internal class Set<T> : HashSet<T>
    {
    }

    /// <summary>
    /// Thrown when a progress callback asks to cancel the work.
    /// </summary>
    internal class CancellationException : Exception
    {
        public CancellationException()
            : base("Operation cancelled.")
        {
        }
    }
}
