/*
 * Builds and reads a name record with code 0x0023 in several layouts. Each constructor writes a
 * different body and records its layout in a NameKind that is not stored in the bytes. Name,
 * SheetIndex, CustomIndex, ExtraData, HasExtraData and TrailingData all branch on that kind, so a
 * record parsed from a buffer keeps the enum's default kind until Kind is set. Flag getters test
 * single bits of the first body word.
 */
using System;

using Bytescout.Spreadsheet.Constants;

internal class DefinedNameRecord : ShowFlagRecord
{
	private NameKind defnametype;

	internal DefinedNameRecord(byte[] inbuffer) : this(inbuffer, 0){ }

	internal DefinedNameRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }

	/// <summary>
	/// General layout: zero bytes up to body offset 6, then the encoded name, then four fixed
	/// bytes.
	/// </summary>
	internal DefinedNameRecord(string namestring)
	{
		byte[] body = StringCodec.EncodeCheckedByteString(namestring);
		recordData = new byte[14 + body.Length];
		BitConverter.GetBytes((ushort)0x0023).CopyTo(recordData, 0);
		// GetBytes on an int writes four bytes, at 2 to 5. For bodies under 65536 bytes the upper
		// two are zero, which leaves the first body word, the flags, at zero.
		BitConverter.GetBytes(10+body.Length).CopyTo(recordData, 2);
		Array.Copy(body, 0, recordData, 10, body.Length);
		Array.Copy(new byte[] { 2, 0, 28, 23 }, 0, recordData, 10+body.Length, 4);
		defnametype = NameKind.General;
	}

	/// <summary>
	/// Formula layout: zero flags, a sheet word, a zero word, the name, then an optional
	/// length-prefixed value.
	/// </summary>
	internal DefinedNameRecord(string namestring, byte[] value, int isheetindex)
	{
		ByteList tmpbuffer = new ByteList();

		byte[] body = StringCodec.EncodeCheckedByteString(namestring);

		tmpbuffer.AddRange(BitConverter.GetBytes((ushort)0)); // begin with flags

		// Sheet index 0 is stored as 1 and any negative index as 0. SheetIndex returns the stored
		// word unchanged.
		if (isheetindex > -1)
			tmpbuffer.AddRange(BitConverter.GetBytes((ushort)(isheetindex + 1)));	// referring to which sheet
		else
			tmpbuffer.AddRange(BitConverter.GetBytes((ushort)0));

		tmpbuffer.AddRange(BitConverter.GetBytes((ushort)0));

		tmpbuffer.AddRange(body);

		// A null or empty value writes neither the length word nor any data.
		if (value != null)
			if (value.Length > 0)
			{
				tmpbuffer.AddRange(BitConverter.GetBytes((ushort)value.Length));
				tmpbuffer.AddRange(value);
			}
		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)tmpbuffer.Count));
		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)0x0023));

		recordData = tmpbuffer.ToArray();

		defnametype = NameKind.Formula;
	}

	internal DefinedNameRecord(string namestring, bool isComplexAddress, bool isProtectedFormula, bool isFunction)
	{
		ByteList tmpbuffer = new ByteList();

		byte[] body = StringCodec.EncodeCheckedByteString(namestring);

        // Bits 0x0010 and 0x7FE0 are always set, then each option adds one bit, so with all three
        // true the word is 0xFFF6. No further words follow, so the name begins at body offset 2.
        ushort flags = (ushort)0x0010;
        flags = (ushort)(flags | (ushort)0x7FE0);
        if (isComplexAddress) flags = (ushort)(flags | (ushort)0x0002);
        if (isFunction) flags = (ushort)(flags | (ushort)0x0004);
        if (isProtectedFormula) flags = (ushort)(flags | (ushort)0x8000);

        tmpbuffer.AddRange(BitConverter.GetBytes(flags)); // begin with flags

		tmpbuffer.AddRange(body);

		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)tmpbuffer.Count));
		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)0x0023));

		recordData = tmpbuffer.ToArray();

		defnametype = NameKind.BuiltIn;
	}

	internal DefinedNameRecord(string namestring, bool isComplexAddress, bool isProtectedFormula, bool isFunction, byte[] value)
	{
		ByteList tmpbuffer = new ByteList();

		byte[] body = StringCodec.EncodeCheckedByteString(namestring);

		// Option bits come first. Then a non-empty value adds 0x0200, or else a protected formula
		// adds 0x01E0, or else a function adds 0x0040; with only isFunction and no value the word
		// is 0x0044.
		ushort flags = (ushort)0;
		if (isComplexAddress) flags = (ushort)(flags | (ushort)0x0002);
		if (isFunction) flags = (ushort)(flags | (ushort)0x0004);
		if (isProtectedFormula) flags = (ushort)(flags | (ushort)0x0008);

		if (value != null && value.Length > (int)0)
			flags = (ushort)(flags | (ushort)0x0200);
		else if (isProtectedFormula)
			flags = (ushort)(flags | (ushort)0x01e0);
		else if (isFunction)
			flags = (ushort)(flags | (ushort)0x0040);

		tmpbuffer.AddRange(BitConverter.GetBytes(flags)); // begin with flags

		// Four zero bytes put the name at body offset 6, where Name reads it.
		tmpbuffer.AddRange(BitConverter.GetBytes((uint)0));

		tmpbuffer.AddRange(body);
		if (value != null && value.Length > (int)0)
		{
			tmpbuffer.AddRange(value);	// formula
		}

		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)tmpbuffer.Count));
		tmpbuffer.InsertRange(0, BitConverter.GetBytes((ushort)0x0023));

		recordData = tmpbuffer.ToArray();

		defnametype = NameKind.BuiltIn;
	}

	public NameKind Kind
	{
		get
		{
			return defnametype;
		}
		set
		{
			defnametype = value;
		}
	}

	internal bool IsHidden
	{
		get { return ((Flags & 0x0001) == 1); }
	}

	internal bool IsFunction
	{
		get { return ((Flags & 0x0002) == 2); }
	}

	internal bool IsCommand
	{
		get { return ((Flags & 0x0004) == 4); }
	}

	internal bool IsProcedure
	{
		get { return ((Flags & 0x0008) == 8); }
	}

	internal bool IsComplexFormula
	{
		get { return ((Flags & 0x0010) == 16); }
	}

	internal bool IsGlobal
	{
		get { return ((Flags & 0x8000) == 0x8000); }
	}

	internal ushort Flags
	{
		get { return ReadUInt16(0); }
	}

	public int SheetIndex
	{
		get { if (defnametype == NameKind.Formula)
				return ReadUInt16(2);

			return -1;
		}
	}

	public string Name
	{
		// Bit 0x0001 on a BuiltIn or Formula record selects a BuiltInNames value from body byte 8.
		// Otherwise the name at offset 6 is read length-prefixed when IsEnabled and as a byte
		// string when not, and any other kind yields an empty string.
		get { if (defnametype == NameKind.BuiltIn && ((Flags & 0x0001) == 1))
				return ((BuiltInNames)ReadByte(8)).ToString();
			else if (defnametype == NameKind.BuiltIn && IsEnabled)
				return StringCodec.ReadByteLengthString(recordData, BodyOffset + 6);
			else if (defnametype == NameKind.BuiltIn && !IsEnabled)
				return StringCodec.ReadByteString(recordData, BodyOffset + 6);
			else if (defnametype == NameKind.General && IsEnabled)
				return StringCodec.ReadByteLengthString(recordData, BodyOffset + 6);
			else if (defnametype == NameKind.General && !IsEnabled)
				return StringCodec.ReadByteString(recordData, BodyOffset + 6);
			else if (defnametype == NameKind.Formula && ((Flags & 0x0001) == 1))
				return ((BuiltInNames)ReadByte(8)).ToString();
			else if (defnametype == NameKind.Formula && IsEnabled)
				return StringCodec.ReadByteLengthString(recordData, BodyOffset + 6);
			else if (defnametype == NameKind.Formula && !IsEnabled)
				return StringCodec.ReadByteString(recordData, BodyOffset + 6);
			else
				return string.Empty;
		}
	}

	public uint CustomIndex
	{
		// Only BuiltIn records with bit 0x0010 set read a 32-bit value at body offset 2; all
		// others report 0.
		get { if ((Flags & 0x0010) == 16 && defnametype == NameKind.BuiltIn)
				return ReadUInt32(2);

			return 0;
		}
	}

	public byte[] ExtraData
	{
		get
		{
			if (defnametype == NameKind.Formula)
			{
				// Six bytes of flags, sheet word and zero word come before the name.
				uint start = 6;
				if (IsEnabled)
				{
					ReferenceRecord2 str = new ReferenceRecord2(recordData, (uint)(bodyOffset + 6), false);
					start += str.TotalSize;
				}
				else
				{
					// Without IsEnabled the name takes its length byte plus one.
					start += recordData[bodyOffset + 6] + 1u;
				}

				// Everything after the name is returned, including the length word the formula
				// constructor writes before the value. An empty remainder gives null.
				uint count = BodyLength - start;

				if (count == 0)
					return null;

				byte[] value = new byte[(int)count];
				Buffer.BlockCopy(recordData, (int)(bodyOffset + start), value, 0, (int)count);
				return value;
			}

			return null;
		}
	}

	public bool HasExtraData
	{
		get
		{
			NameKind ct = defnametype;

			switch (ct)
			{
				case NameKind.BuiltIn:
					// Applies when bit 0x0008 is clear or bit 0x0010 is set. Data exists when the
					// body is longer than six bytes plus the name size.
					if ((Flags & 0x0008) != 0x0008 || (Flags & 0x0010) != 0)
					{
						uint nameLength;
						if (IsEnabled)
							nameLength = new ReferenceRecord2(recordData, (uint)(bodyOffset + 6), false).TotalSize;
						else
							nameLength = recordData[bodyOffset + 6];

						if (BodyLength > nameLength + 6)
							return true;
						else
							return false;
					}
					else
						return false;
				default:
					return false;
			}
		}
	}

	public byte[] TrailingData
	{
		get
		{
			NameKind ct = defnametype;
			switch (ct)
			{
				case NameKind.BuiltIn:
					// Same condition as HasExtraData. Returns the bytes after the name, or null
					// when none remain.
					if ((Flags & 0x0008) != 0x0008 || (Flags & 0x0010) != 0)
					{
						uint start = 6;
						uint count;
						if (IsEnabled)
						{
							ReferenceRecord2 str = new ReferenceRecord2(recordData, (uint)bodyOffset + start, false);
							start += str.TotalSize;
						}
						else
						{
							start += recordData[bodyOffset + start];
						}

						count = BodyLength - start;

						if (count == 0)
							return null;

						byte[] tmp = new byte[(int)count];
						Buffer.BlockCopy(recordData, (int)(bodyOffset + start), tmp, 0, (int)count);
						return tmp;
					}
					else
						return null;
				default:
					return null;
			}
		}
	}
}
