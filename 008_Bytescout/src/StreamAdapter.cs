/// <summary>
/// Forwards read, write, seek, close and length calls on an untyped source object to
/// System.IO.Stream; every method first checks that the source is a Stream and throws
/// ArgumentException otherwise.
/// </summary>
internal class StreamAdapter
{
	public virtual int ReadBytes(object source, byte[] buffer, int offset, int count)
	{
		System.IO.Stream stream = source as System.IO.Stream;
		// A null source also fails this check, so callers get ArgumentException rather than
		// NullReferenceException.
		if (!(source is System.IO.Stream))
		{
			throw new System.ArgumentException(Messages.beri("", 58251u));
		}
		// Returns the number of bytes actually read, which may be fewer than count and is 0 at end
		// of stream.
		return stream.Read(buffer, offset, count);
	}

	public virtual void WriteBytes(object source, byte[] buffer, int offset, int count)
	{
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream))
		{
			throw new System.ArgumentException(Messages.beri("", 60690u));
		}
		stream.Write(buffer, offset, count);
	}

	public virtual long SeekPosition(object source, long offset, System.IO.SeekOrigin origin)
	{
		// An offset of -1 from Begin returns -1 before the type check, so this case succeeds even
		// for a non-Stream source.
		if (offset == -1 && origin == System.IO.SeekOrigin.Begin)
		{
			return -1L;
		}
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream))
		{
			throw new System.ArgumentException(Messages.beri("", 61854u));
		}
		return stream.Seek(offset, origin);
	}

	public virtual void CloseStream(object source)
	{
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream))
		{
			throw new System.ArgumentException(Messages.beri("", 60720u));
		}
		stream.Close();
	}

	public virtual long GetLength(object source)
	{
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream))
		{
			throw new System.ArgumentException(Messages.beri("", 60611u));
		}
		// Streams that cannot seek may throw NotSupportedException here.
		return stream.Length;
	}
}
