/*
 * Reads and writes a record whose two-byte body holds an enabled flag in bit 0.
 */
using System;

internal class EnabledFlagRecord : RecordBase
{
	internal EnabledFlagRecord(byte[] data) : this(data, 0U)
	{
	}

	internal EnabledFlagRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool IsEnabled
	{
		get
		{
			return (ReadUInt16(0) & 1) == 1;
		}
	}

	/// <summary>
	/// Builds a six-byte record: ushort type 43, ushort body length 2, then the flag as 1 or 0.
	/// </summary>
	public static byte[] BuildEnabledFlagBytes(bool enabled)
	{
		int length = 2;
		byte[] result = new byte[length + 4];
		BitConverter.GetBytes((ushort)43).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(result, 2);
		int value = enabled ? 1 : 0;
		BitConverter.GetBytes((ushort)value).CopyTo(result, 4);
		return result;
	}

	public static void WriteEnabledFlag(byte[] data, int offset, bool enabled)
	{
		// Only the low byte four past the record start changes; the high byte of the flag is left
		// as it was.
		data[offset + 4] = (byte)(enabled ? 1 : 0);
	}
}
