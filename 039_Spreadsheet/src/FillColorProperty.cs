/*
 * Builds the fill colour record, either as a fixed constant or from the FillFormat's ForeColor.
 */
using System;
using System.Collections.Generic;
using Bytescout.Spreadsheet.MSODrawing;

class FillColorProperty : DrawingRecord
{
    public FillColorProperty()
    {
        this.data = new byte[]
            {0x81, 0x01, 0x4E, 0x00, 0x00, 0x08};
    }

    public FillColorProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x81, 0x01, 0, 0, 0, 0 };

        // A palette colour becomes an index plus a flag byte; any other colour is stored as raw
        // RGB.
        byte[] color = ColorCodec.ColorToBytes(format.ForeColor);
        color.CopyTo(this.data, 2);
    }
}
