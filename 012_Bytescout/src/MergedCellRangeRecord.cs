/// <summary>
/// Reads a count word at data offset 0 followed by 8-byte ranges. GetRange(i) reads the first row,
/// last row, first column and last column at 2+8i, 4+8i, 6+8i and 8+8i, so range 1 spans offsets 10
/// to 17.
/// </summary>
internal class MergedCellRangeRecord : BiffRecord2
{
	internal MergedCellRangeRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal MergedCellRangeRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public ushort Count
	{
		get
		{
			return this.ReadUInt16( 0 );
		}
	}

	public Bytescout.Spreadsheet.BaseClasses.CellRangeAddress GetRange( ushort index )
	{
		ushort firstRow = this.ReadUInt16( 2 + 8 * index );
		ushort lastRow = this.ReadUInt16( 4 + 8 * index );
		ushort firstColumn = this.ReadUInt16( 6 + 8 * index );
		ushort lastColumn = this.ReadUInt16( 8 + 8 * index );

		return new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress( firstRow, lastRow, firstColumn, lastColumn );
	}
}
