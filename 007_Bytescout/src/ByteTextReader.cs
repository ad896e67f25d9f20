using Bytescout.PDF;
using System;
using System.IO;

/// <summary>
/// Holds the whole input in memory and reads it forward and backward through one cursor; tokens are
/// reported as ranges of the same buffer through TokenSink.
/// </summary>
internal class ByteTextReader
{
	private readonly byte[] buffer;
	private readonly ByteNumberSpan tokenSink;
	private int position;

	#region Properties

	public int Position
	{
		get { return position; }
		// Out-of-range values clamp to the last byte, so the cursor never passes the end; on an
		// empty buffer this stores -1.
		set
		{
			if (value < Length)
			{
				position = value;
			}
			else
			{
				position = Length - 1;
			}
		}
	}

	public int Length
	{
		get { return buffer.Length; }
	}

	public ByteNumberSpan TokenSink
	{
		get { return tokenSink; }
	}

	#endregion Properties

	#region Constructors

	public ByteTextReader(string filename)
	{
		// Read anything (from file)
		using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
		{
			buffer = new byte[fs.Length];
			fs.Position = 0;
			// A single Read is trusted to fill the buffer; any unread tail stays zero.
			fs.Read(buffer, 0, buffer.Length);
			fs.Close();
		}
		tokenSink = new ByteNumberSpan(buffer);
	}

	public ByteTextReader(Stream input)
	{
		// Read anything (from stream)
		buffer = new byte[input.Length];
		input.Position = 0;
		input.Read(buffer, 0, buffer.Length);
		tokenSink = new ByteNumberSpan(buffer);
	}

	public ByteTextReader(byte[] buff)
	{
		buffer = buff;
		tokenSink = new ByteNumberSpan(buffer);
	}

	#endregion Constructors

	#region Reading

	public byte[] GetBuffer()
	{
		return buffer;
	}

	/// <summary>
	/// The cursor does not move, and on success the return value is the buffer length, not the
	/// count copied; -1 means too few bytes remain.
	/// </summary>
	public int ReadBytes(byte[] b)
	{
		if (position + b.Length > Length)
		{
			return -1;
		}
		Array.Copy(buffer, position, b, 0, b.Length);
		return buffer.Length;
	}

	public int ReadByte()
	{
		int tempIndex = position;

		if ((Length == 0) || (tempIndex > Length - 1))
		{
			return -1;
		}
		position++;
		return buffer[position - 1];
	}

	public int ReadUInt16()
	{
		int h1 = ReadByte();
		int h2 = ReadByte();
		// Only the last byte is checked, since it fails first: at end of data this returns 0 even
		// though the first byte may have been consumed.
		if (h2 != -1) return h2 + 256 * h1;

		return 0;
	}

	public long ReadUInt32()
	{
		int h1 = ReadByte();
		int h2 = ReadByte();
		int h3 = ReadByte();
		int h4 = ReadByte();
		if (h4 != -1) return (h4 + 256 * h3 + 65536 * h2 + 16777216L * h1);

		return 0;
	}

	public long ReadInt64()
	{
		byte[] buff = new byte[8];
		int i = 0;
		while (i < buff.Length)
		{
			int result = ReadByte();
			if (result == -1)
			{
				return 0;
			}
			buff[i] = (byte)result;
			i++;
		}

		long res = 0;
		long d = 1;
		// Big-endian: bytes 00 00 00 00 00 00 01 02 give 1*256 + 2 = 258.
		for (int k = buff.Length - 1; k >= 0; k--)
		{
			res += buff[k] * d;		// big endian mode
			d *= 256;
		}
		return res;
	}

	public int IndexOfRange(string s, int startOffset, int endOffset)
	{
		if ((s.Length == 0) || (Length < s.Length) || (endOffset < 0) || (startOffset < 0) || (startOffset + s.Length > endOffset))
		{
			return -1;
		}
		int length = s.Length;
		// The scan stops before min(endOffset, Length - s.Length), so a match starting exactly at
		// that limit is not found.
		int max = ((Length - length) > endOffset) ? endOffset : (Length - length);

		for (int i = startOffset; i < max; i++)
		{
			// First and last characters are tested before the inner loop, which then checks the
			// bytes between them.
			if (buffer[i] == s[0] && buffer[i + length - 1] == s[length - 1])
			{
				bool match = true;
				for (long j = i + 1, k = 1; j < i + length - 2; j++, k++)
				{
					if (buffer[j] != s[(int)k])
					{
						match = false;
						break;
					}
				}
				if (match)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public int IndexOf(string s)
	{
		return IndexOfRange(s, position, Length);
	}

	public int LastIndexOf(string s)
	{
		// The backward search always starts from the last byte, whatever the cursor held.
		Position = Length - 1;
		return LastIndexOfRange(s);
	}

	public int LastIndexOfRange(string s)
	{
		if ((s.Length == 0) || (Length < s.Length)) return -1;
		int length = s.Length;

		for (int i = position; i > length; i--)
		{
			if (buffer[i] == s[length - 1] && buffer[i - length + 1] == s[0])
			{
				bool match = true;

				for (long j = i - length + 2, k = 1; j < i - 1; j++, k++)
				{
					if (buffer[j] != s[(int)k])
					{
						match = false;
						break;
					}
				}
				if (match)
				{
					// The value returned is i - length, one byte before the match's first byte.
					return i - length;
				}
			}
		}
		return -1;
	}

	#endregion Reading

	/// <summary>
	/// A token is at least one byte, even when that byte is a delimiter, and runs until whitespace
	/// or a delimiter, which is left unread.
	/// </summary>
	public void ReadToken()
	{
		SkipWhitespace();

		int start = position;
		int length = 0;

		while (true)
		{
			length++;
			position++;

			if (position < Length)
			{
				byte charat = buffer[position];

				if (IsWhitespace(charat))
					break;
				else if (IsDelimiter(charat))
					break;
				else
					continue;
			}
			else if (position > Length)
			{
				length--;
				position--;
			}

			break;
		}

		tokenSink.SetRange(start, length);
	}

	public void SkipLine()
	{
		while (true)
		{
			// Stops on the last byte without consuming it, so a final line break is not skipped.
			if (position >= Length - 1)
				return;

			byte curr = buffer[position];
			position++;
			if (curr == 10)		// <LF> appeared
				return;
			if (curr == 13)		// <CR> appeared
			{
				if (PeekByte() == 10)	// look ahead (maybe its <CR><LF> combination)
					position++;
				break;
			}
		}
	}

	public int PeekByte()
	{
		if (position <= Length - 1)
			return buffer[position];
		return -1;
	}

	public void SkipWhitespace()
	{
		while (true)
		{
			if (position >= Length - 1)
				return;
			if (IsWhitespace(buffer[position]))
			{
				position++;
				continue;
			}

			break;
		}
	}

	#region Static methods

	/// <summary>
	/// Byte values taken as whitespace: NUL, tab, LF, FF, CR and space.
	/// </summary>
	public static bool IsWhitespace(int b)
	{
		switch (b)
		{
			case 0:
			case 9:
			case 10:
			case 12:
			case 13:
			case 32:
				return true;
		}

		return false;
	}

	private static bool IsDelimiter(int b)
	{
		switch (b)
		{
			case 91:
			case 93:
			case 47:
			case 37:
			case 60:
			case 62:
			case 40:
			case 41:
			case 123:
			case 125:
				return true;
		}

		return false;
	}

	#endregion Static methods
}
