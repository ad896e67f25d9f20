using System.Drawing;

/// <summary>
/// Reads and writes the 4-byte RGB colours (red, green, blue, reserved) of chart and drawing
/// records.
/// </summary>
internal static class ColorCodec
{
	/// <summary>Reads a colour at an offset.</summary>
	internal static Color ReadColor(byte[] data, int offset)
	{
		return Color.FromArgb(data[offset], data[offset + 1], data[offset + 2]);
	}

	/// <summary>Writes a colour at an offset.</summary>
	internal static void WriteColor(byte[] data, int offset, Color color)
	{
		data[offset] = color.R;
		data[offset + 1] = color.G;
		data[offset + 2] = color.B;
		data[offset + 3] = 0;
	}
}
