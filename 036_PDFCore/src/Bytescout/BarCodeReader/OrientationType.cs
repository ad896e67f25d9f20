using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Orientations of barcodes to search for (one flag each, combined as a mask).
    /// </summary>
    [Flags]
    public enum OrientationType
    {
        BottomLeft = 1,
        OnTop = 2,
        TopLeft = 4,
        LeftTop = 8,
        BottomRight = 16,
        TopRight = 32,
        RightTop = 64,
        LeftMid = 128,
        RightMid = 256,
        LeftBottom = 512,
        RightBottom = 1024,
        BottomMid = 2048,
        OnCenter = 4096,
        OnBottom = 8192,
        Vertical = 16384,
        Horizontal = 32768,
        AllOrientations = 65535
    }
}
