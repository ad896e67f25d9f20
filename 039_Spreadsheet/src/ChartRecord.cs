/// <summary>
/// Reads and builds a chart record with a 22-byte body. The getters read a kind byte, a sub-kind
/// byte, a flags word, four signed words, a double and an index word, each at a fixed body offset.
/// BuildChartBytes writes that layout with fixed values apart from the kind byte. A record it
/// builds therefore reads back as Left 2, Top 33, ChartWidth 75, ChartHeight 100, Scale 0 and
/// ChartIndex 0.
/// </summary>
internal class ChartRecord : RecordBase
{
    internal ChartRecord(byte[] container) : this(container, 0) { }

    internal ChartRecord(byte[] container, uint start) : base(container, start) { }

    public byte Kind
    {
        get
        {
            return ReadByte(0);
        }
    }
    public byte SubKind
    {
        get
        {
            return ReadByte(1);
        }
    }

    public ushort Flags
    {
        get { return ReadUInt16(2); }
    }

    public short Left
    {
        get { return ReadInt16(4); }
    }

    public short Top
    {
        get { return ReadInt16(6); }
    }

    public short ChartWidth
    {
        get { return ReadInt16(8); }
    }

    public short ChartHeight
    {
        get { return ReadInt16(10); }
    }

    public double Scale
    {
        get { return ReadDouble(12); }
    }

    public ushort ChartIndex
    {
        get { return ReadUInt16(20); }
    }

    public static byte[] BuildChartBytes(Bytescout.Spreadsheet.Charts.Chart chart)
    {
        int size = 22;
        byte[] ret = null;
        for (int pass = 0; pass < 2; pass++)
        {
            switch (pass)
            {
                case 0:
                    ret = new byte[size + 4];
                    break;
                case 1:
                    {
                        // Array offsets are body offsets plus 4 for the identifier and size words,
                        // so ret[4] is what Kind reads and offset 24 is what ChartIndex reads.
                        System.BitConverter.GetBytes((ushort)4193).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        // Kind is 1 only for PieOfPie charts; every other chart type gets 2.
                        if (chart.ChartType == Bytescout.Spreadsheet.Charts.ChartType.PieOfPie)
                            ret[4] = 1;
                        else
                            ret[4] = 2;
                        ret[5] = 1;
                        System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 6);
                        System.BitConverter.GetBytes((short)2).CopyTo(ret, 8);
                        System.BitConverter.GetBytes((short)33).CopyTo(ret, 10);
                        System.BitConverter.GetBytes((short)75).CopyTo(ret, 12);
                        System.BitConverter.GetBytes((short)100).CopyTo(ret, 14);
                        System.BitConverter.GetBytes((double)0).CopyTo(ret, 16);
                        System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 24);
                    }
                    break;
            }
        }
        return ret;
    }
}
