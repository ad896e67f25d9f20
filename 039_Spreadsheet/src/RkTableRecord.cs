/// <summary>
/// Reads six-byte entries counted from this record's first Column. Each holds a 16-bit value at 4 +
/// 6k and an RK-encoded number at 6 + 6k, decoded by RkNumberRecord.DecodeRk. Columns past the body
/// give 0. For example, with Column 3, column 5 reads offsets 16 and 18.
/// </summary>
internal class RkTableRecord : IndexedCellRecord
{
    internal RkTableRecord(byte[] data) : this(data, 0u)
    {
    }

    internal RkTableRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public ushort GetRowIndex(ushort column)
    {
        int position = 4 + 6 * (column - Column);
        if (position > BodyLength - 2)
            return 0;
        return ReadUInt16(position);
    }

    public double GetRkValue(ushort column)
    {
        int position = 6 + 6 * (column - Column);
        if (position > BodyLength)
            return 0d;
        return RkNumberRecord.DecodeRk(ReadUInt32(position));
    }

    public ushort LastEntry
    {
        get { return ReadUInt16(BodyLength - 2); }
    }
}
