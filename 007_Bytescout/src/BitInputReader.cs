/*
 * Keeps its buffer, held-bit count, 0xFF flag and byte budget in static fields, so only one bit
 * sequence can be read at a time. Begin must run first to set the budget. ReadBits then pulls
 * bytes until enough bits are held. End skips the byte after a final 0xFF and returns the unused
 * budget.
 */
using System.IO;

/// <summary>
/// Reads bit fields from a stream where a byte following 0xFF carries only seven bits.
/// </summary>
internal class BitInputReader
{
	private static uint buffer;
	private static int bitCount;
	private static bool lastWasFF;
	private static int remaining;

	internal static bool ReadBits(Stream stream, int count, ref int value)
	{
		while (bitCount < count)
		{
			int b;
			if (remaining == 0 || (b = stream.ReadByte()) == -1)
				return false;

			remaining--;
			if (lastWasFF)
			{
				buffer = (buffer << 7) | (byte)(b & 0x7F);
				bitCount += 7;
			}
			else
			{
				buffer = (buffer << 8) | (byte)(b & 0xFF);
				bitCount += 8;
			}
			lastWasFF = b == 0xFF;
		}
		// Takes the newest count bits held. For example, with 10 bits held and count 3, the buffer
		// is shifted right 7 and masked with 7.
		value = (int)((buffer >> (bitCount - count)) & (uint)((1 << count) - 1));
		bitCount -= count;
		return true;
	}

	internal static void Begin(int length)
	{
		bitCount = 0;
		lastWasFF = false;
		remaining = length;
	}

	internal static int End(Stream stream)
	{
		if (lastWasFF)
		{
			stream.ReadByte();
			remaining--;
		}
		return remaining;
	}
}
