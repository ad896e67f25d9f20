/*
 * Builds the six-byte shape property with header 81 01 that carries a fill's fore color, or fixed
 * default bytes when no fill is given.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillColorRecord : ShapePropertyBase
{
	public FillColorRecord()
	{
		data = new byte[] { 0x81, 0x01, 0x4E, 0x00, 0x00, 0x08 };
	}
	public FillColorRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x81;
		data[1] = 0x01;
		// The converter's bytes go after the header and must fit in the four remaining bytes or
		// CopyTo throws.
		ColorConverter.ToColorBytes(fill.ForeColor).CopyTo(data, 2);
	}

}
