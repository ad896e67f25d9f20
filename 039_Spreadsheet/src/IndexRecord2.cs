/*
 * Reads and builds a record whose entire 2-byte body is one 16-bit value, returned by Identifier
 * and written by BuildIndex.
 */
using System;

internal class IndexRecord2 : RecordBase
{
	internal IndexRecord2(byte[] data)
		: this(data, 0u)
	{
	}

	internal IndexRecord2(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Identifier => ReadUInt16(0);

	public static byte[] BuildIndex(ushort linkage)
	{
		int num = 2;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4134).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(linkage).CopyTo(array, 4);
		return array;
	}
}
