/*
 * Loads a font's horizontal metrics, answers advance-width queries, and writes a trimmed copy
 * covering glyph 0 through the last chosen glyph. The two constructor counts decide how many full
 * records and trailing bearings Load reads. Serialize uses the same used-metrics rule as
 * HheaTable, so the two rewritten tables match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

internal class HorizontalMetricsTable : FontTable
{

	private int numberOfHMetrics;
	private int numberOfGlyphs;
	private readonly List<LongHorMetric> metrics = new List<LongHorMetric>();
	private readonly List<short> leftSideBearings = new List<short>();

	/// <summary>
	/// An index at or past numberOfGlyphs falls back to the first record, and an index past the
	/// full records uses the last record. With 50 records, glyph 70 gets metrics[49]'s width. With
	/// nothing loaded, the method returns 0.
	/// </summary>
	public int GetAdvanceWidth(int glyphIndex)
	{
		if (metrics.Count == 0) {
			return 0;
		}
		if (glyphIndex >= numberOfGlyphs) {
			return metrics[0].AdvanceWidth;
		}
		if (metrics.Count > glyphIndex) {
			return metrics[glyphIndex].AdvanceWidth;
		}
		return metrics[metrics.Count - 1].AdvanceWidth;
	}

	public HorizontalMetricsTable(int numberOfHMetrics, int numberOfGlyphs)
	{
		this.numberOfHMetrics = numberOfHMetrics;
		this.numberOfGlyphs = numberOfGlyphs;
	}

	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		reader.Position = offset;
		// Each full record is 4 bytes: the advance width, then the signed left side bearing.
		for (int t = 0; t < numberOfHMetrics; t++) {
			LongHorMetric metric = new LongHorMetric();
			metric.AdvanceWidth = (UInt16)reader.ReadUInt16();
			metric.LeftSideBearing = (Int16)reader.ReadUInt16();
			metrics.Add(metric);
		}
		// Glyphs beyond the full records carry only a bearing; a negative difference reads none.
		int bearingCount = numberOfGlyphs - numberOfHMetrics;
		for (int y = 0; y < bearingCount; y++) {
			leftSideBearings.Add((Int16)reader.ReadUInt16());
		}
	}

	/// <summary>
	/// Needs a non-empty, ascending glyph array, because the last element fixes how many entries
	/// are written. With 50 records and glyphs {0, 5, 40, 60}, it writes 41 full records (164
	/// bytes), then bearings for glyphs 41 to 60. Glyphs 41 to 49 take their bearings from the
	/// loaded records, and 50 to 60 from leftSideBearings[0..10], for 204 bytes in all.
	/// </summary>
	public override byte[] Serialize(UInt16[] glyphs)
	{
		MemoryStream stream = new MemoryStream();
		UInt16 metricsCount = GetUsedMetricsCount(glyphs);
		for (int m = 0; m < metricsCount; m++) {
			if (m >= metrics.Count) {
				break;
			}
			LongHorMetric metric = metrics[m];
			stream.Write(BigEndianConverter.GetBytesUInt16(metric.AdvanceWidth), 0, 2);
			stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(metric.LeftSideBearing)), 0, 2);
		}
		int glyphCount = glyphs[glyphs.Length - 1] + 1;
		int bearingCount = glyphCount - metricsCount;
		// When the font has no separate bearings, this whole section is skipped, even for glyphs
		// that still have full records.
		if ((bearingCount > 0) && (leftSideBearings.Count > 0)) {
			int firstBearing = GetFirstBearingIndex(glyphs);
			for (int n = 0; n < bearingCount; n++) {
				int glyph = metricsCount + n;
				// A glyph that had a full record but falls past the new count keeps only its
				// bearing here.
				if (glyph < metrics.Count) {
					stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(metrics[glyph].LeftSideBearing)), 0, 2);
					continue;
				}
				if (!(glyph - numberOfHMetrics < leftSideBearings.Count)) {
					break;
				}
				stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(leftSideBearings[glyph - numberOfHMetrics])), 0, 2);
			}
		}
		int size = Convert.ToInt32(stream.Length);
		byte[] result = new byte[size];
		
		stream.Position = 0;
		stream.Read(result, 0, result.Length);
		return result;
	}

	private UInt16 GetUsedMetricsCount(UInt16[] glyphs)
	{
		for (Int32 i = glyphs.Length - 1; i >= 0; i--) {
			if (glyphs[i] < numberOfHMetrics) {
				return (ushort)(glyphs[i] + 1);
			}
		}
		return 0;
	}

	private int GetFirstBearingIndex(UInt16[] glyphs)
	{
		for (int i = 0; i < glyphs.Length; i++) {
			if (glyphs[i] >= numberOfHMetrics) {
				return glyphs[i] - numberOfHMetrics;
			}
		}
		return 0;
	}

	private struct LongHorMetric
	{

		public UInt16 AdvanceWidth;
		public Int16 LeftSideBearing;

	}

}
