/*
 * Builds a picture flag record. The default sets both 16-bit halves to 0x10. The shape form always
 * sets bytes 4–5 to 0x10, and sets bytes 2–3 only when ahxb is true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class PictureFlagsProperty : DrawingRecord
{
    public PictureFlagsProperty()
    {
        this.data = new byte[]
            { 0x3f, 0x03, 0x10, 0x00, 0x10, 0x00 };
    }

    public PictureFlagsProperty(PictureShape shape)
    {
        this.data = new byte[]
            { 0x3f, 0x03, 0x00, 0x00, 0x00, 0x00 };
        if (shape.ahxb)
        {
            BitConverter.GetBytes((ushort)0x10)
                .CopyTo(this.data, 2);
        }

        BitConverter.GetBytes((ushort)0x10)
            .CopyTo(this.data, 4);
    }
}
