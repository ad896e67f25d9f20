/// <summary>
/// Wraps a record and exposes the 16-bit value at its offset 0 as Code.
/// </summary>
internal class SheetRefRecord : RecordBase
{
    internal SheetRefRecord(byte[] a)
        : this(a, 0)
    { }

    internal SheetRefRecord(byte[] a, uint b)
        : base(a, b)
    {
    }

    public ushort Code
    {
        get
        {
            return this.ReadUInt16(0);
        }
    }
}
