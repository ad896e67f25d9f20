/*
 * Reads two single-byte fields of a 2-byte-body record; the builder emits a 6-byte array whose
 * body bytes are both zero.
 */
using System;

internal class DefaultFlagsRecord : RecordBase
{
	internal DefaultFlagsRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal DefaultFlagsRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	/// <summary>
	/// Only a byte equal to 1 counts as set.
	/// </summary>
	public bool IsDefault => ReadByte(0) == 1;

	public byte Mode => ReadByte(1);

	public static byte[] BuildDefaultFlags()
	{
		int num = 2;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4191).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		array[4] = 0;
		array[5] = 0;
		return array;
	}
}
