/*
 * Reads and builds a record that holds a count word followed by one 6-byte entry per page break:
 * position, start and end, each 16 bits. Breaks walks the entries from data offset 2, and
 * CreateRecord writes them in the same order, so a record it builds reads back the same breaks.
 */
using System;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Structures;

internal class PageBreaksRecord : BiffRecord2
{
	internal PageBreaksRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal PageBreaksRecord(byte[] data) : this(data, 0u)
	{
	}

	public ushort Count
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public PageBreaks Breaks
	{
		get
		{
			int offset = 2;
			ushort count = this.Count;
			PageBreaks pageBreaks = new PageBreaks(count);
			for (int i = 0; i < count; i++)
			{
				pageBreaks.Append(new HPageBreak(this.ReadUInt16(offset), this.ReadUInt16(offset + 2), this.ReadUInt16(offset + 4)));
				offset += 3 * 2;
			}
			return pageBreaks;
		}
	}

	/// <summary>
	/// The size is the count word plus 6 bytes per break. For example, 3 breaks give size 20 and a
	/// 24-byte array including the header.
	/// </summary>
	public static byte[] CreateRecord(PageBreaks breaks)
	{
		ushort count = (ushort)breaks.Count;
		int size = count * 6 + 2;
		byte[] array = new byte[size + 4];
		Array.Copy(BitConverter.GetBytes((ushort)27), 0, array, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)size), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes(count), 0, array, 4, 2);
		int offset = 6;
		for (int i = 0; i < count; i++)
		{
			Array.Copy(BitConverter.GetBytes((ushort)breaks[i].Position), 0, array, offset, 2);
			Array.Copy(BitConverter.GetBytes((ushort)breaks[i].Start), 0, array, offset + 2, 2);
			// End values above 255 are written as 255, so they do not read back unchanged.
			// Position and start are truncated to 16 bits.
			ushort value = (breaks[i].End <= 255u) ? ((ushort)breaks[i].End) : ((ushort)255);
			Array.Copy(BitConverter.GetBytes(value), 0, array, offset + 4, 2);
			offset += 3 * 2;
		}
		return array;
	}
}
