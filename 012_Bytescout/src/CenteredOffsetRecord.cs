/*
 * Builds a six-byte shape property: fixed header bytes 09 01, then a 32-bit integer holding the
 * rescaled offset.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class CenteredOffsetRecord : ShapePropertyBase
{
	public CenteredOffsetRecord(double offset)
	{
		data = new byte[6];
		data[0] = 0x09;
		data[1] = 0x01;
		// The offset is centred on 0.5 and scaled by 65536, so 0.75 gives 16384, 0.5 gives 0 and
		// 0.25 gives -16384.
		int encoded = (int)Math.Round(65536 * (offset - 0.5));
		BitConverter.GetBytes(encoded).CopyTo(data, 2);

	}
}
