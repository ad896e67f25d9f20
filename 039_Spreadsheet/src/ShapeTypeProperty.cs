/// <summary>
/// A fixed six-byte record; no value is passed in or computed.
/// </summary>
class ShapeTypeProperty : DrawingRecord
{
    public ShapeTypeProperty()
    {
        this.data = new byte[]
                {0x06, 0x01, 0x02, 0x00, 0x00, 0x00 };
    }
}
