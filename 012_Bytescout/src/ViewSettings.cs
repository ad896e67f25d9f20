/*
 * Reads and builds a 10-byte-data record made of five 16-bit words: version, level, index, an
 * enabled flag and a limit. CreateRecord always writes 9135, 5805 and 200 as the first three
 * words, so any record it builds reads back Version 9135, Level 5805 and Index 200.
 */
using System;

internal class ViewSettings : BiffRecord2
{
	internal ViewSettings(byte[] data) : this(data, 0u)
	{
	}

	internal ViewSettings(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Version
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort Level
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Index
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public bool IsEnabled
	{
		get
		{
			// Only the value 1 reads as enabled, which matches the 1 or 0 that CreateRecord
			// writes.
			return this.ReadUInt16(6) == 1;
		}
	}

	public ushort Limit
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}

	public static byte[] CreateRecord(bool enabled, ushort limit)
	{
		byte[] array = new byte[10 + 4];
		// The output is 14 bytes: type 4192, length 10, then the five data words in the order the
		// getters read them.
		Array.Copy(BitConverter.GetBytes((ushort)4192), 0, array, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)10), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes((ushort)9135), 0, array, 4, 2);
		Array.Copy(BitConverter.GetBytes((ushort)5805), 0, array, 6, 2);
		Array.Copy(BitConverter.GetBytes((ushort)200), 0, array, 8, 2);
		Array.Copy(BitConverter.GetBytes((ushort)(enabled ? 1 : 0)), 0, array, 10, 2);
		Array.Copy(BitConverter.GetBytes(limit), 0, array, 12, 2);
		return array;
	}
}
