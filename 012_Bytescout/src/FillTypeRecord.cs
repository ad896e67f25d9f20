/*
 * Builds a six-byte shape property with header 80 01 holding a fill kind.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class FillTypeRecord : ShapePropertyBase
{
	public FillTypeRecord(ColorIndex fillKind)
	{
		data = new byte[6];
		data[0] = 0x80;
		data[1] = 0x01;
		// Casting through byte keeps only the enum's low eight bits, zero-extended, so a kind with
		// value 4 gives 04 00 00 00.
		BitConverter.GetBytes((uint)(byte)fillKind).CopyTo(data, 2);
	}
}
