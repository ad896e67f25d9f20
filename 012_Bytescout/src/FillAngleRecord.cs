/*
 * Builds a six-byte shape property with header 8B 01 whose remaining bytes carry the fill's
 * GradientAngle.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillAngleRecord : ShapePropertyBase
{
	public FillAngleRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x8B;
		data[1] = 0x01;
		// NumberCodec.SetDouble writes the angle starting at offset 2, right after the two header
		// bytes.
		NumberCodec.SetDouble(data, 2, fill.GradientAngle);

	}
}
