/*
 * Exposes read-only views over the record's bytes: 16-bit values at offsets 0 and 2 and single
 * bytes at offsets 4 and 5, each read through the base class on every access.
 */
using System;

internal class BlockHeaderRecord : RecordBase
{
    internal BlockHeaderRecord(byte[] a)
        : this(a, 0)
    { }

    internal BlockHeaderRecord(byte[] a, uint b)
        : base(a, b)
    {
    }

    public ushort Index
    {
        get
        {
            return this.ReadUInt16(0);
        }
    }

    public ushort Size
    {
        get
        {
            return this.ReadUInt16(2);
        }
    }

    public byte Style
    {
        get
        {
            return this.ReadByte(4);
        }
    }

    public byte Mode
    {
        get
        {
            return this.ReadByte(5);
        }
    }
}
