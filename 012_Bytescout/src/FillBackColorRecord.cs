/*
 * Builds the six-byte shape property with header 83 01 that carries a fill's back color, or fixed
 * default bytes when no fill is given.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillBackColorRecord : ShapePropertyBase
{
	public FillBackColorRecord()
	{
		data = new byte[] { 0x83, 0x01, 0x4D, 0x00, 0x00, 0x08 };
	}
	public FillBackColorRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x83;
		data[1] = 0x01;
		// Centre-shaded fills store bytes from the gradient degree instead of the back color;
		// either result goes after the header and must fit in four bytes or CopyTo throws.
		if (fill.FillKind == ColorIndex.ShadeCenter)
			ColorConverter.ToGradientBytes(fill.GradientDegree).CopyTo(data, 2);
		else
			ColorConverter.ToColorBytes(fill.BackColor).CopyTo(data, 2);
	}

}
