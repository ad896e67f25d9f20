/*
 * Reads a record that lists cell ranges. RangeCount is the word at 0. In the word at 2, bit 0
 * gives IsShared and the upper bits give Format. CellsRange entries follow.
 */
using Bytescout.Spreadsheet.Structures;

internal class MergedCellsRecord : BiffRecord2
{
	internal MergedCellsRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal MergedCellsRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public ushort RangeCount
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public bool IsShared
	{
		get
		{
			return (this.ReadUInt16(2) & 1) == 1;
		}
	}

	public ushort Format
	{
		get
		{
			return (ushort)(this.ReadUInt16(2) >> 1);
		}
	}

	public CellsRange FirstRange
	{
		get
		{
			int reservedParts = 4;
			return new CellsRange(Data, this.DataOffset + reservedParts);
		}
	}

	public ushort Reserved
	{
		get
		{
			return this.ReadUInt16(12);
		}
	}

	public CellsRange GetRangeAt(int index)
	{
		// Ranges sit 8 bytes apart starting at 14 past DataOffset, so index 2 reads at 30.
		// FirstRange instead starts at 4.
		int pos = 14 + index * 8;
		return new CellsRange(Data, this.DataOffset + pos);
	}
}
