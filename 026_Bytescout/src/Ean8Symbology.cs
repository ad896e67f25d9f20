#region Using directives

using System;
using System.Drawing;

#endregion

internal class Ean8Symbology : Ean13Symbology
{
    #region Constructors

    /// <summary>
    /// Public interface constructor
    /// </summary>
    public Ean8Symbology()
    {
        this.symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.EAN8;
    }

    /// <summary>
    /// Internal linear symbology constructor
    /// </summary>
    public Ean8Symbology(BarcodeSymbology source) :
        base(source)
    {
        this.symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.EAN8;
    }

    #endregion

    #region Methods

    /// <summary>
    ///  Gets default data for current symbology.
    /// </summary>
    protected override string GetDefaultData()
    {
        return ResourceStrings.akef("", 61769);
    }

    /// <summary>
    /// Validates data for requirements.
    /// </summary>
    /// <param name="data">Data string</param>
    /// <param name="isNewData">Validator mode flag</param>
    /// <returns>Returns true if data is valid, false otherwise</returns>
    public override bool ValidateData(string data, bool isNewData)
    {
        // EAN-8 symbology can use data with lenght of 7 or 8 digits
        if (data.Length != 7 && data.Length != 8)
        {
            return false;
        }

        // If validator works with user input
        if (isNewData && data.Length == 7)
        {
            return false;
        }

        // If data length is 8 digits
        if (data.Length == 8)
        {
            // Check last digit for requirements
            char checkDigit = ComputeCheckDigit(data.Substring(0, 7));

            if (data[7] != checkDigit)
            {
                return false;
            }
        }

        foreach (char digit in data)
        {
            if (Digits.IndexOf(digit) == -1)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets allowed characters hint
    /// </summary>
    /// <returns>Hint string</returns>
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.akef("", 58624);
    }

    /// <summary>
    /// Gets actual text to draw.
    /// </summary>
    /// <param name="before">Indicates whether text is located before.</param>
    /// <returns>String to draw</returns>
    public override string GetEncodedText(bool before)
    {
        // Extract 7-digit data from buffer
        string data = this.EncodedData.Substring(0, 7);

        // Calculate check digit and append it to data
        return data + ComputeCheckDigit(data).ToString();
    }

    /// <summary>
    /// Computes check digit for EAN-8 data.
    /// </summary>
    /// <param name="text">7-digit barcode text.</param>
    /// <returns>Returns check digit char.</returns>
    protected override char ComputeCheckDigit(string text)
    {
        int result = 0;

        for (int index = 0; index < text.Length; index++)
        {
            // Sum up digit * 3 if index is even
            if (index % 2 == 0)
            {
                result += GetDigitValue(text[index]) * 3;
            }
            else
            {
                // Otherwise sum up digit only
                result += GetDigitValue(text[index]);
            }
        }

        int parityValue = result % 10;

        // If parity value is 0
        if (parityValue == 0)
        {
            // Return 0
            return '0';
        }

        // Otherwise, ruturn right parity char
        return Digits[10 - parityValue];
    }

    /// <summary>
    /// Calculates bar pattern for left group.
    /// </summary>
    /// <param name="x">Horizontal coordinate of barcode.</param>
    /// <param name="y">Vertical coordinate of barcode.</param>
    /// <returns>Returns new horizontal coordinate of barcode.</returns>
    protected override int DrawLeftGroup(int x, int y)
    {
        string selector = GetEncodedText(false);

        // Do 4 times
        for (int counter = 0; counter < 4; counter++)
        {
            // Calculate pattern string
            string pattern = GetOddPattern(selector[counter]);

            // Draw it
            x = DrawBars(pattern, x, y, this.NarrowBarWidth, this.BarHeight);
        }

        return x;
    }

    /// <summary>
    /// Calculates bar pattern for right group.
    /// </summary>
    /// <param name="x">Horizontal coordinate of barcode.</param>
    /// <param name="y">Vertical coordinate of barcode.</param>
    /// <returns>Returns new horizontal coordinate of barcode.</returns>
    protected override int DrawRightGroup(int x, int y)
    {
        string selector = GetEncodedText(false);

        // Do 4 times
        for (int counter = 0; counter < 4; counter++)
        {
            // Calculate pattern string
            string pattern = GetBits(selector[4 + counter]);
            
            // Draw it
            x = DrawBars(pattern, x, y, this.NarrowBarWidth, this.BarHeight);
        }

        return x;
    }

    /// <summary>
    /// Gets left offset of the caption.
    /// </summary>
    /// <param name="graphics">Source graphics</param>
    /// <param name="font">Type face</param>
    /// <returns>Returns base offset for automatic caption placed before, 0 otherwise</returns>
    protected override int GetCaptionLeftOffset(Graphics graphics, Font font)
    {
        if (this.ShowCaption && this.CaptionLocation == Bytescout.BarCode.CaptionPosition.Before)
        {
            return base.GetCaptionLeftOffset(graphics, font);
        }

        return 0;
    }

    /// <summary>
    /// Gets leading digit caption text
    /// </summary>
    /// <returns>Returns nothing</returns>
    protected override string GetLeadingDigit()
    {
        return String.Empty;
    }

    /// <summary>
    /// Gets left group caption text
    /// </summary>
    /// <returns>Returns up to first 4 digits</returns>
    protected override string GetLeftGroupText()
    {
        return this.DisplayText.Substring(0, Math.Min(this.DisplayText.Length - 1, 4));
    }

    /// <summary>
    /// Gets right group caption text
    /// </summary>
    /// <returns>Returns digits from the fifth one on</returns>
    protected override string GetRightGroupText()
    {
        if (this.DisplayText.Length >= 5)
        {
            return this.DisplayText.Substring(4);
        }

        return String.Empty;
    }

    #endregion
}
