/*
 * Builds a six-byte shape property with header BF 01 whose value depends on whether the fill is
 * solid.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class TextFlagsRecord : ShapePropertyBase
{
	public TextFlagsRecord()
	{
		data = new byte[] { 0xBF, 0x01, 0x00, 0x00, 0x10, 0x00 };
	}
	public TextFlagsRecord(ColorIndex fillKind)
	{
		data = new byte[6];
		data[0] = 0xBF;
		data[1] = 0x01;

		// Solid writes 0x0010 into both 16-bit halves (10 00 10 00), any other kind writes 0x0014
		// into both (14 00 14 00); the parameterless form holds 00 00 10 00.
		if (fillKind == ColorIndex.Solid)
			BitConverter.GetBytes(0x00100010).CopyTo(data, 2);
		else
			BitConverter.GetBytes(0x00140014).CopyTo(data, 2);

	}
}
