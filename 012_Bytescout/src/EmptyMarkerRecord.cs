/*
 * Wraps a record with no body; CreateEmptyRecord returns just the 4-byte header, type code then a
 * body length of 0.
 */
using System;
using System.Runtime.CompilerServices;

internal class EmptyMarkerRecord : BiffRecord2
{
	internal EmptyMarkerRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal EmptyMarkerRecord(byte[] data) : this(data, 0u)
	{
	}

	public static byte[] CreateEmptyRecord()
	{
		byte[] array = new byte[4];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1035);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)0);
		bytes2.CopyTo(array, 2);
		return array;
	}
}
