/*
 * Draws the same single row as its omnidirectional parent but accepts heights from 13 to 33
 * modules, clamping requests and writing through RawBarHeight past the parent's 33-module minimum.
 */
using Bytescout.BarCode.Internal;

internal class GS1DataBarTruncated
    : GS1DataBarOmnidirectional
{
    #region Constructors
    public GS1DataBarTruncated()
        : base(TrueSymbologyType.GS1_DataBar_Truncated) { }

    public GS1DataBarTruncated(BarcodeSymbology info)
        : base(info, TrueSymbologyType.GS1_DataBar_Truncated) { }
    #endregion

    public override string GetAllowedCharsHint()
    {
        return "";
    }

    public override int BarHeight
    {
        get
        {
            return base.BarHeight;
        }
        set
        {
            int cur = NarrowBarWidth;
            int x = value;

            // Example with a 2-pixel module: 100 becomes 66, 20 becomes 26, and 40 stays 40. The
            // parent's NarrowBarWidth setter also lands in this clamp.
            if (x > (33 * cur))
            {
                RawBarHeight = 33 * cur;
            }
            else if (x < (13 * cur))
            {
                RawBarHeight = 13 * cur;
            }
            else
            {
                RawBarHeight = x;
            }
        }
    }
}
