/// <summary>
/// IsSet is true only when the 16-bit value at offset 0 equals exactly 1.
/// </summary>
internal class FlagRecord2 : BiffRecord2
{
	internal FlagRecord2(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	internal FlagRecord2(byte[] data)
		: this(data, 0)
	{
	}

	public bool IsSet
	{
		get
		{
			return this.ReadUInt16(0) == 1;
		}
	}
}
