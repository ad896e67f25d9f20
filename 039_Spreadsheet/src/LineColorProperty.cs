using System;
using System.Drawing;
using System.Linq;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

class LineColorProperty : DrawingRecord
{
    public LineColorProperty(Color color)
    {
        this.ahtr = new byte[]
            { 0xc0, 0x01, 0, 0, 0, 0 };

        byte index = XLSPallette.Index(color);
        this.ahtr[2] = index;
        this.ahtr[5] = 0x8;
    }
}
