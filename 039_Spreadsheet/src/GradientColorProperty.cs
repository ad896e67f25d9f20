/*
 * Builds a six-byte record whose value depends only on the gradient colour type. OneColor writes a
 * fixed nonzero constant, and every other type writes zero into bytes 2–5.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class GradientColorProperty
    : DrawingRecord
{
    public GradientColorProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x9c, 0x01, 0, 0, 0, 0 };

        if (format.GradientColorType == GradientColorType.OneColor)
        {
            BitConverter.GetBytes((uint)0x4000000B)
                .CopyTo(this.data, 2);
        }
        else
        {
            BitConverter.GetBytes((uint)0x00000000)
                .CopyTo(this.data, 2);
        }
    }
}
