/*
 * Reads and builds a chart border record. The getters pull a four-byte color and 16-bit fields
 * from the record's data. BuildBorderBytes turns a Charts.Border into a new 16-byte record: a
 * 4-byte header (type 4103, length 12), then color, style, weight, side flags and a color code. A
 * null border gives a fixed default record.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class BorderRecord : BiffRecord2
{
	internal BorderRecord(byte[] buffer) : this(buffer, 0u)
	{
	}

	internal BorderRecord(byte[] buffer, uint offset) : base(buffer, offset)
	{
	}

	public Color LineColor
	{
		get
		{
			return ColorCodec.ReadColor( this.Data, base.DataOffset );
		}
	}

	public ushort ExtraFlags
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public short ColorIndex
	{
		get
		{
			return this.ReadInt16(10);
		}
	}

	public ushort LineStyleCode
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}

	public ushort WeightCode
	{
		get
		{
			return this.ReadUInt16(10);
		}
	}



	/// <summary>
	/// Layout by buffer offset: 0 type, 2 length, 4 four-byte color, 8 style, 10 weight, 12 side
	/// flags, 14 color code, each number in BitConverter's byte order.
	/// </summary>
	public static byte[] BuildBorderBytes( Bytescout.Spreadsheet.Charts.Border border )
	{
		byte[] n = new byte[12 + 4];

		System.BitConverter.GetBytes((ushort)4103).CopyTo( n, 0 ); // rt
		System.BitConverter.GetBytes((ushort)12).CopyTo( n, 2 );  // cb

		// With a null border the color is window text, style 0 and weight -1, and the side flags
		// and code come out as 0x0009 and 0x004D, the same values the -4105 color index path
		// writes.
		if( border == null )
		{
			ColorCodec.WriteColor( n, 4, System.Drawing.SystemColors.WindowText );          // dkColor
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 8 );
			System.BitConverter.GetBytes( (short)-1 ).CopyTo( n, 10 );
			System.BitConverter.GetBytes( (ushort)0x0009 ).CopyTo( n, 12 );
			System.BitConverter.GetBytes( (ushort)0x004D ).CopyTo( n, 14 );

			return n;
		}
		
		ColorCodec.WriteColor( n, 4, Bytescout.Spreadsheet.Constants.XLSPallette.Colour(border.ColorIndex) ); // dkColor

		// Styles not listed below keep code 0, and LineStyleNone maps to 5.
		ushort wStyle = 0;
		switch( border.LineStyle )
		{
            case Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone: wStyle = 5; break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash: wStyle = 1; break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot: wStyle = 2; break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot: wStyle = 3; break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot: wStyle = 4; break;
		}
		System.BitConverter.GetBytes( wStyle ).CopyTo( n, 8 ); // wStyle

		// Weights not listed keep -1, the same code as Hairline.
		short wWeight = -1;
		switch( border.Weight )
		{
			case BorderWeight.Hairline: wWeight = -1; break;
			case BorderWeight.Thin: wWeight = 0; break;
			case BorderWeight.Medium: wWeight = 1; break;
			case BorderWeight.Thick: wWeight = 2; break;
		}
		System.BitConverter.GetBytes( wWeight ).CopyTo( n, 10 ); // wWeight
		 
		// Only color index -4105 sets bit 0x0008. Bit 0x0001 is added when style is still 0 and
		// weight still -1, giving 0x0009.
		ushort sides = 0x0000;
		if( border.ColorIndex == -4105 )
		{
			sides = (ushort)(sides|0x0008);
			if( wWeight == -1 && wStyle == 0 )
			{
				sides = (ushort)(sides|0x0001);
			}
		}
		System.BitConverter.GetBytes( sides ).CopyTo( n, 12 ); // sides

		ushort code;
		// Color index to code: -4105 gives 0x4D, 0 gives 0x4F and 0x39 gives 0x40. Any other index
		// adds 7, so index 10 becomes 17 (0x11).
		switch( (int)border.ColorIndex )
		{
			case -4105: code = 0x004D; break;
			case 0: code = 0x004F; break;
			case 0x0039: code = 0x0040; break;
			default: code = (ushort)(border.ColorIndex + 7); break;
		}
		System.BitConverter.GetBytes( code ).CopyTo( n, 14 ); // code


		return n;
	}
}
