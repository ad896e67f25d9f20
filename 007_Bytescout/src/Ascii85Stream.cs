/*
 * Decodes ASCII85 text read from an underlying stream. Each DecodeNextBlock call turns the next
 * five digits into four bytes in DecodeBuffer and returns how many bytes are valid. Reading stops
 * for good at end of input, at '~', or at a byte outside the digit range, because the finished
 * flag is then set.
 */
using System.IO;

internal class Ascii85Stream : BufferedDecodeStream
{
	private readonly Stream baseStream;

	private bool finished;

	internal Ascii85Stream(Stream baseStream)
	{
		this.baseStream = baseStream;
		finished = false;
		DecodeBuffer = new byte[4];
	}

	protected override int DecodeNextBlock()
	{
		return DecodeGroup(DecodeBuffer);
	}

	private int DecodeGroup(byte[] buffer)
	{
		if (!finished)
		{
			// Digits build up in base 85 in a long, because five digits can reach 85^5, which is
			// past 32 bits.
			long value = 0L;
			int count = 0;
			while (true)
			{
				int current = baseStream.ReadByte();
				if (current < 0)
				{
					finished = true;
					break;
				}
				if (PdfParser.IsWhitespace(current))
				{
					continue;
				}
				// 126 is '~'. It ends the data; any digits already read are flushed below as a
				// partial group.
				if (current == 126)
				{
					finished = true;
					break;
				}
				// 'z' (122) gives four zero bytes in one step.
				if (current == 122)
				{
					buffer[0] = 0;
					buffer[1] = 0;
					buffer[2] = 0;
					buffer[3] = 0;
					return 4;
				}
				// Only '!' (33) through 'u' (117) are digits, each worth its code minus 33.
				if (33 > current || current > 117)
				{
					finished = true;
					break;
				}
				count++;
				value = value * 85 + (current - 33);
				if (count == 5)
				{
					buffer[0] = (byte)((value >> 24) & 0xFF);
					buffer[1] = (byte)((value >> 16) & 0xFF);
					buffer[2] = (byte)((value >> 8) & 0xFF);
					buffer[3] = (byte)(value & 0xFF);
					return 4;
				}
			}
			// A partial group of n digits is scaled by 85^(5-n) (614125 is 85^3 and 7225 is 85^2),
			// and all ones fill the low part. Only the top n-1 bytes are then kept, so two digits
			// give one byte.
			if (count == 2)
			{
				value = value * 614125 + 16777215;
			}
			else if (count == 3)
			{
				value = value * 7225 + 65535;
			}
			else if (count == 4)
			{
				value = value * 85 + 255;
			}
			if (count >= 2)
			{
				buffer[0] = (byte)((value >> 24) & 0xFF);
			}
			if (count >= 3)
			{
				buffer[1] = (byte)((value >> 16) & 0xFF);
			}
			if (count >= 4)
			{
				buffer[2] = (byte)((value >> 8) & 0xFF);
			}
			return count - 1;
		}
		// Once finished, each call returns 0.
		return 0;
	}
}
