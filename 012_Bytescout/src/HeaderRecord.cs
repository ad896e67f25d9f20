/*
 * Reads a record's first 16-bit value as RecordType and builds a six-byte record of type 4157.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;

internal class HeaderRecord : BiffRecord2
{
    internal HeaderRecord(Byte[] data)
        : this(data, 0)
    {

    }
    internal HeaderRecord(Byte[] data, UInt32 pos)
       : base(data, pos)
    {

    }

    public short RecordType
    {
        get
        { return ReadInt16(0); }
    }

    public static Byte[] CreateBlankRecord()
    {
        short DefaultRowHeight = 150;

        //16; 'height=150
        Byte[] ret = new Byte[4 + 2];
        // Four-byte header, type then payload length 2, followed by the single 16-bit value.
        System.BitConverter.GetBytes((UInt16)4157).CopyTo(ret, 0);
        System.BitConverter.GetBytes((UInt16)2).CopyTo(ret, 2);
        System.BitConverter.GetBytes((UInt16)DefaultRowHeight).CopyTo(ret, 4);
        return ret;
    }
}
