internal partial class CharCodeTable3 : CharLookupBase
{
#pragma warning disable CA1810 // Initialize reference type static fields inline
    /// <summary>
    /// Shared by all instances, and indexed directly by a character's numeric value.
    /// </summary>
    private static readonly ushort[] codes;
#pragma warning restore CA1810 // Initialize reference type static fields inline
    public int GetCode(char ch)
    {
        // 'A' reads codes[65]; characters past the array's end throw IndexOutOfRangeException.
        return codes[ch];
    }
}
