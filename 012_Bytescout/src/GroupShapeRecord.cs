/*
 * Builds a fixed six-byte shape property, 06 01 02 00 00 00, that takes no inputs.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class GroupShapeRecord : ShapePropertyBase
{
	public GroupShapeRecord()
	{

		data = new byte[] { 0x06, 0x01, 0x02, 0x00, 0x00, 0x00 };
	}
}
