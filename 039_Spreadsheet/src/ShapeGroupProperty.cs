/// <summary>
/// A fixed six-byte record; no value is passed in or computed.
/// </summary>
class ShapeGroupProperty : DrawingRecord
{
    public ShapeGroupProperty()
    {
        this.data = new byte[]
            { 0x3f, 0x02, 0x00, 0x00, 0x02, 0x00 };
    }
}
