/*
 * Gives the reading direction along a row: left to right or right to left.
 */
namespace BarcodeReader.Core.GS1DataBar
{
    internal enum Direction
    {
        LeftToRight,
        RightToLeft,
    }
}
