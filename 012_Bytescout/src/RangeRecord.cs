/// <summary>
/// Read-only view of five consecutive 16-bit fields at offsets 0 to 8: the first and last row, the
/// first and last column, then XfIndex.
/// </summary>
internal class RangeRecord : BiffRecord2
{
	internal RangeRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal RangeRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public ushort FirstRow
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort LastRow
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort FirstColumn
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public ushort LastColumn
	{
		get
		{
			return this.ReadUInt16(6);
		}
	}

	public ushort XfIndex
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}
}
