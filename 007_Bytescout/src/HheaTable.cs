/*
 * Reads and rewrites the horizontal header table. Load takes 18 consecutive 16-bit fields, and
 * Serialize writes the same 36 bytes back, replacing only the count of full horizontal metrics
 * with the number the chosen glyphs need. That count follows the same rule as
 * HorizontalMetricsTable.GetUsedMetricsCount. The rewritten header and the rewritten metrics table
 * therefore agree on how many advance-and-bearing records come before the bearing-only entries.
 */
using System;
using System.IO;
using System.Drawing;
using Bytescout.PDF;

internal class HheaTable : FontTable
{

	private int ascender;
	private int descender;
	private int lineGap;
	private int advanceWidthMax;
	private int minLeftSideBearing;
	private int minRightSideBearing;
	private int xMaxExtent;
	private Int16 caretSlopeRise;
	private Int16 caretSlopeRun;
	private int caretOffset;
	private Int16 reserved1;
	private Int16 reserved2;
	private Int16 reserved3;
	private Int16 reserved4;
	private Int16 metricDataFormat;
	/// <summary>
	/// Count of full advance-and-bearing records in the metrics table as loaded; Serialize never
	/// writes this value directly.
	/// </summary>
	private UInt16 numberOfHMetrics;
	/// <summary>
	/// Holds the first and second 16-bit halves of the version.
	/// </summary>
	private Point version = Point.Empty;
	public UInt16 NumberOfHMetrics
	{
		get { return numberOfHMetrics; }
	}
	public int Ascender
	{
		get { return ascender; }
	}
	public int Descender
	{
		get { return descender; }
	}

	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		reader.Position = offset;
		version.X = reader.ReadUInt16();
		version.Y = reader.ReadUInt16();
		// Signed fields are read unsigned and cast to Int16 to keep their sign; advanceWidthMax
		// alone stays unsigned.
		ascender = (Int16)reader.ReadUInt16();
		descender = (Int16)reader.ReadUInt16();
		lineGap = (Int16)reader.ReadUInt16();
		advanceWidthMax = reader.ReadUInt16();
		minLeftSideBearing = (Int16)reader.ReadUInt16();
		minRightSideBearing = (Int16)reader.ReadUInt16();
		xMaxExtent = (Int16)reader.ReadUInt16();
		caretSlopeRise = (Int16)reader.ReadUInt16();
		caretSlopeRun = (Int16)reader.ReadUInt16();
		caretOffset = (Int16)reader.ReadUInt16();
		reserved1 = (Int16)reader.ReadUInt16();
		reserved2 = (Int16)reader.ReadUInt16();
		reserved3 = (Int16)reader.ReadUInt16();
		reserved4 = (Int16)reader.ReadUInt16();
		metricDataFormat = (Int16)reader.ReadUInt16();
		numberOfHMetrics = (UInt16)reader.ReadUInt16();
	}

	public override byte[] Serialize(UInt16[] glyphs)
	{
		MemoryStream stream = new MemoryStream();
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(version.X)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(version.Y)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(ascender)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(descender)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(lineGap)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(advanceWidthMax)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(minLeftSideBearing)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(minRightSideBearing)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(xMaxExtent)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(caretSlopeRise)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(caretSlopeRun)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(caretOffset)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(reserved1)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(reserved2)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(reserved3)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(reserved4)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(metricDataFormat)), 0, 2);
		// Only this last field differs from the loaded header; every other field is written as
		// loaded.
		UInt16 usedMetrics = GetNumberOfUsedHMetrics(glyphs);
		stream.Write(BigEndianConverter.GetBytesUInt16(usedMetrics), 0, 2);
		
		stream.Position = 0;
		byte[] result = new byte[stream.Length];
		stream.Read(result, 0, result.Length);
		return result;
	}

	/// <summary>
	/// Scans from the end for the first glyph below the loaded metrics count and returns that glyph
	/// plus one, which is the largest such glyph when glyphs are ascending. With 50 metrics and
	/// glyphs {0, 5, 40, 60}, 60 is skipped and the result is 41. An empty list, or one where every
	/// glyph is 50 or above, gives 0.
	/// </summary>
	private UInt16 GetNumberOfUsedHMetrics(UInt16[] glyphs)
	{
		for (int i = glyphs.Length - 1; i >= 0; i--) {
			if (glyphs[i] < numberOfHMetrics) {
				return (ushort)(glyphs[i] + 1);
			}
		}
		return 0;
	}

}
