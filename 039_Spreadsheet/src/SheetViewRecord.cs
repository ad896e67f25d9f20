/*
 * Reads a flag word, two uints, a signed zoom and a uint at positions 0 to 14, and builds a
 * 22-byte record from a ValidationList.
 */
using System;

internal class SheetViewRecord : RecordBase
{
	internal SheetViewRecord(byte[] data) : this(data, 0U)
	{
	}

	internal SheetViewRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool IsLocked
	{
		get
		{
			return (ReadUInt16(0) & 1) == 1;
		}
	}

	public uint WindowWidth
	{
		get
		{
			return ReadUInt32(2);
		}
	}

	public uint WindowHeight
	{
		get
		{
			return ReadUInt32(6);
		}
	}

	public int ZoomScale
	{
		get
		{
			return ReadInt32(10);
		}
	}

	public uint SelectionId
	{
		get
		{
			return ReadUInt32(14);
		}
	}

	public static byte[] BuildSheetViewBytes(ValidationList list)
	{
		int length = 18;
		byte[] result = new byte[length + 4];
		BitConverter.GetBytes((ushort)434).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(result, 2);
		// The value 4 is always set and 1 is added when the list is active, giving 5 for an active
		// list and 4 otherwise.
		ushort flags = 4;
		flags |= (ushort)(list.IsActive ? 1 : 0);
		BitConverter.GetBytes(flags).CopyTo(result, 4);
		BitConverter.GetBytes(list.Offset).CopyTo(result, 6);
		BitConverter.GetBytes(list.Length).CopyTo(result, 10);
		// The fixed -1 fills the four bytes at 14 with all bits set, and the count as a uint fills
		// the last four bytes at 18.
		BitConverter.GetBytes(-1).CopyTo(result, 14);
		BitConverter.GetBytes((uint)list.Count).CopyTo(result, 18);
		return result;
	}
}
