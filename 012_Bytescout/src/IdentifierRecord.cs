/*
 * Reads a 16-bit Identifier at offset 0 and builds the matching six-byte record: type code 4124,
 * content length 2, and the given value written directly after the header.
 */
using System;

internal class IdentifierRecord : BiffRecord2
{
	internal IdentifierRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal IdentifierRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public ushort Identifier
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] BuildIdentifierRecord(ushort urVal)
	{
		int recordContentSize = 2;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4124).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		BitConverter.GetBytes(urVal).CopyTo(bytes, 4);

		return bytes;
	}
}
