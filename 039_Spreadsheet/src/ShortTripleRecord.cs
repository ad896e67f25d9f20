/*
 * Reads and builds an 8-byte-body record of three signed 16-bit values followed by a constant word
 * of 1.
 */
using System;

internal class ShortTripleRecord : RecordBase
{
	internal ShortTripleRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal ShortTripleRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public short First => ReadInt16(0);

	public short Second => ReadInt16(2);

	public short Third => ReadInt16(4);

	/// <summary>
	/// Reads the same two bytes as Third without sign, so a stored -1 gives 65535 here.
	/// </summary>
	public ushort ThirdUnsigned => ReadUInt16(4);

	public static byte[] BuildShortTriple(short ichMac, short cchMac, short grbit)
	{
		int num = 8;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4128).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(ichMac).CopyTo(array, 4);
		BitConverter.GetBytes(cchMac).CopyTo(array, 6);
		BitConverter.GetBytes(grbit).CopyTo(array, 8);
		// The trailing word is fixed at 1 regardless of the arguments.
		BitConverter.GetBytes((ushort)1).CopyTo(array, 10);
		return array;
	}
}
