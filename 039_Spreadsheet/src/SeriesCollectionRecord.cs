using System.Collections.Generic;

/// <summary>
/// The constructor parses a record holding SeriesCount variable-length entries into UShortPair2
/// objects, which GetSeries then returns by position.
/// </summary>
internal class SeriesCollectionRecord : BiffRecord2
{
    private RecordHeader g_ID;
    private List<UShortPair2> g_shapes;
    internal SeriesCollectionRecord(byte[] container) : this(container, 0) { }

    internal SeriesCollectionRecord(byte[] container, uint start) : base(container, start)
    {
        g_ID = new RecordHeader(container, (int)start);
        g_shapes = new List<UShortPair2>((int)SeriesCount);

        // Entries begin 24 bytes past start, and each entry's SecondWord is the step to the next
        // entry.
        int offset = 24;
        for (int i = 0; i < SeriesCount; i++)
        {
            g_shapes.Add(new UShortPair2(container, (uint)(start + offset)));
            offset += g_shapes[g_shapes.Count - 1].SecondWord;
        }
    }

    public ushort SeriesIndex
    {
        get { return ReadUInt16(14); }
    }

    public ushort SeriesCount
    {
        get { return ReadUInt16(18); }
    }
    /// <summary>
    /// An index outside 0 to SeriesCount-1 throws, as it would for any List.
    /// </summary>
    public UShortPair2 GetSeries(int index) { return g_shapes[index]; }
}
