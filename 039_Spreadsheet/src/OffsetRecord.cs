/// <summary>
/// Exposes the signed 16-bit value at position 0 as Offset.
/// </summary>
internal class OffsetRecord : RecordBase
{
	internal OffsetRecord(byte[] data) : this(data, 0U)
	{
	}

	internal OffsetRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public short Offset
	{
		get
		{
			return ReadInt16(0);
		}
	}
}
