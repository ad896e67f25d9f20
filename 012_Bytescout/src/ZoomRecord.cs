/*
 * Stores a zoom as a fraction: Percent rounds numerator over denominator times 100, and Create
 * writes percent and 100 each divided by MathHelper.Gcd of the two.
 */
using System;
using System.Runtime.CompilerServices;

internal class ZoomRecord : BiffRecord2
{
	internal ZoomRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ZoomRecord(byte[] data) : this(data, 0u)
	{
	}

	public short Numerator
	{
		get
		{
			return this.ReadInt16(0);
		}
	}

	public short Denominator
	{
		get
		{
			return this.ReadInt16(2);
		}
	}

	public uint Percent
	{
		get
		{
			return (uint)Math.Round(Numerator / (double)this.Denominator * 100.0);
		}
	}

	public static byte[] CreateZoomRecord(uint percent)
	{
		byte[] array = new byte[8];
		byte[] bytes = BitConverter.GetBytes(160);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes(4);
		bytes2.CopyTo(array, 2);
		// If that returns 25 for 75, the fraction is 3 / 4, which Percent reads back as 75.
		int divisor = MathHelper.Gcd((int)percent, 100);
		byte[] bytes3 = BitConverter.GetBytes((short)(percent / divisor));
		bytes3.CopyTo(array, 4);
		byte[] bytes4 = BitConverter.GetBytes((short)(100 / divisor));
		bytes4.CopyTo(array, 6);
		return array;
	}
}
