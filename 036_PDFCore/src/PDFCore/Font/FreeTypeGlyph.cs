/*
 * Holds a rendered glyph bitmap with its horizontal bearings; disposing releases the bitmap
 * through PDFUtils.DisposeBitmap.
 */
using System;
using System.Drawing;
using PDFCore.Utils;
using SharpFont;

namespace PDFCore.Font
{
    internal class FreeTypeGlyph : IDisposable
    {
        public Bitmap b;
        public double left;
        public double top;

        public FreeTypeGlyph(Bitmap b, double l, double t)
        {
            this.b = b;
            this.left = l*1.0;
            this.top = t*1.0;
        }

        public void Dispose()
        {
            PDFUtils.DisposeBitmap(ref b);
        }
    }
}
