/*
 * Forwards read, write, seek, close and length calls on an untyped target to System.IO.Stream.
 * Each method casts the target to Stream and throws ArgumentException when it is not one. Seek
 * first handles one special request.
 */
using System;
using System.IO;

internal class StreamWrapper
{
	public virtual int Read(object target, byte[] buffer, int offset, int count)
	{
		Stream stream = target as Stream;
		if (!(target is Stream))
		{
			// A null target also fails the type check and throws here, with the message text
			// looked up from MessageCatalog.
			throw new ArgumentException(MessageCatalog.GetString("", 61280));
		}
		return stream.Read(buffer, offset, count);
	}

	public virtual void Write(object target, byte[] buffer, int offset, int count)
	{
		Stream stream = target as Stream;
		if (!(target is Stream))
		{
			throw new ArgumentException(MessageCatalog.GetString("", 60706));
		}
		stream.Write(buffer, offset, count);
	}

	public virtual long Seek(object target, long offset, SeekOrigin origin)
	{
		// An offset of -1 from Begin returns -1 before the type check, so even a non-Stream target
		// does not throw.
		if (offset == -1L && origin == SeekOrigin.Begin)
		{
			return -1L;
		}
		Stream stream = target as Stream;
		if (!(target is Stream))
		{
			throw new ArgumentException(MessageCatalog.GetString("", 60907));
		}
		return stream.Seek(offset, origin);
	}

	public virtual void Close(object target)
	{
		Stream stream = target as Stream;
		if (!(target is Stream))
		{
			throw new ArgumentException(MessageCatalog.GetString("", 62276));
		}
		stream.Close();
	}

	public virtual long GetLength(object target)
	{
		Stream stream = target as Stream;
		if (!(target is Stream))
		{
			throw new ArgumentException(MessageCatalog.GetString("", 58130));
		}
		return stream.Length;
	}
}
