/*
 * Reads one index word, and Create writes it after a header of type code 0x1045 and body length 2.
 */
using System;
using System.Runtime.CompilerServices;

internal class LinkIndexRecord : BiffRecord2
{
	internal LinkIndexRecord(byte[] data) : this(data, 0u)
	{
	}

	internal LinkIndexRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort LinkedIndex
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] CreateLinkIndexRecord(ushort index)
	{
		byte[] array = new byte[6];
		// The int header values each spill two zero bytes, overwritten by the next write.
		byte[] bytes = BitConverter.GetBytes(0x1045);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes(2);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(index);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
