/*
 * Holds a table of strings whose entries can run past the end of the record body into separately
 * registered continuation chunks, and turns them into a list of texts and a parallel list of
 * parsed entries. RegisterChunk must be called for every chunk, in order, before ReadEntries,
 * because ReadEntries walks chunkOffsets from its first element and reads each chunk out of the
 * same recordData array. ReadEntries parses strings one after another, starting past the two
 * 32-bit counts. A string that crosses a chunk boundary is stitched together in a private buffer
 * and re-parsed from it. GetString and GetEntry then look entries up by position, returning a
 * placeholder text or null past the end.
 */
using System;
using System.Linq;
using System.Text;

internal class StringTableRecord : RecordBase
{
    /// <summary>
    /// Filled by ReadEntries; strings[i] is always the Text of entries[i], since both are appended
    /// together.
    /// </summary>
    private StringList strings;
    private EntryList2 entries;

    private uint continuedLength = 0;
    /// <summary>
    /// Absolute positions in recordData of each registered chunk header. A header is 4 bytes with a
    /// 16-bit body length at +2, and ReadEntries consumes the headers by the index c.
    /// </summary>
    private OffsetList chunkOffsets = new OffsetList();

    internal StringTableRecord(byte[] a, uint b)
        : base(a, b)
    { }

    internal StringTableRecord(byte[] a)
        : this(a, 0)
    { }

    public uint TotalCount
    {
        get
        {
            return this.ReadUInt32(0);
        }
    }

    public uint UniqueCount
    {
        get
        {
            return this.ReadUInt32(4);
        }
    }

    /// <summary>
    /// Walks the strings with x as the absolute read position, chunkEnd as the end of the current
    /// chunk body and c as the index of that chunk in chunkOffsets, where -1 means the main record
    /// body. It stops after UniqueCount strings or once c runs past the last chunk. Calling it
    /// again rebuilds both lists from scratch.
    /// </summary>
    public void ReadEntries()
    {
        // Preallocation is capped by the data length, so a large count read from the data cannot
        // force a huge allocation; the lists still grow if more strings are read.
        int capacity = (int)Math.Min(this.TotalCount, (uint)this.recordData.Length);
        this.strings = new StringList(capacity);
        this.entries = new EntryList2(capacity);
        // Strings start after the two 32-bit counts at body offsets 0 and 4.
        int i = bodyOffset + 8;
        uint x = (uint)i;
        uint chunkEnd = (uint)(bodyOffset + BodyLength);
        // -1 marks that reading is still inside the main body; the first overflow moves c to 0,
        // the first registered chunk.
        int c = -1;
        int strsCnt = 0;

        while (strsCnt < UniqueCount && c < chunkOffsets.Count)
        {
            // Parsed in place. TotalSize spans header, characters and trailer, while HeaderSize
            // and TrailerSize are the bytes before and after the characters.
            ReferenceRecord2 sst_sg_str = new ReferenceRecord2(recordData, x);

            uint sst_sg_str_sz1 = sst_sg_str.TotalSize;
            uint sst_sg_str_sz2 = sst_sg_str.HeaderSize;
            uint sst_sg_str_sz3 = sst_sg_str.TrailerSize;
            uint sst_sg_str_len = sst_sg_str.CharCount;

            // The string does not end inside the current chunk, so its pieces are gathered into
            // buff1 in the layout of one contiguous string.
            if ((x + sst_sg_str_sz1) > chunkEnd)
            {
                c++;

                // Twice the string's size leaves room for single-byte pieces that get widened to
                // two bytes; the data length caps it against a bogus size.
                byte[] buff1 = new byte[Math.Min((long)sst_sg_str_sz1 * 2, (long)recordData.Length * 2)];

                uint offset = 0;

                // Copies the part that lies in the current chunk, header included, so buff1 keeps
                // the string's original header and width flag.
                Buffer.BlockCopy(recordData, (int)x, buff1, (int)offset, (int)(chunkEnd - x));
                offset = chunkEnd - x;

                int charsLeft;

                // Characters not yet copied: those that fit between the header and chunkEnd are
                // subtracted. Example: 10 two-byte characters, a 3-byte header and 9 bytes left in
                // the chunk give 10 - 6/2 = 7. A zero or negative result means the split fell
                // inside the trailer.
                if (sst_sg_str.IsUnicode)
                    charsLeft = (int)(sst_sg_str_len - (chunkEnd - x - sst_sg_str_sz2) / 2);
                else
                    charsLeft = (int)(sst_sg_str_len - (chunkEnd - x - sst_sg_str_sz2));

                // Bytes of the whole string that lie past chunkEnd, trailer included.
                int bytesLeft = (int)(x + sst_sg_str_sz1 - chunkEnd);

                uint chunk_id;
                uint chunk_len;

                do
                {
                    // Each continuation chunk has a 16-bit body length at +2. When characters
                    // remain, a width flag byte sits at +4 and the characters start at +5.
                    chunk_id = chunkOffsets[c];
                    chunk_len = BitConverter.ToUInt16(recordData, (int)chunk_id + 2);
                    byte fg = Buffer.GetByte(recordData, (int)chunk_id + 4);

                    // Only trailer bytes remain; they follow the chunk header directly, without a
                    // flag byte.
                    if (charsLeft <= 0)
                    {
                        // The rest does not fit in this chunk, so the whole body is taken and
                        // reading moves to the next chunk.
                        if (bytesLeft > chunk_len)
                        {
                            Buffer.BlockCopy(recordData, (int)chunk_id + 4, buff1, (int)offset, (int)chunk_len);

                            offset += chunk_len;
                            x = chunk_id + 4 + chunk_len;
                            bytesLeft -= (int)chunk_len;
                            c++;
                        }
                        else
                        {
                            // When fewer bytes remain than the trailer length and the count is
                            // odd, the first body byte is skipped and the count is raised by one,
                            // which also moves x one byte further.
                            if (bytesLeft < sst_sg_str_sz3
                                && bytesLeft % 2 != 0)
                            {
                                Buffer.BlockCopy(recordData, (int)chunk_id + 4 + 1, buff1, (int)offset, bytesLeft);
                                bytesLeft++;
                            }
                            else
                            {
                                Buffer.BlockCopy(recordData, (int)chunk_id + 4, buff1, (int)offset, bytesLeft);
                            }

                            offset += (uint)bytesLeft;

                            x = (uint)(chunk_id + 4 + bytesLeft);
                            bytesLeft = 0;
                        }
                    }
                    else
                    {
                        // The chunk holds single-byte characters but the string began as two-byte.
                        // The characters are decoded with Encoding.Default and re-encoded as
                        // UTF-16, so buff1 stays in the width its header states.
                        if (fg == 0 && sst_sg_str.IsUnicode)
                        {
                            // More characters remain than this chunk holds, so all of its
                            // characters are taken, the count drops by chunk_len - 1 (the flag
                            // byte excluded) and reading moves to the next chunk.
                            if (charsLeft > chunk_len)
                            {
                                string str = Encoding.Default.GetString(recordData, (int)chunk_id + 5, (int)chunk_len - 1);
                                byte[] chcs = Encoding.Unicode.GetBytes(str);
                                Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                offset += (uint)chcs.Length;
                                x = chunk_id + 4 + chunk_len;
                                charsLeft -= (int)(chunk_len - 1);
                                c++;
                            }
                            else
                            {
                                // The last characters fit but the trailer spills over, so the
                                // characters and the leading trailer bytes are copied and
                                // bytesLeft carries the rest. Example: 3 characters left, a
                                // trailer of 8 and chunk_len 6 give 1 flag byte + 3 characters + 2
                                // trailer bytes here, and bytesLeft = 3 + 8 - 5 = 6.
                                if (charsLeft + sst_sg_str_sz3 > chunk_len) // потрібно зачитати останній символ і байти формату
                                {
                                    string str = Encoding.Default.GetString(recordData, (int)chunk_id + 5, (int)charsLeft);
                                    byte[] chcs = Encoding.Unicode.GetBytes(str);
                                    Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft),
                                        buff1, (int)(offset + chcs.Length),
                                        (int)(chunk_len - charsLeft - 1));

                                    offset += (uint)(chcs.Length + chunk_len - charsLeft - 1);
                                    x = chunk_id + 4 + chunk_len;

                                    bytesLeft = (int)(charsLeft + sst_sg_str_sz3 - (chunk_len - 1));
                                    charsLeft = 0;
                                    c++;
                                }
                                else
                                {
                                    string str = Encoding.Default.GetString(recordData, (int)chunk_id + 5, (int)charsLeft);
                                    byte[] chcs = Encoding.Unicode.GetBytes(str);
                                    Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft),
                                        buff1, (int)(offset + chcs.Length), (int)(sst_sg_str_sz3));

                                    offset += (uint)chcs.Length + sst_sg_str_sz3;

                                    // Everything ended inside this chunk, so x points just past
                                    // the trailer and the do loop ends.
                                    x = (uint)(chunk_id + 5 + charsLeft + sst_sg_str_sz3);

                                    bytesLeft = 0;
                                    charsLeft = 0;
                                }
                            }
                        }
                        else if (fg == 1 && !sst_sg_str.IsUnicode)
                        {
                            // Opposite case: the string is single-byte but this chunk is two-byte,
                            // so the chunk is decoded as UTF-16 and re-encoded with
                            // Encoding.Default. The three branches mirror those above, with two
                            // chunk bytes per remaining character.
                            if (charsLeft * 2 > chunk_len)
                            {
                                string str = Encoding.Unicode.GetString(recordData, (int)chunk_id + 5, (int)chunk_len - 1);
                                byte[] chcs = Encoding.Default.GetBytes(str);
                                Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                offset += (uint)chcs.Length;
                                x = chunk_id + 4 + chunk_len;
                                charsLeft -= (int)chunk_len / 2;
                                c++;
                            }
                            else
                            {
                                if (charsLeft * 2 + sst_sg_str_sz3 > chunk_len) // потрібно зачитати останній символ і байти формату
                                {
                                    string str = Encoding.Unicode.GetString(recordData, (int)chunk_id + 5, (int)charsLeft * 2);
                                    byte[] chcs = Encoding.Default.GetBytes(str);
                                    Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft * 2),
                                        buff1, (int)(offset + chcs.Length),
                                        (int)(chunk_len - charsLeft * 2 - 1));

                                    offset += (uint)(chcs.Length + chunk_len - charsLeft * 2 - 1);
                                    x = chunk_id + 4 + chunk_len;

                                    bytesLeft = (int)(charsLeft * 2 + sst_sg_str_sz3 - (chunk_len - 1));
                                    charsLeft = 0;
                                    c++;
                                }
                                else
                                {
                                    string str = Encoding.Unicode.GetString(recordData, (int)chunk_id + 5, (int)charsLeft * 2);
                                    byte[] chcs = Encoding.Default.GetBytes(str);
                                    Buffer.BlockCopy(chcs, 0, buff1, (int)offset, chcs.Length);

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft * 2),
                                        buff1, (int)(offset + chcs.Length), (int)(sst_sg_str_sz3));

                                    offset += (uint)chcs.Length + sst_sg_str_sz3;

                                    x = (uint)(chunk_id + 5 + charsLeft * 2 + sst_sg_str_sz3);
                                    bytesLeft = 0;
                                    charsLeft = 0;
                                }
                            }
                        }
                        else
                        {
                            // The chunk width matches the string, so bytes are copied as they are;
                            // k is the number of bytes per character.
                            int k = 1;
                            if (sst_sg_str.IsUnicode)
                                k = 2;

                            if (charsLeft * k > chunk_len)
                            {
                                Buffer.BlockCopy(recordData, (int)chunk_id + 5, buff1, (int)offset, (int)(chunk_len - 1));
                                offset += chunk_len - 1;
                                x = chunk_id + 4 + chunk_len;
                                charsLeft -= (int)(chunk_len - 1) / k;
                                c++;
                            }
                            else
                            {
                                if (charsLeft * k + sst_sg_str_sz3 > chunk_len) // потрібно зачитати останній символ і байти формату
                                {
                                    Buffer.BlockCopy(recordData, (int)chunk_id + 5, buff1, (int)offset, (int)(charsLeft * k));
                                    offset += (uint)(charsLeft * k);

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft * k),
                                        buff1, (int)offset,
                                        (int)(chunk_len - charsLeft * k - 1));

                                    offset += (uint)(chunk_len - charsLeft * k - 1);
                                    x = chunk_id + 4 + chunk_len;

                                    bytesLeft = (int)(charsLeft * k + sst_sg_str_sz3 - (chunk_len - 1));
                                    charsLeft = 0;
                                    c++;
                                }
                                else
                                {
                                    Buffer.BlockCopy(recordData, (int)chunk_id + 5, buff1, (int)offset, (int)(charsLeft * k));

                                    Buffer.BlockCopy(recordData, (int)(chunk_id + 5 + charsLeft * k),
                                        buff1, (int)(offset + charsLeft * k), (int)(sst_sg_str_sz3));

                                    offset += (uint)(charsLeft * k + sst_sg_str_sz3);

                                    x = (uint)(chunk_id + 5 + charsLeft * k + sst_sg_str_sz3);

                                    // If the string ended exactly at the next chunk header, that
                                    // 4-byte header is skipped and chunk_id and chunk_len move on,
                                    // so the chunkEnd computed after the loop refers to that
                                    // chunk.
                                    if (c + 1 < chunkOffsets.Count && x == chunkOffsets[c + 1])
                                    {
                                        x += 4;
                                        c++;
                                        if (c < chunkOffsets.Count)
                                        {
                                            chunk_id = chunkOffsets[c];
                                            chunk_len = BitConverter.ToUInt16(recordData, (int)chunk_id + 2);
                                        }
                                    }

                                    bytesLeft = 0;
                                    charsLeft = 0;
                                }
                            }
                        }
                    }
                }
                while (charsLeft > 0 || bytesLeft > 0);

                // Re-parsed from the stitched buffer so that Text is read from one contiguous
                // copy.
                sst_sg_str = new ReferenceRecord2(buff1, 0);
                // Reading continues in the chunk where the string ended.
                chunkEnd = chunk_id + 4 + chunk_len;

            }
            else
            {
                // The string fit; x moves past it.
                x += sst_sg_str_sz1;

                // A string ending exactly at chunkEnd means the next chunk starts here, and its
                // 4-byte header is skipped; this assumes that header begins right at chunkEnd.
                // When no chunk is left, c equals the count and the outer loop stops.
                if (x == chunkEnd)
                {
                    x += 4;
                    c++;
                    if (c < chunkOffsets.Count)
                        chunkEnd = chunkOffsets[c] + 4 + BitConverter.ToUInt16(recordData, (int)chunkOffsets[c] + 2);
                }
            }

            // Both lists get the entry at the same index, which GetString and GetEntry rely on.
            this.strings.Add(sst_sg_str.Text);
            this.entries.Add(sst_sg_str);
            strsCnt++;
        }
    }

    /// <summary>
    /// An out-of-range position yields a text naming the index instead of throwing. ReadEntries
    /// must have run first, because strings is null before it.
    /// </summary>
    public string GetString(uint a)
    {
        if (a < this.strings.Count)
            return this.strings[(int)a];

        return "Unknown index " + a;
    }

    /// <summary>
    /// Uses the same bound as GetString, checked against strings.Count, which equals the entry
    /// count; returns null past the end.
    /// </summary>
    public ReferenceRecord2 GetEntry(uint a)
    {
        if (a < this.strings.Count)
            return this.entries[(int)a];

        return null;
    }

    /// <summary>
    /// Chunks must be registered in the order they follow the record, since ReadEntries takes them
    /// by ascending index. The stored offset is used as a position in this record's recordData.
    /// </summary>
    public void RegisterChunk(EmptyRecord2 a)
    {
        this.chunkOffsets.Add((uint)a.HeaderOffset);
        this.continuedLength += (uint)a.TotalLength;
    }
}
