/// <summary>
/// Renders a one-track or two-track pharmacode from an integer held as text. ValidateData accepts 1
/// to 131070 in one-track mode and 1 to 64570080 in two-track mode. GetEncodedText turns the number
/// into a digit string: the binary form of value+1 without its leading 1, or the base-3 digits from
/// ToTwoTrackDigits, plus an 's' when the supplementary bar is on. BuildBarRectangles first calls
/// ComputeDimensions to size everything in millimetres, then turns each digit's GetCharPattern
/// elements into rectangles in barRectangles. DrawBars fills those rectangles later and recolours
/// only the last one.
/// </summary>
internal class PharmaCodeBarcode : BarcodeSymbology
{
    /// <summary>
    /// Pixel sizes that ComputeDimensions recomputes from the measured resolution at the start of
    /// every BuildBarRectangles call; only rectangle building reads them.
    /// </summary>
    private int narrowBarWidth;

    private int wideBarWidth;

    private int spaceWidth;

    private int supplementaryGap;

    private int barHeightPixels;

    private int supplementaryBarWidth;

    public PharmaCodeBarcode()
        : base(Bytescout.BarCode.Internal.TrueSymbologyType.PharmaCode)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.PharmaCode;
        InitializeOptions();
    }

    public PharmaCodeBarcode(BarcodeSymbology source)
        : base(source, Bytescout.BarCode.Internal.TrueSymbologyType.PharmaCode)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.PharmaCode;
        InitializeOptions();
    }

    private void InitializeOptions()
    {
        Bytescout.BarCode.SymbologyOptions options = Options;
        // The chained assignment sets all four options to false, because the innermost value flows
        // outward through each assignment.
        options.ShowStartStop = (AddChecksum = (AddChecksumToCaption = (ShowCaption = false)));
    }

    public override bool ValidateData(string data, bool strict)
    {
        int value;
        // Parsing uses the invariant culture, so text that is not an integer, or that overflows
        // int, is rejected here.
        if (int.TryParse(data, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
        {
            if (Options.PharmaCodeTwoTrack)
            {
                if (value >= 1)
                {
                    // Two-track mode allows 1 to 64570080, and zero or negative values fail.
                    return value <= 64570080;
                }
                return false;
            }
            if (value >= 1)
            {
                // One-track mode allows 1 to 131070, so value+1 is at most 131071, which is
                // seventeen ones in binary, giving at most sixteen digits.
                return value <= 131070;
            }
            return false;
        }
        return false;
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 60642);
    }

    public override string GetEncodedText(bool plainText)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        if (plainText)
        {
            stringBuilder.Append(EncodedData);
        }
        else
        {
            int value;
            // If EncodedData does not parse, an empty string is returned and BuildBarRectangles
            // then adds no bars.
            if (int.TryParse(EncodedData, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                if (Options.PharmaCodeTwoTrack)
                {
                    stringBuilder.Append(ToTwoTrackDigits(value));
                }
                else
                {
                    // Adding one and then dropping the leading binary 1 maps each value to a
                    // distinct bit string. For example, 5 becomes 6, which is "110", which becomes
                    // "10", and 1 becomes "10", which becomes "0".
                    value++;
                    stringBuilder.Append(System.Convert.ToString(value, 2));
                    stringBuilder.Remove(0, 1);
                }
                if (Options.PharmaCodeSupplementaryCode)
                {
                    // The trailing 's' is placed after every digit, so its bar ends up as the last
                    // rectangle that DrawBars sees.
                    stringBuilder.Append('s');
                }
            }
            else
            {
                return string.Empty;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Each step takes value mod 3 as the next digit and inserts it at the front, so the most
    /// significant digit comes first. It then subtracts the remainder, or 3 when the remainder is
    /// 0, before dividing by 3. For example, 10 gives digit 1 and leaves 3, then digit 0 leaves 0,
    /// so the result is "01". Zero or negative input yields an empty string.
    /// </summary>
    private string ToTwoTrackDigits(int value)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        while (value > 0)
        {
            int digit = value % 3;
            switch (digit)
            {
                case 0:
                    value = (value - 3) / 3;
                    break;
                case 1:
                    value = (value - 1) / 3;
                    break;
                case 2:
                    value = (value - 2) / 3;
                    break;
            }
            stringBuilder.Insert(0, digit);
        }
        return stringBuilder.ToString();
    }

    protected override string GetCharPattern(char ch)
    {
        if (Options.PharmaCodeTwoTrack)
        {
            // Subtracting '0' maps the characters '0', '1' and '2' to cases 0 to 2. Any other
            // character, including 's', falls out of this switch.
            switch (ch - 48)
            {
                case 0:
                    return ResourceStrings.GetString("", 58296);
                case 1:
                    return ResourceStrings.GetString("", 59164);
                case 2:
                    return ResourceStrings.GetString("", 60607);
            }
            if (ch == 's')
            {
                return ResourceStrings.GetString("", 61865);
            }
        }
        // One-track digits, and any two-track character that the block above did not match, are
        // looked up here.
        switch (ch)
        {
            case '0':
                return ResourceStrings.GetString("", 59453);
            case '1':
                return ResourceStrings.GetString("", 58702);
            case 's':
                return ResourceStrings.GetString("", 61865);
            default:
                // Any character other than '0', '1' or 's' gets this fallback pattern.
                return ResourceStrings.GetString("", 63636);
        }
    }

    protected override System.Drawing.Size BuildBarRectangles(System.Drawing.Graphics graphics, System.Drawing.Font font)
    {
        // This must run first, because it sets the element widths and overwrites BarHeight, which
        // the loop below reads.
        ComputeDimensions();
        System.Drawing.Size result = default(System.Drawing.Size);
        int x = 0;
        string encoded = GetEncodedText(false);
        // The draw flag flips after every element, even across character boundaries, so elements
        // alternate between drawn bars and skipped gaps, starting with a drawn one.
        bool draw = true;
        for (int i = 0; i < encoded.Length; i++)
        {
            string pattern = GetCharPattern(encoded[i]);
            for (int j = 0; j < pattern.Length; j++)
            {
                char element = pattern[j];
                int width = 0;
                int height = BarHeight;
                int y = 0;
                switch (element)
                {
                    case 'w':
                        width = wideBarWidth;
                        break;
                    case 'n':
                        width = narrowBarWidth;
                        break;
                    case '0':
                        width = spaceWidth;
                        break;
                    case '1':
                        width = narrowBarWidth;
                        // Element '1' fills the lower half and '2' fills the upper half. With
                        // BarHeight 25, '1' is at y 12 with height 13 and '2' has height 12, so
                        // the two halves together always cover the full height.
                        y = BarHeight / 2;
                        height = BarHeight - BarHeight / 2;
                        break;
                    case '2':
                        width = narrowBarWidth;
                        y = 0;
                        height = BarHeight / 2;
                        break;
                    case '3':
                        width = narrowBarWidth;
                        break;
                    case 's':
                        width = supplementaryBarWidth;
                        // This widens the gap before the supplementary bar. A preceding gap of
                        // spaceWidth becomes supplementaryGap. In standard mode at 300 dpi that
                        // means 18 pixels instead of 12, so x moves 6 pixels further.
                        x += supplementaryGap - spaceWidth;
                        break;
                }
                if (draw)
                {
                    barRectangles.Add(new System.Drawing.Rectangle(x, y, width, height));
                }
                x += width;
                draw = !draw;
            }
        }
        // The width is the final x, so it includes the width of the last element even when that
        // element was a skipped gap.
        result.Width = x;
        result.Height = BarHeight;
        return result;
    }

    private void ComputeDimensions()
    {
        System.Drawing.SizeF measuredSize = MeasuredSize;
        // The width of MeasuredSize is used as dots per inch for every millimetre conversion
        // below.
        float dpi = measuredSize.Width;
        if (Options.PharmaCodeTwoTrack)
        {
            // Two-track mode sets only the narrow width, the space and the height. The wide and
            // supplementary sizes keep whatever values they already had.
            narrowBarWidth = MillimetersToPixels(1.0, dpi);
            spaceWidth = MillimetersToPixels(1.0, dpi);
            barHeightPixels = MillimetersToPixels(8.0, dpi);
        }
        else if (Options.PharmaCodeMiniature)
        {
            narrowBarWidth = MillimetersToPixels(0.3499999940395355, dpi);
            // The wide bar is three narrow bars. At 300 dpi, 0.35 mm becomes 4.13 pixels, which
            // rounds up to 5, so a wide bar is 15 pixels.
            wideBarWidth = narrowBarWidth * 3;
            spaceWidth = MillimetersToPixels(0.6499999761581421, dpi);
            supplementaryGap = MillimetersToPixels(1.0, dpi);
            barHeightPixels = MillimetersToPixels(6.0, dpi);
            supplementaryBarWidth = MillimetersToPixels(1.0, dpi);
        }
        else
        {
            narrowBarWidth = MillimetersToPixels(0.5, dpi);
            wideBarWidth = narrowBarWidth * 3;
            spaceWidth = MillimetersToPixels(1.0, dpi);
            supplementaryGap = MillimetersToPixels(1.5, dpi);
            barHeightPixels = MillimetersToPixels(8.0, dpi);
            supplementaryBarWidth = MillimetersToPixels(1.5, dpi);
        }
        // This replaces the BarHeight set by the caller with the fixed millimetre height for the
        // current mode.
        BarHeight = barHeightPixels;
    }

    private static int MillimetersToPixels(double millimeters, float dpi)
    {
        double inches = millimeters * 0.03937000036239624;
        // Rounding up means any positive size at a positive dpi gives at least one pixel. For
        // example, 1 mm at 300 dpi is 11.81 pixels, which becomes 12.
        return (int)System.Math.Ceiling(dpi * inches);
    }

    protected override void DrawBars(System.Drawing.Graphics graphics, System.Drawing.Brush brush, System.Drawing.Point location)
    {
        // The brush must be a SolidBrush, because the as-cast gives null for any other brush and
        // reading Color would then throw.
        System.Drawing.SolidBrush solidBrush = brush as System.Drawing.SolidBrush;
        System.Drawing.Color color = solidBrush.Color;
        for (int i = 0; i < barRectangles.Count; i++)
        {
            System.Drawing.Rectangle rectangle = (System.Drawing.Rectangle)barRectangles[i];
            // The same brush object is recoloured for each rectangle, so the supplementary colour
            // goes on the last rectangle only.
            if (i == barRectangles.Count - 1 && Options.PharmaCodeSupplementaryCode)
            {
                solidBrush.Color = Options.PharmaCodeSupplementaryBarColor;
            }
            else
            {
                // The original colour is put back on every other rectangle, so an earlier
                // recolouring never carries over.
                solidBrush.Color = color;
            }
            graphics.FillRectangle(brush, rectangle.X + location.X, rectangle.Y + location.Y, rectangle.Width, rectangle.Height);
        }
    }
}
