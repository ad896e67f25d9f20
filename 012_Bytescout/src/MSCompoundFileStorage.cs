/*
 * Reads and builds the binary structures of a sector-based container: a sector allocation table, a
 * tree of 128-byte directory entries, a name table, a property stream header and a summary
 * property set. Readers receive bytes already gathered from a sector chain by the BlockChainStream
 * and BinaryRecordReader bases (cachedData) and parse them at fixed offsets. The parameterless
 * constructors instead build default byte images for writing. DirectoryTree.AllocateStreamSectors
 * packs small stream entries into the root entry's content and fills a FatTable with their chains,
 * so entries must be added before it runs. Strings are stored as a 32-bit byte count followed by
 * UTF-16 text padded to a multiple of four bytes.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Parses or builds a header of two length-prefixed UTF-16 names followed by three UShortPair
/// values; TotalSize marks how many bytes of the buffer belong to it.
/// </summary>
internal class PropertyStreamHeader
{
	/// <summary>
	/// ByteOrder and FormatVersion read straight from the first eight bytes of this array.
	/// </summary>
	private byte[] data;

	private string firstName;

	private string secondName;

	private UShortPair firstEntry;

	private UShortPair secondEntry;

	private UShortPair thirdEntry;

	private uint totalSize;

	public PropertyStreamHeader(byte[] bytes)
	{
		// Keeps the caller's array reference, so later changes to it show through ByteOrder and
		// FormatVersion.
		data = bytes;
		Parse();
	}

	public PropertyStreamHeader()
	{
		ByteWriter vector = new ByteWriter();
		vector.AddRange(BitConverter.GetBytes(1u));
		string s = StringDecoder.Decode(XorHelper.XorString("", 59150), 59093);
		int length = Encoding.Unicode.GetByteCount(s);
		vector.AddRange(BitConverter.GetBytes((uint)length));
		vector.AddRange(Encoding.Unicode.GetBytes(s));
		// UTF-16 byte counts are even, so a remainder of 2 is the only case needing two zero bytes
		// to reach a four-byte boundary.
		if (length % 4 == 2)
		{
			vector.AddRange(BitConverter.GetBytes((ushort)0));
		}
		// The size word is inserted after the first name so it can count itself: with a 10-byte
		// name, 4 + 4 + 10 + 2 padding = 20, plus 4 gives 24, the offset where the second name's
		// length starts.
		vector.InsertRange(0, BitConverter.GetBytes((uint)(vector.Length + 4)));
		s = StringDecoder.Decode(XorHelper.XorString("", 59019), 59503);
		length = Encoding.Unicode.GetByteCount(s);
		vector.AddRange(BitConverter.GetBytes((uint)length));
		vector.AddRange(Encoding.Unicode.GetBytes(s));
		if (length % 4 == 2)
		{
			vector.AddRange(BitConverter.GetBytes((ushort)0));
		}
		// Six 32-bit words close the built header: three ones, then three zeros.
		vector.AddRange(BitConverter.GetBytes(1u));
		vector.AddRange(BitConverter.GetBytes(1u));
		vector.AddRange(BitConverter.GetBytes(1u));
		vector.AddRange(BitConverter.GetBytes(0u));
		vector.AddRange(BitConverter.GetBytes(0u));
		vector.AddRange(BitConverter.GetBytes(0u));
		// For a built header TotalSize covers the whole buffer.
		totalSize = (uint)vector.Length;
		data = vector.ToArray();
	}

	private void Parse()
	{
		// The first name's length sits at offset 8, after the two words read by ByteOrder and
		// FormatVersion.
		int offset = 8;
		uint length = BitConverter.ToUInt32(data, offset);
		// A name length larger than the bytes left after its length word is rejected with
		// ArgumentException.
		if (length > (uint)(data.Length - offset - 4))
		{
			throw new ArgumentException();
		}
		firstName = Encoding.Unicode.GetString(data, offset + 4, (int)length);
		// Skips the length word, the text and its padding; length % 4 equals the padding because
		// the length is even: 10 bytes skips 10 + 2, 8 bytes skips 8.
		offset += 4 + (int)length + (int)(length % 4u);
		length = BitConverter.ToUInt32(data, offset);
		if (length > (uint)(data.Length - offset - 4))
		{
			throw new ArgumentException();
		}
		secondName = Encoding.Unicode.GetString(data, offset + 4, (int)length);
		offset += 4 + (int)length + (int)(length % 4u);
		// The three pairs follow the second name at 4-byte steps, and TotalSize ends right after
		// them.
		firstEntry = new UShortPair(data, offset);
		secondEntry = new UShortPair(data, offset + 4);
		thirdEntry = new UShortPair(data, offset + 8);
		totalSize = (uint)(offset + 12);
	}

	public uint ByteOrder
	{
		get
		{
			return BitConverter.ToUInt32(data, 0);
		}
	}

	public uint FormatVersion
	{
		get
		{
			return BitConverter.ToUInt32(data, 4);
		}
	}

	public string FirstName
	{
		get
		{
			return firstName;
		}
	}

	public string SecondName
	{
		get
		{
			return secondName;
		}
	}

	public UShortPair FirstEntry
	{
		get
		{
			return firstEntry;
		}
	}

	public UShortPair SecondEntry
	{
		get
		{
			return secondEntry;
		}
	}

	public UShortPair ThirdEntry
	{
		get
		{
			return thirdEntry;
		}
	}

	public uint TotalSize
	{
		get
		{
			return totalSize;
		}
	}

	/// <summary>
	/// Copies the first TotalSize bytes into a new array, dropping anything in the input past the
	/// parsed header.
	/// </summary>
	public byte[] GetTruncatedBytes()
	{
		byte[] array = new byte[totalSize];
		Array.Copy(data, 0, array, 0, (int)totalSize);
		return array;
	}
}
/// <summary>
/// A view of one 32-bit value at a fixed offset in a buffer that may be shared; Value rereads it on
/// every call.
/// </summary>
internal class UInt32Cell
{
	private byte[] data;

	private int offset;

	public UInt32Cell(byte[] buffer, int start)
	{
		data = buffer;
		offset = start;
	}

	/// <summary>
	/// The standalone form owns a four-byte buffer holding the value 4.
	/// </summary>
	public UInt32Cell()
	{
		data = new byte[4];
		offset = 0;
		BitConverter.GetBytes(4u).CopyTo(data, 0);
	}

	public uint Value
	{
		get
		{
			return BitConverter.ToUInt32(data, offset);
		}
	}

	/// <summary>
	/// Returns a new four-byte copy that stays unchanged if the underlying buffer changes later.
	/// </summary>
	public byte[] CopyValueBytes()
	{
		byte[] array = new byte[4];
		Array.Copy(data, offset, array, 0, 4);
		return array;
	}
}
/// <summary>
/// Sector allocation table held as a list of 32-bit values, where entry i names the sector that
/// follows sector i.
/// </summary>
internal class FatTable : IAllocationTable
{
	public FatTable()
	{
		size = 0;
		table = new IntList();
	}

	public FatTable(BlockChainStream stream)
	{
		// Turns every four bytes of the chain into one entry; a trailing remainder of one to three
		// bytes is dropped by the integer division.
		MemoryStream memoryStream = new MemoryStream(stream.ReadBlockChain());
		BinaryReader binaryReader = new BinaryReader(memoryStream);
		size = (int)memoryStream.Length / 4;
		table = new IntList(size);
		for (int i = 0; i < size; i++)
		{
			table.Add(binaryReader.ReadUInt32());
		}
		binaryReader.Close();
		memoryStream.Close();
	}

	public override uint ReadSector(uint sector)
	{
		if (table.Count <= sector)
		{
			throw new ArgumentOutOfRangeException(StringDecoder.Decode(XorHelper.XorString("", 63715), 60335));
		}
		uint next = table[(int)sector];
		// Entries equal to 0xFFFFFFFD or 0xFFFFFFFC are not returned as links; reading them throws
		// InvalidOperationException.
		if (next == 4294967293u || next == 4294967292u)
		{
			throw new InvalidOperationException(StringDecoder.Decode(XorHelper.XorString("", 57577), 57914));
		}
		return next;
	}

	public override void WriteSector(uint value)
	{
		// Appends, so the new entry's index is the previous count; AllocateStreamSectors relies on
		// this after clearing the table.
		table.Add(value);
	}

	public override void WriteSector(int index, uint value)
	{
		// Grows the table with 0xFFFFFFFF fillers so an index past the end can be set: setting
		// index 5 on a 3-entry table adds entries 3, 4 and 5, then overwrites 5.
		while (index >= table.Count)
		{
			table.Add(uint.MaxValue);
		}
		table[index] = value;
	}

	public void Clear()
	{
		table.Clear();
	}

	public override int GetSectorCount()
	{
		return table.Count;
	}

	/// <summary>
	/// Writes four bytes per entry in table order, the layout the reading constructor consumes.
	/// </summary>
	public byte[] ToBytes()
	{
		ByteWriter vector = new ByteWriter();
		for (int i = 0; i < table.Count; i++)
		{
			vector.AddRange(BitConverter.GetBytes(table[i]));
		}
		return vector.ToArray();
	}
}
/// <summary>
/// Holds directory entries in index order and links each to its child and siblings by index.
/// </summary>
internal class DirectoryTree : BlockChainStream
{
	private DirectoryEntryList entries;

	public DirectoryTree()
	{
		// A new tree starts with a single black root entry.
		entries = new DirectoryEntryList();
		DirectoryEntry root = new DirectoryEntry();
		root.Name = StringDecoder.Decode(XorHelper.XorString("W", 61523), 58210);
		root.ObjectType = StateKind.Root;
		root.ColorFlag = ToggleKind.Black;
		entries.Add(root);
	}

	public DirectoryTree(Stream stream, SectorTable fat, uint blockSize, uint startBlock)
		: base(stream, fat, blockSize, startBlock)
	{
		entries = new DirectoryEntryList();
		// Entries are 128 bytes each, laid end to end in the chain's data.
		for (int i = 0; i < cachedData.Length; i += 128)
		{
			entries.Add(new DirectoryEntry(cachedData, i));
		}
		// A second pass, so every entry exists before links are resolved; ids are positions in
		// this list and uint.MaxValue means no link.
		for (int j = 0; j < entries.Count; j++)
		{
			DirectoryEntry entry = entries[j];
			if (entry.ChildId != uint.MaxValue)
			{
				entry.ChildEntry = entries[(int)entry.ChildId];
			}
			if (entry.LeftSiblingId != uint.MaxValue)
			{
				entry.LeftSiblingEntry = entries[(int)entry.LeftSiblingId];
			}
			if (entry.RightSiblingId != uint.MaxValue)
			{
				entry.RightSiblingEntry = entries[(int)entry.RightSiblingId];
			}
		}
	}

	/// <summary>
	/// Linear search returning the first entry whose name matches exactly, or null.
	/// </summary>
	public DirectoryEntry FindEntryByName(string name)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			if (entries[i].Name == name)
			{
				return entries[i];
			}
		}
		return null;
	}

	public DirectoryEntryList Entries
	{
		get
		{
			return entries;
		}
	}

	public DirectoryEntry RootEntry
	{
		get
		{
			// The root is usually entry 0 and is checked first; otherwise the first Root-typed
			// entry wins, and an exception is thrown if none exists.
			if (entries[0].ObjectType == StateKind.Root)
			{
				return entries[0];
			}
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].ObjectType != StateKind.Root)
				{
					continue;
				}
				return entries[i];
			}
			throw new Exception(StringDecoder.Decode(XorHelper.XorString("x", 63585), 62984));
		}
	}

	public DirectoryEntry NamedEntryPrimary
	{
		get
		{
			return FindEntryByName(StringDecoder.Decode(XorHelper.XorString("", 57385), 57528));
		}
	}

	public DirectoryEntry NamedEntrySecondary
	{
		get
		{
			return FindEntryByName(StringDecoder.Decode(XorHelper.XorString("Z", 57744), 58097));
		}
	}

	public int AddEntry(BlockChainStream content, string name, StateKind objectType)
	{
		DirectoryEntry entry = new DirectoryEntry();
		entry.content = content;
		entry.Name = name;
		entry.ObjectType = objectType;
		// Before adding, entries.Count equals the new entry's index, so the current last entry's
		// reserved field points at it: a default tree plus two AddEntry calls gives root.reserved
		// = 1 and entry 1's reserved = 2.
		entries[entries.Count - 1].reserved = entries.Count;
		entries.Add(entry);
		return entries.Count - 1;
	}

	public void AllocateStreamSectors(ref FatTable fat, uint streamSize, ushort sectorSize)
	{
		// The small-stream table is rebuilt from scratch: an existing table is cleared, a missing
		// one created and handed back through the ref parameter.
		if (fat != null)
		{
			fat.Clear();
		}
		else
		{
			fat = new FatTable();
		}
		DirectoryEntry root = RootEntry;
		BlockChainStream combined = new BlockChainStream();
		int sector = 0;
		// Index 0 is skipped; each later Stream entry shorter than streamSize is copied, padded,
		// into one combined stream.
		for (int index = 1; index < entries.Count; index++)
		{
			if (entries[index].ObjectType != StateKind.Stream)
			{
				continue;
			}
			BlockChainStream content = entries[index].content;
			// Entries with no content or with at least streamSize bytes keep their own sector
			// fields.
			if (content == null || content.Length >= streamSize)
			{
				continue;
			}
			combined.WriteData(content.ReadAllData());
			// Padding starts each stream on a sector boundary: with sectorSize 64 and 150 bytes,
			// 42 zero bytes follow, making 192.
			if (content.Length % sectorSize != 0)
			{
				byte[] b = new byte[sectorSize - content.Length % sectorSize];
				combined.WriteData(b);
			}
			// sector counts sectors already in the combined stream, so it is this entry's first
			// sector there.
			entries[index].StartSector = (uint)sector;
			entries[index].StreamSizeLow = (uint)content.Length;
			int sectorCount = MathHelper.CeilingDivide((int)entries[index].StreamSizeLow, sectorSize);
			// Links each sector to the next and ends the chain with 0xFFFFFFFE: 150 bytes at
			// sector 0 with size 64 gives 3 sectors, entries 1, 2, 0xFFFFFFFE, and the next stream
			// starts at sector 3.
			for (int i = 0; i < sectorCount - 1; i++)
			{
				fat.WriteSector((uint)(sector + i + 1));
			}
			fat.WriteSector(4294967294u);
			sector += sectorCount;
		}
		// The root gets the combined data and its size only when something was packed; otherwise
		// its content is left unchanged.
		if (combined.Length > 0)
		{
			root.content = combined;
			root.StreamSizeLow = (uint)combined.Length;
		}
	}
}
/// <summary>
/// Either parses a NameTable from the chain's bytes or creates a default table and uses its bytes
/// as the stream data.
/// </summary>
internal class NameTableStream : BlockChainStream
{
	private NameTable nameTable;

	public NameTableStream(Stream stream, IAllocationTable fat, uint blockSize, uint startBlock)
		: base(stream, fat, blockSize, startBlock)
	{
		nameTable = new NameTable(cachedData);
	}

	public NameTableStream()
	{
		nameTable = new NameTable();
		// cachedData shares the table's array, since GetData returns it without copying.
		cachedData = nameTable.GetData();
	}

	public NameTable NameTable
	{
		get
		{
			return nameTable;
		}
	}
}
/// <summary>
/// Layout: a word read as Signature, a 32-bit name count, then one entry per name.
/// </summary>
internal class NameTable
{
	private byte[] data;

	private string[] names;

	public NameTable(byte[] bytes)
	{
		data = bytes;
		ParseNames();
	}

	public NameTable()
	{
		ByteWriter vector = new ByteWriter();
		// The default table has signature word 8, count 1 and one name padded to four bytes.
		vector.AddRange(BitConverter.GetBytes(8u));
		vector.AddRange(BitConverter.GetBytes(1u));
		string s = StringDecoder.Decode(XorHelper.XorString("", 57453), 62424);
		int length = Encoding.Unicode.GetByteCount(s);
		vector.AddRange(BitConverter.GetBytes((uint)length));
		vector.AddRange(Encoding.Unicode.GetBytes(s));
		if (length % 4 == 2)
		{
			vector.AddRange(BitConverter.GetBytes((ushort)0));
		}
		data = vector.ToArray();
	}

	private void ParseNames()
	{
		uint count = NameCount;
		// Each name needs at least its 4-byte length word, so a count above (length - 8) / 4
		// cannot fit and is rejected before allocating.
		if (count > (uint)((data.Length - 8) / 4))
		{
			throw new ArgumentException();
		}
		names = new string[count];
		int offset = 8;
		for (int i = 0; i < names.Length; i++)
		{
			uint length = BitConverter.ToUInt32(data, offset);
			if (length > (uint)(data.Length - offset - 4))
			{
				throw new ArgumentException();
			}
			names[i] = Encoding.Unicode.GetString(data, offset + 4, (int)length);
			// Steps past the length word, the padded text and four more unread bytes: a 10-byte
			// name at offset 8 puts the next entry at 8 + 8 + 10 + 2 = 28.
			offset += 8 + (int)length + (int)(length % 4u);
		}
	}

	public uint Signature
	{
		get
		{
			return BitConverter.ToUInt32(data, 0);
		}
	}

	public uint NameCount
	{
		get
		{
			return BitConverter.ToUInt32(data, 4);
		}
	}

	public string[] Names
	{
		get
		{
			return names;
		}
	}

	public byte[] GetData()
	{
		return data;
	}
}
/// <summary>
/// Converts between SummaryInformation objects and a property-set image with one section starting
/// at byte 48.
/// </summary>
internal class SummaryInformationStream : BinaryRecordReader
{
	public SummaryInformationStream(Stream stream, IAllocationTable fat, uint blockSize, uint startBlock)
		: base(stream, fat, blockSize, startBlock)
	{
	}

	public SummaryInformationStream(byte[] buf)
		: base(buf)
	{
	}

	public SummaryInformationStream(Bytescout.MSCompoundFile.SummaryInformation si)
		: base(BuildSummaryBytes(si))
	{
	}

	public Bytescout.MSCompoundFile.SummaryInformation ReadSummaryInformation()
	{
		Bytescout.MSCompoundFile.SummaryInformation summaryInformation = new Bytescout.MSCompoundFile.SummaryInformation();
		// The property count sits at 52 and id/offset pairs start at 56; each offset is relative
		// to the section start at 48.
		uint propertyCount = BitConverter.ToUInt32(cachedData, 52);
		// Code page 1252 is used until property 1 is met; since pairs are read in stored order, it
		// affects only strings listed after it, and BuildSummaryBytes writes it first.
		ushort codePage = 1252;
		for (int i = 0; i < propertyCount; i++)
		{
			uint propertyId = BitConverter.ToUInt32(cachedData, i * 8 + 56);
			uint propertyOffset = BitConverter.ToUInt32(cachedData, i * 8 + 60);
			// Ids without a case, such as 17, are skipped.
			switch (propertyId)
			{
			case 1u:
				// Numeric values sit 4 bytes past the value's start, after its type word;
				// ReadTypedValue and ReadIntPair receive the start itself.
				codePage = BitConverter.ToUInt16(cachedData, (int)propertyOffset + 48 + 4);
				break;
			case 2u:
				summaryInformation.Title = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 3u:
				summaryInformation.Subject = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 4u:
				summaryInformation.Author = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 5u:
				summaryInformation.Keywords = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 6u:
				summaryInformation.Comments = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 7u:
				summaryInformation.Template = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 8u:
				summaryInformation.LastAuthor = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 9u:
				summaryInformation.RevisionNumber = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 10u:
				summaryInformation.EditTimeStamp = ReadIntPair((int)propertyOffset + 48);
				break;
			case 11u:
				summaryInformation.LastPrintedStamp = ReadIntPair((int)propertyOffset + 48);
				break;
			case 12u:
				summaryInformation.CreateDateTimeStamp = ReadIntPair((int)propertyOffset + 48);
				break;
			case 13u:
				summaryInformation.LastSavedDateTimeStamp = ReadIntPair((int)propertyOffset + 48);
				break;
			case 14u:
				summaryInformation.PageCount = BitConverter.ToInt32(cachedData, (int)propertyOffset + 48 + 4);
				break;
			case 15u:
				summaryInformation.WordCount = BitConverter.ToInt32(cachedData, (int)propertyOffset + 48 + 4);
				break;
			case 16u:
				summaryInformation.CharCount = BitConverter.ToInt32(cachedData, (int)propertyOffset + 48 + 4);
				break;
			case 18u:
				summaryInformation.ApplicationName = ReadTypedValue((int)propertyOffset + 48, codePage);
				break;
			case 19u:
				summaryInformation.Security = BitConverter.ToInt32(cachedData, (int)propertyOffset + 48 + 4);
				break;
			}
		}
		summaryInformation.Codepage = (short)codePage;
		return summaryInformation;
	}

	public static byte[] BuildSummaryBytes(Bytescout.MSCompoundFile.SummaryInformation si)
	{
		ByteWriter vector = new ByteWriter();
		// Writes the header, sixteen fixed bytes and section offset 48, then counts properties so
		// the offset table's size is known before values are placed.
		vector.AddRange(BitConverter.GetBytes((ushort)65534));
		vector.AddRange(BitConverter.GetBytes((ushort)0));
		vector.AddRange(BitConverter.GetBytes(131078u));
		vector.AddRange(BitConverter.GetBytes(0uL));
		vector.AddRange(BitConverter.GetBytes(0uL));
		vector.AddRange(BitConverter.GetBytes(1u));
		vector.AddRange(BitConverter.GetBytes(4070540768u));
		vector.AddRange(BitConverter.GetBytes(275271673u));
		vector.AddRange(BitConverter.GetBytes(561579u));
		vector.AddRange(BitConverter.GetBytes(3652396843u));
		vector.AddRange(BitConverter.GetBytes(48u));
		uint propertyCount = 0u;
		// The code page is always written, so counting starts at 1.
		propertyCount++;
		if (si.Title != null)
		{
			propertyCount++;
		}
		if (si.Subject != null)
		{
			propertyCount++;
		}
		if (si.Author != null)
		{
			propertyCount++;
		}
		if (si.Keywords != null)
		{
			propertyCount++;
		}
		if (si.Comments != null)
		{
			propertyCount++;
		}
		if (si.Template != null)
		{
			propertyCount++;
		}
		if (si.LastAuthor != null)
		{
			propertyCount++;
		}
		if (si.RevisionNumber != null)
		{
			propertyCount++;
		}
		if (si.EditTimeStamp.Row != 0 || si.EditTimeStamp.Column != 0)
		{
			propertyCount++;
		}
		if (si.LastPrintedStamp.Row != 0 || si.LastPrintedStamp.Column != 0)
		{
			propertyCount++;
		}
		if (si.CreateDateTimeStamp.Row != 0 || si.CreateDateTimeStamp.Column != 0)
		{
			propertyCount++;
		}
		if (si.LastSavedDateTimeStamp.Row != 0 || si.LastSavedDateTimeStamp.Column != 0)
		{
			propertyCount++;
		}
		if (si.PageCount != 0)
		{
			propertyCount++;
		}
		if (si.WordCount != 0)
		{
			propertyCount++;
		}
		if (si.CharCount != 0)
		{
			propertyCount++;
		}
		if (si.ApplicationName != null)
		{
			propertyCount++;
		}
		if (si.Security != 0)
		{
			propertyCount++;
		}
		// Values begin after the section's 8-byte size-and-count header and one 8-byte pair per
		// property: code page, title and author give 8 + 24 = 32.
		uint valuesOffset = 8u + 8u * propertyCount;
		ByteWriter offsetTable = new ByteWriter();
		ByteWriter valueTable = new ByteWriter();
		// A zero code page becomes 1252 and is stored back into si, changing the caller's object.
		if (si.Codepage != 0)
		{
			BinaryRecordReader.WriteShortValue(offsetTable, valueTable, 1u, valuesOffset, si.Codepage);
		}
		else
		{
			BinaryRecordReader.WriteShortValue(offsetTable, valueTable, 1u, valuesOffset, 1252);
			si.Codepage = 1252;
		}
		// Strings go in id order, then ApplicationName (18), then dates and integers; the order
		// differs from the counting above, but the same conditions decide each property, so count
		// and table agree.
		if (si.Title != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 2u, valuesOffset, si.Title, (ushort)si.Codepage);
		}
		if (si.Subject != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 3u, valuesOffset, si.Subject, (ushort)si.Codepage);
		}
		if (si.Author != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 4u, valuesOffset, si.Author, (ushort)si.Codepage);
		}
		if (si.Keywords != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 5u, valuesOffset, si.Keywords, (ushort)si.Codepage);
		}
		if (si.Comments != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 6u, valuesOffset, si.Comments, (ushort)si.Codepage);
		}
		if (si.Template != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 7u, valuesOffset, si.Template, (ushort)si.Codepage);
		}
		if (si.LastAuthor != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 8u, valuesOffset, si.LastAuthor, (ushort)si.Codepage);
		}
		if (si.RevisionNumber != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 9u, valuesOffset, si.RevisionNumber, (ushort)si.Codepage);
		}
		if (si.ApplicationName != null)
		{
			BinaryRecordReader.WriteStringValue(offsetTable, valueTable, 18u, valuesOffset, si.ApplicationName, (ushort)si.Codepage);
		}
		if (si.EditTimeStamp.Row != 0 || si.EditTimeStamp.Column != 0)
		{
			BinaryRecordReader.WritePairValue(offsetTable, valueTable, 10u, valuesOffset, si.EditTimeStamp);
		}
		if (si.LastPrintedStamp.Row != 0 || si.LastPrintedStamp.Column != 0)
		{
			BinaryRecordReader.WritePairValue(offsetTable, valueTable, 11u, valuesOffset, si.LastPrintedStamp);
		}
		if (si.CreateDateTimeStamp.Row != 0 || si.CreateDateTimeStamp.Column != 0)
		{
			BinaryRecordReader.WritePairValue(offsetTable, valueTable, 12u, valuesOffset, si.CreateDateTimeStamp);
		}
		if (si.LastSavedDateTimeStamp.Row != 0 || si.LastSavedDateTimeStamp.Column != 0)
		{
			BinaryRecordReader.WritePairValue(offsetTable, valueTable, 13u, valuesOffset, si.LastSavedDateTimeStamp);
		}
		if (si.PageCount != 0)
		{
			BinaryRecordReader.WriteIntValue(offsetTable, valueTable, 14u, valuesOffset, si.PageCount);
		}
		if (si.WordCount != 0)
		{
			BinaryRecordReader.WriteIntValue(offsetTable, valueTable, 15u, valuesOffset, si.WordCount);
		}
		if (si.CharCount != 0)
		{
			BinaryRecordReader.WriteIntValue(offsetTable, valueTable, 16u, valuesOffset, si.CharCount);
		}
		if (si.Security != 0)
		{
			BinaryRecordReader.WriteIntValue(offsetTable, valueTable, 19u, valuesOffset, si.Security);
		}
		// Section size counts its own 8-byte header plus both tables.
		vector.AddRange(BitConverter.GetBytes((uint)(offsetTable.Length + valueTable.Length + 8)));
		vector.AddRange(BitConverter.GetBytes(propertyCount));
		vector.AddRange(offsetTable.ToArray());
		vector.AddRange(valueTable.ToArray());
		return vector.ToArray();
	}
}
/// <summary>
/// Wraps a ChartWriter2 built from the given workbook.
/// </summary>
internal class SpreadsheetExporter
{
	private ChartWriter2 writer;

	public SpreadsheetExporter(Bytescout.Spreadsheet.Workbook wb)
	{
		writer = new ChartWriter2(wb);
	}

	public byte[] GetWorkbookBytes()
	{
		return writer.BuildDrawingContainer();
	}

	public byte[] GetWorksheetBytes(int idx)
	{
		// An index at or past the worksheet count raises SpreadsheetException.
		if (idx >= writer.Workbook.Worksheets.Count)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("", 61985), 58392));
		}
		_ = writer.Workbook.Worksheets[idx];
		ByteWriter vector = new ByteWriter();
		return vector.ToArray();
	}
}
