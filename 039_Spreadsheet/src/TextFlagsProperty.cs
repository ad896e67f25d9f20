/*
 * Builds a six-byte text flag record. The header bytes are set one by one, and bytes 2–5 get a
 * uint flag value chosen by constructor and fill type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class TextFlagsProperty : DrawingRecord
{
    public TextFlagsProperty()
    {
        this.data = new byte[6];
        this.data[0] = 0xbf;
        this.data[1] = 0x01;
        BitConverter.GetBytes((uint)0x00100000)
            .CopyTo(this.data, 2);
    }

    public TextFlagsProperty(FillType fillType)
    {
        this.data = new byte[6];
        this.data[0] = 0xbf;
        this.data[1] = 0x01;

        // Only msoLineSolid takes the first value; every other fill type shares the second one.
        if (fillType == FillType.msoLineSolid)
        {
            BitConverter.GetBytes((uint)0x00100010)
                .CopyTo(this.data, 2);
        }
        else
        {
            BitConverter.GetBytes((uint)0x00140014)
                .CopyTo(this.data, 2);
        }
    }
}
