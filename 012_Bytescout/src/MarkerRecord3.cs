/*
 * Reads and builds a chart marker record. The getters decode two colors, width, height, a style
 * word and an options word from fixed data offsets. BuildMarkerBytes writes a 24-byte record of
 * type 4105 from a Marker and a point flag. Its pattern code comes from the marker style, and its
 * colors and trailing words are fixed.
 */
using System.Drawing;
using Bytescout.Spreadsheet.Charts;

internal class MarkerRecord3 : BiffRecord2
{
	internal MarkerRecord3( byte[] buffer ) : this( buffer, 0 ) {}
	internal MarkerRecord3( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	/// <summary>
	/// The three-argument Color.FromArgb takes red, green and blue, so bytes 0, 1 and 2 become
	/// those channels and alpha is 255. BackgroundColor does the same with bytes 4 to 6.
	/// </summary>
	public System.Drawing.Color ForegroundColor
	{
		get
		{
            byte a = this.ReadByte( 0 );
            int r = this.ReadByte( 1 );
            int g = this.ReadByte( 2 );
            return System.Drawing.Color.FromArgb(a,r,g);
		}
	} 

	public System.Drawing.Color BackgroundColor
	{
		get
		{
            byte a = this.ReadByte( 4 );
            int r = this.ReadByte( 5 );
            int g = this.ReadByte( 6 );
            return System.Drawing.Color.FromArgb(a,r,g);
		}
	}

	public ushort Width
	{
		get
		{
			return this.ReadUInt16( 8 );
		}
	}

	public ushort Height
	{
		get
		{
			return this.ReadUInt16( 10 );
		}
	}

	public ushort StyleCode
	{
		get
		{
			return this.ReadUInt16( 12 );
		}
	}

	public ushort Options
	{
		get
		{
			return this.ReadUInt16( 14 );
		}
	}

	/// <summary>
	/// Reads the style word and the options word together as one 32-bit value.
	/// </summary>
	public uint StyleCodeDword
	{
		get
		{
			return this.ReadUInt32( 12 );
		}
	}

	/// <summary>
	/// Layout by buffer offset: 0 type, 2 length 20, 4 and 8 two four-byte colors, 12 pattern, 14 a
	/// word set from the point flag, 16 and 18 the word 77 (0x4D), 20 the 32-bit value 60.
	/// </summary>
	public static byte[] BuildMarkerBytes( Bytescout.Spreadsheet.Charts.Marker marker, bool point )
	{
		byte[] n = new byte[20 + 4];

		System.BitConverter.GetBytes((ushort)4105).CopyTo( n, 0 ); // rt
		System.BitConverter.GetBytes((ushort)20).CopyTo( n, 2 );  // cb

		// A null marker produces exactly the same bytes as a Picture marker or any unlisted style.
		if( marker == null )
		{
			ColorCodec.WriteColor( n, 4, System.Drawing.SystemColors.WindowText );          // fore color
			ColorCodec.WriteColor( n, 8, System.Drawing.SystemColors.WindowText );          // back color
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 12 );   // fPat
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 14 ); // code
			System.BitConverter.GetBytes( (ushort)0x004d ).CopyTo( n, 16 );   // background color
			System.BitConverter.GetBytes( (ushort)0x004d ).CopyTo( n, 18 );   // foreground color
			System.BitConverter.GetBytes( (uint)60 ).CopyTo( n, 20 );

			return n;
		}

		// Both colors are always window text, and the marker's own colors are not read here.
		ColorCodec.WriteColor( n, 4, SystemColors.WindowText );
		ColorCodec.WriteColor( n, 8, SystemColors.WindowText );

		// Picture and styles not listed leave the pattern at 0.
		ushort fPat = 0;
		switch( marker.Style )
		{
			case MarkerStyle.Plus : fPat = 0x0009; break;
			case MarkerStyle.Dot: fPat = 0x0006; break;
			case MarkerStyle.Dash: fPat = 0x0007; break;
			case MarkerStyle.Square: fPat = 0x0001; break;
			case MarkerStyle.Star: fPat = 0x0005; break;
			case MarkerStyle.Diamond: fPat = 0x0002; break;
			case MarkerStyle.Triangle: fPat = 0x0003; break;
			case MarkerStyle.X: fPat = 0x0004; break;
			case MarkerStyle.Picture: break;
			case MarkerStyle.Circle: fPat = 0x0008; break;
		}
		System.BitConverter.GetBytes( fPat ).CopyTo( n, 12 );    // fPat

		// The word at 14 is 1 only for a point marker with a nonzero pattern. Circle with point
		// true writes 8 then 1, while Picture with point true still writes 0.
		if( fPat != 0 && point )
		{
			System.BitConverter.GetBytes( (ushort)1 ).CopyTo( n, 14 );
		}
		else
		{
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 14 );
		}

		System.BitConverter.GetBytes( (ushort)77 ).CopyTo( n, 16 );    // background color
		System.BitConverter.GetBytes( (ushort)77 ).CopyTo( n, 18 );    // foreground color
		System.BitConverter.GetBytes( (uint)60 ).CopyTo( n, 20 );

		return n;
	}
}
