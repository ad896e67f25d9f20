internal partial class CharWidthTable : CharMapBase
{
    private static readonly ushort[] widths = null;

    /// <summary>
    /// Looks up the width stored at the character's UTF-16 code value.
    /// </summary>
    public int GetWidth(char a)
    {
        return widths[(int)a];
    }
}
