/// <summary>
/// A six-byte record holding the given double as fixed point in bytes 2–5.
/// </summary>
class OffsetYProperty : DrawingRecord
{
    public OffsetYProperty(double value)
    {
        this.data = new byte[] { 0x02, 0x01, 0x00, 0x00, 0x00, 0x00 };
        FixedPointConverter.WriteFixedPoint(this.data, 2, value);
    }
}
