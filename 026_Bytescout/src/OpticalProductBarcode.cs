using System.Text;

using Bytescout.BarCode.Internal;

/// <summary>
/// Optical Product Code barcode generator
/// </summary>
internal class OpticalProductBarcode : NumericBarcodeBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="OpticalProductBarcode"/>
    ///     class.
    /// </summary>
    public OpticalProductBarcode()
    {
        symbologyType = TrueSymbologyType.OpticalProduct;
    }

    /// <summary>
    ///     Initializes an instance of <see cref="OpticalProductBarcode"/> class.
    /// </summary>
    /// <param name="barcodeProps">
    ///     The <see cref="BarcodeSymbology"/> object describes properties of barcode.
    /// </param>
    public OpticalProductBarcode(BarcodeSymbology barcodeProps) : base(barcodeProps) 
    {
        symbologyType = TrueSymbologyType.OpticalProduct;
    }

    /// <summary>
    ///     Validates the specified text and type is correct, for a particular barcode type.
    /// </summary>
    /// <param name="value">Value is a checked value.</param>
    /// <param name="isChecked">If True then the text is previously checked.</param>
    public override bool ValidateData(string value, bool isChecked)
    {
        if (value.Length != 9)
            return false;

        return base.ValidateData(value, isChecked);
    }

    /// <summary>
    ///     Gets the hint text of barcode type.
    /// </summary>
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.akef("", 61182);
    }

    /// <summary>
    ///     Gets the default data of barcode type.
    /// </summary>
    protected override string GetDefaultData()
    {
        return ResourceStrings.akef("", 60206);
    }

    /// <summary>
    ///     Generates an valid encoding. 
    /// </summary>
    /// <param name="check">If True the encoding is verified before generation.</param>
    public override string GetEncodedText(bool check)
    {
        // Append an check character
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append(EncodedData);
        char ch = ComputeCheckDigit(EncodedData);

        sb.Append(ch);

        return sb.ToString();
    }

    /// <summary>
    /// Calculates the check digit of a string
    /// </summary>
    /// <param name="numberString">Number to calculate the check digit from</param>
    /// <returns>Check character</returns>
    protected override char ComputeCheckDigit(string numberString)
    {
        int sum = 0;

        for (int i = 0; i < numberString.Length; i++)
        {
            int value = (i%2 != 0)? GetDigitValue(numberString[i]): GetDigitValue(numberString[i]) * 2;
            if (value < 10)
                sum += value;
            else
                sum += (value / 10) + (value % 10);
        }
        int checkDigit = 10 - sum % 10;
        if (checkDigit == 10)
            checkDigit = 0;
        return _numDigitCodes[checkDigit];

    }
}
