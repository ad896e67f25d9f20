/*
 * Converts between four buffer bytes at an offset, stored red, green, blue, alpha in that order,
 * and a Color, so that ReadColor and WriteColor round-trip.
 */
using System;
using System.Drawing;

class ColorCodec2
{
	public static Color ReadColor(byte[] buffer, Int32 offset)
	{
		return Color.FromArgb(buffer[offset + 3], buffer[offset], buffer[offset + 1], buffer[offset + 2]);
	}
	public static void WriteColor(byte[] buffer, Int32 offset, Color color)
	{
		buffer[offset + 0] = color.R;
		buffer[offset + 1] = color.G;
		buffer[offset + 2] = color.B;
		buffer[offset + 3] = color.A;
	}
}
