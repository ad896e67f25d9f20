/*
 * Builds a shape property with header 05 C1 whose name is kept in a trailer as UTF-16 text
 * followed by two zero bytes.
 */
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class NameStringRecord : ShapePropertyBase
{
	public NameStringRecord(string name)
	{
		data = new byte[6];
		data[0] = 0x05;
		data[1] = 0xC1;
		// Payload equals the trailer length, two bytes per UTF-16 code unit plus two for the
		// terminator, so "Pic" gives 8; a null name throws here.
		Payload = name.Length * 2 + 2;

		ByteWriter writer = new ByteWriter();
		writer.AddRange(Encoding.Unicode.GetBytes(name));
		byte[] tmp = new byte[2];
		writer.AddRange(tmp);

		trailer = writer.ToArray();
	}
}
