/// <summary>
/// Reads a record that holds a compression word, a character count and an options word, with its
/// text read by a StringRecord four bytes past the record offset.
/// </summary>
internal class TextRecord : BiffRecord2
{
	internal TextRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal TextRecord(byte[] data) : this(data, 0u)
	{
	}

	public bool IsCompressed
	{
		get
		{
			// Only the value 1 counts as compressed; any other value reads as false.
			return this.ReadUInt16(0) == 1;
		}
	}

	public ushort CharCount
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Options
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public string Text
	{
		get
		{
			StringRecord record = new StringRecord(this.Data, (uint)(this.Offset + 4));
			return record.Text;
		}
	}
}
