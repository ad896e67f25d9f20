/// <summary>
/// Exposes the uint at position 12 as ObjectId, and also wraps the record header found at the
/// constructor's offset.
/// </summary>
internal class ObjectIdRecord : BiffRecord2
{
	private RecordHeader header;

	internal ObjectIdRecord(byte[] data) : this(data, 0U)
	{
	}

	internal ObjectIdRecord(byte[] data, uint offset) : base(data, offset)
	{
		int headerOffset = (int)offset;
		this.header = new RecordHeader(data, headerOffset);
	}

	public uint ObjectId
	{
		get
		{
			return ReadUInt32(12);
		}
	}
}
