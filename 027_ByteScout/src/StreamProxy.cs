/*
 * Forwards reads, writes, seeks, closing and length queries to an argument typed as object, each
 * method first checking that it is a Stream and throwing ArgumentException otherwise, null
 * included. All methods are virtual, so a subclass can replace any one.
 */
using System;
using System.IO;

class StreamProxy
{
    public virtual int ReadFromStream(object inputStream, byte[] buffer, int offset, int length)
    {
        Stream stream = inputStream as Stream;
        if (inputStream is Stream == false)
        {
            throw new ArgumentException("");
        }
        // The returned count can be less than length, and zero means the end of the stream.
        return stream.Read(buffer, offset, length);
    }

    public virtual void WriteToStream(object outputStream, byte[] buffer, int offset, int length)
    {
        Stream stream = outputStream as Stream;
        if (outputStream is Stream == false)
        {
            throw new ArgumentException("");
        }
        stream.Write(buffer, offset, length);
    }

    public virtual long SeekStream(object inputStream, long position, SeekOrigin seekOrigin)
    {
        // Seeking to -1 from the beginning returns -1 before the type check, so a null or
        // non-stream argument raises no exception here.
        if (position == -1 && seekOrigin == SeekOrigin.Begin)
        {
            return -1;
        }
        Stream stream = inputStream as Stream;
        if (inputStream is Stream == false)
        {
            throw new ArgumentException("");
        }
        return stream.Seek(position, seekOrigin);
    }

    public virtual void CloseStream(object stream)
    {
        Stream target = stream as Stream;
        if (stream is Stream == false)
        {
            throw new ArgumentException("");
        }
        target.Close();
    }

    public virtual long GetStreamLength(object inputStream)
    {
        Stream stream = inputStream as Stream;
        if (inputStream is Stream == false)
        {
            throw new ArgumentException("");
        }
        return stream.Length;
    }
}
