class SkewProperty : DrawingRecord
{
    public SkewProperty(double value)
    {
        this.ahtr = new byte[] { 0x03, 0x01, 0x00, 0x00, 0x00, 0x00 };
        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, value);
    }
}
