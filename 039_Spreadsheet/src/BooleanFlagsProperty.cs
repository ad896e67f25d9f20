using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class BooleanFlagsProperty : DrawingRecord
{
    public BooleanFlagsProperty()
    {
        this.ahtr = new byte[]
            {
                 0xff, 0x01, 0, 0, 0, 0 };
        BitConverter.GetBytes((uint)0x00080008)
            .CopyTo(this.ahtr, 2);
    }

    public BooleanFlagsProperty(FillFormat format)
    {
        this.ahtr = new byte[]
            { 0xff, 0x01, 0, 0, 0, 0 };
        BitConverter.GetBytes((uint)0x00080000)
            .CopyTo(this.ahtr, 2);
    }
}
