/*
 * Decodes hexadecimal text from an underlying stream. ReadHexDigit skips whitespace and returns
 * one nibble, ReadByte joins two nibbles into a byte, and Read calls ReadByte to fill the caller's
 * buffer. The finished flag is set at end of input, at '>', or at any non-hex byte, and after that
 * every read returns nothing.
 */
using System.IO;

internal class AsciiHexStream : BaseStreamFilter
{
	private readonly Stream baseStream;

	private bool finished;

	public AsciiHexStream(Stream baseStream)
	{
		this.baseStream = baseStream;
		finished = false;
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (!finished)
		{
			for (int i = 0; i < count; i++)
			{
				int value = ReadByte();
				if (value == -1)
				{
					return i;
				}
				buffer[offset + i] = (byte)value;
			}
			return count;
		}
		return 0;
	}

	public override int ReadByte()
	{
		if (!finished)
		{
			int high = ReadHexDigit();
			if (high == -1)
			{
				return -1;
			}
			int low = ReadHexDigit();
			// A lone final digit becomes the high nibble with a zero low nibble, so "A>" gives
			// 0xA0.
			if (low == -1)
			{
				return high << 4;
			}
			return (high << 4) + low;
		}
		return -1;
	}

	private int ReadHexDigit()
	{
		int current = baseStream.ReadByte();
		while (PdfParser.IsWhitespace(current))
		{
			current = baseStream.ReadByte();
		}
		// 62 is '>'.
		if (current == -1 || current == 62)
		{
			finished = true;
			return -1;
		}
		// '0'-'9' map to 0-9, and lowercase or uppercase 'a'-'f' map to 10-15.
		if (current >= 48 && current <= 57)
		{
			return current - 48;
		}
		if (current >= 97 && current <= 102)
		{
			return current - 97 + 10;
		}
		if (current >= 65 && current <= 70)
		{
			return current - 65 + 10;
		}
		finished = true;
		return -1;
	}
}
