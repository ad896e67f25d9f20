/// <summary>
/// Reads byte-packed fields that follow the IndexedCellRecord part. Body byte 4 holds a 6-bit level
/// and two flag bits, byte 5 holds a 6-bit alignment and two high bits, byte 6 holds a width, and a
/// byte string starts at byte 7.
/// </summary>
internal class DataFormatRecord : IndexedCellRecord
{
    internal DataFormatRecord(byte[] container) : this(container, 0) { }
    internal DataFormatRecord(byte[] container, uint start) : base(container, start) { }

    public ushort Level
    {
        get
        {
            return (ushort)(ReadByte(4) & 0x3F);
        }
    }
    public ushort IsHidden
    {
        get
        {
            // IsHidden, IsCollapsed and Rotation return the masked bits unshifted, for example
            // 0x40 or 0 rather than 1 or 0.
            return (ushort)(ReadByte(4) & 0x40);
        }
    }
    public ushort IsCollapsed
    {
        get
        {
            return (ushort)(ReadByte(4) & 0x80);
        }
    }
    public ushort Alignment
    {
        get
        {
            return (ushort)(ReadByte(5) & 0x3F);
        }
    }
    public ushort Rotation
    {
        get
        {
            return (ushort)(ReadByte(5) & 0xC0);
        }
    }

    public ushort Width
    {
        get
        {
            return ReadByte(6);
        }
    }

    public string Name
    {
        get
        {
            return StringCodec.ReadByteString(recordData, bodyOffset + 7);
        }
    }
}
