/// <summary>
/// Reads a row index record whose field widths depend on IsEnabled. When set, the first and last
/// row offsets are 32-bit values at 4 and 8 and the offset list starts at 16. Otherwise they are
/// 16-bit values at 4 and 6 and the list starts at 12. RowOffsets reads 32-bit values up to the end
/// of the body and returns an empty array when nothing follows the fixed fields.
/// </summary>
internal class IndexRecord4 : ShowFlagRecord
{
    internal IndexRecord4(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal IndexRecord4(byte[] data) : this(data, 0u)
    {
    }

    public uint FirstRowOffset
    {
        get { return IsEnabled ? ReadUInt32(4) : ReadUInt16(4); }
    }

    public uint LastRowOffset
    {
        get { return IsEnabled ? ReadUInt32(8) : ReadUInt16(6); }
    }

    public uint[] RowOffsets
    {
        get
        {
            int end = BodyLength;
            int start = IsEnabled ? 16 : 12;
            if (!(end > start))
                return new uint[0];

            OffsetList offsets = new OffsetList((end - start) / 4);
            for (int position = start; position < end; position += 4)
                offsets.Add(ReadUInt32(position));

            return offsets.ToArray();
        }
    }
}
