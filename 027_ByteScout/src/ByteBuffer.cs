internal class ByteBuffer
{
	public byte[] Data;

	public int Offset;

	public bool IsSealed;

	public ByteBuffer(byte[] data, int offset, bool isSealed)
		: this(data, offset)
	{
		IsSealed = isSealed;
	}

	public ByteBuffer(byte[] data, int offset)
	{
		if (data == null)
		{
			Data = null;
		}
		else
		{
			Data = new byte[data.Length];
			// Copying keeps Data separate from the caller's array, so later writes to either array
			// don't affect the other.
			System.Array.Copy(data, 0, Data, 0, data.Length);
		}
		// Offset is stored without checking it against Data's length.
		Offset = offset;
	}
}
