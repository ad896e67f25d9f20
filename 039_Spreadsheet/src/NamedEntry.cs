/*
 * Parses and builds a record made of a total size, a part count, one block per part and a closing
 * label. Each part block is a 32-bit kind word (zero means stream), a byte length, the UTF-16 name
 * and padding up to a four-byte boundary. The label is a length-prefixed UTF-16 string. Parts are
 * returned with a "Stream:" or "Storage:" prefix. The parameterless constructor builds one stream
 * part and a label, then puts the size in front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

class NamedEntry
{
    byte[] data;
    int offset;
    string[] parts;
    string label;
    public NamedEntry(byte[] data, int offset)
    {
        this.data = data;
        this.offset = offset;

        this.Parse();
    }
    public NamedEntry()
    {
        ByteList buffer = new ByteList();

        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x01));//num of refs

        buffer.AddRange(System.BitConverter.GetBytes((UInt32)0x00));

        string name = "Business.ElementsRef";
        int length = Encoding.Unicode.GetByteCount(name);
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)length));
        buffer.AddRange(Encoding.Unicode.GetBytes(name));
        // A UTF-16 byte length is always even, so it is either a multiple of four or two short of
        // one. Two zero bytes restore the alignment.
        if (length % 4 == 2) buffer.AddRange(System.BitConverter.GetBytes((UInt16)0));


        string labelText = "ROOT ENTRY";
        length = Encoding.Unicode.GetByteCount(labelText);
        buffer.AddRange(System.BitConverter.GetBytes((UInt32)length));
        buffer.AddRange(Encoding.Unicode.GetBytes(labelText));
        if (length % 4 == 2) buffer.AddRange(System.BitConverter.GetBytes((UInt16)0));

        // The size counts itself: 76 bytes of body plus this 4-byte field gives 80.
        buffer.InsertRange(0, System.BitConverter.GetBytes((UInt32)(buffer.Count + 4)));

        this.data = buffer.ToArray();
        this.offset = 0;
    }

    private void Parse()
    {
        // Each part takes at least eight bytes, so PartCount is limited by the bytes left after
        // the 8-byte header.
        if (this.PartCount > (uint)(this.data.Length - this.offset - 8) / 8u)
            throw new ArgumentOutOfRangeException(nameof(PartCount));
        this.parts = new string[this.PartCount];

        int pos = this.offset + 8;
        for (int i = 0; i < this.parts.Length; i++)
        {
            bool isStream = System.BitConverter.ToUInt32(this.data, pos) == 0;

            string prefix;
            if (isStream) prefix = "Stream:";
            else prefix = "Storage:";

            UInt32 len = System.BitConverter.ToUInt32(this.data, pos + 4);
            this.parts[i] = prefix + System.Text.Encoding.Unicode.GetString(this.data, pos + 8, (int)len);
            // The 4+4 skip the kind and length words, and len % 4 skips the padding, which is 0 or
            // 2 for even lengths.
            pos += 4 + 4 + (int)len + (int)(len % 4);
        }

        // The label follows the last part directly and has no kind word.
        UInt32 len2 = System.BitConverter.ToUInt32(this.data, pos);
        this.label = System.Text.Encoding.Unicode.GetString(this.data, pos + 4, (int)len2);
    }

    public UInt32 Size
    {
        get { return System.BitConverter.ToUInt32(this.data, this.offset); }
    }
    public UInt32 PartCount
    {
        get { return System.BitConverter.ToUInt32(this.data, this.offset + 4); }
    }
    public string[] Parts
    {
        get { return parts; }
    }
    public string Label
    {
        get { return label; }
    }

    public byte[] ToBytes()
    {
        byte[] ret = new byte[this.Size];

        Array.Copy(this.data, this.offset, ret, 0, (int)this.Size);

        return ret;
    }
}
