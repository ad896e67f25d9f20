using System;
using Bytescout.Spreadsheet;

internal class PassthroughRecord : BiffRecord2
{
    internal PassthroughRecord(Byte[] b)
        : this(b, 0)
    {

    }
    internal PassthroughRecord(Byte[] b, UInt32 o)
       : base(b, o)
    {

    }
}
