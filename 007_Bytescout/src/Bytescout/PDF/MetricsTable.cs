/*
 * Parses a 32-byte table of sixteen big-endian 16-bit values at a given offset and writes them
 * back in the same order. Serialize writes the stored values unchanged, except the third. For that
 * one it writes one more than the last id in the glyph array. Load must run before Serialize.
 */
using System.IO;
using System.Drawing;

namespace Bytescout.PDF
{
	internal class MetricsTable : FontTable
	{
		/// <summary>
		/// Holds the major part in X and the minor part in Y, each one 16-bit value.
		/// </summary>
		private Point version = Point.Empty;

		private ushort averageWidth;

		private ushort maxPoints;

		private ushort maxContours;

		private ushort maxCompositePoints;

		private ushort maxCompositeContours;

		private ushort maxZones;

		private ushort maxTwilightPoints;

		private ushort maxStorage;

		private ushort maxFunctionDefs;

		private ushort maxInstructionDefs;

		private ushort maxStackElements;

		private ushort maxSizeOfInstructions;

		private ushort maxComponentElements;

		private ushort maxComponentDepth;

		/// <summary>
		/// Returns the value Load read, not the value Serialize writes in its place.
		/// </summary>
		public ushort AverageWidth
		{
			get
			{
				return averageWidth;
			}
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
			version.X = reader.ReadUInt16();
			version.Y = reader.ReadUInt16();
			averageWidth = (ushort)reader.ReadUInt16();
			maxPoints = (ushort)reader.ReadUInt16();
			maxContours = (ushort)reader.ReadUInt16();
			maxCompositePoints = (ushort)reader.ReadUInt16();
			maxCompositeContours = (ushort)reader.ReadUInt16();
			maxZones = (ushort)reader.ReadUInt16();
			maxTwilightPoints = (ushort)reader.ReadUInt16();
			maxStorage = (ushort)reader.ReadUInt16();
			maxFunctionDefs = (ushort)reader.ReadUInt16();
			maxInstructionDefs = (ushort)reader.ReadUInt16();
			maxStackElements = (ushort)reader.ReadUInt16();
			maxSizeOfInstructions = (ushort)reader.ReadUInt16();
			maxComponentElements = (ushort)reader.ReadUInt16();
			maxComponentDepth = (ushort)reader.ReadUInt16();
		}

		/// <summary>
		/// The glyph array must not be empty; otherwise glyphs.Length - 1 is -1 and indexing throws
		/// IndexOutOfRangeException.
		/// </summary>
		public override byte[] Serialize(ushort[] glyphs)
		{
			var memoryStream = new MemoryStream();
			byte[] versionMajor = BigEndianConverter.GetBytesUInt16((ushort)version.X);
			memoryStream.Write(versionMajor, 0, 2);
			byte[] versionMinor = BigEndianConverter.GetBytesUInt16((ushort)version.Y);
			memoryStream.Write(versionMinor, 0, 2);
			// Writes the last glyph id plus one in place of averageWidth; for glyphs {0, 3, 57} it
			// writes 58. Only the final element is used, so the value is one past the highest id
			// only when the array is sorted ascending. A last id of 65535 gives 65536, which the
			// ushort cast wraps to 0.
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)(glyphs[glyphs.Length - 1] + 1)), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxPoints), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxContours), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxCompositePoints), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxCompositeContours), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxZones), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxTwilightPoints), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxStorage), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxFunctionDefs), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxInstructionDefs), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxStackElements), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxSizeOfInstructions), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxComponentElements), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(maxComponentDepth), 0, 2);
			memoryStream.Position = 0L;
			var result = new byte[memoryStream.Length];
			memoryStream.Read(result, 0, result.Length);
			return result;
		}
	}
}
