/*
 * Builds Codabar barcodes. Input is checked against a 20-character alphabet. The encoded text is
 * the data wrapped in the configured start and stop symbols, with an optional check character
 * before the stop symbol. Each character is then mapped to a wide/narrow pattern. The options
 * choose between two check algorithms: a weighted sum rounded up to a multiple of ten, or a sum
 * that includes the start and stop values rounded up to a multiple of sixteen. GetCharIndex
 * supplies every character's value, and both results index back into the same alphabet.
 */
using System;
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

class CodabarSymbology : BarcodeSymbology
{
    public CodabarSymbology() : base(TrueSymbologyType.Codabar)
    {
        Options.ShowStartStop = true;
        AddChecksum = false;
        AddChecksumToCaption = false;
    }

    public CodabarSymbology(BarcodeSymbology source) : base(source, TrueSymbologyType.Codabar) {}

    /// <summary>
    /// fullCheck is not used, and an empty string passes.
    /// </summary>
    public override bool ValidateData(string data, bool fullCheck)
    {
        foreach (Char c in data)
        {
            if(AllowedChars.IndexOf(c) == -1)
                return false;
        }
        
        return true;
    }

    /// <summary>
    /// A character's position in this string is its value: digits 0-9 are 0-9, '-' is 10, '+' is
    /// 15, and 'A' through 'D' are 16-19.
    /// </summary>
    static String AllowedChars = @"0123456789-$:/.+ABCD";

    public override String GetAllowedCharsHint()
    {return "";}

    public override string GetEncodedText(bool forCaption)
    {
        StringBuilder result = new StringBuilder();
        
        // The caption leaves out start and stop only when ShowStartStop is false, while the
        // non-caption text always includes them.
        if(Options.ShowStartStop || !forCaption)
            result.Append(Options.CodabarStartSymbol.ToString());
        result.Append(EncodedData);
        // The check character always goes into the non-caption text when AddChecksum is set, but
        // into the caption only when AddChecksumToCaption is also set.
        if (AddChecksum)
            if(forCaption && AddChecksumToCaption ||
            !forCaption)
                result.Append(GetChecksumChar(EncodedData));
        if(Options.ShowStartStop || !forCaption)
            result.Append(Options.CodabarStopSymbol.ToString());

        return result.ToString();
    }

    protected override String GetCharPattern(Char c)
    {
        switch (c)
        {
        case  '0': return "nnnnnww"; //0
        case  '1': return "nnnnwwn"; //1
        case  '2': return "nnnwnnw"; //2
        case  '3': return "wwnnnnn"; //3
        case  '4': return "nnwnnwn"; //4
        case  '5': return "wnnnnwn"; //5
        case  '6': return "nwnnnnw"; //6
        case  '7': return "nwnnwnn"; //7
        case  '8': return "nwwnnnn"; //8
        case  '9': return "wnnwnnn"; //9
        case  '-': return "nnnwwnn"; //-
        case  '$': return "nnwwnnn"; //$
        case  ':': return "wnnnwnw"; //:
        case  '/': return "wnwnnnw"; /// (slash)
        case  '.': return "wnwnwnn"; //. (period)
        case  '+': return "nnwnwnw"; //+
        case  'A': return "nnwwnwn"; //A
        case  'B': return "nwnwnnw"; //B
        case  'C': return "nnnwnww"; //C
        case  'D': return "nnnwwwn"; //D
        // Characters outside the alphabet get this fallback string instead of an exception.
        default:   return "100101011"; // Error
        }
    }

    char GetChecksumChar(string data)
    {
        if(Options.CodabarChecksumAlgorithm == CodabarChecksumAlgorithm.Simple)
            return CalculateSimpleChecksum(data);

        return CalculateModulo16Checksum(data);
    }

    static char CalculateSimpleChecksum(string data)
    {
        int sum=0;
        for (int i = 0; i < data.Length; i++)
        {
            int value;
            if( i % 2 == 0)
            {
                // Worked example for "12": '1' at position 0 is doubled to 2, and '2' adds 2, so
                // the sum is 4 and the check value is 10-4 = 6, giving '6'.
                value = GetCharIndex(data[i])*2;
                if(value >= 10)
                    sum = sum + value - 9;
                else
                    sum = sum + value;
            }
            else
                sum = sum + GetCharIndex(data[i]);
        }
        
        int total = sum + 0;
        int check=0;
        if(total != 0)
        {
            // This rounds up to the next multiple of ten. An exact multiple gives 10, which the
            // next step turns into 0.
            check = ((total)/10)*10 + 10 - total;
        }
        if(check % 10 == 0)
            check = 0;
        return AllowedChars[check];
    }

    char CalculateModulo16Checksum(string data)
    {
        // Worked example: start A (16), data "1" (1) and stop B (17) sum to 34, so check =
        // 32+16-34 = 14, which is '.'. Results run from 0 to 15, so only digits and "-$:/.+" can
        // appear.
        int sum = GetSpecialSymbolValue(Options.CodabarStartSymbol);
        for (int i = 0; i < data.Length; i++)
        {
            sum += GetCharIndex(data[i]);
        }
        sum += GetSpecialSymbolValue(Options.CodabarStopSymbol);

        int check = ((sum)/16)*16 + 16 - sum;
        if(check % 16 == 0)
            check = 0;
        return AllowedChars[check];
    }

    static int GetCharIndex(Char ch)
    {
        for (int i = 0; i < AllowedChars.Length; i++)
        {
            Char current = AllowedChars[i];
            if(current == ch)
                return i;
        }

        // Checksums computed on data that was never validated fail here.
        throw new BarcodeException(String.Format(@"Invalid character '{0}' in value to encode", ch));
    }

    private static int GetSpecialSymbolValue(CodabarSpecialSymbol symbol)
    {
        switch(symbol)
        {
        case CodabarSpecialSymbol.A:
            return 16;
        case CodabarSpecialSymbol.B:
            return 17;
        case CodabarSpecialSymbol.C:
            return 18;
        // Any value other than A, B or C counts as D (19).
        default:
        case CodabarSpecialSymbol.D:
            return 19;
        }
    }
}
