/*
 * Reads and builds a 20-byte-body record of constant content: four 32-bit values, two bytes and a
 * 16-bit value. BuildDefaultPalette takes no input, so every array it returns is identical.
 */
using System;

internal class DefaultPaletteRecord : RecordBase
{
	internal DefaultPaletteRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal DefaultPaletteRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public uint ValueOne => ReadUInt32(0);

	public uint ValueTwo => ReadUInt32(4);

	public uint ValueThree => ReadUInt32(8);

	public uint ValueFour => ReadUInt32(12);

	public byte Style => ReadByte(17);

	public ushort Weight => ReadUInt16(18);

	public static byte[] BuildDefaultPalette()
	{
		int num = 20;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4117).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		// The 32-bit values sit at 4, 8, 12 and 16. The two bytes follow at 20 and 21, then the
		// 16-bit value at 22, filling the 24-byte array exactly.
		BitConverter.GetBytes(3610u).CopyTo(array, 4);
		BitConverter.GetBytes(1779u).CopyTo(array, 8);
		BitConverter.GetBytes(356u).CopyTo(array, 12);
		BitConverter.GetBytes(233u).CopyTo(array, 16);
		array[20] = 3;
		array[21] = 1;
		BitConverter.GetBytes((ushort)31).CopyTo(array, 22);
		return array;
	}
}
