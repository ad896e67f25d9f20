/*
 * Reads two ushort indexes and a flag word at offsets 0, 2 and 4; IsAutoScaled, IsInverted and
 * IsTransparent test bits 0x1, 0x2 and 0x4 of that word. BuildChartFlags writes a matching 6-byte
 * body under id 0x101B.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class ChartFlagsRecord : RecordBase
{
    internal ChartFlagsRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal ChartFlagsRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public ushort FirstIndex
    {
        get { return ReadUInt16(0); }
    }
    public ushort LastIndex
    {
        get { return ReadUInt16(2); }
    }
    public bool IsAutoScaled
    {
        get { return (Flags & 0x1) == 0x1; }
    }
    public bool IsInverted
    {
        get { return (Flags & 0x2) == 0x2; }
    }
    public bool IsTransparent
    {
        get { return (Flags & 0x4) == 0x4; }
    }
    public ushort Flags
    {
        get { return ReadUInt16(4); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildChartFlags(bool autoColors)
    {
        int dataLength = 6;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x101B).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        // The first two body fields are always 100 and 1; only the flag word depends on the
        // argument.
        BitConverter.GetBytes((ushort)100).CopyTo(recordBuffer, 4);
        BitConverter.GetBytes((ushort)1).CopyTo(recordBuffer, 6);

        // autoColors sets just bit 0x1, the bit IsAutoScaled tests; bits 0x2 and 0x4 are never set
        // by this builder.
        ushort flags = 0;
        if (autoColors == true)
            flags |= 0x1;

        BitConverter.GetBytes(flags).CopyTo(recordBuffer, 8);

        return recordBuffer;
    }
    #endregion
}
