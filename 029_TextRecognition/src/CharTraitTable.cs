internal partial class CharTraitTable : CharLookupBase {
    
	private static readonly ushort[] charTraits;

	
    public CharTraitTable()
    {
    }

    public int GetCharTraits(char c)
    {
        // Uses the char's UTF-16 code unit as the index and widens the stored ushort to int.
        return charTraits[(int)c];
    }
}
