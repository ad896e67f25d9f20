/*
 * Reads four plot values through NumberCodec.GetDouble at 4-byte steps from DataOffset, and clamps
 * negative results to 0. BuildLayoutRecord makes a 16-byte record with type code 4098 and writes
 * the four values with NumberCodec.SetDouble at the same 4-byte spacing.
 */
using System;

internal class LayoutRecord : BiffRecord2
{
	internal LayoutRecord( byte[] b ) : this( b, 0 )
	{
	}

	internal LayoutRecord( byte[] b, uint pos ) : base( b, pos )
	{
	}

	public double PlotLeft
	{
		get 
		{
			double valu = NumberCodec.GetDouble( this.Data , this.DataOffset );

			// A negative stored value reads as 0, so -3.5 gives 0 while 12.25 passes through
			// unchanged.
			if ( valu < 0 )
				return 0;

			return valu;
		}
	}

	public double PlotTop 
	{
		get 
		{
			double valu = NumberCodec.GetDouble( this.Data , this.DataOffset + 4 );

			if ( valu < 0 )
				return 0;

			return valu;
		}
	}

	public double PlotWidth 
	{
		get 
		{
			double valu = NumberCodec.GetDouble( this.Data , this.DataOffset + 8 );

			if ( valu < 0 )
				return 0;

			return valu;
		}
	}

	public double PlotHeight 
	{
		get 
		{
			double valu = NumberCodec.GetDouble( this.Data , this.DataOffset + 12 );

			if ( valu < 0 )
				return 0;

			return valu;
		}
	}

	public static byte[] BuildLayoutRecord(double valu1, double valu2, double valu3, double valu4 )
	{
		int recordContentSize = 16;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4098).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		// Byte offsets 4, 8, 12 and 16 are content offsets 0, 4, 8 and 12, the positions that the
		// four getters read.
		NumberCodec.SetDouble( bytes, 4, valu1 );
		NumberCodec.SetDouble( bytes, 8, valu2 );
		NumberCodec.SetDouble( bytes, 12, valu3 );
		NumberCodec.SetDouble( bytes, 16, valu4 );

		return bytes;
	}
}
