/*
 * Builds a six-byte shape property starting 7F 00 whose two 16-bit halves differ for defaults,
 * pictures and charts.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class ShapeLockRecord : ShapePropertyBase
{
	
	public ShapeLockRecord()
	{
		data = new byte[] { 0x7F, 0x00, 0x80, 0x00, 0x80, 0x00 };
	}
	public ShapeLockRecord(PictureShape picture)
	{
		data = new byte[6];
		data[0] = 0x7F;

		// Byte 1 stays zero from the fresh array; only aspect-locked pictures set the low half to
		// 128, while the high half is always 128.
		if (picture.LockAspectRatio)
			BitConverter.GetBytes((ushort)128).CopyTo(data, 2);

		BitConverter.GetBytes((ushort)128).CopyTo(data, 4);
	}
	public ShapeLockRecord(Chart chart)
	{
		// Charts get 0x0104 in both 16-bit halves, low byte first.
		data = new byte[] { 0x7F, 0x00, 0x04, 0x01, 0x04, 0x01 };
	}

}
