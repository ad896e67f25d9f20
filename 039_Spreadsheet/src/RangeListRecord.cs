/*
 * Reads a record with a ushort at 12, a range count at 19 and a uint at 21, then that many 8-byte
 * cell ranges from 27, which may be followed by one more entry.
 */
using Bytescout.Spreadsheet.Structures;

internal class RangeListRecord : RecordBase
{
	private RecordHeader header;

	internal RangeListRecord(byte[] data) : this(data, 0U)
	{
	}

	internal RangeListRecord(byte[] data, uint offset) : base(data, offset)
	{
		int headerOffset = (int)offset;
		this.header = new RecordHeader(data, headerOffset);
	}

	public ushort FirstIndex
	{
		get
		{
			return ReadUInt16(12);
		}
	}

	public ushort RangeCount
	{
		get
		{
			return ReadUInt16(19);
		}
	}

	public uint Checksum
	{
		get
		{
			return ReadUInt32(21);
		}
	}

	public CellsRange GetCellRangeAt(int index)
	{
		// Range i starts at body offset 27 + 8*i, so index 2 gives 43.
		int startIndex = 27 + index * 8;
		return new CellsRange(Bytes, BodyOffset + startIndex);
	}

	public CellsRangeList Ranges
	{
		get
		{
			CellsRangeList ranges = new CellsRangeList();
			int i = 0;
			while (i < (int)RangeCount)
			{
				ranges.Add(this.GetCellRangeAt(i));
				i++;
			}
			return ranges;
		}
	}

	public EntryView OptionalReference
	{
		get
		{
			// The uint right after the last range decides the result: all bits set means there is
			// no entry, otherwise an EntryView is opened at that spot, which is 43 when there are
			// 2 ranges.
			uint value = ReadUInt32(27 + (int)RangeCount * 8);
			uint marker = value;
			if (marker == 4294967295u)
			{
				return null;
			}
			return new EntryView(Bytes, BodyOffset + 27 + (int)RangeCount * 8);
		}
	}
}
