/*
 * Reads a code word, and Create builds a 6-byte record with type code 0x12, body length 2 and word
 * 1 when enabled or 0 otherwise.
 */
using System;
using System.Runtime.CompilerServices;

internal class ToggleRecord : BiffRecord2
{
	internal ToggleRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ToggleRecord(byte[] data) : this(data, 0u)
	{
	}

	public ushort Code
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] CreateToggleRecord(bool enabled)
	{
		byte[] array = new byte[6];
		byte[] bytes = BitConverter.GetBytes(0x12);
		bytes.CopyTo(array, 0);
		// This int spills into offsets 4-5, which the branch below overwrites.
		byte[] bytes2 = BitConverter.GetBytes(2);
		bytes2.CopyTo(array, 2);
		if (enabled)
		{
			byte[] bytes3 = BitConverter.GetBytes((ushort)1);
			bytes3.CopyTo(array, 4);
		}
		else
		{
			byte[] bytes4 = BitConverter.GetBytes((ushort)0);
			bytes4.CopyTo(array, 4);
		}
		return array;
	}
}
