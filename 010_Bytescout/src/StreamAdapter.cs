/*
 * Forwards read, write, seek, close and length calls on an untyped handle to the Stream it must
 * hold; each method casts the handle and throws ArgumentException when it is not a Stream.
 */
using System;
using System.IO;

internal class StreamAdapter
{
	public virtual int Read( object a, byte[] b, int c, int e )
	{
		Stream stream = a as Stream;
		if (stream == null)
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 63681));
		}
		// Returns the stream's own count, which may be below e, or 0 at end of stream.
		return stream.Read(b, c, e);
	}

	public virtual void Write( object a, byte[] b, int c, int e )
	{
		Stream stream = a as Stream;
		if (stream == null)
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 63394));
		}
		stream.Write(b, c, e);
	}

	public virtual long Seek( object a, long b, SeekOrigin c )
	{
		// An offset of -1 from Begin returns -1 before the cast, so this case succeeds even for a
		// null or non-Stream handle.
		if (b == -1L && c == SeekOrigin.Begin)
		{
			return -1L;
		}
		Stream stream = a as Stream;
		if (stream == null)
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 63712));
		}
		return stream.Seek(b, c);
	}

	public virtual void Close( object a )
	{
		Stream stream = a as Stream;
		if (stream == null)
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 60305));
		}
		stream.Close();
	}

	public virtual long GetLength( object a )
	{
		Stream stream = a as Stream;
		if (stream == null)
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 63551));
		}
		return stream.Length;
	}
}
