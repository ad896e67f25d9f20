/// <summary>
/// Reads and builds a page-break list: a count word followed by one 6-byte entry per break. Each
/// entry holds three words, which PageBreaks passes to VPageBreak in the order the builder writes
/// col_from, col_to and col_breakPoint.
/// </summary>
internal class PageBreakRecord : RecordBase
{
    internal PageBreakRecord(byte[] container, uint start)
            : base(container, start)
    {
    }

    internal PageBreakRecord(byte[] container)
            : this(container, 0)
    {
    }

    public ushort BreakCount
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public Bytescout.Spreadsheet.Generic.PageBreaks PageBreaks
    {
        get
        {
            int offset = 2;
            ushort count = BreakCount;
            Bytescout.Spreadsheet.Generic.PageBreaks ret = new Bytescout.Spreadsheet.Generic.PageBreaks(count);
            for (int i = 0; i < count; i++)
            {
                ret.Add(new Bytescout.Spreadsheet.Structures.VPageBreak(this.ReadUInt16(offset), this.ReadUInt16(offset + 2), this.ReadUInt16(offset + 4)));
                // Moves to the next entry; entries start at body offset 2, after the count word.
                offset += 6;
            }
            return ret;
        }
    }

    public static byte[] BuildPageBreakBytes(Bytescout.Spreadsheet.Generic.PageBreaks obj)
    {
        ushort count = (ushort)obj.Count;
        // The body is the count word plus 6 bytes per break; for example, 3 breaks give size 20
        // and a 24-byte array once the 4-byte header is added.
        int size = (int)(count * 6) + 2;
        byte[] ret = new byte[size + 4];
        System.BitConverter.GetBytes((ushort)26).CopyTo(ret, (0));
        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, (2));
        System.BitConverter.GetBytes(count).CopyTo(ret, (4));
        int offset = 6;
        for (int i = 0; i < count; i++)
        {
            System.BitConverter.GetBytes((ushort)obj[i].col_from).CopyTo(ret, offset);
            System.BitConverter.GetBytes((ushort)obj[i].col_to).CopyTo(ret, offset + 2);
            // Break points above 65535 are clamped to 65535 so they fit in the word.
            if (obj[i].col_breakPoint > 65535u)
                System.BitConverter.GetBytes((ushort)65535).CopyTo(ret, offset + 4);
            else
                System.BitConverter.GetBytes((ushort)obj[i].col_breakPoint).CopyTo(ret, offset + 4);
            offset += 6;
        }
        return ret;
    }
}
