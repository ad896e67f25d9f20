/*
 * Builds a six-byte shape property with header CD 01 holding a line's style.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class LineStyleRecord : ShapePropertyBase
{
	public LineStyleRecord(LineFormat line)
	{
		data = new byte[] { 0xCD, 0x01, 0x00, 0x00, 0x00, 0x00 };
		// The preset zeros are overwritten; the cast through byte keeps only the low eight bits of
		// Style, zero-extended to four bytes.
		BitConverter.GetBytes((uint)(byte)line.Style).CopyTo(data, 2);
	}
}
