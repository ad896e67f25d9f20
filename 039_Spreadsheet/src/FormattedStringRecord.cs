/*
 * Reads a string cell from IndexedCellRecord data starting at body offset 6, with IsEnabled
 * choosing between two layouts. In the enabled layout, bit 0 of a flag byte at 8 doubles the
 * character width. ExtensionLength and FormatRuns both derive their offsets from CharacterCount
 * and that width, then FormatRuns reads ExtensionLength pairs, as 16-bit values or as single
 * bytes.
 */
using System.Text;

internal class FormattedStringRecord : IndexedCellRecord
{
    private Encoding richEncoding = Encoding.Default;

    internal FormattedStringRecord(byte[] data) : this(data, 0u)
    {
    }

    internal FormattedStringRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public Encoding RichEncoding
    {
        get { return richEncoding; }
        set { richEncoding = value; }
    }

    public ushort CharacterCount
    {
        get { return ReadUInt16(6); }
    }

    public string Text
    {
        get
        {
            if (IsEnabled)
                return StringCodec.ReadOptionalString(recordData, bodyOffset + 6);
            return StringCodec.ReadUshortString(recordData, bodyOffset + 6);
        }
    }

    public ushort ExtensionLength
    {
        get
        {
            if (IsEnabled)
                return ReadByte(8 + CharacterCount * ((ReadByte(8) & 1) == 1 ? 2 : 1) + 1);
            // Characters take one byte each here, so 5 characters put the run count at 13.
            return ReadByte(8 + CharacterCount);
        }
    }

    public IndexPair[] FormatRuns
    {
        get
        {
            FormatRunList runs = new FormatRunList();
            uint start;
            if (IsEnabled)
                start = (uint)(8 + CharacterCount * ((ReadByte(8) & 1) == 1 ? 2 : 1) + 3);
            else
                start = (uint)(8 + CharacterCount + 1);

            // ExtensionLength is read again on each pass, and it counts pairs rather than bytes.
            for (int index = 0; index < ExtensionLength; index++)
            {
                ushort first, second;
                if (IsEnabled)
                {
                    first = ReadUInt16((int)start + index * 4);
                    second = ReadUInt16((int)start + index * 4 + 2);
                }
                else
                {
                    first = ReadByte((int)start + index * 2);
                    second = ReadByte((int)start + index * 2 + 1);
                    // In this layout only, second values above 4 are lowered by one: 6 becomes 5,
                    // while 4 stays 4.
                    if (second > 4)
                        second--;
                }
                runs.Add(new IndexPair(first, second));
            }

            return runs.ToArray();
        }
    }
}
