/*
 * Collects binary records in a ByteWriter store: most records are appended at the end,
 * WriteFileHeader inserts its record before everything already written, and WriteAt overwrites
 * bytes in place. Position and Length both read the store's length, so reading Position just
 * before Append gives the offset of the record about to be written.
 */
using System;

/// <summary>
/// Builds a block of binary records in a growable byte store.
/// </summary>
internal class RecordWriter
{
    protected ByteWriter store;

    public RecordWriter()
    {
        store = new ByteWriter();
    }


    internal int Position
    {
        get { return store.Length; }
        set { store.Length = value; }
    }

    protected void WriteAtStart(byte[] block)
    {
        store.InsertRange(0, block);
    }

    internal void Append(byte[] block) { store.AddRange(block); }

    /// <summary>
    /// Replaces existing bytes without growing the store; for example, with 10 bytes stored, a
    /// 3-byte block at offset 2 replaces bytes 2 to 4. Ranges outside the checked bounds throw
    /// instead.
    /// </summary>
    internal void WriteAt(byte[] block, int offset)
    {
        if (offset > 0 && ((offset + block.Length) < store.Length))
        {
            for (int i = 0; i < block.Length; i++)
                store[offset + i] = block[i];
        }
        else
            throw new IndexOutOfRangeException(StringDecoder.Decode(XorHelper.XorString("", 61188), 58526));
    }

    /// <summary>
    /// Builds a 20-byte record of a 2-byte id, a 2-byte length of 16 and a 16-byte body, then
    /// places it at offset 0 so it comes first even when called last.
    /// </summary>
    internal void WriteFileHeader(FlagKind kind)
    {
        int length = 16;
        byte[] block = new byte[length + 4];
        BitConverter.GetBytes((UInt16) 0x0809).CopyTo(block, 0);
        BitConverter.GetBytes((UInt16) length).CopyTo(block, 2);
        BitConverter.GetBytes((UInt16) 0x0600).CopyTo(block, 4);
        BitConverter.GetBytes((UInt16) kind).CopyTo(block, 6);
        BitConverter.GetBytes((UInt16) 8326).CopyTo(block, 8);
        BitConverter.GetBytes((UInt16) 1997).CopyTo(block, 10);
        BitConverter.GetBytes((UInt32) 49353).CopyTo(block, 12);
        BitConverter.GetBytes((UInt32) 774).CopyTo(block, 16);

        WriteAtStart(block);
    }

    /// <summary>
    /// Appends a 4-byte record of a 2-byte value 10 followed by a 2-byte zero.
    /// </summary>
    internal void WriteVersionRecord()
    {
        byte[] block = new byte[4];
        BitConverter.GetBytes((UInt16) 10).CopyTo(block, 0);
        BitConverter.GetBytes((UInt16) 0).CopyTo(block, 2);
        Append(block);
    }

    public int Length
    {
        get { return store.Length; }
    }

    public byte[] ToArray()
    {
        return store.ToArray();
    }

    public void Clear()
    {
        store.Clear();
    }
}
