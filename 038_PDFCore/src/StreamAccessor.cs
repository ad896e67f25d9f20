/*
 * Adapts an untyped source object to System.IO.Stream operations: each virtual method checks that
 * the source is a Stream, throws ArgumentException if not, and forwards the call to it. No state
 * is shared, so calls may come in any order, and subclasses can override each method separately.
 */
using System.IO;

internal class StreamAccessor
{
    public virtual int ReadStream(object source, byte[] buffer, int offset, int count)
    {
        Stream stream = source as Stream;
        if (!(source is Stream))
        {
            throw new System.ArgumentException(Messages.arpk("", 61694));
        }
        // Stream.Read may return fewer than count bytes, and returns zero at the end of the
        // stream.
        return stream.Read(buffer, offset, count);
    }

    public virtual void WriteStream(object source, byte[] buffer, int offset, int count)
    {
        Stream stream = source as Stream;
        if (!(source is Stream))
        {
            throw new System.ArgumentException(Messages.arpk("", 59374));
        }
        stream.Write(buffer, offset, count);
    }

    public virtual long SeekStream(object source, long position, SeekOrigin origin)
    {
        // A seek to absolute position -1 returns -1 before the type check, so it succeeds even
        // when the source is null or not a Stream.
        if (position == -1L && origin == SeekOrigin.Begin)
        {
            return -1L;
        }
        Stream stream = source as Stream;
        if (!(source is Stream))
        {
            throw new System.ArgumentException(Messages.arpk("", 62781));
        }
        return stream.Seek(position, origin);
    }

    public virtual void CloseStream(object source)
    {
        Stream stream = source as Stream;
        if (!(source is Stream))
        {
            throw new System.ArgumentException(Messages.arpk("", 61929));
        }
        stream.Close();
    }

    public virtual long GetStreamLength(object source)
    {
        Stream stream = source as Stream;
        if (!(source is Stream))
        {
            throw new System.ArgumentException(Messages.arpk("", 57694));
        }
        return stream.Length;
    }
}
