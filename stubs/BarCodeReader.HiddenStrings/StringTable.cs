// Stand-in for the hidden-string accessor that the reader library and its program call
// (StringTable). The real tables are not in the tree: the accessors hand back
// the text they are given, or a placeholder made from the id.
internal static class StringTable
{
    internal static string agf(int id)
    {
        return "#" + id;
    }

    internal static string bfya(string enc, int id)
    {
        return enc;
    }
}
