/*
 * Gives a view of one 128-byte entry inside a byte array at a fixed start offset, and each
 * property reads or writes its field in place at a fixed byte position. Alongside the raw sibling
 * and child ids, it holds object links to the left sibling, right sibling and child entries, and
 * each link can be set only while it is still null. The content field holds a BlockChainStream for
 * the entry's data, which SetContent creates when needed. ToBytes copies the 128 bytes out. The
 * parameterless constructor gives the entry its own zeroed buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class DirectoryEntry
{
#region constants

    /// <summary>
    /// Field positions within the 128 bytes: name 0–63, name length 64, type 66, color 67, left id
    /// 68, right id 72, child id 76, class id 80, state 96, created 100, modified 108, start sector
    /// 116, size low 120 and size high 124.
    /// </summary>
    public const int
        EntrySize = 128;

#endregion constants

#region member variables

    /// <summary>
    /// Holds the caller's array itself when built from a buffer, so the setters write straight into
    /// that array.
    /// </summary>
    private byte[] m_data;

    private int m_startOffset;

    private DirectoryEntry m_leftSibling;

    private DirectoryEntry m_rightSibling;

    private DirectoryEntry m_child;

    internal BlockChainStream content;

    internal int reserved;

#endregion member variables

#region constructors

    public DirectoryEntry(byte[] buffer, int startOffset)
    {
        // Rejects a start offset that leaves fewer than 128 bytes in the buffer.
        if (buffer.Length - startOffset < EntrySize)
        {
            throw new DataFormatError(StringDecoder.Decode(XorHelper.XorString("b1c7f0cbcac1c4c596938a938c89", 62639), 58676));
        }

        m_data = buffer;

        m_startOffset = startOffset;
    }

    public DirectoryEntry()
    {
        // Sets the three ids and the start sector to uint.MaxValue rather than 0; the name, type,
        // times and sizes stay zero.
        m_data = new byte[EntrySize];

        m_startOffset = 0;

        LeftSiblingId = uint.MaxValue;

        RightSiblingId = uint.MaxValue;

        ChildId = uint.MaxValue;

        StartSector = uint.MaxValue;
    }

#endregion constructors

#region public members (properties)

    public string Name
    {
        get
        {
            // NameLength counts bytes including the two-byte terminator, so a 5-character name
            // stored with length 12 decodes 6 characters and the trailing '\0' is trimmed.
            string
                str = Encoding.Unicode.GetString(m_data, m_startOffset, NameLength);

            return str.TrimEnd(new char[] { '\0' });
        }
        set
        {
            // Writes the UTF-16 bytes at the start of the entry, zeros the rest of the 64-byte
            // name area and stores chars * 2 + 2 as the length. For example, "Root" writes 8
            // bytes, zeros bytes 8 to 63 and stores 10.
            byte[] arrByteValue = Encoding.Unicode.GetBytes(value);

            byte[] data = m_data;
            int startOffset = m_startOffset;

            arrByteValue.CopyTo(data, startOffset);

            for (int iByteIndex = value.Length * 2; iByteIndex < 64; ++iByteIndex)
            {
                m_data[m_startOffset + iByteIndex] = 0;
            }

            BitConverter.GetBytes((ushort)(value.Length * 2 + 2)).CopyTo(m_data, m_startOffset + 64);
        }
    }

    public ushort NameLength
    {
        get
        {
            return BitConverter.ToUInt16(m_data, this.m_startOffset + 64);
        }
    }

    public StateKind ObjectType
    {
        get
        {
            return (StateKind)Buffer.GetByte(m_data, this.m_startOffset + 66);
        }
        set
        {
            this.m_data[this.m_startOffset + 66] = (byte)value;
        }
    }

    public ToggleKind ColorFlag
    {
        get
        {
            return (ToggleKind)Buffer.GetByte(m_data, this.m_startOffset + 67);
        }
        set
        {
            this.m_data[this.m_startOffset + 67] = (byte)value;
        }
    }

    public uint LeftSiblingId
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 68);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(m_data, m_startOffset + 68);
        }
    }

    /// <summary>
    /// Assigning null before a link exists has no effect, and any later assignment is dropped
    /// without notice.
    /// </summary>
    public DirectoryEntry LeftSiblingEntry
    {
        get
        {
            return this.m_leftSibling;
        }
        set
        {
            if (this.m_leftSibling == null)
                this.m_leftSibling = value;
        }
    }

    public uint RightSiblingId
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 72);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.m_data, this.m_startOffset + 72);
        }
    }

    public DirectoryEntry RightSiblingEntry
    {
        get
        {
            return this.m_rightSibling;
        }
        set
        {
            if (this.m_rightSibling == null)
                this.m_rightSibling = value;
        }
    }

    public uint ChildId
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 76);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(m_data, m_startOffset + 76);
        }
    }

    public DirectoryEntry ChildEntry
    {
        get
        {
            return this.m_child;
        }
        set
        {
            if (this.m_child == null)
                this.m_child = value;
        }
    }

    /// <summary>
    /// Copies the 16 bytes at position 80 into a new array and builds the Guid from them; there is
    /// no setter.
    /// </summary>
    public Guid ClassId
    {
        get
        {
            byte[]
                bytes = new byte[16];

            Buffer.BlockCopy(m_data, this.m_startOffset + 80, bytes, 0, 16);

            return new Guid(bytes);
        }
    }

    public uint StateBits
    {
        get
        {
            return BitConverter.ToUInt32(this.m_data, this.m_startOffset + 96);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.m_data, this.m_startOffset + 96);
        }
    }

    public DateTime CreatedTime
    {
        get
        {
            // Stored as a 64-bit FILETIME: FromFileTime converts it to local time, and the
            // setter's ToFileTime converts back.
            return DateTime.FromFileTime(BitConverter.ToInt64(m_data, this.m_startOffset + 100));
        }
        set
        {
            BitConverter.GetBytes(value.ToFileTime()).CopyTo(m_data, m_startOffset + 100);
        }
    }

    public DateTime ModifiedTime
    {
        get
        {
            return DateTime.FromFileTime(BitConverter.ToInt64(m_data, this.m_startOffset + 108));
        }
        set
        {
            BitConverter.GetBytes(value.ToFileTime()).CopyTo(m_data, m_startOffset + 108);
        }
    }

    public uint StartSector
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 116);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(m_data, m_startOffset + 116);
        }
    }

    public uint StreamSizeLow
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 120);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.m_data, this.m_startOffset + 120);
        }
    }

    /// <summary>
    /// Only the low 32 bits of the size have a setter; the high half can only be read.
    /// </summary>
    public uint StreamSizeHigh
    {
        get
        {
            return BitConverter.ToUInt32(m_data, this.m_startOffset + 124);
        }
    }

    /// <summary>
    /// Returns a copy, so changes to the result do not reach m_data.
    /// </summary>
    public byte[] ToBytes()
    {
        byte[]
            newBufferData = new byte[EntrySize];

        Array.Copy(m_data, m_startOffset, newBufferData, 0, EntrySize);

        return newBufferData;
    }

    /// <summary>
    /// Reuses an existing content stream and only replaces its cached data.
    /// </summary>
    public void SetContent(byte[] data)
    {
        if (content == null)
            content = new BlockChainStream();

        content.SetCachedData(data);
    }

#endregion public members (properties)
}
