/*
 * Builds a record with a 10-byte body that is left entirely zero, giving a 14-byte array; no
 * getters read it back.
 */
using System;

internal class PlaceholderRecord : RecordBase
{
	internal PlaceholderRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal PlaceholderRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public static byte[] BuildPlaceholder()
	{
		int num = 10;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4130).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		return array;
	}
}
