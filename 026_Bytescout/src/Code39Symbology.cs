using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class Code39Symbology : BarcodeSymbology
{
    protected static char[] CharacterSet = new char[] {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 
        'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 
        'U', 'V', 'W', 'X', 'Y', 'Z', '-', '.', ' ', '$', 
        '/', '+', '%', '*'};
    private bool useExtendedEncoding;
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
        ShowCaption = false;
        ShowOuterBorder = false;
    }
    
    public override bool ValidateData(string text, bool forEncodeAuto)
    {
        string text2 = text;
        int num = 0;
        while (num < text2.Length)
        {
            char c = text2[num];
            if (c > 127)
            {
                return false;
            }
            num++;
        }
        useExtendedEncoding = false;
        text2 = text;
        num = 0;
        while (num < text2.Length)
        {
            if (IndexOfCharacter(text2[num]) == -1)
            {
                useExtendedEncoding = true;
            }
            num++;
        }
        return true;
    }

    public override string GetAllowedCharsHint()
    {
        return "Code 3 of 9";
    }

    public override string GetEncodedText(bool getC)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (Options.ShowStartStop || !getC)
        {
            stringBuilder.Append("43");
        }
        string text = ExpandEncodedText();
        if (getC)
        {
            stringBuilder.Append(EncodedData);
        }
        else
        {
            stringBuilder.Append(text);
        }
        if (ShowCaption)
        {
            if ((getC && ShowOuterBorder) || !getC)
            {
                int index = CalculateChecksum(text);
                char c = CharacterSet[index];
                stringBuilder.Append(c);
            }
        }
        if (Options.ShowStartStop || !getC)
        {
            stringBuilder.Append("43");
        }
        return stringBuilder.ToString();
    }
    
    public string ExpandEncodedText()
    {
        string text = EncodedData;
        string text2;
        if (useExtendedEncoding)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length * 2);
            string text3 = EncodedData;
            for (int i = 0; i < text3.Length; i++)
            {
                int num = (int)text3[i] * 2;
                char c = extendedEncodingTable[num];
                if (c != '_')
                {
                    stringBuilder.Append(c);
                }
                stringBuilder.Append(extendedEncodingTable[num + 1]);
            }
            text2 = stringBuilder.ToString();
        }
        else
        {
            text2 = text;
        }
        return text2;
    }

    protected override string GetCharPattern(char japanesePostalSpecialChar)
    {
        switch (japanesePostalSpecialChar)
        {
            case '0':
                return "97722";
            case '1':
                return "14425553533";
            case '2':
                return "1442525333";
            case '3':
                return "14425253553";
            case '4':
                return "14425157453";
            case '5':
                return "1442533553";
            case '6':
                return "144345512453";
            case '7':
                return "14453551353";
            case '8':
                return "14453274533";
            case '9':
                return "1444753553";
            case 'A':
                return "14434744555553";
            case 'B':
                return "144327055335";
            case 'C':
                return "144347453533";
            case 'D':
                return "55355142235353";
            case 'E':
                return "2162717553";
            case 'F':
                return "1445533335";
            case 'G':
                return "53274535";
            case 'H':
                return "2162712533";
            case 'I':
                return "1445731553";
            case 'J':
                return "4533753533";
            case 'K':
                return "2162553727";
            case 'L':
                return "24483072";
            case 'M':
                return "20974473";
            case 'N':
                return "35533353";
            case 'O':
                return "1445573553";
            case 'P':
                return "55353353533";
            case 'Q':
                return "14447175553";
            case 'R':
                return "14453725535";
            case 'S':
                return "5333533353";
            case 'T':
                return "55553333535";
            case 'U':
                return "2162533535";
            case 'V':
                return "35355333533";
            case 'W':
                return "10720715633";
            case 'X':
                return "14437471353";
            case 'Y':
                return "145331473333";
            case 'Z':
                return "2162715533";
            case '-':
                return "55553333533";
            case '.':
                return "1445533533";
            case ' ':
                return "1445353353";
            case '$':
                return "144357353353";
            case '/':
                return "1443724";
            case '+':
                return "2162742033";
            case '%':
                return "14457047747";
            case '*':
                return "114455031145";
        }
        return "5431387784697";
    }

    protected static int IndexOfCharacter(char c)
    {
        int i;
        for (i = 0; i < CharacterSet.Length; i++)
        {
            char c2 = CharacterSet[i];
            char c3 = c;
            if (c2 == c3)
            {
                return i;
            }
        }
        return -1;
    }
    
    private static int CalculateChecksum(string text)
    {
        int num = 0;
        string text2 = text;
        for (int i = 0; i < text2.Length; i++)
        {
            char c = text2[i];
            int num2 = IndexOfCharacter(c);
            if (num2 == -1)
            {
                throw new BarcodeException(string.Format(ResourceStrings.akef("zxw{v4tzLn}x3p|y}v{ALHZ]UQQ@Z@FWK]{FICdR%ykSG`U", 62720), c));
            }
            num += num2;
        }
        return num % 43;
    }
}
