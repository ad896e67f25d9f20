/*
 * Holds one 12-byte record of six big-endian 16-bit values read in sequence. NameTable matches a
 * record on its four ids and uses Length and Offset to locate the record's string bytes.
 */
namespace Bytescout.PDF
{
	internal class EncodingRecord
	{
		private ushort platformId;

		private ushort encodingId;

		private ushort languageId;

		private ushort nameId;

		private ushort length;

		private ushort offset;

		public int Length
		{
			get
			{
				return length;
			}
		}

		public int Offset
		{
			get
			{
				return offset;
			}
		}

		public ushort PlatformId
		{
			get
			{
				return platformId;
			}
		}

		public ushort EncodingId
		{
			get
			{
				return encodingId;
			}
		}

		public ushort LanguageId
		{
			get
			{
				return languageId;
			}
		}

		public ushort NameId
		{
			get
			{
				return nameId;
			}
		}

		/// <summary>
		/// Consumes exactly 12 bytes from the reader's current position, so repeated calls walk
		/// consecutive records.
		/// </summary>
		public static EncodingRecord ReadRecord(ByteTextReader reader)
		{
			return new EncodingRecord
			{
				platformId = (ushort)reader.ReadUInt16(),
				encodingId = (ushort)reader.ReadUInt16(),
				languageId = (ushort)reader.ReadUInt16(),
				nameId = (ushort)reader.ReadUInt16(),
				length = (ushort)reader.ReadUInt16(),
				offset = (ushort)reader.ReadUInt16()
			};
		}
	}
}
