using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;

/// <summary>
/// Provides support for loading a Truevision Graphics Adapter image.
/// </summary>
internal class TgaReader
{
	#region Support Methods

	/// <summary>
	/// Applies the pixel layout to a row and writes it into the bitmap.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_yPixel">Row to convert.</param>
	/// <param name="_bpp">Bytes per pixel.</param>
	/// <param name="_scanLineBuffer">Array to apply colors with.</param>
	/// <param name="_layout">Pixel layout.</param>
	private static void ApplyColors(BitmapData _bitmapData, int _yPixel, int _bpp, byte[] _scanLineBuffer, ref PixelLayout _layout )
	{
		// This path copies Width × 4 bytes unchanged and ignores the masks, so it requires 4 bytes
		// per pixel.
		if (_layout.SwapChannels)
		{
			// Pixels are already stored in the bitmap's byte order.
			int _offset = _yPixel * _bitmapData.Stride;
			Marshal.Copy( _scanLineBuffer, 0, new IntPtr( _bitmapData.Scan0.ToInt64() + _offset ), _bitmapData.Width * 4 );
			return;
		}

		// Create color line.
		byte[] _colors = new byte[ _bitmapData.Width * 4 ];

		int _index = 0;
		int _colorIndex = 0;
		while( _colorIndex < _bitmapData.Width )
		{
			uint _pixelValue = 0;

			// Bytes are little-endian: byte _a lands at bit 8 × _a, so the 16-bit bytes 0x1F, 0x80
			// give 0x801F.
			for ( int _a = 0; _a < _bpp; _a++ )
			{
				_pixelValue |= (uint) ( _scanLineBuffer[_index] << ( _a << 3 ) );
				_index++;
			}
			// BitConverter writes in machine byte order; on little-endian that places B, G, R, A
			// in memory, the order the 32bpp bitmap formats use.
			Array.Copy( BitConverter.GetBytes( ApplyMask( _pixelValue, ref _layout ) ), 0, _colors, _colorIndex * 4, 4 );
			_colorIndex++;
		}
		Marshal.Copy( _colors, 0, new IntPtr( _bitmapData.Scan0.ToInt64() + ( _yPixel ) * _bitmapData.Stride ), _colors.Length );
	}

	/// <summary>
	/// Applies masking to a value using the corresponding pixel layout.
	/// </summary>
	/// <param name="_color">Value to mask.</param>
	/// <param name="_layout">Information to mask with.</param>
	/// <returns>Masked pixel.</returns>
	private static uint ApplyMask( uint _color, ref PixelLayout _layout ) 
	{
		// Single channel values become the alpha byte.
		if (_layout.RedMask == 0xFF && _layout.GreenMask == 0xFF && _layout.BlueMask == 0xFF)
		{
			return _color << 24;
		}

		// Each channel is rotated left by its shift to bring its bits under its mask. A shift of 0
		// makes the right shift 32, which C# masks to 0, so the result is _color unchanged.
		uint _rcolor = ( _color << _layout.RedShift ) | ( _color >> ( 32 - _layout.RedShift ) );
		uint _gcolor = ( _color << _layout.GreenShift ) | ( _color >> ( 32 - _layout.GreenShift ) );
		uint _bcolor = ( _color << _layout.BlueShift ) | ( _color >> ( 32 - _layout.BlueShift ) );
		uint _acolor = ( _color << _layout.AlphaShift ) | ( _color >> ( 32 - _layout.AlphaShift ) );
		// & binds tighter than |, so each channel is masked before they are combined. OpaqueValue
		// forces alpha 0xFF for layouts without alpha.
		uint _mixColor = _rcolor & _layout.RedMask | _gcolor & _layout.GreenMask | _bcolor & _layout.BlueMask | _acolor & _layout.AlphaMask | _layout.OpaqueValue;
		// A single alpha bit means fully opaque.
		if ( _layout.AlphaMask == 0x80000000 && ( _mixColor & 0x80000000 ) != 0 )
			_mixColor |= 0xFF000000;

		return _mixColor;
	}

	/// <summary>
	/// Renders the uncompressed image.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_bpp">Bytes per pixel.</param>
	/// <param name="_layout">Pixel layout.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	/// <param name="topDown">Whether the first row in the file is the top row.</param>
	private static void ProcessType2( BitmapData _bitmapData, int _bpp, ref PixelLayout _layout, BinaryReader _binReader, bool topDown )
	{
		byte[] _scanLine = new byte[ _bitmapData.Width * _bpp ];

		// Read every row.
		int i = 0;
		while ( i < _bitmapData.Height ) 
		{
			_binReader.Read( _scanLine, 0, _bitmapData.Width * _bpp );
			// Rows are stored bottom-up unless the descriptor says top-down, so file row i then
			// goes to bitmap row Height - i - 1.
			if (!topDown)
				ApplyColors( _bitmapData, _bitmapData.Height - i - 1, _bpp, _scanLine, ref _layout );
			else
				ApplyColors( _bitmapData, i, _bpp, _scanLine, ref _layout);
			i++;
		}
	}

	/// <summary>
	/// Renders run length encoded images.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_bpp">Bytes per pixel.</param>
	/// <param name="_layout">Pixel layout.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	/// <param name="topDown">Whether the first row in the file is the top row.</param>
	private static void ProcessType10( BitmapData _bitmapData, int _bpp, ref PixelLayout _layout, BinaryReader _binReader, bool topDown ) 
	{
		// Hitting the end of the stream ends decoding without error, and rows not yet reached are
		// left unwritten.
		try
		{
			// Create an intermediate line for color reading, with room for a packet that runs past the row.
			byte[] _scanLine = new byte[ ( _bitmapData.Width + 128 ) * _bpp ];
			int _lineLength = _bitmapData.Width * _bpp;
			// _index carries across rows. Bytes a packet decoded past the row end are moved to the
			// front and count toward the next row.
			int _index = 0;

			// Read every line.
			int i = 0;
			while ( i < _bitmapData.Height ) 
			{
				// Decode run length information.
				while ( _index < _lineLength ) 
				{
					// Are we dealing with a run length packet or a raw packet
					byte _rleHeader = _binReader.ReadByte();
					int _HeadC, _HeadR;
					// A run packet reads one pixel and repeats it _rleHeader - 128 more times, so
					// header 0x83 yields 4 pixels. A raw packet holds _rleHeader + 1 pixels. No
					// packet exceeds 128 pixels, which the spare room in _scanLine covers.
					if ( _rleHeader >= 128 ) 
					{
						// Repeat the next value in the file.
						_HeadC = _bpp;
						_HeadR = _bpp * ( _rleHeader - 128 );
					} 
					else 
					{
						// Read _rleHeader + 1 pixels as they are.
						_HeadC = _bpp * ( _rleHeader + 0x01 );
						_HeadR = 0x00;
					} 				
					_binReader.Read( _scanLine, _index, _HeadC );
					_index += _HeadC;


					// The source trails the destination by exactly one pixel, so this forward byte
					// loop repeats the pixel just written. Array.Copy treats an overlap as a
					// snapshot and would not repeat it.
					for ( int _r = 0; _r != _HeadR; _r++) 
					{
						_scanLine[ _index + _r ] = _scanLine[ _index + _r - _HeadC ];
					}
					_index += _HeadR;
				}
				if (!topDown)
					ApplyColors( _bitmapData, _bitmapData.Height - i - 1, _bpp, _scanLine, ref _layout );
				else
					ApplyColors(_bitmapData, i, _bpp, _scanLine, ref _layout);

				// If we have to go over what we expect, store the
				// extra values away until the next time we read from a 
				// packet.
				if ( _index > _lineLength )
				{
					Array.Copy( _scanLine, _lineLength, _scanLine, 0, _index - _lineLength );
					_index -= _lineLength;
				}
				else _index = 0;

				i++;

			}
		} 
		catch ( EndOfStreamException ) { } // Shouldn't be an issue.
	}


	/// <summary>
	/// Renders 8bit per pixel greyscale files.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tgaHeader">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessColorMap( BitmapData _bitmapData, TgaHeader _tgaHeader, BinaryReader _binReader ) 
	{
		// Each byte is used directly as a grey value; the colour map skipped by TgaHeader.Read is
		// not applied. With all colour masks 0xFF, ApplyMask puts the byte in alpha and leaves RGB
		// zero.
		PixelLayout _layout = new PixelLayout();
		_layout.RedMask = 0x000000FF;
		_layout.GreenMask = 0x000000FF;
		_layout.BlueMask = 0x000000FF;
		_layout.AlphaMask = 0x000000FF;
		_layout.RedShift = 0;
		_layout.GreenShift = 0;
		_layout.BlueShift = 0;
		_layout.AlphaShift = 0;
		_layout.OpaqueValue = 0x00000000;

		bool topDown = _tgaHeader.ImageSpec.IsTopDown;
		if ( _tgaHeader.IsRunLength )
			ProcessType10( _bitmapData, 1, ref _layout, _binReader, topDown);
		else
			ProcessType2(_bitmapData, 1, ref _layout, _binReader, topDown);
	}


	/// <summary>
	/// Renders 16 bits per pixel files with 5 bits per channel and 1 bit of alpha.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tga">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessARGB1555( BitmapData _bitmapData, TgaHeader _tga, BinaryReader _binReader ) 
	{
		// Stored as A RRRRR GGGGG BBBBB. Rotating by 9 moves red bits 10–14 to 19–23, by 6 moves
		// green 5–9 to 11–15, by 3 moves blue 0–4 to 3–7, and by 16 moves alpha bit 15 to 31. The
		// low three bits of each channel stay zero, so full red reads 0xF8 (248), not 255.
		PixelLayout _layout = new PixelLayout();
		// Setup some masks and shifts.
		// Red
		_layout.RedMask = 0x00F80000;
		_layout.RedShift = 9;
		// Green
		_layout.GreenMask = 0x0000F800;
		_layout.GreenShift = 6;
		// Blue
		_layout.BlueMask = 0x000000F8;
		_layout.BlueShift = 3;
		// Alpha
		_layout.AlphaMask = 0x80000000;
		_layout.AlphaShift = 16;
		_layout.OpaqueValue = 0x00000000;

		bool topDown = _tga.ImageSpec.IsTopDown;
		if ( _tga.IsRunLength ) 
		{
			ProcessType10( _bitmapData, 2, ref _layout, _binReader, topDown);
		} 
		else 
		{
			ProcessType2( _bitmapData, 2, ref _layout, _binReader, topDown);
		}
	}

	/// <summary>
	/// Renders 16 bits per pixel files with 5 bits per channel and no alpha.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tga">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessRGB555( BitmapData _bitmapData, TgaHeader _tga, BinaryReader _binReader )
	{
		// Same placement as ProcessARGB1555, but the top bit is masked away and OpaqueValue sets
		// alpha to 0xFF.
		PixelLayout _layout = new PixelLayout();
		// Setup some masks and shifts.
		// Red
		_layout.RedMask = 0x00F80000;
		_layout.RedShift = 9;
		// Green
		_layout.GreenMask = 0x0000F800;
		_layout.GreenShift = 6;
		// Blue
		_layout.BlueMask = 0x000000F8;
		_layout.BlueShift = 3;
		// Alpha
		_layout.AlphaMask = 0x00000000;
		_layout.AlphaShift = 0;
		_layout.OpaqueValue = 0xFF000000;

		bool topDown = _tga.ImageSpec.IsTopDown;
		if ( _tga.IsRunLength ) 
		{
			ProcessType10( _bitmapData, 2, ref _layout, _binReader, topDown);
		} 
		else 
		{
			ProcessType2( _bitmapData, 2, ref _layout, _binReader, topDown);
		}
	}

	/// <summary>
	/// Renders 24 bits per pixel files that declare alpha bits.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tga">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessRGB888Alpha( BitmapData _bitmapData, TgaHeader _tga, BinaryReader _binReader )
	{
		// A 24-bit pixel has no alpha byte, so the declared alpha bits change nothing: this layout
		// matches ProcessRGB888 and every pixel comes out opaque.
		PixelLayout _layout = new PixelLayout();
		// Setup some masks and shifts.
		// Red
		_layout.RedMask = 0x00ff0000;
		_layout.RedShift = 0;
		// Green
		_layout.GreenMask = 0x0000ff00;
		_layout.GreenShift = 0;
		// Blue
		_layout.BlueMask = 0x000000ff;
		_layout.BlueShift = 0;
		// Alpha
		_layout.AlphaMask = 0x00000000;
		_layout.AlphaShift = 0;
		_layout.OpaqueValue = 0xff000000;

		bool topDown = _tga.ImageSpec.IsTopDown;
		if ( _tga.IsRunLength ) 
		{
			ProcessType10( _bitmapData, 3, ref _layout, _binReader, topDown);
		} 
		else 
		{
			ProcessType2( _bitmapData, 3, ref _layout, _binReader, topDown);
		}
	}


	/// <summary>
	/// Renders 24bits per pixel RGB files with 8 bits per channel.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tga">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessRGB888( BitmapData _bitmapData, TgaHeader _tga, BinaryReader _binReader ) 
	{
		// Bytes B, G, R assemble to 0x00RRGGBB, already in place, so every shift is 0.
		PixelLayout _layout = new PixelLayout();
		// Setup some masks and shifts.
		// Red
		_layout.RedMask = 0x00ff0000;
		_layout.RedShift = 0;
		// Green
		_layout.GreenMask = 0x0000ff00;
		_layout.GreenShift = 0;
		// Blue
		_layout.BlueMask = 0x000000ff;
		_layout.BlueShift = 0;
		// Alpha
		_layout.AlphaMask = 0x00000000;
		_layout.AlphaShift = 0;
		_layout.OpaqueValue = 0xff000000;

		bool topDown = _tga.ImageSpec.IsTopDown;
		if ( _tga.IsRunLength ) 
		{
			ProcessType10( _bitmapData, 3, ref _layout, _binReader, topDown);
		} 
		else 
		{
			ProcessType2( _bitmapData, 3, ref _layout, _binReader, topDown);
		}
	}

	/// <summary>
	/// Renders 32 bits per pixel RGB files with 8 bits per channel with alpha.
	/// </summary>
	/// <param name="_bitmapData">Bitmap to manipulate.</param>
	/// <param name="_tga">TGA header.</param>
	/// <param name="_binReader">BinaryReader to read with.</param>
	private static void ProcessARGB8888( BitmapData _bitmapData, TgaHeader _tga, BinaryReader _binReader )
	{
		PixelLayout _layout = new PixelLayout();
		// Setup some masks and shifts.
		// Red
		_layout.RedMask = 0x00ff0000;
		_layout.RedShift = 0;
		// Green
		_layout.GreenMask = 0x0000ff00;
		_layout.GreenShift = 0;
		// Blue
		_layout.BlueMask = 0x000000ff;
		_layout.BlueShift = 0;
		// Alpha
		_layout.AlphaMask = 0xff000000;
		_layout.AlphaShift = 0;
		_layout.OpaqueValue = 0x00000000;
		// Stored B, G, R, A bytes already match the bitmap, so rows are copied as they are and the
		// masks above go unused.
		_layout.SwapChannels = true;

		bool topDown = _tga.ImageSpec.IsTopDown;
		if ( _tga.IsRunLength ) 
		{
			ProcessType10( _bitmapData, 4, ref _layout, _binReader, topDown);
		} 
		else 
		{
			ProcessType2( _bitmapData, 4, ref _layout, _binReader, topDown);
		}
	}

	#endregion


	#region update

	public static System.Drawing.Size GetImageSize(string strFileName_)
	{
		// Read the file header.
		FileStream _fileStream = System.IO.File.OpenRead(strFileName_);
		{
			// Only the header is read; closing the reader also closes _fileStream.
			BinaryReader _binReader = new BinaryReader(_fileStream);
			TgaHeader _tga = new TgaHeader();
			_tga.Read(_binReader);
			_binReader.Close();

			return new System.Drawing.Size((int)_tga.ImageSpec.Width, (int)_tga.ImageSpec.Height);
		}
	}

	public static System.Drawing.Bitmap LoadBitmap(System.IO.Stream inputStream)
	{
		// Length requires a seekable stream, and the whole file is buffered in memory before
		// decoding.
		byte[] _data = new byte[inputStream.Length];
		inputStream.Read(_data, 0, _data.Length);

		// Turn it into stream.
		MemoryStream _stream = new MemoryStream( _data );

		// Setup binary reader.
		using ( BinaryReader _binReader = new BinaryReader( _stream ) ) 
		{
			TgaHeader _tga = new TgaHeader();
			_tga.Read(_binReader);

			// Valid image?
			if ( _tga.ImageSpec.PixelDepth != 8 && _tga.ImageSpec.PixelDepth != 16 && _tga.ImageSpec.PixelDepth != 24 && _tga.ImageSpec.PixelDepth != 32)
				throw new ArgumentException("Not a supported tga file.");
			if (_tga.ImageSpec.AlphaBits > 8)
				throw new ArgumentException("Not a supported tga file.");

			// Grab bitmap information.
			Bitmap _outputImage;
			BitmapData _bitmapData;
			// 8-bit grey is written into the alpha byte, so it also needs an alpha format. 16- and
			// 24-bit files without alpha bits use Format32bppRgb, which ignores the alpha byte.
			if (_tga.ImageSpec.AlphaBits > 0 || _tga.ImageSpec.PixelDepth == 8 || _tga.ImageSpec.PixelDepth == 32)
			{
				// Enable alpha.
				_outputImage = new Bitmap(_tga.ImageSpec.Width, _tga.ImageSpec.Height, PixelFormat.Format32bppArgb);
				_bitmapData = _outputImage.LockBits(new Rectangle(0, 0, _outputImage.Width, _outputImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			}
			else
			{
				// Disable alpha.
				_outputImage = new Bitmap(_tga.ImageSpec.Width, _tga.ImageSpec.Height, PixelFormat.Format32bppRgb);
				_bitmapData = _outputImage.LockBits(new Rectangle(0, 0, _outputImage.Width, _outputImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
			}
			
			// Throw work onto the right function.
			switch ( _tga.ImageSpec.PixelDepth ) 
			{
				case 8:
					ProcessColorMap( _bitmapData, _tga, _binReader );
					break;
				case 16:
					if ( _tga.ImageSpec.AlphaBits > 0 ) 
					{
						ProcessARGB1555( _bitmapData, _tga, _binReader );
					} 
					else 
					{
						ProcessRGB555( _bitmapData, _tga, _binReader );
					}
					break;
				case 24:
					if ( _tga.ImageSpec.AlphaBits > 0 ) 
					{
						ProcessRGB888Alpha( _bitmapData, _tga, _binReader );
					} 
					else 
					{
						ProcessRGB888( _bitmapData, _tga, _binReader );
					}
					break;
				case 32:
					ProcessARGB8888( _bitmapData, _tga, _binReader );
					break;
				default:
					_outputImage.UnlockBits( _bitmapData );
					_outputImage.Dispose();
					return null;
			}

			// Done.
			_outputImage.UnlockBits( _bitmapData );
			return _outputImage;
		}
	}


	public static System.Drawing.Bitmap LoadBitmapFromFile(string fileName)
	{
		try
		{
			using (FileStream _fileStream = System.IO.File.OpenRead(fileName))
			{
				return LoadBitmap(_fileStream);
			}
		}
		catch (DirectoryNotFoundException)
		{
			return null;
		}
		catch (FileNotFoundException)
		{
			return null;
		}
	}

	public static Bitmap2 ReadTexture(System.IO.Stream inputStream)
	{
		return ReadTexture(inputStream, false);
	}

	public static Bitmap2 ReadTexture(System.IO.Stream inputStream, bool asMask)
	{
		byte[] _data = new byte[inputStream.Length];
		inputStream.Read(_data, 0, _data.Length);

		// Turn it into stream.
		MemoryStream _stream = new MemoryStream( _data );

		// Setup binary reader.
		using ( BinaryReader _binReader = new BinaryReader( _stream ) ) 
		{
			TgaHeader _tga = new TgaHeader();
			_tga.Read(_binReader);

			// Valid image?
			if ( _tga.ImageSpec.PixelDepth != 8 && _tga.ImageSpec.PixelDepth != 16 && _tga.ImageSpec.PixelDepth != 24 && _tga.ImageSpec.PixelDepth != 32)
				throw new ArgumentException("Not a supported tga file.");
			if (_tga.ImageSpec.AlphaBits > 8)
				throw new ArgumentException("Not a supported tga file.");

			// Capping each side at 4096 keeps Width × Height × 4 at most 67,108,864, inside int;
			// 65535 × 65535 × 4 would overflow.
			if (_tga.ImageSpec.Width > 4 * 1024 || _tga.ImageSpec.Height > 4 * 1024)
				throw new ArgumentException("Image too large.");

			byte[] _bitmapData = new byte[_tga.ImageSpec.Width * _tga.ImageSpec.Height * 4];
			// This BitmapData only describes the unmanaged buffer for the Process methods; no
			// Bitmap is locked.
			BitmapData _bitmapDataObject = new BitmapData();

			// Allocate memory
			IntPtr ptr = Marshal.AllocHGlobal(_bitmapData.Length);

			_bitmapDataObject.Width = _tga.ImageSpec.Width;
			_bitmapDataObject.Height = _tga.ImageSpec.Height;
			_bitmapDataObject.PixelFormat = PixelFormat.Format32bppPArgb;
			// Rows are packed with no padding, which the unpacking loops below rely on when
			// stepping 4 bytes per pixel.
			_bitmapDataObject.Stride = _tga.ImageSpec.Width * 4;
			_bitmapDataObject.Scan0 = ptr;


			// Throw work onto the right function.
			switch ( _tga.ImageSpec.PixelDepth ) 
			{
				case 8:
					ProcessColorMap( _bitmapDataObject, _tga, _binReader );
					break;
				case 16:
					if ( _tga.ImageSpec.AlphaBits > 0 ) 
					{
						ProcessARGB1555( _bitmapDataObject, _tga, _binReader );
					} 
					else 
					{
						ProcessRGB555( _bitmapDataObject, _tga, _binReader );
					}
					break;
				case 24:
					if ( _tga.ImageSpec.AlphaBits > 0 ) 
					{
						ProcessRGB888Alpha( _bitmapDataObject, _tga, _binReader );
					} 
					else 
					{
						ProcessRGB888( _bitmapDataObject, _tga, _binReader );
					}
					break;
				case 32:
					ProcessARGB8888( _bitmapDataObject, _tga, _binReader );
					break;
				default:
					Marshal.FreeHGlobal(ptr);
					return null;
			}

			// Copy from global memory
			Marshal.Copy(ptr, _bitmapData, 0, _bitmapData.Length);

			// Free global memory
			Marshal.FreeHGlobal(ptr);

			int iNumPixels = _tga.ImageSpec.Width * _tga.ImageSpec.Height;

			Bitmap2 _outputData;

			// 8-bit grey was written into the alpha byte, offset 3 of each B, G, R, A group, so a
			// mask takes only that byte.
			if (
				asMask
				&& _tga.ImageSpec.AlphaBits == 0
				&& _tga.ImageSpec.PixelDepth == 8
			)
			{
				_outputData = new Bitmap2(_tga.ImageSpec.Width, _tga.ImageSpec.Height, Bitmap2.ChannelFlags.Alpha);

				int iBuffPos = 3;
				for (int iPixel = 0; iPixel < iNumPixels; iPixel++)
				{
					_outputData.AlphaData[iPixel] = _bitmapData[iBuffPos];
					iBuffPos += 4;
				}
			}
			else
			{
				// Enable alpha.
				_outputData = new Bitmap2(_tga.ImageSpec.Width, _tga.ImageSpec.Height, Bitmap2.ChannelFlags.RGBA);

				int iBuffPos = 0;
				for (int iPixel = 0; iPixel < iNumPixels; iPixel++)
				{
					// Pixels sit in memory as B, G, R, A.
					_outputData.BlueData[iPixel] = _bitmapData[iBuffPos++];
					_outputData.GreenData[iPixel] = _bitmapData[iBuffPos++];
					_outputData.RedData[iPixel] = _bitmapData[iBuffPos++];
					_outputData.AlphaData[iPixel] = _bitmapData[iBuffPos++];
				}
			}

			_binReader.Close();

			// Done.
			return _outputData;
		}
	}
	#endregion // update

	#region Header

	/// <summary>
	/// Color map specification of the file header.
	/// </summary>
	internal struct ColorMapSpec
	{
		public ushort FirstIndex;
		public ushort Length;
		public byte EntrySize;

		/// <summary>
		/// Fields are read in file order as 2 + 2 + 1 = 5 bytes; BinaryReader reads little-endian,
		/// as TGA stores them.
		/// </summary>
		public void Read(BinaryReader _binReader)
		{
			FirstIndex = _binReader.ReadUInt16();
			Length = _binReader.ReadUInt16();
			EntrySize = _binReader.ReadByte();
		}
	}

	/// <summary>
	/// Image specification of the file header.
	/// </summary>
	internal struct ImageSpec
	{
		public ushort XOrigin;
		public ushort YOrigin;
		public ushort Width;
		public ushort Height;
		public byte PixelDepth;
		public byte Descriptor;

		public void Read(BinaryReader _binReader)
		{
			XOrigin = _binReader.ReadUInt16();
			YOrigin = _binReader.ReadUInt16();
			Width = _binReader.ReadUInt16();
			Height = _binReader.ReadUInt16();
			PixelDepth = _binReader.ReadByte();
			Descriptor = _binReader.ReadByte();
		}

		public byte AlphaBits
		{
			get
			{
				// The low four bits allow up to 15, and the loaders reject anything above 8.
				return (byte)(Descriptor & 0x0F);
			}
			set
			{
				Descriptor = (byte)((Descriptor & 0xF0) | (value & 0x0F));
			}
		}

		public bool IsTopDown
		{
			get
			{
				// Bit 5 (0x20) marks top-down row order; the setter's 0xDF mask clears only that
				// bit.
				return (Descriptor & 0x20) == 0x20;
			}
			set
			{
				Descriptor = (byte)((Descriptor & 0xDF) | (value ? 0x20 : 0));
			}
		}
	}

	/// <summary>
	/// File header.
	/// </summary>
	internal struct TgaHeader
	{
		public byte IdLength;
		public byte ColorMapType;
		public byte ImageType;
		public ColorMapSpec ColorMap;
		public ImageSpec ImageSpec;

		public void Read(BinaryReader _binReader)
		{
			IdLength = _binReader.ReadByte();
			ColorMapType = _binReader.ReadByte();
			ImageType = _binReader.ReadByte();
			ColorMap = default(ColorMapSpec);
			ImageSpec = default(ImageSpec);
			ColorMap.Read(_binReader);
			ImageSpec.Read(_binReader);
			// The image ID and colour map follow the 18-byte header, and skipping both leaves the
			// reader at the pixel data. A map takes Length × whole bytes per entry, e.g. 256
			// entries of 24 bits take 768 bytes.
			_binReader.ReadBytes(IdLength);
			if (ColorMapType != 0)
				_binReader.ReadBytes(ColorMap.Length * ((ColorMap.EntrySize + 7) / 8));
		}

		public bool IsRunLength
		{
			get
			{
				// Image types 9–11 are the run-length coded forms of types 1–3.
				return ImageType >= 9;
			}
		}
	}

	/// <summary>
	/// Masks and shifts that turn a stored pixel into a 32 bit color.
	/// </summary>
	internal struct PixelLayout
	{
		public uint RedMask;
		public uint GreenMask;
		public uint BlueMask;
		public uint AlphaMask;
		public byte RedShift;
		public byte GreenShift;
		public byte BlueShift;
		public byte AlphaShift;
		public uint OpaqueValue;
		/// <summary>
		/// When true, ApplyColors copies each row unchanged and ignores the masks.
		/// </summary>
		public bool SwapChannels;
	}

	#endregion
}
