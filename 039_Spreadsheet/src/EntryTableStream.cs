/*
 * Holds a table of NamedEntry records placed after an 8-byte header that gives the version and the
 * entry count. Parsing walks the records end to end. The parameterless constructor builds a table
 * with version 8 and one default entry.
 */
using System;
using System.IO;

class EntryTableStream : EncryptionInfo
{
    NamedEntry[] entries;
    public EntryTableStream(Stream stream,
           EncryptionContext context,
           uint start,
           uint length
           )
           : base(stream, context, start, length)
    {
        this.ParseEntries();
    }

    public EntryTableStream()
    {
        MemoryStream buffer = new MemoryStream();
        buffer.Write(System.BitConverter.GetBytes((UInt32)0x08), 0, 4);
        buffer.Write(System.BitConverter.GetBytes((UInt32)0x01), 0, 4);

        buffer.Write(new NamedEntry().ToBytes(), 0, (int)new NamedEntry().Size);

        this.RawData = buffer.ToArray();
    }

    private void ParseEntries()
    {
        // Each record needs at least four bytes, so a count larger than the remaining bytes
        // divided by four is rejected before the array is allocated.
        if (this.EntryCount > (uint)(this.RawData.Length - 8) / 4u)
            throw new ArgumentOutOfRangeException(nameof(EntryCount));
        this.entries = new NamedEntry[this.EntryCount];

        int pos = 8;
        // Each record begins with its own total size, and that size moves pos to the start of the
        // next record.
        for (int i = 0; i < this.entries.Length; i++)
        {
            this.entries[i] = new NamedEntry(this.RawData, pos);
            pos += (int)this.entries[i].Size;
        }
    }

    public UInt32 Version
    {
        get { return System.BitConverter.ToUInt32(this.RawData, 0); }
    }
    public UInt32 EntryCount
    {
        get { return System.BitConverter.ToUInt32(this.RawData, 4); }
    }
    public NamedEntry[] Entries
    {
        get { return entries; }
    }
}
