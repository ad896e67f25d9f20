/*
 * Parses a list of 12-byte records, derives a font name from their strings through a fixed
 * fallback order, and keeps the table's raw bytes for output. Load calls ReadFontName while the
 * records are still in memory, then drops them and copies length bytes from offset. Serialize
 * returns that copy untouched.
 */
using System.Collections.Generic;
using System.Text;

namespace Bytescout.PDF
{
	internal class NameTable : FontTable
	{
		private byte[] data;

		private List<EncodingRecord> records = new List<EncodingRecord>();

		private string fontName = "";

		public string FontName
		{
			get
			{
				return fontName;
			}
		}

		public override void Load(ByteTextReader reader, int offset, int length)
		{
			bool invalid = length < 0 || offset <= 0 || offset >= reader.Length;
			if (invalid)
			{
				throw new PDFWrongFontFileException();
			}
			reader.Position = offset;
			ushort format = (ushort)reader.ReadUInt16();
			ushort recordCount = (ushort)reader.ReadUInt16();
			ushort stringOffset = (ushort)reader.ReadUInt16();
			records = new List<EncodingRecord>();
			for (int j = 0; j < recordCount; j++)
			{
				records.Add(EncodingRecord.ReadRecord(reader));
			}
			// The position is now just past the last record, and each record's Offset is added to
			// it to find that record's string bytes.
			ReadFontName(reader, reader.Position);
			// The records are discarded after the name lookup, so FindRecord can only run inside
			// Load; calling it later would dereference null.
			records.Clear();
			records = null;
			data = new byte[length];
			reader.Position = offset;
			reader.ReadBytes(data);
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, and null if Load never ran.
		/// </summary>
		public override byte[] Serialize(ushort[] glyphs)
		{
			return data;
		}

		/// <summary>
		/// Tries the triples (3,1,1033), (3,0,1033), (1,0,0) and (2,2,0) in that order and stops at
		/// the first non-empty result; an empty string counts as not found.
		/// </summary>
		private void ReadFontName(ByteTextReader reader, long position)
		{
			string text = FindName(3, 1, 1033, reader, position);
			bool notFound = text == "";
			if (notFound)
			{
				text = FindName(3, 0, 1033, reader, position);
				bool notFoundSymbol = text == "";
				if (notFoundSymbol)
				{
					text = FindName(1, 0, 0, reader, position);
					bool notFoundMac = text == "";
					if (notFoundMac)
					{
						text = FindName(2, 2, 0, reader, position);
					}
				}
			}
			bool found = text != "";
			if (found)
			{
				fontName = text;
			}
			else
			{
				fontName = StringLookup.agku("", 62201);
			}
		}

		/// <summary>
		/// For one triple, prefers name id 4, then id 6, then id 1 combined with id 2. Returns an
		/// empty string when none of ids 4, 6 or 1 exists.
		/// </summary>
		private string FindName(ushort platformId, ushort encodingId, ushort languageId, ByteTextReader reader, long position)
		{
			EncodingRecord fullName = FindRecord(platformId, encodingId, languageId, 4);
			bool hasFullName = fullName != null;
			string result;
			if (hasFullName)
			{
				result = ReadString(fullName, reader, position);
			}
			else
			{
				EncodingRecord postScriptName = FindRecord(platformId, encodingId, languageId, 6);
				bool hasPostScriptName = postScriptName != null;
				if (hasPostScriptName)
				{
					result = ReadString(postScriptName, reader, position);
				}
				else
				{
					EncodingRecord familyName = FindRecord(platformId, encodingId, languageId, 1);
					bool hasFamilyName = familyName != null;
					if (hasFamilyName)
					{
						EncodingRecord subfamilyName = FindRecord(platformId, encodingId, languageId, 2);
						string text = "";
						bool hasSubfamilyName = subfamilyName != null;
						if (hasSubfamilyName)
						{
							text = ReadString(subfamilyName, reader, position);
						}
						// If the subfamily text equals the lookup constant, only the family name
						// is used; otherwise the subfamily text is appended with no separator.
						bool isDefaultStyle = text == StringLookup.agku("", 61883);
						if (isDefaultStyle)
						{
							result = ReadString(familyName, reader, position);
						}
						else
						{
							result = ReadString(familyName, reader, position) + text;
						}
					}
					else
					{
						result = "";
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads Length bytes at position plus Offset and keeps every nonzero byte as one char. For
		/// example, big-endian UTF-16 bytes 00 41 00 72 become "Ar".
		/// </summary>
		private string ReadString(EncodingRecord record, ByteTextReader reader, long position)
		{
			int length = record.Length;
			int offset = record.Offset;
			var stringBuilder = new StringBuilder();
			var bytes = new byte[length];
			reader.Position = (int)(position + offset);
			reader.ReadBytes(bytes);
			for (int j = 0; j < bytes.Length; j++)
			{
				bool notZero = bytes[j] != 0;
				if (notZero)
				{
					stringBuilder.Append((char)bytes[j]);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A linear scan that returns the first record matching all four ids, or null; later
		/// duplicates are never reached.
		/// </summary>
		private EncodingRecord FindRecord(ushort platformId, ushort encodingId, ushort languageId, ushort nameId)
		{
			for (int j = 0; j < records.Count; j++)
			{
				EncodingRecord record = records[j];
				bool matches = (record.PlatformId == platformId && record.EncodingId == encodingId && record.LanguageId == languageId && record.NameId == nameId);
				if (matches)
				{
					return record;
				}
			}
			return null;
		}
	}
}
