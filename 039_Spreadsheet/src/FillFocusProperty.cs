/*
 * Copies the FillFormat's atnh value, cast to uint, into bytes 2–5 after a fixed two-byte header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class FillFocusProperty : DrawingRecord
{
    public FillFocusProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x8c, 0x01, 0, 0, 0, 0 };

        BitConverter.GetBytes((uint)format.atnh)
                .CopyTo(this.data, 2);
    }
}
