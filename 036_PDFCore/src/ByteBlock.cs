/// <summary>
/// Holds its own copy of a byte array, along with an offset and a mark flag.
/// </summary>
internal class ByteBlock
{
	public byte[] Data;

	public int Offset;

	public bool IsMarked;

	public ByteBlock(byte[] data, int offset, bool isMarked) : this(data, offset)
	{
		IsMarked = isMarked;
	}

	public ByteBlock(byte[] data, int offset)
	{
		if (data != null)
		{
			// The copy keeps later writes to the caller's array out of this block, and null input
			// leaves Data null.
			Data = new byte[data.Length];
			System.Array.Copy(data, 0, Data, 0, data.Length);
		}
		else
		{
			Data = null;
		}
		Offset = offset;
	}
}
