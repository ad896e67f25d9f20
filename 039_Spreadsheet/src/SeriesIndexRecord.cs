using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Exposes the first body ushort as Index and builds a record with id 0x101D from a barGap value.
/// </summary>
internal class SeriesIndexRecord : RecordBase
{
    internal SeriesIndexRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal SeriesIndexRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public ushort Index
    {
        get { return ReadUInt16(0); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildSeriesIndex(ushort barGap)
    {
        // The body is declared as 18 bytes, but only barGap in the first two is written; the
        // remaining 16 stay zero.
        int dataLength = 18;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x101D).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        BitConverter.GetBytes(barGap).CopyTo(recordBuffer, 4);

        return recordBuffer;
    }
    #endregion
}
