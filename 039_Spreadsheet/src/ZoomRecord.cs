/// <summary>
/// Reads and builds a record whose body is one unsigned word. The builder writes grbit unchanged
/// after the identifier and the size 2, so Value returns it.
/// </summary>
internal class ZoomRecord : RecordBase
{
    internal ZoomRecord(byte[] container) : this(container, 0) { }
    internal ZoomRecord(byte[] container, uint start) : base(container, start) { }

    public ushort Value
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public static byte[] BuildZoomBytes(ushort grbit)
    {
        int size = 2;
        byte[] ret = null;
        // Pass 0 allocates the 6-byte array and pass 1 fills it; this order matters because pass 1
        // writes into that array.
        for (int i = 0; i < 2; i++)
        {
            switch (i)
            {
                case 0:
                    ret = new byte[size + 4];
                    break;
                case 1:
                    System.BitConverter.GetBytes((ushort)4124).CopyTo(ret, 0);
                    System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                    System.BitConverter.GetBytes(grbit).CopyTo(ret, 4);
                    break;
            }
        }
        return ret;
    }
}
