/*
 * Reads, builds and grows a table record of 6-byte entries, each holding three 16-bit values, with
 * a 16-bit entry count at data offset 0. Entry i occupies data offsets i*6+2, i*6+4 and i*6+6, so
 * entry 1 sits at 8, 10 and 12. AppendEntry and InsertEntry never resize in place: they copy the
 * whole record into an array 6 bytes longer, rewrite the length and count in the header, and
 * replace Data.
 */
using System;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

internal class IndexTable : FlaggedRecord
{
	private OptionFlags defaultType;

	internal IndexTable(byte[] data) : this(data, 0u)
	{
	}

	internal IndexTable(byte[] data, uint offset) : base(data, offset)
	{
	}

	/// <summary>
	/// The result is a complete empty record: type word 23, length 2, and an entry count of 0.
	/// </summary>
	internal IndexTable()
	{
		this.Data = new byte[6];
		Array.Copy(BitConverter.GetBytes((ushort)23), 0, this.Data, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)2), 0, this.Data, 2, 2);
		Array.Copy(BitConverter.GetBytes((ushort)0), 0, this.Data, 4, 2);
	}

	public char[] ReadChars()
	{
		// The first data byte is skipped, and the remaining DataSize - 1 bytes are decoded with
		// the system default encoding.
		return System.Text.Encoding.Default.GetChars(this.Data, this.DataOffset + 1, this.DataSize - 1);
	}

	public OptionFlags DefaultType
	{
		get
		{
			if (this.IsEnabled)
			{
				return default(OptionFlags);
			}
			// This is computed lazily and cached: only a record with a 2-byte data part whose
			// count word reads 14849 gets type 4. With IsEnabled set, the default value is
			// returned every time.
			if (defaultType == 0 && this.DataSize == 2 && this.EntryCount == 14849)
			{
				this.defaultType = (OptionFlags)4;
			}
			return this.defaultType;
		}
	}

	public ushort EntryCount
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public int GetFirstOffset(ushort index)
	{
		// Any index at or past EntryCount gives -1, never a value from outside the table.
		return (index >= this.EntryCount) ? -1 : this.ReadUInt16(index * 6 + 2);
	}

	public int GetSecondOffset(ushort index)
	{
		return (index >= this.EntryCount) ? -1 : this.ReadUInt16(index * 6 + 4);
	}

	/// <summary>
	/// Unlike the getters, this writes without comparing to EntryCount, so callers must pass an
	/// index that already exists. SetThirdOffset has the same precondition.
	/// </summary>
	public void SetSecondOffset(ushort index, ushort value)
	{
		this.WriteUInt16(value, index * 6 + 4);
	}

	public int GetThirdOffset(ushort index)
	{
		return (index >= this.EntryCount) ? -1 : this.ReadUInt16(index * 6 + 6);
	}

	public void SetThirdOffset(ushort index, ushort value)
	{
		this.WriteUInt16(value, index * 6 + 6);
	}

	public void AppendEntry(ushort first, ushort second, ushort third)
	{
		byte[] array = new byte[this.RecordSize + 6];
		Array.Copy(this.Data, this.RecordStart, array, 0, this.RecordSize);
		// The record is copied to the start of the new array, so the header lies at array offsets
		// 0 to 3 and the count at 4. The new length is the array size minus the 4 header bytes,
		// and the new entry goes at the old end.
		Array.Copy(BitConverter.GetBytes((ushort)(array.Length - 4)), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes((ushort)(this.EntryCount + 1)), 0, array, 4, 2);
		Array.Copy(BitConverter.GetBytes(first), 0, array, this.RecordSize, 2);
		Array.Copy(BitConverter.GetBytes(second), 0, array, this.RecordSize + 2, 2);
		Array.Copy(BitConverter.GetBytes(third), 0, array, this.RecordSize + 4, 2);
		this.Data = array;
	}

	public int InsertEntry(SheetLinkIndexes indexes)
	{
		// A linear search returns the index of an existing entry with the same sheet index, first
		// column and last column, so duplicates are never appended.
		for (ushort index = 0; index < this.EntryCount; index++)
		{
			if (this.GetFirstOffset(index) == indexes.SheetIndex
				&& this.GetSecondOffset(index) == indexes.FirstColumn
				&& this.GetThirdOffset(index) == indexes.LastColumn)
			{
				return index;
			}
		}
		byte[] array = new byte[this.RecordSize + 6];
		Array.Copy(this.Data, this.RecordStart, array, 0, this.RecordSize);
		Array.Copy(BitConverter.GetBytes((ushort)(array.Length - 4)), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes((ushort)(this.EntryCount + 1)), 0, array, 4, 2);
		Array.Copy(BitConverter.GetBytes((ushort)indexes.SheetIndex), 0, array, this.RecordSize, 2);
		Array.Copy(BitConverter.GetBytes(indexes.FirstColumn), 0, array, this.RecordSize + 2, 2);
		Array.Copy(BitConverter.GetBytes(indexes.LastColumn), 0, array, this.RecordSize + 4, 2);
		this.Data = array;
		return this.EntryCount - 1;
	}
}
