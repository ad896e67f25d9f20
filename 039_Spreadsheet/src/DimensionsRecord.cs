/// <summary>
/// Exposes five read-only 16-bit words of a record body, at offsets 0, 2, 4, 6 and 8, from a buffer
/// at an optional start offset.
/// </summary>
internal class DimensionsRecord : RecordBase
{
	internal DimensionsRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal DimensionsRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	public ushort FirstRow
	{
		get { return ReadUInt16(0); }
	}

	public ushort LastRow
	{
		get { return ReadUInt16(2); }
	}

	public ushort FirstColumn
	{
		get { return ReadUInt16(4); }
	}

	public ushort LastColumn
	{
		get { return ReadUInt16(6); }
	}

	public ushort Reserved
	{
		get { return ReadUInt16(8); }
	}
}
