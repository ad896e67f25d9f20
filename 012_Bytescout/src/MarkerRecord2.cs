using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;

internal class MarkerRecord2 : BiffRecord2
{
    internal MarkerRecord2(Byte[] b)
        : this(b, 0)
    {

    }
    internal MarkerRecord2(Byte[] b, UInt32 o)
       : base(b, o)
    {

    }

    public static Byte[] CreateMarkerRecord()
    {
        Byte[] ret = new Byte[4 + 0];
        System.BitConverter.GetBytes((UInt16)4148).CopyTo(ret, 0);
        System.BitConverter.GetBytes((UInt16)0).CopyTo(ret, 2);

        return ret;
    }
}
