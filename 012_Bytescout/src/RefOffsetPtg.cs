/*
 * Four-byte special token holding a column in byte 1 and a row in bytes 2–3.
 */
using System;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class RefOffsetPtg : IntegerPtgBase
{
    private byte column;
    internal RefOffsetPtg(byte[] buffer, ushort position) : base(buffer, position)
    {
        size = 4;
        // Masking drops bit 7 of the column, and Row drops bit 15, so only the low seven and
        // fifteen bits count.
        column = (byte)(buffer[position + 1] & 0x7F);
    }
    internal RefOffsetPtg(ushort row) : base(0x42)
    {
        size = 4;
        data = new byte[size];
        data[0] = 0x42;
        BitConverter.GetBytes(row).CopyTo(data, 2);
    }
    public byte Column { get { return column; } set { column = value; data[offset + 1] = value; } }
    public ushort Row { get { return (ushort)(ReadUInt16(2) & 0x7FFF); } }
}
