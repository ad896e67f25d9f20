/*
 * Reads and builds a window options record. Its data part holds an options word and a state word,
 * with bit 0 of the state word meaning visible and bit 1 meaning selected. CreateRecord writes
 * those same bits, so IsVisible and IsSelected read back the flags it was given.
 */
using System;
using Bytescout.Spreadsheet.Constants;

internal class WindowOptions : BiffRecord2
{
	internal WindowOptions(byte[] data) : this(data, 0u)
	{
	}

	internal WindowOptions(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Options
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	private ushort StateFlags
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public bool IsVisible
	{
		get
		{
			return (this.StateFlags & 1) == 1;
		}
	}

	public bool IsSelected
	{
		get
		{
			return (this.StateFlags & 2) == 2;
		}
	}

	public static byte[] CreateRecord(bool option, bool visible, bool selected)
	{
		byte[] record = new byte[4 + 4];
		Array.Copy(BitConverter.GetBytes((ushort)4146), 0, record, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)4), 0, record, 2, 2);
		// A true option writes the raw value 4, so the Options getter returns 4, not 1.
		Array.Copy(BitConverter.GetBytes((ushort)(option ? 4 : 0)), 0, record, 4, 2);
		// The bits are ORed together, so visible and selected together give 3, and neither gives
		// 0.
		ushort flags = 0;
		if (visible)
		{
			flags |= 1;
		}
		if (selected)
		{
			flags |= 2;
		}
		Array.Copy(BitConverter.GetBytes(flags), 0, record, 6, 2);
		return record;
	}
}
