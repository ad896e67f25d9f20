/*
 * Holds a pair of GDI+ paths, one meant for stroking and one for filling, passed in together.
 */
using System.Drawing.Drawing2D;

namespace PDFCore.Rendering
{
    class PDFPath
    {
        public GraphicsPath strokepath;
        public GraphicsPath fillpath;

        public PDFPath(GraphicsPath stroke, GraphicsPath fill)
        {
            strokepath = stroke;
            fillpath = fill;
        }
    }
}
