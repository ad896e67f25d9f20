/*
 * Reads a length-prefixed UTF-16 name, padded to four bytes, followed by three UShortPair values
 * placed four bytes apart. The parameterless constructor writes the name with its padding and then
 * three 32-bit ones. On little-endian hosts each of those parses as low 1, high 0.
 */
using System;
using System.IO;

class NamedHeaderStream : EncryptionInfo
{
    string headerName;
    UShortPair firstRef;
    UShortPair secondRef;
    UShortPair thirdRef;
    public NamedHeaderStream(Stream stream,
           EncryptionContext context,
           uint start,
           uint length
           )
           : base(stream, context, start, length)
    {
        uint len = System.BitConverter.ToUInt32(this.RawData, 0);
        this.headerName = System.Text.Encoding.Unicode.GetString(this.RawData, 4, (int)len);

        // Skips the length word, the name and its padding; for the 50-byte default name this gives
        // 4+50+2 = 56.
        int pos = 4 + (int)len + (int)(len % 4);

        this.firstRef = new UShortPair(this.RawData, pos);
        this.secondRef = new UShortPair(this.RawData, pos + 4);
        this.thirdRef = new UShortPair(this.RawData, pos + 8);
    }

    public NamedHeaderStream()
    {
        MemoryStream buffer = new MemoryStream();
        string name = "Business.UserOrganisation";
        int length = System.Text.Encoding.Unicode.GetByteCount(name);
        buffer.Write(System.BitConverter.GetBytes((UInt32)length), 0, 4);
        buffer.Write(System.Text.Encoding.Unicode.GetBytes(name), 0, length);
        // The 50-byte default name leaves 50 % 4 = 2, so two zero bytes are added to keep the
        // following words four-byte aligned.
        if (length % 4 == 2) buffer.Write(System.BitConverter.GetBytes((UInt16)0), 0, 2);

        buffer.Write(System.BitConverter.GetBytes((UInt32)0x01), 0, 4);
        buffer.Write(System.BitConverter.GetBytes((UInt32)0x01), 0, 4);
        buffer.Write(System.BitConverter.GetBytes((UInt32)0x01), 0, 4);
        this.RawData = buffer.ToArray();
    }

    public string HeaderName
    {
        get { return headerName; }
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
}
