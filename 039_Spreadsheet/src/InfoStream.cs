/*
 * Parses a PropertyHeader at the start of the raw data. After it come a 4-byte VersionField at the
 * header's end offset, a 32-bit byte length at end+4 and a UTF-8 content name at end+8. The
 * parameterless constructor writes a default header and a default version field but no name.
 */
using System;
using System.IO;

class InfoStream : EncryptionInfo
{
    PropertyHeader header;
    VersionField version;
    string contentName;
    public InfoStream(Stream stream,
           EncryptionContext context,
           uint start,
           uint length
           )
           : base(stream, context, start, length)
    {
        this.header = new PropertyHeader(this.RawData);

        int end = (int)this.header.EndOffset;

        this.version = new VersionField(this.RawData, end);

        uint len = System.BitConverter.ToUInt32(this.RawData, end + 4);
        this.contentName = System.Text.Encoding.UTF8.GetString(this.RawData, end + 8, (int)len);
    }

    public InfoStream()
    {
        MemoryStream buffer = new MemoryStream();

        this.header = new PropertyHeader();
        this.version = new VersionField();

        buffer.Write(this.header.ToBytes(), 0, (int)this.header.EndOffset);
        // A default VersionField holds the value 4, so exactly its four bytes are written here.
        buffer.Write(this.version.ToBytes(), 0, (int)this.version.Value);

        this.RawData = buffer.ToArray();
    }

    public PropertyHeader Header
    {
        get { return header; }
    }
    public VersionField Version
    {
        get { return version; }
    }
    public string ContentName
    {
        get { return contentName; }
    }
}
