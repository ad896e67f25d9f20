/*
 * Wraps record bytes through BiffRecord2 and builds a marker record of type 4148.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;

internal class MarkerRecord2 : BiffRecord2
{
    internal MarkerRecord2(Byte[] data)
        : this(data, 0)
    {

    }
    internal MarkerRecord2(Byte[] data, UInt32 pos)
       : base(data, pos)
    {

    }

    public static Byte[] CreateMarkerRecord()
    {
        // Header only: type 4148 and a payload length of zero, with no payload bytes.
        Byte[] ret = new Byte[4 + 0];
        System.BitConverter.GetBytes((UInt16)4148).CopyTo(ret, 0);
        System.BitConverter.GetBytes((UInt16)0).CopyTo(ret, 2);

        return ret;
    }
}
