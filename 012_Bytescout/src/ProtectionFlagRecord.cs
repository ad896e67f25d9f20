/*
 * Reads an options word, and Create builds an 8-byte record: type code 0x1040, body length 4,
 * options 1, then two zero bytes left from the new array.
 */
using System;
using System.Runtime.CompilerServices;

internal class ProtectionFlagRecord : BiffRecord2
{
	internal ProtectionFlagRecord(byte[] data) : this(data, 0u)
	{
	}

	internal ProtectionFlagRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Options
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] CreateProtectionFlagRecord()
	{
		byte[] array = new byte[8];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1040);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)4);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes((ushort)1);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
