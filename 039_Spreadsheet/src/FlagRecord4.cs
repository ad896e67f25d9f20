/// <summary>
/// Reads the first body word; IsEnabled is true only when it is exactly 1.
/// </summary>
internal class FlagRecord4 : RecordBase
{
    internal FlagRecord4(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }

    internal FlagRecord4(byte[] inbuffer) : this(inbuffer, 0){ }

    public bool IsEnabled
    {
        get { return ReadUInt16(0) == 1; }
    }
}
