/*
 * Packs and unpacks an RC4-encrypted container of named streams held in a block chain's cached
 * bytes. SerializeWorkbook writes an encrypted 8-byte header that gives the table's position and
 * length, then each encrypted stream body, then an encrypted table of StreamEntry records.
 * LoadEntries reverses this and derives a separate key for each entry from the password, the salt
 * and that entry's KeyIndex. Entries whose names match the two summary stream names become
 * SummaryInformationStream and DocumentSummaryStream objects, and the rest are kept as raw entries
 * with their decrypted bytes. SizedBlock reads a length-prefixed buffer, and UShortPair and
 * FlagSet unpack small fixed fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Bytescout.MSCompoundFile;

internal class WorkbookContainer : BlockChainStream
{ 
	#region Fields

	/// <summary>
	/// Set by LoadEntries from the entry whose name matches the summary-information name; until
	/// then it stays null and SummaryInformation returns null.
	/// </summary>
	private SummaryInformationStream globals = null;

	private DocumentSummaryStream infoDoc = null;

	/// <summary>
	/// Parallel with contents: both hold entries other than the two summary streams, are sized
	/// numOfSect - 2 when the first such entry is met, and are indexed by the entry's position in
	/// the table.
	/// </summary>
	private StreamEntry[] encrypt = null;

	private byte[][] contents = null;

	#endregion

	#region Constructor
	public WorkbookContainer(Stream stream, IAllocationTable table, uint fileOffset, uint length)
		:
		base(stream, table, fileOffset, length)
	{
	}

	/// <summary>
	/// Keeps the serialized, encrypted workbook bytes as the cached data, read from block 0.
	/// </summary>
	public WorkbookContainer(Bytescout.Spreadsheet.Workbook workbook)
	{
		cachedData = SerializeWorkbook(workbook);
		startBlock = 0;
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// cachedData must already hold the container bytes, and keyLength and salt must match the
	/// values used when writing. RC4 is symmetric, so each Rc4Cipher.Encrypt call here decrypts.
	/// </summary>
	public void LoadEntries(string password, uint keyLength, byte[] salt)
	{
		byte[] key = KeyDerivation.DeriveKey(2, keyLength, salt, password);

		byte[] header = new byte[8];
		// The first 8 bytes hold the table's absolute offset and its length, each as a uint. They
		// are decrypted on their own before the table can be found.
		Array.Copy(cachedData, header, 8);
		header = Rc4Cipher.Encrypt(key, header);

		uint tableOffset = BitConverter.ToUInt32(header, 0);
		uint tableLength = BitConverter.ToUInt32(header, 4);

		byte[] table = new byte[tableLength];
		Array.Copy(cachedData, (int)tableOffset, table, 0, (int)tableLength);
		table = Rc4Cipher.Encrypt(key, table);

		// The decrypted table starts with a uint entry count, and the entries follow back to back,
		// so position advances by each entry's EntrySize.
		uint numOfSect = BitConverter.ToUInt32(table, 0);
		StreamEntry[] entries = new StreamEntry[numOfSect];
		int position = 4;

		for (int it = 0; it < numOfSect; it++)
		{
			entries[it] = new StreamEntry(table, position);
			position += (int)entries[it].EntrySize;

			if (entries[it].Name == StringDecoder.Decode(XorHelper.XorString("KDArOSIrbXw954SJTmBPcg==", 57385), 57528))
			{
				byte[] item = new byte[entries[it].StreamSize];
				Array.Copy(cachedData, (int)entries[it].StreamOffset, item, 0, (int)entries[it].StreamSize);
				// Each body has its own key derived from the KeyIndex stored in its entry, so it
				// decrypts only with that index.
				key = KeyDerivation.DeriveKeyBytes(2, keyLength, salt, password, entries[it].KeyIndex);
				item = Rc4Cipher.Encrypt(key, item);
				globals = new SummaryInformationStream(item);
				continue;
			}

			if (entries[it].Name == StringDecoder.Decode(XorHelper.XorString("6ChgkSa0S0qbx4MJ8+dphA==", 57744), 58097))
			{
				byte[] item = new byte[entries[it].StreamSize];
				Array.Copy(cachedData, (int)entries[it].StreamOffset, item, 0, (int)entries[it].StreamSize);
				key = KeyDerivation.DeriveKeyBytes(2, keyLength, salt, password, entries[it].KeyIndex);
				item = Rc4Cipher.Encrypt(key, item);
				infoDoc = new DocumentSummaryStream(item);
				continue;
			}

			if (encrypt == null)
			{
				// Two slots are left out for the summary streams, which are kept in their own
				// fields.
				encrypt = new StreamEntry[numOfSect - 2];
				contents = new byte[numOfSect - 2][];
			}

			encrypt[it] = entries[it];

			byte[] content = new byte[entries[it].StreamSize];
			Array.Copy(cachedData, (int)entries[it].StreamOffset, content, 0, (int)entries[it].StreamSize);
			key = KeyDerivation.DeriveKeyBytes(2, keyLength, salt, password, entries[it].KeyIndex);
			contents[it] = Rc4Cipher.Encrypt(key, content);
		}
	}

	#endregion

	#region Public Properties

	public SummaryInformation SummaryInformation
	{
		get
		{
			if (globals != null)
				return globals.ReadSummaryInformation();
			else
				return null;
		}
	}

	public DocumentSummaryInformation DocumentSummary
	{
		get
		{
			if (infoDoc != null)
				return infoDoc.ReadSummary();
			else
				return null;
		}
	}


	public StreamEntry[] OtherEntries
	{
		get
		{
			if (encrypt != null)
				return encrypt;
			else
				return null;
		}
	}

	public byte[][] OtherStreams
	{
		get
		{
			if (contents != null)
				return contents;
			else
				return null;
		}
	}

	#endregion

	#region Static Methods

	/// <summary>
	/// Output layout is the encrypted header, the encrypted bodies in order, then the encrypted
	/// table. Key index 0 is used by whichever body comes first and again for the header and the
	/// table.
	/// </summary>
	public static byte[] SerializeWorkbook(Bytescout.Spreadsheet.Workbook workbook)
	{
		ByteWriter array = new ByteWriter();
		ByteWriter table = new ByteWriter();

		int numOfSect = 0;
		byte[] key;

		if (workbook.encryptedBlocks != null)
		{
			for (int it = 0; it < workbook.encryptedBlocks.Length; it++)
			{
				StreamEntry enc = workbook.extendedFormats[it];
				// Stores the running index in the entry so that LoadEntries derives the same key
				// for this block.
				enc.KeyIndex = (ushort)numOfSect;

				table.AddRange(workbook.extendedFormats[it].ToBytes());

				key = KeyDerivation.DeriveKeyBytes(2, workbook.EncryptionKeyLength, workbook.documentHash, workbook.Password, numOfSect);

				array.AddRange(Rc4Cipher.Encrypt(key, workbook.encryptedBlocks[it]));

				numOfSect++;
			}
		}

		byte[] item = SummaryInformationStream.BuildSummaryBytes(workbook.Properties);
		StreamEntry encItem = new StreamEntry(StringDecoder.Decode(XorHelper.XorString("KDArOSIrbXw954SJTmBPcg==", 57385), 57528));
		encItem.KeyIndex = (ushort)numOfSect;
		// The +8 accounts for the header inserted at the front at the end. Example: with no other
		// blocks and a 100-byte summary body, this entry records offset 8 and the next one records
		// 108.
		encItem.StreamOffset = (uint)(array.Length + 8);
		encItem.StreamSize = (uint)item.Length;

		table.AddRange(encItem.ToBytes());

		key = KeyDerivation.DeriveKeyBytes(2, workbook.EncryptionKeyLength, workbook.documentHash, workbook.Password, numOfSect);

		array.AddRange(Rc4Cipher.Encrypt(key, item));

		numOfSect++;

		DocumentSummaryInformation info = workbook.DocumentProperties;
		item = DocumentSummaryStream.SerializeDocumentSummary(info);
		encItem = new StreamEntry(StringDecoder.Decode(XorHelper.XorString("6ChgkSa0S0qbx4MJ8+dphA==", 57744), 58097));
		encItem.KeyIndex = (ushort)numOfSect;
		encItem.StreamOffset = (uint)(array.Length + 8);
		encItem.StreamSize = (uint)item.Length;

		table.AddRange(encItem.ToBytes());

		key = KeyDerivation.DeriveKeyBytes(2, workbook.EncryptionKeyLength, workbook.documentHash, workbook.Password, numOfSect);

		array.AddRange(Rc4Cipher.Encrypt(key, item));

		numOfSect++;

		ByteWriter ret = new ByteWriter();
		// The header holds the table's absolute offset (end of all bodies plus the header) and the
		// table length including the 4-byte count inserted next. Continuing the example with a
		// 60-byte document summary body, the table starts at 168.
		ret.AddRange(BitConverter.GetBytes((uint)(array.Length + 8)));
		ret.AddRange(BitConverter.GetBytes((uint)(table.Length + 4)));

		table.InsertRange(0, BitConverter.GetBytes((uint)numOfSect));

		key = KeyDerivation.DeriveKeyBytes(2, workbook.EncryptionKeyLength, workbook.documentHash, workbook.Password, 0);

		// The table and the header are encrypted in separate calls with key index 0, and
		// LoadEntries decrypts each from its own buffer.
		array.AddRange(Rc4Cipher.Encrypt(key, table.ToArray()));
		array.InsertRange(0, Rc4Cipher.Encrypt(key, ret.ToArray()));

		return array.ToArray();
	}
	#endregion
}

internal class SizedBlock : BlockChainStream
{
	#region Constructor
	public SizedBlock(Stream stream, IAllocationTable table, uint fileOffset, uint length)
		:
		base(stream, table, fileOffset, length)
	{
	}

	/// <summary>
	/// Wraps an existing buffer whose first 8 bytes hold the data length.
	/// </summary>
	public SizedBlock(byte[] buffer)
	{
		cachedData = buffer;
	}
	#endregion

	#region Public Properties

	public ulong DataLength
	{
		get
		{
			return BitConverter.ToUInt64(cachedData, 0);
		}
	}

	public byte[] Content
	{
		get
		{
			// Adds 16 - DataLength % 16 to the length: a DataLength of 20 gives 20 + 12 = 32, and
			// an exact 32 gives 32 + 16 = 48. Bytes are copied from offset 8, so the buffer must
			// hold 8 + length bytes.
			int length = (int)(DataLength + (16ul - DataLength % 16ul));
			byte[] ret = new byte[length];
			Buffer.BlockCopy(cachedData, 8, ret, 0, length);
			return ret;
		}
	}

	#endregion
}

/// <summary>
/// A fixed 16-byte record followed by the UTF-16 name and a 2-byte terminator. Layout: 0 stream
/// offset, 4 stream size, 8 key index, 10 name length in characters, 11 flags, 16 name.
/// </summary>
internal class StreamEntry
{
	private byte[] buffer;
	private int bufferOffset;
	private string nameUTF16; // stream name
	
	/// <summary>
	/// Reads and writes go straight into the given buffer at offset, so setters change the caller's
	/// table bytes. The name is decoded once, here.
	/// </summary>
	public StreamEntry(byte[] buffer, int offset)
	{
		this.buffer = buffer;
		bufferOffset = offset;
		ReadName();
	}

	public StreamEntry(string name)
	{
		// Sized as 16 header bytes plus the name plus a terminator, with NameLength held in a
		// single byte. Bit 0 of byte 11 is set so that IsActive is true.
		buffer = new byte[name.Length * 2 + 2 + 16];
		bufferOffset = 0;
		NameLength = (byte)name.Length;
		buffer[bufferOffset + 11] = 1;
		System.Text.Encoding.Unicode.GetBytes(name).CopyTo(buffer, bufferOffset + 16);
	}

	private void ReadName()
	{
		nameUTF16 = System.Text.Encoding.Unicode.GetString(buffer, bufferOffset + 16, NameLength * 2);
	}

	#region properties

	public uint StreamOffset
	{
		get
		{
			return BitConverter.ToUInt32(buffer, bufferOffset);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(buffer, bufferOffset);
		}
	}

	public uint StreamSize
	{
		get
		{
			return BitConverter.ToUInt32(buffer, bufferOffset + 4);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(buffer, bufferOffset + 4);
		}
	}

	public ushort KeyIndex
	{
		get
		{
			return BitConverter.ToUInt16(buffer, bufferOffset + 8);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(buffer, bufferOffset + 8);
		}
	}

	public byte NameLength
	{
		get
		{
			return buffer[bufferOffset + 10];
		}
		set
		{
			buffer[bufferOffset + 10] = value;
		}
	}

	public bool IsActive
	{
		get
		{
			return (buffer[bufferOffset + 11] & 1) == 1;
		}
	}

	/// <summary>
	/// Example: a 5-character name gives 10 + 2 + 16 = 28 bytes.
	/// </summary>
	public uint EntrySize
	{
		get
		{
			return (uint)((NameLength * 2) + 2 + 16);
		}
	}

	public string Name
	{
		get
		{
			return nameUTF16;
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Copies exactly EntrySize bytes from the record's offset, so the result does not share the
	/// table buffer.
	/// </summary>
	public byte[] ToBytes()
	{
		byte[] ret = new byte[EntrySize];
		Array.Copy(buffer, bufferOffset, ret, 0, (int)EntrySize);
		return ret;
	}

	#endregion
}

internal struct UShortPair
{
	public ushort Major;

	public ushort Minor;

	/// <summary>
	/// Major comes from the two bytes at index and Minor from the two bytes after them.
	/// </summary>
	public UShortPair(byte[] buffer, int index)
	{
		Major = BitConverter.ToUInt16(buffer, index);
		Minor = BitConverter.ToUInt16(buffer, index + 2);
	}

	public UShortPair(ushort major, ushort minor)
	{
		Major = major;
		Minor = minor;
	}
}

internal struct FlagSet
{
	public bool HasBit4;
	public bool HasBit8;
	public bool HasBit16;
	public bool HasBit32;
	/// <summary>
	/// Keeps only bits 0x4, 0x8, 0x10 and 0x20 and drops the rest, so FlagSet(0x3F).Bits returns
	/// 0x3C.
	/// </summary>
	public FlagSet(uint val)
	{
		HasBit4 = (val & 0x00000004) == 0x00000004 ? true : false;
		HasBit8 = (val & 0x00000008) == 0x00000008 ? true : false;
		HasBit16 = (val & 0x00000010) == 0x00000010 ? true : false;
		HasBit32 = (val & 0x00000020) == 0x00000020 ? true : false;
	}

	#region Properties
	public uint Bits
	{
		get
		{
			uint ret = 0;

			if (HasBit4 == true)
				ret = ret | 0x00000004;
			if (HasBit8 == true)
				ret = ret | 0x00000008;
			if (HasBit16 == true)
				ret = ret | 0x00000010;
			if (HasBit32 == true)
				ret = ret | 0x00000020;

			return ret;
		}
	}
	#endregion
}
