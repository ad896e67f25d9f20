/// <summary>
/// A drawing record whose six data bytes are a fixed constant.
/// </summary>
class DefaultSizeProperty : DrawingRecord
{
    public DefaultSizeProperty()
    {
        this.data = new byte[]
            { 0xbf, 0x00, 0x08, 0x00, 0x08, 0x00 };
    }
}
