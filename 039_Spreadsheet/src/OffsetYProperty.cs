class OffsetYProperty : DrawingRecord
{
    public OffsetYProperty(double value)
    {
        this.ahtr = new byte[] { 0x02, 0x01, 0x00, 0x00, 0x00, 0x00 };
        FixedPointConverter.WriteFixedPoint(this.ahtr, 2, value);
    }
}
