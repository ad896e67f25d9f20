class DefaultSizeProperty : DrawingRecord
{
    public DefaultSizeProperty()
    {
        this.ahtr = new byte[]
            { 0xbf, 0x00, 0x08, 0x00, 0x08, 0x00 };
    }
}
