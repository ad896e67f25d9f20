/*
 * Builds a six-byte shape property with header 9C 01 whose value depends on whether the gradient
 * uses one color.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class GradientColorTypeRecord : ShapePropertyBase
{
	public GradientColorTypeRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x9C;
		data[1] = 0x01;
		// OneColor writes 0x40000000 + 11 = 0x4000000B, bytes 0B 00 00 40 on little-endian; every
		// other gradient color type writes zero.
		if(fill.GradientColorType == GradientColorType.OneColor)
			BitConverter.GetBytes(0x40000000 + 11).CopyTo(data, 2);
		else
			BitConverter.GetBytes(0x00000000).CopyTo(data, 2);
	}
}
