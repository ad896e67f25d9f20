/*
 * Writes the numeric value of the LineFormat's Style, as a uint, into bytes 2–5 of the record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class LineStyleProperty : DrawingRecord
{
    public LineStyleProperty(LineFormat line)
    {
        this.data = new byte[]
            { 0xcd, 0x01, 0, 0, 0, 0 };

        BitConverter.GetBytes((uint)line.Style)
            .CopyTo(this.data, 2);
    }
}
