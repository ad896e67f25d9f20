/*
 * Exposes the first body ushort as Index and builds a record with id 0x1046 whose whole two-byte
 * body is barOverlapPercent. BitConverter writes that value right after the 4-byte header, in the
 * machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class TextIndexRecord : RecordBase
{
    internal TextIndexRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal TextIndexRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public ushort Index
    {
        get { return ReadUInt16(0); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildTextIndex(ushort barOverlapPercent)
    {
        int dataLength = 2;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x1046).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        BitConverter.GetBytes(barOverlapPercent).CopyTo(recordBuffer, 4);

        return recordBuffer;
    }
    #endregion
}
