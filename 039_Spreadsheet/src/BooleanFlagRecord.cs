/*
 * Reads and builds a record whose body starts with a ushort flag, 1 or 0. IsSet is true only for
 * exactly 1, so any other stored value reads as false.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class BooleanFlagRecord : RecordBase
{
    internal BooleanFlagRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal BooleanFlagRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public bool IsSet
    {
        get { return ReadUInt16(0) == 1; }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildBooleanFlag(bool hasSeriesLines)
    {
        // The declared body is 18 bytes, but only the first two are written; the other 16 stay
        // zero from the array allocation.
        int dataLength = 18;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x1041).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        BitConverter.GetBytes((ushort)(hasSeriesLines ? 1 : 0)).CopyTo(recordBuffer, 4);
        return recordBuffer;
    }
    #endregion
}
