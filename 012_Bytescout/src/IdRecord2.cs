/*
 * Reads a record's single id word, and CreateIdRecord builds the 6-byte form: type code 0x33, body
 * length 2, then the id.
 */
using System;
using System.Runtime.CompilerServices;

internal class IdRecord2 : BiffRecord2
{
	internal IdRecord2(byte[] data) : this(data, 0u)
	{
	}

	internal IdRecord2(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Id
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] CreateIdRecord(ushort id)
	{
		byte[] array = new byte[6];
		byte[] bytes = BitConverter.GetBytes((ushort)0x33);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)2);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(id);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
