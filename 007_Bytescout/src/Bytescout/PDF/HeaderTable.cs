/*
 * Parses a table made mostly of 16-bit big-endian fields, plus fixed byte and 32-bit arrays, and
 * writes the same fields back in the same order. The first stored value decides the layout. When
 * it is 0, only the first 68 bytes are read and written; any larger value adds 28 more bytes, for
 * 96 in total. Load fills every field that Serialize emits, so Load must run before Serialize.
 * IndexFormat and GetPanoseByte expose two of the parsed values.
 */
using System.IO;

namespace Bytescout.PDF
{
	internal class HeaderTable : FontTable
	{
		/// <summary>
		/// Selects the layout in both Load and Serialize; 0 means the short form.
		/// </summary>
		private ushort version;

		private short averageCharWidth;

		private ushort indexFormat;

		private ushort widthClass;

		private short typeFlags;

		private short subscriptXSize;

		private short subscriptYSize;

		private short subscriptXOffset;

		private short subscriptYOffset;

		private short superscriptXSize;

		private short superscriptYSize;

		private short superscriptXOffset;

		private short superscriptYOffset;

		private short strikeoutSize;

		private short strikeoutPosition;

		private short familyClass;

		/// <summary>
		/// Ten bytes, filled in one ReadBytes call and written back verbatim.
		/// </summary>
		private byte[] panose = new byte[10];

		/// <summary>
		/// Four 32-bit values, taking 16 bytes in the stream.
		/// </summary>
		private uint[] unicodeRanges = new uint[4];

		/// <summary>
		/// Four single bytes, read one at a time.
		/// </summary>
		private byte[] vendorId = new byte[4];

		private ushort selectionFlags;

		private ushort firstCharIndex;

		private ushort lastCharIndex;

		private short typoAscender;

		private short typoDescender;

		private short typoLineGap;

		private ushort winAscent;

		private ushort winDescent;

		private uint codePageRange1;

		private uint codePageRange2;

		private short xHeight;

		private short capHeight;

		private ushort defaultChar;

		private ushort breakChar;

		private ushort maxContext;

		public ushort IndexFormat
		{
			get
			{
				return indexFormat;
			}
		}

		/// <summary>
		/// Indexes the ten-byte array directly, so an index of 10 or more throws
		/// IndexOutOfRangeException.
		/// </summary>
		public byte GetPanoseByte(ushort index)
		{
			return panose[index];
		}

		public override void Load(ByteTextReader reader, int offset, int length)
		{
			// Throws PDFWrongFontFileException unless the offset lies in 1..reader.Length-1 and
			// the length is not negative.
			bool invalid = length < 0 || offset <= 0 || offset >= reader.Length;
			if (invalid)
			{
				throw new PDFWrongFontFileException();
			}
			reader.Position = offset;
			version = (ushort)reader.ReadUInt16();
			// Signed fields are read as unsigned and then cast, so 0xFFFF becomes -1; Serialize
			// casts back to ushort and restores the original bits.
			averageCharWidth = (short)reader.ReadUInt16();
			indexFormat = (ushort)reader.ReadUInt16();
			widthClass = (ushort)reader.ReadUInt16();
			typeFlags = (short)reader.ReadUInt16();
			subscriptXSize = (short)reader.ReadUInt16();
			subscriptYSize = (short)reader.ReadUInt16();
			subscriptXOffset = (short)reader.ReadUInt16();
			subscriptYOffset = (short)reader.ReadUInt16();
			superscriptXSize = (short)reader.ReadUInt16();
			superscriptYSize = (short)reader.ReadUInt16();
			superscriptXOffset = (short)reader.ReadUInt16();
			superscriptYOffset = (short)reader.ReadUInt16();
			strikeoutSize = (short)reader.ReadUInt16();
			strikeoutPosition = (short)reader.ReadUInt16();
			familyClass = (short)reader.ReadUInt16();
			// Reads exactly panose.Length (10) bytes, which keeps the stream aligned for the
			// ranges that follow.
			reader.ReadBytes(panose);
			for (int j = 0; j < unicodeRanges.Length; j++)
			{
				unicodeRanges[j] = (uint)reader.ReadUInt32();
			}
			for (int j = 0; j < vendorId.Length; j++)
			{
				vendorId[j] = (byte)reader.ReadByte();
			}
			selectionFlags = (ushort)reader.ReadUInt16();
			firstCharIndex = (ushort)reader.ReadUInt16();
			lastCharIndex = (ushort)reader.ReadUInt16();
			// Version 0 ends after lastCharIndex at byte 68. Any other value reads 28 more bytes,
			// up to 96. When the extension is not read, its fields keep their default of 0.
			bool isFirstVersion = version <= 0;
			if (!isFirstVersion)
			{
				typoAscender = (short)reader.ReadUInt16();
				typoDescender = (short)reader.ReadUInt16();
				typoLineGap = (short)reader.ReadUInt16();
				winAscent = (ushort)reader.ReadUInt16();
				winDescent = (ushort)reader.ReadUInt16();
				codePageRange1 = (uint)reader.ReadUInt32();
				codePageRange2 = (uint)reader.ReadUInt32();
				xHeight = (short)reader.ReadUInt16();
				capHeight = (short)reader.ReadUInt16();
				defaultChar = (ushort)reader.ReadUInt16();
				breakChar = (ushort)reader.ReadUInt16();
				maxContext = (ushort)reader.ReadUInt16();
			}
		}

		/// <summary>
		/// Rebuilds the table from the stored fields only, in Load's exact order and widths, so the
		/// output is 68 or 96 bytes long depending on version.
		/// </summary>
		public override byte[] Serialize(ushort[] glyphs)
		{
			var memoryStream = new MemoryStream();
			byte[] versionBytes = BigEndianConverter.GetBytesUInt16(version);
			memoryStream.Write(versionBytes, 0, 2);
			byte[] averageCharWidthBytes = BigEndianConverter.GetBytesUInt16((ushort)averageCharWidth);
			memoryStream.Write(averageCharWidthBytes, 0, 2);
			byte[] indexFormatBytes = BigEndianConverter.GetBytesUInt16(indexFormat);
			memoryStream.Write(indexFormatBytes, 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(widthClass), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)typeFlags), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)subscriptXSize), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)subscriptYSize), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)subscriptXOffset), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)subscriptYOffset), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)superscriptXSize), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)superscriptYSize), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)superscriptXOffset), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)superscriptYOffset), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)strikeoutSize), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)strikeoutPosition), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)familyClass), 0, 2);
			// Panose and vendor bytes are written raw, with no byte-order conversion, matching how
			// Load read them.
			memoryStream.Write(panose, 0, panose.Length);
			for (int j = 0; j < unicodeRanges.Length; j++)
			{
				memoryStream.Write(BigEndianConverter.GetBytesUInt32(unicodeRanges[j]), 0, 4);
			}
			memoryStream.Write(vendorId, 0, vendorId.Length);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(selectionFlags), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(firstCharIndex), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(lastCharIndex), 0, 2);
			// Mirrors the Load test: for a ushort, version > 0 is the negation of version <= 0, so
			// the extension is written exactly when it was read.
			bool hasExtendedFields = version > 0;
			if (hasExtendedFields)
			{
				memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)typoAscender), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)typoDescender), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)typoLineGap), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(winAscent), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(winDescent), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt32(codePageRange1), 0, 4);
				memoryStream.Write(BigEndianConverter.GetBytesUInt32(codePageRange2), 0, 4);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)xHeight), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)capHeight), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(defaultChar), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(breakChar), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxContext), 0, 2);
			}
			// Rewinds the stream and copies every written byte into a new array of the stream's
			// length.
			memoryStream.Position = 0L;
			var result = new byte[memoryStream.Length];
			memoryStream.Read(result, 0, result.Length);
			return result;
		}
	}
}
