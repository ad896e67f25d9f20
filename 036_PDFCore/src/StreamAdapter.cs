/// <summary>
/// Each method casts an untyped object to System.IO.Stream and forwards the read, write, seek,
/// close or length call to it, throwing ArgumentException when the object is not a stream. The
/// methods are virtual, so a subclass can change how a given source is handled.
/// </summary>
internal class StreamAdapter {
    /// <summary>
    /// Returns the count from Stream.Read, which may be less than count; zero means the end of the
    /// stream.
    /// </summary>
    public virtual int ReadStream(object source, byte[] buffer, int offset, int count) {
        System.IO.Stream stream = source as System.IO.Stream;
        if (stream == null) {
            throw new System.ArgumentException(StringTable.GetString("", 57724));
        }
        return stream.Read(buffer, offset, count);
    }
    public virtual void WriteStream(object target, byte[] buffer, int offset, int count) {
        System.IO.Stream stream = target as System.IO.Stream;
        if (stream == null) {
            throw new System.ArgumentException(StringTable.GetString("", 61467));
        }
        stream.Write(buffer, offset, count);
    }
    public virtual long SeekStream(object source, long offset, System.IO.SeekOrigin origin) {
        // This check runs before the cast, so offset -1 from Begin returns -1 even when source is
        // null or not a stream.
        if (offset == -1L && origin == System.IO.SeekOrigin.Begin) {
            return -1L;
        }
        System.IO.Stream stream = source as System.IO.Stream;
        if (stream == null) {
            throw new System.ArgumentException(StringTable.GetString("", 62054));
        }
        return stream.Seek(offset, origin);
    }
    public virtual void CloseStream(object source) {
        System.IO.Stream stream = source as System.IO.Stream;
        if (stream == null) {
            throw new System.ArgumentException(StringTable.GetString("", 62555));
        }
        // After this, later calls with the same object reach a closed stream.
        stream.Close();
    }
    /// <summary>
    /// Stream.Length throws NotSupportedException on streams that cannot seek.
    /// </summary>
    public virtual long GetStreamLength(object source) {
        System.IO.Stream stream = source as System.IO.Stream;
        if (stream == null) {
            throw new System.ArgumentException(StringTable.GetString("", 60680));
        }
        return stream.Length;
    }
}
