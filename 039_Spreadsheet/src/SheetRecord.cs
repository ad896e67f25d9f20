/*
 * Reads a sheet entry: a 32-bit stream position at body offset 0, visibility from the low two bits
 * of byte 4, the sheet kind from byte 5, and the name from byte 6.
 */
using Bytescout.Spreadsheet.Constants;

internal class SheetRecord : ShowFlagRecord
{
	internal SheetRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	internal SheetRecord(byte[] inbuffer) : this(inbuffer, 0){ }

	public uint StreamPosition
	{
		get { return ReadUInt32(0); }
	}

    public SheetKind Type
    {
        get
        {
            return (SheetKind)ReadByte(5);
        }
    }
    public SHEETVISIBILITY Visibility
	{
        get { return (SHEETVISIBILITY)((ushort)(ReadByte(4) & 0x03)); }
	}
    public string Name
    {
        // With IsEnabled the name is read length-prefixed through StringCodec. Otherwise byte 6
        // holds the length, and the text from byte 7 is decoded with Encoding.Default.
        get { if (IsEnabled)
                return StringCodec.ReadByteLengthString(recordData, bodyOffset + 6);
            else {
            ushort length = ReadByte(6);
            return System.Text.Encoding.Default.GetString(recordData, bodyOffset + 7, length);
            }
        }
    }

    public enum SheetKind : byte
	{
		Worksheet = 0,
		Chart = 1,
		VbModule = 2,
		VbProject = 6,
    }
}
