/// <summary>
/// Draws Planet barcodes from 12 or 14 allowed digits as bars of equal width that are either full
/// height or short. BuildBarRectangles places a full-height frame bar at each end. Between them,
/// each pattern element of every encoded character becomes a short bar for '1' or a full bar
/// otherwise, and each bar is followed by a fixed gap. GetEncodedText and GetCharPattern are
/// inherited.
/// </summary>
internal class PlanetBarcode : DigitBarcodeBase
{
    public PlanetBarcode()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.Planet;
    }

    public PlanetBarcode(BarcodeSymbology source)
        : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.Planet;
    }

    protected override string GetDefaultData()
    {
        return ResourceStrings.GetString("", 63215);
    }

    public override bool ValidateData(string data, bool strict)
    {
        // Only lengths 12 and 14 are accepted, so empty input fails.
        switch (data.Length)
        {
            case 12:
            case 14:
                {
                    string text = data;
                    for (int i = 0; i < text.Length; i++)
                    {
                        char value = text[i];
                        // Each character must appear in the shared AllowedDigits set of the base
                        // class.
                        if (DigitBarcodeBase.AllowedDigits.IndexOf(value) == -1)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            default:
                return false;
        }
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 61155);
    }

    protected override System.Drawing.Size BuildBarRectangles(System.Drawing.Graphics graphics, System.Drawing.Font font)
    {
        System.Drawing.Size result = default(System.Drawing.Size);
        int x = 0;
        int y = 0;
        int height = BarHeight;
        // For example, with BarHeight 40 and WideBarFactor 3, a short bar is 13 pixels tall and
        // starts at y 27, so it sits on the bottom edge.
        int shortHeight = BarHeight / WideBarFactor;
        // The gap is half the bar width but at least one pixel. A width of 1 or 3 gives a gap of
        // 1.
        int gap = System.Math.Max(NarrowBarWidth / 2, 1);
        int width = NarrowBarWidth;
        // This is the leading full-height frame bar, and it is followed by a gap like every
        // element.
        barRectangles.Add(new System.Drawing.Rectangle(x, y, width, height));
        x += width;
        x += gap;
        string text = GetEncodedText(false);
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            string pattern = GetCharPattern(ch);
            for (int j = 0; j < pattern.Length; j++)
            {
                if (pattern[j] == '1')
                {
                    barRectangles.Add(new System.Drawing.Rectangle(x, y + height - shortHeight, width, shortHeight));
                }
                else
                {
                    barRectangles.Add(new System.Drawing.Rectangle(x, y, width, height));
                }
                x += width;
                x += gap;
            }
        }
        // The closing frame bar has no gap after it. For n pattern elements, the total width is
        // width×(n+2) + gap×(n+1).
        barRectangles.Add(new System.Drawing.Rectangle(x, y, width, height));
        x += width;
        result.Width = x;
        result.Height = BarHeight;
        return result;
    }
}
