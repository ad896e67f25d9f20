/*
 * Three-byte special token carrying a 16-bit index after its code byte, which Index reads back
 * from bytes 1–2.
 */
using System;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class IntegerPtg : IntegerPtgBase
{
    internal IntegerPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 3; }
    internal IntegerPtg(ushort index) : base(0x41)
    {
        size = 3;
        data = new byte[size];
        data[0] = 0x41;
        BitConverter.GetBytes(index).CopyTo(data, 1);
    }
    public ushort Index { get { return (ushort)ReadUInt16(1); } }
}
