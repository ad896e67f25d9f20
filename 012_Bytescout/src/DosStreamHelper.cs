/// <summary>
/// Reads little-endian integers from streams, scans for a four-byte signature, and packs or unpacks
/// a date and time in one 32-bit word, with the date in the high half and the time in the low half.
/// All members are static, and FindSignaturePosition relies on ReadLittleEndianInt32 to confirm
/// each candidate it finds.
/// </summary>
internal class DosStreamHelper
{
	public DosStreamHelper() : base()
	{
	}

	/// <summary>
	/// Each byte becomes the char with the same code, stopping at a zero byte, after length bytes
	/// or at the array's end; bytes 65, 66, 0, 67 give "AB".
	/// </summary>
	public static string BytesToString(byte[] bytes, int start, int length)
	{
		char[] chars = new char[length];
		int i = 0;
		while (i < length && i < bytes.Length && bytes[i] != 0)
		{
			chars[i] = (char)bytes[i];
			i++;
		}
		return new string(chars, 0, i);
	}

	/// <summary>
	/// Throws unless one Read call returns all four bytes; bytes 1, 2, 0, 0 assemble to 2*256 + 1 =
	/// 513.
	/// </summary>
	public static int ReadLittleEndianInt32(System.IO.Stream stream)
	{
		byte[] buffer = new byte[4];
		int count = stream.Read(buffer, 0, buffer.Length);
		if (count != buffer.Length)
		{
			throw new System.Exception(StringDecoder.Decode(XorHelper.XorString("", 60838), 61842));
		}
		return ((buffer[3] * 256 + buffer[2]) * 256 + buffer[1]) * 256 + buffer[0];
	}

	/// <summary>
	/// Returns the offset from the starting position (start 100 and signature at 150 give 50) and
	/// leaves the stream just past the match; on -1 the stream is put back at its start.
	/// </summary>
	public static long FindSignaturePosition(System.IO.Stream stream, int signature)
	{
		long startPosition = stream.Position;
		int bufferSize = 1024;
		byte[] target = new byte[4];
		target[0] = (byte)(signature >> 24);
		target[1] = (byte)((signature & 16711680) >> 16);
		target[2] = (byte)((signature & 65280) >> 8);
		target[3] = (byte)(signature & 255);
		byte[] buffer = new byte[bufferSize];
		int count = 0;
		bool found = false;
		do
		{
			count = stream.Read(buffer, 0, buffer.Length);
			if (count == 0)
			{
				break;
			}
			for (int j = 0; j < count; j++)
			{
				// Only the low byte, which comes first in little-endian order, is matched before
				// four bytes are read back for comparison.
				if (buffer[j] == target[3])
				{
					stream.Seek(j - count, System.IO.SeekOrigin.Current);
					int candidate = ReadLittleEndianInt32(stream);
					found = candidate == signature;
					if (!found)
					{
						// A miss steps back three so scanning resumes one byte past the candidate,
						// and the outer loop re-reads from there.
						stream.Seek(-3L, System.IO.SeekOrigin.Current);
					}
					break;
				}
			}
		}
		while (!found);
		if (!found)
		{
			stream.Seek(startPosition, System.IO.SeekOrigin.Begin);
			return -1L;
		}
		return stream.Position - startPosition - 4L;
	}

	/// <summary>
	/// Seven year bits counted from 1980, four month bits, five day bits; five hour, six minute,
	/// five second bits. Invalid fields are printed and DateTime.Now is returned instead.
	/// </summary>
	public static System.DateTime FromDosDateTime(int packed)
	{
		short packedTime = (short)(packed & 65535);
		short packedDate = (short)((packed & 4294901760L) >> 16);
		int year = 1980 + ((packedDate & 65024) >> 9);
		int month = (packedDate & 480) >> 5;
		int day = packedDate & 31;
		int hour = (packedTime & 63488) >> 11;
		int minute = (packedTime & 2016) >> 5;
		int second = packedTime & 31;
		System.DateTime result = System.DateTime.Now;
		try
		{
			result = new System.DateTime(year, month, day, hour, minute, second, 0);
		}
		catch
		{
			System.Console.Write(StringDecoder.Decode(XorHelper.XorString("", 61397), 60117), year);
			System.Console.Write(StringDecoder.Decode(XorHelper.XorString("", 58220), 58238), month);
			System.Console.WriteLine(StringDecoder.Decode(XorHelper.XorString("", 58312), 58381), day);
			System.Console.WriteLine(StringDecoder.Decode(XorHelper.XorString("", 63121), 58703), hour, minute, second);
		}
		return result;
	}

	/// <summary>
	/// Masks discard bits that don't fit, so years outside 1980 to 2107 wrap; 2000-01-15 10:30:20
	/// packs to 10287 &lt;&lt; 16 | 21460.
	/// </summary>
	public static int ToDosDateTime(System.DateTime time)
	{
		ushort packedDate = (ushort)(time.Day & 31 | time.Month << 5 & 480 | time.Year - 1980 << 9 & 65024);
		ushort packedTime = (ushort)(time.Second & 31 | time.Minute << 5 & 2016 | time.Hour << 11 & 63488);
		return packedDate << 16 | packedTime;
	}

	public static bool IsDaylightTime(System.DateTime time)
	{
		System.TimeZone zone = System.TimeZone.CurrentTimeZone;
		return zone.IsDaylightSavingTime(time);
	}
}
