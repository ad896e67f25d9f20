/*
 * Builds a six-byte shape property with header 8C 01 holding the fill's GradientTint.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillToLeftRecord : ShapePropertyBase
{
	public FillToLeftRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x8C;
		data[1] = 0x01;
		// BitConverter picks its overload from GradientTint's type; the bytes it returns must fit
		// in the four after the header or CopyTo throws.
		BitConverter.GetBytes(fill.GradientTint).CopyTo(data, 2);

	}
}
