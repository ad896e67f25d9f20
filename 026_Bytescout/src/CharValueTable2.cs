internal partial class CharValueTable2 : CharTableBase
{
    private static readonly ushort[] values;

    public int GetValue(char c)
    {
        // Indexes by the char's UTF-16 code unit, widening the stored ushort to int.
        return values[(int)c];
    }
}
