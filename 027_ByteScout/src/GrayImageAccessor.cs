/*
 * Locks the bitmap for read and write as 8-bit indexed and copies every locked row into a managed
 * byte array, one byte per pixel. Both indexers and PixelOffset then address that array only,
 * never the locked memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

internal class GrayImageAccessor : ImageAccessor
{
	public GrayImageAccessor(global::System.Drawing.Bitmap bitmap) : base(bitmap) {
		bitmapData = bitmap.LockBits(new global::System.Drawing.Rectangle(0, 0, width, height), global::System.Drawing.Imaging.ImageLockMode.ReadWrite, global::System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
		scan0 = bitmapData.Scan0;
		// Stride is kept as an absolute value, so row y starts at stride * y and each row carries
		// its padding bytes.
		stride = global::System.Math.Abs(bitmapData.Stride);
		length = stride * height;
		buffer = new global::System.Byte[length];
		global::System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, length);
	}

	[global::System.Runtime.CompilerServices.IndexerName("Pixel")]
	public global::System.Byte this[global::System.Int32 x, global::System.Int32 y]
	{
		get
		{
			// Example: stride 12, x = 3, y = 2 gives index 27; x is not checked against width, so
			// an x past the width lands in padding or the next row.
			return buffer[stride * y + x];
		}
		set
		{
			buffer[stride * y + x] = value;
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

	//Function for calculating a position in a one dimensional array
	//from x and y coordinates
	public global::System.Int32 PixelOffset(global::System.Int32 x, global::System.Int32 y)
	{
		return stride * y + x;
	}
}
