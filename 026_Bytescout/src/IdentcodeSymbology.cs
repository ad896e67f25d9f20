/// <summary>
/// Handles Deutsche Post Identcode data: '-' and ' ' separators are stripped before the
/// 11-character length check and before the weighted check digit is computed. The check digit is
/// always part of the encoded text, but it reaches the caption only when AddChecksumToCaption is
/// set, and captions are split into space-separated groups.
/// </summary>
internal class IdentcodeSymbology : NumericBarcodeBase
{
    public IdentcodeSymbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.DeutschePostIdentcode;
    }

    public IdentcodeSymbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.DeutschePostIdentcode;
    }

    public override bool ValidateData(string data, bool strict)
    {
        data = RemoveSeparators(data);
        if (data.Length != 11)
        {
            return false;
        }
        return base.ValidateData(data, strict);
    }

    private static string RemoveSeparators(string data)
    {
        return data.Replace("-", "").Replace(" ", "");
    }

    public override string GetAllowedCharsHint()
    {
        return "DPIDENT";
    }

    protected override string GetDefaultData()
    {
        return "0123456789";
    }

    public override string GetEncodedText(bool forDisplay)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append(RemoveSeparators(this.EncodedData));
        char value;
        if (this.AddChecksumToCaption || !forDisplay)
        {
            value = this.ComputeCheckDigit(RemoveSeparators(this.EncodedData));
            stringBuilder.Append(value);
        }
        string text = stringBuilder.ToString();
        if (forDisplay)
        {
            // Each insert shifts later positions, so the offsets refer to the string already
            // changed: "01234567890" becomes "01 234  567 890".
            text = text.Insert(2, " ");
            text = text.Insert(6, "  ");
            text = text.Insert(10, " ");
            if (this.AddChecksumToCaption)
            {
                text = text.Insert(14, "  ");
            }
        }
        return text;
    }

    protected override char ComputeCheckDigit(string data)
    {
        int sum = 0;
        for (int i = data.Length - 1; i >= 0; i--)
        {
            if ((i) % 2 == 0)
            {
                sum += 4 * NumericBarcodeBase.DigitValue(data[i]);
            }
            else
            {
                sum += 9 * NumericBarcodeBase.DigitValue(data[i]);
            }
        }
        // Weights are 4 at even indices and 9 at odd ones. A weighted sum of 305 gives 10 - 5 = 5;
        // a sum ending in 0 gives 10, which is mapped to 0 so DigitChars is indexed within 0..9.
        int checkDigit = 10 - (sum % 10);
        if (checkDigit == 10)
        {
            checkDigit = 0;
        }
        return NumericBarcodeBase.DigitChars[checkDigit];
    }
}
