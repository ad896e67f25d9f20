/*
 * Builds a six-byte shape property with header 04 41 holding a 32-bit shape id.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class ShapeIdRecord : ShapePropertyBase
{
	public ShapeIdRecord(uint shapeId)
	{
		data = new byte[] { 0x04, 0x41, 0x01, 0x00, 0x00, 0x00 };
		// All four preset bytes are overwritten, so id 1025 becomes 01 04 00 00 on a little-endian
		// machine.
		BitConverter.GetBytes(shapeId).CopyTo(data, 2);

	}
}
