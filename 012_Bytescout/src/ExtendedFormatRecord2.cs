/*
 * Reads a record's fields through BiffRecord2: a lock bit in the first 16-bit word and 32-bit
 * values at offsets 2, 6, 10 and 14. SerializeFormatRecord builds a 22-byte record of type 434
 * from a FormatSource.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class ExtendedFormatRecord2 : BiffRecord2
{
    internal ExtendedFormatRecord2(Byte[] data)
        : this(data, 0)
    {

    }
    internal ExtendedFormatRecord2(Byte[] data, UInt32 pos)
       : base(data, pos)
    {

    }

    public bool IsLocked
    {
        get { return (ReadUInt16(0) & 0x0001) == 0x0001; }
    }
    public UInt32 RowOffset
    {
        get { return ReadUInt32(2); }
    }
    public UInt32 ColumnOffset
    {
        get { return ReadUInt32(6); }
    }
    public Int32 IndentLevel
    {
        get { return ReadInt32(10); }
    }
    public UInt32 ExtraValue
    {
        get { return ReadUInt32(14); }
    }

    public static Byte[] SerializeFormatRecord(FormatSource con)
    {
        // Payload size; four more bytes in the buffer hold the type and length header.
        int size = 18;
        Byte[] Formats = new Byte[size + 4];
        System.BitConverter.GetBytes((UInt16)434).CopyTo(Formats, 0);
        System.BitConverter.GetBytes((UInt16)size).CopyTo(Formats, 2);

        //Option_flags
        UInt16 _tmp = 0x0004;
        // Bit 2 is always set and bit 0 marks Enabled, giving 0x0005 or 0x0004.
        _tmp |= (byte)(con.Enabled ? 0x0001 : 0);

        System.BitConverter.GetBytes(_tmp).CopyTo(Formats, 4);


        System.BitConverter.GetBytes(con.FirstValue).CopyTo(Formats, 6);
        System.BitConverter.GetBytes(con.LastValue).CopyTo(Formats, 10);
        System.BitConverter.GetBytes(-1).CopyTo(Formats, 14);//FFFFFFFF
        // Count ends the payload as a UInt32 at bytes 18 to 21.
        System.BitConverter.GetBytes((UInt32)(con.Count)).CopyTo(Formats, 18);

        return Formats;
    }
}
