/*
 * Encodes a shift, centred on 0.5, as an int.
 */
using System;
using System.Collections.Generic;
using System.Text;

class ShiftProperty : DrawingRecord
{
    public ShiftProperty(double shift)
    {
        this.data = new byte[] { 9, 1, 0, 0, 0, 0 };

        // A shift of 0.5 gives 0, 0.75 gives 16384, and 0.25 gives -16384, which is stored signed.
        int value =
            (int)Math.Round((shift - 0.5) * 65536);

        BitConverter.GetBytes((int)value)
            .CopyTo(this.data, 2);
    }
}
