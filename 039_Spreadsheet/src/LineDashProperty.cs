/*
 * Writes the numeric value of the LineFormat's DashStyle, as a uint, into bytes 2–5 after the
 * fixed header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class LineDashProperty : DrawingRecord
{
    public LineDashProperty(LineFormat line)
    {
        this.data = new byte[]
            { 0xce, 0x01, 0, 0, 0, 0 };

        BitConverter.GetBytes((uint)line.DashStyle)
            .CopyTo(this.data, 2);
    }
}
