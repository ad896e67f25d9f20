/// <summary>
/// Reads one encoding record, jumps to its subtable at tableOffset plus the record's offset, peeks
/// the format to pick a parser, and then restores the stream position so the next record can be
/// read right after this one.
/// </summary>
internal class CmapEncodingRecord
{
	private ushort _platformId;

	private ushort _encodingId;

	private uint _offset;

	private CmapSubtable _subtable;

	public ushort PlatformId => _platformId;

	public ushort EncodingId => _encodingId;

	public void ReadEncodingRecord(ByteStream stream, long tableOffset)
	{
		_platformId = (ushort)stream.ReadInt16();
		_encodingId = (ushort)stream.ReadInt16();
		_offset = (uint)stream.ReadInt32();
		int val = stream.Position;
		stream.Position = (int)(tableOffset + (long)(ulong)_offset);
		_subtable = new CmapSubtable();
		int num = (ushort)stream.ReadInt16();
		// Steps back so ReadHeader reads the format again as part of the base header.
		stream.Position -= 2;
		// Formats other than 0, 4 and 6 keep the base subtable, which maps every code to 0.
		switch (num)
		{
		case 0:
			_subtable = new ByteEncodingSubtable();
			break;
		case 4:
			_subtable = new SegmentCmapSubtable();
			break;
		case 6:
			_subtable = new TrimmedCmapSubtable();
			break;
		}
		if (_subtable != null)
		{
			_subtable.ReadHeader(stream);
		}
		stream.Position = val;
	}

	public ushort LookupGlyph(ushort code)
	{
		if (_subtable != null)
		{
			return _subtable.MapCharacter(code);
		}
		return 0;
	}
}
