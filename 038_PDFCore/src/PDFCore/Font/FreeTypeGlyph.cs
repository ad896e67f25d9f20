/*
 * Holds one rendered glyph bitmap with its left and top bearing offsets; Dispose releases the
 * bitmap through PDFUtils.DisposeBitmap, which receives the field by reference.
 */
using System.Drawing;
using System;
namespace PDFCore.Font
{
    using PDFCore.Utils;
    class FreeTypeGlyph : IDisposable
    {
        public Bitmap b;
        public double left;
        public double top;

        public FreeTypeGlyph(Bitmap b, double l, double t)
        {
            this.b = b;
            this.left = l * 1;
            this.top = t * 1;
        }

        public void Dispose()
        {
            PDFUtils.DisposeBitmap(ref b);
        }
    }
}
