/*
 * Builds a six-byte shape property with header 02 01 whose value NumberCodec writes from offset 2.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class RatioPropertyRecord : ShapePropertyBase
{
	public RatioPropertyRecord(double value)
	{
		data = new byte[6];
		data[0] = 0x02;
		data[1] = 0x01;
		NumberCodec.SetDouble(data, 2, value);

	}
}
