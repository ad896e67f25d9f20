using System;

using Bytescout.BarCode.Internal;

/// <summary>
///     The Numly barcode, built on the Code 39 generator. This class 
///     implements the Generator for the stuff that are specific to Numly.
/// </summary>
internal class SpacedNumericBarcode : Code39Symbology
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="SpacedNumericBarcode"/>
    ///     class.
    /// </summary>
    public SpacedNumericBarcode()
    {
        symbologyType = TrueSymbologyType.Numly;
    }

    /// <summary>
    ///     Initializes an instance of <see cref="SpacedNumericBarcode"/> class.
    /// </summary>
    /// <param name="barcodeProps">
    ///     The <see cref="BarcodeSymbology"/> object describes properties of barcode.
    /// </param>
    public SpacedNumericBarcode(BarcodeSymbology barcodeProps) : base(barcodeProps) 
    {
        symbologyType = TrueSymbologyType.Numly;
    }

    private static string FilterString(string text)
    {
        return text.Replace(ResourceStrings.akef("", 59039), string.Empty);
    }

    /// <summary>
    ///     Validates the specified text and type is correct, for a particular barcode type.
    /// </summary>
    /// <param name="value">Value is a checked value.</param>
    /// <param name="isChecked">If True then the text is previously checked.</param>
    public override bool ValidateData(string value, bool isChecked)
    {
        value = FilterString(value);
        if (value.Length != 19)
            return false;

        return base.ValidateData(value, isChecked);
    }

    /// <summary>
    ///     Gets the hint text of barcode type.
    /// </summary>
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.akef("", 58978);
    }

    /// <summary>
    /// Returns the default data of barcode type.
    /// </summary>
    protected override string GetDefaultData()
    {
        return ResourceStrings.akef("", 58758);
    }

    /// <summary>
    /// Generates an valid encoding. 
    /// </summary>
    /// <param name="check">If True the encoding is verified before generation.</param>
    public override string GetEncodedText(bool check)
    {
        string str = FilterString(EncodedData);

        if (check)
        {
            str = str.Insert(5, ResourceStrings.akef("", 57681));
            str = str.Insert(12, ResourceStrings.akef("", 57681));
            str = str.Insert(19, ResourceStrings.akef("", 57681));
            str = ResourceStrings.akef("", 59987) + str;
        }
        else
            str = ResourceStrings.akef("", 58478) + str + ResourceStrings.akef("", 58478);

        return str;
    }
}
