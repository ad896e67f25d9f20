/*
 * Lays out GS1 DataBar Stacked Omnidirectional: two rows of 25 widths with three one-module rows
 * between them. BuildBarRectangles expands each row to 50 modules and builds a separator below row
 * 1 and above row 2 from modules 4 to 45 of the adjacent row. It run-length encodes both
 * separators, then draws row 1, its separator, a fixed alternating middle row, the second
 * separator and row 2. The two rows share what remains of BarHeight after the three separator
 * modules; the BarHeight setter enforces 69 modules or more.
 */
using System;
using System.Text;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

// This structure divides the widths into two rows which are
// then stacked on top of each other, with separator rows between them.
internal class GS1DataBarStackedOmnidirectional : DataBarBaseSymbology
{
    public GS1DataBarStackedOmnidirectional()
        : base(TrueSymbologyType.GS1_DataBar_Stacked_Omnidirectional) { }

    public GS1DataBarStackedOmnidirectional(BarcodeSymbology info)
        : base(info, TrueSymbologyType.GS1_DataBar_Stacked_Omnidirectional) { }

    public override string GetAllowedCharsHint()
    {
        return "";
    }

    public override int BarHeight
    {
        get { return base.BarHeight; }
        set
        {
            // Example: at a 2-pixel module, anything under 138 becomes 138, leaving each row (138
            // - 6) / 2 = 66 pixels, i.e. 33 modules.
            if (value < (69 * NarrowBarWidth))
            {
                base.BarHeight = (69 * NarrowBarWidth);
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
            // Integer division: height 140 at width 2 gives 70, and a new width of 3 then asks for
            // 210 through the clamped setter.
            double cur = BarHeight / base.NarrowBarWidth;
            base.NarrowBarWidth = value;
            this.BarHeight = (int)Math.Round(cur * base.NarrowBarWidth);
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
        if (row1bars1.Count != 25 || row1bars2.Count != 25)
        {
            throw new BarcodeException(ResourceStrings.GetString("Barcode_38"));
        }

        // Expand the widths of both rows to single modules
        CodewordList row1modules = new CodewordList();
        for (int i = 0; i < row1bars1.Count; i++)
        {
            int module = (i % 2 != 0) ? 1 : 0;
            for (int j = 0; j < row1bars1[i]; j++)
                row1modules.Add(module);
        }
        CodewordList row2modules = new CodewordList();
        for (int i = 0; i < row1bars2.Count; i++)
        {
            int module = (i % 2 != 0) ? 0 : 1;
            for (int j = 0; j < row1bars2[i]; j++)
                row2modules.Add(module);
        }
        if (row1modules.Count != 50 || row2modules.Count != 50)
        {
            throw new BarcodeException(ResourceStrings.GetString("Barcode_38"));
        }

        // Separator below row 1
        CodewordList fixedVector1 = new CodewordList();
        // Modules 4 to 17 and 31 to 45 of the separator are the complement of row 1 directly above
        // them.
        for (int i = 4; i < 18; i++)
        {
            fixedVector1.Add(row1modules[i] == 1 ? 0 : 1);
        }
        // Across modules 18 to 30, a dark row module gives a light separator module. Under a light
        // row module the separator flips its previous value, so it alternates there; at module 18
        // the previous value is module 17's.
        for (int i = 18; i < 31; i++)
        {
            if (row1modules[i] == 1)
            {
                fixedVector1.Add(0);
            }
            else
            {
                fixedVector1.Add(fixedVector1[(fixedVector1.Count - 1)] == 1 ? 0 : 1);
            }
        }
        for (int i = 31; i < (row1modules.Count - 4); i++)
        {
            fixedVector1.Add(row1modules[i] == 1 ? 0 : 1);
        }

        // Separator above row 2
        CodewordList fixedVector2 = new CodewordList();
        // Built the same way against row 2, so each separator complements the row it touches.
        for (int i = 4; i < 18; i++)
        {
            fixedVector2.Add(row2modules[i] == 1 ? 0 : 1);
        }
        // When CheckPatternB starts with widths 3, 1, 9, modules 18 to 30 of this separator are
        // left all light instead of following row 2.
        if ((DataBarBaseSymbology.CheckPatternB[0] == 3) && (DataBarBaseSymbology.CheckPatternB[1] == 1) && (DataBarBaseSymbology.CheckPatternB[2] == 9))
        {
            for (int i = 18; i < 31; i++)
            {
                fixedVector2.Add(0);
            }
        }
        else
        {
            for (int i = 18; i < 31; i++)
            {
                if (row2modules[i] == 1)
                {
                    fixedVector2.Add(0);
                }
                else
                {
                    fixedVector2.Add(fixedVector2[(fixedVector2.Count - 1)] == 1 ? 0 : 1);
                }
            }
        }
        for (int i = 31; i < (row2modules.Count - 4); i++)
        {
            fixedVector2.Add(row2modules[i] == 1 ? 0 : 1);
        }

        CodewordList fixedWidths1 = new CodewordList();

        int count1 = 1;
        // The run value starts from the vector's first entry, which may be 0 or 1, so the first
        // run can be light or dark. Example: 1,1,0,1 gives 2,1,1.
        int currBarWidth1 = fixedVector1[0];
        for (int i = 1; i < fixedVector1.Count; ++i)
        {
            if (fixedVector1[i] == currBarWidth1)
            {
                ++count1;
                continue;
            }

            fixedWidths1.Add(count1);

            currBarWidth1 = fixedVector1[i];
            count1 = 1;
        }
        fixedWidths1.Add(count1);

        CodewordList fixedWidths2 = new CodewordList();

        count1 = 1;
        currBarWidth1 = fixedVector2[0];
        for (int i = 1; i < fixedVector2.Count; ++i)
        {
            if (fixedVector2[i] == currBarWidth1)
            {
                ++count1;
                continue;
            }

            fixedWidths2.Add(count1);

            currBarWidth1 = fixedVector2[i];
            count1 = 1;
        }
        fixedWidths2.Add(count1);


        // For pixel offsets, top left corner of barcode is (0, 0)
        Size tmpsz = new Size();
        int x = 0;
        int y = 0;

        int wd = NarrowBarWidth;    // wd is the width of dot
        Size tsize = MeasureCaption(gr, f);
        // Both rows split BarHeight minus the three separator modules, rounded. At width 2 and
        // height 150, each row is 72 pixels: 72+2+2+2+72 = 150.
        int rowHeight = (int)Math.Round((BarHeight - NarrowBarWidth * 3) / 2d);


        // Row 1 of GS1 DataBar Stacked Omnidirectional
        for (int i = 0; i < row1bars1.Count; i++)
        {
            if (i % 2 != 0)
                barRectangles.Add(new Rectangle(x, y, wd * row1bars1[i], rowHeight));

            x += wd * row1bars1[i];
        }

        // separator below row 1
        x = 4 * wd;
        y += rowHeight;
        rowHeight = wd;
        for (int i = 0; i < fixedWidths1.Count; i++)
        {
            // Runs alternate light and dark from the vector's first entry. When that entry is 1,
            // the even-index runs are drawn; otherwise the odd ones.
            bool drawBar = fixedVector1[0] == 1 ? (i % 2 == 0) : (i % 2 != 0);
            if (drawBar)
                barRectangles.Add(new Rectangle(x, y, wd * fixedWidths1[i], rowHeight));

            x += wd * fixedWidths1[i];
        }

        // middle separator
        x = 4 * wd;
        y += rowHeight;
        // 42 one-module cells from module 4 to 45, dark on odd indices: space, bar, space, ...
        // with 21 bars.
        for (int i = 0; i < 42; i++)
        {
            if (i % 2 != 0)
                barRectangles.Add(new Rectangle(x, y, wd, rowHeight));

            x += wd;
        }

        // separator above row 2
        x = 4 * wd;
        y += rowHeight;
        for (int i = 0; i < fixedWidths2.Count; i++)
        {
            bool drawBar = fixedVector2[0] == 1 ? (i % 2 == 0) : (i % 2 != 0);
            if (drawBar)
                barRectangles.Add(new Rectangle(x, y, wd * fixedWidths2[i], rowHeight));

            x += wd * fixedWidths2[i];
        }

        // row 2 of GS1 DataBar Stacked Omnidirectional
        x = 0;
        y += rowHeight;
        // Row 2 gets the same height as row 1 and draws even-index widths, since its widths start
        // with a bar.
        rowHeight = (int)Math.Round((BarHeight - NarrowBarWidth * 3) / 2d);

        for (int i = 0; i < row1bars2.Count; i++)
        {
            if (i % 2 == 0)
                barRectangles.Add(new Rectangle(x, y, wd * row1bars2[i], rowHeight));

            x += wd * row1bars2[i];
        }

        tmpsz.Width = x;
        // The reported height is BarHeight plus half the caption, whatever the rounded row heights
        // add up to.
        tmpsz.Height = BarHeight + (tsize.Height / 2);
        return tmpsz;
    }
}
