using System.Drawing;

using Bytescout.BarCode.Internal;

/// <summary>
///     The ITF-14 type barcode, the same as the Interleaved Two-of-Five bar code but 
///     with a fixed data length of 14 characters.
/// </summary>
internal class Itf14Barcode : NumericBarcodeBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="Itf14Barcode"/>.
    /// </summary>
    public Itf14Barcode()
    {
        symbologyType = TrueSymbologyType.ITF14;
    }

    /// <summary>
    ///     Initializes an instance of <see cref="Itf14Barcode"/> class.
    /// </summary>
    /// <param name="barcodeProps">
    ///     The <see cref="BarcodeSymbology"/> object describes properties of barcode.
    /// </param>
    public Itf14Barcode(BarcodeSymbology barcodeProps) : base(barcodeProps) 
    {
        symbologyType = TrueSymbologyType.ITF14;
    }

    /// <summary>
    ///     Gets the hint text of barcode type.
    /// </summary>
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.akef("", 62760);
    }

    /// <summary>
    ///     Validates the specified text and type is correct, for a particular barcode type. If validation is false, barcode can not create.
    /// </summary>
    /// <param name="value">Value is a checked value.</param>
    /// <param name="isChecked">If True then the text is previously checked.</param>
    public override bool ValidateData(string value, bool isChecked)
    {
        int l = value.Length;
        if (l != 13 && l != 14)
            return false;

        return base.ValidateData(value, isChecked);
    }

    /// <summary>
    ///     Generates an valid encoding. 
    /// </summary>
    /// <param name="check">If True the encoding is verified before generation.</param>
    public override string GetEncodedText(bool check)
    {
        if (EncodedData.Length == 13)
            return (EncodedData + ComputeCheckDigit(EncodedData));
        else
            return EncodedData;
    }

    /// <summary>
    /// Returns a simple rectangles that characterises the barcode's bars.
    /// </summary>
    protected override Size BuildBarRectangles(Graphics graphics, Font font)
    {
        Size size = new Size();

        int quietZoneWidth = 4 * this.NarrowBarWidth; 
        int lpLength = 10 * this.NarrowBarWidth;

        int Width = quietZoneWidth + lpLength;
        int x = quietZoneWidth;

        string code = GetEncodedText(false);
        if (code.Length % 2 != 0)
            throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 58598));

        Width += GetStartSignWidth(Width, x);

        // barcode bars
        int wnn = NarrowBarWidth;
        int wnb = NarrowBarWidth * WideBarFactor;
        int h = BarHeight;
        for (int i = 0; i < code.Length - 1; i += 2)
        {
            string octet = GetCharPattern(code[i]);
            string octetNext = GetCharPattern(code[i + 1]);

            for (int j = 0; j < octet.Length; j++)
            {
                int barw = wnn;
                if (octet[j] == 'w')
                    barw = wnb;

                int bnkw = wnn;
                if (octetNext[j] == 'w')
                    bnkw = wnb;

                barRectangles.Add(new Rectangle(Width, x, barw, h));

                Width += barw;
                Width += bnkw;
            }
        }

        // Print Stop sign
        Width += GetStopSignWidth(Width, x);

        barRectangles.Add(new Rectangle(x, 0, Width + lpLength - x, quietZoneWidth));
        barRectangles.Add(new Rectangle(x, h + x, Width + lpLength - x, quietZoneWidth));

        if (!Options.OnlyHorizontalBearerBar)
        {

            barRectangles.Add(new Rectangle(0, 0, x, h + x * 2));
            barRectangles.Add(new Rectangle(Width + lpLength, 0, x, h + x * 2));
        }

        size.Width = Width + x + lpLength;
        size.Height = BarHeight + x * 2;

        return size;
    }
}
