/*
 * Builds and reads a trimmed character map: a first code, an entry count and one 16-bit glyph id
 * for each code in the contiguous range that follows. MapCharacter indexes that list by code minus
 * first code.
 */
using System.Collections.Generic;
using System.IO;

internal class TrimmedCmapSubtable : CmapSubtable
{
	private List<ushort> _glyphIds = new List<ushort>();

	private ushort _firstCode;

	private ushort _entryCount;

	public static byte[] BuildTrimmedTable(CodePointSource source)
	{
		MemoryStream obj = new MemoryStream();
		List<char> unicodes = source.Characters;
		unicodes.Sort();
		// Needs at least one character. 'A' and 'C' with glyphs 5 and 7 give first code 65, count
		// 3 and entries 5, 0, 7; no format, length or language field is written.
		char c = unicodes[0];
		ushort value = c;
		obj.Write(ByteOrder.ToBigEndian(value), 0, 2);
		ushort value2 = (ushort)(unicodes[unicodes.Count - 1] - c + 1);
		obj.Write(ByteOrder.ToBigEndian(value2), 0, 2);
		ushort num = 0;
		for (int i = 0; i < value2; i++)
		{
			if (i + c == unicodes[num])
			{
				obj.Write(ByteOrder.ToBigEndian(source.GetGlyphId(unicodes[num])), 0, 2);
				num = (ushort)(num + 1);
			}
			else
			{
				obj.Write(ByteOrder.ToBigEndian(0), 0, 2);
			}
		}
		byte[] array = new byte[obj.Length];
		obj.Position = 0L;
		obj.Read(array, 0, array.Length);
		return array;
	}

	public override void ReadHeader(ByteStream stream)
	{
		base.ReadHeader(stream);
		_firstCode = (ushort)stream.ReadInt16();
		_entryCount = (ushort)stream.ReadInt16();
		for (int i = 0; i < _entryCount; i++)
		{
			_glyphIds.Add((ushort)stream.ReadInt16());
		}
	}

	public override ushort MapCharacter(ushort code)
	{
		ushort num = GetIndex(code);
		if (num >= _entryCount)
		{
			return 0;
		}
		return _glyphIds[num];
	}

	private ushort GetIndex(ushort code)
	{
		if (code >= _firstCode)
		{
			return (ushort)(code - _firstCode);
		}
		// Codes below the first code wrap to a large index: first code 32 and code 10 give 65513,
		// which is outside an entry count of 100, so the result is 0.
		return (ushort)(65535 - _firstCode + code);
	}
}
