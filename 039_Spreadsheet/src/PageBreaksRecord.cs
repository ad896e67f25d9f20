/*
 * Reads and writes a record that holds a ushort count followed by that many six-byte entries of
 * three ushorts, and converts them to and from a PageBreaks list of HPageBreak items.
 */
using System;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Structures;

internal class PageBreaksRecord : RecordBase
{
	internal PageBreaksRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal PageBreaksRecord(byte[] data) : this(data, 0U)
	{
	}

	public ushort PageCount
	{
		get
		{
			return ReadUInt16(0);
		}
	}

	public PageBreaks PageBreakList
	{
		get
		{
			// Entries start after the two-byte count, so entry i begins at 2 + 6*i; a count of 3
			// reads positions 2, 8 and 14.
			int offset = 2;
			int count = this.PageCount;
			PageBreaks pageBreaks = new PageBreaks(count);
			int i = 0;
			while (i < count)
			{
				pageBreaks.Add(new HPageBreak((uint)ReadUInt16(offset), (uint)ReadUInt16(offset + 2), (uint)ReadUInt16(offset + 4)));
				offset += 6;
				i++;
			}
			return pageBreaks;
		}
	}

	public static byte[] BuildPageBreaksBytes(PageBreaks pageBreaks)
	{
		ushort count = (ushort)pageBreaks.Count;
		// Body length is the two count bytes plus six per entry, so 4 breaks give 26, and the
		// buffer adds four header bytes for 30 in all.
		int length = count * 6 + 2;
		byte[] result = new byte[length + 4];
		BitConverter.GetBytes((ushort)27).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(result, 2);
		BitConverter.GetBytes(count).CopyTo(result, 4);
		int offset = 6;
		int i = 0;
		while (i < count)
		{
			BitConverter.GetBytes((ushort)pageBreaks[i].atob).CopyTo(result, offset);
			BitConverter.GetBytes((ushort)pageBreaks[i].atoc).CopyTo(result, offset + 2);
			// The third field is clamped to 255 on write, so a stored value of 300 is written as
			// 255.
			if (pageBreaks[i].atod > 255u)
			{
				BitConverter.GetBytes((ushort)255).CopyTo(result, offset + 4);
			}
			else
			{
				BitConverter.GetBytes((ushort)pageBreaks[i].atod).CopyTo(result, offset + 4);
			}
			offset += 6;
			i++;
		}
		return result;
	}
}
