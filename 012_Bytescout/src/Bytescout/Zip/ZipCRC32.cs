using System.IO;

namespace Bytescout.Zip
{
	/// <summary>
	/// Provides the functionality for calc the CRC32 message value (32-bit cyclic redundancy check value)
	/// </summary>
	public class ZipCRC32
	{
		private const int _bufferSize = 8192;

		private uint[] _crcTable;
		private int _totalBytesRead;
        
		public ZipCRC32()
		{
			uint crc, poly;
			poly = 0xEDB88320;
			_crcTable = new uint[256];
			for (uint crcPos = 0; crcPos < 256; crcPos++)
			{
				crc = crcPos;
				for (uint bitPos = 8; bitPos > 0; bitPos--)
				{
					if ((crc & 1) == 1)
						crc = (crc >> 1) ^ poly; // XOR
					else
						crc >>= 1;
				}
				_crcTable[crcPos] = crc;
			}
		}

		/// <summary>
		/// Gets the total bytes in current stream
		/// </summary>
		public int TotalBytesRead
		{
			get
			{
				return _totalBytesRead;
			}
		}
        
		/// <summary>
		/// Get the CRC32 message value of the current stream (without copy)
		/// </summary>
		/// <param name="input">input stream that's content CRC32 will be claimed</param>
		/// <returns>CRC32 value</returns>
		public uint GetCrc32(Stream input)
		{
			return GetCrc32AndCopy(input, null);
		}

		/// <summary>
		/// Get the CRC32 message value of the current stream and copy stream
		/// </summary>
		/// <param name="input">base stream with input content</param>
		/// <param name="output">output stream for copy input content</param>
		/// <returns>CRC32 value</returns>
		public uint GetCrc32AndCopy(Stream input, Stream output) 
		{
			uint crc32Result;
			crc32Result = 0xFFFFFFFF;
			byte[] buffer = new byte[_bufferSize];
			int readSize = _bufferSize;

			_totalBytesRead = 0;
			int count = input.Read(buffer, 0, readSize);
			if (output != null) output.Write(buffer, 0, count);
			_totalBytesRead += count;
			while (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					crc32Result = ((crc32Result) >>8) ^ _crcTable[buffer[i] ^ ((crc32Result) & 0x000000FF)];
				}
				count = input.Read(buffer, 0, readSize);
				if (output != null) output.Write(buffer, 0, count);
				_totalBytesRead += count;
			}
			return ~crc32Result;
		} 
	}
}
