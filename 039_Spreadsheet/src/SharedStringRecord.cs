/*
 * Reads a string record along one of two paths chosen by IsEnabled: a ReferenceRecord2 built at
 * the body offset, or its own ReadString from body offset 4. FormulaRecord sets StringEncoding on
 * this record before it reads Text.
 */
using System.Text;

internal class SharedStringRecord : ShowFlagRecord
{
    private Encoding stringEncoding = Encoding.Default;

    internal SharedStringRecord(byte[] data) : this(data, 0u)
    {
    }

    internal SharedStringRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public Encoding StringEncoding
    {
        get { return stringEncoding; }
        set { stringEncoding = value; }
    }

    public ushort CharCount
    {
        // CharCount is the 16-bit value at body offset 0.
        get { return ReadUInt16(0); }
    }

    public string Text
    {
        get
        {
            if (IsEnabled)
            {
                ReferenceRecord2 reference = new ReferenceRecord2(recordData, (uint)bodyOffset, true);
                return reference.Text;
            }
            return ReadString(4, true);
        }
    }
}
