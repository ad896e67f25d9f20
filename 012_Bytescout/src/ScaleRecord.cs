/*
 * Reads three signed 16-bit values and builds a twelve-byte record, type code 4128, holding
 * minimum, maximum, step and a fixed 1.
 */
using System;

internal class ScaleRecord : BiffRecord2
{
	internal ScaleRecord( byte[] b ) : this( b, 0 )
	{
	}

	internal ScaleRecord( byte[] b, uint pos ) : base( b, pos )
	{
	}

	public short ScaleMinimum 
	{
		get 
		{
			return this.ReadInt16(0);
		}
	}

	public short ScaleMaximum 
	{
		get 
		{
			return this.ReadInt16(2);
		}
	}

	public short ScaleStep 
	{
		get 
		{
			return this.ReadInt16(4);
		}
	}

	/// <summary>
	/// Format reads the same offset 4 as ScaleStep, interpreted as unsigned.
	/// </summary>
	public ushort Format 
	{
		get 
		{
			return this.ReadUInt16(4);
		}
	}

	public static byte[] BuildScaleRecord(short minimum, short maximum, short step )
	{
		int recordContentSize = 8;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4128).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);
		BitConverter.GetBytes(minimum).CopyTo(bytes, 4);
		BitConverter.GetBytes(maximum).CopyTo(bytes, 6);
		BitConverter.GetBytes(step).CopyTo(bytes, 8);
		// The last content word is always 1. It follows minimum, maximum and step, which sit at
		// content offsets 0, 2 and 4.
		BitConverter.GetBytes((ushort)1).CopyTo(bytes, 10);
		return bytes;
	}
}
