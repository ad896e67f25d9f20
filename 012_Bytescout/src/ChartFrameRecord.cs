/// <summary>
/// Read-only view over a chart frame record's payload: two 16-bit values at offsets 0 and 2, then
/// single bytes at 4 and 5.
/// </summary>
internal class ChartFrameRecord : BiffRecord2
{
	internal ChartFrameRecord(byte[] data) : this(data, 0)
	{}


	internal ChartFrameRecord(byte[] data, uint offset) : base(data, offset)
	{}


	public ushort SeriesIndex
	{
		get
		{
			return	ReadUInt16(0);
		}
	}

	public ushort PointCount
	{
		get
		{
			return	ReadUInt16(2);
		}
	}

	public byte MarkerSize
	{
		get
		{
			return	ReadByte(4);
		}
	}

	public byte MarkerStyle
	{
		get
		{
			return	ReadByte(5);
		}
	}
}
