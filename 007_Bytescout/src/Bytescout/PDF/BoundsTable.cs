/*
 * Reads a fixed 32-byte run of big-endian fields from a font file at a given offset, and Serialize
 * writes them back in big-endian order. Load must run first, because Serialize only emits the
 * values Load stored. MaxPoint exposes the second pair of 16-bit values read. Both methods walk
 * the fields in the same sequence, so the order of the statements fixes the byte layout.
 */
using System.IO;
using System.Drawing;

namespace Bytescout.PDF
{
	internal class BoundsTable : FontTable
	{
		/// <summary>
		/// Holds the major part in X and the minor part in Y, each one 16-bit value.
		/// </summary>
		private Point version = Point.Empty;

		private Point maxPoint = Point.Empty;

		private int underlinePosition;

		private int underlineThickness;

		private uint fixedPitch;

		private uint minMemoryType42;

		private uint maxMemoryType42;

		private uint minMemoryType1;

		private uint maxMemoryType1;

		public Point MaxPoint
		{
			get
			{
				return maxPoint;
			}
		}

		public override void Load(ByteTextReader reader, int offset, int length)
		{
			// Rejects a negative length or an offset outside 1..reader.Length-1, so offset 0 is
			// refused; offset plus length is not checked against the end of the reader.
			bool invalid = length < 0 || offset <= 0 || offset >= reader.Length;
			if (invalid)
			{
				throw new PDFWrongFontFileException();
			}
			reader.Position = offset;
			version.X = reader.ReadUInt16();
			version.Y = reader.ReadUInt16();
			maxPoint.X = reader.ReadUInt16();
			maxPoint.Y = reader.ReadUInt16();
			// Reading unsigned and then casting to short sign-extends, so 0xFFCE becomes -50;
			// Serialize casts it back to ushort, which restores 0xFFCE.
			underlinePosition = (short)reader.ReadUInt16();
			underlineThickness = (short)reader.ReadUInt16();
			fixedPitch = (uint)reader.ReadUInt32();
			minMemoryType42 = (uint)reader.ReadUInt32();
			maxMemoryType42 = (uint)reader.ReadUInt32();
			minMemoryType1 = (uint)reader.ReadUInt32();
			maxMemoryType1 = (uint)reader.ReadUInt32();
		}

		public override byte[] Serialize(ushort[] glyphs)
		{
			var memoryStream = new MemoryStream();
			byte[] versionMajor = BigEndianConverter.GetBytesUInt16((ushort)version.X);
			memoryStream.Write(versionMajor, 0, 2);
			byte[] versionMinor = BigEndianConverter.GetBytesUInt16((ushort)version.Y);
			memoryStream.Write(versionMinor, 0, 2);
			byte[] maxPointX = BigEndianConverter.GetBytesUInt16((ushort)maxPoint.X);
			memoryStream.Write(maxPointX, 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)maxPoint.Y), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)underlinePosition), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16((ushort)underlineThickness), 0, 2);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(fixedPitch), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(minMemoryType42), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(maxMemoryType42), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(minMemoryType1), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(maxMemoryType1), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt32(maxMemoryType1), 0, 4);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
			var result = new byte[memoryStream.Length];
			memoryStream.Position = 0L;
			memoryStream.Read(result, 0, result.Length);
			return result;
		}
	}
}
