using System.IO;

namespace Bytescout.Zip
{
	public class ZipCRC32
	{
		private const int bufferSize = 8192;
		private uint[] crc32Table;
		private int _TotalBytesRead = 0;

		#region	Constructors

		public ZipCRC32()
		{
			unchecked
			{
				uint dwPolynomial = (uint)0xEDB88320;

				// Generate CRC32 table
				crc32Table = new uint[256];
				for(uint i = 0; i < 256; i++)
				{
					uint dwCrc = i;
					for(uint j = 8; j > 0; j--)
					{
						if((dwCrc & 1) == 1)
							dwCrc = (dwCrc >> 1) ^ dwPolynomial;
						else
							dwCrc >>= 1;
					}

					crc32Table[i] = dwCrc; //CRC32 TABLE
				}
			}
		}

		public int TotalBytesRead
		{
			get{return _TotalBytesRead;}
		}

		/// <summary>
		/// Compute CRC32 of a given stream
		/// </summary>
		/// <param name="input">The stream to compute the CRC32 for</param>
		/// <returns>CRC32</returns>
		public uint GetCrc32(Stream input)
		{
			return GetCrc32AndCopy(input, null);
		}

		/// <summary>
		/// Compute CRC32 of a given stream and quietly copy contents of the input stream into the output stream
		/// </summary>
		/// <param name="input">The input stream</param>
		/// <param name="output">The stream to copy the input into, or null</param>
		/// <returns>CRC32</returns>
		public uint GetCrc32AndCopy(System.IO.Stream input, System.IO.Stream output)
		{
			unchecked
			{
				uint crc32Result;
				crc32Result = 0xFFFFFFFF;
				byte[] buffer = new byte[bufferSize];
				int readSize = bufferSize;

				_TotalBytesRead = 0;
				int count = input.Read(buffer, 0, readSize);
				if (output != null) output.Write(buffer, 0, count);
				_TotalBytesRead += count;
				while (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						crc32Result = ((crc32Result >> 8) & 0x00FFFFFF) ^
							crc32Table[(buffer[i]) ^ (crc32Result & 0x000000FF)];
					}
					count = input.Read(buffer, 0, readSize);
					if (output != null) output.Write(buffer, 0, count);
					_TotalBytesRead += count;
				}

				return ~crc32Result;
			}
		}
		#endregion
	}
}
