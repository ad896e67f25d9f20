/// <summary>
/// A decoding stream that decodes its source block by block: DecodeNextBlock fills DecodeBuffer
/// and returns how many of its bytes are valid (0 at the end of the data).
/// </summary>
internal abstract class BufferedDecodeStream : BaseStreamFilter
{
	protected byte[] DecodeBuffer;

	private int blockLength;

	private int blockPosition;

	protected abstract int DecodeNextBlock();

	public override int ReadByte()
	{
		if (blockPosition >= blockLength)
		{
			blockLength = DecodeNextBlock();
			blockPosition = 0;
			if (blockLength <= 0)
			{
				blockLength = 0;
				return -1;
			}
		}
		return DecodeBuffer[blockPosition++];
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int read = 0;
		while (read < count)
		{
			if (blockPosition >= blockLength)
			{
				blockLength = DecodeNextBlock();
				blockPosition = 0;
				if (blockLength <= 0)
				{
					blockLength = 0;
					break;
				}
			}
			int length = System.Math.Min(count - read, blockLength - blockPosition);
			System.Array.Copy(DecodeBuffer, blockPosition, buffer, offset + read, length);
			blockPosition += length;
			read += length;
		}
		return read;
	}
}
