/// <summary>
/// Orders spreadsheet cells for sorting and reads the binary tokens of stored formulas out of a
/// shared byte array. CellComparer adapts the static CompareCells to IComparer, which ranks nulls,
/// numbers, text, booleans and formula errors, and can first turn numeric text into numbers using
/// the workbook locale. BiffRecord.Create reads the byte at a given offset and builds the matching
/// token class. Each token keeps a reference to the caller's array and sets its own size, so
/// GetBytes copies exactly its span. The remaining classes hand out increasing ids, wrap a typed
/// list, and write chart XML elements.
/// </summary>
internal class CellComparer : System.Collections.IComparer
{
	/// <summary>
	/// Sort settings passed unchanged to CompareCells on every Compare call; the constructor
	/// overwrites the initial values shown here.
	/// </summary>
	private Bytescout.Spreadsheet.Constants.SortDataOption dataOption;
	private Bytescout.Spreadsheet.Constants.SortOrder sortOrder = Bytescout.Spreadsheet.Constants.SortOrder.Ascending;
	private bool caseSensitive = true;

	// Methods

	public CellComparer(Bytescout.Spreadsheet.Constants.SortOrder sortOrder, Bytescout.Spreadsheet.Constants.SortDataOption dataOption, bool caseSensitive)
	{
		this.sortOrder = sortOrder;
		this.dataOption = dataOption;
		this.caseSensitive = caseSensitive;
		return;
	}

	int System.Collections.IComparer.Compare(object x, object y)
	{
		try
		{
			// The casts throw InvalidCastException when either argument is not a Cell, so a sort
			// over a mixed list fails instead of ranking foreign objects.
			return CellComparer.CompareCells((Bytescout.Spreadsheet.Cell)x, (Bytescout.Spreadsheet.Cell)y, this.sortOrder, this.dataOption, this.caseSensitive);
		}
		catch (System.Exception)
		{
			throw;
		}
	}

	/// <summary>
	/// Returns a negative, zero or positive result. In ascending order the ranking is numbers, then
	/// text, then booleans, then formula errors, and descending reverses that among non-null
	/// values. For example, 5.0 against "abc" gives -1 ascending and 1 descending.
	/// </summary>
	internal static int CompareCells(Bytescout.Spreadsheet.Cell first, Bytescout.Spreadsheet.Cell second, Bytescout.Spreadsheet.Constants.SortOrder sortOrder, Bytescout.Spreadsheet.Constants.SortDataOption dataOption, bool caseSensitive)
	{
		object firstValue;
		object secondValue;

		firstValue = first.Value;
		secondValue = second.Value;
		// Nulls sort after every non-null value in both directions, because these returns are not
		// multiplied by direction; two nulls compare equal.
		if (firstValue == null)
		{
			if (secondValue == null)
			{
				return 0;
			}
			return 1;
		}
		if (secondValue == null)
		{
			return -1;
		}

		int direction;

		if (sortOrder == Bytescout.Spreadsheet.Constants.SortOrder.Ascending)
		{
			direction = 1;
		}
		else
		{
			direction = -1;
		}

		// Text that parses as a number is replaced by that double, so the strings "9" and "10"
		// compare as 9 < 10 instead of as text. Text that fails to parse stays a string and ranks
		// as text.
		if (dataOption == Bytescout.Spreadsheet.Constants.SortDataOption.SortTextAsNumbers)
		{
			// The locale comes only from the first cell's workbook, and it is used to parse both
			// values.
			System.Globalization.CultureInfo locale = first.worksheet.parentWorkbook.Locale;
			double firstNumber;
			double secondNumber;

			if (firstValue is string && CellConversionHelper.TryConvertToDouble(firstValue, locale, out firstNumber))
			{
				firstValue = firstNumber;
			}
			if (secondValue is string && CellConversionHelper.TryConvertToDouble(secondValue, locale, out secondNumber))
			{
				secondValue = secondNumber;
			}
		}

		// For mixed types each branch returns the value that matches the reverse branch further
		// down. For example, double against string gives -direction here, and string against
		// double gives +direction, so swapping the arguments flips the sign.
		if (firstValue is double)
		{
			if (secondValue is double)
			{
				double firstDouble = (double)firstValue;
				double secondDouble = (double)secondValue;

				if (firstDouble < secondDouble)
				{
					return (-1) * direction;
				}
				if (firstDouble > secondDouble)
				{
					return direction;
				}
				return 0;
			}
			if (secondValue is string)
			{
				return (-1) * direction;
			}
			if (secondValue is bool)
			{
				return (-1) * direction;
			}
			if (secondValue is Bytescout.Spreadsheet.Constants.FORMULAERROR)
			{
				return (-1) * direction;
			}
		}

		if (firstValue is string)
		{
			if (secondValue is string)
			{
				// The third argument is ignoreCase, so caseSensitive false makes "apple" and
				// "APPLE" compare equal. The result is scaled by direction to reverse descending
				// sorts.
				return string.Compare((string)firstValue, (string)secondValue, !caseSensitive) * direction;
			}
			if (secondValue is double)
			{
				return direction;
			}
			if (secondValue is bool)
			{
				return (-1) * direction;
			}
			if (secondValue is Bytescout.Spreadsheet.Constants.FORMULAERROR)
			{
				return (-1) * direction;
			}
		}

		if (firstValue is bool)
		{
			if (secondValue is bool)
			{
				bool firstFlag = (bool)firstValue;
				bool secondFlag = (bool)secondValue;

				// True ranks above false, so ascending puts false first.
				if (firstFlag && !secondFlag)
				{
					return direction;
				}
				if (!firstFlag && secondFlag)
				{
					return (-1) * direction;
				}
				return 0;
			}
			if (secondValue is double)
			{
				return direction;
			}
			if (secondValue is string)
			{
				return direction;
			}
			if (secondValue is Bytescout.Spreadsheet.Constants.FORMULAERROR)
			{
				return (-1) * direction;
			}
		}

		// Two formula errors are not compared against each other and fall through to 0, like any
		// pair of value types not handled above.
		if (firstValue is Bytescout.Spreadsheet.Constants.FORMULAERROR)
		{
			if (secondValue is double)
			{
				return direction;
			}
			if (secondValue is string)
			{
				return direction;
			}
			if (secondValue is bool)
			{
				return direction;
			}
		}
		return 0;
	}
}
/// <summary>
/// Produces ids by adding one to the previous id, so the first NextId call returns the
/// constructor's starting value plus one.
/// </summary>
internal class IdGenerator
{
	private uint lastId;

	public IdGenerator()
	{
		this.lastId = 139671424U;
		return;
	}

	public uint NextId()
	{
		// Under default unchecked arithmetic, incrementing past uint.MaxValue wraps to 0.
		this.lastId += 1;

		System.UInt32 result;

		result = this.lastId;
		return result;
	}
}
/// <summary>
/// Writes one attribute onto whatever element the caller has open; both the name and the value come
/// from StringDecoder.Decode.
/// </summary>
internal class ChartWriter
{
	public ChartWriter(Bytescout.Spreadsheet.Charts.Chart chart)
	{
		return;
	}
	public void WriteAttributes(System.Xml.XmlWriter writer)
	{
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59775), 60263), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
		return;
	}
}
internal class ChartWriterCollection
{
	private System.Collections.ArrayList writers;

	public ChartWriterCollection(Bytescout.Spreadsheet.Charts.Chart chart)
	{
		ChartWriter writer;

		this.writers = new System.Collections.ArrayList();
		// The collection always starts with exactly one writer, built for the given chart.
		writer = new ChartWriter(chart);
		this.writers.Add(writer);
		return;
	}
	public void WriteElements(System.Xml.XmlWriter writer)
	{
		// WriteAttributes must run between WriteStartElement and WriteEndElement, because
		// XmlWriter accepts attributes only on the element that is currently open.
		for (int index = 0; index < this.writers.Count; index++)
		{
			ChartWriter chartWriter = this.writers[index] as ChartWriter;

			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60438), 63101));
			chartWriter.WriteAttributes(writer);
			writer.WriteEndElement();
		}
		return;
	}
}
/// <summary>
/// Typed wrapper over an ArrayList of SlotKind values, which exposes only indexed access, Count,
/// Add and IndexOf.
/// </summary>
internal class RecordCollection
{
	private System.Collections.ArrayList items;

	public RecordCollection()
	{
		this.items = new System.Collections.ArrayList();
		return;
	}

	public SlotKind this[int index]
	{
		get
		{
			// The cast unboxes the stored item; an index outside 0..Count-1 throws
			// ArgumentOutOfRangeException from the ArrayList.
			return (SlotKind)this.items[index];
		}
		set
		{
			this.items[index] = value;
			return;
		}
	}

	public int Count
	{
		get
		{
			System.Int32 result;

			result = this.items.Count;
			return result;
		}
	}
	public void Add(SlotKind item)
	{
		this.items.Add(item);
		return;
	}
	public int IndexOf(SlotKind item)
	{
		System.Int32 result;

		// Returns the first position whose item is equal to the argument, or -1 when there is
		// none.
		result = this.items.IndexOf(item);
		return result;
	}
}
/// <summary>
/// Base formula token that reads from a shared byte array starting at offset, where the byte at
/// offset is the token type. Size starts at 1 and subclasses enlarge it to cover their payload.
/// </summary>
internal class BiffRecord
{
	protected byte[] data;
	protected ushort offset;
	protected ViewKind options;
	internal EventCode recordType;
	protected ushort size;

	/// <summary>
	/// This constructor leaves data null, so members that read or write the buffer need one
	/// assigned first.
	/// </summary>
	internal BiffRecord(byte type)
	{
		this.size = 1;
		this.offset = 0;
		this.recordType = (EventCode)type;
		return;
	}

	protected BiffRecord(byte[] data, ushort offset)
	{
		this.size = 1;
		this.data = data;
		this.offset = offset;
		this.recordType = (EventCode)data[this.offset];
		return;
	}
	/// <summary>
	/// Dispatches on the type byte. Codes that differ by 32 or 64, such as 32, 64 and 96, map to
	/// the same class. Any unlisted code, for example 26, yields a plain BiffRecord of size 1.
	/// </summary>
	public static BiffRecord Create(byte[] data, ushort offset)
	{
		switch (data[offset])
		{
			case 1:
				return new ReferenceIndexPtg(data, offset);
			case 2:
				return new ExtendedReferenceIndexPtg(data, offset);
			case 3:
				return new AddToken(data, offset);
			case 4:
				return new SubtractToken(data, offset);
			case 5:
				return new MultiplyToken(data, offset);
			case 6:
				return new DivideToken(data, offset);
			case 7:
				return new PowerToken(data, offset);
			case 8:
				return new ConcatPtg(data, offset);
			case 9:
				return new GreaterThanToken(data, offset);
			case 10:
				return new GreaterEqualToken(data, offset);
			case 11:
				return new EqualToken(data, offset);
			case 12:
				return new LessEqualToken(data, offset);
			case 13:
				return new LessThanToken(data, offset);
			case 14:
				return new NotEqualToken(data, offset);
			case 15:
				return new RangeIntersectOperator(data, offset);
			case 16:
				return new ReferenceUnion(data, offset);
			case 17:
				return new RangeUnionOperator(data, offset);
			case 18:
				return new UnaryPlusOperator(data, offset);
			case 19:
				return new NegateOperator(data, offset);
			case 20:
				return new PercentOperator(data, offset);
			case 21:
				return new MissingArgumentToken(data, offset);
			case 22:
				return new NullValueToken(data, offset);
			case 23:
				return new StringToken(data, offset);
			case 28:
				return new ErrorPtg(data, offset);
			case 25:
				return new AttrPtg(data, offset);
			case 29:
				return new BoolPtg(data, offset);
			case 30:
				return new IntValuePtg(data, offset);
			case 31:
				return new NumberToken2(data, offset);
			case 32:
			case 64:
			case 96:
				return new ArrayPtg(data, offset);
			case 33:
			case 65:
			case 97:
				return new IntegerPtg(data, offset);
			case 34:
			case 66:
			case 98:
				return new RefOffsetPtg(data, offset);
			case 35:
			case 67:
			case 99:
				return new ExternalIndexToken(data, offset);
			case 36:
			case 68:
			case 100:
				return new CellReference(data, offset);
			case 37:
			case 69:
			case 101:
				return new Area3DPtg(data, offset);
			case 38:
			case 70:
			case 102:
				return new NameToken(data, offset);
			case 39:
			case 71:
			case 103:
				return new ErrorRecord(data, offset);
			case 42:
			case 74:
			case 106:
				return new ReferenceErrorToken(data, offset);
			case 43:
			case 75:
			case 107:
				return new RefErrorPtg(data, offset);
			case 44:
			case 76:
			case 108:
				return new ExtendedCellReference(data, offset);
			case 45:
			case 77:
			case 109:
				return new DefaultArea3DPtg(data, offset);
			case 57:
			case 89:
			case 121:
				return new IndexPairToken(data, offset);
			case 58:
			case 90:
			case 122:
				return new AreaReference(data, offset);
			case 59:
			case 91:
			case 123:
				return new ExternArea3DPtg(data, offset);
			case 60:
			case 92:
			case 124:
				return new ReferenceErrorWithIndexToken(data, offset);
			case 61:
			case 93:
			case 125:
				return new ExternRefErrorPtg(data, offset);
			case 41:
			case 73:
			case 105:
				return new LengthPrefixedToken(data, offset);
			case 24:
				return new FlagRecord(data, offset);
			default:
				return new BiffRecord(data, offset);
		}
	}

	public ushort Size
	{
		get
		{
			return this.size;
		}
	}

	public EventCode Type
	{
		get
		{
			return this.recordType;
		}
		set
		{
			this.recordType = value;
			// Writing the type also patches the first byte in the shared buffer, which keeps
			// GetBytes consistent with Type.
			this.data[offset] = (byte)value;
			return;
		}
	}

	public ViewKind Options
	{
		get
		{
			return this.options;
		}
	}
	public byte ReadByte(int position)
	{
		System.Byte result;

		// All read positions are relative to offset, so position 0 is the type byte itself.
		result = System.Buffer.GetByte(this.data, this.offset + position);
		return result;
	}
	public uint ReadUInt16(ushort position)
	{
		System.UInt32 result;

		// BitConverter uses the machine's byte order. The 16-bit value is widened to uint, so
		// callers must cast it back.
		result = System.BitConverter.ToUInt16(this.data, this.offset + position);
		return result;
	}
	public uint ReadUInt32(ushort position)
	{
		System.UInt32 result;

		result = System.BitConverter.ToUInt32(this.data, this.offset + position);
		return result;
	}
	public double ReadDouble(ushort position)
	{
		System.Double result;

		result = System.BitConverter.ToDouble(this.data, this.offset + position);
		return result;
	}
	public virtual byte[] GetBytes()
	{
		System.Byte[] result;

		// Copies size bytes from offset. A subclass that sets size too small or too large copies a
		// wrong span.
		result = new byte[size];
		System.Buffer.BlockCopy(this.data, offset, result, 0, size);
		return result;
	}
	public ByteWriter ToRecordBuffer()
	{
		ByteWriter result;

		result = new ByteWriter();
		result.AddRange(this.GetBytes());
		return result;
	}
	/// <summary>
	/// The base version ignores the locale and falls back to the parameterless ToString.
	/// </summary>
	public virtual string ToString(System.Globalization.CultureInfo Locale)
	{
		System.String result;

		result = this.ToString();
		return result;
	}
}
/// <summary>
/// Token followed by a list of 4-byte entries, each holding two 16-bit values.
/// </summary>
internal class ExtendedRecord : BiffRecord
{
	private ushort entryCount;

	internal ExtendedRecord(byte[] data, ushort offset) : base(data, offset)
	{
		// The count is the low 30 bits of the 32-bit value read at position 0, truncated to 16
		// bits. For example, with 3 entries, size becomes 4 + 3*4 = 16.
		this.entryCount = (ushort)(this.ReadUInt32((ushort)0U) & 1073741823);
		this.size = (ushort)(4 + this.entryCount * 4);
		return;
	}

	public ushort EntryCount
	{
		get
		{
			return this.entryCount;
		}
	}
	public ushort GetFirstValue(ushort index)
	{
		System.UInt16 result;

		// Entry index i starts at 4 + 4*i, so entry 1 has its first value at position 8 and its
		// second at position 10.
		result = (ushort)this.ReadUInt16((ushort)(4 + index * 4));
		return result;
	}
	public ushort GetSecondValue(ushort index)
	{
		System.UInt16 result;

		result = (ushort)this.ReadUInt16((ushort)(6 + index * 4));
		return result;
	}
}
/// <summary>
/// Base for tokens that carry a value; both constructors mark the options as Operand.
/// </summary>
internal abstract class ValueRecord : BiffRecord
{
	// Methods

	internal abstract object GetValue();
	internal ValueRecord(byte[] data, ushort offset) : base(data, offset)
	{
		this.options = ViewKind.Operand;
		return;
	}
	internal ValueRecord(byte type) : base(type)
	{
		this.options = ViewKind.Operand;
		return;
	}
}
/// <summary>
/// Seven-byte token whose error code is the byte right after the type byte.
/// </summary>
internal class ErrorRecord : ValueRecord
{
	private ushort pendingValue;

	// Properties

	public ushort PendingValue
	{
		set
		{
			this.pendingValue = value;
			return;
		}
	}
	public ushort StoredValue
	{
		get
		{
			System.UInt16 result;

			result = (ushort)this.ReadUInt32((ushort)5U);
			return result;
		}
	}

	// Methods

	internal ErrorRecord(byte[] data, ushort offset) : base(data, offset)
	{
		this.size = 7;
		return;
	}
	internal override object GetValue()
	{
		System.Object result;

		// The raw code byte is cast straight to FORMULAERROR, so an unlisted byte still yields an
		// enum value that has no named member.
		result = (Bytescout.Spreadsheet.Constants.FORMULAERROR)this.data[(int)(this.offset + 1U)];
		return result;
	}
	public override string ToString()
	{
		// Codes 0, 7, 15, 23, 29, 36 and 42 each map to their own decoded text, and every other
		// code maps to one shared default text.
		switch (this.data[(int)(this.offset + 1U)])
		{
			case 0:
				return StringDecoder.Decode(XorHelper.XorString("", 59226), 59250);
			case 7:
				return StringDecoder.Decode(XorHelper.XorString("", 58263), 59210);
			case 15:
				return StringDecoder.Decode(XorHelper.XorString("", 63692), 60740);
			case 23:
				return StringDecoder.Decode(XorHelper.XorString("", 59041), 61856);
			case 29:
				return StringDecoder.Decode(XorHelper.XorString("", 63425), 63098);
			case 36:
				return StringDecoder.Decode(XorHelper.XorString("", 62483), 62599);
			case 42:
				return StringDecoder.Decode(XorHelper.XorString("", 61516), 60916);
			default:
				return StringDecoder.Decode(XorHelper.XorString("", 62752), 59653);
		}
	}
}
/// <summary>
/// Token of 2 bytes, or 6 bytes for the subtypes listed below, with a subtype byte after the type.
/// </summary>
internal class FlagRecord : ValueRecord
{
	private byte subtype;

	// Methods

	internal FlagRecord(byte[] data, ushort offset) : base(data, offset)
	{
		this.subtype = data[offset + (ushort)1U];
		this.size = 2;

		// For example, subtype 3 gives size 6, while subtype 4 stays at size 2.
		switch (this.subtype)
		{
			case 1:
			case 2:
			case 3:
			case 6:
			case 7:
			case 10:
			case 11:
			case 13:
			case 15:
			case 16:
			case 29:
				this.size += 4;
				break;
		}
		return;
	}

	public byte Subtype
	{
		get
		{
			return this.subtype;
		}
	}
	public uint Reference
	{
		get
		{
			System.UInt32 result;

			result = this.ReadUInt16(2);
			return result;
		}
	}
	public uint Level
	{
		get
		{
			System.UInt32 result;

			// Level is the low byte of the 16-bit word at position 4. Bits 15 and 14 of that same
			// word hold the hidden and collapsed flags.
			result = this.ReadUInt16(4) & 255;
			return result;
		}
	}
	public bool IsHidden
	{
		get
		{
			System.Boolean result;

			result = 32768 == (this.ReadUInt16(4) & 32768);
			return result;
		}
	}
	public bool IsCollapsed
	{
		get
		{
			System.Boolean result;

			result = 16384 == (this.ReadUInt16(4) & 16384);
			return result;
		}
	}
	internal override object GetValue()
	{
		return null;
	}
	public byte ReadByteAt(ushort position)
	{
		// Indexes the array directly; the result matches ReadByte for the same position.
		return this.data[this.offset + position];
	}
	public ushort ReadUInt16At(ushort position)
	{
		System.UInt16 result;

		result = System.BitConverter.ToUInt16(this.data, this.offset + position);
		return result;
	}
	public ushort Identifier
	{
		get
		{
			// Reads the same two bytes as Reference, but returns them as a ushort.
			return (ushort)this.ReadUInt16(2);
		}
	}
}
