internal partial class CharWidthTable : CharTableBase
  {
    private static readonly System.UInt16[] charWidths;
    public int GetCharWidth(char ch)
    {
      // Looks up the width by the character's UTF-16 code value; codes past the array's end throw.
      return charWidths[(int)ch];
    }
 }
