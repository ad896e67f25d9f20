/*
 * Reads a record whose body holds a ushort index at 0, a ushort flag word at 2, a cell range at
 * body offset 4, a ushort height at 12, and further 8-byte cell ranges from offset 14 on.
 */
using System;
using Bytescout.Spreadsheet.Structures;

internal class CellRangeRecord : RecordBase
{
	internal CellRangeRecord(byte[] data) : this(data, 0U)
	{
	}

	internal CellRangeRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			return ReadUInt16(0);
		}
	}

	public bool IsHidden
	{
		get
		{
			return (ReadUInt16(2) & 1) == 1;
		}
	}

	public ushort Level
	{
		get
		{
			// Level is the flag word shifted past its low hidden bit, so 0x0005 gives IsHidden
			// true and Level 2.
			return (ushort)(ReadUInt16(2) >> 1);
		}
	}

	public CellsRange Range
	{
		get
		{
			int rangeOffset = 4;
			return new CellsRange(recordData, BodyOffset + rangeOffset);
		}
	}

	public ushort Height
	{
		get
		{
			return ReadUInt16(12);
		}
	}

	public CellsRange GetRangeAt(int index)
	{
		// Range i starts at 14 + 8*i, so index 0 reads offset 14 and index 2 reads offset 30.
		int rangeOffset = 14 + index * 8;
		return new CellsRange(recordData, BodyOffset + rangeOffset);
	}
}
