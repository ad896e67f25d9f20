/*
 * Reads a marker record's index, kind and four coordinates, and Create builds the matching 24-byte
 * array: a header of type code and body length 20, then two words and four 4-byte slots.
 */
using System;
using System.Runtime.CompilerServices;

internal class ChartMarkerRecord : BiffRecord2
{
	internal ChartMarkerRecord(byte[] data) : this(data, 0u)
	{
	}

	internal ChartMarkerRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort MarkerIndex
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort MarkerKind
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public short X
	{
		get
		{
			// Each coordinate sits in a 4-byte slot, so X, Y, Width and Height are read 4 bytes
			// apart at offsets 4, 8, 12 and 16.
			return this.ReadInt16(4);
		}
	}

	public short Y
	{
		get
		{
			return this.ReadInt16(8);
		}
	}

	public short Width
	{
		get
		{
			return this.ReadInt16(12);
		}
	}

	public short Height
	{
		get
		{
			return this.ReadInt16(16);
		}
	}

	public static byte[] CreateChartMarkerRecord(ushort markerIndex, ushort markerKind, short x, short y, short width, short height)
	{
		byte[] array = new byte[24];
		byte[] bytes = BitConverter.GetBytes((ushort)0x104F);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)20);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(markerIndex);
		bytes3.CopyTo(array, 4);
		byte[] bytes4 = BitConverter.GetBytes(markerKind);
		bytes4.CopyTo(array, 6);
		// Only the low two bytes of each slot are written; the upper two stay zero from the new
		// array.
		byte[] bytes5 = BitConverter.GetBytes(x);
		bytes5.CopyTo(array, 8);
		byte[] bytes6 = BitConverter.GetBytes(y);
		bytes6.CopyTo(array, 12);
		byte[] bytes7 = BitConverter.GetBytes(width);
		bytes7.CopyTo(array, 16);
		byte[] bytes8 = BitConverter.GetBytes(height);
		bytes8.CopyTo(array, 20);
		return array;
	}
}
