/*
 * Writes only a palette index into byte 2 and the 0x8 marker into byte 5. This is the same layout
 * ColorCodec produces for a palette hit.
 */
using System;
using System.Drawing;
using System.Linq;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

class LineColorProperty : DrawingRecord
{
    public LineColorProperty(Color color)
    {
        this.data = new byte[]
            { 0xc0, 0x01, 0, 0, 0, 0 };

        byte index = XLSPallette.Index(color);
        this.data[2] = index;
        this.data[5] = 0x8;
    }
}
