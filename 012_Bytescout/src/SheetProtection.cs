using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

/// <summary>
/// Reads a sheet protection record. Protection is taken from the 16-bit word at data offset 19 only
/// when the word at 12 is 2 and the 32-bit hash at 15 is all ones; any other combination gives the
/// default value.
/// </summary>
internal class SheetProtection : BiffRecord2
{
	private RecordBuffer buffer;

	internal SheetProtection(byte[] data) : this(data, 0u)
	{
	}

	internal SheetProtection(byte[] data, uint offset) : base(data, offset)
	{
		this.buffer = new RecordBuffer(data, (int)offset);
	}

	public ushort Reserved
	{
		get
		{
			return this.ReadUInt16(12);
		}
	}

	public uint PasswordHash
	{
		get
		{
			return this.ReadUInt32(15);
		}
	}

	public Bytescout.Spreadsheet.Constants.EnhancedSheetProtection Protection
	{
		get
		{
			if (this.Reserved == 2 && this.PasswordHash == uint.MaxValue)
			{
				return (Bytescout.Spreadsheet.Constants.EnhancedSheetProtection)this.ReadUInt16(19);
			}
			return default(Bytescout.Spreadsheet.Constants.EnhancedSheetProtection);
		}
	}
}
