/*
 * Reads one signed word, and Create writes it after a header of type code 0x100B and body length
 * 2.
 */
using Bytescout.Spreadsheet;
using System;
using System.Runtime.CompilerServices;

internal class SignedValueRecord : BiffRecord2
{
	internal SignedValueRecord(byte[] data) : this(data, 0u)
	{
	}

	internal SignedValueRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public short Value
	{
		get
		{
			return this.ReadInt16(0);
		}
	}

	public static byte[] CreateSignedValueRecord(short value)
	{
		byte[] array = new byte[6];
		// The int type code writes four bytes; the length write at offset 2 overwrites the spill.
		byte[] bytes = BitConverter.GetBytes(0x100B);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)2);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(value);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
