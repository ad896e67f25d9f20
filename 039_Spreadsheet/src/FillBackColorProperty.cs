/*
 * Builds the fill back-colour record. The parameterless form is a fixed constant; the FillFormat
 * form gets its four value bytes from ColorCodec.
 */
using System;
using System.Collections.Generic;
using Bytescout.Spreadsheet.MSODrawing;

class FillBackColorProperty : DrawingRecord
{
    public FillBackColorProperty()
    {
        this.data = new byte[]
            { 0x83, 0x01, 0x4D, 0x00, 0x00, 0x08 };
    }

    public FillBackColorProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x83, 0x01, 0, 0, 0, 0 };

        // A gradient fill stores its gradient degree here instead of a colour, so a degree outside
        // 0 to 1 throws from this constructor.
        if (format.Type == FillType.Gradient)
        {
            ColorCodec.GradientDegreeToBytes(format.GradientDegree)
                .CopyTo(this.data, 2);
        }
        else
        {
            ColorCodec.ColorToBytes(format.BackColor).CopyTo(this.data, 2);
        }
    }
}
