/*
 * Converts between a double and a 4-byte 16.16 fixed-point field. The low two bytes hold an
 * unsigned fraction over 65536 and the high two bytes a signed integer part, both in
 * BitConverter's byte order.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Fixed-point (16.16) value utilities.
/// </summary>
internal class  NumberCodec
{
	public static double GetDouble(byte[] data, int offset)
	{
		double value;
		
		 ushort  fraction = System.BitConverter.ToUInt16( data , offset ) ;
		
		 short  integer = System.BitConverter.ToInt16( data , offset + 2 ) ;
		
		return value = (double)integer + (double)fraction / (double)65536;
	}
	
	public static void SetDouble(byte[] data, int offset, double value)
	{
		 // Floor keeps the fraction non-negative: -1.25 is stored as integer -2 and fraction
		 // 49152, and reading it back gives -2 + 0.75.
		 short  integer = (short)System.Math.Floor(value );
		
		 ushort  fraction = (ushort)( ( value - integer ) * 65536.0 );
		
		System.BitConverter.GetBytes( integer ).CopyTo( (Array) data , offset + 2 ) ;
		
		System.BitConverter.GetBytes( fraction ).CopyTo( (Array) data , offset ) ;
	}
}
