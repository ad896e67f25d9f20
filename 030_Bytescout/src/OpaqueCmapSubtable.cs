/// <summary>
/// Copies a byte range of the stream and returns it unchanged from ToBytes, whatever glyph ids are
/// given.
/// </summary>
internal class OpaqueCmapSubtable : SubtableBase
{
	private byte[] _data;

	public override void WriteTo(ByteStream stream, int offset, int length)
	{
		// An offset of 0 or less, a negative length or a range running past the stream end throws
		// InvalidFontException.
		if (length < 0 || offset <= 0 || offset >= stream.Length || length > stream.Length - offset)
		{
			throw new InvalidFontException();
		}
		stream.Position = offset;
		_data = new byte[length];
		stream.ReadBytes(_data);
	}

	public override byte[] ToBytes(ushort[] glyphIds)
	{
		return _data;
	}
}
