/*
 * Reads a record that lists cell ranges. A range count word at data offset 19 gives the number of
 * 8-byte ranges stored from offset 27. Ranges builds a list by calling GetRange for each index.
 * Extension looks just past the last range for an optional extra header.
 */
using System;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

internal class MergedCells : BiffRecord2
{
	private RecordBuffer buffer;

	internal MergedCells(byte[] data) : this(data, 0u)
	{
	}

	internal MergedCells(byte[] data, uint offset) : base(data, offset)
	{
		this.buffer = new RecordBuffer(data, (int)offset);
	}

	public ushort Header
	{
		get
		{
			return this.ReadUInt16(12);
		}
	}

	public ushort RangeCount
	{
		get
		{
			return this.ReadUInt16(19);
		}
	}

	public uint Flags
	{
		get
		{
			return this.ReadUInt32(21);
		}
	}

	public Bytescout.Spreadsheet.Structures.CellsRange GetRange(int index)
	{
		// Range i starts at 27 + i*8, so range 2 starts at 43.
		int rangeOffset = 27 + index * 8;
		return new Bytescout.Spreadsheet.Structures.CellsRange(this.Bytes, this.DataOffset + rangeOffset);
	}

	public CellRangeList Ranges
	{
		get
		{
			CellRangeList list = new CellRangeList();
			for (int i = 0; i < this.RangeCount; i++)
			{
				list.Add(this.GetRange(i));
			}
			return list;
		}
	}

	public RecordHeader Extension
	{
		get
		{
			// A marker of all ones right after the ranges means there is no extension, and null is
			// returned.
			uint marker = this.ReadUInt32(27 + this.RangeCount * 8);
			if (marker == uint.MaxValue)
			{
				return null;
			}
			return new RecordHeader(this.Bytes, this.DataOffset + 27 + this.RangeCount * 8);
		}
	}
}
