/*
 * Stores the numeric value of the given FillType as a uint in bytes 2–5, after the fixed header.
 */
using System;
using System.Collections.Generic;
using System.Text;

class ShapeFlagsProperty : DrawingRecord
{
    public ShapeFlagsProperty(FillType fillType)
    {
        this.data = new byte[]
            {0x80, 0x01, 0x00, 0x00, 0x00, 0x00 };

        BitConverter.GetBytes((uint)fillType)
            .CopyTo(this.data, 2);
    }
}
