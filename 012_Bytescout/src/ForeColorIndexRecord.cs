/*
 * Builds a six-byte shape property with header C0 01 that stores a color's palette index.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class ForeColorIndexRecord : ShapePropertyBase
{
	public ForeColorIndexRecord(System.Drawing.Color color)
	{
		data = new byte[6];
		data[0] = 0xC0;
		data[1] = 0x01;
		// Only the one-byte index goes into byte 2; bytes 3 and 4 stay zero from the fresh array
		// and byte 5 is set to 8.
		byte index = Bytescout.Spreadsheet.Constants.XLSPallette.Index(color);
		data[2] = index;
		data[5] = 8;
	}
}
