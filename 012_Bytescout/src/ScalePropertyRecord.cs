/*
 * Builds a six-byte shape property with header 08 01 holding a scale mapped piecewise to an
 * unsigned integer.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class ScalePropertyRecord : ShapePropertyBase
{
	public ScalePropertyRecord(double scale)
	{
		data = new byte[6];
		data[0] = 0x08;
		data[1] = 0x01;

		uint encoded;

		// Exactly 1 maps to int.MaxValue; up to 0.5 the mapping is linear, 0.25 giving 32768;
		// above it 32768/(1-scale) grows, 0.75 giving 131072, and both branches give 65536 at 0.5.
		if (scale == 1)
			encoded = int.MaxValue;
		else if (scale <= 0.5)
			encoded = (uint)Math.Round(131072 * scale);
		else
			encoded = (uint)Math.Round(32768 / (1 - scale));

		BitConverter.GetBytes(encoded).CopyTo(data, 2);

	}
}
