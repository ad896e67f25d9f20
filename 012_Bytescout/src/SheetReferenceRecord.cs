/*
 * Reads a record that holds a 32-bit sheet index at data offset 6. GetSheetName resolves that
 * index to a name by looking it up in the string table the caller passes in.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

internal class SheetReferenceRecord : WordTripleRecord
{
	internal SheetReferenceRecord(byte[] data) : this(data, 0u)
	{
	}

	internal SheetReferenceRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public uint SheetIndex
	{
		get
		{
			return this.ReadUInt32(6);
		}
	}

	public string GetSheetName(CellTableRecord table)
	{
		return table.GetString(this.SheetIndex);
	}
}
