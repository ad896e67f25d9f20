/*
 * Header-only record with a body length of zero; BuildEmpty returns a 4-byte array carrying only
 * its tag and that length.
 */
using System;

internal class EmptyRecord : RecordBase
{
	internal EmptyRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal EmptyRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public static byte[] BuildEmpty()
	{
		int num = 0;
		byte[] array = new byte[num + 4];
		BitConverter.GetBytes((ushort)4147).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num).CopyTo(array, 2);
		return array;
	}
}
