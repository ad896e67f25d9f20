/*
 * Builds a shape property with header 81 C3 whose text is kept in a trailer as UTF-16 bytes
 * without a terminator.
 */
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class ShortStringRecord : ShapePropertyBase
{
	public ShortStringRecord(string text)
	{
		data = new byte[6];

		data[0] = 0x81;
		data[1] = 0xC3;

		// Payload counts UTF-16 code units rather than bytes, so "Hi" gives 2 while the trailer
		// holds 4 bytes.
		Payload = text.Length;

		trailer = Encoding.Unicode.GetBytes(text);
	}
}
