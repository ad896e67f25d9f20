/// <summary>
/// Reads and builds a page setup record whose two-byte body is an options word. Only bit 8 (256) is
/// interpreted, as FitToPage, which ApplyTo copies onto a PageSetup.
/// </summary>
internal class PageSetupRecord : RecordBase
{
    /// <summary>
    /// The options word is cached once in the constructor, so later reads do not touch the
    /// container.
    /// </summary>
    private ushort g_wOptions;
    internal PageSetupRecord(byte[] container) : this(container, 0) { }
    internal PageSetupRecord(byte[] container, uint start) : base(container, start) { g_wOptions = ReadUInt16(0); }

    public void ApplyTo(Bytescout.Spreadsheet.BaseClasses.PageSetup obj)
    {
        obj.FitToPage = this.FitToPage;
    }

    public bool FitToPage
    {
        get
        {
            return ((g_wOptions & 256) == 256);
        }
    }
    public static byte[] BuildPageSetupBytes(Bytescout.Spreadsheet.BaseClasses.PageSetup obj)
    {
        int size = 2;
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
                        System.BitConverter.GetBytes((ushort)129).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        // 1217 has bit 8 clear, so FitToPage alone decides whether 256 is set.
                        ushort options = 1217;
                        if (obj.FitToPage)
                        {
                            options |= 256;
                        }
                        System.BitConverter.GetBytes(options).CopyTo(ret, 4);
                    }
                    break;
            }
        }
        return ret;
    }
}
