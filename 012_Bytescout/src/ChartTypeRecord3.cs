/// <summary>
/// Decodes a chart-type record's first data word as flag bits (0x0001 stacked, 0x0002
/// percent-stacked, 0x0004 markers) and builds a 6-byte record of type 4120. The builder writes
/// 0x0001 for the two stacked line types and 0x0003 for the two 100-percent stacked ones. Every
/// other chart type writes 0, so the builder never sets bit 0x0004.
/// </summary>
internal class ChartTypeRecord3 : BiffRecord2
{
	internal ChartTypeRecord3( byte[] buffer ) : this( buffer, 0 ) {}
	internal ChartTypeRecord3( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public bool IsStacked { get { return ( this.ReadUInt16( 0 ) & 0x0001 ) == 0x0001; } }
	public bool HasMarkers { get { return ( this.ReadUInt16( 0 ) & 0x0004 ) == 0x0004; } }
	public bool IsPercentStacked { get { return ( this.ReadUInt16( 0 ) & 0x0002 ) == 0x0002; } }


	public static byte[] BuildChartTypeBytes( Bytescout.Spreadsheet.Charts.ChartType chartType )
	{
		const int length = sizeof(ushort);
		byte[] n = new byte[length + 4];

		System.BitConverter.GetBytes((ushort)4120).CopyTo( n, 0 ); // rt
		System.BitConverter.GetBytes((ushort)length).CopyTo( n, 2 );  // cb
		ushort flags = 0x0000;
		switch( chartType )
		{
		case Bytescout.Spreadsheet.Charts.ChartType.LineStacked: 
		case Bytescout.Spreadsheet.Charts.ChartType.LineMarkersStacked: 
			flags = 0x0001;
			break;

		case Bytescout.Spreadsheet.Charts.ChartType.LineStacked100:
		case Bytescout.Spreadsheet.Charts.ChartType.LineMarkersStacked100:
			flags = 0x0003;
			break;
		}
		System.BitConverter.GetBytes( flags ).CopyTo( n, 4 ); // flags
		
		return n;
	}
}
