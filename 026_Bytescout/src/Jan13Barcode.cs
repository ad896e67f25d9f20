using System;

using Bytescout.BarCode.Internal;

/// <summary>
///     The JAN13 Barcode is an EAN type barcode that returns a barcode with 13 character length. 
///     This class implements the Generator for the stuff that are specific to JAN13.
/// </summary>
internal class Jan13Barcode : Ean13Symbology
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="Jan13Barcode"/>
    ///     class.
    /// </summary>
    public Jan13Barcode()
    {
        symbologyType = TrueSymbologyType.JAN13;
    }

    /// <summary>
    ///     Initializes an instance of <see cref="Jan13Barcode"/> class.
    /// </summary>
    /// <param name="barcodeProps">
    ///     The <see cref="BarcodeSymbology"/> object describes properties of barcode.
    /// </param>
    public Jan13Barcode(BarcodeSymbology barcodeProps) : base(barcodeProps) 
    {
        symbologyType = TrueSymbologyType.JAN13;
    }

    /// <summary>
    ///     Gets the default data of barcode type.
    /// </summary>
    protected override string GetDefaultData()
    {
        return ResourceStrings.akef("", 60046);
    }

    /// <summary>
    ///     Validates the specified text and type is correct, for a particular barcode type.
    /// </summary>
    /// <param name="value">Value is a checked value.</param>
    /// <param name="isChecked">If True then the text is previously checked.</param>
    public override bool ValidateData(string value, bool isChecked)
    {
        if (value.Length != 10)
            return false;

        foreach (char ch in value)
        {
            if (Digits.IndexOf(ch) == -1)
                return false;
        }

        return true;
    }

    /// <summary>
    ///     Gets the hint text of barcode type.
    /// </summary>
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.akef("", 58167);
    }

    /// <summary>
    ///     Generates an valid encoding. 
    /// </summary>
    /// <param name="check">If True the encoding is verified before generation.</param>
    public override string GetEncodedText(bool check)
    {
        return ResourceStrings.akef("", 60029) + EncodedData + this.ComputeCheckDigit(ResourceStrings.akef("", 60029) + EncodedData);
    }
}
