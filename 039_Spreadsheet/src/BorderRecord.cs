/*
 * Reads and builds a 12-byte-body record describing a border. BuildBorder either writes a fixed
 * default layout when given null, or translates a Border's color index, line style and weight into
 * numeric codes. It uses PixelColorCodec for the color and XLSPallette.amzb to turn the color
 * index into a color. The getters read the same fields back through the inherited helpers.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class BorderRecord : RecordBase
{
	internal BorderRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal BorderRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public Color BorderColor => PixelColorCodec.ReadColor(recordData, BodyOffset);

	public ushort LineStyle => ReadUInt16(4);

	public short ColorIndex => ReadInt16(10);

	public ushort Thickness => ReadUInt16(8);

	public ushort Reserved => ReadUInt16(10);

	public static byte[] BuildBorder(Border value)
	{
		int num = 12;
		int num2 = num;
		// Header plus 12-byte body gives a 16-byte array: color at 4, style at 8, weight at 10,
		// flags at 12, index at 14.
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4103).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		if (value == null)
		{
			// The null case matches what a Border with ColorIndex -4105, an unlisted line style
			// and an unlisted weight produces: style 0, weight -1, flags 9 and index 77.
			PixelColorCodec.WriteColor(array, 4, SystemColors.WindowText);
			BitConverter.GetBytes((ushort)0).CopyTo(array, 8);
			BitConverter.GetBytes((short)(-1)).CopyTo(array, 10);
			BitConverter.GetBytes((ushort)9).CopyTo(array, 12);
			BitConverter.GetBytes((ushort)77).CopyTo(array, 14);
		}
		else
		{
			PixelColorCodec.WriteColor(array, 4, XLSPallette.amzb(value.ColorIndex));
			// Dash 1, Dot 2, DashDot 3, DashDotDot 4, LineStyleNone 5. Any other style, including
			// a solid one, becomes 0.
			ushort value2 = value.LineStyle switch
			{
				BorderLineStyle.Dash => 1, 
				BorderLineStyle.DashDot => 3, 
				BorderLineStyle.DashDotDot => 4, 
				BorderLineStyle.Dot => 2, 
				BorderLineStyle.LineStyleNone => 5, 
				_ => 0, 
			};
			BitConverter.GetBytes(value2).CopyTo(array, 8);
			// Thin maps to 0, Medium to 1, Thick to 2, and any other weight to -1.
			short num3 = (short)((value.Weight != BorderWeight.Medium) ? ((value.Weight == BorderWeight.Thick) ? 2 : ((value.Weight != BorderWeight.Thin) ? (-1) : 0)) : 1);
			BitConverter.GetBytes(num3).CopyTo(array, 10);
			ushort value3 = 0;
			// Only index -4105 sets flag bit 8. Bit 1 is added only when the weight and style both
			// fell through to their defaults, giving 9.
			if (value.ColorIndex == -4105)
			{
				value3 |= 8;
				if (num3 == -1 && value2 == 0)
				{
					value3 = (ushort)(value3 | 1u);
				}
			}
			BitConverter.GetBytes(value3).CopyTo(array, 12);
			ushort value4;
			switch (value.ColorIndex)
			{
			case 0:
				value4 = 79;
				break;
			case 57:
				value4 = 64;
				break;
			default:
				// Outside the special cases the index is shifted by 7, so 10 becomes 17. A
				// negative index wraps when cast to ushort, so -8 becomes 65535.
				value4 = ((value.ColorIndex != -4105) ? ((ushort)(value.ColorIndex + 7)) : ((ushort)77));
				break;
			}
			BitConverter.GetBytes(value4).CopyTo(array, 14);
		}
		return array;
	}
}
