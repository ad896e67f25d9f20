/// <summary>
/// Reads a range from a record body: the first and last row as 16-bit words at 0 and 2, and the
/// first and last column as single bytes at 4 and 5. RangeAddress combines them into a
/// CellRangeAddress, and ExtraWord and TrailingBytes both start at body offset 12.
/// </summary>
internal class MergedRangeRecord : RecordBase
{
	internal MergedRangeRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal MergedRangeRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	public ushort FirstRow
	{
		get { return ReadUInt16(0); }
	}

	public ushort LastRow
	{
		get { return ReadUInt16(2); }
	}

	public byte FirstColumn
	{
		get { return ReadByte(4); }
	}

	public byte LastColumn
	{
		get { return ReadByte(5); }
	}

	public ushort ExtraWord
	{
		get { return ReadUInt16(12); }
	}

	public byte[] TrailingBytes
	{
		get { return ReadBytes(12, (int)BodyLength - 12); }
	}

    public Bytescout.Spreadsheet.BaseClasses.CellRangeAddress RangeAddress
    {
        get
        {
            return new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(FirstRow, LastRow, FirstColumn, LastColumn);
        }
    }
}
