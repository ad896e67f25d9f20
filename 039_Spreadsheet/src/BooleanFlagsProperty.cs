/*
 * Builds a six-byte drawing record that keeps its two header bytes and fills bytes 2–5 with one of
 * two fixed flag values, depending on which constructor runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class BooleanFlagsProperty : DrawingRecord
{
    public BooleanFlagsProperty()
    {
        this.data = new byte[]
            {
                 0xff, 0x01, 0, 0, 0, 0 };
        BitConverter.GetBytes((uint)0x00080008)
            .CopyTo(this.data, 2);
    }

    public BooleanFlagsProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0xff, 0x01, 0, 0, 0, 0 };
        // This keeps the upper half of the default constructor's value but clears the low 16 bits.
        BitConverter.GetBytes((uint)0x00080000)
            .CopyTo(this.data, 2);
    }
}
