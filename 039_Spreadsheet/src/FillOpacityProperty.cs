/*
 * Stores opacity as 1 minus the format's Transparency, in fixed point, so a transparency of 0.25
 * is written as 0.75.
 */
using Bytescout.Spreadsheet.MSODrawing;

class FillOpacityProperty : DrawingRecord
{
    public FillOpacityProperty(FillFormat format)
    {
        this.data = new byte[]
            { 0x82, 0x01, 0, 0, 0, 0 };

        FixedPointConverter.WriteFixedPoint(this.data, 2, 1.0 - format.Transparency);
    }
}
