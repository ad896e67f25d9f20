/// <summary>
/// Exposes only the second 16-bit body word, at offset 2; the first word is never read.
/// </summary>
internal class ShortRecord : RecordBase
{
	internal ShortRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal ShortRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	public ushort SecondWord
	{
		get { return ReadUInt16(2); }
	}
}
