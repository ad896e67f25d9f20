/*
 * Locks a bitmap as 1 bit per pixel for read and write, copies it into a managed buffer, and
 * exposes each pixel as a boolean through a bit-addressing indexer.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

internal class MonoImageAccessor : ImageAccessor
{
	public MonoImageAccessor(Bitmap bitmap) : base(bitmap) {
		bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
		scan0 = bitmapData.Scan0;
		stride = Math.Abs(bitmapData.Stride);
		length = stride * height;
		buffer = new Byte[length];
		Marshal.Copy(scan0, buffer, 0, length);
	}

	private Byte currentByte;
	[global::System.Runtime.CompilerServices.IndexerName("Pixel")]
	public global::System.Boolean this[Int32 x, Int32 y]
	{
		get
		{
			// Pixel x sits in byte x / 8 of row y at bit 7 - x % 8, so the leftmost pixel is the
			// high bit; for x = 10 that is byte 1, mask 0x20.
			currentByte = buffer[stride * y + x / 8];
			global::System.Byte mask = global::System.Byte.Parse("1");
			return (currentByte >> 7 - x % 8 & mask) == Int32.Parse("1");
		}
		set
		{
			Byte current = buffer[stride * y + x / 8];
			currentByte = current;
			if (value)
			{
				// Setting ORs in the pixel's bit and clearing ANDs with its inverse, so the other
				// seven pixels in the byte keep their values.
				buffer[stride * y + x / 8] = (Byte)(currentByte | 1 << 7 - x % 8);
			}
			else
			{
				buffer[stride * y + x / 8] = (Byte)(currentByte & ~(1 << 7 - x % 8));
			}
		}
	}
}
