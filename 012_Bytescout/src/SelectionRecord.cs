/*
 * Reads a selection record: a pane byte, active row, column and index at odd offsets, a range
 * count at 7, and the ranges packed from offset 9.
 */
using Bytescout.Spreadsheet.Structures;
using System.Runtime.CompilerServices;

internal class SelectionRecord : BiffRecord2
{
	internal SelectionRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal SelectionRecord(byte[] data) : this(data, 0u)
	{
	}

	public PaneTypes Pane
	{
		get
		{
			return (PaneTypes)ReadByte(0);
		}
	}

	public ushort ActiveRow
	{
		get
		{
			return this.ReadUInt16(1);
		}
	}

	public ushort ActiveColumn
	{
		get
		{
			return this.ReadUInt16(3);
		}
	}

	public short ActiveIndex
	{
		get
		{
			return this.ReadInt16(5);
		}
	}

	public ushort RangeCount
	{
		get
		{
			return this.ReadUInt16(7);
		}
	}

	public CellRangeList Ranges
	{
		get
		{
			int position = 9;
			int rangeCount = RangeCount;
			CellRangeList list = new CellRangeList(rangeCount);
			for (int i = 0; i < rangeCount; i++)
			{
				// Each range takes 6 bytes, two words then two bytes, so with RangeCount 2 the
				// ranges occupy offsets 9-20.
				list.Add(new CellsRange(this.ReadUInt16(position), this.ReadUInt16(position + 2), this.ReadByte(position + 4), this.ReadByte(position + 5)));
				position += 6;
			}
			return list;
		}
	}
}
