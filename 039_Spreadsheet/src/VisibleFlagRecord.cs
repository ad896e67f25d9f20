/*
 * Reads and writes a record whose two-byte body holds a visible flag.
 */
using System;

internal class VisibleFlagRecord : RecordBase
{
	internal VisibleFlagRecord(byte[] data) : this(data, 0U)
	{
	}

	internal VisibleFlagRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool IsVisible
	{
		get
		{
			// Unlike a bit test, only the exact value 1 counts as visible, so 3 reads as hidden.
			return ReadUInt16(0) == 1;
		}
	}

	/// <summary>
	/// Builds a six-byte record: ushort type 42, ushort body length 2, then the flag as 1 or 0.
	/// </summary>
	public static byte[] BuildVisibleFlagBytes(bool visible)
	{
		int length = 2;
		byte[] result = new byte[length + 4];
		BitConverter.GetBytes((ushort)42).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(result, 2);
		int value = visible ? 1 : 0;
		BitConverter.GetBytes((ushort)value).CopyTo(result, 4);
		return result;
	}

	public static void WriteVisibleFlag(byte[] data, int offset, bool visible)
	{
		// Only the low byte four past the record start changes; the high byte is left as it was.
		data[offset + 4] = (byte)(visible ? 1 : 0);
	}
}
