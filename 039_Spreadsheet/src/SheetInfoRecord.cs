/*
 * Reads flag bits and three single-byte settings at 12 to 15 and a caption at 16, and at
 * construction walks the list of variable-sized UShortCounts entries that follows.
 */
using System.Collections.Generic;

internal class SheetInfoRecord : RecordBase
{
	private RecordHeader header;

	private List<UShortCounts> counts;

	internal SheetInfoRecord(byte[] data) : this(data, 0U)
	{
	}

	internal SheetInfoRecord(byte[] data, uint offset) : base(data, offset)
	{
		int headerOffset = (int)offset;
		this.header = new RecordHeader(data, headerOffset);
		// The caption area is skipped as two bytes plus twice the ushort at 16; with 3 there,
		// position is 24, the entry count is read at 26 and entries start at 28.
		int position = 18 + (int)this.ReadUInt16(16) * 2;
		int total = this.ReadUInt16(position + 2);
		this.counts = new List<UShortCounts>(total);
		position += 4;
		int i = 0;
		while (i < total)
		{
			UShortCounts item = new UShortCounts(data, (uint)(BodyOffset + position));
			// Each entry's size comes from its own Minor value, so entries must be read in order
			// and one wrong size shifts every later entry.
			position += (int)item.Minor;
			this.counts.Add(item);
			i++;
		}
	}

	public bool IsReadOnly
	{
		get
		{
			// Bits 1, 2 and 4 of byte 12 are tested separately, so any mix of them can be set.
			return (ReadByte(12) & 1) == 1;
		}
	}

	public bool IsSystem
	{
		get
		{
			return (ReadByte(12) & 2) == 2;
		}
	}

	public bool IsFrozen
	{
		get
		{
			return (ReadByte(12) & 4) == 4;
		}
	}

	public byte Level
	{
		get
		{
			return ReadByte(13);
		}
	}

	public byte Priority
	{
		get
		{
			return ReadByte(14);
		}
	}

	public byte Style
	{
		get
		{
			return ReadByte(15);
		}
	}

	public string Caption
	{
		get
		{
			return StringCodec.ReadUnicodeString16(recordData, bodyOffset + 16);
		}
	}
}
