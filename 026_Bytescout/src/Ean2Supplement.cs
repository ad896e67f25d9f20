#region Using directives

using System;
using System.Text;
using System.Drawing;

#endregion

internal class Ean2Supplement : BarcodeSymbology
{

    #region Fields

    private static string startConstLeft;
    private static string middleConstLeft;
    private static string validDigits;
    private static string[] evenDigit;
    private static string[] oddDigit;

    #endregion

    #region Constructors

    /// <summary>
    /// Public interface constructor
    /// </summary>
    public Ean2Supplement()
        : base(Bytescout.BarCode.Internal.TrueSymbologyType.EAN2)
    {
    }

    /// <summary>
    /// Private linear symbology constructor
    /// </summary>
    public Ean2Supplement(BarcodeSymbology source) :
        base(source, Bytescout.BarCode.Internal.TrueSymbologyType.EAN2)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets CaptionPosition
    /// <note>EAN-2 symbology supports only above caption position</note>
    /// </summary>
    public override Bytescout.BarCode.CaptionPosition CaptionLocation
    {
        get
        {
            return Bytescout.BarCode.CaptionPosition.Above;
        }

        set
        {
            base.CaptionLocation = value;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    ///  Gets default data for current symbology.
    /// </summary>
    protected override string GetDefaultData()
    {
        // EAN-2 symbology requires normalizing to have only two digits
        return "00";
    }

    /// <summary>
    /// Validates data for requirements.
    /// </summary>
    /// <param name="data">Data string</param>
    /// <param name="isNewData">Validator mode flag</param>
    /// <returns>Returns true if data is valid, false otherwise</returns>
    public override bool ValidateData(string data, bool isNewData)
    {
        // EAN-2 symbology requires only two digits for encoding
        if (data.Length != 2)
        {
            return false;
        }

        foreach (char digit in data)
        {
            if (validDigits.IndexOf(digit) == -1)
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
        return "2";
    }

    /// <summary>
    /// Gets actual text to draw. Depends on caption position.
    /// </summary>
    /// <param name="before">Indicates whether text is located before.</param>
    /// <returns>String to draw</returns>
    public override string GetEncodedText(bool before)
    {
        string text = this.EncodedData;

        if (this.Options.EANDrawQuietZoneIndicator && before)
            text += ">";

        return text;
    }

    /// <summary>
    /// Gets pattern for a character.
    /// </summary>
    /// <param name="location">Source character.</param>
    /// <returns>Always null for EAN-2 symbology</returns>
    protected override string GetCharPattern(char location)
    {
        return null;
    }

    /// <summary>
    /// Calculates barcode size.
    /// </summary>
    /// <param name="graphics">Source graphics</param>
    /// <param name="font">Type face</param>
    /// <returns>Returns barcode size</returns>
    protected override Size BuildBarRectangles(
        Graphics graphics, Font font)
    {
        Size barcodeSize = new Size();

        int baseX = 0;
        int baseY = 0;

        string dummyBuffer = GetPatternLinear(GetEncodedText(false));

        foreach (char ch in dummyBuffer)
        {
            bool flag = false;

            if (ch == '1')
            {
                flag = true;
            }

            // If flag is set
            if (flag)
            {
                // Add rectangle element
                this.barRectangles.Add(new Rectangle(
                    baseX, baseY, this.NarrowBarWidth, this.BarHeight));
            }

            // Increase X-coordinate
            baseX += this.NarrowBarWidth;
        }

        barcodeSize.Width = baseX;
        barcodeSize.Height = this.BarHeight;

        return barcodeSize;
    }

    /// <summary>
    /// Calculates bar pattern with data parity
    /// </summary>
    /// <param name="data">Source data</param>
    /// <returns>Returns result string</returns>
    private static string GetPatternLinear(string data)
    {
        // Convert string to integer
        int data0 = Convert.ToInt32(data);

        // Get parity value index
        int parityIndex = data0 % 4;

        // Check even requirement for parity index
        bool even = false;

        // Check odd requirement for data
        bool odd = false;

        // Initialize even and odd flags
        switch (parityIndex)
        {
            case 0:
                even = true;
                odd = true;
                break;
            case 1:
                even = true;
                odd = false;
                break;
            case 2:
                even = false;
                odd = true;
                break;
            case 3:
                even = false;
                odd = false;
                break;
        }

        StringBuilder stringBuilder = new StringBuilder();

        // Append first simbol
        stringBuilder.Append(startConstLeft);

        // If first data digit is even
        if (even)
        {
            // Take proper encoding based on odd requirement
            stringBuilder.Append(GetEvenDigitLinear(data0 / 10));
        }
        else
        {
            // Otherwise, take proper encoding based on odd requirement
            stringBuilder.Append(GetOddDigitLinear(data0 / 10));
        }

        // Elements separator
        stringBuilder.Append(middleConstLeft);

        // If second data digit is even
        if (odd)
        {
            // Take proper encoding based on odd requirement
            stringBuilder.Append(GetEvenDigitLinear(data0 % 10));
        }
        else
        {
            // Otherwise, take proper encoding based on odd requirement
            stringBuilder.Append(GetOddDigitLinear(data0 % 10));
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Gets even pattern for digit
    /// </summary>
    /// <param name="a">Digit</param>
    /// <returns>Returns string</returns>
    private static string GetEvenDigitLinear(int a)
    {
        return evenDigit[a];
    }

    /// <summary>
    /// Gets add pattern for digit
    /// </summary>
    /// <param name="a">Digit</param>
    /// <returns>Returns string</returns>
    private static string GetOddDigitLinear(int a)
    {
        return oddDigit[a];
    }

    #endregion

    #region Initialization

    static Ean2Supplement()
    {
        startConstLeft = "1011";
        middleConstLeft = "01";
        validDigits = "0123456789";
        evenDigit = new string[]
		{
			"0001101",
			"0011001",
			"0010011",
			"0111101",
			"0100011",
			"0110001",
			"0101111",
			"0111011",
			"0110111",
			"0001011"
		};
        oddDigit = new string[]
		{
			"0100111",
			"0110011",
			"0011011",
			"0100001",
			"0011101",
			"0111001",
			"0000101",
			"0010001",
			"0001001",
			"0010111"
		};
    }

    #endregion
}
