using Bytescout.Spreadsheet.MSODrawing;

class FillAngleProperty : DrawingRecord
{
    public FillAngleProperty(FillFormat format)
    {
        this.ahtr = new byte[]
            { 0x8b, 0x01, 0, 0, 0, 0 };

        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, format.atng);
    }
}
