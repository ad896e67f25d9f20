/*
 * Reads a defined-name record through ShowFlagRecord, whose IsEnabled flag chooses how the name
 * text is laid out: the Unicode reader when set, the ANSI reader otherwise. Name reads the text
 * from body offset 14 unless the name is built in. NameTokens returns the bytes after the name,
 * prefixed with FormulaLength. SheetIndex is the one field that can be written back.
 */
using System;

internal class DefinedNameRecord2 : ShowFlagRecord
{
    internal DefinedNameRecord2(byte[] data) : this(data, 0u)
    {
    }

    internal DefinedNameRecord2(byte[] data, uint offset) : base(data, offset)
    {
    }

    public ushort DefinedNameFlags
    {
        get { return ReadUInt16(0); }
    }

    public byte ShortcutKey
    {
        get { return ReadByte(2); }
    }

    public byte NameLength
    {
        get { return ReadByte(3); }
    }

    public ushort FormulaLength
    {
        get { return ReadUInt16(4); }
    }

    public ushort SheetIndex
    {
        get { return ReadUInt16(8); }
        set { WriteUInt16(value, 8); }
    }

    public string Name
    {
        get
        {
            // Built-in names are stored as a single code byte.
            if ((DefinedNameFlags & 32) == 32 && NameLength == 1)
            {
                // The code byte is read at 15 rather than 14. A value the enum does not define
                // prints as its number through ToString.
                Bytescout.Spreadsheet.Constants.BuiltInNames builtInName = (Bytescout.Spreadsheet.Constants.BuiltInNames)ReadByte(15);
                return builtInName.ToString();
            }
            if (IsEnabled)
                return StringCodec.ReadUnicodeChars(recordData, BodyOffset + 14, NameLength);
            return StringCodec.ReadAnsiChars(recordData, BodyOffset + 14, NameLength);
        }
    }

    public byte[] NameTokens
    {
        get
        {
            // Bit 0 of the byte at body offset 14 decides whether each name character takes two
            // bytes; the name text is then skipped starting from offset 15.
            bool twoByteChars = (recordData[BodyOffset + 14] & 1) == 1;
            int position = BodyOffset + 15;
            // For example, NameLength 5 with two-byte characters moves position 10 bytes past 15.
            // When IsEnabled is false the width bit is ignored and only 5 bytes are skipped.
            if (IsEnabled)
                position += (int)(twoByteChars ? NameLength * 2u : NameLength);
            else
                position += NameLength;

            // A zero FormulaLength returns null rather than an empty array, so callers must check
            // for it.
            if (!(FormulaLength > 0))
                return null;

            // The copy takes every byte from the end of the name to the end of the record, not
            // FormulaLength bytes.
            int length = BodyLength - (position - BodyOffset);
            byte[] tokens = new byte[length + 2];
            // The two extra leading bytes hold FormulaLength in the platform's byte order, as
            // BitConverter writes it.
            BitConverter.GetBytes(FormulaLength).CopyTo(tokens, 0);
            Buffer.BlockCopy(recordData, position, tokens, 2, length);
            return tokens;
        }
    }
}
