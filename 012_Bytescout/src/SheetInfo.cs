/*
 * Reads a sheet entry: a 32-bit StreamPosition at 0, visibility in the low two bits of byte 4, the
 * kind byte at 5, and a name from offset 6 whose decoding depends on IsEnabled.
 */
using System.Text;
using Bytescout.Spreadsheet.Constants;

internal class SheetInfo : FlaggedRecord
{
	internal SheetInfo(byte[] buffer, uint position)
		:
		base(buffer, position)
	{
	}

	internal SheetInfo(byte[] buffer)
		: this(buffer, 0)
	{
	}

	public uint StreamPosition { get { return this.ReadUInt32(0); } }

	public SheetKind Kind { get { return (SheetKind)this.ReadByte(5); } }
        
	public SHEETVISIBILITY Visibility { get { return (SHEETVISIBILITY)(ushort)(this.ReadByte(4) & 3); } }

	public string Name 
	{
		get
		{
			// When IsEnabled is false, the name is a length byte followed by that many bytes in
			// the system default encoding. Otherwise StringCodec.ReadShortString decodes it.
			if (!this.IsEnabled)
			{
				byte nameLength = this.ReadByte(6);
				return Encoding.Default.GetString(this.Data, this.Offset + 6 + 1, nameLength);
			}

			return StringCodec.ReadShortString(this.Data, this.Offset + 6);
		}
	}

	public enum SheetKind : byte
	{
		Worksheet = 0,
		MacroSheet = 1,
		ChartSheet = 2,
		VisualBasicModule = 6,
			/// <summary>
			/// Chart is an alias with the same value, 2, as ChartSheet.
			/// </summary>
			Chart = ChartSheet,
}
}
