/*
 * Decodes and encodes link paths stored as text whose first character is a kind code. Text2 turns
 * a kind-1 encoded path into plain text by interpreting control characters between path pieces.
 * ResolvePath does the same relative to a given base folder. EncodePath builds the kind-1 form
 * from a plain path and length-prefixes it with StringCodec; kind 2 and other kinds are returned
 * as text without interpretation.
 */
using System;
using System.IO;
using System.Text;

internal class LinkPathRecord : ReferenceRecord2
{
	public LinkPathRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { } 

	public LinkPathRecord(byte[] inbuffer, uint startOffset, bool unicode) : base(inbuffer, startOffset, unicode) { }

	public LinkPathRecord(byte[] inbuffer, uint startOffset, ushort length) : base(inbuffer, startOffset, length) { } 

	public string Text2 
	{
		get
		{
			StringBuilder value = new StringBuilder();
			// The kind code takes two bytes in Unicode text and one byte otherwise, and path
			// pieces start right after it.
			uint start = IsUnicode ? offset + HeaderSize + 2u : offset + HeaderSize + 1u;
			ushort kind = IsUnicode ? BitConverter.ToUInt16(data, (int)(offset + HeaderSize)) : data[(int)(offset + HeaderSize)];

			switch (kind)
			{
				case 0x01:
					bool afterVolume = false;
					bool skipNext = false;
					// The count leaves out the kind code: CharByteCount - 1 characters for byte
					// text, (CharByteCount - 2) / 2 for Unicode.
					for (int i = 0; i < (IsUnicode ? (CharByteCount - 2) / 2 : CharByteCount - 1); i++)
					{
						int b = IsUnicode ? BitConverter.ToUInt16(data, (int)(start + i * 2)) : data[(int)(start + i)];
						switch (b)
						{
							// Code 1 marks the next character as a volume, written as that
							// character plus a backslash, or as '/' when it is itself a backslash.
							case 0x01:
								afterVolume = true;
								break;
							case 0x02: // relative
							case 0x03: // absolute
								value.Append('\\');
								break;
							case 0x04: // parent folder
								value.Append(Encoding.Default.GetString(new byte[]{0xC9,0xB0,0xC0,0xA6,0xCE,0xC4,0xBC,0xFE,0xBC,0xD0,0x5C}));
								break;
							case 0x05: // URL
								// Code 5 drops the next ordinary character.
								skipNext = true;
								break;
							default:
								string s;
								if (IsUnicode)
									s = SpreadsheetUtils.CodePointToString(b);
								else
								{
									byte[] chars = new byte[1]{(byte)b};
									s = Encoding.Default.GetString(chars, 0, chars.Length);
								}
								
								if (afterVolume)
								{
									if (s == "\\")
										value.Append("/");
									else
										value.Append(s + "\\");

									afterVolume = false;
								}
								else if (skipNext)
									skipNext = false;
								else
									value.Append(s);
								break;
						}
					}
					break;
				case 0x02:
					if (IsUnicode)
						value.Append(Encoding.Unicode.GetString(data, (int)start, (int)CharByteCount - 2));
					else
						value.Append(Encoding.Default.GetString(data, (int)start, (int)CharByteCount - 1));
					break;
				default:
					// Unknown kinds keep the whole text, kind code included.
					if (IsUnicode)
						value.Append(Encoding.Unicode.GetString(data, (int)(offset + HeaderSize), (int)CharByteCount));
					else
						value.Append(Encoding.Default.GetString(data, (int)(offset + HeaderSize), (int)CharByteCount));
					break;
			}
			return value.ToString();
		}
	}

	/// <summary>
	/// Decodes like Text2, with three differences: codes 2 and 3 insert the base path and a
	/// backslash, the first piece written to an empty result gets the base path as a prefix, and
	/// code 4 replaces the result with its parent folder's name.
	/// </summary>
	public string ResolvePath (string path) 
	{
		StringBuilder value = new StringBuilder();
		uint start = IsUnicode ? offset + HeaderSize + 2u : offset + HeaderSize + 1u;
		ushort kind = IsUnicode ? BitConverter.ToUInt16(data, (int)(offset + HeaderSize)) : data[(int)(offset + HeaderSize)];

		switch (kind)
		{
			case 0x01:
				bool afterVolume = false;
				bool skipNext = false;
				for (int i = 0; i < (IsUnicode ? (CharByteCount - 2) / 2 : CharByteCount - 1); i++)
				{
					int b = IsUnicode ? BitConverter.ToUInt16(data, (int)(start + i * 2)) : data[(int)(start + i)];
					switch (b)
					{
						case 0x01:
							afterVolume = true;
							break;
						case 0x02: // relative
						case 0x03: // absolute
							value.Append(path + '\\');
							break;
						case 0x04: // parent folder
							// DirectoryInfo.Parent.Name gives only the parent's name, not its full
							// path.
							if (value.Length > 0)
								value = new StringBuilder(new DirectoryInfo(value.ToString()).Parent.Name);
							else
								value.Append(new DirectoryInfo(path).Parent.Name);
							break;
						case 0x05: // URL
							skipNext = true;
							break;
						default:
							string s;
							if (IsUnicode)
								s = SpreadsheetUtils.CodePointToString(b);
							else
							{
								byte[] chars = new byte[1]{(byte)b};
								s = Encoding.Default.GetString(chars, 0, chars.Length);
							}
							
							if (afterVolume)
							{
								if (s == "\\")
									value.Append("/");
								else
									value.Append(s + "\\");

								afterVolume = false;
							}
							else if (skipNext)
								skipNext = false;
							else if (value.Length > 0)
								value.Append(s);
							else
								value.Append(path + '\\' + s);
							break;
					}
				}
				break;
			case 0x02:
				if (IsUnicode)
					value.Append(Encoding.Unicode.GetString(data, (int)start, (int)CharByteCount - 2));
				else
					value.Append(Encoding.Default.GetString(data, (int)start, (int)CharByteCount - 1));
				break;
			default:
				if (IsUnicode)
					value.Append(Encoding.Unicode.GetString(data, (int)(offset + HeaderSize), (int)CharByteCount));
				else
					value.Append(Encoding.Default.GetString(data, (int)(offset + HeaderSize), (int)CharByteCount));
				break;
		}

		return value.ToString();
	}

	/// <summary>
	/// Example: "C:\a\b.xls" encodes as kind 1, volume code 1, 'C', "a", code 3, "b.xls", then gets
	/// a length prefix.
	/// </summary>
	public static byte[] EncodePath(string path)
	{
		StringBuilder b = new StringBuilder();
		int start = 0;

		b.Append('\x01');

		// An empty path throws at path[0], and a drive path needs at least three characters.
		if (char.IsLetter(path[0]) && path[1] == ':' && path[2] == '\\')
		{
			b.Append('\x01');
			b.Append(path[0]);
			start = 3;
		}
		else if (path[0] == '\\' && path[1] == '\\')
		{
			// UNC paths store the server name after a volume code. If no backslash follows the
			// server name, IndexOf returns -1 and Substring throws.
			b.Append('\x01');
			start = path.IndexOf('\\', 2);
			b.Append(path.Substring(2, start - 2));
		}
		else if (path[0] == '\\' || path[0] == '/')
		{
			b.Append('\x02');
			start = 1;
		}

		// All backslashes become code 3 before forward slashes are checked, so forward slashes are
		// split only in the text after the last backslash.
		int i = path.IndexOf('\\', start);
		while (i != -1)
		{
			b.Append(path.Substring(start, i - start));
			b.Append('\x03');
			start = i + 1;
			i = path.IndexOf('\\', start);
		}

		i = path.IndexOf('/', start);
		while (i != -1)
		{
			b.Append(path.Substring(start, i - start));
			b.Append('\x03');
			start = i + 1;
			i = path.IndexOf('/', start);
		}

		b.Append(path.Substring(start));

		return StringCodec.EncodeLengthPrefixed(b.ToString());
	}
}
