/// <summary>
/// Reads bits 0, 1 and 2 of a one-word flags body, and builds that record from a Series. The
/// builder sets bit 0 when Smooth is true and bit 1 when the chart type is Bubble3DEffect, and
/// never sets bit 2.
/// </summary>
internal class SeriesFlagsRecord : RecordBase {
    internal SeriesFlagsRecord(byte[] container)
            : this(container, 0) {
    }

    internal SeriesFlagsRecord(byte[] container, uint start)
            : base(container, start) {
    }

    public bool HasLine {
        get {
            return (flags & 1) == 1;
        }
    }

    public bool HasMarker {
        get {
            return (flags & 2) == 2;
        }
    }

    public bool ShowsBorder {
        get {
            return (flags & 4) == 4;
        }
    }

    internal ushort flags {
        get {
            return (ReadUInt16(0));
        }
    }

    public static byte[] BuildSeriesFlagsBytes(Bytescout.Spreadsheet.Charts.Series obj) {
        ushort grbit = 0;
        if (obj.Smooth)
            grbit |= 0x01;

        if (obj.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect)
            grbit |= 0x02;

        int size = 2;
        // The array is six bytes: the identifier, the size 2, then the flags word.
        byte[] ret = new byte[size + 4];
        System.BitConverter.GetBytes((ushort)4189).CopyTo(ret, 0);
        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
        System.BitConverter.GetBytes(grbit).CopyTo(ret, 4);
        return ret;
    }
}
