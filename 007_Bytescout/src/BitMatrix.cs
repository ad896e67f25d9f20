/*
 * Stores a packed one-bit-per-pixel image as a handle-bearing element. It offers pixel access, a
 * cursor for reading a row bit by bit, row copy, crop, grow and a bit-aligned compose. The backing
 * array has one extra zero byte after the last row. When the size is invalid, data stays null.
 */
using System;

/// <summary>
/// A bilevel bitmap packed eight pixels per byte, most significant bit first.
/// </summary>
internal class BitMatrix : Element
{
	private int width;
	private int height;
	/// <summary>
	/// Bytes per row, which is width rounded up to whole bytes. For example, width 10 gives stride
	/// 2.
	/// </summary>
	private int stride;
	private byte[] data;

	public BitMatrix(uint handle, int width, int height) : base(handle)
	{
		this.width = width;
		this.height = height;
		stride = (width + 7) >> 3;
		// Rejects non-positive sizes, and any height whose product with stride could leave the int
		// range.
		if (width <= 0 || height <= 0 || stride <= 0 || height >= (int.MaxValue - 1) / stride)
		{
			data = null;
			return;
		}
		// The spare byte after the pixel rows is zeroed, so a read one byte past the final row
		// still lands inside the array.
		data = new byte[height * stride + 1];
		data[height * stride] = 0;
	}

	/// <summary>
	/// Copies only the height*stride pixel bytes and zeroes the spare byte again. The handle comes
	/// from the caller; Copy passes 0.
	/// </summary>
	private BitMatrix(uint handle, BitMatrix source) : base(handle)
	{
		width = source.width;
		height = source.height;
		stride = source.stride;
		if (width <= 0 || height <= 0 || stride <= 0 || height >= (int.MaxValue - 1) / stride)
		{
			data = null;
			return;
		}
		data = new byte[height * stride + 1];
		Array.Copy(source.data, data, height * stride);
		data[height * stride] = 0;
	}

	public override SlotKind Type
	{
		get
		{
			return SlotKind.Bitmap;
		}
	}

	public int Width
	{
		get
		{
			return width;
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
	}

	public BitMatrix Copy()
	{
		return new BitMatrix(0u, this);
	}

	/// <summary>
	/// Builds the result pixel by pixel. Window pixels outside this bitmap read as 0 through
	/// GetPixel, so they stay clear in the result.
	/// </summary>
	public BitMatrix Crop(uint x, uint y, uint cropWidth, uint cropHeight)
	{
		BitMatrix result = new BitMatrix(0u, (int)cropWidth, (int)cropHeight);
		result.ClearAll();
		for (uint row = 0u; row < cropHeight; row++)
		{
			for (uint col = 0u; col < cropWidth; col++)
			{
				if (GetPixel((int)(x + col), (int)(y + row)) != 0)
					result.SetPixel((int)col, (int)row);
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps the existing rows and fills the added rows with 255 when fill is nonzero, else with 0.
	/// A newHeight that is not larger than the current height, or too large for int indexing,
	/// changes nothing.
	/// </summary>
	public void Grow(int newHeight, uint fill)
	{
		if (newHeight <= height || stride <= 0 || newHeight >= (int.MaxValue - 1) / stride)
			return;

		byte[] grown = new byte[newHeight * stride + 1];
		Array.Copy(data, grown, height * stride);
		data = grown;
		if (fill != 0u)
			Fill(data, height * stride, (newHeight - height) * stride, 255);
		else
			Fill(data, height * stride, (newHeight - height) * stride, 0);
		height = newHeight;
		data[height * stride] = 0;
	}

	public void ClearAll()
	{
		Fill(data, 0, height * stride, 0);
	}

	public void SetAll()
	{
		Fill(data, 0, height * stride, 255);
	}

	public int GetPixel(int x, int y)
	{
		if (x < 0 || x >= width || y < 0 || y >= height)
			return 0;
		// Pixel x is in byte x>>3 at bit 7-(x&7). For example, x=10 reads bit 5 of byte 1 in the
		// row.
		return (data[y * stride + (x >> 3)] >> (7 - (x & 7))) & 1;
	}

	/// <summary>
	/// There is no bounds check here, unlike GetPixel, so coordinates must lie inside the bitmap.
	/// </summary>
	public void SetPixel(int x, int y)
	{
		data[y * stride + (x >> 3)] |= (byte)(1 << (7 - (x & 7)));
	}

	public void ClearPixel(int x, int y)
	{
		// 0x7F7F >> (x&7) has a low byte with only the target bit clear. For example, x=2 gives
		// 0x1FDF, whose low byte 0xDF clears bit 5.
		data[y * stride + (x >> 3)] &= (byte)(0x7F7F >> (x & 7));
	}

	/// <summary>
	/// A row outside the bitmap, or x at or past width, gives a null cursor that reads zeros. A
	/// negative x starts at the row's first byte with a negative Column, so ReadBit returns -x
	/// zeros before the first pixel.
	/// </summary>
	public void GetCursor(int x, int y, ref ByteBuffer cursor)
	{
		if (y < 0 || y >= height || x >= width)
		{
			cursor.Data = null;
			return;
		}
		if (x < 0)
		{
			cursor.Data = data;
			cursor.index = y * stride;
			cursor.Offset = 7;
			cursor.Column = x;
			return;
		}
		cursor.Data = data;
		cursor.index = y * stride + (x >> 3);
		cursor.Offset = 7 - (x & 7);
		cursor.Column = x;
	}

	public int ReadBit(ref ByteBuffer cursor)
	{
		int bit;
		if (cursor.Data == null)
		{
			bit = 0;
		}
		else if (cursor.Column < 0)
		{
			cursor.Column++;
			bit = 0;
		}
		else
		{
			bit = (cursor.Data[cursor.index] >> cursor.Offset) & 1;
			cursor.Column++;
			// After the row's last pixel the cursor is nulled, so reading never runs into the next
			// row.
			if (cursor.Column == width)
			{
				cursor.Data = null;
			}
			else if (cursor.Offset == 0)
			{
				cursor.index++;
				cursor.Offset = 7;
			}
			else
			{
				cursor.Offset--;
			}
		}
		return bit;
	}

	public void CopyRow(int destRow, int sourceRow)
	{
		Array.Copy(data, sourceRow * stride, data, destRow * stride, stride);
	}

	/// <summary>
	/// Composes the source bitmap onto this one at (x, y).
	/// op: 0 = OR, 1 = AND, 2 = XOR, 3 = XNOR, 4 = replace.
	/// </summary>
	public void Blit(BitMatrix source, int x, int y, uint op)
	{
		// Clips rows so that each target row y+row lies inside this bitmap.
		int firstRow = y < 0 ? -y : 0;
		int lastRow = y + source.height > height ? height - y : source.height;
		if (firstRow >= lastRow)
			return;

		// startX is the byte-aligned target column where writing starts. endX is one past the last
		// target column, clipped to width.
		int startX = x >= 0 ? x & ~7 : 0;
		int endX = x + source.width;
		if (endX > width)
			endX = width;
		if (startX >= endX)
			return;

		int shift = x & 7;
		int inverseShift = 8 - shift;
		// keepMask holds the target bits right of endX in the final byte, which must survive.
		// lastMask's low byte holds the bits left of endX. For example, endX=13 gives keepMask
		// 0x07 and lastMask 0x7F8, whose low byte is 0xF8.
		uint keepMask = (uint)((endX & 7) == 0 ? 0 : 0xFF >> (endX & 7));
		uint lastMask = (uint)(0xFF << ((endX & 7) == 0 ? 0 : 8 - (endX & 7)));
		// Limits replace to the bits from shift up to endX when the span fits in one byte. For
		// example, shift 2 and endX 6 give 0x3F & 0xFC = 0x3C.
		uint singleMask = (0xFFu >> shift) & lastMask;
		bool singleByte = startX == ((endX - 1) & ~7);

		for (int row = firstRow; row < lastRow; row++)
		{
			byte[] dest = data;
			byte[] src = source.data;
			int destIndex;
			int srcIndex;
			uint d;
			uint s;
			uint previous;
			uint combined;

			if (singleByte)
			{
				if (x >= 0)
				{
					destIndex = (y + row) * stride + (x >> 3);
					srcIndex = row * source.stride;
					d = dest[destIndex];
					s = src[srcIndex];
					switch (op)
					{
						case 0:
							d |= (s >> shift) & lastMask;
							break;
						case 1:
							// 0xFF00 shifted in with s puts ones left of x, and keepMask puts ones
							// right of endX, so AND leaves those target bits unchanged.
							d &= ((0xFF00u | s) >> shift) | keepMask;
							break;
						case 2:
							d ^= (s >> shift) & lastMask;
							break;
						case 3:
							d ^= ((s ^ 0xFFu) >> shift) & lastMask;
							break;
						case 4:
							d = (d & ~singleMask) | ((s >> shift) & singleMask);
							break;
					}
					dest[destIndex] = (byte)d;
				}
				else
				{
					destIndex = (y + row) * stride;
					srcIndex = row * source.stride + (-x >> 3);
					d = dest[destIndex];
					s = src[srcIndex];
					switch (op)
					{
						case 0:
							d |= s & lastMask;
							break;
						case 1:
							d &= s | keepMask;
							break;
						case 2:
							d ^= s & lastMask;
							break;
						case 3:
							d ^= (s ^ 0xFFu) & lastMask;
							break;
						case 4:
							d = (s & lastMask) | (d & keepMask);
							break;
					}
					dest[destIndex] = (byte)d;
				}
			}
			else
			{
				int col;
				if (x >= 0)
				{
					destIndex = (y + row) * stride + (x >> 3);
					srcIndex = row * source.stride;
					s = src[srcIndex++];
					d = dest[destIndex];
					switch (op)
					{
						case 0:
							d |= s >> shift;
							break;
						case 1:
							d &= (0xFF00u | s) >> shift;
							break;
						case 2:
							d ^= s >> shift;
							break;
						case 3:
							d ^= (s ^ 0xFFu) >> shift;
							break;
						case 4:
							// Keeps the target's top shift bits, which lie left of x. With shift 0
							// the mask's low byte is 0, so the whole byte is replaced.
							d = (d & (0xFFu << inverseShift)) | (s >> shift);
							break;
					}
					dest[destIndex++] = (byte)d;
					col = startX + 8;
				}
				else
				{
					destIndex = (y + row) * stride;
					srcIndex = row * source.stride + (-x >> 3);
					s = src[srcIndex++];
					col = startX;
				}

				// Each middle byte joins the tail of the previous source byte with the head of the
				// next. For example, with shift 3 the low 3 bits of previous become the top 3 bits
				// of combined.
				for (; col < endX - 8; col += 8)
				{
					d = dest[destIndex];
					previous = s;
					s = src[srcIndex++];
					combined = (((previous << 8) | s) >> shift) & 0xFFu;
					switch (op)
					{
						case 0:
							d |= combined;
							break;
						case 1:
							d &= combined;
							break;
						case 2:
							d ^= combined;
							break;
						case 3:
							d ^= combined ^ 0xFFu;
							break;
						case 4:
							d = combined;
							break;
					}
					dest[destIndex++] = (byte)d;
				}

				// The last byte reads one more source byte, then uses lastMask or keepMask so
				// target bits past endX survive.
				d = dest[destIndex];
				previous = s;
				s = src[srcIndex++];
				combined = (((previous << 8) | s) >> shift) & 0xFFu;
				switch (op)
				{
					case 0:
						d |= combined & lastMask;
						break;
					case 1:
						d &= combined | keepMask;
						break;
					case 2:
						d ^= combined & lastMask;
						break;
					case 3:
						d ^= (combined ^ 0xFFu) & lastMask;
						break;
					case 4:
						d = (combined & lastMask) | (d & keepMask);
						break;
				}
				dest[destIndex] = (byte)d;
			}
		}
	}

	/// <summary>
	/// Returns the backing array itself, spare byte included. GetByteCount gives the pixel-byte
	/// length without the spare byte.
	/// </summary>
	public byte[] GetBytes()
	{
		return data;
	}

	public int GetByteCount()
	{
		return height * stride;
	}

	private static void Fill(byte[] buffer, int start, int count, byte value)
	{
		for (int i = start; i < start + count; i++)
			buffer[i] = value;
	}
}
