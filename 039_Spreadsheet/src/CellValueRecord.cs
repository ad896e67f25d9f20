/// <summary>
/// Reads a cell record's fields at fixed body offsets: row and column as 16-bit values, then single
/// bytes at 4, 5 and 7. The format index and the payload both start at body offset 8, so the
/// payload's first two bytes are that index.
/// </summary>
internal class CellValueRecord : RecordBase
{
    internal CellValueRecord(byte[] data) : this(data, 0u)
    {
    }

    internal CellValueRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public ushort Row
    {
        get { return ReadUInt16(0); }
    }

    public ushort Column
    {
        get { return ReadUInt16(2); }
    }

    public byte TypeCode
    {
        get { return ReadByte(4); }
    }

    public byte Attributes
    {
        get { return ReadByte(5); }
    }

    public byte PayloadFlags
    {
        get { return ReadByte(7); }
    }

    public ushort ExtendedFormatIndex
    {
        get { return ReadUInt16(8); }
    }

    public byte[] Payload
    {
        get { return ReadBytes(8, BodyLength - 8); }
    }
}
