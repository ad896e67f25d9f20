/// <summary>
/// Read-only Width and Height, taken from the 16-bit values at offsets 0 and 2.
/// </summary>
internal class SizeRecord : BiffRecord2
{
	internal SizeRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal SizeRecord(byte[] data, uint pos)
		: base(data, pos)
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
