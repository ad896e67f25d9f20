internal partial class CharCodeMap : CharTableBase
{
    private static readonly ushort[] codes;

    /// <summary>
    /// Looks up c's UTF-16 value in the table; out-of-range characters throw.
    /// </summary>
    public int GetCode(char c)
    {
        return codes[c];
    }
}
