using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Parts of the image that are scanned for barcodes.
    /// </summary>
    [Flags]
    public enum ScanAreaType
    {
        Frame = 1,
        QuadSectors = 2,
        OctSectors = 4,
        DivideAndConquer = 8,
        BorderToBorder = 15
    }
}
