/*
 * Reads and rewrites the font header table field by field, keeping every value so Serialize can
 * emit the same fields in the same order. Load checks the magic field and throws
 * PDFWrongFontFileException when it differs. The class exposes units per em, the location-offset
 * format, a bold flag and the bounds. Serialize ignores its glyph list and writes 54 bytes: four
 * 16-bit version halves, two 32-bit values, two 16-bit values, two 64-bit dates and nine more
 * 16-bit values.
 */
using System;
using System.IO;
using System.Drawing;
using Bytescout.PDF;

internal class HeadTable : FontTable
{

	private UInt32 checkSumAdjustment;
	private UInt32 magicNumber;
	private UInt16 flags;
	private UInt16 unitsPerEm;
	private Int64 created;
	private Int64 modified;
	private Int32 xMin;
	private Int32 yMin;
	private Int32 xMax;
	private Int32 yMax;
	private UInt16 macStyle;
	private UInt16 lowestRecPpem;
	private Int16 fontDirectionHint;
	private Int16 indexToLocFormat;
	private Int16 glyphDataFormat;
	/// <summary>
	/// Each version number is kept as a Point, with X holding its first 16-bit half and Y its
	/// second.
	/// </summary>
	private Point version = Point.Empty;
	private Point fontRevision = Point.Empty;
	public Int16 IndexToLocFormat
	{
		get { return indexToLocFormat; }
	}
	public UInt16 UnitsPerEm
	{
		get { return unitsPerEm; }
	}
	public Boolean IsBold
	{
		// Bold when bit 0 of macStyle is set, so macStyle 3 is bold and 2 is not.
		get { return macStyle % 2 != 0; }
	}
	public Rectangle GetBounds()
	{
		return new Rectangle(xMin, yMin, xMax, yMax);
	}

	public override void Load(ByteTextReader reader, int offset, int length)
	{
		if ((length < 0) || (offset <= 0) || (offset >= reader.Length)) {
			throw new PDFWrongFontFileException();
		}
		reader.Position = offset;
		version.X = reader.ReadUInt16();
		version.Y = reader.ReadUInt16();
		fontRevision.X = reader.ReadUInt16();
		fontRevision.Y = reader.ReadUInt16();
		checkSumAdjustment = (UInt32)reader.ReadUInt32();
		magicNumber = (UInt32)reader.ReadUInt32();
		// Any other value here makes the whole font load fail.
		if (!(magicNumber == 1594834165
			)) {
			throw new PDFWrongFontFileException();
		}
		flags = (UInt16)reader.ReadUInt16();
		unitsPerEm = (UInt16)reader.ReadUInt16();
		created = reader.ReadInt64();
		modified = reader.ReadInt64();
		// The bounds are read as unsigned words and cast to Int16 to recover their sign, so 0xFF9C
		// becomes -100.
		xMin = (Int16)reader.ReadUInt16();
		yMin = (Int16)reader.ReadUInt16();
		xMax = (Int16)reader.ReadUInt16();
		yMax = (Int16)reader.ReadUInt16();
		macStyle = (UInt16)reader.ReadUInt16();
		lowestRecPpem = (UInt16)reader.ReadUInt16();
		fontDirectionHint = (Int16)reader.ReadUInt16();
		indexToLocFormat = (Int16)reader.ReadUInt16();
		glyphDataFormat = (Int16)reader.ReadUInt16();
	}

	/// <summary>
	/// Writes the fields back in read order. Casting the signed values to UInt16 restores their
	/// original bit patterns, so -100 is written as 0xFF9C again. checkSumAdjustment is written
	/// exactly as loaded.
	/// </summary>
	public override byte[] Serialize(UInt16[] glyphs)
	{
		MemoryStream stream = new MemoryStream();
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(version.X)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(version.Y)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(fontRevision.X)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(fontRevision.Y)), 0, 2);
		
		stream.Write(BigEndianConverter.GetBytesUInt32(checkSumAdjustment), 0, 4);
		stream.Write(BigEndianConverter.GetBytesUInt32(magicNumber), 0, 4);
		stream.Write(BigEndianConverter.GetBytesUInt16(flags), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(unitsPerEm), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt64((UInt64)(created)), 0, 8);
		stream.Write(BigEndianConverter.GetBytesUInt64((UInt64)(modified)), 0, 8);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(xMin)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(yMin)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(xMax)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(yMax)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(macStyle), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16(lowestRecPpem), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(fontDirectionHint)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(indexToLocFormat)), 0, 2);
		stream.Write(BigEndianConverter.GetBytesUInt16((UInt16)(glyphDataFormat)), 0, 2);
		
		// Rewinds before copying out; without this, Read would start at the end of the stream and
		// fill nothing.
		stream.Position = 0;
		byte[] result = new byte[stream.Length];
		stream.Read(result, 0, result.Length);
		return result;
	}

}
