/// <summary>
/// Reads a 16-bit value at body offset 0, then the text from offset 2. The text is read through a
/// ReferenceRecord2 when IsEnabled is set, and otherwise as a byte string through StringCodec.
/// </summary>
internal class TextRecord : ShowFlagRecord
{
    internal TextRecord(byte[] data) : this(data, 0u)
    {
    }

    internal TextRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal ushort RecordType
    {
        get { return ReadUInt16(0); }
    }

    internal string Text
    {
        get
        {
            if (IsEnabled)
            {
                ReferenceRecord2 reference = new ReferenceRecord2(recordData, (uint)(bodyOffset + 2), true);
                return reference.Text;
            }
            return StringCodec.ReadByteString(recordData, bodyOffset + 2);
        }
    }
}
