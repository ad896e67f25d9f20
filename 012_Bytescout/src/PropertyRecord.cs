/*
 * Holds a record made of a length-prefixed UTF-16 string followed by three UShortPair values. The
 * data comes either from the base stream's cachedData or from default content. The stream
 * constructor parses the string and the three pairs once into the fields that the properties
 * return. The parameterless constructor only fills cachedData and leaves those fields unset.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class PropertyRecord : BlockChainStream
{
#region private member variables

    private string m_url;

    private UShortPair m_first;

    private UShortPair m_second;

    private UShortPair m_third;

#endregion private member variables

#region constructors

    public PropertyRecord(System.IO.Stream fileStream, IAllocationTable iff, uint offset, uint nextOffset)
        : base(fileStream, iff, offset, nextOffset)
    {
        // strLen is a byte count. The pairs start after the string plus strLen % 4, so strLen 10
        // places them at 4 + 10 + 2 = 16, then at 20 and 24.
        uint strLen = BitConverter.ToUInt32(cachedData, 0);

        m_url = Encoding.Unicode.GetString(cachedData, 4, (int)strLen);

        int nOffset = 4 + (int)strLen + (int)(strLen % 4);

        m_first = new UShortPair(cachedData, nOffset);

        m_second = new UShortPair(cachedData, nOffset + 4);

        m_third = new UShortPair(cachedData, nOffset + 8);
    }

    public PropertyRecord()
    {
        ByteWriter buffer = new ByteWriter();

        string linkStr = StringDecoder.Decode(XorHelper.XorString("cc96acbdaf", 63149), 63678);

        int iBytesCount = Encoding.Unicode.GetByteCount(linkStr);

        buffer.AddRange(BitConverter.GetBytes((uint)iBytesCount));

        buffer.AddRange(Encoding.Unicode.GetBytes(linkStr));

        {
            // UTF-16 byte counts are even, so a count of the form 4n + 2 gets two zero bytes and
            // the three 32-bit values that follow start on a 4-byte boundary, where the stream
            // constructor looks for them.
            int iByteDelta = iBytesCount % 4;

            if (iByteDelta == 2)
            {
                buffer.AddRange(BitConverter.GetBytes((ushort)0));
            }
        }

        // Three 32-bit ones sit where the stream constructor reads the three UShortPair values.
        buffer.AddRange(BitConverter.GetBytes((uint)1));
        buffer.AddRange(BitConverter.GetBytes((uint)1));
        buffer.AddRange(BitConverter.GetBytes((uint)1));

        cachedData = buffer.ToArray();
    }

#endregion constructors

#region public members (properties)

    public string Label
    {
        get
        {
            return m_url;
        }
    }

    public UShortPair First
    {
        get
        {
            return m_first;
        }
    }

    public UShortPair Second
    {
        get
        {
            return m_second;
        }
    }

    public UShortPair Third
    {
        get
        {
            return m_third;
        }
    }

#endregion public members (properties)
}
