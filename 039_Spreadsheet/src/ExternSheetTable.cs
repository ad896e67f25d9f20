/*
 * Holds a table of six-byte entries, each made of three 16-bit values, after a 16-bit count at
 * body offset 0, and grows it by rebuilding the whole buffer. The getters compare the index with
 * EntryCount and return -1 beyond it, but the setters write without that check. AddEntry and
 * FindOrAddEntry both copy the record into a buffer six bytes longer, update the length at byte 2
 * and the count at byte 4, and append the entry. FindOrAddEntry first scans for an identical
 * triple.
 */
using System;
using System.Text;

internal class ExternSheetTable : ShowFlagRecord
{
    /// <summary>
    /// Caches the detected kind, so Kind repeats its check only until AddIn has been found.
    /// </summary>
    private NameKind kind = default(NameKind);

    internal ExternSheetTable(byte[] data) : this(data, 0u)
    {
    }

    internal ExternSheetTable(byte[] data, uint offset) : base(data, offset)
    {
    }

    // Creates an empty table: record type, body length and a zero entry count.
    internal ExternSheetTable()
    {
        recordData = new byte[6];
        BitConverter.GetBytes((ushort)23).CopyTo(recordData, 0);
        // A body length of 2 covers just the count word, so a new table is 6 bytes long in all.
        BitConverter.GetBytes((ushort)2).CopyTo(recordData, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(recordData, 4);
    }

    public char[] ReadText()
    {
        // Skips the first body byte and decodes the remaining BodyLength - 1 bytes with
        // Encoding.Default.
        return Encoding.Default.GetChars(recordData, BodyOffset + 1, BodyLength - 1);
    }

    public NameKind Kind
    {
        get
        {
            if (IsEnabled)
                return default(NameKind);

            // A two-byte body whose count word equals 0x3A01 is taken as an add-in marker rather
            // than as a count.
            if (kind == default(NameKind) && BodyLength == 2 && EntryCount == 0x3A01)
                kind = NameKind.AddIn;

            return kind;
        }
    }

    public ushort EntryCount
    {
        get { return ReadUInt16(0); }
    }

    public int GetFirstValue(ushort index)
    {
        // Entry n starts at 2 + 6n; for example, index 2 reads its first value at 14, its second
        // at 16 and its third at 18.
        if (index < EntryCount)
            return ReadUInt16(index * 6 + 2);
        return -1;
    }

    public int GetSecondValue(ushort index)
    {
        if (index < EntryCount)
            return ReadUInt16(index * 6 + 4);
        return -1;
    }

    public void SetSecondValue(ushort index, ushort value)
    {
        // Unlike the getter, this writes without checking the index against EntryCount.
        WriteUInt16(value, index * 6 + 4);
    }

    public int GetThirdValue(ushort index)
    {
        if (index < EntryCount)
            return ReadUInt16(index * 6 + 6);
        return -1;
    }

    public void SetThirdValue(ushort index, ushort value)
    {
        WriteUInt16(value, index * 6 + 6);
    }

    public void AddEntry(ushort first, ushort second, ushort third)
    {
        byte[] buffer = new byte[TotalLength + 6];
        // Copies this record from HeaderOffset into a fresh array starting at 0; the six spare
        // bytes at the end take the new entry.
        Buffer.BlockCopy(recordData, HeaderOffset, buffer, 0, TotalLength);
        // The body length is the new size minus the 4-byte header; for example, one entry grows
        // the buffer from 6 to 12 bytes, giving body length 8.
        BitConverter.GetBytes((ushort)(buffer.Length - 4)).CopyTo(buffer, 2);
        // EntryCount still reads the old buffer at this point, because recordData is replaced only
        // at the end.
        BitConverter.GetBytes((ushort)(EntryCount + 1)).CopyTo(buffer, 4);
        BitConverter.GetBytes(first).CopyTo(buffer, TotalLength);
        BitConverter.GetBytes(second).CopyTo(buffer, TotalLength + 2);
        BitConverter.GetBytes(third).CopyTo(buffer, TotalLength + 4);
        recordData = buffer;
    }

    // Returns the index of a matching entry, appending a new one when none matches.
    public int FindOrAddEntry(FormatDefaults entry)
    {
        // A match needs all three values to be equal, and the first matching index wins, so a
        // later duplicate is never returned.
        for (ushort index = 0; index < EntryCount; index++)
        {
            if (GetFirstValue(index) == entry.ValueIndex
                && GetSecondValue(index) == entry.ValueOffset
                && GetThirdValue(index) == entry.ValueLength)
                return index;
        }

        byte[] buffer = new byte[TotalLength + 6];
        Buffer.BlockCopy(recordData, HeaderOffset, buffer, 0, TotalLength);
        BitConverter.GetBytes((ushort)(buffer.Length - 4)).CopyTo(buffer, 2);
        BitConverter.GetBytes((ushort)(EntryCount + 1)).CopyTo(buffer, 4);
        // ValueIndex is cast to ushort when it is stored.
        BitConverter.GetBytes((ushort)entry.ValueIndex).CopyTo(buffer, TotalLength);
        BitConverter.GetBytes(entry.ValueOffset).CopyTo(buffer, TotalLength + 2);
        BitConverter.GetBytes(entry.ValueLength).CopyTo(buffer, TotalLength + 4);
        recordData = buffer;

        // EntryCount now reads the replaced buffer, so subtracting one gives the index of the
        // appended entry.
        return EntryCount - 1;
    }
}
