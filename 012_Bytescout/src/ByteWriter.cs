/*
 * Grows a byte array on demand, like a list of bytes: Length counts the valid bytes while Capacity
 * is the array size, and only the first Length bytes can be read or copied out. Add, Insert and
 * InsertRange first call EnsureCapacity, which doubles the array or jumps straight to the needed
 * size. They then shift the tail if needed and write the new bytes.
 */
using System;

internal class ByteWriter
{
	private const int DefaultCapacity = 10;

    /// <summary>
    /// Number of valid bytes; positions from length up to buffer.Length are spare space.
    /// </summary>
    private int length;
	private byte[] buffer = new byte[DefaultCapacity];

	public ByteWriter()
	{
	}

    public byte this[int index]
	{
		get
		{
            // Only the upper bound is tested here; a negative index reaches the array, which
            // throws its own exception.
            if (index < length)
				return buffer[index];
			else
				throw new IndexOutOfRangeException();
        }
		set
		{
            if (index < length)
				buffer[index] = value;
			else
				throw new IndexOutOfRangeException();
        }
    }

	public int Length
	{
		get
		{
            return length;
        }
		set
		{
			// Growing past the array resizes it to exactly value, not to a doubled size.
			if (value > buffer.Length)
				Capacity = value;
			length = value;
		}
    }	

	public int Capacity
	{
		get
		{
            return buffer.Length;
		}
		set
		{
			byte[] nb = new byte[value];

			// Only a value of 0 reaches the final branch, which discards the contents and
			// allocates DefaultCapacity bytes.
			if (value > length)
			{
                Array.Copy(buffer, 0, nb, 0, length);
                buffer = nb;
                return;
			}
			else if (value > 0)
			{
				Array.Copy(buffer, 0, nb, 0, value);
				buffer = nb;
				return;
			}
			else
				buffer = new byte[DefaultCapacity];

		}
    }

	public int Add(byte value)
	{
        // Returns the position the byte was written at, which is the old length.
        int cur = length;

        if (buffer.Length == length)
            EnsureCapacity(length + 1);

        buffer[length] = value;
        length++;

		return cur;
	}

    public void AddRange(byte[] bytes)
	{
        InsertRange(length, bytes);
    }

	/// <summary>
	/// Copies only other's valid bytes, because other.buffer may have unused space after other.length. The copy
	/// is made first, so appending a writer to itself adds its old contents once.
	/// </summary>
	public void AppendBuffer(ByteWriter other)
	{
        byte[] nb = new byte[other.length];
        Array.Copy(other.buffer, 0, nb, 0, other.length);

		InsertRange(length, nb);
	}

	public void Clear()
	{
        // Zeroes the used bytes but keeps the array, so the capacity is not released.
        Array.Clear(buffer, 0, length);
        length = 0;
	}

	/// <summary>
	/// index may equal length, which appends. The tail is shifted right by one before writing.
	/// </summary>
	public void Insert(int index, byte value)
	{
        if ((index < 0) || (index > length))
            throw new ArgumentOutOfRangeException();
        
        if (length == buffer.Length)
            EnsureCapacity(length + 1);

        if (index < length)
            Array.Copy(buffer, index, buffer, index + 1, length - index);

        buffer[index] = value;
        length++;
	}

	public void InsertRange(int index, byte[] bytes)
	{
		if (bytes == null)
			throw new ArgumentNullException();

        if ((index < 0) || (index > length))
            throw new ArgumentOutOfRangeException();
		
		int count = bytes.Length;

        if (count > 0)
        {
            // Grows before shifting so the tail move has room; e.g. length 8 in a 10-byte array
            // plus 5 bytes needs 13, and doubling gives a capacity of 20.
            EnsureCapacity(length + count);

            if (index < length)
                Array.Copy(buffer, index, buffer, index + count, length - index);

            bytes.CopyTo(buffer, index);

            length += count;
        }
	}

	public byte[] ToArray()
	{
        byte[] nb = new byte[length];
        Array.Copy(buffer, 0, nb, 0, length);

		return nb;
    }

    private void EnsureCapacity(int required)
	{
        if (buffer.Length >= required)
            return;

        int s;

		// Doubles the current size, e.g. 10 to 20; a zero-length array starts at DefaultCapacity,
		// and a jump larger than double uses required exactly.
		if (buffer.Length != 0)
            s = buffer.Length * 2;
		else
			s = DefaultCapacity;

        if (s < required)
			s = required;

        Capacity = s;
    }
}
