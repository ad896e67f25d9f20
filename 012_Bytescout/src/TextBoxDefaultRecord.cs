/*
 * Builds a fixed six-byte shape property, BF 00 08 00 08 00, that takes no inputs.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class TextBoxDefaultRecord : ShapePropertyBase
{
	public TextBoxDefaultRecord()
	{
		data = new byte[] { 0xBF, 0x00, 0x08, 0x00, 0x08, 0x00 };

	}
}
