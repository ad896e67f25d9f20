using Bytescout.Spreadsheet.MSODrawing;

class FillOpacityProperty : DrawingRecord
{
    public FillOpacityProperty(FillFormat format)
    {
        this.ahtr = new byte[]
            { 0x82, 0x01, 0, 0, 0, 0 };

        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, 1.0 - format.Transparency);
    }
}
