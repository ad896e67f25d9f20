/// <summary>
/// Reads an index and a BofType word at body offsets 0 and 2. Later fields are read only when the
/// body reaches them and are 0 otherwise, so a 10-byte body yields both Reserved words but Count
/// and Size of 0.
/// </summary>
internal class FormatRecord : RecordBase
{
	internal FormatRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal FormatRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	public ushort Index
	{
		get { return ReadUInt16(0); }
	}

	public BofType Type
	{
		get { return (BofType)ReadUInt16(2); }
	}

	public ushort Reserved1
	{
		get { if (BodyLength < 6)
				return 0;

			return ReadUInt16(4); }
	}

	public ushort Reserved2
	{
		get { if (BodyLength < 8)
				return 0;

			return ReadUInt16(6);
		}
	}

	public uint Count
	{
		get { if (BodyLength < 12)
				return 0;

			return ReadUInt32(8); }
	}

	public uint Size
	{
		get { if (BodyLength < 16)
				return 0;

			return ReadUInt32(12); }
	}
}
