/*
 * Builds a reader for one source section, filling a page record either by parsing inline section
 * data into a value or by reading a chunk header for its type and item id.
 */
using System;
using System.IO;

internal class SectionReader : SectionReaderBase
{
    private string GetItemName(ItemRef a)
    {
        // An item equal to the null marker gets a fixed table string instead of its own name.
        if ((NullMarker.Instance.Equals(a)))
        {
            return StringTable.Get(136417);
        }
        return a.Name;
    }

    public SectionReader(SourceDescriptor a, ReaderContext b, Stream c) : base(b, ReaderContext.ResolveName((object)a.Key), c)
    {
        Descriptor = a;
        Page = new PageInfo();
        SectionInfo section = a.Section;
        try
        {
            if (section.IsInline)
            {
                ValueParser parser = ValueParser.Create(section.Data);
                Page.Value = parser.Parse();
            }
            else
            {
                ChunkHeader header = ChunkHeader.Read(section.Data);
                ((IPageInfo)Page).Type = header.Type;
                ((IPageInfo)Page).ItemId = header.Item.Id;
            }
        }
        catch (IOException)
        {
            // Read failures come out as ArgumentException, and the original IOException is not
            // kept.
            throw new ArgumentException(StringTable.Get(136373));
        }
    }
}
