/*
 * Parses and builds a table laid out in order as follows. First come a 32-bit total size and a
 * 32-bit item count. Then come count items, each with 32-bit flags, a 32-bit byte length and
 * UTF-16 text padded to 4 bytes. A final length-prefixed UTF-16 string ends the table. The parsing
 * constructor calls Parse at once; Parse checks the count and each length against the buffer
 * before reading, and stores the items in Names and the last string in Title. The parameterless
 * constructor builds a one-item table, and ToBytes copies Size bytes from the start offset.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class StringTable
{
#region private member variables

    private byte[] m_data;

    private int m_startOffset;

    private string[] m_sstItems;

    private string m_extSST;

#endregion private member variables

#region constructors

    public StringTable(byte[] data, int iStartOffset)
    {
        m_data = data;

        m_startOffset = iStartOffset;

        Parse();
    }

    public StringTable()
    {
        ByteWriter buffer = new ByteWriter();

        // Item count 1, then the single item's flags of 0.
        buffer.AddRange(BitConverter.GetBytes((uint)1));
        buffer.AddRange(BitConverter.GetBytes((uint)0));

        string sStringToWrite = StringDecoder.Decode(XorHelper.XorString("8cea44fe345db6d94cfc98d8def8", 62758), 62820);

        int iBytesCount = Encoding.Unicode.GetByteCount(sStringToWrite);

        buffer.AddRange(BitConverter.GetBytes((uint)iBytesCount));
        buffer.AddRange(Encoding.Unicode.GetBytes(sStringToWrite));

        {
            int iByteDelta = iBytesCount % 4;

            if (iByteDelta == 2)
            {
                buffer.AddRange(BitConverter.GetBytes((ushort)0));
            }
        }

        sStringToWrite = StringDecoder.Decode(XorHelper.XorString("3de8daacb446d985918cfe5802e7", 57713), 60743);
        iBytesCount = Encoding.Unicode.GetByteCount(sStringToWrite);

        buffer.AddRange(BitConverter.GetBytes((uint)iBytesCount));
        buffer.AddRange(Encoding.Unicode.GetBytes(sStringToWrite));

        {
            int iByteDelta = iBytesCount % 4;

            if (iByteDelta == 2)
            {
                buffer.AddRange(BitConverter.GetBytes((ushort)0));
            }
        }

        // Inserted last so it can count the whole buffer; the + 4 covers the size field itself.
        buffer.InsertRange(0, BitConverter.GetBytes((uint)(buffer.Length + 4)));

        m_data = buffer.ToArray();

        m_startOffset = 0;
    }

#endregion constructors

#region private functions

    private void Parse()
    {
        uint itemCount = Count;

        // Bytes remaining after the 8-byte header. Each item needs at least 8 bytes, so a count
        // above iAvailableBytes / 8 is rejected before the array is allocated; for example, 40
        // bytes remaining allow at most 5 items.
        int iAvailableBytes = m_data.Length - m_startOffset - 8;

        if (iAvailableBytes < 0 || itemCount > (uint)(iAvailableBytes / 8))
        {
            throw new DataFormatError("Invalid string table data.");
        }

        m_sstItems = new string[(int)itemCount];

        int iReadBytesCount = m_startOffset + 8;

        for (int i = 0; i < m_sstItems.Length; ++i)
        {
            uint flags = BitConverter.ToUInt32(m_data, iReadBytesCount);

            string prefix;

            // Nonzero and zero flags select different prefixes, and the chosen prefix is put
            // before the decoded text.
            if (flags != 0)
            {
                prefix = StringDecoder.Decode(XorHelper.XorString("", 59008), 59205);
            }
            else
            {
                prefix = StringDecoder.Decode(XorHelper.XorString("eecbdabb44b6fe9dce8d5c9a9851", 61633), 61684);
            }

            uint stringBytesCount = BitConverter.ToUInt32(m_data, iReadBytesCount + 4);

            CheckStringBytesCount(iReadBytesCount + 8, stringBytesCount);

            m_sstItems[i] = prefix + Encoding.Unicode.GetString(m_data, iReadBytesCount + 8, (int)stringBytesCount);

            // Moves past the flags, the length and the text, plus stringBytesCount % 4 bytes of
            // padding, the two zero bytes the builder adds; for example, 6 bytes of text advance
            // by 8 + 6 + 2 = 16.
            iReadBytesCount += 8 + (int)stringBytesCount + (int)(stringBytesCount % 4);
        }

        //	extsst part
        {
            // The final string has no flags word, only a length and text. If its length field lies
            // past the end of the buffer, BitConverter throws instead of DataFormatError.
            uint stringBytesCount = BitConverter.ToUInt32(m_data, iReadBytesCount);

            CheckStringBytesCount(iReadBytesCount + 4, stringBytesCount);

            m_extSST = Encoding.Unicode.GetString(m_data, iReadBytesCount + 4, (int)stringBytesCount);
        }
    }

    private void CheckStringBytesCount(int iStringOffset, uint stringBytesCount)
    {
        // Throws DataFormatError when the stated length runs past the end of m_data, so the length
        // is checked before GetString reads.
        if (stringBytesCount > (uint)(m_data.Length - iStringOffset))
        {
            throw new DataFormatError("Invalid string table data.");
        }
    }

#endregion private functions

#region public members (properties)

    public uint Size
    {
        get
        {
            return BitConverter.ToUInt32(m_data, m_startOffset);
        }
    }

    public uint Count
    {
        get
        {
            return BitConverter.ToUInt32(m_data, m_startOffset + 4);
        }
    }

    public string[] Names
    {
        get
        {
            return m_sstItems;
        }
    }

    public string Title
    {
        get
        {
            return m_extSST;
        }
    }

#endregion public members (properties)

#region public functions

    public byte[] ToBytes()
    {
        uint size = Size;

        // Size is read from the data, so it is checked against the bytes available from the start
        // offset before the copy.
        if (size > (uint)(m_data.Length - m_startOffset))
        {
            throw new DataFormatError("Invalid string table data.");
        }

        byte[] newBufferData = new byte[size];

        Array.Copy(m_data, m_startOffset, newBufferData, 0, (int)size);

        return newBufferData;
    }

#endregion public functions
}
