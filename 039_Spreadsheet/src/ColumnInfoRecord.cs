/// <summary>
/// Reads a column-range record at fixed body offsets. The 16-bit word at 6 packs two values: its
/// low 15 bits give Width, and its top bit, when set, makes IsVisible false. For example, 0x8100
/// gives width 256, hidden. OutlineLevel keeps the low 12 bits of the word at 14.
/// </summary>
internal class ColumnInfoRecord : RecordBase
{
    internal ColumnInfoRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal ColumnInfoRecord(byte[] data) : this(data, 0u)
    {
    }

    public ushort RowIndex
    {
        get { return ReadUInt16(0); }
    }

    public ushort FirstColumn
    {
        get { return ReadUInt16(2); }
    }

    public ushort LastColumn
    {
        get { return ReadUInt16(4); }
    }

    public uint Width
    {
        get { return (ushort)(ReadUInt16(6) & 32767); }
    }

    public bool IsVisible
    {
        get { return !((ReadUInt16(6) & 32768) == 32768); }
    }

    public ushort XfIndex
    {
        get { return ReadUInt16(12); }
    }

    public ushort OutlineLevel
    {
        get { return (ushort)(ReadUInt16(14) & 4095); }
    }
}
