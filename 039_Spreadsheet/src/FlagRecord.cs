/*
 * Reads and builds a 20-byte-body record. Only the last 4 body bytes are written: a 0/1 flag word
 * and an id.
 */
using System;

internal class FlagRecord : RecordBase
{
	internal FlagRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal FlagRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public bool IsVisible => (ReadUInt16(16) & 1) == 1;

	public ushort Order => ReadUInt16(18);

	public static byte[] BuildFlag(bool auto, ushort id)
	{
		int num = 20;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4116).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		// Array offsets 4-19 stay zero. The flag sits at 20 and the id at 22, the last two words
		// of the 24-byte array.
		BitConverter.GetBytes((ushort)(auto ? 1u : 0u)).CopyTo(array, 20);
		BitConverter.GetBytes(id).CopyTo(array, 22);
		return array;
	}
}
