/*
 * Lays out a single-row GS1 DataBar symbol as filled rectangles. BuildBarRectangles strings the
 * guard, data and check patterns from DataBarBaseSymbology into one list of 46 alternating space
 * and bar widths. It then turns each bar into a rectangle scaled by the module width. The
 * BarHeight setter keeps the height at 33 modules or more. The NarrowBarWidth setter rescales the
 * height through that setter, and RawBarHeight and RawModuleWidth let subclasses write the base
 * values past these rules.
 */
using System;
using System.Text;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class GS1DataBarOmnidirectional : DataBarBaseSymbology
{
    public GS1DataBarOmnidirectional(TrueSymbologyType type)
        : base(type) { }

    public GS1DataBarOmnidirectional(BarcodeSymbology info, TrueSymbologyType type)
        : base(info, type) { }

    public GS1DataBarOmnidirectional()
        : base(TrueSymbologyType.GS1_DataBar_Omnidirectional) { }

    public GS1DataBarOmnidirectional(BarcodeSymbology info)
        : base(info, TrueSymbologyType.GS1_DataBar_Omnidirectional) { }

    public override int BarHeight
    {
        get { return base.BarHeight; }
        set
        {
            // Example: with a 2-pixel module, any request under 66 is raised to 66.
            if (value < (33 * NarrowBarWidth))
            {
                base.BarHeight = (33 * NarrowBarWidth);
            }
            else
            {
                base.BarHeight = value;
            }
        }
    }

    public override int NarrowBarWidth
    {
        get
        {
            return base.NarrowBarWidth;
        }
        set
        {
            // The ratio uses integer division, so height 70 at width 3 gives 23, and a new width
            // of 2 then asks for 46. The call goes through the virtual BarHeight, so a subclass's
            // limits apply.
            double cur = BarHeight / base.NarrowBarWidth;
            base.NarrowBarWidth = value;
            this.BarHeight = (int)Math.Round(cur * base.NarrowBarWidth);
        }
    }

    /// <summary>
    /// GS1DataBarTruncated uses this to set heights below the 33-module minimum enforced above.
    /// </summary>
    protected int RawBarHeight { set { base.BarHeight = value; } }
    protected int RawModuleWidth { set { base.NarrowBarWidth = value; } }

    protected override Size BuildBarRectangles(Graphics gr, Font f)
    {
        InitializeEncoding(GetEncodedText(false));

        // Get encoded bar widths
        CodewordList row1bars1 = new CodewordList();
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.GuardPattern, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.LeftEvenPatterns, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.CheckPatternA, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.RightOddPatterns, true);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.LeftOddPatterns, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.CheckPatternB, true);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.RightEvenPatterns, true);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.GuardPattern, false);
        // Any count other than 46 stops drawing with a BarcodeException before a rectangle is
        // added.
        if (row1bars1.Count != 46)
        {
            throw new BarcodeException(ResourceStrings.GetString("Barcode_38"));
        }

        // For pixel offsets, top left corner of barcode is (0, 0)
        Size tmpsz = new Size();
        int x = 0;
        int y = 0;

        int height = BarHeight;
        int xsz = NarrowBarWidth; // xsz is the width of dot
        Size tsize = MeasureCaption(gr, f);
        // Bars extend half the caption height past BarHeight, and the returned size reports the
        // same height.
        int barHeight = height + (tsize.Height / 2);

        for (int i = 0; i < row1bars1.Count; i++)
        {
            // Index 0 is a space, so bars sit at odd indices; x also advances over spaces, so the
            // final x is the full symbol width.
            if (i % 2 != 0)
                barRectangles.Add(new Rectangle(x, y, xsz * row1bars1[i], barHeight));

            x += xsz * row1bars1[i];
        }

        tmpsz.Width = x;
        tmpsz.Height = BarHeight + (tsize.Height / 2);
        return tmpsz;
    }
}
