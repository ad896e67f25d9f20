/// <summary>
/// Pair of separator strings that ArrayPtg uses when building array text.
/// </summary>
struct ArraySeparators
{
    public string ColumnSeparator, RowSeparator;
    public ArraySeparators(string columnSeparator, string rowSeparator)
    {
        ColumnSeparator = columnSeparator;
        RowSeparator = rowSeparator;
    }
}
