/*
 * Builds a six-byte shape property with header 90 01 whose 32-bit value depends only on the fill
 * kind.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillRectRecord : ShapePropertyBase
{
	public FillRectRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x90;
		data[1] = 0x01;
		// ShadeCenter writes 0x00010000 (00 00 01 00 on little-endian), ShadeShape writes half
		// that, 0x00008000 (00 80 00 00), and every other kind writes zero.
		if(fill.FillKind == ColorIndex.ShadeCenter)
			BitConverter.GetBytes(0x00010000).CopyTo(data, 2);
		else
			if (fill.FillKind == ColorIndex.ShadeShape)
				BitConverter.GetBytes(0x00008000).CopyTo(data, 2);
			else
				BitConverter.GetBytes(0x00000000).CopyTo(data, 2);

	}
}
