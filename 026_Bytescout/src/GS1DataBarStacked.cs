/*
 * Lays out GS1 DataBar Stacked as two rows of 25 widths, with a one-module separator row derived
 * from the modules of both rows. The setters tie the height to 13 modules: setting the width sets
 * the height to 13 times it, and setting the height keeps that value and sets the width to height
 * / 13, rounded. BuildBarRectangles expands each row to 50 modules, derives and run-length encodes
 * the separator, then draws row 1 five modules tall, the separator, and row 2 seven modules tall.
 */
using System;
using System.Text;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

// This structure divides the widths into two rows which are
// then stacked on top of each other, with one separator row between them.
internal class GS1DataBarStacked
    : DataBarBaseSymbology
{
    #region Constructors
    public GS1DataBarStacked()
        : base(TrueSymbologyType.GS1_DataBar_Stacked) { }

    public GS1DataBarStacked(BarcodeSymbology info)
        : base(info, TrueSymbologyType.GS1_DataBar_Stacked) { }
    #endregion

    public override string GetAllowedCharsHint()
    {
        return "";
    }

    public override int BarHeight
    {
        get { return base.BarHeight; }
        set
        {
            int curwidth = value;
            int disabledwidthsum = 13 * NarrowBarWidth;

            // Returns early when the height already equals 13 modules, leaving both values
            // unchanged.
            if (curwidth == disabledwidthsum)
            {
                return;
            }

            base.BarHeight = value;
            // Example: 40 keeps height 40 and sets the width to Math.Round(3.08) = 3.
            base.NarrowBarWidth = (int)Math.Round(value / 13d);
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
            // Example: width 3 sets the height to 39; if BarHeight is already 39, nothing is
            // written.
            int curwidth = value * 13;
            int disabledwidthsum = this.BarHeight;

            if (curwidth == disabledwidthsum)
            {
                return;
            }

            base.NarrowBarWidth = value;
            base.BarHeight = (value * 13);
        }
    }

    protected override Size BuildBarRectangles(Graphics gr, Font f)
    {
        InitializeEncoding(GetEncodedText(false));

        // Get encoded bar widths
        CodewordList row1bars1 = new CodewordList();
        CodewordList row1bars2 = new CodewordList();
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.GuardPattern, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.LeftEvenPatterns, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.CheckPatternA, false);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.RightOddPatterns, true);
        DataBarEncoder.AppendPattern(row1bars1, DataBarBaseSymbology.GuardPattern, false);
        DataBarEncoder.AppendPattern(row1bars2, DataBarBaseSymbology.GuardPattern, false);
        DataBarEncoder.AppendPattern(row1bars2, DataBarBaseSymbology.LeftOddPatterns, false);
        DataBarEncoder.AppendPattern(row1bars2, DataBarBaseSymbology.CheckPatternB, true);
        DataBarEncoder.AppendPattern(row1bars2, DataBarBaseSymbology.RightEvenPatterns, true);
        DataBarEncoder.AppendPattern(row1bars2, DataBarBaseSymbology.GuardPattern, false);
        // Each row is guard, two patterns, one check pattern and guard, 25 widths in all; any
        // other count raises a BarcodeException.
        if (row1bars1.Count != 25 || row1bars2.Count != 25)
        {
            throw new BarcodeException(ResourceStrings.GetString("Barcode_38"));
        }

        // Expand the widths of both rows to single modules
        CodewordList row1modules = new CodewordList();
        for (int i = 0; i < row1bars1.Count; i++)
        {
            // Row 1 starts with a space, so odd-index widths become dark (1) modules, matching the
            // odd-index bars drawn for row 1 below.
            int module = (i % 2 != 0) ? 1 : 0;
            for (int j = 0; j < row1bars1[i]; j++)
                row1modules.Add(module);
        }
        CodewordList row2modules = new CodewordList();
        for (int i = 0; i < row1bars2.Count; i++)
        {
            // Row 2 starts with a bar, so even-index widths become dark modules, matching the
            // even-index bars drawn for row 2.
            int module = (i % 2 != 0) ? 0 : 1;
            for (int j = 0; j < row1bars2[i]; j++)
                row2modules.Add(module);
        }
        if (row1modules.Count != 50 || row2modules.Count != 50)
        {
            throw new BarcodeException(ResourceStrings.GetString("Barcode_38"));
        }


        // Fix Bars to be stacked version - remove the pad block at beginning and end.
        CodewordList fixedVector = new CodewordList();
        // The leading 0 is separator module 3; the loop then fills modules 4 to 45, skipping four
        // modules at each end of the 50.
        fixedVector.Add(0);
        for (int i = 4; i < row1modules.Count - 4; i++)
        {
            // Where both rows agree, the separator takes the opposite of row 1. Where they differ,
            // it flips its previous module, giving alternating bars and spaces there.
            if (row1modules[i] == row2modules[i])
            {
                fixedVector.Add(row1modules[i] == 1 ? 0 : 1);
            }
            else
            {
                fixedVector.Add(fixedVector[fixedVector.Count - 1] == 1 ? 0 : 1);
            }
        }

        // Get the widths of this fixed vector
        CodewordList fixedWidths = new CodewordList();
        // Run-length encodes fixedVector. The run value starts at 0 because fixedVector[0] is 0,
        // and count already covers that first module. Example: 0,0,1,1,1,0 gives 2,3,1; the first
        // run is always a space, so odd indices are bars.
        int currBarWidth = 0;
        int count = 1;
        for (int i = 1; i < fixedVector.Count; i++)
        {
            if (fixedVector[i] == currBarWidth)
            {
                count++;
                continue;
            }

            fixedWidths.Add(count);

            currBarWidth = fixedVector[i];
            count = 1;
        }
        // Adds the final run, which the loop never closes.
        fixedWidths.Add(count);


        // For pixel offsets, top left corner of barcode is (0, 0)
        Size tmpsz = new Size();
        int x = 0;
        int y = 0;

        int wd = NarrowBarWidth;    // wd is the width of dot
        Size tsize = MeasureCaption(gr, f);
        // xsz is reused as the row height: 5 modules for row 1, then 1 for the separator and 7 for
        // row 2, 13 modules in all.
        int xsz = wd * 5;


        // Row 1 of GS1 DataBar Stacked
        for (int i = 0; i < row1bars1.Count; i++)
        {
            if (i % 2 != 0)
                barRectangles.Add(new Rectangle(x, y, wd * row1bars1[i], xsz));

            x += wd * row1bars1[i];
        }

        // row separation of GS1 DataBar Stacked
        x = wd * 3;
        y += xsz;
        xsz = wd;

        for (int i = 0; i < fixedWidths.Count; i++)
        {
            if (i % 2 != 0)
                barRectangles.Add(new Rectangle(x, y, wd * fixedWidths[i], xsz));

            x += wd * fixedWidths[i];
        }

        // row 2 of GS1 DataBar Stacked
        x = 0;
        y += xsz;
        xsz = wd * 7;

        for (int i = 0; i < row1bars2.Count; i++)
        {
            if (i % 2 == 0)
                barRectangles.Add(new Rectangle(x, y, wd * row1bars2[i], xsz));

            x += wd * row1bars2[i];
        }

        tmpsz.Width = x;
        // Height is always 13 modules plus half the caption, whatever BarHeight holds; width is
        // the x reached after row 2's 50 modules.
        tmpsz.Height = 13 * NarrowBarWidth + (tsize.Height / 2);
        return tmpsz;
    }
}
