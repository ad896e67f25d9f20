/*
 * Wraps one record inside a shared byte buffer: a 2-byte type field and a 2-byte payload size,
 * read with BitConverter, followed by the payload. Create reads the type at a given index and
 * picks a subclass for it, falling back to this class for unlisted codes. Offset marks the first
 * payload byte, so the header fields sit at Offset-4 and Offset-2, and every Read or Write index
 * counts from the payload start. The buffer is held by reference, so writes change the caller's
 * array, while GetData copies the record out.
 */
using System;
using System.Text;

internal class BiffRecord2
{
	/// <summary>
	/// The whole buffer, held by reference; the record covers only RecordSize bytes starting at
	/// RecordStart.
	/// </summary>
	protected byte[] Data;

	protected int Offset;

	/// <summary>
	/// Leaves Data unset and places the payload as for a record at index 0; reads fail until Data
	/// is assigned.
	/// </summary>
	protected BiffRecord2()
	{
		Offset = 4;
	}

	protected BiffRecord2(byte[] data)
		: this(data, 0u)
	{
	}

	/// <summary>
	/// First checks that a 4-byte header exists. Then, once Offset lets DataSize be read, it checks
	/// that the whole record fits. The first test subtracts as long, so an index past the array end
	/// also throws.
	/// </summary>
	public BiffRecord2(byte[] data, uint data_index)
	{
		if (data.Length - data_index < 4L)
		{
			throw new DataFormatError("Word data array size is less than 4 (7C405D6C69FCF74F)");
		}
		Data = data;
		// checked rejects an index above int.MaxValue with OverflowException.
		Offset = 4 + checked((int)data_index);
		// Example: data_index 10 and a size field of 6 give RecordSize 10, so data must hold at
		// least 20 bytes.
		if ((uint)data.Length >= checked(data_index + RecordSize))
		{
			return;
		}
		throw new DataFormatError("Word data array size is too small (7C405D6C69FCF74F)");
	}

	/// <summary>
	/// Several codes share a class. The type is read before any length check, so fewer than two
	/// bytes at data_index make BitConverter throw.
	/// </summary>
	public static BiffRecord2 Create(byte[] data, uint data_index)
	{
		ushort type = BitConverter.ToUInt16(data, (int)data_index);
		return type switch
		{
			10 => new PassthroughRecord(data, data_index), 
			34 => new FlagRecord2(data, data_index), 
			36 => new PrefixedByteRecord(data, data_index), 
			4 => new OutlineRowRecord(data, data_index), 
			6 => new FormulaRecord(data, data_index), 
			29 => new SelectionRecord(data, data_index), 
			24 => new DefinedNameRecord(data, data_index), 
			35 => new ObjectRecord(data, data_index), 
			23 => new IndexTable(data, data_index), 
			47 => new EncryptionInfo(data, data_index), 
			18 => new ToggleRecord(data, data_index), 
			25 => new ToggleRecord(data, data_index), 
			19 => new IndexRecord2(data, data_index), 
			38 => new NumericRecord(data, data_index), 
			39 => new NumericRecord(data, data_index), 
			40 => new NumericRecord(data, data_index), 
			41 => new NumericRecord(data, data_index), 
			28 => new DocumentInfoRecord(data, data_index), 
			27 => new PageBreaksRecord(data, data_index), 
			26 => new PageBreaksRecord2(data, data_index), 
			20 => new ExternalStringRecord(data, data_index), 
			21 => new ExternalStringRecord(data, data_index), 
			60 => new PlaceholderRecord(data, data_index), 
			61 => new SheetPropertiesRecord(data, data_index), 
			65 => new PaneRecord(data, data_index), 
			77 => new TextRecord2(data, data_index), 
			85 => new IdRecord(data, data_index), 
			125 => new RangeRecord(data, data_index), 
			133 => new SheetInfo(data, data_index), 
			131 => new BooleanRecord2(data, data_index), 
			132 => new BooleanRecord2(data, data_index), 
			140 => new SizeRecord(data, data_index), 
			146 => new PaletteRecord(data, data_index), 
			153 => new RowInfoRecord(data, data_index), 
			160 => new ZoomRecord(data, data_index), 
			161 => new PageSetupRecord(data, data_index), 
			189 => new RangeTableRecord(data, data_index), 
			190 => new IndexTableRecord(data, data_index), 
			214 => new StringRecord3(data, data_index), 
			215 => new OffsetTable(data, data_index), 
			229 => new MergedCellRangeRecord(data, data_index), 
			233 => new PictureRecord(data, data_index), 
			252 => new CellTableRecord(data, data_index), 
			253 => new SheetReferenceRecord(data, data_index), 
			430 => new SheetRecord(data, data_index), 
			431 => new ToggleRecord(data, data_index), 
			432 => new MergedCellsRecord(data, data_index), 
			434 => new ExtendedFormatRecord2(data, data_index), 
			440 => new HyperLinkRecord(data, data_index), 
			444 => new IndexRecord2(data, data_index), 
			446 => new ValidationRecord(data, data_index), 
			512 => new VersionedRecord(data, data_index), 
			513 => new WordTripleRecord(data, data_index), 
			515 => new NumberRecord(data, data_index), 
			516 => new FontRecord(data, data_index), 
			517 => new OptionsRecord(data, data_index), 
			519 => new SharedStringRecord(data, data_index), 
			520 => new ExtendedFormatRecord3(data, data_index), 
			523 => new IndexListRecord(data, data_index), 
			545 => new RangeAddressRecord(data, data_index), 
			549 => new LengthRecord(data, data_index), 
			566 => new ChartFrameRecord(data, data_index), 
			574 => new ExtendedRecord2(data, data_index), 
			638 => new RkValueRecord(data, data_index), 
			1054 => new HeaderFooter(data, data_index), 
			1212 => new NoteRecord(data, data_index), 
			2048 => new HyperlinkRecord(data, data_index), 
			2057 => new ChartDataRecord(data, data_index), 
			2151 => new SheetProtection(data, data_index), 
			2152 => new MergedCells(data, data_index), 
			2196 => new StringRecord2(data, data_index), 
			89 => new ListHeaderRecord(data, data_index), 
			90 => new CellBlockRecord(data, data_index), 
			91 => new TextRecord(data, data_index), 
			92 => new TitleRecord(data, data_index), 
			93 => new ReservedRecord(data, data_index), 
			_ => new BiffRecord2(data, data_index), 
		};
	}

	internal byte[] Bytes
	{
		get
		{
			return Data;
		}
	}

	internal int RecordStart
	{
		get
		{
			return Offset - 4;
		}
	}

	internal int DataOffset
	{
		get
		{
			return Offset;
		}
	}

	/// <summary>
	/// Copies the header and payload into a new array; with RecordStart 10 and a size field of 6,
	/// bytes 10 to 19 are copied.
	/// </summary>
	internal byte[] GetData()
	{
		byte[] bytes = new byte[RecordSize];
		Buffer.BlockCopy(Data, RecordStart, bytes, 0, RecordSize);
		return bytes;
	}

	public RecordType Type
	{
		get
		{
			return (RecordType)BitConverter.ToUInt16(Data, checked(Offset - 4));
		}
	}

	public ushort DataSize
	{
		get
		{
			return BitConverter.ToUInt16(Data, checked(Offset - 2));
		}
	}

	/// <summary>
	/// At most 4 + 65535, so the int sum cannot overflow.
	/// </summary>
	public int RecordSize
	{
		get
		{
			return unchecked(4 + DataSize);
		}
	}

	/// <summary>
	/// Readers check bounds only against the end of Data, not against DataSize.
	/// </summary>
	public byte ReadByte(int index)
	{
		return Buffer.GetByte(Data, checked(Offset + index));
	}

	public ushort ReadUInt16(int index)
	{
		return BitConverter.ToUInt16(Data, checked(Offset + index));
	}

	public uint ReadUInt32(int index)
	{
		return BitConverter.ToUInt32(Data, checked(Offset + index));
	}

	public ulong ReadUInt64(int index)
	{
		return BitConverter.ToUInt64(Data, checked(Offset + index));
	}

	public short ReadInt16(int index)
	{
		return BitConverter.ToInt16(Data, checked(Offset + index));
	}

	public int ReadInt32(int index)
	{
		return BitConverter.ToInt32(Data, checked(Offset + index));
	}

	public long ReadInt64(int index)
	{
		return BitConverter.ToInt64(Data, checked(Offset + index));
	}

	public byte[] ReadBytes(int index, int length)
	{
		byte[] bytes = new byte[length];
		Buffer.BlockCopy(Data, checked(Offset + index), bytes, 0, length);
		return bytes;
	}

	public float ReadSingle(int index)
	{
		return BitConverter.ToSingle(Data, checked(Offset + index));
	}

	public double ReadDouble(int index)
	{
		return BitConverter.ToDouble(Data, checked(Offset + index));
	}

	/// <summary>
	/// The prefix is one byte, or two when is16 is set, and the text follows it in the system
	/// default encoding. With is16 false and a prefix of 5, bytes Offset+index+1 to Offset+index+5
	/// are decoded.
	/// </summary>
	public string ReadString(int index, bool is16)
	{
		ushort length = (is16 ? ReadUInt16(index) : ReadByte(index));
		int start = (is16 ? (Offset + index + 2) : (Offset + index + 1));
		return Encoding.Default.GetString(Data, start, length);
	}

	/// <summary>
	/// Same as ReadString, but the byte count is given and no prefix is skipped.
	/// </summary>
	public string ReadStringOfLength(int index, ushort size)
	{
		int start = Offset + index;
		return Encoding.Default.GetString(Data, start, size);
	}

	/// <summary>
	/// Writers change the shared buffer in place, so Bytes and any other record over the same array
	/// see the new value.
	/// </summary>
	public void WriteByte(byte data, int index)
	{
		Data[checked(Offset + index)] = data;
	}

	public void WriteUInt16(ushort data, int index)
	{
		BitConverter.GetBytes(data).CopyTo(Data, checked(Offset + index));
	}

	public void WriteUInt32(uint data, int index)
	{
		BitConverter.GetBytes(data).CopyTo(Data, checked(Offset + index));
	}
}
