/// <summary>
/// Reads the major and minor version bytes at body offsets 0 and 1, and a build word at offset 2.
/// </summary>
internal class VersionRecord : RecordBase
{
    internal VersionRecord(byte[] container, uint start) : base(container, start) { }
    internal VersionRecord(byte[] container) : this(container, 0) { }

    public byte Major
    {
        get
        {
            return (ReadByte(0));
        }
    }
    public byte Minor
    {
        get
        {
            return (ReadByte(1));
        }
    }

    public ushort Build
    {
        get { return ReadUInt16(2); }
    }
}
