/// <summary>
/// Reads three words from a 6-byte body. The builder writes the given value first and two zero
/// words after it, so a built record reads back ShapeIndex equal to l and ShapeCount and ShapeFlags
/// of 0.
/// </summary>
internal class ShapeRecord : RecordBase
{
    internal ShapeRecord(byte[] container) : this(container, 0) { }
    internal ShapeRecord(byte[] container, uint start) : base(container, start) { }

    public ushort ShapeIndex
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public ushort ShapeCount
    {
        get { return ReadUInt16(2); }
    }

    public ushort ShapeFlags
    {
        get { return ReadUInt16(4); }
    }
    public static byte[] BuildShapeBytes(ushort l)
    {
        int size = 6;
        byte[] ret = null;
        // The loop runs twice: the first pass allocates 10 bytes, and the second writes the header
        // and the body.
        for (int i = 0; i < 2; i++)
        {
            switch (i)
            {
                case 0:
                    ret = new byte[size + 4];
                    break;
                case 1:
                    System.BitConverter.GetBytes((ushort)4135).CopyTo(ret, 0);
                    System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                    System.BitConverter.GetBytes(l).CopyTo(ret, 4);
                    System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 6);
                    System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 8);
                    break;
            }
        }
        return ret;
    }
}
