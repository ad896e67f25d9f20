/// <summary>
/// Maps single-byte codes through a 256-entry glyph table read right after the base header; codes
/// of 256 or more get glyph 0.
/// </summary>
internal class ByteEncodingSubtable : CmapSubtable
{
	private readonly byte[] _glyphIds = new byte[256];

	public override void ReadHeader(ByteStream stream)
	{
		base.ReadHeader(stream);
		for (int i = 0; i < _glyphIds.Length; i++)
		{
			_glyphIds[i] = (byte)stream.ReadByte();
		}
	}

	public override ushort MapCharacter(ushort code)
	{
		if (IsOutOfRange(code))
		{
			return 0;
		}
		return _glyphIds[code];
	}

	private bool IsOutOfRange(ushort code)
	{
		return code >= _glyphIds.Length;
	}
}
