/*
 * Builds a six-byte lock record in three ways: a fixed default, one derived from a PictureShape,
 * and a fixed value for charts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

class PictureLockProperty : DrawingRecord
{
    public PictureLockProperty()
    {
        this.data = new byte[]
            { 0x7f, 0x00, 128, 0x00, 128, 0x00 };
    }

    public PictureLockProperty(PictureShape shape)
    {
        this.data = new byte[]
            { 0x7f, 0x00, 0, 0x00, 0x00, 0x00 };

        // Bytes 2–3 become 128 only when the aspect ratio is locked, while bytes 4–5 get 128
        // either way. A locked shape therefore matches the default.
        if (shape.LockAspectRatio)
        {
            BitConverter.GetBytes((ushort)128)
                .CopyTo(this.data, 2);
        }

        BitConverter.GetBytes((ushort)128)
            .CopyTo(this.data, 4);
    }

    public PictureLockProperty(Chart chart)
    {
        this.data = new byte[]
            { 0x7f, 0x00, 4, 0x01, 4, 0x01 };
    }
}
