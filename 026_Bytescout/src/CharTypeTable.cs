internal partial class CharTypeTable : CharTableBase
{
    private static readonly ushort[] charFlags;

    public CharTypeTable()
    {
    }

    public int GetCharFlags(char c)
    {
        // Indexes by the char's UTF-16 code unit value, shared across all instances.
        return charFlags[(int)c];
    }
}
