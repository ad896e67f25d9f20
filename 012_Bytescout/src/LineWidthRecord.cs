/*
 * Builds a six-byte shape property with header CB 01 holding a line's weight as an integer.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class LineWidthRecord : ShapePropertyBase
{
	public LineWidthRecord(LineFormat line)
	{
		data = new byte[] { 0xCB, 0x01, 0x00, 0x00, 0x00, 0x00 };

		// The product is truncated toward zero: Weight 1 gives 12700 (9C 31 00 00 on
		// little-endian), Weight 0.75 gives 9525.
		BitConverter.GetBytes((int)(line.Weight * 12700)).CopyTo(data, 2);
	}
}
