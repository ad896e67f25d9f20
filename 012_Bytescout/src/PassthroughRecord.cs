/*
 * Wraps record bytes at a position through BiffRecord2 and adds no field accessors.
 */
using System;
using Bytescout.Spreadsheet;

internal class PassthroughRecord : BiffRecord2
{
    internal PassthroughRecord(Byte[] data)
        : this(data, 0)
    {

    }
    internal PassthroughRecord(Byte[] data, UInt32 pos)
       : base(data, pos)
    {

    }
}
