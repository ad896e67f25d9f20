/*
 * Holds a font's raw glyph-outline bytes and slices them with a shared offsets list, such as
 * LocaTable.Offsets, that has one more entry than there are glyphs. Glyph i spans offsets[i] to
 * offsets[i+1]. GetComponents finds which glyphs a composite glyph references, and Serialize
 * concatenates the bytes of chosen glyphs into a new table. Load must run before either method,
 * since both read glyphData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

internal class GlyphTable : FontTable
{

	private const int ArgsAreWords = 1;
	private const int WeHaveAScale = 0x8;
	private const int WeHaveXAndYScale = 0x40;
	private const int WeHaveTwoByTwo = 0x80;
	private byte[] glyphData;
	private readonly List<UInt32> offsets;

	public GlyphTable(List<UInt32> offsets)
	{
		this.offsets = offsets;
	}

	/// <summary>
	/// Returns the glyph itself followed by its direct components, so a composite glyph 10 built
	/// from 3 and 7 gives {10, 3, 7}; components of components are not followed. An empty glyph, a
	/// simple glyph (contour count 0 or more), or an end offset past the loaded data yields just
	/// {glyphIndex}. An index with no following offset yields null.
	/// </summary>
	public UInt16[] GetComponents(Int32 glyphIndex)
	{
		if (glyphIndex >= offsets.Count - 1) {
			return null;
		}
		if (offsets[glyphIndex] != offsets[glyphIndex + 1]) {
			Int32 length = (Int32)(offsets[glyphIndex + 1] - offsets[glyphIndex]);
			if ((length > 0) && (offsets[glyphIndex + 1] <= (UInt32)glyphData.Length)) {
				ByteTextReader reader = new ByteTextReader(glyphData);
				reader.Position = (Int32)(offsets[glyphIndex]);
				Int16 numberOfContours = (Int16)reader.ReadUInt16();
				if (numberOfContours >= 0) {
					return new UInt16[] {(UInt16)glyphIndex};
				}
				List<UInt16> components = new List<UInt16>();
				components.Add((UInt16)glyphIndex);
				// Skips the four 16-bit bounding-box values that follow the contour count.
				reader.Position += 0x8;
				UInt16 flags = 0;
				do {
					flags = (UInt16)reader.ReadUInt16();
					UInt16 componentIndex = (UInt16)reader.ReadUInt16();
					components.Add(componentIndex);
					// Component arguments take 4 bytes when bit 0x1 is set and 2 otherwise. The
					// transform that follows takes 2, 4 or 8 bytes, depending on which of bits
					// 0x8, 0x40 and 0x80 is set, checked in that order. Bit 0x20 continues the
					// loop with another component record.
					if ((flags & 0x1) == 0x1) {
						reader.Position += 0x4;
					} else {
						reader.Position += 0x2;
					}
					if ((flags & 0x8) == 0x8) {
						reader.Position += 0x2;
					} else if ((flags & 0x40) == 0x40) {
						reader.Position += 0x4;
					} else if ((flags & 0x80) == 0x80) {
						reader.Position += 0x8;
					}
				} while (((flags & 0x20) == 0x20));
				return components.ToArray();
			}
		}
		return new UInt16[] {(UInt16)glyphIndex};
	}

	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		// Copies exactly length bytes starting at offset; a negative count from ReadBytes is
		// treated as a malformed font.
		glyphData = new byte[length];
		reader.Position = offset;
		if (reader.ReadBytes(glyphData) < 0) {
			throw new PDFWrongFontFileException();
		}
	}

	/// <summary>
	/// Writes the bytes of each listed glyph in the given order, skips empty glyphs, and stops at
	/// the first index with no following offset. The result lines up with LocaTable.Serialize only
	/// when glyphs are ascending and unique, because that method assigns lengths in index order.
	/// </summary>
	public override byte[] Serialize(UInt16[] glyphs)
	{
		MemoryStream stream = new MemoryStream();
		foreach(UInt16 glyph in glyphs) {
			if ((glyph + 1 < offsets.Count)) {
				int length = (int)(offsets[glyph + 1] - offsets[glyph]);
				if ((length > 0)) {
					if (offsets[glyph + 1] > (UInt32)glyphData.Length) {
						throw new PDFWrongFontFileException();
					}
					stream.Write(glyphData, (int)(offsets[glyph]), length);
				}
			} else {
				break;
			}
		}
		byte[] result = new byte[stream.Length];
		
		stream.Position = 0;
		
		stream.Read(result, 0, result.Length);
		return result;
	}

}
