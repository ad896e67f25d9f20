/*
 * Reads a shape id and kind, and Create builds an 8-byte record with body length 4, shape id 10
 * and kind 0.
 */
using System;
using System.Runtime.CompilerServices;

internal class ObjectRecord2 : BiffRecord2
{
	internal ObjectRecord2(byte[] data) : this(data, 0u)
	{
	}

	internal ObjectRecord2(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort ShapeId
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public byte ShapeKind
	{
		get
		{
			return this.ReadByte(2);
		}
	}

	public static byte[] CreateObjectRecord()
	{
		byte[] array = new byte[8];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1044);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)4);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes((ushort)10);
		bytes3.CopyTo(array, 4);
		// Body byte 3 is never written and stays zero from the new array.
		array[6] = 0;
		return array;
	}
}
