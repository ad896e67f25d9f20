/// <summary>
/// Encodes characters from ValidCharacters as bit strings, appends an 8-bit CRC from Crc8Table, and
/// draws each bit as a narrow or wide bar in a cell of fixed width. The static constructor fills
/// the character set, the seed and the start and stop patterns. BuildBarRectangles frames the
/// encoded bits with the start pattern, the CRC bits, a full cell bar and the stop pattern, and it
/// rejects bit strings whose length is not a multiple of four.
/// </summary>
internal class PlesseyBarcode : BarcodeSymbology
{
    protected static string ValidCharacters;

    protected static int crcSeed;

    protected static string startPattern;

    protected static string stopPattern;

    /// <summary>
    /// The static constructor runs before any instance field initializer, so this table always gets
    /// the seed 233.
    /// </summary>
    private Crc8Table crcTable = new Crc8Table(crcSeed);

    public PlesseyBarcode()
        : base(Bytescout.BarCode.Internal.TrueSymbologyType.Plessey)
    {
    }

    public PlesseyBarcode(BarcodeSymbology source)
        : base(source, Bytescout.BarCode.Internal.TrueSymbologyType.Plessey)
    {
    }

    public override bool ValidateData(string data, bool strict)
    {
        string text = data;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // Every character must be in ValidCharacters, so an empty string passes.
            if (ValidCharacters.IndexOf(c) == -1)
            {
                return false;
            }
        }
        return true;
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 59219);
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
            for (int i = 0; i < EncodedData.Length; i++)
            {
                // The non-plain form is the concatenation of each character's pattern, in input
                // order.
                stringBuilder.Append(GetCharPattern(EncodedData[i]));
            }
        }
        return stringBuilder.ToString();
    }

    protected override string GetCharPattern(char ch)
    {
        switch (ch)
        {
            case '0':
                return ResourceStrings.GetString("", 62731);
            case '1':
                return ResourceStrings.GetString("", 60527);
            case '2':
                return ResourceStrings.GetString("", 60557);
            case '3':
                return ResourceStrings.GetString("", 63651);
            case '4':
                return ResourceStrings.GetString("", 59158);
            case '5':
                return ResourceStrings.GetString("", 62810);
            case '6':
                return ResourceStrings.GetString("", 60823);
            case '7':
                return ResourceStrings.GetString("", 59970);
            case '8':
                return ResourceStrings.GetString("", 59063);
            case '9':
                return ResourceStrings.GetString("", 57835);
            case 'A':
                return ResourceStrings.GetString("", 59857);
            case 'B':
                return ResourceStrings.GetString("", 63208);
            case 'C':
                return ResourceStrings.GetString("", 57954);
            case 'D':
                return ResourceStrings.GetString("", 57504);
            case 'E':
                return ResourceStrings.GetString("", 61414);
            case 'F':
                return ResourceStrings.GetString("", 62765);
            default:
                // Unlisted characters get the same pattern as '0', which is the same resource id.
                return ResourceStrings.GetString("", 62731);
        }
    }

    protected string ComputeCrcBits(string bits)
    {
        int remainder = bits.Length % 8;
        // Since BuildBarRectangles only passes lengths that are multiples of 4, the remainder here
        // is either 0 or 4.
        if (remainder != 0)
        {
            bits = ResourceStrings.GetString("", 58826) + bits;
        }
        int byteCount = bits.Length / 8;
        byte[] array = new byte[byteCount];
        for (int i = 0; i < byteCount; i++)
        {
            // Each 8-character chunk is parsed as base 2, so every character must be '0' or '1'.
            array[i] = System.Convert.ToByte(bits.Substring(i * 8, 8), 2);
        }
        string text = System.Convert.ToString(crcTable.ComputeChecksum(array), 2);
        // The checksum's binary form is padded at the front until it has at least 8 characters.
        while (text.Length < 8)
        {
            text = text.Insert(0, ResourceStrings.GetString("", 61241));
        }
        return text;
    }

    protected override System.Drawing.Size BuildBarRectangles(System.Drawing.Graphics graphics, System.Drawing.Font font)
    {
        System.Drawing.Size result = default(System.Drawing.Size);
        int x = 0;
        int y = 0;
        string text = GetEncodedText(false);
        // Rejecting lengths that are not multiples of four happens before any rectangle is added.
        if (text.Length % 4 != 0)
        {
            throw new Bytescout.BarCode.BarcodeException(ResourceStrings.GetString("", 58553));
        }
        string bits = startPattern + text + ComputeCrcBits(text);
        int narrowWidth = NarrowBarWidth;
        int moduleWidth = narrowWidth * 5;
        // Each bit takes a cell of five narrow widths. A wide bar is 54% of that cell, rounded.
        // For example, a narrow width of 2 gives a cell of 10 and a wide bar of 5.
        int wideWidth = (int)System.Math.Round(moduleWidth * 0.54);
        int height = BarHeight;
        // A leading margin of one narrow width comes before the first bar.
        x += narrowWidth;
        for (int i = 0; i < bits.Length; i++)
        {
            int width = narrowWidth;
            if (bits[i] == '1')
            {
                width = wideWidth;
            }
            barRectangles.Add(new System.Drawing.Rectangle(x, y, width, height));
            // x advances by a whole cell whatever the bar width, so bars start at cell boundaries
            // and the leftover part of each cell is space.
            x += moduleWidth;
        }
        // After the data and CRC bits, one bar fills an entire cell.
        barRectangles.Add(new System.Drawing.Rectangle(x, y, moduleWidth, height));
        x += moduleWidth;
        for (int j = 0; j < stopPattern.Length; j++)
        {
            int barWidth = narrowWidth;
            if (stopPattern[j] == '1')
            {
                barWidth = wideWidth;
            }
            x += moduleWidth;
            // Stop bars are aligned to the right edge of their cell, unlike the data bars, which
            // start at the left edge.
            barRectangles.Add(new System.Drawing.Rectangle(x - barWidth, y, barWidth, height));
        }
        // A trailing margin of one narrow width matches the leading one and is counted in the
        // returned width.
        x += narrowWidth;
        result.Width = x;
        result.Height = height;
        return result;
    }

    static PlesseyBarcode()
    {
        string text = ResourceStrings.GetString("", 60359);
        // This seed must be set before any instance is created, because each instance's crcTable
        // is built from it.
        crcSeed = 233;
        startPattern = ResourceStrings.GetString("", 60525);
        ValidCharacters = text;
        stopPattern = ResourceStrings.GetString("", 59943);
    }
}
