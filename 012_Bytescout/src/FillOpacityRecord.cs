/*
 * Builds a six-byte shape property with header 82 01 holding the fill's opacity.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;
using FillFormat = Bytescout.Spreadsheet.MSODrawing.FillFormat;

class FillOpacityRecord : ShapePropertyBase
{
	public FillOpacityRecord(FillFormat fill)
	{
		data = new byte[6];
		data[0] = 0x82;
		data[1] = 0x01;
		// Opacity is the complement of Transparency, so Transparency 0.25 is written as 0.75
		// through NumberCodec from offset 2.
		NumberCodec.SetDouble(data, 2, 1 - fill.Transparency);
	}
}
