/*
 * Declares a countable, non-generic enumerable of found lines, each with an orientation, start and
 * end points, and a width.
 */
using System.Collections;
using System.Drawing;

namespace Bytescout.PDFExtractor
{
    public interface IFoundLinesCollection : IEnumerable
    {
        int Count { get; }
    }

    public interface IFoundLine
    {
        LineOrientation LineOrientation { get; }

        PointF From { get; }
        PointF To { get; }

        float Width { get; }
    }
}
