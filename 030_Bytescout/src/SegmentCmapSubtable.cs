/*
 * Builds and parses segment-based character maps, in which sorted codes form runs, each with an
 * end code, start code, 16-bit delta and range offset held in parallel lists. BuildSegmentTable
 * writes such a table from a CodePointSource. ReadHeader fills the lists from a stream, and
 * MapCharacter finds a code's run with FindSegment and derives its glyph id, so ReadHeader must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class SegmentCmapSubtable : CmapSubtable
{
	private List<ushort> _endCodes = new List<ushort>();

	private List<ushort> _startCodes = new List<ushort>();

	private List<ushort> _idDeltas = new List<ushort>();

	private List<ushort> _idRangeOffsets = new List<ushort>();

	private List<ushort> _glyphIdArray = new List<ushort>();

	private ushort _segCountX2;

	private ushort _searchRange;

	private ushort _entrySelector;

	private ushort _rangeShift;

	private ushort _reservedPad;

	public static byte[] BuildSegmentTable(CodePointSource source)
	{
		List<char> unicodes = source.Characters;
		unicodes.Sort();
		List<ushort> list = new List<ushort>();
		List<ushort> list2 = new List<ushort>();
		List<ushort> list3 = new List<ushort>();
		List<ushort> list4 = new List<ushort>();
		MemoryStream obj = new MemoryStream();
		for (int i = 0; i < unicodes.Count; i++)
		{
			// The delta is taken modulo 65536: 'A' (65) with glyph 3 gives 65474, and 65 + 65474
			// wraps back to 3.
			ushort num = (ushort)(source.GetGlyphId(unicodes[i]) - unicodes[i] + 65536u);
			list2.Add((ushort)unicodes[i]);
			list3.Add(num);
			list4.Add(0);
			int j;
			// Grows the run while the next code is consecutive and the delta test holds. j ends on
			// the run's last code, which becomes its end code, and the outer increment starts the
			// next run after it. 'A','B','C' with glyphs 3, 4, 5 give one run from 65 to 67.
			for (j = i; j < unicodes.Count && j != unicodes.Count - 1 && unicodes[j] + 1 == unicodes[j + 1] && num == source.GetGlyphId(unicodes[j]) - unicodes[j] + 65536; j++)
			{
			}
			i = j;
			list.Add((ushort)unicodes[i]);
		}
		// Closing run from 65535 to 65535 with delta 1, so even an empty source yields one
		// segment.
		list.Add(65535);
		list2.Add(65535);
		list3.Add(1);
		list4.Add(0);
		ushort num2 = (ushort)(list.Count * 2);
		ushort num3 = 0;
		ushort num4 = GetSearchRange((ushort)(num2 / 2), ref num3);
		ushort num5 = (ushort)(2 * num4);
		ushort num6 = num3;
		ushort num7 = (ushort)(num2 - num5);
		// Output starts at segCountX2, with no format, length or language fields and no glyph
		// index array, since every range offset written is 0.
		obj.Write(ByteOrder.ToBigEndian(num2), 0, 2);
		obj.Write(ByteOrder.ToBigEndian(num5), 0, 2);
		obj.Write(ByteOrder.ToBigEndian(num6), 0, 2);
		obj.Write(ByteOrder.ToBigEndian(num7), 0, 2);
		for (int k = 0; k < list.Count; k++)
		{
			obj.Write(ByteOrder.ToBigEndian(list[k]), 0, 2);
		}
		obj.Write(ByteOrder.ToBigEndian(0), 0, 2);
		for (int l = 0; l < list2.Count; l++)
		{
			obj.Write(ByteOrder.ToBigEndian(list2[l]), 0, 2);
		}
		for (int m = 0; m < list3.Count; m++)
		{
			obj.Write(ByteOrder.ToBigEndian(list3[m]), 0, 2);
		}
		for (int n = 0; n < list4.Count; n++)
		{
			obj.Write(ByteOrder.ToBigEndian(list4[n]), 0, 2);
		}
		byte[] array = new byte[obj.Length];
		obj.Position = 0L;
		obj.Read(array, 0, array.Length);
		return array;
	}

	public override void ReadHeader(ByteStream stream)
	{
		base.ReadHeader(stream);
		_segCountX2 = (ushort)stream.ReadInt16();
		_searchRange = (ushort)stream.ReadInt16();
		_entrySelector = (ushort)stream.ReadInt16();
		_rangeShift = (ushort)stream.ReadInt16();
		int num = _segCountX2 / 2;
		for (int i = 0; i < num; i++)
		{
			_endCodes.Add((ushort)stream.ReadInt16());
		}
		_reservedPad = (ushort)stream.ReadInt16();
		for (int j = 0; j < num; j++)
		{
			_startCodes.Add((ushort)stream.ReadInt16());
		}
		for (int k = 0; k < num; k++)
		{
			_idDeltas.Add((ushort)stream.ReadInt16());
		}
		for (int l = 0; l < num; l++)
		{
			_idRangeOffsets.Add((ushort)stream.ReadInt16());
		}
		// The glyph array length is the sum of end - start + 1 over runs with a nonzero range
		// offset, leaving out the last run.
		int num2 = 0;
		for (int m = 0; m < num - 1; m++)
		{
			if (_idRangeOffsets[m] != 0)
			{
				num2 += _endCodes[m] - _startCodes[m] + 1;
			}
		}
		for (int n = 0; n < num2; n++)
		{
			_glyphIdArray.Add((ushort)stream.ReadInt16());
		}
	}

	public override ushort MapCharacter(ushort code)
	{
		if (code == ushort.MaxValue)
		{
			return 0;
		}
		try
		{
			int num = _segCountX2 / 2;
			ushort num2 = FindSegment(code);
			// The code lies in a gap before this run, so it has no glyph.
			if (_startCodes[num2] > code)
			{
				return 0;
			}
			ushort num3 = 0;
			if (_idRangeOffsets[num2] == 0)
			{
				num3 = (ushort)(code + _idDeltas[num2]);
			}
			else
			{
				// The range offset counts bytes from its own slot, so subtracting the bytes left
				// in the offset list lands in the glyph array. With 3 runs, run 1, offset 6 and
				// code start + 2, this gives 6 + 4 - 4 = 6 bytes, which is index 3.
				int num4 = _idRangeOffsets[num2] + (code - _startCodes[num2]) * 2;
				int num5 = (num - num2) * 2;
				num4 -= num5;
				int index = num4 / 2;
				num3 = (ushort)(_glyphIdArray[index] + _idDeltas[num2]);
			}
			return num3;
		}
		catch
		{
			return 0;
		}
	}

	/// <summary>
	/// Returns the largest power of two not above segCount and sets entrySelector to its log2. For
	/// 5 runs it gives 4 and 2, so the table stores searchRange 8 and rangeShift 10 - 8 = 2.
	/// </summary>
	private static ushort GetSearchRange(ushort segCount, ref ushort entrySelector)
	{
		ushort num = 1;
		ushort num2 = 0;
		while (num <= segCount)
		{
			num = (ushort)(num * 2);
			num2++;
		}
		entrySelector = (ushort)(num2 - 1);
		return (ushort)(num / 2);
	}

	/// <summary>
	/// Linear scan for the first run whose end code reaches the code, which assumes ascending end
	/// codes. It throws when no run does, and MapCharacter's catch turns that into 0.
	/// </summary>
	private ushort FindSegment(ushort code)
	{
		int num = _segCountX2 / 2;
		ushort num2 = 0;
		while (num2 < num)
		{
			if (_endCodes[num2] >= code)
			{
				return num2;
			}
			num2 = (ushort)(num2 + 1);
		}
		throw new Exception();
	}
}
