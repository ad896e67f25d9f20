/// <summary>
/// ContentLength subtracts the 32-bit value at 0 from RecordStart. Offsets adds ContentLength + 20
/// to the 16-bit value at each fourth offset, from 4 up to DataSize.
/// </summary>
internal class OffsetTable : BiffRecord2
{
	internal OffsetTable(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	internal OffsetTable(byte[] data)
		: this(data, 0)
	{
	}

	public int ContentLength
	{
		get
		{
			return base.RecordStart - this.ReadInt32(0);
		}
	}

	public uint[] Offsets
	{
		get
		{
			int DataPnts_Pos = ContentLength + 20;
			IntList arr = new IntList();

			for ( int i = 4; i < DataSize; i += 4 )
				arr.Add( (uint)( DataPnts_Pos + this.ReadUInt16( i ) ) );

			return arr.ToArray();
		}
	}
}
