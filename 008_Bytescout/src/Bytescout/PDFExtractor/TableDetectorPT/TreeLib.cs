/*
 * Declares four directions and an interface that reads the comparable low and high points of an
 * interval type.
 */
using System;

namespace Bytescout.PDFExtractor.TableDetectorPT
{
    public enum Dir
    {
        Right,
        Left,
        Down,
        Up,
    }

    interface IIntervalSelector<in TInterval, out TPoint> where TPoint : IComparable<TPoint>
    {
        TPoint Low(TInterval a);
        TPoint High(TInterval a);
    }
}
