internal partial class CharCodeMap3 : CharLookupBase
{
    /// <summary>
    /// Indexed directly by each character's UTF-16 code unit value.
    /// </summary>
    private static readonly ushort[] codes;

    public int GetCode(char character)
    {
        // Widening the stored ushort keeps every result non-negative.
        return (int)CharCodeMap3.codes[(int)character];
    }
}
