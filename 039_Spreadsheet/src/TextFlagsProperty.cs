using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class TextFlagsProperty : DrawingRecord
{
    public TextFlagsProperty()
    {
        this.ahtr = new byte[6];
        this.ahtr[0] = 0xbf;
        this.ahtr[1] = 0x01;
        BitConverter.GetBytes((uint)0x00100000)
            .CopyTo(this.ahtr, 2);
    }

    public TextFlagsProperty(FillType fillType)
    {
        this.ahtr = new byte[6];
        this.ahtr[0] = 0xbf;
        this.ahtr[1] = 0x01;

        if (fillType == FillType.msoLineSolid)
        {
            BitConverter.GetBytes((uint)0x00100010)
                .CopyTo(this.ahtr, 2);
        }
        else
        {
            BitConverter.GetBytes((uint)0x00140014)
                .CopyTo(this.ahtr, 2);
        }
    }
}
