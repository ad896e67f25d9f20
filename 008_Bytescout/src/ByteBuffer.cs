/*
 * Holds its own copy of a byte array, with an offset and an enabled flag.
 */
using System;

internal class ByteBuffer
{
	
	/// <summary>
	/// Copies the data through the two-argument constructor, then sets the flag.
	/// </summary>
	public ByteBuffer(byte[] data, int offset, bool isEnabled)
	: this(data, offset)
	{
		this.IsEnabled = isEnabled;
	}

	public ByteBuffer(byte[] data, int offset)
	{
		// Null input leaves Data null.
		if (data == null)
		{
			this.Data = null;
		}
		else
		{
			this.Data = new byte[data.Length];
			Array.Copy(data, 0, this.Data, 0, data.Length);
		}
		this.Offset = offset;
	}

	public byte[] Data;

	public int Offset;

	public bool IsEnabled;
}
