/// <summary>
/// Reads the first body word of a plot-area record. It also builds one with a 4-byte body whose
/// first word is 1 and whose second word is left at zero.
/// </summary>
internal class PlotAreaRecord : RecordBase
{
    internal PlotAreaRecord(byte[] container) : this(container, 0) { }
    internal PlotAreaRecord(byte[] container, uint start) : base(container, start) { }

    public ushort PlotAreaFlags
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public static byte[] BuildPlotAreaBytes()
    {
        int size = 4;
        byte[] ret = null;
        for (int pass = 0; pass < 2; pass++)
        {
            switch (pass)
            {
                case 0:
                    // The array is 8 bytes: the identifier, the size 4 and the body; pass 1 fills
                    // only the first six.
                    ret = new byte[size + 4];
                    break;
                case 1:
                    {
                        System.BitConverter.GetBytes((ushort)4160).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        System.BitConverter.GetBytes((ushort)1).CopyTo(ret, 4);
                    }
                    break;
            }
        }
        return ret;
    }

}
