/*
 * Builds a six-byte fill record whose value in bytes 2–5 is chosen by fill type. Gradient and
 * texture each have a constant.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class FillLeftProperty : DrawingRecord
{
    public FillLeftProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x8d, 0x01, 0, 0, 0, 0 };

        if (format.Type == FillType.Gradient)
        {
            BitConverter.GetBytes((uint)0x00010000)
                .CopyTo(this.data, 2);
        }
        else if (format.Type == FillType.Texture)
        {
            BitConverter.GetBytes((uint)0x00008000)
                .CopyTo(this.data, 2);
        }
        else
        {
            // Any fill type that is neither gradient nor texture falls through to zero here.
            BitConverter.GetBytes((uint)0x00000000)
                .CopyTo(this.data, 2);
        }
    }
}
