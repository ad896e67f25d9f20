/*
 * Locks a bitmap as 24-bit RGB for read and write and copies it into a managed buffer. Pixels are
 * read and written either by coordinates and channel, or by calling SelectPixel first and then
 * using Red, Green and Blue. Within each 3-byte pixel the order is blue, green, red.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

internal class RgbImageAccessor : ImageAccessor
{
	public RgbImageAccessor(global::System.Drawing.Bitmap bitmap) : base(bitmap) {
		bitmapData = bitmap.LockBits(new global::System.Drawing.Rectangle(0, 0, width, height), global::System.Drawing.Imaging.ImageLockMode.ReadWrite, global::System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		scan0 = bitmapData.Scan0;
		stride = global::System.Math.Abs(bitmapData.Stride);
		length = stride * height;
		buffer = new global::System.Byte[length];
		global::System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, length);
	}

	[global::System.Runtime.CompilerServices.IndexerName("Pixel")]
	public global::System.Byte this[Int32 x, Int32 y, ColorChannel rgb]
	{
		get
		{
			// Offset is row start plus 3 bytes per pixel plus the enum's integer value; stride
			// 3000, x = 10, y = 2 gives 6030 before the channel is added.
			return buffer[stride * y + x * Int32.Parse("3") + (global::System.Int32)rgb];
		}
		set
		{
			buffer[stride * y + x * Int32.Parse("3") + (global::System.Int32)rgb] = value;
		}
	}
	[global::System.Runtime.CompilerServices.IndexerName("Pixel")]
	public global::System.Byte this[global::System.Int32 index]
	{
		get
		{
			return buffer[index];
		}
		set
		{
			buffer[index] = value;
		}
	}

	private Int32 redIndex;
	/// <summary>
	/// Matches SelectPixel's red index, the third byte of the pixel.
	/// </summary>
	public Int32 RedOffset(global::System.Int32 x, global::System.Int32 y)
	{
		return stride * y + x * Int32.Parse("3") + Int32.Parse("2");
	}

	private Int32 greenIndex;
	private Int32 blueIndex;
	/// <summary>
	/// Must be called before Red, Green or Blue, which read the indices stored here. Before any
	/// call all three are 0, the buffer's first byte. For x = 1, y = 0: blue 3, green 4, red 5.
	/// </summary>
	public void SelectPixel(global::System.Int32 x, global::System.Int32 y)
	{
		blueIndex = stride * y + x * Int32.Parse("3");
		greenIndex = blueIndex + Int32.Parse("1");
		redIndex = greenIndex + Int32.Parse("1");
	}

	public global::System.Byte Red
	{
		get
		{
			return buffer[redIndex];
		}
		set
		{
			buffer[redIndex] = value;
		}
	}
	public global::System.Byte Green
	{
		get
		{
			return buffer[greenIndex];
		}
		set
		{
			buffer[greenIndex] = value;
		}
	}
	public global::System.Byte Blue
	{
		get
		{
			return buffer[blueIndex];
		}
		set
		{
			buffer[blueIndex] = value;
		}
	}
}
