/// <summary>
/// Exposes the first 16-bit word of a record body as Value, read from a buffer at an optional
/// offset.
/// </summary>
internal class WordRecord : RecordBase
{
	internal WordRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal WordRecord(byte[] inbuffer,  uint startOffset) : base(inbuffer, startOffset) { }

	public ushort Value
	{
		get { return ReadUInt16(0); }
	}
}
