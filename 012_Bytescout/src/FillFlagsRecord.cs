/*
 * Builds a six-byte shape property with header FF 01 and one of two fixed 32-bit values.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillFlagsRecord : ShapePropertyBase
{
	public FillFlagsRecord()
	{
		data = new byte[] { 0xFF, 0x01, 0x08, 0x00, 0x08, 0x00 };
	}
	public FillFlagsRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0xFF;
		data[1] = 0x01;

		// On a little-endian machine this gives 00 00 08 00 after the header, whereas the
		// parameterless form holds 08 00 08 00.
		BitConverter.GetBytes(0x00080000).CopyTo(data, 2);
	}
}
