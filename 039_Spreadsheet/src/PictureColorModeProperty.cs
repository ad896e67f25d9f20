/*
 * Builds a six-byte picture record. Its two 16-bit halves, at bytes 2–3 and bytes 4–5, are set
 * from the shape's ColorType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.MSODrawing;

class PictureColorModeProperty : DrawingRecord
{
    public PictureColorModeProperty(PictureShape shape)
    {
        this.data = new byte[] { 63, 1, 0, 0, 0, 0 };

        // A colour type with no case below leaves both halves zero.
        switch (shape.ColorType)
        {
            // Watermark sets only bytes 4–5, to 2, and leaves bytes 2–3 zero.
            case PictureColorType.Watermark:
                {
                    BitConverter.GetBytes((ushort)2)
                        .CopyTo(this.data, 4);
                    break;
                }

            case PictureColorType.BlackAndWhite:
                {
                    // 'picture is black and white
                    BitConverter.GetBytes((ushort)6)
                        .CopyTo(this.data, 2);
                    BitConverter.GetBytes((ushort)6)
                        .CopyTo(this.data, 4);
                    break;
                }

            // Grayscale differs from black and white only in bytes 2–3, which hold 4 instead of 6.
            case PictureColorType.Grayscale:
                {
                    BitConverter.GetBytes((ushort)4)
                        .CopyTo(this.data, 2);
                    BitConverter.GetBytes((ushort)6)
                        .CopyTo(this.data, 4);
                    break;
                }

            // Mixed writes 6 to bytes 4–5 only. This has the same shape as Watermark but a
            // different value.
            case PictureColorType.Mixed:
                {
                    BitConverter.GetBytes((ushort)6)
                        .CopyTo(this.data, 4);
                    break;
                }
        }
    }
}
