using System.IO;

/// <summary>
/// Writes through to a zip entry's stream and leaves it open when the XML writer on top of it
/// is closed, so the entry keeps its content until the archive is saved.
/// </summary>
internal class NonClosingStream : Stream
{
    private Stream inner;

    public NonClosingStream(Stream inner)
    {
        this.inner = inner;
    }

    public override bool CanRead { get { return inner.CanRead; } }
    public override bool CanSeek { get { return inner.CanSeek; } }
    public override bool CanWrite { get { return inner.CanWrite; } }
    public override long Length { get { return inner.Length; } }
    public override long Position { get { return inner.Position; } set { inner.Position = value; } }
    public override void Flush() { inner.Flush(); }
    public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
    public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
    public override void SetLength(long value) { inner.SetLength(value); }
    public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
    public override void Close() { inner.Flush(); }
}
