class OffsetXProperty : DrawingRecord
{
    public OffsetXProperty(double value)
    {
        this.ahtr = new byte[] { 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 };
        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, value);
    }
}
