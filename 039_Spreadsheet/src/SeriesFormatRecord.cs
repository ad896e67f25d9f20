/*
 * Reads two point bounds and a flag word, and exposes bits 0x1 and 0x2 of the flag word as
 * IsSmoothed and IsMarked. BuildSeriesFormat writes a 6-byte body under id 0x1019.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class SeriesFormatRecord : RecordBase
{
    internal SeriesFormatRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal SeriesFormatRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public ushort FirstPoint
    {
        get { return ReadUInt16(0); }
    }
    public ushort LastPoint
    {
        get { return ReadUInt16(2); }
    }
    public bool IsSmoothed
    {
        get { return (SeriesFlags & 0x1) == 0x1; }
    }
    public bool IsMarked
    {
        get { return (SeriesFlags & 0x2) == 0x2; }
    }
    public ushort SeriesFlags
    {
        get { return ReadUInt16(4); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildSeriesFormat(ushort lineWidth)
    {
        int dataLength = 6;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x1019).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        // The body is 0, then lineWidth, then flags 2. The width sits where LastPoint reads, and 2
        // sets only bit 0x2, the one IsMarked tests.
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 4);
        BitConverter.GetBytes(lineWidth).CopyTo(recordBuffer, 6);
        BitConverter.GetBytes((ushort)2).CopyTo(recordBuffer, 8);

        return recordBuffer;
    }
    #endregion
}
