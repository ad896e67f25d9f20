/*
 * Reads a palette record: a signed entry count followed by four-byte color entries.
 */
using System.Drawing;

internal class PaletteRecord : BiffRecord2
{
	internal PaletteRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal PaletteRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public short EntryCount
	{
		get
		{
			return this.ReadInt16( 0 );
		}
	}
	
	/// <summary>
	/// Entry i starts at 2 + 4i, so entry 3 reads bytes 14 to 16 as red, green and blue with full
	/// alpha.
	/// </summary>
	public Color GetPaletteColor( short lIndex )
	{
		byte a = this.ReadByte( 2 + lIndex * 4 );
		int r = this.ReadByte( 3 + lIndex * 4 );
		int g = this.ReadByte( 4 + lIndex * 4 );
		return Color.FromArgb(a,r,g);
	}
}
