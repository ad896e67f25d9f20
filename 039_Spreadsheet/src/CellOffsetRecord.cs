internal class CellOffsetRecord : IndexedCellRecord
{
    internal CellOffsetRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal CellOffsetRecord(byte[] data) : this(data, 0u)
    {
    }

    public ushort GetCellOffset(ushort column)
    {
        // Offsets are two bytes each, counted from this record's first column; columns past the
        // stored offsets give 0.
        int position = 4 + 2 * (column - Column);
        if (position >= BodyLength - 2)
            return 0;
        return ReadUInt16(position);
    }

    public ushort TrailingValue
    {
        get { return ReadUInt16(BodyLength - 2); }
    }
}
