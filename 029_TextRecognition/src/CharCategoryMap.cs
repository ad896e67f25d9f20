internal partial class CharCategoryMap : CharLookupBase
{
    private static readonly ushort[] categoryTable;
    public int GetCategory(char c)
    {
        // Direct lookup by UTF-16 code unit; codes past the table's end throw
        // IndexOutOfRangeException.
        return CharCategoryMap.categoryTable[(int)c];
    }
}
