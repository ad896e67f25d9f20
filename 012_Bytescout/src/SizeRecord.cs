/// <summary>
/// Width and height as unsigned 16-bit values.
/// </summary>
internal class SizeRecord : BiffRecord2
{
	internal SizeRecord(byte[] b)
		: this(b, 0)
	{
	}

	internal SizeRecord(byte[] b, uint pos)
		: base(b, pos)
	{
	}

	public ushort Width
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort Height
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}
}
