/// <summary>
/// DataLength subtracts the first 32-bit body value from HeaderOffset. Offsets adds DataLength + 20
/// to each 16-bit word at body offsets 4, 8, 12 and so on, so with DataLength 100 a word of 8 gives
/// 128.
/// </summary>
internal class OffsetTableRecord : RecordBase
{
    internal OffsetTableRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }

    internal OffsetTableRecord(byte[] inbuffer) : this(inbuffer, 0){ }

	public int DataLength
	{
		get
		{
			return (int)HeaderOffset - ReadInt32(0);
		}
	}

	public uint[] Offsets
	{
		get
		{
			int offset = DataLength + 20;
			OffsetList buffer = new OffsetList();
			for (int j = 4; j < BodyLength; j += 4)
				buffer.Add((uint)(offset + ReadUInt16(j)));
			
			return buffer.aljr();
		}
	}
}
