/*
 * Builds a six-byte shape property with header 3F 01 whose two 16-bit halves encode the picture's
 * color type.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class PictureColorRecord : ShapePropertyBase
{
	public PictureColorRecord(PictureShape picture)
	{

		data = new byte[6];
		data[0] = 0x3F;
		data[1] = 0x01;

		// BlackAndWhite writes 6 and 6, Grayscale 4 and 6, Mixed leaves the low half zero with 6
		// above, Watermark leaves it zero with 2 above; any other type keeps all four bytes zero.
		switch (picture.ColorType)
		{
			case PictureColorType.BlackAndWhite:
				BitConverter.GetBytes((ushort)6).CopyTo(data, 2);
				BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
				break;
			case PictureColorType.Grayscale:
				BitConverter.GetBytes((ushort)4).CopyTo(data, 2);
				BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
				break;
			case PictureColorType.Mixed:
				BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
				break;
			case PictureColorType.Watermark:
				BitConverter.GetBytes((ushort)2).CopyTo(data, 4);
				break;
		}

	}
}
