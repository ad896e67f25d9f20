/*
 * Builds a fixed six-byte shape property, 3F 02 00 00 02 00, that takes no inputs.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class PictureFlagsRecord : ShapePropertyBase
{	
	public PictureFlagsRecord()
	{
		data = new byte[]{0x3F, 0x02, 0x00, 0x00, 0x02, 0x00};
	}

}
