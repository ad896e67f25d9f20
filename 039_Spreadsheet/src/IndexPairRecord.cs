/// <summary>
/// Reads two consecutive 16-bit words at body offsets 0 and 2 of a record parsed from a buffer.
/// </summary>
internal class IndexPairRecord : RecordBase
{
    internal IndexPairRecord(byte[] inbuffer) : this(inbuffer, 0) { }

    internal IndexPairRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

    public ushort FirstIndex
    {
        get { return ReadUInt16(0); }
    }

    public ushort SecondIndex
    {
        get { return ReadUInt16(2); }
    }

}
