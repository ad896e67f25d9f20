/*
 * Turns a seekable byte stream of PDF syntax into object nodes using a one-byte lookahead held in
 * current, with the stream positioned just past that byte. ReadValue dispatches on the first byte
 * to the name, array, number, dictionary, hex string, literal string, boolean and null readers,
 * and each reader leaves current on the byte after what it consumed. Token bytes collect in one
 * shared MemoryStream that the Buffer accessors parse or compare, and the forward and backward
 * search methods reuse that stream's array as a window when seeking a string in the file. Indirect
 * objects are read at a given offset or else found by searching for a header, and a dictionary
 * followed by stream data gets its body copied, through the security handler when one is set. The
 * pending fields carry a number read ahead while testing for a reference, so they must survive
 * between consecutive ReadValue calls.
 */
using System;
using System.IO;
using System.Text;

/// PDF lexical analyzer.
internal class PdfParser
{
	/// <summary>
	/// Stream every read comes from; searches and indirect-object reads reposition it, so callers
	/// cannot rely on its position across those calls.
	/// </summary>
	private Stream source;
	/// <summary>
	/// Shared scratch for token, name, string and hex bytes, read through GetBuffer, so only the
	/// first buffer.Length bytes are valid; each reader and both search methods overwrite what the
	/// previous one left.
	/// </summary>
	private MemoryStream buffer;
	/// <summary>
	/// Cached whenever the source is set; used as the search limit and to reject stream lengths
	/// that run to or past the end.
	/// </summary>
	private long length;
	/// <summary>
	/// Lookahead byte: the byte most recently read, with the stream just past it; -1 at end of
	/// data, while 0, which IsWhitespace accepts, makes the next value read begin with a fresh
	/// byte.
	/// </summary>
	private int current = -1;
	/// <summary>
	/// hasPending marks a number read ahead while testing for a reference, which the next ReadValue
	/// must return first; pendingIsInteger says whether it may still begin a reference.
	/// </summary>
	private bool hasPending = false, pendingIsInteger = false;
	private double pendingValue;
	/// <summary>
	/// Passed to each PdfReference this parser creates.
	/// </summary>
	private CrossRefBuilder crossRef;
	/// <summary>
	/// When not null, string and stream bytes pass through it with a key computed from the object
	/// number and generation.
	/// </summary>
	private SecurityHandler decryptor;

	/// Gets or sets current read position in source stream.
	/// <value>Current read position in source stream.</value>
	internal long StreamPosition
	{
		get { return source.Position; }
		// Setting the position does not refresh current, so a raw read or ReadToken, which ignores
		// current, should follow.
		set { source.Position = value; }
	}

	/// Gets length of the source stream.
	/// <value>Length of the source stream.</value>
	internal long Length
	{
		get { return length; }
	}

	/// Gets or sets the current lookahead byte.
	/// <value>Current lookahead byte.</value>
	internal int CurrentByte
	{
		get { return current; }
		set { current = value; }
	}

	/// <summary>
	/// bufferCapacity sets the initial size of the shared buffer, which is also the initial window
	/// size of the search methods.
	/// </summary>
	internal PdfParser(Stream stream, CrossRefBuilder crossRefBuilder, SecurityHandler securityHandler, int bufferCapacity)
	{
		source = stream;
		buffer = new MemoryStream(bufferCapacity);
		length = source.Length;
		crossRef = crossRefBuilder;
		decryptor = securityHandler;
		current = 0;
	}

	/// <summary>
	/// Re-caches the length and resets the lookahead to 0 so the next read starts fresh.
	/// </summary>
	internal void SetSource(Stream stream)
	{
		source = stream;
		length = source.Length;
		current = 0;
	}

	internal void SetDecryptor(SecurityHandler securityHandler)
	{
		decryptor = securityHandler;
	}

	/// <summary>
	/// Parses the next token from the stream position as a signed decimal integer; success is false
	/// for an empty or non-numeric token.
	/// </summary>
	internal int ReadInt(out bool success)
	{
		ReadToken();
		return ParseInt(buffer.GetBuffer(), (int)buffer.Length, out success);
	}

	/// <summary>
	/// Skips whitespace from the stream position, discarding the old lookahead, then collects bytes
	/// until whitespace, a delimiter or end of data, and keeps the stopping byte in current; a
	/// delimiter is stored only when it is the first byte.
	/// </summary>
	internal void ReadToken()
	{
		buffer.SetLength(0L);
		SkipWhitespace();
		int ch = current;
		while (!IsWhitespace(ch))
		{
			buffer.WriteByte((byte) ch);
			ch = source.ReadByte();
			if (IsDelimiter(ch)) break;
			if (ch == -1) break;
		}

		current = ch;
	}

	/// <summary>
	/// Same collection as ReadToken, but it starts with the lookahead byte and skips no whitespace,
	/// so the first byte is stored whatever it is.
	/// </summary>
	internal void ReadTokenWithLookahead()
	{
		buffer.SetLength(0L);
		int ch = current;
		do
		{
			buffer.WriteByte((byte)ch);
			ch = source.ReadByte();
			if (IsDelimiter(ch)) break;
			if (ch == -1) break;
		}
		while (!IsWhitespace(ch));

		current = ch;
	}

	/// <summary>
	/// These raw reads neither use nor update current.
	/// </summary>
	internal int ReadByte()
	{
		return source.ReadByte();
	}

	internal int ReadBytes(byte[] data, int offset, int count)
	{
		return source.Read(data, offset, count);
	}

	/// <summary>
	/// Compares each byte with the string's UTF-16 code unit, so a match needs every character to
	/// equal the raw byte value.
	/// </summary>
	internal bool BufferEquals(string text)
	{
		if (text.Length != buffer.Length) return false;
		byte[] data = buffer.GetBuffer();
		int count = (int)buffer.Length;
		for (int index = 0; index < count; index++)
			if (data[index] != text[index]) return false;
		return true;
	}

	internal int BufferAsInt(out bool success)
	{
		return ParseInt(buffer.GetBuffer(), (int)buffer.Length, out success);
	}

	internal double BufferAsDouble(out bool success)
	{
		return ParseDouble(buffer.GetBuffer(), (int)buffer.Length, out success);
	}

	/// <summary>
	/// ASCII decoding turns bytes above 127 into '?'.
	/// </summary>
	internal string BufferText()
	{
		return Encoding.ASCII.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
	}

	/// <summary>
	/// Searches backward from the file end and returns the absolute offset of the last occurrence
	/// of text, or -1. Each window is the buffer's whole array, and windows step back by that size
	/// less text.Length - 1 so a match straddling two windows is still seen. Example: with a
	/// 1024-byte array and a 9-character text, windows start at length-1024, then length-2040, and
	/// so on.
	/// </summary>
	internal long FindLastIndex(string text)
	{
		byte[] data = buffer.GetBuffer();
		int count = data.Length;
		bool fromStart = length < count;
		long position = fromStart ? 0 : length - count;
		int index;
		while (true)
		{
			source.Position = position;
			int read = source.Read(data, 0, count);
			index = LastIndexOf(data, read, text);
			if (index >= 0)
			{
				break;
			}
			if (position == 0)
			{
				return -1L;
			}
			position -= count - text.Length + 1;
			if (position < 0)
			{
				// The negative position shrinks count, so the window from 0 ends text.Length - 1
				// bytes into the previous window, keeping the overlap.
				count += (int)position;
				position = 0L;
			}
		}
		return position + index;
	}

	/// <summary>
	/// Searches forward for text from start toward end and returns its absolute offset or -1; the
	/// buffer's array is the window, and it is shrunk once it would reach past end.
	/// </summary>
	internal long FindIndex(string text, long start, long end)
	{
		if (start >= length)
		{
			return -1L;
		}
		byte[] data = buffer.GetBuffer();
		int count = data.Length;
		int textLength = text.Length;
		long position = start;
		int index;
		while (true)
		{
			source.Position = position;
			int read = source.Read(data, 0, count);
			// A short read that cannot yet hold the text gets one more read to fill the array.
			if (read < count && read < textLength)
			{
				read += source.Read(data, read, data.Length - read);
			}
			index = IndexOf(data, read, text);
			if (index >= 0)
			{
				break;
			}
			// Overlap for boundary matches: with 1024 bytes read and a 9-character text, the next
			// window starts 1016 bytes on, rescanning the last 8.
			position += read - textLength + 1;
			if (position + count > end)
			{
				count = (int)(end - position);
			}
			// Gives up once fewer than text.Length bytes remain before end.
			if (position + textLength - 1 >= end)
			{
				return -1L;
			}
		}
		return position + index;
	}

	/// <summary>
	/// Decodes hex digits from the stream position up to '&gt;' (62) into the buffer and returns
	/// the byte count, or 0 on a non-hex byte. Whitespace between digits is skipped, and an odd
	/// last digit gets a zero low nibble, so 'ABC&gt;' yields AB C0. No decryption is applied; the
	/// result is read back through BufferFirstByte, BufferShort or BufferUnicodeString.
	/// </summary>
	internal int ReadHexIntoBuffer()
	{
		buffer.SetLength(0L);
		int high = source.ReadByte();
		while (true)
		{
			if (IsWhitespace(high))
			{
				SkipWhitespace();
				high = current;
			}
			if (high == 62) break;
			if (!IsHexDigit(high)) return 0;
			int low = source.ReadByte();
			if (IsWhitespace(low))
			{
				SkipWhitespace();
				low = current;
			}
			if (low == 62)
			{
				high = HexValue(high);
				buffer.WriteByte((byte)(high << 4));
				break;
			}
			if (!IsHexDigit(low)) return 0;
			high = HexValue(high);
			low = HexValue(low);
			buffer.WriteByte((byte)((high << 4) + low));
			high = source.ReadByte();
		}

		// Moves current past the closing '>'.
		current = source.ReadByte();
		return (int)buffer.Length;
	}

	internal byte BufferFirstByte()
	{
		// Precondition: the buffer holds at least one byte.
		return buffer.GetBuffer()[0];
	}

	/// <summary>
	/// Big-endian value of the first two buffered bytes: 0x01, 0x2C gives 300.
	/// </summary>
	internal int BufferShort()
	{
		byte[] data = buffer.GetBuffer();
		return data[0] * 256 + data[1];
	}

	/// <summary>
	/// Pairs bytes big-endian into UTF-16 code units; integer division drops an odd trailing byte.
	/// </summary>
	internal string BufferUnicodeString()
	{
		byte[] data = buffer.GetBuffer();
		int count = (int)(buffer.Length / 2L);
		char[] chars = new char[count];
		for (int index = 0; index < count; index++)
			chars[index] = (char) (data[2 * index] * 256 + data[2 * index + 1]);
		return new string(chars);
	}

	/// <summary>
	/// Tries offset first, expecting the object number, an integer and a token equal to a looked-up
	/// string. If offset is negative or any check fails, it searches the whole file for a header
	/// made of two looked-up strings around the number and returns PdfNull when none is found. A
	/// dictionary followed by 's' (115) is read on as a stream.
	/// </summary>
	internal IChainNode ReadIndirectObject(int number, int offset, int generation)
	{
		bool found = false;
		if (offset >= 0)
		{
			source.Position = offset;
			int readNumber = ReadInt(out found);
			if (found)
			{
				found = number == readNumber;
				if (found)
				{
					// Only whether the second integer parses matters; its value is discarded.
					ReadInt(out found);
					if (found)
					{
						ReadToken();
						if (!BufferEquals(StringLookup.agku("", 57698)))
						{
							found = false;
						}
					}
				}
			}
		}
		if (!found)
		{
			string header = StringLookup.agku("", 60475) + number.ToString() + StringLookup.agku("", 62978);
			long headerPosition = FindIndex(header, 0L, length);
			if (headerPosition < 0)
			{
				return new PdfNull();
			}
			source.Position = headerPosition + header.Length;
			// Primes the lookahead with the first byte after the header so that ReadValue starts
			// there.
			current = source.ReadByte();
		}
		IChainNode node = ReadValue(current, number, generation);
		if (node is PdfDictionary2)
		{
			// Whitespace between the dictionary and a possible stream body is skipped before
			// testing for 's'.
			if (IsWhitespace(current))
			{
				SkipWhitespace();
			}
			if (current == 115)
			{
				return ReadStreamBody(node as PdfDictionary2, number, generation);
			}
		}
		return node;
	}

	/// <summary>
	/// Expects, from the stream position, an integer, a token equal to a looked-up string, then a
	/// dictionary whose entry under a looked-up key is a name with a looked-up value. It returns
	/// the stream body that follows, or null on any mismatch.
	/// </summary>
	internal PdfStream ReadStream()
	{
		ReadInt(out bool success);
		if (!success)
		{
			return null;
		}
		ReadToken();
		if (!BufferEquals(StringLookup.agku("", 58385)))
		{
			return null;
		}
		PdfDictionary2 dictionary = ReadValue(current, 0, 0) as PdfDictionary2;
		if (dictionary == null)
		{
			return null;
		}
		PdfName2 type = dictionary[StringLookup.agku("", 62729)] as PdfName2;
		if (type == null || type.GetValue() != StringLookup.agku("", 59283))
		{
			return null;
		}
		if (IsWhitespace(current))
		{
			SkipWhitespace();
		}
		if (current != 115)
		{
			return null;
		}
		// Zero object number and generation are passed, so they form the key when a decryptor is
		// set.
		return ReadStreamBody(dictionary, 0, 0) as PdfStream;
	}

	/// <summary>
	/// Reads a fresh byte before testing, so callers use it when current is already whitespace;
	/// current ends on the first non-whitespace byte or -1.
	/// </summary>
	public void SkipWhitespace()
	{
		current = source.ReadByte();
		while (IsWhitespace(current))
		{
			current = source.ReadByte();
		}
	}

	/// <summary>
	/// Entered with current on 's'; the next five bytes must be 't', 'r', 'e', 'a', 'm', or the
	/// dictionary is returned alone. Data starts after the end-of-line that follows: after LF,
	/// after CR LF, or right after a lone CR. Other bytes before it are skipped, and end of data
	/// gives null.
	/// </summary>
	private IChainNode ReadStreamBody(PdfDictionary2 dictionary, int number, int generation)
	{
		if (source.ReadByte() != 116)
		{
			return dictionary;
		}
		if (source.ReadByte() != 114)
		{
			return dictionary;
		}
		if (source.ReadByte() != 101)
		{
			return dictionary;
		}
		if (source.ReadByte() != 97)
		{
			return dictionary;
		}
		if (source.ReadByte() != 109)
		{
			return dictionary;
		}
		int ch = source.ReadByte();
		long dataStart;
		while (true)
		{
			if (ch == -1)
			{
				return null;
			}
			if (ch == 10)
			{
				dataStart = source.Position;
				break;
			}
			if (ch == 13)
			{
				ch = source.ReadByte();
				if (ch == 10)
				{
					dataStart = source.Position;
					break;
				}
				// The byte after a lone CR belongs to the data, so the start backs up one.
				dataStart = source.Position - 1;
				break;
			}
			ch = source.ReadByte();
		}
		// The declared length is used only if it is a number, is not negative, ends before the
		// file end and is followed by a token equal to a looked-up string; otherwise FindStreamEnd
		// searches for the end.
		PdfNumber lengthValue = dictionary[StringLookup.agku("", 57793)] as PdfNumber;
		int dataLength = 0;
		bool searchEnd = false;
		if (lengthValue == null)
		{
			searchEnd = true;
		}
		if (lengthValue != null)
		{
			dataLength = (int)lengthValue.GetValue();
			if (dataLength < 0)
			{
				searchEnd = true;
			}
			if (dataStart + dataLength >= length)
			{
				searchEnd = true;
			}
		}
		if (!searchEnd)
		{
			source.Position = dataStart + dataLength;
			// ReadToken skips the whitespace between the data and the closing token.
			ReadToken();
			if (!BufferEquals(StringLookup.agku("", 59434)))
			{
				searchEnd = true;
			}
		}
		if (searchEnd)
		{
			long dataEnd = FindStreamEnd(dataStart, length);
			if (dataEnd < 0)
			{
				return null;
			}
			dataLength = (int)(dataEnd - dataStart);
		}
		// Without a decryptor, SetLength sizes the stream and the bytes are read straight into its
		// own array; with one, the object key is computed first and the handler writes the
		// processed bytes into the stream.
		MemoryStream memoryStream = new MemoryStream(dataLength);
		if (decryptor == null)
		{
			memoryStream.SetLength(dataLength);
			byte[] data = memoryStream.GetBuffer();
			source.Position = dataStart;
			source.Read(data, 0, dataLength);
		}
		else
		{
			decryptor.ComputeObjectKey(number, generation, ToggleState.strings);
			source.Position = dataStart;
			decryptor.DecryptStream(source, dataLength, memoryStream, ToggleState.contents);
		}
		return new PdfStream(dictionary, memoryStream);
	}

	/// <summary>
	/// Both entry points clear pending state. ReadObject passes 0, which counts as whitespace, so
	/// it starts at the stream position, while ReadCurrentObject starts from the lookahead.
	/// </summary>
	internal IChainNode ReadObject()
	{
		hasPending = false;
		return ReadValue(0, 0, 0);
	}

	internal IChainNode ReadCurrentObject()
	{
		hasPending = false;
		return ReadValue(current, 0, 0);
	}

	/// <summary>
	/// current ends on the CR, LF or -1 that stopped the comment.
	/// </summary>
	internal void SkipComment()
	{
		int ch = source.ReadByte();
		while (ch != 13 && ch != 10 && ch != -1)
		{
			ch = source.ReadByte();
		}
		current = ch;
	}

	/// <summary>
	/// Tokens starting with '+', '-' or '.' are always plain numbers, never the start of a
	/// reference; the result is null when the token does not parse.
	/// </summary>
	internal PdfNumber ReadNumber(int first)
	{
		ReadTokenFrom(first);
		double value = BufferAsDouble(out bool success);
		if (!success)
		{
			return null;
		}
		return new PdfNumber(value);
	}

	/// <summary>
	/// Reads items after '[' until ']'. The ']' test is skipped while a number is pending so that
	/// number is added first, and any item that fails makes the whole array null. current ends past
	/// ']'.
	/// </summary>
	internal PdfArray ReadArray(int number, int generation)
	{
		PdfArray array = new PdfArray();
		int ch = source.ReadByte();
		while (true)
		{
			if (IsWhitespace(ch))
			{
				SkipWhitespace();
				ch = current;
			}
			if (!hasPending)
			{
				if (ch == 93)
				{
					break;
				}
			}
			IChainNode item = ReadValue(ch, number, generation);
			if (item == null)
			{
				return null;
			}
			array.Add(item);
			ch = current;
		}
		current = source.ReadByte();
		return array;
	}

	internal PdfName2 ReadName()
	{
		return new PdfName2(ReadNameText());
	}

	/// <summary>
	/// The '(' was already consumed. The body is decrypted with the object key when a decryptor is
	/// set, then copied into an exactly sized array because GetBuffer's array may be longer;
	/// returns null if data ends first.
	/// </summary>
	public PdfString ReadLiteralString(int number, int generation)
	{
		buffer.SetLength(0L);
		if (ReadLiteralStringBody(true))
		{
			if (decryptor != null)
			{
				decryptor.ComputeObjectKey(number, generation, ToggleState.strings);
				byte[] data = buffer.GetBuffer();
				int count = (int)buffer.Length;
				buffer.SetLength(0L);
				decryptor.EncryptToStream(data, 0, count, buffer, ToggleState.strings);
			}
			byte[] array = new byte[buffer.Length];
			Array.Copy(buffer.GetBuffer(), array, array.Length);
			current = source.ReadByte();
			return new PdfString(array, false);
		}
		return null;
	}

	/// <summary>
	/// After '&lt;', a second '&lt;' starts a dictionary; any other byte is the first digit of a
	/// hex string.
	/// </summary>
	internal IChainNode ReadDictionaryOrHexString(int number, int generation)
	{
		int ch = source.ReadByte();
		if (ch == 60)
		{
			return ReadDictionary(number, generation);
		}
		return ReadHexString(ch, number, generation);
	}

	/// <summary>
	/// A pending number wins and ch is ignored. Otherwise whitespace and '%' comments are skipped,
	/// and the first byte picks the reader: '/', '[', '+', '-', '.', '&lt;', 't', 'f', 'n', '(' or
	/// a digit. Any other byte, including ']' and '&gt;', returns null, which callers treat as
	/// failure.
	/// </summary>
	private IChainNode ReadValue(int ch, int number, int generation)
	{
		if (hasPending)
		{
			// current already holds the byte after the pending number.
			return ReadNumberOrReference(current);
		}
		if (IsWhitespace(ch))
		{
			SkipWhitespace();
			ch = current;
		}
		while (ch == 37)
		{
			SkipComment();
			ch = current;
			if (IsWhitespace(ch))
			{
				SkipWhitespace();
				ch = current;
			}
		}
		switch (ch)
		{
			case 47:
				return ReadName();
			case 91:
				return ReadArray(number, generation);
			case 43:
			case 45:
			case 46:
				return ReadNumber(ch);
			case 60:
				return ReadDictionaryOrHexString(number, generation);
			case 116:
			case 102:
				return ReadBoolean(ch);
			case 110:
				return ReadNull();
			case 40:
				return ReadLiteralString(number, generation);
			default:
				if (IsDigit(ch))
				{
					return ReadNumberOrReference(ch);
				}
				return null;
		}
	}

	/// <summary>
	/// Searches from start for a looked-up string, reads the token nine bytes past the match and
	/// compares it with another; on mismatch it retries one byte later. The end excludes one or two
	/// nonzero whitespace bytes right before the match: with CR and LF at offsets 98 and 99 and the
	/// match at 100, it returns 98.
	/// </summary>
	private long FindStreamEnd(long start, long end)
	{
		long index = FindIndex(StringLookup.agku("", 60001), start, end);
		if (index < 0)
		{
			return -1L;
		}
		source.Position = index + 9;
		ReadToken();
		if (!BufferEquals(StringLookup.agku("", 61566)))
		{
			return FindStreamEnd(index + 1, end);
		}
		source.Position = index - 2;
		int secondBefore = source.ReadByte();
		int firstBefore = source.ReadByte();
		// IsWhitespace accepts NUL, but NUL is excluded here, so a NUL before the match stays in
		// the data.
		if (IsWhitespace(secondBefore) && secondBefore != 0 && IsWhitespace(firstBefore) && firstBefore != 0)
		{
			return index - 2;
		}
		if (IsWhitespace(firstBefore) && firstBefore != 0)
		{
			return index - 1;
		}
		return index;
	}

	/// <summary>
	/// The first letter was already consumed. On success current is the byte after the word; on
	/// mismatch null is returned, current is unchanged and the stream sits past the mismatched
	/// byte.
	/// </summary>
	private PdfBoolean ReadBoolean(int first)
	{
		if (first == 116)
		{
			if (source.ReadByte() != 114)
			{
				return null;
			}
			if (source.ReadByte() != 117)
			{
				return null;
			}
			if (source.ReadByte() != 101)
			{
				return null;
			}
			current = source.ReadByte();
			return new PdfBoolean(true);
		}
		if (first == 102)
		{
			if (source.ReadByte() != 97)
			{
				return null;
			}
			if (source.ReadByte() != 108)
			{
				return null;
			}
			if (source.ReadByte() != 115)
			{
				return null;
			}
			if (source.ReadByte() != 101)
			{
				return null;
			}
			current = source.ReadByte();
			return new PdfBoolean(false);
		}
		return null;
	}

	/// <summary>
	/// Same pattern as ReadBoolean for the letters after 'n'.
	/// </summary>
	private PdfNull ReadNull()
	{
		if (source.ReadByte() != 117)
		{
			return null;
		}
		if (source.ReadByte() != 108)
		{
			return null;
		}
		if (source.ReadByte() != 108)
		{
			return null;
		}
		current = source.ReadByte();
		return new PdfNull();
	}

	/// <summary>
	/// first is the byte after '&lt;'. Hex digit pairs become bytes, whitespace between digits is
	/// skipped, an odd final digit gets a zero low nibble ('&lt;ABC&gt;' gives AB C0) and a non-hex
	/// byte gives null. The bytes are decrypted when a decryptor is set, and the string is created
	/// with true where literal strings pass false.
	/// </summary>
	private PdfString ReadHexString(int first, int number, int generation)
	{
		buffer.SetLength(0L);
		int high = first;
		while (true)
		{
			if (IsWhitespace(high))
			{
				SkipWhitespace();
				high = current;
			}
			if (high == 62) break;
			if (!IsHexDigit(high)) return null;
			int low = source.ReadByte();
			if (IsWhitespace(low))
			{
				SkipWhitespace();
				low = current;
			}
			if (low == 62)
			{
				high = HexValue(high);
				buffer.WriteByte((byte)(high << 4));
				break;
			}
			if (!IsHexDigit(low)) return null;
			high = HexValue(high);
			low = HexValue(low);
			buffer.WriteByte((byte)((high << 4) + low));
			high = source.ReadByte();
		}
		current = source.ReadByte();
		if (decryptor != null)
		{
			decryptor.ComputeObjectKey(number, generation, ToggleState.strings);
			byte[] data = buffer.GetBuffer();
			int count = (int)buffer.Length;
			buffer.SetLength(0L);
			decryptor.EncryptToStream(data, 0, count, buffer, ToggleState.strings);
		}
		byte[] array = new byte[buffer.Length];
		Array.Copy(buffer.GetBuffer(), array, array.Length);
		return new PdfString(array, true);
	}

	/// <summary>
	/// Reads key-value pairs after '&lt;&lt;' until '&gt;', skipping whitespace and comments
	/// between entries; a key not starting with '/' or a value that fails to parse makes the whole
	/// dictionary null.
	/// </summary>
	private PdfDictionary2 ReadDictionary(int number, int generation)
	{
		PdfDictionary2 dictionary = new PdfDictionary2();
		int ch = source.ReadByte();
		while (true)
		{
			if (IsWhitespace(ch))
			{
				SkipWhitespace();
				ch = current;
			}
			if (ch != 37)
			{
				if (ch == 62)
				{
					break;
				}
				if (ch != 47)
				{
					return null;
				}
				string key = ReadNameText();
				// ReadNameText leaves current on the byte after the key, which begins the value.
				IChainNode value = ReadValue(current, number, generation);
				ch = current;
				if (value == null)
				{
					return null;
				}
				dictionary.Set(key, value);
				continue;
			}
			SkipComment();
			ch = current;
		}
		// Discards the byte after the first '>', the second of the closing pair, then primes
		// current.
		source.ReadByte();
		current = source.ReadByte();
		return dictionary;
	}

	/// <summary>
	/// Decides between a number and an object-generation-R reference by reading up to two integer
	/// tokens. When the second is not followed by 'R' (82), the first is returned and the second is
	/// kept pending, and the next call repeats the test with it as the first. Trace for '1 2 3 0
	/// R': the calls return 1, then 2, then a reference to object 3. The generation must parse but
	/// is not kept.
	/// </summary>
	private IChainNode ReadNumberOrReference(int first)
	{
		if (hasPending)
		{
			hasPending = false;
			// A pending non-integer cannot start a reference.
			if (!pendingIsInteger)
			{
				return new PdfNumber(pendingValue);
			}
			if (IsDigit(first))
			{
				ReadTokenFrom(first);
				if (IsWhitespace(current)) SkipWhitespace();
				if (current == 82)
				{
					BufferAsInt(out bool isGeneration);
					if (!isGeneration) return null;
					current = source.ReadByte();
					return new PdfReference(crossRef, (int)pendingValue);
				}
				PdfNumber result = new PdfNumber(pendingValue);
				int nextInteger = BufferAsInt(out bool isInteger);
				if (!isInteger)
				{
					double nextValue = BufferAsDouble(out bool isNumber);
					if (!isNumber) return null;
					hasPending = true;
					pendingIsInteger = false;
					pendingValue = nextValue;
				}
				else
				{
					hasPending = true;
					pendingIsInteger = true;
					pendingValue = nextInteger;
				}
				return result;
			}
			// A non-digit after a pending integer ends the reference test.
			return new PdfNumber(pendingValue);
		}
		ReadTokenFrom(first);
		if (IsWhitespace(current)) SkipWhitespace();
		// A number followed by a non-digit is returned alone; it is parsed as a double so that
		// '12.5' works.
		if (!IsDigit(current))
		{
			double value = BufferAsDouble(out bool success);
			if (!success) return null;
			return new PdfNumber(value);
		}
		int firstInteger = BufferAsInt(out bool firstIsInteger);
		// A first token that is not a plain integer, such as '3.5', cannot start a reference.
		if (!firstIsInteger)
		{
			double value = BufferAsDouble(out bool success);
			if (!success) return null;
			return new PdfNumber(value);
		}
		// current holds the digit that starts the second token.
		ReadTokenFrom(current);
		if (IsWhitespace(current)) SkipWhitespace();
		if (current == 82)
		{
			BufferAsInt(out bool isGeneration);
			if (!isGeneration) return null;
			current = source.ReadByte();
			return new PdfReference(crossRef, firstInteger);
		}
		int secondInteger = BufferAsInt(out bool secondIsInteger);
		if (!secondIsInteger)
		{
			double secondValue = BufferAsDouble(out bool isNumber);
			if (!isNumber) return null;
			hasPending = true;
			pendingIsInteger = false;
			pendingValue = secondValue;
		}
		else
		{
			hasPending = true;
			pendingIsInteger = true;
			pendingValue = secondInteger;
		}
		return new PdfNumber(firstInteger);
	}

	/// <summary>
	/// Copies the body after '(' into the buffer, counting nested unescaped parentheses so that
	/// only the unmatched ')' ends it; outermost decides whether that ')' is stored. Returns false
	/// if data ends inside the string.
	/// </summary>
	private bool ReadLiteralStringBody(bool outermost)
	{
		int ch = source.ReadByte();
		int depth = 0;
		while (true)
		{
			if (ch == 40)
			{
				buffer.WriteByte(40);
				depth++;
			}
			else if (ch == 41)
			{
				if (depth > 0)
				{
					buffer.WriteByte(41);
					depth--;
				}
				else
				{
					if (!outermost)
					{
						buffer.WriteByte(41);
					}
					return true;
				}
			}
			else if (ch == 92)
			{
				ch = source.ReadByte();
				if (ch == -1)
				{
					return false;
				}
				// Up to three octal digits form one byte, and a byte read after fewer digits is
				// reprocessed through continue. If three digits exceed 255, as '\400' gives 256,
				// only '40' (32) is written and the third digit is read as an ordinary character.
				if (IsOctalDigit(ch))
				{
					int second = source.ReadByte();
					if (IsOctalDigit(second))
					{
						int third = source.ReadByte();
						if (IsOctalDigit(third))
						{
							int code = OctalValue(ch, second, third);
							if (code > 255)
							{
								buffer.WriteByte((byte)OctalValue(ch, second, 0));
								ch = third;
								continue;
							}
							buffer.WriteByte((byte)code);
						}
						else
						{
							buffer.WriteByte((byte)OctalValue(ch, second, 0));
							ch = third;
							continue;
						}
					}
					else
					{
						buffer.WriteByte((byte)OctalValue(ch, 0, 0));
						ch = second;
						continue;
					}
				}
				else
				{
					switch (ch)
					{
						case 114:
							buffer.WriteByte(13);
							break;
						case 116:
							buffer.WriteByte(9);
							break;
						case 110:
							buffer.WriteByte(10);
							break;
						case 98:
							buffer.WriteByte(8);
							break;
						case 102:
							buffer.WriteByte(12);
							break;
						// An escaped CR or LF adds nothing.
						case 10:
						case 13:
							break;
						// Other escaped bytes, such as a backslash or a parenthesis, are stored as
						// themselves.
						default:
							buffer.WriteByte((byte)ch);
							break;
					}
				}
			}
			else
			{
				if (ch == -1)
				{
					return false;
				}
				buffer.WriteByte((byte)ch);
			}
			ch = source.ReadByte();
		}
	}

	/// <summary>
	/// Reads bytes after the consumed '/' up to whitespace, a delimiter or end of data, leaving the
	/// stopper in current. A '#' with two hex digits becomes one byte, so 'A#20B' gives A, space,
	/// B; a '#' not followed by two hex digits is kept literally.
	/// </summary>
	private string ReadNameText()
	{
		buffer.SetLength(0L);
		int ch = source.ReadByte();
		while (!IsWhitespace(ch) && !IsDelimiter(ch) && ch != -1)
		{
			if (ch == 35)
			{
				int high = source.ReadByte();
				if (IsWhitespace(high) || IsDelimiter(high) || high == -1)
				{
					buffer.WriteByte((byte)ch);
					break;
				}
				if (!IsHexDigit(high))
				{
					buffer.WriteByte((byte)ch);
					ch = high;
				}
				else
				{
					int low = source.ReadByte();
					if (IsWhitespace(low) || IsDelimiter(low) || low == -1)
					{
						buffer.WriteByte((byte)ch);
						buffer.WriteByte((byte)high);
						break;
					}
					if (!IsHexDigit(low))
					{
						buffer.WriteByte((byte)ch);
						buffer.WriteByte((byte)high);
						ch = low;
					}
					else
					{
						high = HexValue(high);
						low = HexValue(low);
						buffer.WriteByte((byte)((high << 4) + low));
						ch = source.ReadByte();
						continue;
					}
				}
			}
			buffer.WriteByte((byte)ch);
			ch = source.ReadByte();
		}
		current = ch;
		byte[] data = buffer.GetBuffer();
		int count = (int)buffer.Length;
		// nameEncoding throws on invalid UTF-8, so non-UTF-8 names fall back to Encoding.Default.
		try
		{
			return nameEncoding.GetString(data, 0, count);
		}
		catch
		{
			return Encoding.Default.GetString(data, 0, count);
		}
	}

	/// <summary>
	/// Like ReadTokenWithLookahead, but starts from an explicit first byte, which is stored even if
	/// it is a delimiter.
	/// </summary>
	private void ReadTokenFrom(int first)
	{
		buffer.SetLength(0L);
		int ch = first;
		do
		{
			buffer.WriteByte((byte)ch);
			ch = source.ReadByte();
			if (IsDelimiter(ch)) break;
			if (ch == -1) break;
		}
		while (!IsWhitespace(ch));
		current = ch;
	}

	/// <summary>
	/// NUL, tab, LF, CR, FF and space; -1 is excluded, so whitespace-skipping loops stop at end of
	/// data.
	/// </summary>
	public static bool IsWhitespace(int ch)
	{
		return ch == 0 || ch == 9 || ch == 10 || ch == 13 || ch == 12 || ch == 32;
	}

	/// <summary>
	/// The bytes are '/', '[', ']', '&gt;', '%', '}', '(', ')', '&lt;' and '{'.
	/// </summary>
	public static bool IsDelimiter(int ch)
	{
		switch (ch)
		{
			case 47:
			case 91:
			case 93:
			case 62:
			case 37:
			case 125:
			case 40:
			case 41:
			case 60:
			case 123:
				return true;
			default:
				return false;
		}
	}

	private static bool IsOctalDigit(int ch)
	{
		return ch >= 48 && ch <= 55;
	}

	private static bool IsHexDigit(int ch)
	{
		return (ch >= 48 && ch <= 57) || (ch >= 97 && ch <= 102) || (ch >= 65 && ch <= 70);
	}

	/// <summary>
	/// A non-hex byte comes back unchanged; callers test IsHexDigit first.
	/// </summary>
	private static int HexValue(int ch)
	{
		if (ch >= 48 && ch <= 57)
		{
			return ch - 48;
		}
		if (ch >= 97 && ch <= 102)
		{
			return ch - 97 + 10;
		}
		if (ch >= 65 && ch <= 70)
		{
			return ch - 65 + 10;
		}
		return ch;
	}

	/// <summary>
	/// A zero argument marks an absent digit, which cannot collide with real digit bytes 48 to 55;
	/// ('1', '7', 0) gives 15.
	/// </summary>
	private static int OctalValue(int first, int second, int third)
	{
		if (second == 0)
		{
			return first - 48;
		}
		if (third == 0)
		{
			return (first - 48) * 8 + second - 48;
		}
		return (first - 48) * 64 + (second - 48) * 8 + third - 48;
	}

	private static bool IsDigit(int ch)
	{
		return ch >= 48 && ch <= 57;
	}

	/// <summary>
	/// Scans the window backward and returns the start of the last match, or -1; the last and first
	/// characters are tested before the middle ones.
	/// </summary>
	private static int LastIndexOf(byte[] data, int count, string text)
	{
		int textLength = text.Length;
		for (int last = count - 1; last >= textLength - 1; last--)
		{
			if (data[last] == text[textLength - 1] && data[last - textLength + 1] == text[0])
			{
				bool match = true;
				for (int dataIndex = last - textLength + 2, textIndex = 1; textIndex < textLength - 1; dataIndex++, textIndex++)
				{
					if (data[dataIndex] != text[textIndex])
					{
						match = false;
						break;
					}
				}
				if (match)
				{
					return last - textLength + 1;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// A first character of 256, which no byte equals, acts as a wildcard for any nonzero
	/// whitespace byte.
	/// </summary>
	private static int IndexOf(byte[] data, int count, string text)
	{
		int textLength = text.Length;
		if (text[0] == 256)
		{
			for (int start = 0; start <= count - textLength; start++)
			{
				if (IsWhitespace(data[start]) && data[start] != 0 && data[start + textLength - 1] == text[textLength - 1])
				{
					bool match = true;
					for (int dataIndex = start + 1, textIndex = 1; textIndex < textLength - 1; dataIndex++, textIndex++)
					{
						if (data[dataIndex] != text[textIndex])
						{
							match = false;
							break;
						}
					}
					if (match)
					{
						return start;
					}
				}
			}
			return -1;
		}
		for (int start = 0; start <= count - textLength; start++)
		{
			if (data[start] == text[0] && data[start + textLength - 1] == text[textLength - 1])
			{
				bool match = true;
				for (int dataIndex = start + 1, textIndex = 1; textIndex < textLength - 1; dataIndex++, textIndex++)
				{
					if (data[dataIndex] != text[textIndex])
					{
						match = false;
						break;
					}
				}
				if (match)
				{
					return start;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Accumulates digits from the right, and the first byte may be a digit, '-' or '+'. Example
	/// '-42': 2, then 40 gives 42, and '-' negates it.
	/// </summary>
	private static int ParseInt(byte[] data, int count, out bool success)
	{
		if (count == 0)
		{
			success = false;
			return 0;
		}
		int value = 0;
		int multiplier = 1;
		for (int index = count - 1; index > 0; index--)
		{
			if (data[index] >= 48 && data[index] <= 57)
			{
				value += (data[index] - 48) * multiplier;
				multiplier *= 10;
			}
			else
			{
				success = false;
				return 0;
			}
		}
		if (data[0] >= 48 && data[0] <= 57)
		{
			value += (data[0] - 48) * multiplier;
		}
		else if (data[0] == 45)
		{
			value = -value;
		}
		else if (data[0] != 43)
		{
			success = false;
			return 0;
		}
		success = true;
		return value;
	}

	/// <summary>
	/// Digits right of '.' accumulate in tailDigits with tailScale as their power of ten, and
	/// reaching '.' switches to headDigits. Example '12.5': tail 5 over scale 10, head 2 plus 10
	/// from the first byte, so 12.5; '-.5' gives -0.5. Without a point the integer value is
	/// returned.
	/// </summary>
	private static double ParseDouble(byte[] data, int count, out bool success)
	{
		if (count == 0)
		{
			success = false;
			return 0d;
		}
		long tailDigits = 0L;
		long headDigits = 0L;
		long tailScale = 1L;
		long headScale = 1L;
		bool hasPoint = false;
		for (int index = count - 1; index > 0; index--)
		{
			if (data[index] >= 48 && data[index] <= 57)
			{
				tailDigits += (data[index] - 48) * tailScale;
				tailScale *= 10L;
			}
			else
			{
				if (data[index] == 46)
				{
					for (int headIndex = index - 1; headIndex > 0; headIndex--)
					{
						if (data[headIndex] >= 48 && data[headIndex] <= 57)
						{
							headDigits += (data[headIndex] - 48) * headScale;
							headScale *= 10L;
						}
						else
						{
							success = false;
							return 0d;
						}
					}
					hasPoint = true;
					break;
				}
				success = false;
				return 0d;
			}
		}
		sbyte sign = 1;
		if (data[0] >= 48 && data[0] <= 57)
		{
			if (hasPoint)
			{
				headDigits += (data[0] - 48) * headScale;
			}
			else
			{
				tailDigits += (data[0] - 48) * tailScale;
			}
		}
		else if (data[0] == 45)
		{
			sign = -1;
		}
		else if (data[0] == 46)
		{
			hasPoint = true;
		}
		else if (data[0] != 43)
		{
			success = false;
			return 0d;
		}
		success = true;
		if (!hasPoint)
		{
			return tailDigits * sign;
		}
		return (headDigits + (double)tailDigits / (double)tailScale) * sign;
	}

	/// <summary>
	/// Strict UTF-8 with no byte order mark: invalid bytes throw, and ReadNameText catches the
	/// exception.
	/// </summary>
	private static System.Text.Encoding nameEncoding = new UTF8Encoding(
		false, true);
}
