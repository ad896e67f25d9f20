/// <summary>
/// Reads and builds a record whose body is one signed 16-bit value. Position reads it from body
/// offset 0, and BuildAxisPositionBytes returns six bytes: a fixed identifier word, the body size
/// 2, then the value.
/// </summary>
internal class AxisPositionRecord : RecordBase
{
    internal AxisPositionRecord(byte[] container) : this(container, 0) { }

    internal AxisPositionRecord(byte[] container, uint start) : base(container, start) { }

    public short Position
    {
        get { return ReadInt16(0); }
    }
    public static byte[] BuildAxisPositionBytes(short cat)
    {
        int size = 2;
        byte[] ret = null;
        // The loop runs exactly twice: pass 0 allocates the header plus the body, and pass 1 fills
        // the array.
        for (int pass = 0; pass < 2; pass++)
        {
            switch (pass)
            {
                case 0:
                    ret = new byte[size + 4];
                    break;
                case 1:
                    {
                        System.BitConverter.GetBytes((ushort)4107).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        System.BitConverter.GetBytes(cat).CopyTo(ret, 4);
                    }
                    break;
            }
        }
        return ret;
    }
}
