#region Using directives

using System;
using System.Text;
using System.Drawing;

#endregion

internal class Ean5Supplement : BarcodeSymbology
{

    #region Fields

    private static string startConst;
    private static string elementSep;
    private static string validDigits;
    private static string[] evenDigits;
    private static string[] oddDigits;
    private static string[] parityValues;

    #endregion

    #region Constructors

    /// <summary>
    /// Public interface constructor
    /// </summary>
    public Ean5Supplement()
        : base(Bytescout.BarCode.Internal.TrueSymbologyType.EAN5)
    {
    }

    /// <summary>
    /// Private linear symbology constructor
    /// </summary>
    public Ean5Supplement(BarcodeSymbology source) :
        base(source, Bytescout.BarCode.Internal.TrueSymbologyType.EAN5)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets CaptionPosition
    /// <note>EAN-5 symbology supports only above caption position</note>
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
        // EAN-5 symbology requires normalizing to have only five digits
        return "00000";
    }

    /// <summary>
    /// Validates data for requirements.
    /// </summary>
    /// <param name="data">Data string</param>
    /// <param name="isNewData">Validator mode flag</param>
    /// <returns>Returns true if data is valid, false otherwise</returns>
    public override bool ValidateData(string data, bool isNewData)
    {
        // EAN-5 symbology requires only five digits for encoding
        if (data.Length != 5)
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
        return "5";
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
    /// <returns>Always null for EAN-5 symbology</returns>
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

        string buffer = GetPatternLinear(GetEncodedText(false));

        foreach (char ch in buffer)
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
        // Calculates parity string
        string parity = GetParity(data);

        StringBuilder stringBuilder = new StringBuilder();

        // Append first constant
        stringBuilder.Append(startConst);

        // Loop through all parity positions
        for (int i = 0; i < parity.Length; i++)
        {
            int position = data[i] - '0';

            // If parity value on i-position is 'L'
            if (parity[i] == 'L')
            {
                // Take proper encoding based on odd requirement
                stringBuilder.Append(GetEvenDigit(position));
            }
            else
            {
                // Otherwise, take proper encoding based on odd requirement
                stringBuilder.Append(GetOddDigit(position));
            }

            // If this is not the last position
            if (i != parity.Length - 1)
            {
                // Append element separator
                stringBuilder.Append(elementSep);
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Gets parity string for given data
    /// </summary>
    /// <param name="data">Source data</param>
    /// <returns>Returns result string</returns>
    private static string GetParity(string data)
    {
        int parityValue = CalculateParity(data);
        return parityValues[parityValue];
    }

    /// <summary>
    /// Calculates parity index for given data
    /// </summary>
    /// <param name="data">Source data</param>
    /// <returns>Returns result index</returns>
    private static int CalculateParity(string data)
    {
        int result = 0;

        for (int i = 0; i < data.Length; i++)
        {
            int number = data[i] - '0';

            // If i is even
            if (i % 2 == 0)
            {
                result += number * 3;
            }
            else
            {
                result += number * 9;
            }
        }

        // Return modulo 10
        return result % 10;
    }

    /// <summary>
    /// Gets even pattern for digit
    /// </summary>
    /// <param name="position">Digit</param>
    /// <returns>Returns string</returns>
    private static string GetEvenDigit(int position)
    {
        return evenDigits[position];
    }

    /// <summary>
    /// Gets add pattern for digit
    /// </summary>
    /// <param name="position">Digit</param>
    /// <returns>Returns string</returns>
    private static string GetOddDigit(int position)
    {
        return oddDigits[position];
    }

    #endregion

    #region Initialization

    static Ean5Supplement()
    {
        startConst = "1011";
        elementSep = "01";
        validDigits = "0123456789";
        evenDigits = new string[]
		{
			"0011010",
			"0010110",
			"0010011",
			"0011100",
			"0010001",
			"0110000",
			"0011000",
			"0110100",
			"0111100",
			"0001011"
		};
        oddDigits = new string[]
		{
			"0101100",
			"0100100",
			"0110010",
			"0101110",
			"0001010",
			"0111010",
			"0100010",
			"0111110",
			"0101000",
			"0111000"
		};
        parityValues = new string[]
		{
			"GGEEE",
			"GGEEE",
			"GEGEE",
			"EGGEE",
			"GGEEE",
			"GEEGE",
			"EGEGE",
			"EEGGE",
			"EGEEG",
			"EEEGG"
		};
    }

    #endregion
}
