/*
 * Stores a line width as a scaled integer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class LineWidthProperty : DrawingRecord
{
    public LineWidthProperty(LineFormat line)
    {
        this.data = new byte[]
            { 0xcb, 0x01, 0, 0, 0, 0 };

        // Weight is multiplied by 12700 and truncated toward zero, so a weight of 1.5 becomes
        // 19050.
        BitConverter.GetBytes(
            (int)(line.Weight * 12700d))
            .CopyTo(this.data, 2);
    }
}
