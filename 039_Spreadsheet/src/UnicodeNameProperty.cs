/*
 * Stores a name as UTF-16 bytes plus two trailing zero bytes, and sets atnl to that total byte
 * count. For example, "ab" gives 4 + 2 = 6.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

class UnicodeNameProperty : DrawingRecord
{
    public UnicodeNameProperty(string name)
    {
        this.data = new byte[]
                {5, 0xc1, 0x00, 0x00, 0x00, 0x00 };
        this.atnl = name.Length * 2 + 2;

        ByteList bytes = new ByteList();
        bytes.AddRange(Encoding.Unicode.GetBytes(name));
        bytes.AddRange(new byte[2]);
        this.ahts = bytes.ToArray();
    }
}
