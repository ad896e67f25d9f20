/*
 * Parses a font's character-to-glyph mapping table into a list of encoding records, looks up the
 * glyph for a single character, and builds a new table holding one format 4 subtable from a
 * CharMap. Load must run first, because FindSubtable and GetGlyphIndex search only the records it
 * fills. BuildTable does not use those records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

internal class CmapTable : FontTable
{

	private readonly List<CmapEncodingRecord> records = new List<CmapEncodingRecord>();

	private UInt16 version;
	private UInt16 numberOfTables;

	/// <summary>
	/// Returns the first record whose platform and encoding IDs both match, or null when none does;
	/// a later duplicate is never reached.
	/// </summary>
	public CmapEncodingRecord FindSubtable(UInt16 platformId, UInt16 encodingId)
	{
		for (int k = 0; k < records.Count; k++) {
			if ((records[k].PlatformId == platformId) && (records[k].EncodingId == encodingId)) {
				return records[k];
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the version and record count at the table start, then one record per count, passing
	/// the table start offset to each record's reader. An offset of zero or less, an offset at or
	/// past the data end, or a negative length throws PDFWrongFontFileException.
	/// </summary>
	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		reader.Position = offset;
		version = (UInt16)reader.ReadUInt16();
		numberOfTables = (UInt16)reader.ReadUInt16();
		for (int t = 0; t < numberOfTables; t++) {
			CmapEncodingRecord record = new CmapEncodingRecord();
			record.ReadEncodingRecord(reader, offset);
			records.Add(record);
		}
	}

	public override byte[] Serialize(UInt16[] glyphs)
	{
		return new byte[0];
	}

	/// <summary>
	/// Output layout: a 4-byte header (version 0, one subtable), then one 8-byte record for
	/// platform 3, encoding 1 pointing at offset 12, just past those 12 bytes. The subtable's
	/// format, length and language fields follow, then the encoded body. The length counts those 6
	/// field bytes plus the body, so a 100-byte body is recorded as 106.
	/// </summary>
	public byte[] BuildTable(CharMap charMap)
	{
		MemoryStream stream = new MemoryStream();
		byte[] subtable = CmapFormat4.EncodeFormat4Subtable(charMap);
		stream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(1), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(3), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(1), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt32(12), 0, 4);
		stream.Write(BigEndianConverter.GetBytesUInt16(4), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(subtable.Length + 6)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
		stream.Write(subtable, 0, subtable.Length);
		byte[] result = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(result, 0, result.Length);
		return result;
	}

	/// <summary>
	/// Characters below space try the platform 1, encoding 0 record first, and a found record
	/// answers outright, even with 0. Then comes the platform 3, encoding 1 record, then every
	/// record in load order, and the first nonzero index wins. If all give 0, the character is
	/// shifted up by 61440 and looked up once more, so 'A' (65) retries as 61505. The shifted value
	/// is at least 61440, so the recursion ends there and returns 0 on failure.
	/// </summary>
	public UInt16 GetGlyphIndex(char c)
	{
		if (c < ' ') {
			CmapEncodingRecord macRecord = FindSubtable(1, 0);
			if (macRecord != null) {
				return macRecord.GetSubtableGlyphIndex(c);
			}
		}
		CmapEncodingRecord unicodeRecord = FindSubtable(3, 1);
		if (unicodeRecord != null) {
			UInt16 index = unicodeRecord.GetSubtableGlyphIndex(c);
			if (index != 0) {
				return index;
			}
		}
		for (int y = 0; y < records.Count; y++) {
			UInt16 index = records[y].GetSubtableGlyphIndex(c);
			if (index != 0) {
				return index;
			}
		}
		if (c < 61440) {
			if (61440 + c <= 65535) {
				return GetGlyphIndex((char)(61440 + c));
			}
		}
		return 0;
	}

}
