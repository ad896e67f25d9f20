/*
 * Reads and writes the binary record stream of a legacy spreadsheet workbook, working on one
 * cached byte buffer. Loading runs ReadWorkbookGlobals first. It fills the font, format and
 * shared-string tables and the sheet list, and logs every global record's type and start offset.
 * ReadWorksheet then runs for each sheet: it scans sheet settings, then reads rows and cells
 * through cell-block offsets, or by a linear scan when that fails. WriteWorkbook either splices
 * byte ranges of the original buffer around regenerated records, guided by that log, or emits a
 * complete new record set. It then appends each sheet's stream and patches its offset. Encrypted
 * files are decrypted in place while reading and re-encrypted as the last write step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Bytescout.MSCompoundFile;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Protection;
using Bytescout.Spreadsheet.Structures;

internal class BiffStream : BlockChainStream
{
	/// <summary>
	/// Read cursor into the cached buffer, in bytes; ReadRecord advances it by whole record sizes.
	/// </summary>
	private uint position;

	/// <summary>
	/// Byte length of the loaded buffer; seeking is checked against it, and non-encrypted reads
	/// past it return null.
	/// </summary>
	private int length;

	/// <summary>
	/// Collects the output bytes during WriteWorkbook; the record writers in this class append to
	/// it in the order they are called.
	/// </summary>
	internal RecordWriter recordWriter;

	private Encoding textEncoding = Encoding.Default;

	/// <summary>
	/// Version word taken from the first record's header on load. The value 1536 is the one treated
	/// as current: it sets workbook.Initialized and enables the typed records. The value 1280
	/// triggers the default palette load.
	/// </summary>
	private ushort biffVersion = 1536;

	/// <summary>
	/// Shared string table record captured on load; Continue records that follow it are queued onto
	/// it, and LabelSst cells look strings up in it by index.
	/// </summary>
	private CellTableRecord sharedStringTable;

	/// <summary>
	/// Filled in parallel with referenceIndexes, one entry per ExternSheet record, only when
	/// biffVersion is not 1536.
	/// </summary>
	private IndexList externalNameIndexes = new IndexList();

	/// <summary>
	/// Reference table entry numbers returned by InsertEntry, kept in the same order as
	/// externalNameIndexes.
	/// </summary>
	private IndexList referenceIndexes = new IndexList();

	internal ChartWriter2 chartWriter;

	/// <summary>
	/// Table of unique label strings built by WriteSharedStrings; each cell stores its position in
	/// it, and BuildStringRecords serializes it in that order.
	/// </summary>
	internal FormulaTable formulaTable;

	/// <summary>
	/// Font list read from the file or, for a new stream, seeded with five default fonts;
	/// ApplyFormat reads it and WritePalette writes it back.
	/// </summary>
	internal FontTable fontList;

	/// <summary>
	/// Extended format list; positions in it are the xf indexes stored in cells, rows and columns,
	/// so its order must be kept when writing.
	/// </summary>
	internal XfRecordTable formatList;

	internal RichTextEncoder richTextBuilder;

	/// <summary>
	/// Maps "sheet!row!column" keys to shared formula token bytes; filled while reading cells and
	/// used by ReadCell to rebuild each shared formula cell.
	/// </summary>
	private NameRegistry sharedFormulas;

	private bool isEncrypted;

	/// <summary>
	/// Chosen while reading the FilePass record; it selects the XOR or the RC4 path in ReadRecordAt
	/// and in the final write pass.
	/// </summary>
	private Bytescout.Spreadsheet.Protection.EncryptionType encryptionType;

	/// <summary>
	/// Random salt created by WriteEncryption and reused by WriteWorkbook's encryption pass, so
	/// WriteEncryption must run first.
	/// </summary>
	private byte[] encryptionSalt;

	private string password;

	/// <summary>
	/// Key block derived from the password for the XOR method; it is rebuilt before each XOR
	/// encryption pass.
	/// </summary>
	private byte[] xorKey;

	/// <summary>
	/// A full-buffer copy transformed by KeyDerivation.EncryptChunks. Each record's data range is
	/// copied from this copy into the target buffer, rather than transformed record by record.
	/// </summary>
	private byte[] decryptedData;

	public int StreamLength
	{
		get
		{
			return this.length;
		}
	}

	public int WrittenLength
	{
		get
		{
			return this.recordWriter.Length;
		}
	}

	public uint Position
	{
		get
		{
			return this.position;
		}
	}

	/// <summary>
	/// Creates a stream for a brand-new file: no buffer is cached and sharedFormulas stays null.
	/// WriteWorkbook therefore takes its from-scratch path and stores the output as the cached data
	/// at the end.
	/// </summary>
	public BiffStream()
	{
		this.recordWriter = new RecordWriter();
	}

	/// <summary>
	/// Opens the workbook stream through the compound-file block chain handled by the base class;
	/// the base fills cachedData, and this constructor takes its length.
	/// </summary>
	public BiffStream(Stream input, IAllocationTable allocationTable, uint firstBlock, uint size) : base(input, allocationTable, firstBlock, size)
	{
		this.textEncoding = Encoding.Default;
		this.biffVersion = 1536;
		this.externalNameIndexes = new IndexList();
		this.referenceIndexes = new IndexList();
		this.recordWriter = new RecordWriter();
		this.length = this.cachedData.Length;
		this.position = 0u;
		this.sharedFormulas = new NameRegistry();
	}

	/// <summary>
	/// Loads the whole input stream into memory from position zero, so all later reads work on the
	/// byte array and not on the stream.
	/// </summary>
	public BiffStream(Stream input)
	{
		this.textEncoding = Encoding.Default;
		this.biffVersion = 1536;
		this.externalNameIndexes = new IndexList();
		this.referenceIndexes = new IndexList();
		this.recordWriter = new RecordWriter();
		this.cachedData = new byte[input.Length];
		input.Position = 0L;
		input.Read(this.cachedData, 0, (int)input.Length);
		this.length = this.cachedData.Length;
		this.position = 0u;
		this.sharedFormulas = new NameRegistry();
	}

	/// <summary>
	/// Moves the cursor. With SeekOrigin.End the offset counts back from the end. For example,
	/// length 1000 and offset 200 gives position 800.
	/// </summary>
	public void SeekTo(uint offset, SeekOrigin origin)
	{
		switch (origin)
		{
		case SeekOrigin.Begin:
			this.position = offset;
			break;
		case SeekOrigin.Current:
			this.position += offset;
			break;
		case SeekOrigin.End:
			// If the offset exceeds the length, the difference is negative and the cast to uint
			// yields a very large value, so the range check below throws.
			this.position = (uint)(this.length - (int)offset);
			break;
		}
		if ((long)(ulong)this.position > length)
		{
			throw new IndexOutOfRangeException("Can not seek beyond the end of the stream.");
		}
	}

	/// <summary>
	/// Synchronized locks on this instance, so concurrent callers cannot interleave the read with
	/// the cursor update.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public BiffRecord2 ReadRecord()
	{
		BiffRecord2 record = this.ReadRecordAt((int)this.position);
		// A null record means it would run past the buffer end; the cursor is then left where it
		// was.
		if (record != null)
		{
			this.position += (uint)record.RecordSize;
		}
		return record;
	}

	/// <summary>
	/// Parses the record at an absolute offset without touching the cursor. When the file is
	/// encrypted, the record's data bytes are first decrypted in place in cachedData. The typed
	/// record is then built from the decrypted bytes.
	/// </summary>
	public BiffRecord2 ReadRecordAt(int offset)
	{
		BiffRecord2 record;
		if (this.isEncrypted)
		{
			// A plain header view is read first only to learn the type, data offset and size
			// before decryption.
			record = new BiffRecord2(this.cachedData, (uint)offset);
			RecordType type = record.Type;
			// The first four data bytes of a BoundSheet record hold the sheet's stream offset,
			// which is stored in clear, so decryption starts four bytes in.
			if (type == RecordType.BoundSheet)
			{
				if (this.encryptionType == EncryptionType.XOR)
				{
					// The XOR routine takes the stream position just past the record as its
					// rotation position, plus four for the skipped bytes. Write uses the same
					// positions, so the two passes line up.
					TextCipherTables.RotateUnxorBuffer(this.xorKey, this.cachedData, record.DataOffset + 4, record.DataSize - 4, (uint)(offset + record.RecordSize + 4));
				}
				else
				{
					Array.Copy(this.decryptedData, record.DataOffset + 4, this.cachedData, record.DataOffset + 4, record.DataSize - 4);
				}
			}
			else if (type != RecordType.InterfaceHdr && type != RecordType.Bof)
			{
				if (this.encryptionType == EncryptionType.XOR)
				{
					TextCipherTables.RotateUnxorBuffer(this.xorKey, this.cachedData, record.DataOffset, record.DataSize, (uint)(offset + record.RecordSize));
				}
				else
				{
					Array.Copy(this.decryptedData, record.DataOffset, this.cachedData, record.DataOffset, record.DataSize);
				}
			}
			record = BiffRecord2.Create(this.cachedData, (uint)offset);
			return record;
		}
		record = BiffRecord2.Create(this.cachedData, (uint)offset);
		// Only the plain path checks that the whole record lies inside the buffer; a truncated
		// last record ends the read loops by returning null.
		if (offset + record.RecordSize > this.length)
		{
			return null;
		}
		return record;
	}

	/// <summary>
	/// Loads globals first because ReadWorksheet needs the sheet list and stream offsets, the font
	/// and format tables and the shared strings that ReadWorkbookGlobals fills.
	/// </summary>
	internal Workbook LoadWorkbook(string password, Spreadsheet spreadsheet)
	{
		this.password = password;
		Workbook workbook = new Workbook(spreadsheet);
		workbook.Password = password;
		this.ReadWorkbookGlobals(workbook);
		for (int i = 0; i < workbook.Worksheets.Count; i++)
		{
			this.ReadWorksheet(workbook, workbook.Worksheets[i], i);
		}
		return workbook;
	}

	/// <summary>
	/// Reads the globals substream record by record up to its Eof. Each record's type and start are
	/// logged into sheetSettings, which WriteWorkbook later uses to copy unchanged spans. State
	/// shared across iterations: link from the latest ExternSheet, which Xct and Crn use, and
	/// inSharedStrings, which routes Continue records.
	/// </summary>
	private void ReadWorkbookGlobals(Workbook workbook)
	{
		this.SeekTo(0u, SeekOrigin.Begin);
		workbook.sheetSettings.Clear();
		BiffRecord2 record = this.ReadRecord();
		// The first record must parse as the header record type; anything else is rejected as an
		// invalid file.
		ChartDataRecord header = record as ChartDataRecord;
		if (header == null)
		{
			throw new DataFormatError(StringDecoder.Decode(XorHelper.XorString("", 62255), 63174));
		}
		// Strings are read as UTF-16 from here on, whatever the default set in the constructors.
		this.textEncoding = Encoding.Unicode;
		this.biffVersion = header.Index;
		workbook.Initialized = this.biffVersion == 1536;
		// For this version the colors come from the default palette table starting at entry 8.
		// WriteColorPalette compares against the same offset.
		if (this.biffVersion == 1280)
		{
			for (int i = 0; i < workbook.Colors.Length; i++)
			{
				workbook.Colors[i] = XLSPallette.DefaultPalette[i + 8];
			}
		}
		// A file whose header marks a single worksheet gets one sheet with a fixed decoded name.
		// No global records are read for it.
		if (header.Kind == FlagKind.Worksheet)
		{
			workbook.Worksheets.insertInList(new Worksheet(StringDecoder.Decode(XorHelper.XorString("", 62441), 62924), workbook));
			return;
		}
		if (header.Kind != FlagKind.WorkbookGlobals)
		{
			throw new DataFormatError(StringDecoder.Decode(XorHelper.XorString("", 62255), 63174));
		}
		bool inSharedStrings = false;
		// The header record itself is logged first, so index 0 of sheetSettings is always the
		// header. WriteWorkbook relies on this when it starts at index 1.
		workbook.sheetSettings.Add(new ExtensionPair((ushort)record.Type, record.RecordStart));
		this.fontList = new FontTable();
		this.formatList = new XfRecordTable();
		SheetLinkIndexes link = new SheetLinkIndexes();
		int externSheetCount = 0;
		while ((record = this.ReadRecord()) != null)
		{
			workbook.sheetSettings.Add(new ExtensionPair((ushort)record.Type, record.RecordStart));
			switch (record.Type)
			{
			// Normal exit: decompresses the queued string data, makes font 0 the default and
			// builds the rich-text encoder over the loaded fonts. The code after the loop runs
			// only when the buffer ends without an Eof.
			case RecordType.Eof:
				if (this.sharedStringTable != null)
				{
					this.sharedStringTable.Decompress();
				}
				workbook.DefaultFont = this.fontList[0];
				this.richTextBuilder = new RichTextEncoder(this.fontList);
				return;
			case RecordType.Protect:
				workbook.ProtectStructure = ((ToggleRecord)record).Code == 1;
				break;
			case RecordType.Password:
				workbook.ModificationPasswordHash = ((IndexRecord2)record).Index;
				break;
			case RecordType.ExternSheet:
				// For other versions each ExternSheet record is resolved into a sheet link and
				// appended to the reference table. The link is kept so later Xct and Crn records
				// attach to that sheet.
				if (this.biffVersion != 1536)
				{
					IndexTable table = (IndexTable)record;
					table.IsEnabled = false;
					externSheetCount++;
					link = workbook.externalSheets.ResolveReference(table.ReadChars(), workbook, null);
					int entry = workbook.referenceTable.InsertEntry(link);
					this.externalNameIndexes.Add(externSheetCount);
					this.referenceIndexes.Add(entry);
				}
				else
				{
					// For version 1536 one record holds the whole reference table.
					// activeSheetIndex ends as the last entry whose first offset points at a
					// self-reference entry.
					workbook.referenceTable = new IndexTable(record.GetData());
					for (ushort i = 0; i < workbook.referenceTable.EntryCount; i++)
					{
						if (workbook.externalSheets[workbook.referenceTable.GetFirstOffset(i)].Kind == OptionFlags.SelfReference)
						{
							workbook.activeSheetIndex = i;
						}
					}
				}
				break;
			case RecordType.Name:
			{
				DefinedNameRecord nameRecord = (DefinedNameRecord)record;
				nameRecord.IsEnabled = this.biffVersion == 1536;
				workbook.Names.AppendName(new DefinedName(nameRecord, workbook));
				break;
			}
			case RecordType.WindowProtect:
				workbook.ProtectWindows = ((ToggleRecord)record).Code == 1;
				break;
			case RecordType.DateMode:
				if (((FlagRecord2)record).IsSet)
				{
					workbook.isProtectedFromEdit = true;
				}
				break;
			case RecordType.ExternName:
			{
				// External names belong to the most recent external sheet entry, so they are
				// skipped when none has been read yet.
				if (workbook.externalSheets.Count <= 0)
				{
					break;
				}
				ObjectRecord externName = (ObjectRecord)record;
				externName.IsEnabled = this.biffVersion == 1536;
				externName.Kind = workbook.externalSheets[workbook.externalSheets.Count - 1].Kind;
				workbook.externalSheets[workbook.externalSheets.Count - 1].AddFormat(externName);
				break;
			}
			case RecordType.FilePass:
			{
				EncryptionInfo info = (EncryptionInfo)record;
				// A zero major version selects the XOR method. The password must match both the
				// stored checksum and the stored key word; otherwise a password is demanded.
				if (info.MajorVersion == 0)
				{
					if (TextCipherTables.ComputeChecksum(this.password) == info.Padding && TextCipherTables.ComputeKeyWord(this.password) == info.MinorVersion)
					{
						this.isEncrypted = true;
						this.encryptionType = EncryptionType.XOR;
						workbook.EncryptionType = EncryptionType.XOR;
						this.xorKey = TextCipherTables.BuildKeyBlock(this.password);
					}
					else
					{
						throw new SpreadsheetProtectionPasswordRequired();
					}
				}
				else
				{
					// An empty or wrong password is replaced by the library's default key text and
					// tried again. This opens files protected only with that default; a second
					// failure throws.
					if (this.password == null || this.password == "" || !KeyDerivation.VerifyCredentials(info, this.password))
					{
						this.password = KeyDerivation.DefaultKeyText;
						workbook.Password = this.password;
					}
					if (KeyDerivation.VerifyCredentials(info, this.password))
					{
						this.isEncrypted = true;
						// A major version above 1 reads the key length from the header and the
						// salt from the verifier. Otherwise the key length is fixed at 128 and the
						// salt comes from the record. Both paths precompute the transformed copy
						// of the whole buffer.
						if (info.EncryptionVersion.Major > 1)
						{
							this.encryptionType = EncryptionType.RC4;
							workbook.EncryptionType = EncryptionType.RC4;
							workbook.EncryptionKeyLength = (ushort)info.Header.BlockSize;
							workbook.documentHash = info.Verifier.SaltValue;
							this.decryptedData = KeyDerivation.EncryptChunks(info.EncryptionVersion.Major, info.Header.BlockSize, info.Verifier.SaltValue, this.password, this.cachedData);
						}
						else
						{
							this.encryptionType = EncryptionType.RC4Compatible;
							workbook.EncryptionType = EncryptionType.RC4Compatible;
							workbook.documentHash = info.Salt;
							this.decryptedData = KeyDerivation.EncryptChunks(info.EncryptionVersion.Major, 128u, info.Salt, this.password, this.cachedData);
						}
					}
					else
					{
						throw new SpreadsheetProtectionPasswordRequired();
					}
				}
				workbook.EncryptionType = this.encryptionType;
				break;
			}
			case RecordType.Font:
				this.fontList.AddFont(new SpreadsheetFont(record.GetData(), workbook.Initialized));
				break;
			case RecordType.Continue:
				// Continue records are attached to the string table only between the Sst and
				// ExtSst records; Continue records elsewhere in the globals are ignored here.
				if (inSharedStrings)
				{
					this.sharedStringTable.AddPendingUpdate((PlaceholderRecord)record);
				}
				break;
			case RecordType.Window1:
				workbook.windowSettings = ((SheetPropertiesRecord)record).ToSheetProperties();
				break;
			case RecordType.Xct:
			{
				if (workbook.externalSheets.Count <= 0)
				{
					break;
				}
				ListHeaderRecord crnCount = (ListHeaderRecord)record;
				if (this.biffVersion != 1536)
				{
					// A sheet index of -1 means the last ExternSheet did not resolve to a sheet,
					// so the count is dropped.
					if (link.SheetIndex > -1)
					{
						// A fresh record is built from the count and the link's first column
						// instead of storing the original record.
						workbook.externalSheets[link.SheetIndex].AddStyle(new ListHeaderRecord((short)crnCount.Size, (ushort)link.FirstColumn));
					}
				}
				else
				{
					workbook.externalSheets[workbook.externalSheets.Count - 1].AddStyle(crnCount);
				}
				break;
			}
			case RecordType.Crn:
			{
				if (workbook.externalSheets.Count <= 0)
				{
					break;
				}
				CellBlockRecord crn = (CellBlockRecord)record;
				if (this.biffVersion != 1536)
				{
					crn.IsEnabled = false;
					if (link.SheetIndex > -1)
					{
						workbook.externalSheets[link.SheetIndex].AddFragment(crn);
					}
				}
				else
				{
					workbook.externalSheets[workbook.externalSheets.Count - 1].AddFragment(crn);
				}
				break;
			}
			case RecordType.FileSharing:
			{
				TextRecord fileSharing = (TextRecord)record;
				if (fileSharing.IsCompressed)
				{
					workbook.ReadOnlyRecommended = true;
					workbook.ProtectionPasswordHash = fileSharing.CharCount;
				}
				break;
			}
			case RecordType.WriteAccess:
			{
				TitleRecord writeAccess = (TitleRecord)record;
				writeAccess.IsEnabled = this.biffVersion == 1536;
				workbook.spreadsheet.UserName = writeAccess.Title;
				break;
			}
			case RecordType.BoundSheet:
			{
				SheetInfo sheetInfo = (SheetInfo)record;
				sheetInfo.IsEnabled = this.biffVersion == 1536;
				// Only worksheets and charts become Worksheet objects; other sheet kinds are
				// logged in sheetSettings but get no entry.
				if (sheetInfo.Kind == SheetInfo.SheetKind.Worksheet || sheetInfo.Kind == SheetInfo.SheetKind.Chart)
				{
					workbook.Worksheets.insertInList(new Worksheet(sheetInfo, workbook));
				}
				break;
			}
			case RecordType.WriteProtect:
				workbook.ReadOnlyRecommended = true;
				workbook.ProtectionPasswordHash = 0;
				break;
			case RecordType.Country:
			{
				SizeRecord country = (SizeRecord)record;
				workbook.Locale = CellConversionHelper.ToCulture(country.Height);
				workbook.addInFunctionsLocaleId = country.Width;
				break;
			}
			case RecordType.Palette:
			{
				PaletteRecord palette = (PaletteRecord)record;
				// Entries past the workbook's color array are ignored. Fonts are recolored
				// afterwards because their colors are palette indexes resolved against the colors
				// just loaded.
				for (short i = 0; i < palette.EntryCount && i < workbook.Colors.Length; i++)
				{
					workbook.Colors[i] = palette.GetPaletteColor(i);
				}
				for (int j = 0; j < this.fontList.Count; j++)
				{
					this.fontList[j].SetFontColor(XLSPallette.ColorFromPalette(this.fontList[j].ColorIndex, workbook.Colors));
				}
				break;
			}
			case RecordType.Xf:
				this.formatList.AddRecord(new ExtendedFormatRecord(record.GetData(), this.biffVersion));
				break;
			case RecordType.MsoDrawingGroup:
				// The hasCustomColors flag is set whenever this record appears; WriteWorkbook uses
				// it to decide whether to regenerate drawings or copy the original bytes.
				workbook.hasCustomColors = true;
				break;
			case RecordType.Sst:
				this.sharedStringTable = (CellTableRecord)record;
				inSharedStrings = true;
				break;
			case RecordType.ExtSst:
				inSharedStrings = false;
				break;
			case RecordType.SupBook:
				workbook.externalSheets.Add((SheetRecord)record);
				break;
			case RecordType.Prot4Rev:
				workbook.HasModificationProtection = ((ToggleRecord)record).Code == 1;
				break;
			case RecordType.Prot4RevPass:
				workbook.ModificationKeyLength = ((IndexRecord2)record).Index;
				break;
			case RecordType.Format:
			{
				HeaderFooter format = (HeaderFooter)record;
				format.IsEnabled = this.biffVersion == 1536;
				workbook.objectTable.SetLocaleRecord(format);
				break;
			}
			case RecordType.NameComment:
				// The comment is applied to the most recently read name, so a Name record must
				// precede it.
				workbook.Names[workbook.Names.Count - 1].ApplyCommentRecord((StringRecord2)record);
				break;
			}
		}
		if (this.fontList.Count > 0)
		{
			workbook.DefaultFont = this.fontList[0];
		}
		// Reached only without an Eof; the format at index 15 becomes the workbook's first stored
		// format, which ApplyFormat returns for xf 15.
		workbook.formats.Create(this.formatList[15]);
	}

	/// <summary>
	/// Reads one sheet in two passes. The first pass walks every record from the sheet's start and
	/// applies settings, tracking nested chart substreams. The second pass reads rows and cells,
	/// through the cell-block offsets from the Index record when present. If that fails, or there
	/// are no offsets, it falls back to a linear scan.
	/// </summary>
	public void ReadWorksheet(Workbook workbook, Worksheet worksheet, int sheetIndex)
	{
		this.SeekTo(worksheet.sheetId, SeekOrigin.Begin);
		// Every sheet but the last ends where the next sheet's stream starts; the last sheet's end
		// is set from its final record below.
		if (sheetIndex < workbook.Worksheets.Count - 1)
		{
			worksheet.EndOffset = (int)workbook.Worksheets[sheetIndex + 1].sheetId;
		}
		ChartDataRecord header = this.ReadRecord() as ChartDataRecord;
		if (header == null)
		{
			throw new Exception("Invalid *.xls file.");
		}
		worksheet.recordOffsets.Add(new ExtensionPair((ushort)header.Type, header.RecordStart));
		ushort protectionFlag = 0;
		uint[] cellBlockOffsets = new uint[0];
		// The first pass uses its own offset and ReadRecordAt, so the shared cursor stays at the
		// header.
		int offset = header.RecordStart + header.RecordSize;
		int nestedDepth = 0;
		PictureRecord picture = null;
		RecordType previousType = RecordType.Bof;
		// Reset per sheet, so only this sheet's ExternSheet records are counted. referenceIndexes
		// is not reset and keeps growing across sheets.
		this.externalNameIndexes = new IndexList();
		int externSheetCount = 0;
		BiffRecord2 record;
		// The loop stops at the first passthrough record found at depth zero. Inside an embedded
		// chart, where depth is above zero, such records are handled by the switch, and an Eof
		// lowers the depth.
		while (!((record = this.ReadRecordAt(offset)) is PassthroughRecord) || nestedDepth != 0)
		{
			// An embedded chart opens a nested substream; depth above zero stops chart page
			// settings from overwriting the sheet's own.
			if (record.Type == RecordType.Bof && ((ChartDataRecord)record).Kind == FlagKind.Chart)
			{
				nestedDepth++;
			}
			worksheet.recordOffsets.Add(new ExtensionPair((ushort)record.Type, record.RecordStart));
			offset += record.RecordSize;
			switch (record.Type)
			{
			case RecordType.Eof:
				nestedDepth--;
				break;
			case RecordType.Protect:
				protectionFlag = ((ToggleRecord)record).Code;
				break;
			case RecordType.Password:
				worksheet.passwordHash = ((IndexRecord2)record).Index;
				break;
			case RecordType.Header:
				worksheet.PageSetup.Header = ((ExternalStringRecord)record).Value;
				break;
			case RecordType.Footer:
				worksheet.PageSetup.Footer = ((ExternalStringRecord)record).Value;
				break;
			case RecordType.ExternSheet:
			{
				if (this.biffVersion == 1536)
				{
					break;
				}
				IndexTable table = (IndexTable)record;
				table.IsEnabled = false;
				externSheetCount++;
				SheetLinkIndexes link = workbook.externalSheets.ResolveReference(table.ReadChars(), null, worksheet);
				int entry = workbook.referenceTable.InsertEntry(link);
				this.externalNameIndexes.Add(externSheetCount);
				this.referenceIndexes.Add(entry);
				break;
			}
			case RecordType.VerticalPageBreaks:
				worksheet.VPageBreaks.AppendRange(((PageBreaksRecord2)record).Breaks);
				break;
			case RecordType.HorizontalPageBreaks:
				worksheet.HPageBreaks.AppendRange(((PageBreaksRecord)record).Breaks);
				break;
			case RecordType.Note:
			{
				if (worksheet.noteAddresses == null)
				{
					worksheet.noteAddresses = new CellAddressList();
				}
				DocumentInfoRecord note = (DocumentInfoRecord)record;
				worksheet.noteAddresses.Add(new CellAddress(note.SheetIndex, note.FirstRow));
				break;
			}
			case RecordType.Selection:
			{
				SelectionRecord selection = (SelectionRecord)record;
				PaneSettings pane;
				switch (selection.Pane)
				{
				case PaneTypes.bottomRight:
					pane = worksheet.ViewOptions.GetPane(3);
					break;
				case PaneTypes.topRight:
					pane = worksheet.ViewOptions.GetPane(1);
					break;
				case PaneTypes.bottomLeft:
					pane = worksheet.ViewOptions.GetPane(2);
					break;
				default:
					pane = worksheet.ViewOptions.GetPane(0);
					break;
				}
				pane.ActivePane = selection.Pane;
				pane.SplitRow = selection.ActiveRow;
				pane.SplitColumn = selection.ActiveColumn;
				pane.Flags = (uint)selection.ActiveIndex;
				pane.Selection = selection.Ranges;
				break;
			}
			case RecordType.LeftMargin:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.LeftMargin = ((NumericRecord)record).Value;
				}
				break;
			case RecordType.RightMargin:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.RightMargin = ((NumericRecord)record).Value;
				}
				break;
			case RecordType.TopMargin:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.TopMargin = ((NumericRecord)record).Value;
				}
				break;
			case RecordType.BottomMargin:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.BottomMargin = ((NumericRecord)record).Value;
				}
				break;
			case RecordType.Continue:
				// A Continue record extends the record type that came before it. A
				// printer-settings blob grows by the Continue's data; picture data is appended to
				// the pending bitmap.
				switch (previousType)
				{
				case RecordType.Pls:
				{
					byte[] current = worksheet.PageSetup.Layout.Data;
					byte[] settings = new byte[current.Length + record.DataSize];
					Array.Copy(current, 0, settings, 0, current.Length);
					Array.Copy(record.ReadBytes(0, record.DataSize), 0, settings, current.Length, record.DataSize);
					worksheet.PageSetup.Layout = new PrinterSettingsBlob(settings, workbook.Initialized);
					break;
				}
				case RecordType.Bitmap:
					if (picture != null)
					{
						picture.Append((PlaceholderRecord)record);
					}
					break;
				}
				break;
			case RecordType.Pane:
			{
				PaneRecord paneRecord = (PaneRecord)record;
				worksheet.ViewOptions.ActivePane = paneRecord.ActivePane;
				worksheet.ViewOptions.SplitColumn = paneRecord.LeftColumn;
				worksheet.ViewOptions.SplitRow = paneRecord.TopRow;
				worksheet.ViewOptions.splitRowCount = paneRecord.SplitY;
				worksheet.ViewOptions.splitColumnCount = paneRecord.SplitX;
				break;
			}
			case RecordType.Pls:
			{
				if (nestedDepth != 0)
				{
					break;
				}
				TextRecord2 printerSettings = (TextRecord2)record;
				printerSettings.IsEnabled = this.biffVersion == 1536;
				worksheet.PageSetup.Layout = printerSettings.Text;
				break;
			}
			case RecordType.DefColWidth:
				// The stored width is scaled by 256.
				worksheet.columnWidthDefault = (record as IdRecord).Id * 256u;
				break;
			case RecordType.ColInfo:
			{
				RangeRecord columnInfo = (RangeRecord)record;
				// The value 256 in this field marks a record that sets sheet-wide defaults: the
				// format and font for that xf become the sheet's settings, and FirstColumn becomes
				// the default width.
				if (columnInfo.LastRow == 256)
				{
					ExtendedFormat format = null;
					SpreadsheetFont font = null;
					this.ApplyFormat(worksheet.parentWorkbook, ref format, ref font, columnInfo.LastColumn);
					worksheet.FormatSetting = format;
					worksheet.FontSetting = font;
					worksheet.DefaultColumnWidth = columnInfo.FirstColumn;
					break;
				}
				// Otherwise every column in the inclusive range gets the width, the flags and a
				// format resolved through ApplyFormat.
				for (int column = columnInfo.FirstRow; column <= columnInfo.LastRow; column++)
				{
					worksheet.Columns[column].RawWidth = columnInfo.FirstColumn;
					worksheet.Columns[column].ColumnFlags = columnInfo.XfIndex;
					this.ApplyFormat(worksheet.parentWorkbook, ref worksheet.Columns[column].ExtFormat, ref worksheet.Columns[column].FontFormat, columnInfo.LastColumn);
				}
				break;
			}
			case RecordType.HCenter:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.CenterHorizontally = ((BooleanRecord2)record).IsEnabled;
				}
				break;
			case RecordType.VCenter:
				if (nestedDepth == 0)
				{
					worksheet.PageSetup.CenterVertically = ((BooleanRecord2)record).IsEnabled;
				}
				break;
			case RecordType.StandardWidth:
				worksheet.columnWidthDefault = (record as RowInfoRecord).Index;
				break;
			case RecordType.Scl:
				worksheet.ViewOptions.Zoom = (record as ZoomRecord).Percent;
				break;
			case RecordType.Setup:
				if (nestedDepth == 0)
				{
					(record as PageSetupRecord).ApplyTo(worksheet.PageSetup);
				}
				break;
			case RecordType.MergedCells:
			{
				MergedCellRangeRecord merged = (MergedCellRangeRecord)record;
				for (ushort i = 0; i < merged.Count; i++)
				{
					worksheet.mergeRegions.Add(merged.GetRange(i));
				}
				break;
			}
			case RecordType.Bitmap:
				picture = (PictureRecord)record;
				break;
			case RecordType.CondFmt:
				if (worksheet.conditionalFormats == null)
				{
					worksheet.conditionalFormats = new KeyList();
				}
				worksheet.conditionalFormats.Add(new Worksheet2((MergedCellsRecord)record));
				break;
			case RecordType.DVal:
			{
				// A new validation holder replaces any earlier one, so Dv records read before this
				// record are dropped; Dv creates a holder only if none exists.
				worksheet.validations = new FormatSource();
				ExtendedFormatRecord2 validationHeader = (ExtendedFormatRecord2)record;
				worksheet.validations.Enabled = validationHeader.IsLocked;
				worksheet.validations.FirstValue = validationHeader.RowOffset;
				worksheet.validations.LastValue = validationHeader.ColumnOffset;
				break;
			}
			case RecordType.HLink:
				worksheet.Hyperlinks.Add(((HyperLinkRecord)record).ToHyperLink());
				break;
			case RecordType.Dv:
			{
				if (worksheet.validations == null)
				{
					worksheet.validations = new FormatSource();
				}
				ValidationRecord validation = (ValidationRecord)record;
				if (validation.CellRangeCount > 0)
				{
					worksheet.validations.Add(validation.ReadValidation(workbook));
				}
				break;
			}
			case RecordType.Dimensions:
			{
				VersionedRecord dimensions = (VersionedRecord)record;
				dimensions.IsEnabled = this.biffVersion == 1536;
				worksheet.dimensionFlags = dimensions.Flags;
				break;
			}
			case RecordType.Row:
				// After the first Row record, and when an Index record has supplied cell-block
				// offsets, the scan jumps to the last listed block and skips the cell records in
				// between. If that target is out of range or not a DbCell, the scan continues
				// where it was. Encrypted streams are not skipped, so every record gets decrypted.
				if (!this.isEncrypted && cellBlockOffsets.Length > 0)
				{
					int rowOffset = offset;
					offset = (int)cellBlockOffsets[cellBlockOffsets.Length - 1];
					if (offset > this.cachedData.Length || this.ReadRecordAt(offset).Type != RecordType.DbCell)
					{
						offset = rowOffset;
					}
				}
				break;
			case RecordType.Index:
			{
				IndexListRecord index = (IndexListRecord)record;
				index.IsEnabled = this.biffVersion == 1536;
				worksheet.firstIndexedRow = (int)index.FirstIndex;
				// The stored last index is exclusive, so one is subtracted. For example, a first
				// of 0 and a stored last of 100 gives rows 0 to 99.
				worksheet.lastIndexedRow = (int)index.LastIndex - 1;
				cellBlockOffsets = index.Indexes;
				break;
			}
			case RecordType.DefaultRowHeight:
				worksheet.defaultRowHeight = (record as LengthRecord).Length;
				break;
			case RecordType.Window2:
			{
				ExtendedRecord2 window = (ExtendedRecord2)record;
				window.IsEnabled = this.biffVersion == 1536;
				worksheet.ViewOptions.flags = window.Version;
				// Version 1536 stores the grid line color as a palette index; other versions store
				// the color directly.
				if (this.biffVersion == 1536)
				{
					worksheet.ViewOptions.GridLineColor = XLSPallette.ColorFromIndex(window.Height, true);
				}
				else
				{
					worksheet.ViewOptions.GridLineColor = window.Foreground;
				}
				worksheet.ViewOptions.NormalZoom = window.ScaleX;
				worksheet.ViewOptions.Zoom = window.ScaleY;
				break;
			}
			case RecordType.Format:
			{
				HeaderFooter format = (HeaderFooter)record;
				format.IsEnabled = this.biffVersion == 1536;
				workbook.objectTable.SetLocaleRecord(format);
				break;
			}
			case RecordType.HLinkTooltip:
				// A tooltip must follow the hyperlink it belongs to; one with no hyperlink before
				// it makes the file invalid.
				if (worksheet.Hyperlinks.Count < 1)
				{
					throw new DataFormatError();
				}
				worksheet.Hyperlinks[worksheet.Hyperlinks.Count - 1].ScreenTip = ((HyperlinkRecord)record).Address;
				break;
			case RecordType.SheetProtection:
			{
				SheetProtection sheetProtection = (SheetProtection)record;
				// Only records whose reserved value is 2 carry sheet protection options; others
				// are logged but ignored.
				if (sheetProtection.Reserved == 2)
				{
					worksheet.protectionOptions = sheetProtection.Protection;
				}
				break;
			}
			case RecordType.RangeProtection:
			{
				MergedCells protectedRange = (MergedCells)record;
				if (protectedRange.Header != 2)
				{
					break;
				}
				if (worksheet.protectedRanges == null)
				{
					worksheet.protectedRanges = new EntryList();
				}
				RecordHeader extension = protectedRange.Extension;
				if (extension != null)
				{
					worksheet.protectedRanges.Add(new CryptoParameters(protectedRange.Ranges, extension.Text, extension.Index));
				}
				break;
			}
			}
			// Continue records never become the previous type, so a chain of them keeps extending
			// the same owner record.
			if (record.Type != RecordType.Continue)
			{
				previousType = record.Type;
			}
		}
		if (picture != null)
		{
			worksheet.BackgroundPicture = picture.Image as Bitmap;
		}
		// Both passes have already decrypted the buffer in place, so decryption is switched off
		// for the rest of the method and restored at the end. Decrypting a second time would
		// corrupt the bytes.
		bool wasEncrypted = this.isEncrypted;
		this.isEncrypted = false;
		worksheet.recordOffsets.Add(new ExtensionPair((ushort)record.Type, record.RecordStart));
		if (workbook.Worksheets.Count - 1 == sheetIndex && record.Type == RecordType.Eof)
		{
			// For the last sheet the end offset is set to five bytes past the final record's
			// start.
			worksheet.EndOffset = record.RecordStart + 4 + 1;
		}
		// Used only to scale load progress for this sheet.
		int indexedRowCount = worksheet.lastIndexedRow - worksheet.firstIndexedRow;
		this.SeekTo(worksheet.sheetId, SeekOrigin.Begin);
		record = this.ReadRecord();
		if (cellBlockOffsets.Length > 0)
		{
			try
			{
				int lastRow = 0;
				for (int block = 0; block < cellBlockOffsets.Length; block++)
				{
					// Each DbCell entry gives, through ContentLength, the offset of its first Row
					// record. Row records are read one after another until a record of another
					// type appears.
					OffsetTable cellBlock = (OffsetTable)this.ReadRecordAt((int)cellBlockOffsets[block]);
					offset = cellBlock.ContentLength;
					while (true)
					{
						BiffRecord2 rowRecord = this.ReadRecordAt(offset);
						offset += rowRecord.RecordSize;
						ExtendedFormatRecord3 row = rowRecord as ExtendedFormatRecord3;
						if (row == null)
						{
							break;
						}
						this.ReadRow(worksheet, row);
					}
					if (cellBlock.Offsets.Length <= 0)
					{
						continue;
					}
					// Cell records start at the block's first listed offset and run until the next
					// DbCell-type record or a passthrough record, which ends the sheet.
					offset = (int)cellBlock.Offsets[0];
					while (true)
					{
						BiffRecord2 cellRecord = this.ReadRecordAt(offset);
						offset += cellRecord.RecordSize;
						if (cellRecord is OffsetTable)
						{
							break;
						}
						if (cellRecord is PassthroughRecord)
						{
							if (sheetIndex == workbook.Worksheets.Count - 1)
							{
								worksheet.EndOffset = cellRecord.RecordStart + 4;
							}
							break;
						}
						RangeAddressRecord rangeAddress = cellRecord as RangeAddressRecord;
						if (rangeAddress != null)
						{
							if (worksheet.rowFormats == null)
							{
								worksheet.rowFormats = new StyleTable();
							}
							// Keyed as "row!column" from the record's own fields.
							worksheet.rowFormats.Add(rangeAddress.FirstRow.ToString() + "!" + rangeAddress.FirstColumn.ToString(), rangeAddress);
							continue;
						}
						ChartFrameRecord chartFrame = cellRecord as ChartFrameRecord;
						if (chartFrame != null)
						{
							if (worksheet.columnFormats == null)
							{
								worksheet.columnFormats = new ValueTable();
							}
							worksheet.columnFormats.Add(chartFrame.SeriesIndex.ToString() + "!" + chartFrame.MarkerSize.ToString(), chartFrame);
							continue;
						}
						WordTripleRecord cell = cellRecord as WordTripleRecord;
						if (cell == null)
						{
							continue;
						}
						if (cell.Type == RecordType.Formula && ((FormulaRecord)cell).IsShared)
						{
							// A shared formula cell stores the anchor row and column of its shared
							// body at token offset 2. The body follows this cell only the first
							// time the anchor appears, so it is read and skipped once per key.
							ReferenceIndexPtg reference = (ReferenceIndexPtg)BiffRecord.Create(((FormulaRecord)cell).Tokens, 2);
							string key = GetSharedFormulaKey(worksheet, reference.FirstValue, reference.SecondValue);
							if (!this.sharedFormulas.ContainsKey(key))
							{
								// If the next record is not the expected type, the null
								// dereference throws. The catch below then switches to the linear
								// scan.
								NoteRecord sharedFormula = this.ReadRecordAt(offset) as NoteRecord;
								this.sharedFormulas.Add(key, sharedFormula.Payload);
								offset += sharedFormula.RecordSize;
							}
						}
						this.ReadCell(worksheet, cell);
						// Progress is reported when the row changes and the previous row is a
						// multiple of rowLimit. For example, sheet index 1 of 2 at row 50 of 100
						// indexed rows reports (0.5 + 1) / 2 * 100 = 75.
						if (workbook.spreadsheet.LoadProgress != null && lastRow % workbook.spreadsheet.rowLimit == 0 && lastRow != cell.FirstWord)
						{
							workbook.spreadsheet.LoadProgress((cell.FirstWord / (double)indexedRowCount + sheetIndex) / workbook.Worksheets.Count * 100.0);
						}
						lastRow = cell.FirstWord;
					}
				}
			}
			catch (Exception)
			{
				// Any failure in the indexed read empties the offsets, so the linear scan below
				// rereads the whole sheet. Cells already read are overwritten by the same values.
				cellBlockOffsets = new uint[0];
			}
		}
		if (cellBlockOffsets.Length == 0)
		{
			this.SeekTo(worksheet.sheetId, SeekOrigin.Begin);
			record = this.ReadRecord();
			// Linear fallback: the header record is read first and skipped, and every later record
			// is dispatched until a passthrough record ends the sheet.
			while (!(record is PassthroughRecord))
			{
				record = this.ReadRecord();
				switch (record.Type)
				{
				case RecordType.ColWidth:
				{
					PrefixedByteRecord widths = (PrefixedByteRecord)record;
					for (int column = widths.FirstByte; column <= widths.SecondByte; column++)
					{
						worksheet.Columns[column].RawWidth = widths.ValueWord;
					}
					break;
				}
				case RecordType.ColInfo:
				{
					RangeRecord columnInfo = (RangeRecord)record;
					for (int column = columnInfo.FirstRow; column <= columnInfo.LastRow; column++)
					{
						worksheet.Columns[column].RawWidth = columnInfo.FirstColumn;
						worksheet.Columns[column].ColumnFlags = columnInfo.XfIndex;
						this.ApplyFormat(worksheet.parentWorkbook, ref worksheet.Columns[column].ExtFormat, ref worksheet.Columns[column].FontFormat, columnInfo.LastColumn);
					}
					break;
				}
				case RecordType.Row:
					this.ReadRow(worksheet, record as ExtendedFormatRecord3);
					break;
				default:
				{
					WordTripleRecord cell = record as WordTripleRecord;
					if (cell == null)
					{
						break;
					}
					if (cell.Type == RecordType.Formula && ((FormulaRecord)cell).IsShared)
					{
						ReferenceIndexPtg reference = (ReferenceIndexPtg)BiffRecord.Create(((FormulaRecord)cell).Tokens, 2);
						string key = GetSharedFormulaKey(worksheet, reference.FirstValue, reference.SecondValue);
						if (!this.sharedFormulas.ContainsKey(key))
						{
							// On the first use of a shared anchor, the next record is consumed as
							// the shared formula body.
							record = this.ReadRecord();
							NoteRecord sharedFormula = record as NoteRecord;
							if (sharedFormula != null)
							{
								this.sharedFormulas.Add(key, sharedFormula.Payload);
							}
						}
					}
					this.ReadCell(worksheet, cell);
					break;
				}
				}
			}
			if (sheetIndex == workbook.Worksheets.Count - 1)
			{
				worksheet.EndOffset = record.RecordStart + 4;
			}
		}
		worksheet.protectionFlag = protectionFlag;
		this.isEncrypted = wasEncrypted;
	}

	/// <summary>
	/// The row number comes from the FontIndex field, height and flags from the next two fields. A
	/// row format is applied only when bit 128 of the flags is set, taking its xf index from the
	/// Rotation field.
	/// </summary>
	private void ReadRow(Worksheet worksheet, ExtendedFormatRecord3 row)
	{
		worksheet.Rows[row.FontIndex].heightTwips = row.ColorIndex;
		worksheet.Rows[row.FontIndex].flags = row.BorderStyle;
		if ((row.BorderStyle & 128) == 128)
		{
			this.ApplyFormat(worksheet.parentWorkbook, ref worksheet.Rows[row.FontIndex].rowFormat, ref worksheet.Rows[row.FontIndex].rowFont, row.Rotation);
		}
	}

	/// <summary>
	/// Builds the shared formula key. For example, a sheet named Data with anchor row 3 and column
	/// 0 gives "Data!3!0"; including the name keeps keys of different sheets apart in the shared
	/// registry.
	/// </summary>
	private static string GetSharedFormulaKey(Worksheet worksheet, uint row, uint column)
	{
		return worksheet.Name + "!" + row.ToString() + "!" + column.ToString();
	}

	/// <summary>
	/// Fills the worksheet cell at the record's row and column. The record's xf index is resolved
	/// into a format and font first; the record type then sets the value and kind. Multi-cell
	/// record types write a run of cells instead.
	/// </summary>
	internal void ReadCell(Worksheet worksheet, WordTripleRecord cellRecord)
	{
		Cell cell = worksheet.Cell(cellRecord.FirstWord, cellRecord.SecondWord);
		cell.styleIndex = cellRecord.ThirdWord;
		this.ApplyFormat(worksheet.parentWorkbook, ref cell.extFormat, ref cell.cellFont, cellRecord.ThirdWord);
		switch (cellRecord.Type)
		{
		case RecordType.LabelBiff2:
		{
			OutlineRowRecord label = (OutlineRowRecord)cellRecord;
			cell.cellKind = CellType.LABEL;
			cell.stringValue = label.Title;
			cell.extFormat = new ExtendedFormat(cell.extFormat, label.TypeCode, label.ShapeIndex);
			break;
		}
		case RecordType.Formula:
		{
			FormulaRecord formula = (FormulaRecord)cellRecord;
			formula.TextEncoding = this.textEncoding;
			// Cached formula results become a value type code: 3 for no result (empty string), 5
			// for a number, 2 for an error, 1 for a boolean and 0 for text.
			object result = formula.Result;
			if (result == null)
			{
				cell.stringValue = string.Empty;
				cell.valueTypeCode = 3;
			}
			else if (result is double)
			{
				cell.NumericValue = (double)result;
				cell.valueTypeCode = 5;
			}
			else if (result is FORMULAERROR)
			{
				cell.errorCode = (byte)result;
				cell.NumericValue = (byte)result;
				cell.stringValue = ErrorText.GetText((byte)result);
				cell.valueTypeCode = 2;
			}
			else if (result is bool)
			{
				cell.NumericValue = ((bool)result) ? 1.0 : 0.0;
				cell.stringValue = result.ToString();
				cell.valueTypeCode = 1;
			}
			else if (result is string)
			{
				cell.stringValue = (string)result;
				cell.valueTypeCode = 0;
			}
			if (formula.IsShared)
			{
				// Shared cells rebuild their tokens from the shared body stored under the anchor
				// key. Relative references are shifted to this cell's row and column, so the body
				// must have been registered before the cell is read.
				ReferenceIndexPtg reference = (ReferenceIndexPtg)BiffRecord.Create(formula.Tokens, 2);
				uint firstValue = reference.FirstValue;
				uint secondValue = reference.SecondValue;
				cell.formulaBytes = FormulaCompiler.OffsetRelativeRefs(this.sharedFormulas[GetSharedFormulaKey(worksheet, firstValue, secondValue)], formula.FirstWord, formula.SecondWord);
			}
			else
			{
				cell.formulaBytes = formula.Tokens;
			}
			cell.cellKind = CellType.FORMULA;
			cell.reservedFlags = formula.OptionFlags;
			break;
		}
		case RecordType.RString:
		{
			cell.cellKind = CellType.LABEL;
			StringRecord3 richString = (StringRecord3)cellRecord;
			richString.IsEnabled = worksheet.parentWorkbook.Initialized;
			cell.stringValue = richString.Text;
			cell.htmlText = this.richTextBuilder.InsertTags(richString.Text, richString.FormatRuns, cell.cellFont);
			break;
		}
		case RecordType.MulRk:
		{
			RangeTableRecord mulRk = (RangeTableRecord)cellRecord;
			// The inclusive column range runs from the record's first column to TrailingCount, and
			// each column gets its own xf index and number.
			for (ushort column = cellRecord.SecondWord; column <= mulRk.TrailingCount; column++)
			{
				cell = worksheet.Cell(cellRecord.FirstWord, column);
				cell.cellKind = CellType.RK;
				cell.styleIndex = mulRk.GetEntryIndex(column);
				this.ApplyFormat(worksheet.parentWorkbook, ref cell.extFormat, ref cell.cellFont, cell.styleIndex);
				cell.NumericValue = mulRk.GetEntryValue(column);
			}
			break;
		}
		case RecordType.MulBlank:
		{
			IndexTableRecord mulBlank = (IndexTableRecord)cellRecord;
			// Same inclusive column walk as MulRk, giving blank cells that carry only their own
			// formats.
			for (ushort column = cellRecord.SecondWord; column <= mulBlank.LastEntry; column++)
			{
				cell = worksheet.Cell(cellRecord.FirstWord, column);
				cell.cellKind = CellType.BLANK;
				cell.styleIndex = mulBlank.GetEntry(column);
				this.ApplyFormat(worksheet.parentWorkbook, ref cell.extFormat, ref cell.cellFont, cell.styleIndex);
			}
			break;
		}
		case RecordType.Number:
			cell.cellKind = CellType.NUMBER;
			cell.NumericValue = ((NumberRecord)cellRecord).Value;
			break;
		case RecordType.Label:
		{
			cell.cellKind = CellType.LABEL;
			FontRecord label = (FontRecord)cellRecord;
			label.IsEnabled = worksheet.parentWorkbook.Initialized;
			cell.stringValue = label.Name;
			break;
		}
		case RecordType.LabelSst:
		{
			cell.cellKind = CellType.LABEL;
			// The record's index selects an entry of the shared string table. A null entry leaves
			// the string value unset, and rich runs become tagged text built with the cell's font.
			StringRecord text = this.sharedStringTable.GetRowAt(((SheetReferenceRecord)cellRecord).SheetIndex);
			if (text != null)
			{
				cell.stringValue = text.Text;
				if (text.HasRichRuns)
				{
					cell.htmlText = this.richTextBuilder.InsertTags(text.Text, text.Runs, cell.cellFont);
				}
			}
			break;
		}
		case RecordType.Rk:
			cell.cellKind = CellType.RK;
			cell.NumericValue = ((RkValueRecord)cellRecord).Number;
			break;
		case RecordType.Blank:
			cell.cellKind = CellType.BLANK;
			break;
		case RecordType.BoolErr:
		{
			OptionsRecord boolErr = (OptionsRecord)cellRecord;
			// A zero second option means a boolean, with 1 read as true. Any other value stores
			// the first option as an error code with its text.
			if (boolErr.Option2 == 0)
			{
				cell.Value = boolErr.Option1 == 1;
			}
			else
			{
				cell.errorCode = boolErr.Option1;
				cell.NumericValue = cell.errorCode;
				cell.stringValue = ErrorText.GetText(cell.errorCode);
				cell.cellKind = CellType.BOOLERR;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Turns an xf index into an interned format and font. Index 15 maps to the workbook's first
	/// stored format. Other indexes create a format from the loaded list, and nothing is set when
	/// no list has been loaded.
	/// </summary>
	private void ApplyFormat(Workbook workbook, ref ExtendedFormat format, ref SpreadsheetFont font, ushort xfIndex)
	{
		if (xfIndex != 15)
		{
			if (this.formatList == null)
			{
				return;
			}
			format = workbook.formats.Create(this.formatList[xfIndex]);
		}
		else
		{
			format = workbook.formats[0];
		}
		// Font indexes 0 to 4 address the list directly and higher ones shift down by one. For
		// example, stored index 5 reads list entry 4 and stored index 7 reads entry 6.
		if (format.FontIndex <= 4)
		{
			font = workbook.fonts.InternFont(this.fontList[format.FontIndex]);
		}
		else
		{
			font = workbook.fonts.InternFont(this.fontList[format.FontIndex - 1]);
		}
	}

	/// <summary>
	/// Copies the cached bytes from start up to end, end excluded, into the output unchanged;
	/// callers pass record start offsets taken from the logged record list.
	/// </summary>
	private void AppendCachedRange(int start, int end)
	{
		byte[] chunk = new byte[end - start];
		Array.Copy(this.cachedData, start, chunk, 0, chunk.Length);
		this.recordWriter.Append(chunk);
	}

	/// <summary>
	/// Serializes the workbook into recordWriter. A loaded buffer with a logged globals record list
	/// takes the splice path; otherwise every globals record is generated from scratch. Both paths
	/// then write sheet headers, the country record, external references, names, drawings and
	/// shared strings. Each sheet stream follows, with its offset patched into its header.
	/// Encryption and padding come last.
	/// </summary>
	public void WriteWorkbook(Workbook workbook)
	{
		for (int sheetIndex = 0; sheetIndex < workbook.Worksheets.Count; sheetIndex++)
		{
			ChartCollection charts = workbook.Worksheets[sheetIndex].Charts;
			if (charts == null)
			{
				continue;
			}
			for (int chartIndex = 0; chartIndex < workbook.Worksheets[sheetIndex].Charts.Count; chartIndex++)
			{
				new ChartBiffWriter(workbook.Worksheets[sheetIndex].Charts[chartIndex]);
			}
		}
		// The extra sheet is added only when no sheet of that name exists, so saving again does
		// not add a second one. Its first fifteen rows in column 0 get a fixed text in bold red.
		if (workbook.Worksheets.ByName(StringDecoder.Decode(XorHelper.XorString("", 62485), 63670)) == null)
		{
			Worksheet noticeSheet = workbook.Worksheets.Add(StringDecoder.Decode(XorHelper.XorString("", 62485), 63670));
			for (int row = 0; row < 15; row++)
			{
				noticeSheet.Cell(row, 0).Value = string.Concat(StringDecoder.Decode(XorHelper.XorString("", 63038), 61161), ContentGenerator.NoticeText);
				noticeSheet.Cell(row, 0).Font = new Font(StringDecoder.Decode(XorHelper.XorString("", 57510), 61368), 12f, FontStyle.Bold);
				noticeSheet.Cell(row, 0).FontColor = Color.Red;
			}
		}
		int sheetCount = workbook.Worksheets.Count;
		PaletteContext palette = new PaletteContext(workbook.Colors);
		this.recordWriter.Clear();
		uint stringCount = 0u;
		ByteWriter stringRecords = new ByteWriter();
		int recordIndex = 0;
		int copyStart;
		PairList records = workbook.sheetSettings;
		if (this.cachedData != null && records.Count > 0)
		{
			// Splice path: the writer's Position is set to twice the first sheet's stream offset
			// before a new header is written, and log entry 1 is the first record after the
			// original header.
			this.recordWriter.Position = (int)workbook.Worksheets[0].sheetId * 2;
			this.recordWriter.WriteFileHeader(FlagKind.WorkbookGlobals);
			recordIndex++;
			if (workbook.ReadOnlyRecommended && workbook.ProtectionPasswordHash != 0)
			{
				this.WriteFileSharing();
			}
			if (this.isEncrypted)
			{
				this.WriteEncryption(this.password, workbook);
			}
			// Code 47 is the record that WriteEncryption emits, so original copies of it are
			// skipped rather than duplicated; 134 is skipped the same way.
			while (records[recordIndex].Key == 134 || records[recordIndex].Key == 47)
			{
				recordIndex++;
			}
			copyStart = records[recordIndex].Value;
			// For a read-only recommendation, bytes are copied up to the first record with code
			// 92, 91 or 66, and fresh records with codes 92 and 91 are written there.
			if (workbook.ReadOnlyRecommended)
			{
				while (records[recordIndex].Key != 92 && records[recordIndex].Key != 91 && records[recordIndex].Key != 66)
				{
					recordIndex++;
				}
				this.AppendCachedRange(copyStart, records[recordIndex].Value);
				this.WriteWriteAccess(workbook);
				this.WriteUserLock(workbook);
				while (records[recordIndex].Key == 134 || records[recordIndex].Key == 47)
				{
					recordIndex++;
				}
				copyStart = records[recordIndex].Value;
			}
			// Original bytes are copied up to the first protection, window or font record. New
			// protection records are written only when a modification password hash is set.
			while (records[recordIndex].Key != 25 && records[recordIndex].Key != 18 && records[recordIndex].Key != 19 && records[recordIndex].Key != 61 && records[recordIndex].Key != 49)
			{
				recordIndex++;
			}
			this.AppendCachedRange(copyStart, records[recordIndex].Value);
			if (workbook.ModificationPasswordHash != 0)
			{
				this.WriteProtection(workbook);
			}
			while (records[recordIndex].Key != 61 && records[recordIndex].Key != 49)
			{
				recordIndex++;
			}
			// An existing window record is rebuilt from its cached bytes, with ZoomLevel taken
			// from WindowWidth, and the records after it are copied up to the first font record.
			if (records[recordIndex].Key == 61)
			{
				SheetPropertiesRecord windowRecord = new SheetPropertiesRecord(this.cachedData, (uint)records[recordIndex].Value);
				windowRecord.ZoomLevel = workbook.WindowWidth;
				this.recordWriter.Append(windowRecord.GetData());
				recordIndex++;
				copyStart = records[recordIndex].Value;
				while (records[recordIndex].Key != 49)
				{
					recordIndex++;
				}
				this.AppendCachedRange(copyStart, records[recordIndex].Value);
			}
			// Everything from the font records up to the style record is regenerated.
			// PrepareFormatIndexes must run first so the font and format lists it extends are
			// complete when written.
			this.PrepareFormatIndexes(workbook, palette);
			stringCount = this.WriteSharedStrings(workbook);
			this.WritePalette(palette);
			this.WriteDefinedNames(workbook.objectTable);
			this.WriteExtendedFormats();
			// Code 659 is what WriteStyleRecord emits. Original bytes are copied from there until
			// a code 146, 352 or 133 record, and the palette is rewritten in place of any original
			// 146 record.
			while (records[recordIndex].Key != 659)
			{
				recordIndex++;
			}
			copyStart = records[recordIndex].Value;
			while (records[recordIndex].Key != 146 && records[recordIndex].Key != 352 && records[recordIndex].Key != 133)
			{
				recordIndex++;
			}
			this.AppendCachedRange(copyStart, records[recordIndex].Value);
			this.WriteColorPalette(workbook.Colors);
			if (records[recordIndex].Key == 146)
			{
				recordIndex++;
			}
			if (records[recordIndex].Key == 352)
			{
				copyStart = records[recordIndex].Value;
				recordIndex++;
				this.AppendCachedRange(copyStart, records[recordIndex].Value);
			}
			// Shared string bytes are built now, while stringCount is known, but appended to the
			// output only after drawings.
			stringRecords = this.BuildStringRecords(stringCount, this.recordWriter.Length);
		}
		else
		{
			// From-scratch path: formats are indexed before the header so every xf index exists
			// when the tables are written below.
			this.PrepareFormatIndexes(workbook, palette);
			this.recordWriter.WriteFileHeader(FlagKind.WorkbookGlobals);
			if (workbook.ReadOnlyRecommended && workbook.ProtectionPasswordHash != 0)
			{
				this.WriteFileSharing();
			}
			if (this.isEncrypted)
			{
				this.WriteEncryption(this.password, workbook);
			}
			this.WriteInterfaceHeader();
			this.WriteWriteAccess(workbook);
			if (workbook.ReadOnlyRecommended)
			{
				this.WriteUserLock(workbook);
			}
			this.WriteWindowSettings();
			this.WriteTabSettings();
			this.WriteSheetCount(workbook.Worksheets.Count);
			this.WriteProtection(workbook);
			this.WriteWorksheetMetadata(workbook);
			this.WriteBackup();
			this.WriteHideObjects();
			this.WriteDateMode(workbook.isProtectedFromEdit);
			this.WritePrecision(true);
			this.WriteRefreshAll(false);
			this.WriteBookBool();
			stringCount = this.WriteSharedStrings(workbook);
			this.WritePalette(palette);
			this.WriteDefinedNames(workbook.objectTable);
			this.WriteExtendedFormats();
			this.WriteFormatCount();
			this.WriteColorPalette(workbook.Colors);
			this.WriteUsesElfs();
			stringRecords = this.BuildStringRecords(stringCount, this.recordWriter.Length);
		}
		for (int i = 0; i < sheetCount; i++)
		{
			// The stream offset field sits four bytes into each sheet header. Its position is
			// remembered so it can be patched once the sheet's stream position is known.
			workbook.Worksheets[i].boundSheetOffset = this.recordWriter.Length + 4;
			this.WriteSheetHeader(workbook.Worksheets[i], 0);
		}
		// On the splice path, original records after the sheet headers are copied up to the first
		// record this method regenerates next. If an Eof (code 10) comes first, nothing is copied
		// and the index returns to the first record after the headers.
		if (recordIndex != 0)
		{
			while (records[recordIndex].Key == 133)
			{
				recordIndex++;
			}
			int firstAfterSheets = recordIndex;
			while (records[recordIndex].Key != 140 && records[recordIndex].Key != 430 && records[recordIndex].Key != 24 && records[recordIndex].Key != 449 && records[recordIndex].Key != 235 && records[recordIndex].Key != 252 && records[recordIndex].Key != 10)
			{
				recordIndex++;
			}
			if (records[firstAfterSheets - 1].Key == 133 && recordIndex - firstAfterSheets > 0 && records[recordIndex].Key != 10)
			{
				this.AppendCachedRange(records[firstAfterSheets].Value, records[recordIndex].Value);
			}
			else if (records[recordIndex].Key == 10)
			{
				recordIndex = firstAfterSheets;
			}
		}
		this.WriteCodePage(workbook.addInFunctionsLocaleId, CellConversionHelper.GetLanguageCode(workbook.Locale));
		if (workbook.referenceTable != null)
		{
			for (int i = 0; i < workbook.externalSheets.Count; i++)
			{
				this.recordWriter.Append(workbook.externalSheets[i].ToBytes());
			}
			this.recordWriter.Append(workbook.referenceTable.GetData());
		}
		if (workbook.Names != null)
		{
			for (int i = 0; i < workbook.Names.Count; i++)
			{
				this.recordWriter.Append(workbook.Names[i].ToBiffRecord());
				if (workbook.Names[i].Comment != null && workbook.Names[i].Comment.Length > 0)
				{
					this.recordWriter.Append(workbook.Names[i].SerializeNameComment());
				}
			}
		}
		if (recordIndex != 0)
		{
			// Records just regenerated above (sheet headers, country, external references and
			// names) are skipped in the original list.
			while (records[recordIndex].Key == 133 || records[recordIndex].Key == 140 || records[recordIndex].Key == 430 || records[recordIndex].Key == 23 || records[recordIndex].Key == 35 || records[recordIndex].Key == 89 || records[recordIndex].Key == 90 || records[recordIndex].Key == 24 || records[recordIndex].Key == 2196)
			{
				recordIndex++;
			}
			copyStart = records[recordIndex].Value;
			// The copy runs up to the original code 252 record. When none exists, it runs to the
			// last logged record and recordIndex is set to 0, which turns off the later splice
			// steps.
			while (records[recordIndex].Key != 252 && recordIndex < records.Count - 1)
			{
				recordIndex++;
			}
			if (recordIndex < records.Count - 1)
			{
				this.AppendCachedRange(copyStart, records[recordIndex].Value);
			}
			else
			{
				this.AppendCachedRange(copyStart, records[records.Count - 1].Value);
				recordIndex = 0;
			}
		}
		// Drawings are generated only when no original drawing bytes were carried over, either on
		// the from-scratch path or when no drawing group record was read, and only if some sheet
		// has pictures or charts.
		if (recordIndex == 0 || !workbook.hasCustomColors)
		{
			bool hasPictures = false;
			bool hasCharts = false;
			for (int i = 0; i < workbook.Worksheets.Count; i++)
			{
				if (workbook.Worksheets[i].Pictures != null && workbook.Worksheets[i].Pictures.Count > 0)
				{
					hasPictures = true;
				}
				if (workbook.Worksheets[i].Charts != null && workbook.Worksheets[i].Charts.Count > 0)
				{
					hasCharts = true;
				}
			}
			if (hasPictures || hasCharts)
			{
				this.chartWriter = new ChartWriter2(workbook);
				this.WriteDrawings(this.chartWriter);
			}
		}
		this.recordWriter.Append(stringRecords.ToArray());
		if (recordIndex != 0)
		{
			// Original records after the code 255 record are copied through to the Eof, code 10.
			// At each run of 2172/2173 records the copy start moves past the run, so the run and
			// the bytes gathered before it are left out.
			while (recordIndex < records.Count && records[recordIndex].Key != 255)
			{
				recordIndex++;
			}
			if (recordIndex < records.Count)
			{
				copyStart = records[recordIndex + 1].Value;
				while (records[recordIndex].Key != 10)
				{
					if (records[recordIndex].Key == 2172)
					{
						byte[] chunk = new byte[records[recordIndex].Value - copyStart];
						Array.Copy(this.cachedData, copyStart, chunk, 0, chunk.Length);
						while (records[recordIndex].Key == 2172 || records[recordIndex].Key == 2173)
						{
							recordIndex++;
						}
						copyStart = records[recordIndex].Value;
					}
					else
					{
						recordIndex++;
					}
				}
				this.AppendCachedRange(copyStart, records[recordIndex].Value);
			}
		}
		this.recordWriter.WriteVersionRecord();
		for (int i = 0; i < sheetCount; i++)
		{
			// Now that the sheet's position is known, it is written into the placeholder offset
			// field of that sheet's header.
			this.recordWriter.WriteAt(BitConverter.GetBytes((uint)this.recordWriter.Length), workbook.Worksheets[i].boundSheetOffset);
			this.recordWriter.Append(new WorksheetBiffWriter(workbook.Worksheets[i], (uint)this.recordWriter.Length, this.cachedData, this).ToArray());
		}
		// Encryption runs last, after every offset has been patched, because the patched bytes
		// could not be changed once transformed. The record walk mirrors ReadRecordAt: Bof,
		// InterfaceHdr and FilePass stay clear, BoundSheet keeps its first four bytes, and
		// everything else is replaced.
		if (this.isEncrypted)
		{
			byte[] data = this.recordWriter.ToArray();
			switch (workbook.EncryptionType)
			{
			case EncryptionType.RC4:
				// The same salt that WriteEncryption stored in the FilePass record is used, so a
				// reader deriving keys from that record gets matching data.
				this.decryptedData = KeyDerivation.EncryptChunks(2, workbook.EncryptionKeyLength, this.encryptionSalt, this.password, data);
				break;
			case EncryptionType.RC4Compatible:
				this.decryptedData = KeyDerivation.EncryptChunks(1, 128u, this.encryptionSalt, this.password, data);
				break;
			case EncryptionType.XOR:
				this.xorKey = TextCipherTables.BuildKeyBlock(this.password);
				break;
			}
			uint offset = 0u;
			uint dataLength = (uint)data.Length;
			while (offset < dataLength)
			{
				BiffRecord2 record = BiffRecord2.Create(data, offset);
				offset += (uint)record.RecordSize;
				switch (record.Type)
				{
				case RecordType.BoundSheet:
					if (workbook.EncryptionType == EncryptionType.XOR)
					{
						TextCipherTables.RotateXorBuffer(this.xorKey, data, record.DataOffset + 4, record.DataSize - 4, offset + 4u);
						break;
					}
					Array.Copy(this.decryptedData, record.DataOffset + 4, data, record.DataOffset + 4, record.DataSize - 4);
					break;
				case RecordType.FilePass:
				case RecordType.InterfaceHdr:
				case RecordType.Bof:
					break;
				default:
					if (workbook.EncryptionType == EncryptionType.XOR)
					{
						TextCipherTables.RotateXorBuffer(this.xorKey, data, record.DataOffset, record.DataSize, offset);
					}
					else
					{
						Array.Copy(this.decryptedData, record.DataOffset, data, record.DataOffset, record.DataSize);
					}
					break;
				}
			}
			this.recordWriter.Clear();
			this.recordWriter.Append(data);
		}
		// Short output is zero-padded to 4096 bytes. For example, 3000 written bytes get 1096 zero
		// bytes appended.
		if (this.recordWriter.Length < 4096)
		{
			this.recordWriter.Append(new byte[4096 - this.recordWriter.Length]);
		}
		// A stream created without a buffer caches its own output, so it can later be read back or
		// written again as a loaded file.
		if (this.cachedData == null)
		{
			this.SetCachedData(this.recordWriter.ToArray());
		}
	}

	/// <summary>
	/// Makes sure every font and format in use has a list entry, and stores the resulting xf index
	/// on each sheet, column, row and cell. A stream without loaded tables is first seeded with
	/// five copies of the default font, fifteen style entries and one cell entry at index 15.
	/// </summary>
	private void PrepareFormatIndexes(Workbook workbook, PaletteContext palette)
	{
		if (this.fontList == null)
		{
			this.fontList = new FontTable();
			for (int i = 0; i < 5; i++)
			{
				this.fontList.AddFont(workbook.DefaultFont);
			}
		}
		if (this.formatList == null)
		{
			this.formatList = new XfRecordTable();
			ExtendedFormatRecord styleRecord = new ExtendedFormatRecord(ModifierFlags.Style);
			for (int i = 0; i <= 14; i++)
			{
				this.formatList.AddRecord(styleRecord);
			}
			this.formatList.AddRecord(new ExtendedFormatRecord(ModifierFlags.None));
		}
		for (int sheetIndex = 0; sheetIndex < workbook.Worksheets.Count; sheetIndex++)
		{
			Worksheet worksheet = workbook.Worksheets[sheetIndex];
			if (worksheet.FontSetting != null && worksheet.FormatSetting != null)
			{
				worksheet.sheetXfIndex = this.GetXfIndex(worksheet.FontSetting, worksheet.FormatSetting, palette);
			}
			for (int columnIndex = 0; columnIndex < worksheet.Columns.columnList.Count; columnIndex++)
			{
				Column column = worksheet.Columns[columnIndex];
				column.XfIndex = this.GetXfIndex(column.FontFormat, column.ExtFormat, palette);
			}
			// A minimum row of -1 marks a sheet with no used cells; only its sheet and column
			// formats are indexed.
			if (worksheet.UsedRangeRowMin <= -1)
			{
				continue;
			}
			for (int rowIndex = worksheet.UsedRangeRowMin; rowIndex <= worksheet.UsedRangeRowMax; rowIndex++)
			{
				Row row = worksheet.Rows[rowIndex];
				row.xfIndex = this.GetXfIndex(row.rowFont, row.rowFormat, palette);
				// A row whose ColumnMin is -1 has no cells and is skipped; otherwise every
				// non-null cell in its range gets an xf index.
				for (int columnIndex = worksheet.Rows[rowIndex].ColumnMin; columnIndex > -1 && columnIndex <= worksheet.Rows[rowIndex].ColumnMax; columnIndex++)
				{
					Cell cell = worksheet.Rows[rowIndex][columnIndex];
					if (cell != null)
					{
						cell.styleIndex = this.GetXfIndex(cell.cellFont, cell.extFormat, palette);
					}
				}
			}
		}
	}

	/// <summary>
	/// The font is looked up first because the format entry refers to the font by its list index.
	/// </summary>
	private ushort GetXfIndex(SpreadsheetFont font, ExtendedFormat format, PaletteContext palette)
	{
		ushort fontIndex = this.fontList.GetFontIndex(font);
		return (ushort)this.formatList.GetOrAddIndex(format, fontIndex, palette);
	}

	/// <summary>
	/// Writes five fixed-size records in a row: each has a 2-byte type, a length of 2 and a 2-byte
	/// value. In order they carry window protection, structure protection, the password hash, the
	/// revision protection flag and its stored value.
	/// </summary>
	internal void WriteProtection(Workbook workbook)
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.WindowProtect).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (workbook.ProtectWindows)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.Protect).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (workbook.ProtectStructure)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.Password).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes(workbook.ModificationPasswordHash).CopyTo(record, 4);
		this.recordWriter.Append(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.Prot4Rev).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (workbook.HasModificationProtection)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.Prot4RevPass).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes(workbook.ModificationKeyLength).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Splits the drawing container into records of at most 8224 data bytes. The first record takes
	/// code 235 and each later part code 60.
	/// </summary>
	internal void WriteDrawings(ChartWriter2 writer)
	{
		ByteWriter buffer = new ByteWriter();
		buffer.AddRange(writer.BuildDrawingContainer());
		if (buffer.Length <= 8224)
		{
			buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
			buffer.InsertRange(0, BitConverter.GetBytes((ushort)235));
		}
		else
		{
			// For example, 20000 bytes give two full chunks and a last chunk of 20000 - 16448 =
			// 3552 bytes. An exact multiple of 8224 ends with an empty last record.
			int chunkCount = (int)Math.Floor(buffer.Length / 8224.0);
			int lastChunkSize = buffer.Length - chunkCount * 8224;
			// Headers are inserted from the back, so the earlier positions, multiples of 8224 in
			// the unmodified buffer, stay valid. At each position the size is inserted first and
			// the code is then inserted in front of it.
			buffer.InsertRange(chunkCount * 8224, BitConverter.GetBytes((ushort)lastChunkSize));
			buffer.InsertRange(chunkCount * 8224, BitConverter.GetBytes((ushort)60));
			for (int chunk = chunkCount - 1; chunk >= 0; chunk--)
			{
				buffer.InsertRange(8224 * chunk, BitConverter.GetBytes((ushort)8224));
				if (chunk > 0)
				{
					buffer.InsertRange(8224 * chunk, BitConverter.GetBytes((ushort)60));
				}
				else
				{
					buffer.InsertRange(8224 * chunk, BitConverter.GetBytes((ushort)235));
				}
			}
		}
		this.recordWriter.Append(buffer.ToArray());
	}

	/// <summary>
	/// Collects every non-empty label cell into the unique string table, with rich runs when the
	/// cell has tagged text, and stores each cell's table position. The returned count includes
	/// duplicates, while the table holds each distinct entry once. Nothing is written to the output
	/// here.
	/// </summary>
	internal uint WriteSharedStrings(Workbook workbook)
	{
		new NameComparer();
		this.formulaTable = new FormulaTable();
		this.richTextBuilder = new RichTextEncoder(this.fontList);
		uint count = 0u;
		for (int sheetIndex = 0; sheetIndex < workbook.Worksheets.Count; sheetIndex++)
		{
			Worksheet worksheet = workbook.Worksheets[sheetIndex];
			if (worksheet.UsedRangeRowMin <= -1)
			{
				continue;
			}
			for (int rowIndex = worksheet.UsedRangeRowMin; rowIndex <= worksheet.UsedRangeRowMax; rowIndex++)
			{
				for (int columnIndex = worksheet.Rows[rowIndex].ColumnMin; columnIndex > -1 && columnIndex <= worksheet.Rows[rowIndex].ColumnMax; columnIndex++)
				{
					Cell cell = worksheet.Cell(rowIndex, columnIndex);
					if (cell.Value == null || cell.cellKind != CellType.LABEL)
					{
						continue;
					}
					// Text over 32767 characters throws only when the option to fail on format
					// limits is on; otherwise it is kept.
					if (workbook.spreadsheet.Options.ThrowExceptionsOnFormatIncompatibilities && cell.stringValue.Length > 32767L)
					{
						throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(ErrorMessages.TextTooLong, 32767u));
					}
					count++;
					NameValue entry;
					if (cell.htmlText != null && cell.htmlText != "")
					{
						byte[] runs = this.richTextBuilder.EncodeMarkup(cell.htmlText, cell.cellFont);
						entry = new NameValue(cell.stringValue, runs);
					}
					else
					{
						entry = new NameValue(cell.stringValue);
					}
					cell.unassignedIndex = this.formulaTable.GetOrAdd(entry);
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Serializes the string table into one string record, split across continuation records,
	/// followed by an index record. Every record is kept to 8228 bytes, a 4-byte header plus 8224
	/// data bytes. sstLength and extSstLength count the bytes in the record currently being filled,
	/// header included, so each size field is patched afterwards at that record's start.
	/// </summary>
	internal ByteWriter BuildStringRecords(uint totalCount, int streamOffset)
	{
		if (this.formulaTable.Count > 0)
		{
			ByteWriter sst = new ByteWriter();
			sst.AddRange(BitConverter.GetBytes((ushort)252));
			sst.AddRange(BitConverter.GetBytes((ushort)0));
			sst.AddRange(BitConverter.GetBytes(totalCount));
			sst.AddRange(BitConverter.GetBytes((uint)this.formulaTable.Count));
			ByteWriter extSst = new ByteWriter();
			extSst.AddRange(BitConverter.GetBytes((ushort)255));
			extSst.AddRange(BitConverter.GetBytes((ushort)0));
			// One index entry is written for every eight strings.
			extSst.AddRange(BitConverter.GetBytes((ushort)8));
			int sstLength = sst.Length;
			int extSstLength = extSst.Length;
			byte[] sizeBytes = new byte[2];
			for (int i = 0; i < this.formulaTable.Count; i++)
			{
				// Each index entry holds the absolute position of the string in the output, its
				// offset within the current record, and a zero word. When the entry would not fit,
				// the index record is closed and a code 60 continuation is opened.
				if (Math.IEEERemainder(i, 8.0) == 0.0)
				{
					if (extSstLength + 8 > 8228)
					{
						BitConverter.GetBytes((ushort)(extSstLength - 4)).CopyTo(sizeBytes, 0);
						extSst[extSst.Length - extSstLength + 2] = sizeBytes[0];
						extSst[extSst.Length - extSstLength + 3] = sizeBytes[1];
						extSst.AddRange(BitConverter.GetBytes((ushort)60));
						extSst.AddRange(BitConverter.GetBytes((ushort)0));
						extSstLength = 4;
					}
					extSst.AddRange(BitConverter.GetBytes((uint)(streamOffset + sst.Length)));
					extSst.AddRange(BitConverter.GetBytes((ushort)sstLength));
					extSst.AddRange(BitConverter.GetBytes((ushort)0));
					extSstLength += 8;
				}
				byte[] entry = StringCodec.EncodeRichString(this.formulaTable[i]);
				// A string that would overflow the record is split. A continuation starts with one
				// flag byte, 1 for Unicode and 0 otherwise, so its running length starts at 5.
				if (sstLength + entry.Length > 8228)
				{
					bool hasRuns = this.formulaTable[i].Value != null && this.formulaTable[i].Value.Length > 0;
					int minimumSpace = hasRuns ? 5 : 3;
					int copied = 0;
					int remaining = entry.Length;
					while (sstLength + remaining > 8228)
					{
						int space = 8228 - sstLength;
						// On the first split, if fewer than 3 bytes, or 5 with rich runs, are
						// left, the record is closed and the string starts whole in a fresh
						// continuation without a flag byte. minimumSpace is then zeroed so later
						// splits always fill the record.
						if (space < minimumSpace)
						{
							BitConverter.GetBytes((ushort)(sstLength - 4)).CopyTo(sizeBytes, 0);
							sst[sst.Length - sstLength + 2] = sizeBytes[0];
							sst[sst.Length - sstLength + 3] = sizeBytes[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							sstLength = 4;
						}
						else if (hasRuns && remaining - space <= this.formulaTable[i].Value.Length)
						{
							byte[] part = new byte[space];
							Array.Copy(entry, copied, part, 0, space);
							sst.AddRange(part);
							remaining -= space;
							copied += space;
							BitConverter.GetBytes((ushort)8224).CopyTo(sizeBytes, 0);
							sst[sst.Length - 8228 + 2] = sizeBytes[0];
							sst[sst.Length - 8228 + 3] = sizeBytes[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							if (this.formulaTable[i].IsUnicode)
							{
								sst.Add(1);
							}
							else
							{
								sst.Add(0);
							}
							sstLength = 5;
						}
						else
						{
							// Otherwise one byte may be held back. On a first split the number of
							// bytes placed is always odd, on later splits always even. For
							// example, a running length of 8000 on the first split holds back one
							// byte and places 227 bytes.
							int padding = 1;
							if ((Math.IEEERemainder(sstLength, 2.0) == 0.0 && copied != 0) || (Math.IEEERemainder(sstLength, 2.0) != 0.0 && copied == 0))
							{
								padding = 0;
							}
							byte[] part = new byte[space - padding];
							Array.Copy(entry, copied, part, 0, space - padding);
							sst.AddRange(part);
							remaining -= space - padding;
							copied += space - padding;
							BitConverter.GetBytes((ushort)(8228 - padding - 4)).CopyTo(sizeBytes, 0);
							sst[sst.Length - (8228 - padding) + 2] = sizeBytes[0];
							sst[sst.Length - (8228 - padding) + 3] = sizeBytes[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							if (this.formulaTable[i].IsUnicode)
							{
								sst.Add(1);
							}
							else
							{
								sst.Add(0);
							}
							sstLength = 5;
						}
						minimumSpace = 0;
					}
					byte[] tail = new byte[remaining];
					Array.Copy(entry, copied, tail, 0, remaining);
					sst.AddRange(tail);
					sstLength += remaining;
				}
				else
				{
					sst.AddRange(entry);
					sstLength += entry.Length;
				}
			}
			// Size fields of the last string record and the last index record are patched once all
			// entries are placed.
			BitConverter.GetBytes((ushort)(sstLength - 4)).CopyTo(sizeBytes, 0);
			sst[sst.Length - sstLength + 2] = sizeBytes[0];
			sst[sst.Length - sstLength + 3] = sizeBytes[1];
			BitConverter.GetBytes((ushort)(extSstLength - 4)).CopyTo(sizeBytes, 0);
			extSst[extSst.Length - extSstLength + 2] = sizeBytes[0];
			extSst[extSst.Length - extSstLength + 3] = sizeBytes[1];
			ByteWriter result = new ByteWriter();
			result.AddRange(sst.ToArray());
			result.AddRange(extSst.ToArray());
			return result;
		}
		return new ByteWriter();
	}

	/// <summary>
	/// Writes three records in one 16-byte block: an InterfaceHdr with the value 1200, a code 193
	/// record with a zero value, and an empty code 226 record.
	/// </summary>
	private void WriteInterfaceHeader()
	{
		byte[] record = new byte[16];
		BitConverter.GetBytes((ushort)RecordType.InterfaceHdr).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)1200).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)193).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 12);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes an empty WriteProtect record; ReadWorkbookGlobals sets ReadOnlyRecommended with a
	/// zero hash when it meets this record.
	/// </summary>
	internal void WriteFileSharing()
	{
		byte[] record = new byte[4];
		BitConverter.GetBytes((ushort)RecordType.WriteProtect).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes a code 92 record with exactly 112 data bytes. The encoded user name, or a fixed
	/// decoded default, is truncated or zero-padded. For example, a 20-byte encoded name gets 92
	/// zero bytes.
	/// </summary>
	internal void WriteWriteAccess(Workbook workbook)
	{
		ByteWriter buffer = new ByteWriter();
		buffer.AddRange(BitConverter.GetBytes((ushort)92));
		buffer.AddRange(BitConverter.GetBytes((ushort)112));
		string userName = workbook.spreadsheet.UserName;
		byte[] nameBytes;
		if (userName != null && workbook.spreadsheet.UserName != "")
		{
			nameBytes = StringCodec.EncodeLongUnicodeString(workbook.spreadsheet.UserName);
		}
		else
		{
			nameBytes = StringCodec.EncodeLongUnicodeString(StringDecoder.Decode(XorHelper.XorString("", 60182), 63341));
		}
		if (nameBytes.Length > 112)
		{
			byte[] truncated = new byte[112];
			Array.Copy(nameBytes, 0, truncated, 0, 112);
			buffer.AddRange(truncated);
		}
		else
		{
			buffer.AddRange(nameBytes);
		}
		for (int i = nameBytes.Length; i < 112; i++)
		{
			buffer.Add(0);
		}
		this.recordWriter.Append(buffer.ToArray());
	}

	/// <summary>
	/// Writes a code 91 record whose data starts with 1. With a password hash it adds the hash and
	/// the encoded user name cut to 54 bytes; without one it adds two zero words, giving 6 data
	/// bytes. The length is inserted once the data size is known.
	/// </summary>
	internal void WriteUserLock(Workbook workbook)
	{
		ByteWriter buffer = new ByteWriter();
		buffer.AddRange(BitConverter.GetBytes((ushort)1));
		if (workbook.ProtectionPasswordHash != 0)
		{
			buffer.AddRange(BitConverter.GetBytes(workbook.ProtectionPasswordHash));
			string userName = workbook.spreadsheet.UserName;
			byte[] nameBytes;
			if (userName != null && workbook.spreadsheet.UserName != "")
			{
				nameBytes = StringCodec.EncodeLongString(workbook.spreadsheet.UserName);
			}
			else
			{
				nameBytes = StringCodec.EncodeLongString(StringDecoder.Decode(XorHelper.XorString("", 60143), 63316));
			}
			if (nameBytes.Length > 54)
			{
				byte[] truncated = new byte[54];
				Array.Copy(nameBytes, 0, truncated, 0, 54);
				buffer.AddRange(truncated);
			}
			else
			{
				buffer.AddRange(nameBytes);
			}
		}
		else
		{
			buffer.AddRange(BitConverter.GetBytes((ushort)0));
			buffer.AddRange(BitConverter.GetBytes((ushort)0));
		}
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)91));
		this.recordWriter.Append(buffer.ToArray());
	}

	/// <summary>
	/// Writes the FilePass record, code 47, for the workbook's method. For the two RC4 methods a
	/// new random salt and verifier are created. The salt is kept for WriteWorkbook's encryption
	/// pass and copied to documentHash. The XOR method writes the key word and checksum computed
	/// from the password.
	/// </summary>
	internal void WriteEncryption(string password, Workbook workbook)
	{
		ByteWriter buffer = new ByteWriter();
		switch (workbook.EncryptionType)
		{
		case EncryptionType.RC4:
		{
			buffer.AddRange(BitConverter.GetBytes((ushort)1));
			buffer.AddRange(BitConverter.GetBytes((ushort)2));
			buffer.AddRange(BitConverter.GetBytes((ushort)2));
			buffer.AddRange(BitConverter.GetBytes(4u));
			AgileKeyData keyData;
			// The key length decides which of two provider names goes into the header: up to 56
			// bits picks the first one.
			if (workbook.EncryptionKeyLength <= 56)
			{
				keyData = new AgileKeyData(StringDecoder.Decode(XorHelper.XorString("", 62456), 57804));
			}
			else
			{
				keyData = new AgileKeyData(StringDecoder.Decode(XorHelper.XorString("", 61151), 60586));
			}
			keyData.Header = new FlagSet(4u);
			keyData.CipherAlgorithm = AlgorithmID.RC4;
			keyData.HashAlgorithm = HashAlgorithmID.SHA1;
			keyData.BlockSize = workbook.EncryptionKeyLength;
			keyData.Version = SheetKind.Standard;
			buffer.AddRange(BitConverter.GetBytes((uint)keyData.Data.Length));
			buffer.AddRange(keyData.Data);
			this.encryptionSalt = KeyDerivation.CreateRandomBytes();
			byte[] key = KeyDerivation.DeriveKey(2, workbook.EncryptionKeyLength, this.encryptionSalt, password);
			byte[] verifier = KeyDerivation.CreateRandomBytes();
			// The verifier and its hash are both passed through the same RC4 cipher keyed from the
			// salted password; the RC4 method hashes with SHA-1, the compatible method with MD5.
			byte[] verifierHash = HashHelper.Sha1Hash(verifier);
			Rc4Cipher cipher = new Rc4Cipher();
			cipher.SetKey(key);
			PasswordKeyEncryptor encryptor = new PasswordKeyEncryptor(SheetKind.Standard);
			encryptor.KeyBits = 16u;
			encryptor.SaltValue = this.encryptionSalt;
			encryptor.EncryptedVerifierHash = cipher.Apply(verifier);
			encryptor.VerifierHashSize = 20u;
			encryptor.EncryptedVerifierHashValue = cipher.Apply(verifierHash);
			buffer.AddRange(encryptor.Data);
			break;
		}
		case EncryptionType.RC4Compatible:
		{
			this.encryptionSalt = KeyDerivation.CreateRandomBytes();
			byte[] key = KeyDerivation.DeriveKey(1, 128u, this.encryptionSalt, password);
			byte[] verifier = KeyDerivation.CreateRandomBytes();
			byte[] verifierHash = HashHelper.Md5Hash(verifier);
			Rc4Cipher cipher = new Rc4Cipher();
			cipher.SetKey(key);
			buffer.AddRange(BitConverter.GetBytes((ushort)1));
			buffer.AddRange(BitConverter.GetBytes((ushort)1));
			buffer.AddRange(BitConverter.GetBytes((ushort)1));
			buffer.AddRange(this.encryptionSalt);
			buffer.AddRange(cipher.Apply(verifier));
			buffer.AddRange(cipher.Apply(verifierHash));
			break;
		}
		case EncryptionType.XOR:
			buffer.AddRange(BitConverter.GetBytes((ushort)0));
			buffer.AddRange(BitConverter.GetBytes(TextCipherTables.ComputeKeyWord(password)));
			buffer.AddRange(BitConverter.GetBytes(TextCipherTables.ComputeChecksum(password)));
			break;
		}
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)47));
		workbook.documentHash = this.encryptionSalt;
		this.recordWriter.Append(buffer.ToArray());
	}

	/// <summary>
	/// Writes a BoundSheet record: 4-byte stream offset, visibility byte, location byte and the
	/// encoded name, giving 6 data bytes plus the name. Callers pass offset 0 and patch the real
	/// offset later.
	/// </summary>
	internal void WriteSheetHeader(Worksheet worksheet, int streamOffset)
	{
		byte[] name = StringCodec.EncodeShortString(worksheet.Name);
		int dataLength = 6 + name.Length;
		byte[] record = new byte[dataLength + 4];
		BitConverter.GetBytes((ushort)RecordType.BoundSheet).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)dataLength).CopyTo(record, 2);
		BitConverter.GetBytes((uint)streamOffset).CopyTo(record, 4);
		BitConverter.GetBytes((byte)worksheet.Visible).CopyTo(record, 8);
		BitConverter.GetBytes((byte)worksheet.location).CopyTo(record, 9);
		Array.Copy(name, 0, record, 10, name.Length);
		this.recordWriter.Append(record);
	}

	internal void WriteWindowSettings()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)66).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)1200).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	internal void WriteTabSettings()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)353).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	internal void WriteSheetProtection()
	{
		byte[] record = new byte[4];
		BitConverter.GetBytes((ushort)448).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes code 317 with one word per sheet numbered from 1. For example, three sheets give a
	/// 10-byte record holding 1, 2 and 3.
	/// </summary>
	internal void WriteSheetCount(int count)
	{
		byte[] record = new byte[4 + 2 * count];
		BitConverter.GetBytes((ushort)317).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)(record.Length - 4)).CopyTo(record, 2);
		for (int i = 0; i < count; i++)
		{
			BitConverter.GetBytes((ushort)(i + 1)).CopyTo(record, 4 + 2 * i);
		}
		this.recordWriter.Append(record);
	}

	internal void WriteCalcSettings()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)156).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)14).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes the Country record with its two words in the same order ReadWorkbookGlobals reads
	/// them, Width first and Height second, so both values round-trip.
	/// </summary>
	internal void WriteCodePage(ushort localeId, ushort languageCode)
	{
		byte[] record = new byte[8];
		BitConverter.GetBytes((ushort)RecordType.Country).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes(localeId).CopyTo(record, 4);
		BitConverter.GetBytes(languageCode).CopyTo(record, 6);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes the Window1 record with 18 data bytes: position and size, an option word built from
	/// the window settings, then WindowWidth, the first sheet, the selected tab count and the tab
	/// ratio.
	/// </summary>
	internal void WriteWorksheetMetadata(Workbook workbook)
	{
		byte[] record = new byte[22];
		BitConverter.GetBytes((ushort)RecordType.Window1).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)18).CopyTo(record, 2);
		BitConverter.GetBytes((short)workbook.windowSettings.WindowLeft).CopyTo(record, 4);
		BitConverter.GetBytes((short)workbook.windowSettings.WindowTop).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)workbook.windowSettings.WindowWidth).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)workbook.windowSettings.WindowHeight).CopyTo(record, 10);
		SheetPropertiesRecord.SheetOptions options = 0;
		if (workbook.windowSettings.Visibility == VisibilityTypes.visible)
		{
			options |= SheetPropertiesRecord.SheetOptions.Hidden;
		}
		if (workbook.windowSettings.Minimized)
		{
			options |= SheetPropertiesRecord.SheetOptions.Minimized;
		}
		if (workbook.windowSettings.Visibility == VisibilityTypes.veryHidden)
		{
			options |= SheetPropertiesRecord.SheetOptions.VeryHidden;
		}
		if (workbook.windowSettings.ShowHorizontalScroll)
		{
			options |= SheetPropertiesRecord.SheetOptions.HorizontalScrollBar;
		}
		if (workbook.windowSettings.ShowVerticalScroll)
		{
			options |= SheetPropertiesRecord.SheetOptions.VerticalScrollBar;
		}
		if (workbook.windowSettings.ShowSheetTabs)
		{
			options |= SheetPropertiesRecord.SheetOptions.TabBar;
		}
		if (workbook.windowSettings.GroupDates)
		{
			options |= SheetPropertiesRecord.SheetOptions.DateGrouping;
		}
		BitConverter.GetBytes((ushort)options).CopyTo(record, 12);
		BitConverter.GetBytes(workbook.WindowWidth).CopyTo(record, 14);
		BitConverter.GetBytes(workbook.windowSettings.FirstSheet).CopyTo(record, 16);
		BitConverter.GetBytes(workbook.windowSettings.SelectedTabCount).CopyTo(record, 18);
		BitConverter.GetBytes(workbook.windowSettings.TabRatio).CopyTo(record, 20);
		this.recordWriter.Append(record);
	}

	private void WriteBackup()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)64).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	private void WriteHideObjects()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)141).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes the value that the DateMode branch of ReadWorkbookGlobals stores in
	/// isProtectedFromEdit, so a loaded setting is written back unchanged.
	/// </summary>
	private void WriteDateMode(bool enabled)
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)RecordType.DateMode).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (enabled)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
	}

	private void WritePrecision(bool enabled)
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)14).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (enabled)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
	}

	private void WriteRefreshAll(bool enabled)
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)439).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		if (enabled)
		{
			BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		}
		else
		{
			BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		}
		this.recordWriter.Append(record);
	}

	private void WriteBookBool()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)218).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// Writes one record per loaded font, in list order, so xf entries that refer to fonts by
	/// position stay correct; the palette context resolves each font's color.
	/// </summary>
	internal void WritePalette(PaletteContext palette)
	{
		for (int i = 0; i < this.fontList.Count; i++)
		{
			this.recordWriter.Append(this.fontList[i].ToBinary(palette));
		}
	}

	/// <summary>
	/// Writes number-format records: ids 5 to 8 and 41 to 44 from the table's built-in formats,
	/// then each custom format with its own id.
	/// </summary>
	internal void WriteDefinedNames(LocaleTable table)
	{
		for (ushort id = 5; id < 9; id++)
		{
			this.WriteDefinedName(id, table.GetLocaleFormat(id));
		}
		for (ushort id = 41; id < 45; id++)
		{
			this.WriteDefinedName(id, table.GetLocaleFormat(id));
		}
		for (int i = 0; i < table.CustomLocaleCount; i++)
		{
			this.WriteDefinedName(table.GetLocaleIdAt(i), table.GetLocaleNameAt(i));
		}
	}

	/// <summary>
	/// Each record holds a 2-byte id followed by the encoded text, so its data length is the text
	/// length plus 2.
	/// </summary>
	internal void WriteDefinedName(ushort id, string text)
	{
		ByteWriter buffer = new ByteWriter();
		buffer.AddRange(BitConverter.GetBytes((ushort)1054));
		byte[] textBytes = StringCodec.EncodeLongString(text);
		buffer.AddRange(BitConverter.GetBytes((ushort)(textBytes.Length + 2)));
		buffer.AddRange(BitConverter.GetBytes(id));
		buffer.AddRange(textBytes);
		this.recordWriter.Append(buffer.ToArray());
	}

	/// <summary>
	/// Writes format entries in list order, because cells, rows and columns store their position in
	/// this list as their xf index.
	/// </summary>
	internal void WriteExtendedFormats()
	{
		for (int i = 0; i < this.formatList.Count; i++)
		{
			this.recordWriter.Append(this.formatList[i].GetData());
		}
	}

	internal void WriteFormatCount()
	{
		this.WriteStyleRecord();
	}

	/// <summary>
	/// Writes a fixed code 659 record with 4 data bytes: the word 32768, then bytes 0 and 255.
	/// </summary>
	internal void WriteStyleRecord()
	{
		byte[] record = new byte[8];
		BitConverter.GetBytes((ushort)659).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)32768).CopyTo(record, 4);
		record[6] = 0;
		record[7] = byte.MaxValue;
		this.recordWriter.Append(record);
	}

	/// <summary>
	/// The palette is written only when one of the 56 colors differs from default palette entries 8
	/// to 63. Each color takes 4 bytes, red, green, blue and a zero byte, so the record is 4 + 2 +
	/// 224 = 230 bytes.
	/// </summary>
	internal void WriteColorPalette(Color[] colors)
	{
		bool changed = false;
		for (int i = 0; i < 56; i++)
		{
			if (colors[i] != XLSPallette.DefaultPalette[i + 8])
			{
				changed = true;
				break;
			}
		}
		if (!changed)
		{
			return;
		}
		byte[] record = new byte[230];
		BitConverter.GetBytes((ushort)RecordType.Palette).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)56).CopyTo(record, 4);
		for (int i = 0; i < 56; i++)
		{
			record[6 + 4 * i] = colors[i].R;
			record[7 + 4 * i] = colors[i].G;
			record[8 + 4 * i] = colors[i].B;
		}
		this.recordWriter.Append(record);
	}

	private void WriteUsesElfs()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)352).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		this.recordWriter.Append(record);
	}
}
