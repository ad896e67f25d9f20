/// <summary>
/// Reads a single signed word from the body, and builds a record whose body is the fixed value 150,
/// so Offset on a built record returns 150.
/// </summary>
internal class SheetPropertiesRecord : RecordBase
{
    internal SheetPropertiesRecord(byte[] container) : this(container, 0) { }
    internal SheetPropertiesRecord(byte[] container, uint start) : base(container, start) { }

    public short Offset
    {
        get { return ReadInt16(0); }
    }
    public static byte[] BuildSheetPropertiesBytes()
    {
        int size = 2;
        byte[] ret = null;
        for (int i = 0; i < 2; i++)
        {
            switch (i)
            {
                case 0:
                    // The array is six bytes: the identifier and size words, where size counts
                    // only the 2-byte body, then the value.
                    ret = new byte[size + 4];
                    break;
                case 1:
                    {
                        System.BitConverter.GetBytes((ushort)4157).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        System.BitConverter.GetBytes((ushort)150).CopyTo(ret, 4);
                    }
                    break;
            }
        }
        return ret;
    }
}
