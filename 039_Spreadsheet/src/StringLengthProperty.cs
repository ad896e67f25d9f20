/*
 * Keeps the text's character count in atnl and its UTF-16 bytes in ahts, alongside a fixed header.
 */
using System.Text;

class StringLengthProperty : DrawingRecord
{
    public StringLengthProperty(string text)
    {
        this.data = new byte[]
            { 0x81, 0xc3, 0x00, 0x00, 0x00, 0x00 };
        this.atnl = text.Length;
        this.ahts = Encoding.Unicode.GetBytes(text);
    }
}
