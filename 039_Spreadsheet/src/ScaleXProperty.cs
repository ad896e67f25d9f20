class ScaleXProperty : DrawingRecord
{
    public ScaleXProperty(double value)
    {
        this.ahtr = new byte[] { 0x04, 0x00, 0x00, 0x00, 0x00, 0x00 };
        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, value);
    }
}
