/*
 * Reads and writes binary hyperlink records. HyperlinkObject parses a header whose stream version
 * must be 2, then reads a 16-bit flags word; each flag bit decides whether an optional field
 * follows, and the fields come in a fixed order. It can also build a record from a HyperLink,
 * setting those flag bits as it appends fields. When a moniker is present, HyperlinkMoniker picks
 * the body by its 16-byte class id and hands it to UrlMoniker or ExternalLinkEntry. Each parser
 * checks offsets against the buffer length and throws SpreadsheetException when data runs past the
 * end.
 */
using System;
using System.Text;
using System.IO;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Holds the body of a file moniker: a version, a length-prefixed ANSI name with a trailing
	/// null, fixed fields, and an optional block carrying a UTF-16 name.
	/// </summary>
	internal sealed class ExternalLinkEntry
	{
		internal uint EntrySize;
		internal ushort Version;
		internal uint NameLength;
		internal string Name;
		internal ushort Reserved1;
		internal ushort Reserved2;
		internal uint ExtraDataLength;
		internal uint ExtraDataSize;
		internal ushort ExtraFlags;
		internal string UnicodeName;

		/// <summary>
		/// Offset points just past the moniker class id. The version is at +0, NameLength at +2 and
		/// the name bytes at +6. Reserved1 and Reserved2 follow the name, and ExtraDataLength sits
		/// at +30+NameLength, so the fixed part is 34+NameLength bytes. For example, NameLength 10
		/// puts ExtraDataLength at +40 and gives EntrySize 44.
		/// </summary>
		internal ExternalLinkEntry(byte[] buffer, int offset)
		{
			CheckRange(buffer, offset, 6);
			Version = BitConverter.ToUInt16(buffer, offset);
			NameLength = BitConverter.ToUInt32(buffer, offset + 2);

			if (NameLength == 0)
				throw new SpreadsheetException("Invalid hyperlink record");
			// Checks the whole fixed part before reading anything past the six-byte header.
			CheckRange(buffer, offset, 34L + NameLength);

			ByteWriter nameBytes = new ByteWriter();

			for (int i = offset + 6; i < offset + 6 + NameLength; i++)
				nameBytes.Add(buffer[i]);

			// setting the ansi name
			Name = Encoding.Default.GetString(nameBytes.ToArray(), 0, nameBytes.Length - 1);

			// continue with the next values
			Reserved1 = BitConverter.ToUInt16(buffer, (int)(offset + 6 + NameLength));
			Reserved2 = BitConverter.ToUInt16(buffer, (int)(offset + 8 + NameLength));
			ExtraDataLength = BitConverter.ToUInt32(buffer, (int)(offset + NameLength + 30));
			EntrySize = NameLength + 34;

			// Without extra data the entry ends here, and EntrySize stays 34+NameLength.
			if (ExtraDataLength == 0)
				return;

			// The extra block is a 4-byte size, then 2-byte flags, then that many bytes of UTF-16
			// name. EntrySize grows by 4, then 2, then the size, so the caller can step past the
			// whole entry.
			CheckRange(buffer, offset + EntrySize, 6);
			ExtraDataSize = BitConverter.ToUInt32(buffer, (int)(offset + EntrySize));
			EntrySize += 4;
			ExtraFlags = BitConverter.ToUInt16(buffer, (int)(offset + EntrySize));
			EntrySize += 2;
			CheckRange(buffer, offset + EntrySize, ExtraDataSize);

			ByteWriter unicodeBytes = new ByteWriter();

			for (int i = (int)(offset + EntrySize); i < offset + EntrySize + ExtraDataSize; i++)
				unicodeBytes.Add(buffer[i]);

			UnicodeName = Encoding.Unicode.GetString(unicodeBytes.ToArray(), 0, unicodeBytes.Length);
			EntrySize += ExtraDataSize;
		}

		private static void CheckRange(byte[] buffer, long start, long count)
		{
			if (start < 0 || count < 0 || start + count > buffer.Length)
				throw new SpreadsheetException("Invalid hyperlink record");
		}
	
		/// <summary>
		/// The name makes a round trip through the ANSI code page. If any character is lost on the
		/// way, the original string is kept as UnicodeName so Serialize writes the extra block.
		/// </summary>
		internal ExternalLinkEntry(string name)
		{
			Encoding ansi = Encoding.Default;
			byte[] ansiBytes = ansi.GetBytes(name);
			Name = ansi.GetString(ansiBytes, 0, ansiBytes.Length);

			// the unicode name is needed only if the name cannot be kept in ansi
			if (Name != name)
				UnicodeName = name;
		}

		/// <summary>
		/// Writes the same layout the parsing constructor reads: version 0, then the length
		/// including the terminator. After the name and its null come 0xFFFF and 0xDEAD in the two
		/// reserved slots, then 20 zero bytes that fill the gap up to ExtraDataLength.
		/// </summary>
		internal byte[] Serialize()
		{
			ByteWriter hb = new ByteWriter();
			hb.AddRange(BitConverter.GetBytes((ushort)0));

			hb.AddRange(BitConverter.GetBytes((uint)(Name.Length + 1)));

			hb.AddRange(Encoding.Default.GetBytes(Name));

			hb.Add(0);

			hb.AddRange(BitConverter.GetBytes((ushort)0xFFFF));
			hb.AddRange(BitConverter.GetBytes((ushort)0xDEAD));
			hb.AddRange(BitConverter.GetBytes(0ul));
			hb.AddRange(BitConverter.GetBytes(0ul));
			hb.AddRange(BitConverter.GetBytes(0u));

			if (UnicodeName != null && UnicodeName != string.Empty)
			{
				// ExtraDataLength counts the 4-byte size and the 2-byte flags plus the UTF-16
				// bytes; a 5-character name writes 16, then 10, then flags 3, then 10 bytes.
				hb.AddRange(BitConverter.GetBytes((uint)((UnicodeName.Length * 2) + 6)));
				hb.AddRange(BitConverter.GetBytes((uint)(UnicodeName.Length * 2)));
				hb.AddRange(BitConverter.GetBytes((ushort)3));
				hb.AddRange(Encoding.Unicode.GetBytes(UnicodeName));
			}
			else
			{
				// Otherwise
				hb.AddRange(BitConverter.GetBytes(0u));
			}

			return hb.ToArray();
		}
	}

	/// <summary>
	/// Keeps the record as a byte range (buffer, offset, length) alongside the parsed fields;
	/// ToBytes copies exactly that range.
	/// </summary>
	internal sealed class HyperlinkObject
	{
		protected byte[] buffer;
		protected int offset;
		protected int length;
		private ushort flags;
		private string displayText;
		private string fileName;
		private string url;
		private HyperlinkMoniker moniker;
		private string subAddress;
		private Guid targetGuid;

		/// <summary>
		/// After the 4-byte version and the 2-byte flags, two bytes are skipped, so pos starts at
		/// 8. Pos counts bytes consumed from offset, and its final value becomes length.
		/// </summary>
		internal HyperlinkObject(byte[] bytes, int start)
		{
			buffer = bytes;
			offset = start;

			CheckRange(buffer, offset, 8);
			uint streamVersion = BitConverter.ToUInt32(buffer, offset);
			if (streamVersion != 2)
				throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("", 62943), 58394));

			flags = BitConverter.ToUInt16(buffer, offset + 4);

			int pos = 8;

			if (HasTextMark)
				displayText = ReadString(ref pos);
			if (HasFileName)
				fileName = ReadString(ref pos);
			// With HasMoniker set, IsUrl chooses between a plain length-prefixed URL string and a
			// moniker object whose parsed size advances pos.
			if (HasMoniker && IsUrl)
				url = ReadString(ref pos);
			if (HasMoniker && !IsUrl)
			{
				moniker = new HyperlinkMoniker(buffer, offset + pos);
				pos += (int)moniker.size;
			}
			if (HasSubAddress)
				subAddress = ReadString(ref pos);
			if (HasTargetGuid)
			{
				CheckRange(buffer, (long)offset + pos, 16);
				byte[] guidBytes = new byte[16];
				System.Array.Copy(bytes, offset + pos, guidBytes, 0, 16);
				targetGuid = new Guid(guidBytes);
				pos += 16;
			}
			// Extra data is a 16-byte block that is range-checked and skipped without being kept.
			if (HasExtraData)
			{
				CheckRange(buffer, (long)offset + pos, 16);
				pos += 16;
			}

			length = pos;
		}

		/// <summary>
		/// Sorts the address by prefix tests, where IndexOf returning 0 means the address starts
		/// with that text. Each case selects a URL moniker, a file moniker, a plain URL string, or
		/// a local path. Fields are appended as the flags get set, and the header is inserted at
		/// the front only at the end, because flags holds its final value only after every setter
		/// has run.
		/// </summary>
		internal HyperlinkObject(HyperLink h)
		{
			ByteWriter b = new ByteWriter();

			if (h.Address != null && h.Address != string.Empty)
			{
				if (h.Address.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 62750), 63332)) == 0
					|| h.Address.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 57609), 58972)) == 0
					|| h.Address.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 58948), 62969)) == 0)
				{
					HasMoniker = true;
					IsUrl = false;
					IsAbsolute = true;
					moniker = HyperlinkMoniker.CreateUrlMoniker(h);
				}
				else if (h.Address.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63700), 61399)) == 0)
				{
					HasMoniker = true;
					IsUrl = false;
					moniker = HyperlinkMoniker.CreateFileMoniker(h);
				}
				else if (h.Address.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59199), 59155)) == 0)
				{
					HasMoniker = true;
					IsUrl = true;
					url = h.Address;
				}
				else
				{
					// win file path - for example: c:\\myfile.txt
					HasMoniker = true;
					IsUrl = false;
					// FileInfo.FullName equals the address only when the address is already a full
					// path; that case gets an absolute file moniker, while a relative path is
					// stored in a URL moniker.
					FileInfo file = new FileInfo(h.Address);
					if (file.FullName == h.Address)
					{
						IsAbsolute = true;
						moniker = HyperlinkMoniker.CreateFileMoniker(h);
					}
					else
					{
						moniker = HyperlinkMoniker.CreateUrlMoniker(h);
					}
				}
			}

			// Display text sets both HasDisplayText and HasTextMark, and the parsing constructor
			// reads the text only when HasTextMark is set.
			if (h.TextToDisplay != null && h.TextToDisplay != string.Empty)
			{
				HasDisplayText = true;
				HasTextMark = true;
				displayText = h.TextToDisplay;
				b.AddRange(EncodeString(h.TextToDisplay));
			}

			if (HasMoniker)
			{
				if (IsUrl)
					b.AddRange(EncodeString(url));
				else
					b.AddRange(moniker.Serialize());
			}

			if (h.SubAddress != null && h.SubAddress != string.Empty)
			{
				HasSubAddress = true;
				subAddress = h.SubAddress;
				b.AddRange(EncodeString(h.SubAddress));
			}

			// Each insert goes to position 0, so they run in reverse. The finished header reads
			// version 2, then flags, then two zero bytes, which matches the 8-byte start that
			// parsing skips.
			b.InsertRange(0, BitConverter.GetBytes((ushort)0));
			b.InsertRange(0, BitConverter.GetBytes(flags));
			b.InsertRange(0, BitConverter.GetBytes(2u));

			buffer = b.ToArray();
			offset = 0;
			length = buffer.Length;
		}

		/// <summary>
		/// Writes a 4-byte count of characters plus one, the UTF-16 text, and a 2-byte null; "ab"
		/// becomes 03 00 00 00 61 00 62 00 00 00.
		/// </summary>
		private byte[] EncodeString(string text)
		{
			ByteWriter b = new ByteWriter();
			b.AddRange(BitConverter.GetBytes((uint)(text.Length + 1)));
			b.AddRange(Encoding.Unicode.GetBytes(text));
			b.AddRange(BitConverter.GetBytes((ushort)0));
			return b.ToArray();
		}

		private static void CheckRange(byte[] buffer, long start, long count)
		{
			if (start < 0 || count < 0 || start + count > buffer.Length)
				throw new SpreadsheetException("Invalid hyperlink record");
		}

		/// <summary>
		/// The count field takes four bytes, of which the first two are read. The text is count*2-2
		/// bytes with the null excluded, and pos advances by 4+count*2, so a count of 3 yields two
		/// characters and moves pos by 10. A zero count is rejected because it would give a
		/// negative byte count.
		/// </summary>
		private string ReadString(ref int pos)
		{
			CheckRange(buffer, (long)offset + pos, 4);
			int charCount = BitConverter.ToUInt16(buffer, offset + pos);
			if (charCount == 0)
				throw new SpreadsheetException("Invalid hyperlink record");
			CheckRange(buffer, (long)offset + pos, 4L + charCount * 2L);
			string text = Encoding.Unicode.GetString(buffer, offset + pos + 4, charCount * 2 - 2);
			pos = pos + (charCount * 2 + 4);
			return text;
		}

		/// <summary>
		/// For a parsed object, only the bytes consumed from the source buffer are copied, not the
		/// rest of that buffer.
		/// </summary>
		internal byte[] ToBytes()
		{
			byte[] result = new byte[length];
			System.Buffer.BlockCopy(buffer, offset, result, 0, length);
			return result;
		}

		/// <summary>
		/// Each flag property maps one bit, 1, 2, 4 and so on up to 512. Setting ORs the bit in,
		/// and clearing ANDs with a 16-bit mask that has only that bit off, as 0xFFFE clears bit 1.
		/// </summary>
		public bool HasMoniker
		{
			get
			{
				return (flags & 1) == 1;
			}
			set
			{
				if (value == true)
					flags |= 1;
				else
					flags &= 0xFFFE;
			}
		}

		public bool IsAbsolute
		{
			get
			{
				return (flags & 2) == 2;
			}
			set
			{
				if (value == true)
					flags |= 2;
				else
					flags &= 0xFFFD;
			}
		}

		public bool HasDisplayText
		{
			get
			{
				return (flags & 4) == 4;
			}
			set
			{
				if (value == true)
					flags |= 4;
				else
					flags &= 0xFFFB;
			}
		}

		public bool HasSubAddress
		{
			get
			{
				return (flags & 8) == 8;
			}
			set
			{
				if (value == true)
					flags |= 8;
				else
					flags &= 0xFFF7;
			}
		}

		public bool HasTextMark
		{
			get
			{
				return (flags & 16) == 16;
			}
			set
			{
				if (value == true)
					flags |= 16;
				else
					flags &= 0xFFEF;
			}
		}
		public bool HasTargetGuid
		{
			get
			{
				return (flags & 32) == 32;
			}
			set
			{
				if (value == true)
					flags |= 32;
				else
					flags &= 0xFFDF;
			}
		}
		public bool HasExtraData
		{
			get
			{
				return (flags & 64) == 64;
			}
			set
			{
				if (value == true)
					flags |= 64;
				else
					flags &= 0xFFBF;
			}
		}
		public bool HasFileName
		{
			get
			{
				return (flags & 128) == 128;
			}
			set
			{
				if (value == true)
					flags |= 128;
				else
					flags &= 0xFF7F;
			}
		}
		public bool IsUrl
		{
			get
			{
				return (flags & 256) == 256;
			}
			set
			{
				if (value == true)
					flags |= 256;
				else
					flags &= 0xFEFF;

			}
		}
		public bool HasRelativeFlag
		{
			get
			{
				return (flags & 512) == 512;
			}
			set
			{
				if (value == true)
					flags |= 512;
				else
					flags &= 0xFDFF;
			}
		}

		public string DisplayTextValue
		{
			get
			{
				return displayText;
			}
		}

		public string SubAddressValue
		{
			get
			{
				return subAddress;
			}
		}

		public string FileNameValue
		{
			get
			{
				return fileName;
			}
		}

		public string UrlValue
		{
			get
			{
				return url;
			}
		}

		public HyperlinkMoniker Moniker
		{
			get
			{
				return moniker;
			}
		}
	}

	/// <summary>
	/// A moniker is a 16-byte class id followed by data specific to its type; only the URL and file
	/// class ids can be parsed or serialized.
	/// </summary>
	internal sealed class HyperlinkMoniker
	{
		/// <summary> Class IDentifier </summary>
		private Guid _clsid;
		
		/// <summary> Represents the size of the serialized moniker </summary>
		internal uint size;

		/// <summary>
		/// antiMoniker holds the UrlMoniker part and is set only for the URL class id; fileMoniker
		/// is set only for the file class id.
		/// </summary>
		internal UrlMoniker antiMoniker;
		
		internal ExternalLinkEntry fileMoniker;
		
		private static Guid urlMonikerClassId = new Guid("79EAC9E6-BAF9-11CE-8C82-00AA004BA90B");
		private static Guid fileMonikerClassId = new Guid("79EAC9E0-BAF9-11CE-8C82-00AA004BA90B");
		private static Guid itemMonikerClassId = new Guid("79EAC9E1-BAF9-11CE-8C82-00AA004BA90B");
		private static Guid antiMonikerClassId = new Guid("00000005-0000-0000-C000-000000000046");
		private static Guid compositeMonikerClassId = new Guid("00000009-0000-0000-C000-000000000046");
		
		private HyperlinkMoniker()
		{
		}

		/// <summary>
		/// Three other known class ids throw. Any unrecognised id leaves both parts null and size
		/// 0, so the caller's position does not advance.
		/// </summary>
		internal HyperlinkMoniker(byte[] buffer, int offset)
		{
			// 0-16 : GUID
			if (offset < 0 || (long)offset + 16 > buffer.Length)
				throw new SpreadsheetException("Invalid hyperlink record");
			byte[] gBuffer = new byte[16];
			System.Array.Copy(buffer, offset, gBuffer, 0, 16);
			_clsid = new Guid(gBuffer);

			if (_clsid.Equals(urlMonikerClassId))								
			{
				antiMoniker = new UrlMoniker(buffer, offset + 16);
				// Size adds the 4-byte Length field, which UrlMoniker.Length does not count, and
				// the 16-byte class id.
				size = antiMoniker.Length + 4 + 16;
			}
			else if (_clsid.Equals(fileMonikerClassId))							
			{
				fileMoniker = new ExternalLinkEntry(buffer, offset + 16);
				size = fileMoniker.EntrySize + 16;
			}
			else if (_clsid.Equals(itemMonikerClassId))
			{
				throw new SpreadsheetException(ErrorMessages.cjb);
			}
			else if (_clsid.Equals(antiMonikerClassId))
			{
				throw new SpreadsheetException(ErrorMessages.cjb);
			}
			else if (_clsid.Equals(compositeMonikerClassId))
			{
				throw new SpreadsheetException(ErrorMessages.cjb);
			}
		}

		/// <summary>
		/// Monikers built by these factories leave size at 0; size is set only when a moniker is
		/// parsed.
		/// </summary>
		public static HyperlinkMoniker CreateUrlMoniker(HyperLink h)
		{
			HyperlinkMoniker m = new HyperlinkMoniker();
			m._clsid = new Guid("79EAC9E6-BAF9-11CE-8C82-00AA004BA90B");
			m.antiMoniker = new UrlMoniker(h.Address);
			return m;
		}

		public static HyperlinkMoniker CreateFileMoniker(HyperLink h)
		{
			HyperlinkMoniker m = new HyperlinkMoniker();
			m._clsid = new Guid("79EAC9E0-BAF9-11CE-8C82-00AA004BA90B");
			m.fileMoniker = new ExternalLinkEntry(h.Address);
			return m;
		}

		internal byte[] Serialize()
		{
			// 1. MonikerClassIdentifier - GUID
			ByteWriter b = new ByteWriter();
			b.AddRange(_clsid.ToByteArray());

			// 2. MonikerData
			if (_clsid.Equals(urlMonikerClassId))
			{
				b.AddRange(antiMoniker.Serialize());
			}
			else if (_clsid.Equals(fileMonikerClassId))
			{
				b.AddRange(fileMoniker.Serialize());
			}
			else
			{
				// Only URL and file monikers can be written; any other class id throws here.
				throw new SpreadsheetException(ErrorMessages.cjb);
			}

			return b.ToArray();
		}
	}

	/// <summary>
	/// Length counts the bytes after the 4-byte length field: the UTF-16 path with its null, then
	/// optionally a 16-byte GUID, 4-byte flags and 4 reserved bytes.
	/// </summary>
	internal sealed class UrlMoniker
	{
		internal uint Length;
		internal string Path;
		internal System.Guid Guid;
		internal uint Flags;
		internal uint Reserved;

		internal UrlMoniker(byte[] buffer, int offset)
		{
			CheckRange(buffer, offset, 4);
			Length = BitConverter.ToUInt32(buffer, offset);
			CheckRange(buffer, offset, 4L + Length);

			ByteWriter u = new ByteWriter();

			int j = offset + 4;

			// Bytes are copied until a two-byte zero that starts on an even distance from offset,
			// which is a character boundary, or until the Length bound is reached.
			while (j < offset + Length + 3)													// gets the unicode path
			{
				if ((j - offset) % 2 == 0)
				{
					if (buffer[j] == 0 && buffer[j + 1] == 0)
						break;
				}
				
				u.Add(buffer[j]);
				j++;
			}
			Path = Encoding.Unicode.GetString(u.ToArray(), 0, u.Length);
			
			// continue with the next values
			if (Length - u.Length == 26)
			{
				byte[] guidBytes = new byte[16];
				System.Array.Copy(buffer, (int)(offset + Length - 20), guidBytes, 0, 16);
				Guid = new System.Guid(guidBytes);
				Flags = BitConverter.ToUInt32(buffer, (int)(offset + Length - 4));
				Reserved = BitConverter.ToUInt32(buffer, (int)(offset + Length));
			}
		}

		private static void CheckRange(byte[] buffer, long start, long count)
		{
			if (start < 0 || count < 0 || start + count > buffer.Length)
				throw new SpreadsheetException("Invalid hyperlink record");
		}
			
		internal UrlMoniker(string path)	
		{
			Path = path;
			Guid = new System.Guid("00000303-0000-0000-C000-000000000046");
			Flags = 0;
			Reserved = 43941;
		}

		/// <summary>
		/// The length written is the path bytes plus 26, the same sum the parser tests for; path
		/// "a.b" gives 32, for 36 bytes in all.
		/// </summary>
		internal byte[] Serialize()
		{
			ByteWriter b = new ByteWriter();

			b.AddRange(Encoding.Unicode.GetBytes(Path));
			b.AddRange(BitConverter.GetBytes((ushort)0));

			b.AddRange(Guid.ToByteArray());
			b.AddRange(BitConverter.GetBytes(Flags));
			b.AddRange(BitConverter.GetBytes(Reserved));

			// recalculating the length
			int totalLength = Path.Length * 2 + 26;
			b.InsertRange(0, BitConverter.GetBytes((uint)totalLength));

			return b.ToArray();
		}
	}
}
