using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// Writes an animated GIF89a: one image per AddFrame, each with its own 256-colour table built by
	/// PaletteQuantizer (as BitmapFilters.Quantize does), a graphic control block with the delay and the
	/// transparent index, and a NETSCAPE2.0 loop block after the header.
	/// </summary>
	internal class GifAnimationEncoder
	{
		private Stream _stream;
		private bool _headerWritten;
		private int _width;
		private int _height;
		private int _repeat = -1; // -1: no loop block, 0: loop for ever, n: loop n times
		private int _delay; // hundredths of a second
		private Color _transparent = Color.Empty;

		public void Start(Stream stream)
		{
			_stream = stream;
			_headerWritten = false;
		}

		/// <summary>
		/// Number of times the animation repeats; 0 repeats for ever.
		/// </summary>
		public void SetRepeat(int repeat)
		{
			_repeat = repeat;
		}

		/// <summary>
		/// Colour shown as transparent in the frames added after this call.
		/// </summary>
		public void SetTransparent(Color color)
		{
			_transparent = color;
		}

		/// <summary>
		/// Delay in milliseconds for the frames added after this call.
		/// </summary>
		public void SetDelay(int milliseconds)
		{
			_delay = (int)Math.Round(milliseconds / 10.0);
		}

		public void AddFrame(Image image)
		{
			if (_stream == null)
				throw new InvalidOperationException("Start must be called before AddFrame.");

			if (!_headerWritten)
			{
				_width = image.Width;
				_height = image.Height;
				WriteHeader();
				_headerWritten = true;
			}

			byte[] rgb;
			bool[] clear;
			ReadPixels(image, out rgb, out clear);

			PaletteQuantizer quantizer = new PaletteQuantizer(rgb, rgb.Length, 10);
			byte[] colorTable = quantizer.BuildColorTable();

			int transparentIndex = -1;
			if (_transparent != Color.Empty)
				transparentIndex = quantizer.SearchNearestIndex(_transparent.R, _transparent.G, _transparent.B);

			byte[] indexes = new byte[_width * _height];
			Dictionary<int, byte> nearest = new Dictionary<int, byte>();
			for (int i = 0, k = 0; i < indexes.Length; i++, k += 3)
			{
				if (transparentIndex >= 0 && clear[i])
				{
					indexes[i] = (byte)transparentIndex;
					continue;
				}
				int key = (rgb[k] << 16) | (rgb[k + 1] << 8) | rgb[k + 2];
				byte index;
				if (!nearest.TryGetValue(key, out index))
				{
					index = (byte)quantizer.SearchNearestIndex(rgb[k], rgb[k + 1], rgb[k + 2]);
					nearest[key] = index;
				}
				indexes[i] = index;
			}

			WriteGraphicControl(transparentIndex);
			WriteImageDescriptor();
			_stream.Write(colorTable, 0, colorTable.Length);
			WriteImageData(indexes);
		}

		public void Finish()
		{
			if (_stream == null)
				return;
			if (!_headerWritten)
			{
				_width = _height = 1;
				WriteHeader();
			}
			_stream.WriteByte(0x3B); // trailer
			_stream.Flush();
			_stream = null;
		}

		// Frame pixels as R,G,B bytes; clear marks pixels that are more than half transparent.
		private void ReadPixels(Image image, out byte[] rgb, out bool[] clear)
		{
			rgb = new byte[_width * _height * 3];
			clear = new bool[_width * _height];
			using (Bitmap frame = new Bitmap(_width, _height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(frame))
				{
					g.Clear(Color.Transparent);
					g.DrawImage(image, new Rectangle(0, 0, _width, _height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
				}
				BitmapData data = frame.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				byte[] row = new byte[_width * 4];
				for (int y = 0; y < _height; y++)
				{
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
					for (int x = 0; x < _width; x++)
					{
						int p = y * _width + x;
						rgb[p * 3] = row[x * 4 + 2];
						rgb[p * 3 + 1] = row[x * 4 + 1];
						rgb[p * 3 + 2] = row[x * 4];
						clear[p] = row[x * 4 + 3] < 128;
					}
				}
				frame.UnlockBits(data);
			}
		}

		private void WriteHeader()
		{
			WriteAscii("GIF89a");
			// logical screen: no global colour table, 8 bits of colour resolution
			WriteShort(_width);
			WriteShort(_height);
			_stream.WriteByte(0x70);
			_stream.WriteByte(0);
			_stream.WriteByte(0);

			if (_repeat >= 0)
			{
				_stream.WriteByte(0x21);
				_stream.WriteByte(0xFF);
				_stream.WriteByte(11);
				WriteAscii("NETSCAPE2.0");
				_stream.WriteByte(3);
				_stream.WriteByte(1);
				WriteShort(_repeat);
				_stream.WriteByte(0);
			}
		}

		private void WriteGraphicControl(int transparentIndex)
		{
			_stream.WriteByte(0x21);
			_stream.WriteByte(0xF9);
			_stream.WriteByte(4);
			// disposal: a frame with transparency is cleared to the background before the next one
			int flags = transparentIndex >= 0 ? (2 << 2) | 1 : 0;
			_stream.WriteByte((byte)flags);
			WriteShort(_delay);
			_stream.WriteByte((byte)(transparentIndex >= 0 ? transparentIndex : 0));
			_stream.WriteByte(0);
		}

		private void WriteImageDescriptor()
		{
			_stream.WriteByte(0x2C);
			WriteShort(0);
			WriteShort(0);
			WriteShort(_width);
			WriteShort(_height);
			// local colour table of 256 entries, not interlaced
			_stream.WriteByte(0x80 | 7);
		}

		// LZW with a minimum code size of 8: codes grow from 9 to 12 bits, and the table starts
		// over with a clear code when it is full.
		private void WriteImageData(byte[] indexes)
		{
			const int minCodeSize = 8;
			const int clearCode = 1 << minCodeSize;
			const int endCode = clearCode + 1;
			const int maxCode = 4095;

			_stream.WriteByte(minCodeSize);
			BlockWriter output = new BlockWriter(_stream);

			Dictionary<int, int> table = new Dictionary<int, int>();
			int codeSize = minCodeSize + 1;
			int nextCode = endCode + 1;
			output.Write(clearCode, codeSize);

			int prefix = indexes.Length > 0 ? indexes[0] : 0;
			for (int i = 1; i < indexes.Length; i++)
			{
				int key = (prefix << 8) | indexes[i];
				int code;
				if (table.TryGetValue(key, out code))
				{
					prefix = code;
					continue;
				}
				output.Write(prefix, codeSize);
				if (nextCode <= maxCode)
				{
					table[key] = nextCode;
					if (nextCode == (1 << codeSize) && codeSize < 12)
						codeSize++;
					nextCode++;
				}
				else
				{
					output.Write(clearCode, codeSize);
					table.Clear();
					codeSize = minCodeSize + 1;
					nextCode = endCode + 1;
				}
				prefix = indexes[i];
			}
			if (indexes.Length > 0)
				output.Write(prefix, codeSize);
			output.Write(endCode, codeSize);
			output.Close();
		}

		private void WriteShort(int value)
		{
			_stream.WriteByte((byte)(value & 0xFF));
			_stream.WriteByte((byte)((value >> 8) & 0xFF));
		}

		private void WriteAscii(string text)
		{
			foreach (char c in text)
				_stream.WriteByte((byte)c);
		}

		// Packs codes least significant bit first into data sub-blocks of at most 255 bytes.
		private class BlockWriter
		{
			private readonly Stream _stream;
			private readonly byte[] _block = new byte[255];
			private int _count;
			private int _bits;
			private int _bitCount;

			public BlockWriter(Stream stream)
			{
				_stream = stream;
			}

			public void Write(int code, int size)
			{
				_bits |= code << _bitCount;
				_bitCount += size;
				while (_bitCount >= 8)
				{
					Add((byte)(_bits & 0xFF));
					_bits >>= 8;
					_bitCount -= 8;
				}
			}

			public void Close()
			{
				if (_bitCount > 0)
					Add((byte)(_bits & 0xFF));
				_bits = _bitCount = 0;
				Flush();
				_stream.WriteByte(0); // block terminator
			}

			private void Add(byte b)
			{
				_block[_count++] = b;
				if (_count == _block.Length)
					Flush();
			}

			private void Flush()
			{
				if (_count == 0)
					return;
				_stream.WriteByte((byte)_count);
				_stream.Write(_block, 0, _count);
				_count = 0;
			}
		}
	}
}
