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
		byte[] array = new byte[4 + 4];
		Array.Copy(BitConverter.GetBytes((ushort)4146), 0, array, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)4), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes((ushort)(option ? 4 : 0)), 0, array, 4, 2);
		ushort num = 0;
		if (visible)
		{
			num |= 1;
		}
		if (selected)
		{
			num |= 2;
		}
		Array.Copy(BitConverter.GetBytes(num), 0, array, 6, 2);
		return array;
	}
}
