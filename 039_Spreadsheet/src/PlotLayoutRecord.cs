/*
 * Reads nine ushort layout fields at body offsets 0 to 16 and builds a record with id 0x1062.
 * BuildPlotLayout takes no input, so every call returns identical bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class PlotLayoutRecord : RecordBase
{
    internal PlotLayoutRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal PlotLayoutRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public ushort Left
    {
        get { return ReadUInt16(0); }
    }
    public ushort Top
    {
        get { return ReadUInt16(2); }
    }
    public ushort Right
    {
        get { return ReadUInt16(4); }
    }
    public ushort Bottom
    {
        get { return ReadUInt16(6); }
    }
    public ushort Mode
    {
        get { return ReadUInt16(8); }
    }
    public ushort XMode
    {
        get { return ReadUInt16(10); }
    }
    public ushort YMode
    {
        get { return ReadUInt16(12); }
    }
    public ushort WidthMode
    {
        get { return ReadUInt16(14); }
    }
    public ushort HeightMode
    {
        get { return ReadUInt16(16); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildPlotLayout()
    {
        // The 22-byte buffer holds the 4-byte header plus nine ushorts at buffer offsets 4 through
        // 20, and the last one ends exactly at the end of the array.
        int dataLength = 18;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x1062).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        // Only the words at buffer offsets 8 and 12 are 1, and the final word at offset 20 is
        // 0x00EF; every other body word is zero.
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 4);
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 6);
        BitConverter.GetBytes((ushort)1).CopyTo(recordBuffer, 8);
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 10);
        BitConverter.GetBytes((ushort)1).CopyTo(recordBuffer, 12);
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 14);
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 16);
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 18);

        BitConverter.GetBytes((ushort)0x00EF).CopyTo(recordBuffer, 20);

        return recordBuffer;
    }
    #endregion
}
