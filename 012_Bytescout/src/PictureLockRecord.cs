/*
 * Builds a six-byte shape property with header 3F 03 whose low half reflects whether a picture is
 * scaled.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class PictureLockRecord : ShapePropertyBase
{
	public PictureLockRecord()
	{
		data = new byte[] { 0x3F, 0x03, 0x10, 0x00, 0x10, 0x00 };
	}
	public PictureLockRecord(PictureShape picture)
	{
		data = new byte[6];
		data[0] = 0x3F;
		data[1] = 0x03;

		// Only scaled pictures set the low half to 16, matching the parameterless bytes; unscaled
		// ones give 3F 03 00 00 10 00.
		if (picture.isScaled)
			BitConverter.GetBytes((ushort)16).CopyTo(data, 2);

		BitConverter.GetBytes((ushort)16).CopyTo(data, 4);
	}
}
