/*
 * Parses and builds a list of length-prefixed UTF-16 strings placed after an 8-byte header of
 * version and count. For each string it reads the byte length, decodes the string and moves the
 * position past it. The parameterless constructor writes version 8, count 1 and one string padded
 * to four bytes.
 */
using System;
using System.IO;
using System.Text;

class StringTable
{
    byte[] data;
    string[] strings;
    public StringTable(byte[] data)
    {
        this.data = data;
        this.ParseStrings();
    }

    public StringTable()
    {
        MemoryStream buffer = new MemoryStream();

        buffer.Write(System.BitConverter.GetBytes((UInt32)0x08), 0, 4);
        buffer.Write(System.BitConverter.GetBytes((UInt32)0x01), 0, 4);

        string name = "Business.Elements";
        int length = Encoding.Unicode.GetByteCount(name);
        buffer.Write(System.BitConverter.GetBytes((UInt32)length), 0, 4);
        buffer.Write(Encoding.Unicode.GetBytes(name), 0, length);
        // The 34-byte default name leaves 34 % 4 = 2, so two zero bytes restore four-byte
        // alignment.
        if (length % 4 == 2) buffer.Write(System.BitConverter.GetBytes((UInt16)0), 0, 2);

        this.data = buffer.ToArray();
    }

    private void ParseStrings()
    {
        // Each string takes at least four bytes, so Count is capped by the bytes after the header
        // before the array is allocated.
        if (this.Count > (uint)(this.data.Length - 8) / 4u)
            throw new ArgumentOutOfRangeException(nameof(Count));
        this.strings = new string[this.Count];

        int pos = 8;
        for (int i = 0; i < this.strings.Length; i++)
        {
            UInt32 len = System.BitConverter.ToUInt32(this.data, pos);
            this.strings[i] = System.Text.Encoding.Unicode.GetString(this.data, pos + 4, (int)len);
            pos += 4 + 4 + (int)len + (int)(len % 4);
        }
    }

    public UInt32 Version
    {
        get { return System.BitConverter.ToUInt32(this.data, 0); }
    }
    public UInt32 Count
    {
        get { return System.BitConverter.ToUInt32(this.data, 4); }
    }
    public string[] Strings
    {
        get { return strings; }
    }

    public byte[] ToBytes()
    {
        // The internal array itself is returned, so callers share it with this table.
        return this.data;
    }
}
