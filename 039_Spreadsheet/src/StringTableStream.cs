/*
 * Wraps a StringTable as a stream payload, parsed from the raw data when read or built with
 * default contents whose bytes become the raw data.
 */
using System.IO;

class StringTableStream : EncryptionInfo
{
    StringTable table;
    public StringTableStream(Stream stream,
           EncryptionContext context,
           uint start,
           uint length
           )
           : base(stream, context, start, length)
    {
        this.table = new StringTable(this.RawData);
    }

    public StringTableStream()
    {
        this.table = new StringTable();
        // RawData is the table's own array, so the two share the same bytes.
        this.RawData = this.table.ToBytes();
    }

    public StringTable Table
    {
        get { return this.table; }
    }
}
