/// <summary>
/// Reads a 32-bit index at body offset 6 and turns it into a sheet name by looking it up in a
/// StringTableRecord that the caller supplies.
/// </summary>
internal class ExternSheetReference : IndexedCellRecord
{
    internal ExternSheetReference(byte[] data) : this(data, 0u)
    {
    }

    internal ExternSheetReference(byte[] data, uint offset) : base(data, offset)
    {
    }

    public uint ExternSheetIndex
    {
        get { return ReadUInt32(6); }
    }

    public string GetSheetName(StringTableRecord strings)
    {
        return strings.GetString(ExternSheetIndex);
    }
}
