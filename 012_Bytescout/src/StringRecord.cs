/*
 * Parses a string structure at an offset in a byte array. The layout is an optional character
 * count, a flags byte, optional run-count and extra-size fields, the text, then run pairs and
 * extra bytes. sizeMode fixes the count width (2 bytes, 1 byte, or none with the count passed in),
 * and so where every later field lies. Each property recomputes its position from the flags on
 * every call, and Runs refills the shared entries builder each time it is read.
 */
using System;
using System.Text;

internal class StringRecord
{
	[Flags]
	public enum RecordFlags : byte
	{
		Bit0 = 0x1,
		Bit2 = 0x4,
		Bit3 = 0x8
	}

	protected byte[] data;

	protected uint offset;

	protected ushort charCount;

	/// <summary>
	/// Width of the count field before the flags byte: 2, 1 or 0 bytes.
	/// </summary>
	protected byte sizeMode = 2;

	internal PairListBuilder entries = new PairListBuilder();

	/// <summary>
	/// Reads a 2-byte count at offset, so at least two bytes must be there even when a later
	/// constructor replaces the count.
	/// </summary>
	public StringRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
		charCount = BitConverter.ToUInt16(this.data, (int)offset);
	}

	public StringRecord(byte[] data, uint offset, bool isFormat32)
		: this(data, offset)
	{
		sizeMode = (byte)(isFormat32 ? 2u : 1u);
		if (!isFormat32)
		{
			charCount = this.data[this.offset];
		}
		else
		{
			charCount = BitConverter.ToUInt16(this.data, (int)this.offset);
		}
	}

	/// <summary>
	/// For data with no count field: the flags byte sits at offset itself, and cch supplies the
	/// length.
	/// </summary>
	public StringRecord(byte[] data, uint offset, ushort cch)
		: this(data, offset)
	{
		sizeMode = 0;
		charCount = cch;
	}

	public ushort CharCount
	{
		get
		{
			return charCount;
		}
	}

	public RecordFlags Flags
	{
		get
		{
			return (RecordFlags)(sizeMode switch
			{
				0 => Buffer.GetByte(data, (int)offset), 
				1 => Buffer.GetByte(data, checked((int)offset + 1)), 
				_ => Buffer.GetByte(data, checked((int)offset + 2)), 
			});
		}
	}

	public bool HasFarEastSize
	{
		get
		{
			return (Flags & RecordFlags.Bit2) == RecordFlags.Bit2;
		}
	}

	public bool HasRichRuns
	{
		get
		{
			return (Flags & RecordFlags.Bit3) == RecordFlags.Bit3;
		}
	}

	public bool IsUnicode
	{
		get
		{
			return (Flags & RecordFlags.Bit0) == RecordFlags.Bit0;
		}
	}

	public uint ByteCount
	{
		get
		{
			return (uint)(charCount * (IsUnicode ? 2 : 1));
		}
	}

	public ushort RunCount
	{
		get
		{
			switch (sizeMode)
			{
			case 0:
				if (!HasRichRuns)
				{
					return 0;
				}
				return BitConverter.ToUInt16(data, (int)offset + 1);
			case 1:
				if (!HasRichRuns)
				{
					return 0;
				}
				return BitConverter.ToUInt16(data, (int)offset + 2);
			default:
				if (!HasRichRuns)
				{
					return 0;
				}
				return BitConverter.ToUInt16(data, (int)offset + 3);
			}
		}
	}

	public uint PhoneticSize
	{
		get
		{
			switch (sizeMode)
			{
			case 0:
				if (!HasFarEastSize)
				{
					return 0u;
				}
				return BitConverter.ToUInt16(data, (int)offset + (HasRichRuns ? 3 : 1));
			case 1:
				if (!HasFarEastSize)
				{
					return 0u;
				}
				return BitConverter.ToUInt16(data, (int)offset + (HasRichRuns ? 4 : 2));
			default:
				if (!HasFarEastSize)
				{
					return 0u;
				}
				return BitConverter.ToUInt16(data, (int)offset + (HasRichRuns ? 5 : 3));
			}
		}
	}

	public uint TextOffset
	{
		get
		{
			int runSize = HasRichRuns ? 2 : 0;
			int farEastSize = HasFarEastSize ? 4 : 0;
			switch (sizeMode)
			{
			case 0:
				return (uint)(runSize + farEastSize + 1);
			case 1:
				return (uint)(runSize + farEastSize + 2);
			default:
				return (uint)(runSize + farEastSize + 3);
			}
		}
	}

	public uint ExtraSize
	{
		get
		{
			return (uint)((HasRichRuns ? 4 * RunCount : 0) + (HasFarEastSize ? (int)PhoneticSize : 0));
		}
	}

	/// <summary>
	/// Example: sizeMode 2, the Unicode flag set, 3 characters and no runs or extra data give 3 +
	/// 3*2 = 9 bytes.
	/// </summary>
	public uint TotalSize
	{
		get
		{
			int size = HasRichRuns ? 2 + RunCount * 4 : 0;
			size += HasFarEastSize ? 4 + (int)PhoneticSize : 0;
			uint total = (uint)size;
			switch (sizeMode)
			{
			case 0:
				total++;
				break;
			case 1:
				total += 2u;
				break;
			default:
				total += 3u;
				break;
			}
			if (!IsUnicode)
			{
				return total + charCount;
			}
			return total + charCount * 2u;
		}
	}

	public string Text
	{
		get
		{
			if (IsUnicode)
			{
				return Encoding.Unicode.GetString(data, (int)(offset + TextOffset), (int)ByteCount);
			}
			// Single-byte text is widened by pairing each byte with a zero high byte and decoding
			// the result as UTF-16, so byte 0x41 becomes 'A'.
			byte[] array = new byte[ByteCount * 2u];
			for (int i = 0; i < ByteCount; i++)
			{
				array[i * 2] = data[offset + TextOffset + i];
				array[i * 2 + 1] = 0;
			}
			return Encoding.Unicode.GetString(array, 0, array.Length);
		}
	}

	public WordPair[] Runs
	{
		get
		{
			entries.Clear();
			if (HasRichRuns)
			{
				// The start is offset, plus 4 when the extra-size field is present, plus the
				// header width including the 2-byte run count, plus the text bytes. Each run then
				// takes 4 bytes.
				uint position = (uint)((int)offset + (HasFarEastSize ? 4 : 0));
				switch (sizeMode)
				{
				case 0:
					position += 3u;
					break;
				case 1:
					position += 4u;
					break;
				default:
					position += 5u;
					break;
				}
				position += IsUnicode ? charCount * 2u : charCount;
				for (int i = 0; i < RunCount; i++)
				{
					ushort first = BitConverter.ToUInt16(data, (int)position + i * 4);
					ushort second = BitConverter.ToUInt16(data, (int)position + i * 4 + 2);
					// Second values above 4 are stored one lower; values of 4 and below are kept
					// as read.
					if (second > 4)
					{
						second--;
					}
					entries.Add(new WordPair(first, second));
				}
			}
			return entries.ToArray();
		}
	}
}
