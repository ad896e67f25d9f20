/// <summary>
/// Reads a count at body offset 0 followed by eight-byte ranges of four 16-bit values.
/// GetMergedRange(i) reads from 2 + 8i, and callers must keep i below RangeCount. For example,
/// index 1 reads offsets 10, 12, 14 and 16 and passes them to CellRangeAddress in that order.
/// </summary>
internal class MergedCellsRecord : RecordBase
{
    internal MergedCellsRecord(byte[] data) : this(data, 0u)
    {
    }

    internal MergedCellsRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public ushort RangeCount
    {
        get { return ReadUInt16(0); }
    }

    public Bytescout.Spreadsheet.BaseClasses.CellRangeAddress GetMergedRange(ushort index)
    {
        ushort first = ReadUInt16(2 + 8 * index);
        ushort second = ReadUInt16(4 + 8 * index);
        ushort third = ReadUInt16(6 + 8 * index);
        ushort fourth = ReadUInt16(8 + 8 * index);
        return new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(first, second, third, fourth);
    }
}
