/*
 * Reads six word fields of a data format record, and Create builds one as a 16-byte array with
 * header type code and body length 12.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;

internal class DataFormatRecord : BiffRecord2
{
	internal DataFormatRecord(byte[] data) : this(data, 0u)
	{
	}

	internal DataFormatRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort SeriesIndex
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort PointIndex
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Kind
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public ushort Style
	{
		get
		{
			return this.ReadUInt16(6);
		}
	}

	public ushort Color
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}

	public ushort Weight
	{
		get
		{
			return this.ReadUInt16(10);
		}
	}

	public static byte[] CreateDataFormatRecord(ushort kind, ushort style, ushort weight)
	{
		byte[] array = new byte[16];
		byte[] bytes = BitConverter.GetBytes(0x1003);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes(12);
		bytes2.CopyTo(array, 2);
		// Series index, point index and color are fixed at 1; only kind, style and weight come
		// from the caller. Untyped literals write four bytes, and each spill is overwritten by the
		// next write, so the order must stay.
		byte[] bytes3 = BitConverter.GetBytes(1);
		bytes3.CopyTo(array, 4);
		byte[] bytes4 = BitConverter.GetBytes(1);
		bytes4.CopyTo(array, 6);
		byte[] bytes5 = BitConverter.GetBytes(kind);
		bytes5.CopyTo(array, 8);
		byte[] bytes6 = BitConverter.GetBytes(style);
		bytes6.CopyTo(array, 10);
		byte[] bytes7 = BitConverter.GetBytes(1);
		bytes7.CopyTo(array, 12);
		byte[] bytes8 = BitConverter.GetBytes(weight);
		bytes8.CopyTo(array, 14);
		return array;
	}
}
