/// <summary>
/// Forwards reading, writing, seeking, closing and length queries to a target passed as a plain
/// object, which each method casts to System.IO.Stream. A target that is not a Stream throws
/// ArgumentException. The methods keep no shared state and need no call order.
/// </summary>
internal class StreamAccessor {
	public virtual int ReadStream(object target, byte[] buffer, int offset, int count )
	{
		var stream = target as System.IO.Stream;
		if (!(target is System.IO.Stream)) {
			throw new System.ArgumentException( StringDecoder.DecodeString("", 62668)) ;
		}

		// Returns the bytes actually read, which may be fewer than count and is 0 at the end of
		// the stream.
		return stream.Read(buffer, offset, count);
	}

	public virtual void WriteStream(object target, byte[] buffer, int offset, int count)
	{
		var stream = target as System.IO.Stream;
		if (!(target is System.IO.Stream)) {
			throw new System.ArgumentException(StringDecoder.DecodeString("", 60293));
		}

		stream.Write(buffer, offset, count);
	}

	public virtual long SeekStream(object target, long position, System.IO.SeekOrigin origin) {
		// A seek to -1 from Begin returns -1 before any type check, so even a non-Stream target
		// does not throw here.
		if (position == -1 && origin == System.IO.SeekOrigin.Begin) {
			return -1;
		}

		var stream = target as System.IO.Stream;
		if (!(target is System.IO.Stream)) {
			throw new System.ArgumentException(StringDecoder.DecodeString("", 63658));
		}

		return stream.Seek(position, origin);
	}

	public virtual void CloseStream(object target) {
		var stream = target as System.IO.Stream;
		if (!(target is System.IO.Stream)) {
			throw new System.ArgumentException(StringDecoder.DecodeString("", 58252));
		}

		stream.Close();
	}

	public virtual long GetStreamLength(object target) {
		var stream = target as System.IO.Stream;
		if (!(target is System.IO.Stream)) {
			throw new System.ArgumentException(StringDecoder.DecodeString("", 62386));
		}

		return stream.Length;
	}
}
