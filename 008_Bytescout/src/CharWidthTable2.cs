internal partial class CharWidthTable2 : CharTableBase
{
    /// <summary>
    /// Looks up by UTF-16 code unit; codes past the table's end throw.
    /// </summary>
    public int GetWidth(char character) => widths[(int) character];

    public CharWidthTable2()
    {
    }

    /// <summary>
    /// One table shared by every instance.
    /// </summary>
    private static readonly ushort[] widths;
}
