/*
 * Builds a record whose 2-byte body holds one 16-bit value; Level reads back only its first byte.
 */
using System;

internal class SingleValueRecord : RecordBase
{
	internal SingleValueRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal SingleValueRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	/// <summary>
	/// Only the low byte is read, so a stored value of 300 reads as 44.
	/// </summary>
	public byte Level => ReadByte(0);

	public static byte[] BuildSingleValue(ushort displayUnit)
	{
		int num = 2;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4132).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(displayUnit).CopyTo(array, 4);
		return array;
	}
}
