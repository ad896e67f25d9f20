/*
 * Exposes two bits of the body's first ushort, 0x1 as HasLegend and 0x2 as HasTitle. It builds a
 * fixed record with id 0x103E and a 4-byte body.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class ChartOptionsRecord : RecordBase
{
    internal ChartOptionsRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal ChartOptionsRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public bool HasLegend
    {
        get { return (ReadUInt16(0) & 0x1) == 0x1; }
    }
    public bool HasTitle
    {
        get { return (ReadUInt16(0) & 0x2) == 0x2; }
    }
    #endregion

    #region static methods
    public static byte[] BuildChartOptions()
    {
        int dataLength = 4;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x103E).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        // The value 1 sets only bit 0x1, the bit HasLegend tests; the body's second ushort stays
        // zero.
        BitConverter.GetBytes((ushort)1).CopyTo(recordBuffer, 4);

        return recordBuffer;
    }
    #endregion
}
