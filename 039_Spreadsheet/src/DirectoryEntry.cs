/*
 * Reads and writes one table-of-contents record inside a byte array. The record holds a 32-bit
 * data offset at byte 0, a 32-bit data size at byte 4, a 16-bit stream id at byte 8, a one-byte
 * name length in characters at byte 10, a flag byte at byte 11 and the UTF-16 name from byte 16.
 * The parsing constructor keeps the caller's array, so the setters write straight into that
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;

class DirectoryEntry
{
    byte[] data;
    int offset;
    string entryName;
    public DirectoryEntry(byte[] data, int dataoffset)
    {
        this.data = data;
        this.offset = dataoffset;
        ReadName();
    }

    public DirectoryEntry(string name)
    {
        // The buffer is sized like RecordLength: 16 header bytes, two bytes per character and two
        // trailing bytes, so a 5-character name gives 28 bytes.
        this.data = new byte[name.Length*2+2+16];
        this.offset = 0;

        // This length field is a single byte, so the cast keeps only the low eight bits of the
        // character count.
        this.NameLength = (byte)name.Length;
        // Bit 0 of byte 11 is what IsStreamFlag tests, so records built from a name always report
        // as streams.
        this.data[this.offset + 11] = 0x01;

        System.Text.UnicodeEncoding.Unicode.GetBytes(name).CopyTo(this.data, this.offset+16);
    }

    private void ReadName()
    {
        // The stored length counts characters, so it is doubled to get the UTF-16 byte count to
        // decode.
        entryName = System.Text.Encoding.Unicode.GetString(this.data, this.offset + 16, this.NameLength*2);
    }

    public UInt32 DataOffset { 
        get { return System.BitConverter.ToUInt32(this.data, this.offset+0); } 
        set { System.BitConverter.GetBytes(value).CopyTo(this.data, this.offset); }
    }
    public UInt32 DataSize
    {
        get { return System.BitConverter.ToUInt32(this.data, this.offset + 4); }
        set { System.BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 4); }
    }
    public UInt16 StreamId
    {
        get { return System.BitConverter.ToUInt16(this.data, this.offset + 8); }
        set { System.BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 8); }
    }
    public byte NameLength
    {
        get { return this.data[this.offset + 10]; }
        set { this.data[this.offset + 10] = value; } //length of name
    }
    public bool IsStreamFlag
    {
        get { return (this.data[this.offset + 11] & 0x01) == 1; }
    }
    public UInt32 RecordLength
    {
        get { return (this.NameLength * 2u) + 2u + 16u; } //length of struct
    }
    public string Name  //zero terminated
    {
        get { return entryName; }
    }

    public byte[] ToBytes()
    {
        byte[] ret = new byte[this.RecordLength];
        System.Array.Copy(this.data, this.offset, ret, 0, this.RecordLength);
        return ret;
    }
}
