/*
 * Reads a cell's double at body offset 6 and builds new number records from scratch.
 */
using System;

internal class NumberRecord : IndexedCellRecord
{
    internal NumberRecord(byte[] data) : this(data, 0u)
    {
    }

    internal NumberRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public double NumericValue
    {
        get { return ReadDouble(6); }
    }

    public static byte[] CreateNumberRecord(ushort row, ushort column, double value)
    {
        // The body is 14 bytes: row, column, a zero 16-bit word, then the eight-byte double. With
        // the 4-byte header the buffer is 18 bytes.
        int length = 14;
        byte[] buffer = new byte[length + 4];
        BitConverter.GetBytes((ushort)515).CopyTo(buffer, 0);
        BitConverter.GetBytes((ushort)length).CopyTo(buffer, 2);
        BitConverter.GetBytes(row).CopyTo(buffer, 4);
        BitConverter.GetBytes(column).CopyTo(buffer, 6);
        BitConverter.GetBytes((ushort)0).CopyTo(buffer, 8);
        // The double lands at byte 10, which is body offset 6, where NumericValue reads it.
        BitConverter.GetBytes(value).CopyTo(buffer, 10);
        return buffer;
    }
}
