/// <summary>
/// Adds only ColumnCount to IndexedCellRecord: the 16-bit value at body offset 6, widened to uint.
/// </summary>
internal class DimensionRecord : IndexedCellRecord
{
    internal DimensionRecord(byte[] data) : this(data, 0u)
    {
    }

    internal DimensionRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public uint ColumnCount
    {
        get { return ReadUInt16(6); }
    }
}
