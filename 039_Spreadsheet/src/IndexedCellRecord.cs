/// <summary>
/// Base for cell records: reads row, column and XF index as 16-bit words at body offsets 0, 2 and
/// 4, and subclasses read later bytes.
/// </summary>
internal class IndexedCellRecord : ShowFlagRecord
{
	internal IndexedCellRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	internal IndexedCellRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	public ushort Row
	{
		get { return ReadUInt16(0); }
	}

	public ushort Column
	{
		get { return ReadUInt16(2); }
	}

    public ushort XfIndex  
    {
        get { return ReadUInt16(4); }
    }

}
