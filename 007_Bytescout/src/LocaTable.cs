/*
 * Reads a font's glyph location offsets and writes new ones for a glyph table that holds only the
 * chosen glyphs, matching the byte layout that GlyphTable.Serialize emits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

internal class LocaTable : FontTable
{

	private int indexToLocFormat;
	private int numberOfGlyphs;
	private readonly List<UInt32> offsets = new List<UInt32>();

	public List<UInt32> Offsets
	{
		get { return offsets; }
	}

	public LocaTable(int indexToLocFormat, int numberOfGlyphs)
	{
		this.indexToLocFormat = indexToLocFormat;
		this.numberOfGlyphs = numberOfGlyphs;
	}

	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		reader.Position = offset;
		// Format 0 stores 16-bit entries holding half the offset, and format 1 stores 32-bit
		// entries. Any other value leaves offsets empty.
		switch (indexToLocFormat) {
			case 0:
				// Reads numberOfGlyphs + 1 entries so the last glyph has an end offset.
				for (int v = 0; v <= numberOfGlyphs; v++) {
					offsets.Add((uint)(reader.ReadUInt16() * 2));
				}
			break;
			case 1:
				for (int z = 0; z <= numberOfGlyphs; z++) {
					offsets.Add((uint)reader.ReadUInt32());
				}
			break;
		}
	}

	/// <summary>
	/// Writes one entry for each index from 0 to the last glyph, plus a final end entry, and
	/// unlisted glyphs get zero length. Glyphs {0, 2} with lengths 10 and 20 give 0, 10, 10, 30.
	/// Glyphs must be ascending and unique, or next stops matching.
	/// </summary>
	public override byte[] Serialize(UInt16[] glyphs)
	{
		MemoryStream stream = new MemoryStream();
		UInt32 currentOffset = 0;
		UInt16 lastGlyph = glyphs[glyphs.Length - 1];
		int next = 0;
		for (int ch = 0; ch <= lastGlyph; ch++) {
			if (!(ch + 1 < offsets.Count)) {
				break;
			}
			WriteOffset(currentOffset, stream);
			if (ch == glyphs[next]) {
				currentOffset += offsets[ch + 1] - offsets[ch];
				next++;
			}
		}
		WriteOffset(currentOffset, stream);
		byte[] result = new byte[stream.Length];
		
		stream.Position = 0;
		stream.Read(result, 0, result.Length);
		return result;
	}

	private void WriteOffset(UInt32 value, MemoryStream stream)
	{
		if (indexToLocFormat == 0) {
			// Halving truncates, so in this format only even offsets round-trip exactly.
			stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(value / 2)), 0, 2);
		} else {
			stream.Write(BigEndianConverter.GetBytesUInt32(value), 0, 4);
		}
	}

}
