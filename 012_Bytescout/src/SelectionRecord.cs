using Bytescout.Spreadsheet.Structures;
using System.Runtime.CompilerServices;

/// <summary>
/// The fields start at odd offsets because the pane takes one byte before the active cell.
/// </summary>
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

	/// <summary>
	/// Ranges start at data offset 9 and take 6 bytes each: two 16-bit rows, then two 1-byte
	/// columns. A count of 0 gives an empty list.
	/// </summary>
	public CellRangeList Ranges
	{
		get
		{
			int num = 9;
			int num2 = RangeCount;
			CellRangeList list = new CellRangeList(num2);
			for (int i = 0; i < num2; i++)
			{
				list.Add(new CellsRange(this.ReadUInt16(num), this.ReadUInt16(num + 2), this.ReadByte(num + 4), this.ReadByte(num + 5)));
				num += 6;
			}
			return list;
		}
	}
}
