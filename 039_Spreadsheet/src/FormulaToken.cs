using System;
using System.Globalization;

internal class FormulaToken
{
	protected byte[] buffer;

	protected ushort offset;

	/// <summary>
	/// Starts at 1, and the base constructors leave it there, so a plain FormulaToken covers only
	/// its type byte.
	/// </summary>
	protected ushort size = 1;

	protected TokenClass tokenClass;

	internal TokenKind2 tokenType;

	public ushort Size
	{
		get
		{
			return this.size;
		}
	}

	/// <summary>
	/// The setter changes both the field and the type byte in the buffer, so ToBytes and later
	/// reads of the buffer see the new type.
	/// </summary>
	public TokenKind2 TokenType
	{
		get
		{
			return this.tokenType;
		}
		set
		{
			this.tokenType = value;
			this.buffer[this.offset] = (byte)value;
		}
	}

	public TokenClass ExtraInfo
	{
		get
		{
			return this.tokenClass;
		}
	}

	/// <summary>
	/// Assigns no buffer, so it stays null unless set elsewhere; the TokenType setter, the Get*At
	/// readers and ToBytes all index into it.
	/// </summary>
	internal FormulaToken(byte bPtg)
	{
		this.offset = 0;
		this.tokenType = (TokenKind2)bPtg;
	}

	/// <summary>
	/// Keeps the caller's array reference rather than a copy, so edits through this token change
	/// that array.
	/// </summary>
	protected FormulaToken(byte[] buf, ushort offset)
	{
		this.buffer = buf;
		this.offset = offset;
		this.tokenType = (TokenKind2)buf[this.offset];
	}

	/// <summary>
	/// Picks the token class from the type byte at offset; the three variants of each operand
	/// family map to the same class.
	/// </summary>
	public static FormulaToken Create(byte[] frmla, ushort offset)
	{
		TokenKind2 kind = (TokenKind2)frmla[offset];
		switch (kind)
		{
		case TokenKind2.Expression:
			return new ReferenceToken(frmla, offset);
		case TokenKind2.Table:
			return new ExtendedReferenceToken(frmla, offset);
		case TokenKind2.Add:
			return new AddOperator(frmla, offset);
		case TokenKind2.Subtract:
			return new SubtractOperator(frmla, offset);
		case TokenKind2.Multiply:
			return new MultiplyOperator(frmla, offset);
		case TokenKind2.Divide:
			return new DivideOperator(frmla, offset);
		case TokenKind2.Power:
			return new PowerOperator(frmla, offset);
		case TokenKind2.Concat:
			return new ConcatToken(frmla, offset);
		case TokenKind2.GreaterThan:
			return new GreaterThanOperator(frmla, offset);
		case TokenKind2.GreaterOrEqual:
			return new GreaterOrEqualOperator(frmla, offset);
		case TokenKind2.Equal:
			return new LooseEqualOperator(frmla, offset);
		case TokenKind2.LessOrEqual:
			return new LessOrEqualOperator(frmla, offset);
		case TokenKind2.LessThan:
			return new LessThanOperator(frmla, offset);
		case TokenKind2.NotEqual:
			return new NotEqualOperator(frmla, offset);
		case TokenKind2.Intersection:
			return new IntersectionToken(frmla, offset);
		case TokenKind2.Union:
			return new UnionListToken(frmla, offset);
		case TokenKind2.Range:
			return new RangeUnionToken(frmla, offset);
		case TokenKind2.UnaryPlus:
			return new UnaryPlusOperator(frmla, offset);
		case TokenKind2.UnaryMinus:
			return new UnaryMinusOperator(frmla, offset);
		case TokenKind2.Percent:
			return new PercentToken(frmla, offset);
		case TokenKind2.Parentheses:
			return new EmptyArgumentToken(frmla, offset);
		case TokenKind2.MissingArgument:
			return new EmptyToken(frmla, offset);
		case TokenKind2.String:
			return new ScalarWrapper(frmla, offset);
		case TokenKind2.Error:
			return new ErrorToken(frmla, offset);
		case TokenKind2.Attribute:
			return new ConditionalJumpToken(frmla, offset);
		case TokenKind2.Boolean:
			return new BoolToken(frmla, offset);
		case TokenKind2.Integer:
			return new IntegerToken(frmla, offset);
		case TokenKind2.Number:
			return new NumberToken(frmla, offset);
		case TokenKind2.Array:
		case TokenKind2.ArrayV:
		case TokenKind2.ArrayA:
			return new ArrayValue(frmla, offset);
		case TokenKind2.Function:
		case TokenKind2.FunctionV:
		case TokenKind2.FunctionA:
			return new UInt16Token(frmla, offset);
		case TokenKind2.FunctionVar:
		case TokenKind2.FunctionVarV:
		case TokenKind2.FunctionVarA:
			return new ReferenceFlagToken(frmla, offset);
		case TokenKind2.Name:
		case TokenKind2.NameV:
		case TokenKind2.NameA:
			return new NameToken2(frmla, offset);
		case TokenKind2.Ref:
		case TokenKind2.RefV:
		case TokenKind2.RefA:
			return new CellRefToken(frmla, offset);
		case TokenKind2.Area:
		case TokenKind2.AreaV:
		case TokenKind2.AreaA:
			return new AbsoluteRangeReference(frmla, offset);
		case TokenKind2.MemArea:
		case TokenKind2.MemAreaV:
		case TokenKind2.MemAreaA:
			return new SharedFormulaToken(frmla, offset);
		case TokenKind2.MemError:
		case TokenKind2.MemErrorV:
		case TokenKind2.MemErrorA:
			return new ErrorLiteralToken(frmla, offset);
		case TokenKind2.RefError:
		case TokenKind2.RefErrorV:
		case TokenKind2.RefErrorA:
			return new cwo(frmla, offset);
		case TokenKind2.AreaError:
		case TokenKind2.AreaErrorV:
		case TokenKind2.AreaErrorA:
			return new BinaryOperandToken(frmla, offset);
		case TokenKind2.RefN:
		case TokenKind2.RefNV:
		case TokenKind2.RefNA:
			return new CellRefValueToken(frmla, offset);
		case TokenKind2.AreaN:
		case TokenKind2.AreaNV:
		case TokenKind2.AreaNA:
			return new cvh(frmla, offset);
		case TokenKind2.NameX:
		case TokenKind2.NameXV:
		case TokenKind2.NameXA:
			return new SpanToken(frmla, offset);
		case TokenKind2.Ref3D:
		case TokenKind2.Ref3DV:
		case TokenKind2.Ref3DA:
			return new Area3DRef(frmla, offset);
		case TokenKind2.Area3D:
		case TokenKind2.Area3DV:
		case TokenKind2.Area3DA:
			return new MultiSheetRange(frmla, offset);
		case TokenKind2.RefError3D:
		case TokenKind2.RefError3DV:
		case TokenKind2.RefError3DA:
			return new ErrorToken2(frmla, offset);
		case TokenKind2.AreaError3D:
		case TokenKind2.AreaError3DV:
		case TokenKind2.AreaError3DA:
			return new BooleanToken(frmla, offset);
		case TokenKind2.MemFunction:
		case TokenKind2.MemFunctionV:
		case TokenKind2.MemFunctionA:
			return new MissingArgToken(frmla, offset);
		case TokenKind2.Extended:
			return new RecordHeader2(frmla, offset);
		// Any unlisted type byte gets a base token of Size 1, which lets a walking loop move past
		// it one byte at a time.
		default:
			return new FormulaToken(frmla, offset);
		}
	}

	/// <summary>
	/// Offsets are relative to the token's first byte, so GetUInt16At(1) reads the two bytes just
	/// after the type byte; the 16-bit reader widens its result to uint.
	/// </summary>
	public byte GetByteAt(int iOffset)
	{
		return Buffer.GetByte(this.buffer, (int)this.offset + iOffset);
	}

	public uint GetUInt16At(ushort iOffset)
	{
		return BitConverter.ToUInt16(this.buffer, (int)this.offset + iOffset);
	}

	public uint GetUInt32At(ushort iOffset)
	{
		return BitConverter.ToUInt32(this.buffer, (int)this.offset + iOffset);
	}

	public double GetDoubleAt(ushort iOffset)
	{
		return BitConverter.ToDouble(this.buffer, (int)this.offset + iOffset);
	}

	/// <summary>
	/// Returns a new array holding the size bytes that start at offset, so changing it leaves the
	/// buffer untouched.
	/// </summary>
	public virtual byte[] ToBytes()
	{
		byte[] array = new byte[(int)this.size];
		Buffer.BlockCopy(this.buffer, (int)this.offset, array, 0, (int)this.size);
		return array;
	}

	public ByteList ToByteList()
	{
		ByteList list = new ByteList();
		list.AddRange(this.ToBytes());
		return list;
	}

	/// <summary>
	/// The base version ignores Locale and returns the plain ToString; overrides can use it.
	/// </summary>
	public virtual string ToString(CultureInfo Locale)
	{
		return this.ToString();
	}
}
