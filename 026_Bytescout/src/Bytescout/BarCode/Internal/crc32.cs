namespace Bytescout.BarCode.Internal
{
	/// <summary>
	/// Standard CRC-32 (polynomial 0xEDB88320) of a string's characters, used by the registration check.
	/// </summary>
	internal class crc32
	{
		private static readonly uint[] table = BuildTable();

		private static uint[] BuildTable()
		{
			uint[] result = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				result[i] = c;
			}
			return result;
		}

		public uint CRC(string text)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char ch in text)
				crc = table[(crc ^ (byte)ch) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
