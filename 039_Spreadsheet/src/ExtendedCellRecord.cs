/// <summary>
/// Adds two single-byte fields at body offsets 6 and 7, after the row, column and XF words it
/// inherits.
/// </summary>
internal class ExtendedCellRecord : IndexedCellRecord
{
	internal ExtendedCellRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal ExtendedCellRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	public byte Flags
	{
		get { return ReadByte(6); }
	}

	public byte Level
	{
		get { return ReadByte(7); }
	}
}
