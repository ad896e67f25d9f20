/*
 * Reads values out of a byte buffer held in cachedData, which is filled either by the base stream
 * constructor or from an array the caller passes in, and writes values in a matching layout. The
 * readers take a byte offset into cachedData and decode three kinds of value: strings in a code
 * page or in UTF-16, typed strings whose leading 16-bit tag selects the encoding, and pairs of
 * 32-bit integers. Each static writer appends a record type and an offset to one writer, and the
 * tagged value bytes to a second writer. Adding offsetIndex makes that offset point at where the
 * value starts in the value area. EncodeString emits the same tag, length field and layout that
 * ReadTypedValue expects for tag 0x1e.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class BinaryRecordReader : BlockChainStream
{
#region constructors

    public BinaryRecordReader(System.IO.Stream fileStream, IAllocationTable iff, uint offset, uint nextOffset)
        : base(fileStream, iff, offset, nextOffset)
    {
    }

    /// <summary>
    /// Wraps an existing array without any stream, so every reader works directly on that array;
    /// startBlock is set to 0.
    /// </summary>
    public BinaryRecordReader(byte[] buffer)
    {
        cachedData = buffer;
        startBlock = 0;
    }

#endregion constructors

#region public members (properties)

    /// <summary>
    /// Reads the unsigned 32-bit value at byte 24 of cachedData, so the buffer must hold at least
    /// 28 bytes.
    /// </summary>
    protected uint HeaderFlags
    {
        get
        {
            return BitConverter.ToUInt32(cachedData, 24);
        }
    }

#endregion public members (properties)

#region protected functions

    /// <summary>
    /// Copies bytes from offset until charCount bytes have been read or a zero byte appears, so
    /// charCount is a byte count and a terminator ends the string early. Code page 65001 goes to
    /// Encoding.UTF8 and any other page to Encoding.GetEncoding, which throws for a page it does
    /// not know.
    /// </summary>
    protected string ReadCodePageString(int offset, uint charCount, ushort codePage)
    {
        ByteWriter
        str = new ByteWriter();

        for (int iCharIndex = 0; iCharIndex < charCount; iCharIndex++)
        {
            byte b = cachedData[offset + iCharIndex];

            if (b == 0)
            {
                break;
            }

            str.Add(cachedData[offset + iCharIndex]);
        }

        if (codePage == 65001)
        {
            return Encoding.UTF8.GetString(str.ToArray(), 0, str.Length);
        }

        Encoding encoding = Encoding.GetEncoding(codePage);

        return encoding.GetString(str.ToArray(), 0, str.Length);
    }

    protected string ReadUnicodeString(int offset, uint charCount)
    {
        ByteWriter
            str = new ByteWriter();

        // Steps two bytes at a time and stops at a 00 00 pair. charCount is a byte count, so an
        // odd count drops the last byte: charCount 7 reads bytes 0 to 5.
        for (int iCharIndex = 0; iCharIndex < charCount - 1; iCharIndex += 2)
        {
            byte lowByte = cachedData[offset + iCharIndex];
            byte highByte = cachedData[offset + iCharIndex + 1];

            if (lowByte == 0 && highByte == 0)
            {
                break;
            }

            str.Add(cachedData[offset + iCharIndex]);
            str.Add(cachedData[offset + iCharIndex + 1]);
        }

        return Encoding.Unicode.GetString(str.ToArray(), 0, str.Length);
    }

    /// <summary>
    /// Expected layout at offset: a 16-bit tag, two skipped bytes, a 32-bit length, then the string
    /// data starting at offset + 8.
    /// </summary>
    protected string ReadTypedValue(int offset, ushort codePage)
    {
        const short
        WINDOWS_UNICODE_STRING = 0x1e;

        short opcode = BitConverter.ToInt16(cachedData, offset);

        offset += 4; // skip other 4 bytes

        uint strLen = BitConverter.ToUInt32(cachedData, offset);

        offset += 4;

        // Tag 0x1e holds code-page text whose length is in bytes. Tag 0x1f holds UTF-16 text whose
        // length is in characters, so strLen * 2 bytes are read. Any other tag returns null.
        switch (opcode)
        {
            case WINDOWS_UNICODE_STRING:
                {
                    ByteWriter str = new ByteWriter();

                    for (int iCharIndex = 0; iCharIndex < strLen; iCharIndex++)
                    {
                        byte b = cachedData[offset + iCharIndex];

                        if (b == 0)
                        {
                            break;
                        }

                        str.Add(cachedData[offset + iCharIndex]);
                    }

                    if (codePage == 65001)
                    {
                        return Encoding.UTF8.GetString(cachedData, offset, (int)strLen);
                    }

                    Encoding encoding = Encoding.GetEncoding(codePage);

                    return encoding.GetString(str.ToArray(), 0, str.Length);
                }
            case 0x1f:
                {
                    return ReadUnicodeString(offset, strLen * 2);
                }
        }

        return null;
    }

    /// <summary>
    /// Skips a 4-byte tag, then reads the column at offset + 4 and the row at offset + 8, the same
    /// layout that WritePairValue emits.
    /// </summary>
    protected GridPoint ReadIntPair(int offset)
    {
        GridPoint dimensions = default(GridPoint);

        offset += 4; // skip 4 bytes

        dimensions.Column = BitConverter.ToInt32(cachedData, offset);

        offset += 4; // skip 4 bytes

        dimensions.Row = BitConverter.ToInt32(cachedData, offset);

        return dimensions;
    }

    /// <summary>
    /// Every writer follows one pattern. The offset is offsetIndex plus the length of chunkToAdd
    /// taken before the value is appended, so with offsetIndex 16 and 12 bytes already in
    /// chunkToAdd the recorded offset is 28.
    /// </summary>
    protected static void WriteStringValue(ByteWriter data, ByteWriter chunkToAdd, uint recType, uint offsetIndex, string s, ushort codePage)
    {
        data.AddRange(BitConverter.GetBytes(recType));
        data.AddRange(BitConverter.GetBytes((uint)(offsetIndex + chunkToAdd.Length)));

        chunkToAdd.AddRange(EncodeString(s, codePage));
    }

    protected static void WritePairValue(ByteWriter data, ByteWriter chunkToAdd, uint recType, uint offsetIndex, GridPoint dimensions)
    {
        data.AddRange(BitConverter.GetBytes(recType));
        data.AddRange(BitConverter.GetBytes((uint)(offsetIndex + chunkToAdd.Length)));

        // Tag 0x40, then the column and then the row, 12 bytes in all.
        chunkToAdd.AddRange(BitConverter.GetBytes(0x40u));

        chunkToAdd.AddRange(BitConverter.GetBytes((uint)dimensions.Column));
        chunkToAdd.AddRange(BitConverter.GetBytes((uint)dimensions.Row));
    }

    protected static void WriteShortValue(ByteWriter data, ByteWriter chunkToAdd, uint recType, uint offsetIndex, short value)
    {
        data.AddRange(BitConverter.GetBytes(recType));
        data.AddRange(BitConverter.GetBytes((uint)(offsetIndex + chunkToAdd.Length)));

        // Tag 0x02, the 16-bit value and two zero bytes, so this entry is 8 bytes long, a multiple
        // of 4 like the other writers' output.
        chunkToAdd.AddRange(BitConverter.GetBytes(0x02u));

        chunkToAdd.AddRange(BitConverter.GetBytes(value));
        chunkToAdd.AddRange(BitConverter.GetBytes((short)0));
    }

    protected static void WriteIntValue(ByteWriter data, ByteWriter chunkToAdd, uint recType, uint offsetIndex, int value)
    {
        data.AddRange(BitConverter.GetBytes(recType));
        data.AddRange(BitConverter.GetBytes((uint)(offsetIndex + chunkToAdd.Length)));

        // Tag 0x03 followed by the 32-bit value, 8 bytes in all.
        chunkToAdd.AddRange(BitConverter.GetBytes(0x03u));
        chunkToAdd.AddRange(BitConverter.GetBytes(value));
    }

    protected static void WriteBoolValue(ByteWriter data, ByteWriter chunkToAdd, uint recType, uint offsetIndex, bool value)
    {
        // True is written as 65535 and false as 0, each as a 4-byte int after tag 0x0B.
        const int
        TRUE = 65535,
        FALSE = 0;

        data.AddRange(BitConverter.GetBytes(recType));
        data.AddRange(BitConverter.GetBytes((uint)(offsetIndex + chunkToAdd.Length)));

        chunkToAdd.AddRange(BitConverter.GetBytes(0x0Bu));

        if (value == true)
            chunkToAdd.AddRange(BitConverter.GetBytes(TRUE));
        else
            chunkToAdd.AddRange(BitConverter.GetBytes(FALSE));
    }

    /// <summary>
    /// Appends the encoded bytes and one zero terminator, then pads with zeros to a multiple of 4.
    /// It then inserts the padded length, a zero 16-bit field and the tag at index 0, each in turn,
    /// so the last one inserted ends up first. For example, "abcd" in a single-byte page gives 5
    /// bytes, padded to 8, with length 8 and 16 bytes in total.
    /// </summary>
    protected static byte[] EncodeString(string str, ushort codePage)
    {
        const int
        WINDOWS_UNICODE_STRING = 0x1e;

        ByteWriter
            chunk = new ByteWriter();

        Encoding encoding = Encoding.GetEncoding(codePage);

        byte[] bytes = encoding.GetBytes(str);

        chunk.AddRange(bytes);

        chunk.Add(0);

        while (true)
        {
            int delta = chunk.Length % 4;

            if (delta == 0)
                break;

            chunk.Add(0);
        }

        chunk.InsertRange(0, BitConverter.GetBytes((uint)chunk.Length));

        chunk.InsertRange(0, BitConverter.GetBytes((ushort)0));

        chunk.InsertRange(0, BitConverter.GetBytes((ushort)WINDOWS_UNICODE_STRING));

        return chunk.ToArray();
    }

#endregion protected functions
}
