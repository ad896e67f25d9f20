/*
 * Converts strings to and from length-prefixed byte layouts: a character count of one byte or two
 * BitConverter bytes, usually followed by a flag byte whose bit 0 selects UTF-16, then the
 * characters. Encoders store text compressed, one low byte per character, when every UTF-16 code
 * unit has a zero high byte, and otherwise fall back to full UTF-16. Readers use the flag to widen
 * compressed bytes back to UTF-16. The Ansi variants skip the flag and use the system default
 * encoding. The size helpers let callers step past a string without decoding it.
 */
using System;
using Bytescout.Spreadsheet;

internal partial class StringCodec
{
    public StringCodec()
    {
    }

    /// <summary>
    /// Example "AB": the UTF-16 bytes 41 00 42 00 compress to 41 42, giving 02 00 00 41 42; a
    /// single code unit above 0xFF switches the whole string to its raw UTF-16 bytes.
    /// </summary>
    public static byte[] EncodeLongString(string text)
    {
        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
        byte[] characters = new byte[text.Length];
        bool compressed = true;
        for (int i = 0; i < characters.Length; i++)
        {
            byte highByte = bytes[(i * 2) + 1];
            if (highByte != 0)
            {
                compressed = false;
                characters = bytes;
                break;
            }
            characters[i] = bytes[i * 2];
        }
        byte[] buffer = new byte[characters.Length + 3];
        // The count is in UTF-16 code units, not bytes; the ushort cast wraps lengths above 65535.
        Array.Copy(BitConverter.GetBytes((ushort) text.Length), buffer, 2);
        if (compressed)
        {
            buffer[2] = 0;
        }
        else
        {
            buffer[2] = 1;
        }
        Array.Copy(characters, 0, buffer, 3, characters.Length);
        return buffer;
    }
    /// <summary>
    /// Writes a one-byte count, which wraps above 255, then flag 1 and the UTF-16 bytes, with no
    /// attempt at compression.
    /// </summary>
    public static byte[] EncodeShortUnicodeString(string text)
    {
        ByteWriter writer = new ByteWriter();
        int written = writer.Add((byte) text.Length);
        writer.Add(1);
        writer.AddRange(System.Text.Encoding.Unicode.GetBytes(text));
        return writer.ToArray();
    }
    public static byte[] EncodeLongUnicodeString(string text)
    {
        ByteWriter writer = new ByteWriter();
        byte[] lengthBytes = BitConverter.GetBytes((ushort) text.Length);
        writer.AddRange(lengthBytes);
        writer.Add(1);
        writer.AddRange(System.Text.Encoding.Unicode.GetBytes(text));
        return writer.ToArray();
    }
    /// <summary>
    /// Layout: count, flag, then a two-byte block count only when Value is non-empty, then the
    /// characters, and finally the Value bytes; item.IsUnicode is updated as a side effect.
    /// </summary>
    public static byte[] EncodeRichString(NameValue item)
    {
        ByteWriter writer = new ByteWriter();
        byte[] lengthBytes = BitConverter.GetBytes((ushort) item.Name.Length);
        writer.AddRange(lengthBytes);
        bool compressed = true;
        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(item.Name);
        byte[] buffer = new byte[item.Name.Length];
        for (int i = 0; i < buffer.Length; i++)
        {
            byte highByte = bytes[(i * 2) + 1];
            if (highByte != 0)
            {
                compressed = false;
                buffer = bytes;
                break;
            }
            buffer[i] = bytes[i * 2];
        }
        item.IsUnicode = !compressed;
        if ((item.Value != null) && (item.Value.Length > 0))
        {
            if (compressed)
            {
                // Bit 3 (value 8) marks the trailing Value block, and bit 0 marks the UTF-16 form.
                writer.Add(8);
            }
            else
            {
                writer.Add(9);
            }
            // The block count is the Value length divided by four with integer division, so 12
            // bytes give 3.
            writer.AddRange(BitConverter.GetBytes((ushort) (item.Value.Length / 4)));
            writer.AddRange(buffer);
            writer.AddRange(item.Value);
        }
        else
        {
            if (compressed)
            {
                writer.Add(0);
            }
            else
            {
                writer.Add(1);
            }
            writer.AddRange(buffer);
        }
        return writer.ToArray();
    }

    /// <summary>
    /// Uses the same header as EncodeRichString but always writes UTF-16 and never appends the
    /// Value bytes; EncodeValue yields those separately.
    /// </summary>
    public static byte[] EncodeUnicodeName(NameValue item)
    {
        ByteWriter writer = new ByteWriter();
        byte[] lengthBytes = BitConverter.GetBytes((ushort) item.Name.Length);
        writer.AddRange(lengthBytes);
        byte[] value = item.Value;
        if ((value != null) && (item.Value.Length > 0))
        {
            writer.Add(9);
            writer.AddRange(BitConverter.GetBytes((ushort) (item.Value.Length / 4)));
            writer.AddRange(System.Text.Encoding.Unicode.GetBytes(item.Name));
        }
        else
        {
            writer.Add(1);
            writer.AddRange(System.Text.Encoding.Unicode.GetBytes(item.Name));
        }
        return writer.ToArray();
    }

    /// <summary>
    /// Returns an empty array when Value is null or empty, and otherwise an array holding its
    /// bytes.
    /// </summary>
    public static byte[] EncodeValue(NameValue item)
    {
        ByteWriter writer = new ByteWriter();
        byte[] value = item.Value;
        if ((value != null) && (item.Value.Length > 0))
        {
            writer.AddRange(item.Value);
        }
        return writer.ToArray();
    }

    /// <summary>
    /// There is no flag byte here; the prefix counts characters, while the body holds
    /// Encoding.Default bytes, which can be more than one per character.
    /// </summary>
    public static byte[] EncodeShortAnsiString(string text)
    {
        ByteWriter writer = new ByteWriter();
        int written = writer.Add((byte) text.Length);
        System.Text.Encoding @default = System.Text.Encoding.Default;
        writer.AddRange(@default.GetBytes(text));
        return writer.ToArray();
    }

    public static byte[] EncodeShortString(string text)
    {
        // The check comes before anything is written because the count must fit in the single
        // prefix byte.
        if (text.Length > 0xff)
        {
            throw new SpreadsheetException(string.Format(ErrorMessages.ciz, 0xff));
        }
        ByteWriter writer = new ByteWriter();
        writer.Add((byte) text.Length);
        writer.AddRange(EncodeCharacters(text));
        return writer.ToArray();
    }

    public static string ReadShortString(byte[] data, int offset)
    {
        // The count byte sits at offset, the flag byte right after it, and the characters follow
        // the flag.
        ushort length = data[offset];
        return ReadCharacters(data, offset + 1, length);
    }

    public static byte[] WriteLongString(string text)
    {
        ByteWriter writer = new ByteWriter();
        byte[] lengthBytes = BitConverter.GetBytes((ushort) text.Length);
        writer.AddRange(lengthBytes);
        writer.AddRange(EncodeCharacters(text));
        return writer.ToArray();
    }

    public static string ReadLongString(byte[] data, int offset)
    {
        ushort length = BitConverter.ToUInt16(data, offset);
        string str = ReadCharacters(data, offset + 2, length);
        if (str == StringDecoder.Decode(XorHelper.XorString("", 0xe096), 0xf65c))
        {
            return string.Empty;
        }
        return str;
    }

    /// <summary>
    /// Gives the total bytes a long string takes: 2 for the count plus the flag and payload, so 3
    /// UTF-16 characters give 2 + 7 = 9.
    /// </summary>
    public static int GetLongStringSize(byte[] data, int offset)
    {
        ushort length = BitConverter.ToUInt16(data, offset);
        return (GetCharactersSize(data, offset + 2, length) + 2);
    }

    public static string ReadCharacters(byte[] data, int offset, ushort length)
    {
        // Only bit 0 of the flag is tested; other bits do not change how the characters are read.
        bool isUnicode = (data[offset] & 1) == 1;
        uint byteCount = length;
        if (isUnicode)
        {
            byteCount = length * 2u;
        }
        int count = (int) byteCount;
        if (isUnicode)
        {
            return System.Text.Encoding.Unicode.GetString(data, offset + 1, count);
        }
        // Compressed bytes are widened to UTF-16 by adding a zero high byte, so 41 42 becomes 41
        // 00 42 00 before decoding.
        byte[] bytes = new byte[count * 2];
        for (int i = 0; i < count; i++)
        {
            bytes[i * 2] = data[(offset + 1) + i];
            bytes[(i * 2) + 1] = 0;
        }
        return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Counts the flag byte plus the payload without decoding: a length of 3 gives 7 if UTF-16 and
    /// 4 if compressed.
    /// </summary>
    public static int GetCharactersSize(byte[] data, int offset, ushort length)
    {
        bool isUnicode = (data[offset] & 1) == 1;
        if (isUnicode)
        {
            return ((length * 2) + 1);
        }
        return (length + 1);
    }

    /// <summary>
    /// Writes the flag plus the characters but no count, so EncodeShortString and WriteLongString
    /// add the prefix; the output matches what ReadCharacters expects.
    /// </summary>
    public static byte[] EncodeCharacters(string text)
    {
        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
        byte[] characters = new byte[text.Length];
        bool compressed = true;
        for (int i = 0; i < characters.Length; i++)
        {
            byte highByte = bytes[(i * 2) + 1];
            if (highByte != 0)
            {
                compressed = false;
                characters = bytes;
                break;
            }
            characters[i] = bytes[i * 2];
        }
        ByteWriter writer = new ByteWriter();
        if (compressed)
        {
            writer.Add(0);
        }
        else
        {
            writer.Add(1);
        }
        writer.AddRange(characters);
        return writer.ToArray();
    }

    public static string ReadShortAnsiString(byte[] data, int offset)
    {
        ushort length = data[offset];
        return ReadAnsiCharacters(data, offset + 1, length);
    }

    public static string ReadLongAnsiString(byte[] data, int offset)
    {
        ushort length = BitConverter.ToUInt16(data, offset);
        return ReadAnsiCharacters(data, offset + 2, length);
    }

    /// <summary>
    /// Here length is a byte count, read from offset with no flag byte, which matches the layout
    /// EncodeShortAnsiString writes.
    /// </summary>
    public static string ReadAnsiCharacters(byte[] data, int offset, ushort length)
    {
        return System.Text.Encoding.Default.GetString(data, offset, length);
    }
}
