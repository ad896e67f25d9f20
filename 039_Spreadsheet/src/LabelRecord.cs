/*
 * Reads a text cell from IndexedCellRecord data, choosing the string reader according to
 * IsEnabled.
 */
using System.Text;

internal class LabelRecord : IndexedCellRecord
{
    private Encoding labelEncoding = Encoding.Default;

    internal LabelRecord(byte[] data) : this(data, 0u)
    {
    }

    internal LabelRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public Encoding LabelEncoding
    {
        get { return labelEncoding; }
        set { labelEncoding = value; }
    }

    public byte TextLength
    {
        // TextLength is the single byte at body offset 6.
        get { return ReadByte(6); }
    }

    public string Text
    {
        get
        {
            // Both ReadOptionalString and ReadUshortString start at body offset 6, the same byte
            // that TextLength reads.
            if (IsEnabled)
                return StringCodec.ReadOptionalString(recordData, bodyOffset + 6);
            return StringCodec.ReadUshortString(recordData, bodyOffset + 6);
        }
    }
}
