/*
 * Parses a header made of two 32-bit words, two length-prefixed UTF-16 names each padded to four
 * bytes, and three UShortPair values. It records where the parsed part ends so callers can read
 * the data that follows. The parameterless constructor builds a default header, and ToBytes
 * returns its first EndOffset bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

class PropertyHeader
{
    byte[] data;
    string firstName;
    string secondName;
    UShortPair firstRef;
    UShortPair secondRef;
    UShortPair thirdRef;
    UInt32 endOffset;
    public PropertyHeader(byte[] data)
    {
        this.data = data;
        Parse();
    }

    public PropertyHeader()
    {
        ByteList buffer = new ByteList();

        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x01));

        string name = "Business.UserOrganisation";
        int length = System.Text.Encoding.Unicode.GetByteCount(name);
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)length));
        buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(name));
        if (length % 4 == 2) buffer.AddRange(System.BitConverter.GetBytes((UInt16)0));

        // The size is inserted at this point, so it counts only the leading block: 4+4+50+2 = 60
        // body bytes plus itself gives 64. The second name and the later fields are appended
        // afterwards and are not counted.
        buffer.InsertRange(0, System.BitConverter.GetBytes((UInt32)(buffer.Count + 4)));


        string secondName = "Business.UserProfiles";
        length = System.Text.Encoding.Unicode.GetByteCount(secondName);
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)length));
        buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(secondName));
        if (length % 4 == 2) buffer.AddRange(System.BitConverter.GetBytes((UInt16)0));

        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x01));
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x01));
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x01));

        // Twelve zero bytes follow the three reference words, and endOffset, taken from
        // buffer.Count, includes them.
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x00));
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x00));
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x00));

        this.endOffset = (UInt32)buffer.Count;
        this.data = buffer.ToArray();
    }

    private void Parse()
    {
        // Parsing starts past the two leading words, which FormatVersion and Flags read directly
        // from bytes 0 and 4.
        int pos = 8;

        UInt32 len = System.BitConverter.ToUInt32(this.data, pos);
        this.firstName = System.Text.Encoding.Unicode.GetString(this.data, pos + 4, (int)len);
        // len % 4 skips the two padding bytes that follow a name whose byte length is two short of
        // a multiple of four.
        pos += 4 + (int)len + (int)(len % 4);

        len = System.BitConverter.ToUInt32(this.data, pos);
        this.secondName = System.Text.Encoding.Unicode.GetString(this.data, pos + 4, (int)len);
        pos += 4 + (int)len + (int)(len % 4);


        this.firstRef = new UShortPair(this.data, pos);
        this.secondRef = new UShortPair(this.data, pos + 4);
        this.thirdRef = new UShortPair(this.data, pos + 8);

        // The three pairs take four bytes each, so the parsed header ends 12 bytes after pos.
        this.endOffset = (UInt32)(pos + 12);
    }

    /// <summary>
    /// In a header built by the parameterless constructor, this word is the inserted size, 64, and
    /// Flags reads the 1 that was written first.
    /// </summary>
    public UInt32 FormatVersion
    {
        get { return System.BitConverter.ToUInt32(this.data, 0); }
    }
    public UInt32 Flags
    {
        get { return System.BitConverter.ToUInt32(this.data, 4); }
    }
    public string FirstName
    {
        get { return firstName; }
    }
    public string SecondName
    {
        get { return secondName; }
    }
    public UShortPair FirstRef
    {
        get { return firstRef; }
    }
    public UShortPair SecondRef
    {
        get { return secondRef; }
    }
    public UShortPair ThirdRef
    {
        get { return thirdRef; }
    }
    public UInt32 EndOffset
    {
        get { return endOffset; }
    }
    public byte[] ToBytes()
    {
        // Copies only up to endOffset, leaving out anything the caller's array holds after the
        // header.
        byte[] ret = new byte[this.endOffset];
        Array.Copy(this.data, 0, ret, 0, this.endOffset);
        return ret;
    }
}
