/*
 * Writes the FillFormat's atng value as fixed point into bytes 2–5, after a fixed two-byte header.
 */
using Bytescout.Spreadsheet.MSODrawing;

class FillAngleProperty : DrawingRecord
{
    public FillAngleProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x8b, 0x01, 0, 0, 0, 0 };

        FixedPointConverter.WriteFixedPoint(this.data, 2, format.atng);
    }
}
