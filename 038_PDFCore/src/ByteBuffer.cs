/*
 * Holds its own copy of a byte array with a position and a flag, which the three-argument
 * constructor sets after copying.
 */
using System;

internal class ByteBuffer
{
	public byte[] Data;

	public int Position;

	public bool IsSet;

	public ByteBuffer(byte[] data, int position, bool isSet) : this(data, position)
	{
		this.IsSet = isSet;
	}

	public ByteBuffer(byte[] data, int position)
	{
		if (data != null)
		{
			// Copying into a new array keeps later changes to the caller's array out of Data.
			this.Data = new byte[data.Length];
			Array.Copy(data, 0, this.Data, 0, data.Length);
		}
		else
		{
			this.Data = null;
		}
		this.Position = position;
	}
}
