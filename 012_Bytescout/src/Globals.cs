/*
 * Wraps byte buffers of binary records and reads their fields through the base class readers;
 * every record built here starts with a 16-bit type id and a 16-bit payload length.
 * CellTableRecord walks a block of variable-length strings. Where a string runs past the end of
 * its block, it stitches the string together from the continuation fragments registered with
 * AddPendingUpdate, and it keeps the parsed texts and their StringRecord objects in two parallel
 * lists. SheetRecord sorts a record into Link, AddIn, Internal or External from its first two
 * 16-bit values, and can build such records from a path, sheet names or a formula character
 * sequence. It serializes itself followed by its attached format and extra records. Continuations
 * must be registered before Decompress, and Decompress must run before GetString or GetRowAt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

internal class SharedStringRecord2 : BiffRecord2
{
	internal SharedStringRecord2(byte[] data)
		: this(data, 0)
	{
	}

	internal SharedStringRecord2(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			// The index is the first 16-bit value of the payload.
			return base.ReadUInt16(0);
		}
	}

	public static byte[] BuildRecord(ushort index)
	{
		int size = 2;
		// Six bytes in all: a 4-byte header holding id and payload length, then the 2-byte index.
		byte[] result = new byte[size + 4];

		BitConverter.GetBytes((ushort)0x1065).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(result, 2);
		BitConverter.GetBytes(index).CopyTo(result, 4);

		return result;
	}
}
internal class CellTableRecord : BiffRecord2
{
	/// <summary>
	/// Decoded texts in record order; Decompress creates this list, so it is null until Decompress
	/// runs.
	/// </summary>
	private StringList strings;
	private uint continuationSize;
	/// <summary>
	/// Start offsets of continuation fragments, in the order they were added. Decompress treats
	/// index 0 as the first block after the main one.
	/// </summary>
	private IntList continuations = new IntList();
	/// <summary>
	/// Parallel to strings: entry i is the parsed record whose text is strings[i].
	/// </summary>
	private RowTable rows;

	internal CellTableRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	internal CellTableRecord(byte[] data)
		: this(data, 0)
	{
	}

	public uint StringCount
	{
		get
		{
			return base.ReadUInt32(0);
		}
	}

	public uint RowCount
	{
		get
		{
			return base.ReadUInt32(4);
		}
	}

	public void Decompress()
	{
		// Caps the initial capacity by the buffer size, so a huge stated count cannot force a huge
		// allocation. For example, StringCount 1000 with a 300-byte buffer gives 100.
		int capacity = (int)Math.Min(this.StringCount, (uint)(Data.Length / 3));
		this.strings = new StringList(capacity);
		this.rows = new RowTable(capacity);
		// The first string starts eight bytes past Offset, just after the two 32-bit counts.
		uint position = (uint)(Offset + 8);
		uint blockEnd = (uint)(Offset + DataSize);
		// -1 means the walk is still in the main block; 0 and up index into continuations.
		int fragmentIndex = -1;
		for (int i = 0; i < RowCount && fragmentIndex < this.continuations.Count; i++)
		{
			StringRecord record = new StringRecord(Data, position);
			uint totalSize = record.TotalSize;
			uint textOffset = record.TextOffset;
			uint extraSize = record.ExtraSize;
			uint length = record.CharCount;
			// The string crosses the current block end, so its pieces must be copied out of the
			// following fragments.
			if (position + totalSize > blockEnd)
			{
				// Fragment found
				if (totalSize > 2L * Data.Length)
				{
					throw new Exception("Invalid shared string record size");
				}
				fragmentIndex++;
				// Twice totalSize leaves room for single-byte text that gets widened to two bytes
				// while merging.
				byte[] consolidated = new byte[totalSize * 2];
				uint pos = 0;
				System.Buffer.BlockCopy(Data, (int)position, consolidated, (int)pos, (int)(blockEnd - position));
				pos += blockEnd - position;
				int charCount;
				if (record.IsUnicode)
				{
					// Characters still missing after the first piece; Unicode text uses two bytes
					// per character. For example, length 10, single-byte, textOffset 3 and 7 bytes
					// left in the block gives 4 characters copied and charCount 6.
					charCount = (int)(length - ((blockEnd - position - textOffset) / 2));
				}
				else
				{
					charCount = (int)(length - (blockEnd - position - textOffset));
				}
				// Bytes of the whole record that lie beyond the current block end.
				int remainingCount = (int)(position + totalSize - blockEnd);
				uint fr, fragLength;
				byte fragOptFlags;
				do
				{
					fr = continuations[fragmentIndex];
					// Each continuation has a 4-byte header whose bytes 2 and 3 hold the payload
					// length.
					fragLength = System.BitConverter.ToUInt16(this.Data, (int)fr + 2);
					// While text is still pending, the first payload byte is a flag for the
					// fragment's character width. Only the values 0 and 1 get their own branches
					// below.
					fragOptFlags = System.Buffer.GetByte(Data, (int)fr + 4);
					// The text is complete, so only trailing extra data remains; that data is
					// copied raw from fr + 4 with no flag byte.
					if (charCount <= 0)
					{
						if (remainingCount > fragLength)
						{
							System.Buffer.BlockCopy(Data, (int)fr + 4,
								consolidated, (int)pos, (int)fragLength);
							pos += fragLength;
							position = fr + 4 + fragLength;
							remainingCount -= (int)fragLength;
							fragmentIndex++;
						}
						else
						{
							System.Buffer.BlockCopy(Data, (int)fr + 4,
								consolidated, (int)pos, remainingCount);
							pos += (uint)remainingCount;
							// Just align continuation pointer
							position = (uint)((fr + 4) + remainingCount);
							remainingCount = 0;
						}
					}
					else
					{
						// Reading next character portion
						if (fragOptFlags == 0 && record.IsUnicode)
						{
							// Read as unicode
							if (charCount > fragLength)
							{
								{
									string str = System.Text.Encoding.Default.GetString(
										Data, (int)fr + 5, (int)fragLength - 1);
									byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int) pos, bytes.Length);
									pos += (uint)bytes.Length;
								}

								position = fr + 4 + fragLength;
								// One byte of the fragment is the flag, so fragLength - 1
								// characters were taken. For example, charCount 300 with
								// fragLength 201 leaves 100.
								charCount -= (int)fragLength - 1;
								fragmentIndex++;
							}
							else if (charCount + extraSize > fragLength)
							{
								// Reading characters
								{
									string str = System.Text.Encoding.Default.GetString(
										Data, (int) fr + 5, charCount);
									byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int)pos, bytes.Length);
									System.Buffer.BlockCopy(Data, (int) (fr + 5 + charCount),
										consolidated, (int)(pos + bytes.Length),
										(int) (fragLength - charCount - 1));
									pos += (uint)(bytes.Length + fragLength - charCount - 1);
								}

								position = fr + 4 + fragLength;
								// Text ends in this fragment but the extra data spills on. For
								// example, charCount 50, extraSize 100 and fragLength 101 give 50
								// text bytes plus 50 extra bytes copied, so remainingCount becomes
								// 50.
								remainingCount = (int) (charCount + extraSize - (fragLength - 1));
								charCount = 0;
								fragmentIndex++;
							}
							else
							{
								// Reading characters
								{
									string str = System.Text.Encoding.Default.GetString(
										Data, (int) fr + 5, charCount);
									byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int) pos, bytes.Length);
									System.Buffer.BlockCopy(Data, (int) (fr + 5 + charCount),
										consolidated, (int) (pos + bytes.Length),
										(int) extraSize);
									pos += (uint) (bytes.Length + extraSize);
								}

								position = (uint)((fr + 5) + charCount + extraSize);
								remainingCount = 0;
								charCount = 0;
							}
						}
						else if (fragOptFlags == 1 && !record.IsUnicode)
						{
							if (charCount * 2 > fragLength)
							{
								{
									string str = System.Text.Encoding.Unicode.GetString(
										Data, (int)fr + 5, (int)fragLength - 1);
									byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int)pos, bytes.Length);
									pos += (uint)(bytes.Length);
								}

								position = fr + 4 + fragLength;
								charCount -= ((int)fragLength) / 2;
								fragmentIndex++;
							}
							else if (charCount * 2 + extraSize > fragLength)
							{
								{
									string str = System.Text.Encoding.Unicode.GetString(
										Data, (int)fr + 5, charCount * 2);
									byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int)pos, bytes.Length);
									System.Buffer.BlockCopy(Data, (int)(fr + 5 + charCount * 2),
										consolidated, (int)(pos + bytes.Length),
										(int)(fragLength - charCount * 2 - 1));
									pos += (uint)(bytes.Length + fragLength - charCount * 2 - 1);
								}

								position = fr + 4 + fragLength;
								remainingCount = (int)(charCount * 2 + extraSize - (fragLength - 1));
								charCount = 0;
								fragmentIndex++;
							}
							else
							{
								{
									string str = System.Text.Encoding.Unicode.GetString(
										Data, (int)fr + 5, charCount * 2);
									byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
									System.Buffer.BlockCopy(bytes, 0,
										consolidated, (int)pos, bytes.Length);
									System.Buffer.BlockCopy(Data, (int)(fr + 5 + charCount * 2),
										consolidated, (int)(pos + bytes.Length),
										(int)extraSize);
									pos += (uint)(bytes.Length + extraSize);
								}

								position = (uint)((fr + 5) + charCount * 2 + extraSize);
								remainingCount = 0;
								charCount = 0;
							}
						}
						else
						{
							// Same width on both sides, so bytes are copied directly; factor turns
							// character counts into byte counts.
							int factor = record.IsUnicode ? 2 : 1;
							// Same char size, we can just copy
							if (charCount * factor > fragLength)
							{
								System.Buffer.BlockCopy(Data, (int)fr + 5,
									consolidated, (int)pos, (int)(fragLength - 1));
								pos += fragLength - 1;

								position = fr + 4 + fragLength;
								charCount -= ((int)(fragLength - 1)) / factor;
								fragmentIndex++;
							}
							else if (charCount * factor + extraSize > fragLength)
							{
								// Copying characters
								System.Buffer.BlockCopy(Data, (int)fr + 5,
									consolidated, (int)pos, charCount * factor);
								pos += (uint)(charCount * factor);
								System.Buffer.BlockCopy(Data, (int)(fr + 5 + charCount * factor),
									consolidated, (int)pos,
									(int)(fragLength - charCount * factor - 1));
								pos += (uint)(fragLength - charCount * factor - 1);

								position = fr + 4 + fragLength;
								remainingCount = (int)(charCount * factor + extraSize - (fragLength - 1));
								charCount = 0;
								fragmentIndex++;
							}
							else
							{
								// Copying characters
								System.Buffer.BlockCopy(Data, (int)fr + 5,
									consolidated, (int) pos, charCount * factor);
								System.Buffer.BlockCopy(Data, (int)(fr + 5 + charCount * factor),
									consolidated, (int)(pos + charCount * factor), (int) extraSize);
								pos += (uint) (charCount * factor + extraSize);

								position = (uint)((fr + 5) + charCount * factor + extraSize);
								if (fragmentIndex + 1 < continuations.Count && position == continuations[fragmentIndex + 1])
								{
									// Going to next fragment
									position += 4;
									fragmentIndex++;
									if (fragmentIndex < continuations.Count)
									{
										fr = continuations[fragmentIndex];
										fragLength = System.BitConverter.ToUInt16(Data, (int)fr + 2);
									}
								}
								remainingCount = 0;
								charCount = 0;
							}
						}
					}
				}
				while (charCount > 0 || remainingCount > 0);
				// The merged buffer is parsed again as one contiguous record.
				record = new StringRecord(consolidated, 0);
				// Later strings continue inside the last fragment that was read.
				blockEnd = fr + 4 + fragLength;
			}
			else
			{
				position += totalSize;
				// Ending exactly on the block boundary means the next string starts after the next
				// fragment's 4-byte header.
				if (position == blockEnd)
				{
					position += 4;
					fragmentIndex++;
					if (fragmentIndex < continuations.Count)
					{
						blockEnd = continuations[fragmentIndex] + 4 + System.BitConverter.ToUInt16(Data, (int)continuations[fragmentIndex] + 2);
					}
				}
			}
			// Both lists grow together, so one index serves both.
			strings.Add(record.Text);
			rows.Add(record);
		}
	}

	public string GetString(uint index)
	{
		if (index < this.strings.Count2)
		{
			return this.strings[(int)index];
		}
		// An index past the end does not throw; it returns a message built from
		// StringDecoder.Decode with the index appended.
		return string.Concat(StringDecoder.Decode(XorHelper.XorString("SST string not found (index ", 60731), 59495), index);
	}

	public StringRecord GetRowAt(uint index)
	{
		// The bound comes from strings, which is valid because rows has the same count.
		if (index < this.strings.Count2)
		{
			return this.rows[(int)index];
		}
		return null;
	}

	public void AddPendingUpdate(PlaceholderRecord update)
	{
		// Decompress visits fragments in the order they were added, so calls must follow their
		// order in the buffer.
		this.continuations.Add((uint)update.RecordStart);
		this.continuationSize += (uint)update.RecordSize;
	}
}
internal class RowInfoRecord : BiffRecord2
{
	internal RowInfoRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal RowInfoRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			return base.ReadUInt16(0);
		}
	}
}
internal class SheetRecord : BiffRecord2
{
	private const ushort InternalMarker = 0x401;
	private const ushort AddInMarker = 14849;
	/// <summary>
	/// Count read from or written to the first 16-bit payload value.
	/// </summary>
	private ushort sheetCount;
	/// <summary>
	/// Second 16-bit value, which decides the kind together with sheetCount.
	/// </summary>
	private ushort marker;
	/// <summary>
	/// Set only by the byte-array constructor's External path; Text prefers it over RawText.
	/// </summary>
	private string fileName;
	private OptionFlags kind;
	/// <summary>
	/// Sheet names; filled only for External records.
	/// </summary>
	private StringList names;
	internal FormatTable2 formats = new FormatTable2();
	internal ExtraRecordMap extras = new ExtraRecordMap();

	internal SheetRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal SheetRecord(byte[] data, uint offset)
		: base(data, offset)
	{
		this.sheetCount = this.ReadUInt16(0);
		this.marker = this.ReadUInt16(2);
		// A count of 0 means Link whatever the marker is, and 1 with 14849 means AddIn. For other
		// counts, 1025 means Internal and returns early, leaving names null.
		if (this.sheetCount == 0)
		{
			this.kind = OptionFlags.Link;
		}
		else if (this.sheetCount == 1 && this.marker == 14849)
		{
			this.kind = OptionFlags.AddIn;
		}
		else
		{
			if (this.marker == 1025)
			{
				this.kind = OptionFlags.Internal;
				return;
			}
			// Any other marker outside 1 to 255 is rejected. Inside that range it is read as the
			// character count of the file name that follows.
			if ((this.marker <= 0) || (this.marker >= 0x100))
			{
				throw new Exception(StringDecoder.Decode(XorHelper.XorString("Unknown SST type: ", 58753), 62860));
			}
			this.kind = OptionFlags.External;
			this.names = new StringList();
			int position = base.DataOffset + 4;
			this.fileName = StringCodec.ReadCharacters(this.Data, position, this.marker);
			// Bit 0 of the flag byte before the name marks two-byte characters. The step is the
			// text length plus the one flag byte.
			position += ((this.Data[position] & 1) == 1) ? ((this.fileName.Length * 2) + 1) : (this.fileName.Length + 1);
			for (int i = 0; i < this.sheetCount; i++)
			{
				this.names.Add(StringCodec.ReadLongString(this.Data, position));
				// Long strings here have a 3-byte header: a 16-bit length, then a flag byte at +2.
				position += ((this.Data[position + 2] & 1) == 1) ? ((this.names[i].Length * 2) + 3) : (this.names[i].Length + 3);
			}
		}
	}

	internal SheetRecord(ushort sheetCount)
	{
		// Eight bytes: a 4-byte header followed by the count and the 1025 marker, which Parse
		// would also classify as Internal.
		this.Data = new byte[8];
		BitConverter.GetBytes((ushort)RecordType.SupBook).CopyTo(this.Data, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(this.Data, 2);
		this.sheetCount = sheetCount;
		BitConverter.GetBytes(sheetCount).CopyTo(this.Data, 4);
		this.marker = 0x401;
		BitConverter.GetBytes(this.marker).CopyTo(this.Data, 6);
		this.kind = OptionFlags.Internal;
	}

	internal SheetRecord(OptionFlags type)
	{
		// Only AddIn can be built this way; other kinds throw.
		if (type != OptionFlags.AddIn)
		{
			throw new Exception(StringDecoder.Decode(XorHelper.XorString("Unknown SstType for creation: ", 58599), 61879));
		}
		this.Data = new byte[8];
		BitConverter.GetBytes((ushort)RecordType.SupBook).CopyTo(this.Data, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(this.Data, 2);
		this.sheetCount = 1;
		BitConverter.GetBytes(this.sheetCount).CopyTo(this.Data, 4);
		this.marker = 14849;
		BitConverter.GetBytes(this.marker).CopyTo(this.Data, 6);
		this.kind = OptionFlags.AddIn;
	}

	internal SheetRecord(string path, Bytescout.Spreadsheet.Workbook workbook)
	{
		ByteWriter writer = new ByteWriter();
		writer.AddRange(BitConverter.GetBytes((ushort)workbook.Worksheets.Count));
		writer.AddRange(PathDecoder.EncodePath(path));
		for (int i = 0; i < workbook.Worksheets.Count; i++)
		{
			writer.AddRange(StringCodec.EncodeLongString(workbook.Worksheets[i].Name));
		}
		// The two inserts at position 0 run in reverse, so the final layout is id 430, payload
		// length, count, path, then names.
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)430));
		this.Data = writer.ToArray();
		this.Parse();
	}

	internal SheetRecord(string path, StringList sheetNames)
	{
		// The field initializers already create these; assigning them again yields fresh empty
		// collections.
		this.formats = new FormatTable2();
		this.extras = new ExtraRecordMap();
		ByteWriter writer = new ByteWriter();
		writer.AddRange(BitConverter.GetBytes((ushort)sheetNames.Count2));
		writer.AddRange(PathDecoder.EncodePath(path));
		for (int i = 0; i < sheetNames.Count2; i++)
		{
			writer.AddRange(StringCodec.EncodeLongString(sheetNames[i]));
		}
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)430));
		this.Data = writer.ToArray();
		this.Parse();
	}

	internal SheetRecord(string path)
	{
		ByteWriter writer = new ByteWriter();
		// A zero count makes Parse classify the record as Link.
		writer.AddRange(BitConverter.GetBytes((ushort)0));
		writer.AddRange(PathDecoder.EncodePath(path));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)430));
		this.Data = writer.ToArray();
		this.Parse();
	}

	internal SheetRecord(char[] value, Bytescout.Spreadsheet.Workbook workbook, Bytescout.Spreadsheet.Worksheet worksheet)
	{
		ByteWriter writer = new ByteWriter();
		// A single character selects a kind: 0, 2 or 4 give Internal, ':' gives AddIn, and
		// anything else throws.
		if (value.Length == 1)
		{
			switch (value[0])
			{
				case '\x0000':
				case '\x0002':
				case '\x0004':
					this.kind = OptionFlags.Internal;
					ushort sheets = 0;
					// The sheet count comes from the worksheet's parent workbook first, then from
					// workbook; with both null it is 0.
					if (worksheet != null)
					{
						sheets = (ushort)worksheet.parentWorkbook.Worksheets.Count;
					}
					else if (workbook != null)
					{
						sheets = (ushort)workbook.Worksheets.Count;
					}
					writer.AddRange(BitConverter.GetBytes(sheets));
					writer.AddRange(BitConverter.GetBytes((ushort)1025));
					break;

				case ':':
					this.kind = OptionFlags.AddIn;
					writer.AddRange(BitConverter.GetBytes((ushort)1));
					writer.AddRange(BitConverter.GetBytes((ushort)14849));
					break;

				default:
					throw new Exception(StringDecoder.Decode(XorHelper.XorString("Unknown formula constant ID: ", 61180), 57743));
			}
		}
		else
		{
			// A '\x0003' after the first position, with no leading '\x0001', makes a Link. Its
			// whole text is stored as one long string.
			if ((value[0] != '\x0001') && (Array.IndexOf<char>(value, '\x0003') > 0))
			{
				this.kind = OptionFlags.Link;
				writer.AddRange(BitConverter.GetBytes((ushort)0));
				writer.AddRange(StringCodec.EncodeLongString(new string(value)));
			}
			else if (value[0] != '\x0003')
			{
				this.kind = OptionFlags.Internal;
				ushort sheetCount = 0;
				if (worksheet != null)
				{
					sheetCount = (ushort)worksheet.parentWorkbook.Worksheets.Count;
				}
				else if (workbook != null)
				{
					sheetCount = (ushort)workbook.Worksheets.Count;
				}
				writer.AddRange(BitConverter.GetBytes(sheetCount));
				writer.AddRange(BitConverter.GetBytes((ushort)1025));
			}
			else
			{
				// Reached only when the sequence starts with '\x0003' and has no later '\x0003'.
				// The text is split at the first ']': the prefix is one string, and the rest from
				// ']' on is a second string.
				StringBuilder builder = new StringBuilder(value.Length);
				for (int k = 0; k < value.Length; k++)
				{
					if (value[k] == ']')
					{
						break;
					}
					builder.Append(value[k]);
				}
				writer.AddRange(StringCodec.EncodeLongString(builder.ToString()));
				// A shorter prefix means ']' was found. For example, "\x03abc]Sheet" gives count 1
				// with "\x03abc" and "]Sheet".
				if (builder.Length < value.Length)
				{
					writer.InsertRange(0, BitConverter.GetBytes((ushort)1));
					StringBuilder builder2 = new StringBuilder();
					for (int m = builder.Length; m < value.Length; m++)
					{
						builder2.Append(value[m]);
					}
					writer.AddRange(StringCodec.EncodeLongString(builder2.ToString()));
				}
				else
				{
					writer.InsertRange(0, BitConverter.GetBytes((ushort)0));
				}
			}
		}
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)430));
		this.Data = writer.ToArray();
		this.Parse();
	}

	/// <summary>
	/// Rederives kind from a built buffer. Unlike the byte-array constructor, marker 1025 means
	/// Internal for any nonzero count, and no marker range is checked.
	/// </summary>
	internal void Parse()
	{
		ushort count = this.ReadUInt16(0);
		ushort tag = this.ReadUInt16(2);
		if (count == 0)
		{
			this.kind = OptionFlags.Link;
		}
		else if (count == 1 && tag == 14849)
		{
			this.kind = OptionFlags.AddIn;
		}
		else if (tag == 1025)
		{
			this.kind = OptionFlags.Internal;
		}
		else
		{
			this.kind = OptionFlags.External;
			this.names = new StringList();
			int position = base.DataOffset + 2;
			// Skips the string at the start of the payload, reading its length and flag the same
			// way as the loop below.
			position += ((this.Data[position + 2] & 1) == 1) ? ((BitConverter.ToUInt16(this.Data, position) * 2) + 3) : (BitConverter.ToUInt16(this.Data, position) + 3);
			for (int i = 0; i < this.NameCount; i++)
			{
				this.names.Add(StringCodec.ReadLongString(this.Data, position));
				position += ((this.Data[position + 2] & 1) == 1) ? ((this.names[i].Length * 2) + 3) : (this.names[i].Length + 3);
			}
		}
	}

	public OptionFlags Kind
	{
		get
		{
			return this.kind;
		}
	}

	internal string Value
	{
		get
		{
			string text = this.RawText;
			if (this.kind == OptionFlags.Link)
			{
				// Link text keeps only what follows the first '\x0003'; if there is none, the
				// whole text is returned.
				int iStrStart = text.IndexOf('\x0003');
				if (iStrStart > -1)
				{
					return text.Substring(iStrStart + 1);
				}
			}
			return text;
		}
	}
	public string RawText
	{
		get
		{
			if ((this.kind == OptionFlags.External) || (this.kind == OptionFlags.Link))
			{
				// Only External and Link records carry a path to decode; other kinds yield an
				// empty string.
				PathDecoder decoder = new PathDecoder(this.Data, (uint)(Offset + 2));
				return decoder.DecodedName;
			}
			return "";
		}
	}

	public string FindName(string name)
	{
		if ((this.kind == OptionFlags.External) || (this.kind == OptionFlags.Link))
		{
			PathDecoder decoder = new PathDecoder(this.Data, (uint)(Offset + 2));
			return decoder.DecodeRelative(name);
		}
		return "";
	}

	public string Text
	{
		get
		{
			if ((this.kind == OptionFlags.External) || (this.kind == OptionFlags.Link))
			{
				if (this.fileName != null)
				{
					return this.fileName;
				}
				return this.RawText;
			}
			// Internal and AddIn records have no file name, so null is returned rather than an
			// empty string.
			return null;
		}
	}
	public ushort NameCount
	{
		get
		{
			if ((this.kind == OptionFlags.External) || (this.kind == OptionFlags.Internal))
			{
				return this.ReadUInt16(0);
			}
			return 0;
		}
		// Writes straight into the buffer; for Link and AddIn kinds the write is silently skipped.
		set
		{
			if ((this.kind == OptionFlags.External) || (this.kind == OptionFlags.Internal))
			{
				this.WriteUInt16(value, 0);
			}
		}
	}
	public string GetName(int index)
	{
		if (this.kind == OptionFlags.External)
		{
			return this.names[index];
		}
		return "";
	}

	public void AddName(string name)
	{
		if (this.kind == OptionFlags.External)
		{
			if (this.names == null)
			{
				this.names = new StringList();
			}
			this.names.Add(name);
			// Keeps the stored count in step with names by rewriting the first payload value.
			this.NameCount += 1;
		}
	}

	public void AddFormat(ObjectRecord format)
	{
		this.formats.Add(format);
	}

	public ObjectRecord GetFormat(ushort index)
	{
		// Out-of-range indexes return null rather than throwing.
		if (index < this.formats.Count)
		{
			return this.formats[index];
		}
		return null;
	}

	public void AddStyle(ListHeaderRecord header)
	{
		// Entries are keyed by Offset2; a header whose key is already present is ignored, so the
		// first one wins.
		if (!this.extras.ContainsKey(header.Offset2))
		{
			this.extras.Add(header.Offset2, new RecordList(header));
		}
	}

	public void AddFragment(CellBlockRecord fragment)
	{
		// Appends to the entry at the highest index, so at least one AddStyle must come first.
		this.extras.GetByIndex(this.extras.Count - 1).AddEntry(fragment);
	}

	internal byte[] ToBytes()
	{
		ByteWriter writer = new ByteWriter();
		// Output order is this record, then each format record, then each extra entry in index
		// order.
		writer.AddRange(this.GetData());
		for (int i = 0; i < this.formats.Count; i++)
		{
			writer.AddRange(this.formats[i].GetData());
		}
		for (int j = 0; j < this.extras.Count; j++)
		{
			writer.AddRange(this.extras.GetByIndex(j).Serialize());
		}
		return writer.ToArray();
	}
}
