/*
 * Reads and builds a 4-byte-body record made of a tag word and a flag word. The builder sets the
 * flag bits from its boolean arguments, and the getters test them.
 */
using System;

internal class OptionFlagsRecord : RecordBase
{
	internal OptionFlagsRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal OptionFlagsRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Tag => ReadUInt16(0);

	private ushort Flags => ReadUInt16(2);

	public bool HasShadow => (Flags & 1) == 1;

	public bool HasOutline => (Flags & 2) == 2;

	public static byte[] BuildOptionFlags(bool x, bool y, bool z)
	{
		int num = 4;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4146).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		// x does not set a bit of the flag word; it writes 4 or 0 into the first word.
		BitConverter.GetBytes((ushort)(x ? 4 : 0)).CopyTo(array, 4);
		// y sets bit 1 and z sets bit 2, so y and z together give 3, which HasShadow and
		// HasOutline both read as true.
		ushort num3 = 0;
		if (y)
		{
			num3 |= 1;
		}
		if (z)
		{
			num3 |= 2;
		}
		BitConverter.GetBytes(num3).CopyTo(array, 6);
		return array;
	}
}
