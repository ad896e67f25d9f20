/*
 * Reads two bounds through NumberCodec, and Create writes them after a header of type code and
 * body length 8.
 */
using System;
using System.Runtime.CompilerServices;

internal class BoundsRecord : BiffRecord2
{
	internal BoundsRecord(byte[] data) : this(data, 0u)
	{
	}

	internal BoundsRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public double LowerBound
	{
		get
		{
			return NumberCodec.GetDouble(this.Data, this.DataOffset);
		}
	}

	public double UpperBound
	{
		get
		{
			// The upper bound starts 4 bytes after the lower one, the same spacing Create uses at
			// array offsets 4 and 8.
			return NumberCodec.GetDouble(this.Data, this.DataOffset + 4);
		}
	}

	public static byte[] CreateBoundsRecord(double lower, double upper)
	{
		byte[] array = new byte[12];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1064);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)8);
		bytes2.CopyTo(array, 2);
		NumberCodec.SetDouble(array, 4, lower);
		NumberCodec.SetDouble(array, 8, upper);
		return array;
	}
}
