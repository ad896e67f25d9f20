/*
 * Builds Code 39 barcode text: ValidateData scans the input and decides whether extended encoding
 * is needed, ExpandEncodedText maps each character through a two-entries-per-character table when
 * it is, and GetEncodedText wraps the result in '*' start/stop characters with an optional
 * modulo-43 check character. The extended-encoding flag is instance state set only by
 * ValidateData, so validation must run before text is encoded. GetCharPattern turns each symbol
 * into its nine-element narrow/wide pattern.
 */
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class Code39Symbology : BarcodeSymbology
{
    /// <summary>
    /// Order matters: a character's position is its Code 39 value, used by the checksum, and index
    /// 43 is the '*' start/stop character.
    /// </summary>
    protected static char[] CharacterSet = new char[] {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 
        'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 
        'U', 'V', 'W', 'X', 'Y', 'Z', '-', '.', ' ', '$', 
        '/', '+', '%', '*'};
    /// <summary>
    /// Set by ValidateData and read by ExpandEncodedText; it stays false until validation runs.
    /// </summary>
    private bool useExtendedEncoding;
    /// <summary>
    /// Indexed by character code times two: the pair at 2c and 2c+1 gives the expansion for
    /// character c.
    /// </summary>
    private static string extendedEncodingTable = ResourceStrings.akef("urmtv~yozkyg%h&h2h{h8h~h4iEh7ihhmitii3ihinh7i\"i{i?i~i4i=ink[jEnh7jRjXhmjjj[jojtjZk8iNkPk~k4l8iJlTk\"lFiVlTk=iNkEk~k?mtmki3mTk=mGmxmnkmmtk3n?mzilnknVnIm=mStSmHisi8mkmzitk]kUnTk=nznhnTnxnnl=nGk3oojUl8iUkTl@nonpkhnln{i=oPk}l8mStywtokoou8kinFkCkakk4", 59235);

    public Code39Symbology() : base(TrueSymbologyType.Code39)
    {
        InitializeDefaults();
    }

    public Code39Symbology(BarcodeSymbology source) : base(source, TrueSymbologyType.Code39)
    {
    }

    private void InitializeDefaults()
    {
        AddChecksum = false;
        AddChecksumToCaption = false;
    }
    
    public override bool ValidateData(string text, bool forEncodeAuto)
    {
        // First pass: any character above 127 rejects the whole text before the flag is touched.
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c > 127)
            {
                return false;
            }
            i++;
        }
        useExtendedEncoding = false;
        // Second pass: one character outside CharacterSet, such as a lowercase 'a', switches the
        // whole text to extended encoding. Empty text returns true with the flag false.
        i = 0;
        while (i < text.Length)
        {
            if (IndexOfCharacter(text[i]) == -1)
            {
                useExtendedEncoding = true;
            }
            i++;
        }
        return true;
    }

    public override string GetAllowedCharsHint()
    {
        return "Code 3 of 9";
    }

    public override string GetEncodedText(bool forCaption)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // The encoded form always gets start/stop characters; the caption gets them only when
        // ShowStartStop is set.
        if (Options.ShowStartStop || !forCaption)
        {
            stringBuilder.Append(CharacterSet[43]);
        }
        string text = ExpandEncodedText();
        if (forCaption)
        {
            // The caption shows the data as entered, not its extended expansion.
            stringBuilder.Append(EncodedData);
        }
        else
        {
            stringBuilder.Append(text);
        }
        if (AddChecksum)
        {
            // The check character is computed from the expanded text, so caption and bars share
            // one checksum.
            if ((forCaption && AddChecksumToCaption) || !forCaption)
            {
                int index = CalculateChecksum(text);
                char c = CharacterSet[index];
                stringBuilder.Append(c);
            }
        }
        if (Options.ShowStartStop || !forCaption)
        {
            stringBuilder.Append(CharacterSet[43]);
        }
        return stringBuilder.ToString();
    }
    
    public string ExpandEncodedText()
    {
        string text = EncodedData;
        string result;
        if (useExtendedEncoding)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length * 2);
            string data = EncodedData;
            for (int i = 0; i < data.Length; i++)
            {
                // For 'A' (code 65) the pair is read from positions 130 and 131.
                int tableIndex = data[i] * 2;
                char c = extendedEncodingTable[tableIndex];
                // A '_' first entry means the character expands to the second entry alone;
                // otherwise it expands to two characters.
                if (c != '_')
                {
                    stringBuilder.Append(c);
                }
                stringBuilder.Append(extendedEncodingTable[tableIndex + 1]);
            }
            result = stringBuilder.ToString();
        }
        else
        {
            result = text;
        }
        return result;
    }

    protected override string GetCharPattern(char japanesePostalSpecialChar)
    {
        // Each pattern has nine letters for the alternating bars and spaces of the symbol, n for
        // narrow and w for wide.
        switch (japanesePostalSpecialChar)
        {
            case '0':
                return "nnnwwnwnn";
            case '1':
                return "wnnwnnnnw";
            case '2':
                return "nnwwnnnnw";
            case '3':
                return "wnwwnnnnn";
            case '4':
                return "nnnwwnnnw";
            case '5':
                return "wnnwwnnnn";
            case '6':
                return "nnwwwnnnn";
            case '7':
                return "nnnwnnwnw";
            case '8':
                return "wnnwnnwnn";
            case '9':
                return "nnwwnnwnn";
            case 'A':
                return "wnnnnwnnw";
            case 'B':
                return "nnwnnwnnw";
            case 'C':
                return "wnwnnwnnn";
            case 'D':
                return "nnnnwwnnw";
            case 'E':
                return "wnnnwwnnn";
            case 'F':
                return "nnwnwwnnn";
            case 'G':
                return "nnnnnwwnw";
            case 'H':
                return "wnnnnwwnn";
            case 'I':
                return "nnwnnwwnn";
            case 'J':
                return "nnnnwwwnn";
            case 'K':
                return "wnnnnnnww";
            case 'L':
                return "nnwnnnnww";
            case 'M':
                return "wnwnnnnwn";
            case 'N':
                return "nnnnwnnww";
            case 'O':
                return "wnnnwnnwn";
            case 'P':
                return "nnwnwnnwn";
            case 'Q':
                return "nnnnnnwww";
            case 'R':
                return "wnnnnnwwn";
            case 'S':
                return "nnwnnnwwn";
            case 'T':
                return "nnnnwnwwn";
            case 'U':
                return "wwnnnnnnw";
            case 'V':
                return "nwwnnnnnw";
            case 'W':
                return "wwwnnnnnn";
            case 'X':
                return "nwnnwnnnw";
            case 'Y':
                return "wwnnwnnnn";
            case 'Z':
                return "nwwnwnnnn";
            case '-':
                return "nwnnnnwnw";
            case '.':
                return "wwnnnnwnn";
            case ' ':
                return "nwwnnnwnn";
            case '$':
                return "nwnwnwnnn";
            case '/':
                return "nwnwnnnwn";
            case '+':
                return "nwnnnwnwn";
            case '%':
                return "nnnwnwnwn";
            case '*':
                return "nwnnwnwnn";
        }
        return "5431387784697";
    }

    protected static int IndexOfCharacter(char c)
    {
        int i;
        // Linear scan of the 44 entries; -1 signals a character Code 39 cannot encode directly.
        for (i = 0; i < CharacterSet.Length; i++)
        {
            if (CharacterSet[i] == c)
            {
                return i;
            }
        }
        return -1;
    }
    
    private static int CalculateChecksum(string text)
    {
        // Sums the CharacterSet positions: for "AB", A is 10 and B is 11, sum 21, and 21 % 43 is
        // 21, giving 'L'.
        int sum = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            int index = IndexOfCharacter(c);
            if (index == -1)
            {
                // A character with no CharacterSet position cannot contribute a value, so the
                // checksum fails with a BarcodeException.
                throw new BarcodeException(string.Format(ResourceStrings.akef("zxw{v4tzLn}x3p|y}v{ALHZ]UQQ@Z@FWK]{FICdR%ykSG`U", 62720), c));
            }
            sum += index;
        }
        // The result is 0 to 42, so the check character is never the '*' at index 43.
        return sum % 43;
    }
}
