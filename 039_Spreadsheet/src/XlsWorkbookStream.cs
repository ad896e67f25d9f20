/*
 * Parses an in-memory .xls workbook stream into a Workbook and its worksheets, and serializes a
 * Workbook back into records through Writer. Loading runs ReadWorkbookGlobals once, which builds
 * the font, cell-format, string and drawing tables and the worksheet list. It then runs
 * ReadWorksheet for each sheet in order, and that method reaches those tables through
 * ApplyCellRecord and ResolveFontAndFormat. Records met in the globals and in each sheet's first
 * pass are indexed by kind and offset in the workbook's and sheets' BofRecords. WriteWorkbook
 * walks that index to copy unchanged byte ranges of the source into the output, while it writes
 * protection, formats, strings, sheets and names fresh from the model. After a FilePass record
 * verifies the password, record bodies are decrypted in place in data as they are read; on
 * writing, the finished output is encrypted record by record with the same exclusions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

using Bytescout.Spreadsheet;

using EncryptionType = Bytescout.Spreadsheet.Protection.EncryptionType;
using XLSPallette = Bytescout.Spreadsheet.Constants.XLSPallette;
using CellType = Bytescout.Spreadsheet.Constants.CellType;
using VisibilityTypes = Bytescout.Spreadsheet.Constants.VisibilityTypes;
using FORMULAERROR = Bytescout.Spreadsheet.Constants.FORMULAERROR;
using PaneTypes = Bytescout.Spreadsheet.Structures.PaneTypes;
using CellAddress = Bytescout.Spreadsheet.BaseClasses.CellAddress;
using AlgorithmID = Bytescout.MSCompoundFile.AlgorithmID;
using HashAlgorithmID = Bytescout.MSCompoundFile.HashAlgorithmID;

/// <summary>
/// Reader and writer of the *.xls workbook stream
/// </summary>
internal class XlsWorkbookStream : EncryptionInfo
{
	#region Attributes

	/// <summary>
	/// Read offset into data used by ReadRecord and Seek. ReadRecordAt ignores it, so ReadWorksheet
	/// can walk records with its own offset while position stays put.
	/// </summary>
	private uint position;
	/// <summary>
	/// Byte count of data fixed at construction. Seek from End and the record bounds checks compare
	/// against it, and the parameterless constructor leaves it at 0.
	/// </summary>
	private int length;
	/// <summary>
	/// Output buffer that every Write method appends to; WriteWorkbook resets it, and OutputLength
	/// reports its size.
	/// </summary>
	internal RecordWriter Writer;
	/// <summary>
	/// Set by WriteWorkbook only when drawings are generated from the model.
	/// </summary>
	internal OfficeDrawingWriter DrawingObjects;
	/// <summary>
	/// Unique strings gathered by WriteSharedStrings and laid out into string table records by
	/// BuildSharedStringTable.
	/// </summary>
	internal SharedStringTable2 SharedStrings;
	/// <summary>
	/// Fonts in record order. Reading fills it from Font records, and PrepareFormats creates five
	/// copies of the default font when nothing was read. ResolveFontAndFormat looks entries up by a
	/// format's fontIndex.
	/// </summary>
	internal SpreadsheetFontTable FontTable;
	/// <summary>
	/// Cell format entries in record order, so a cell, row or column record's format index is a
	/// position in this table. On writing, GetFormatIndex resolves indices against it before
	/// WriteCellFormats emits every entry.
	/// </summary>
	internal EntryTable CellEntries;
	/// <summary>
	/// Extension entries, matched to a cell format by SeriesIndex in ResolveFontAndFormat.
	/// </summary>
	internal List<SeriesCollectionRecord> FormatExtensions;
	/// <summary>
	/// Style records kept while reading; on writing, WriteStyles emits only the default style
	/// record.
	/// </summary>
	internal List<NameRecord> StyleRecords = new List<NameRecord>();
	/// <summary>
	/// Applies and encodes rich-text runs against FontTable. It is built when the globals end
	/// during reading and built again by WriteSharedStrings.
	/// </summary>
	internal PageContext FormatResolver;
	/// <summary>
	/// Shared formula payloads keyed by sheet name and the two indices of the referencing token.
	/// ReadWorksheet stores an entry the first time a shared group is met, so that ApplyCellRecord
	/// can look it up for every cell of the group. Only the two stream constructors create it.
	/// </summary>
	private RecordKeyMap sharedFormulas;
	/// <summary>
	/// While true, ReadRecordAt decrypts each record body in place before parsing it. WriteWorkbook
	/// reuses the flag to decide whether the output gets encrypted.
	/// </summary>
	private bool isEncrypted;
	private EncryptionType encryptionType;
	/// <summary>
	/// Salt generated by WriteEncryption. WriteWorkbook passes it to key derivation when it
	/// encrypts the output, so WriteEncryption has to run first.
	/// </summary>
	private byte[] salt;
	private string password;
	private byte[] xorKey;
	/// <summary>
	/// A decoded image of the whole buffer at the same offsets as data; record bodies are copied
	/// from it into data one record at a time. When writing, it holds the encrypted image of the
	/// output instead.
	/// </summary>
	private byte[] decryptedData;
	/// <summary>
	/// String table record. Continue chunks are registered on it while the globals are read, and
	/// its entries are decoded at the globals' Eof, before LabelSst cells look them up.
	/// </summary>
	private StringTableRecord stringTableRecord = null;
	/// <summary>
	/// First drawing-group record; later drawing-group and Continue records are appended to it
	/// until the string table starts.
	/// </summary>
	private ContinuationRecord drawingGroupRecord = null;
	/// <summary>
	/// Encoding handed to formula records; it switches to Unicode once the first BOF record is
	/// read.
	/// </summary>
	private Encoding encoding = Encoding.Default;
	/// <summary>
	/// Version taken from the BOF record's Index. The value 1536 is tested throughout to pick
	/// string handling, gridline colour storage and the way external references are read.
	/// </summary>
	private ushort biffVersion = 1536;
	/// <summary>
	/// For files whose version is not 1536, each ExternSheet record appends its running count here
	/// and its entry index to externSheetIndexes. ReadWorksheet starts a new counter list for every
	/// sheet, while the index list keeps growing across the globals and all sheets.
	/// </summary>
	private IntList externSheetCounters = new IntList();
	private IntList externSheetIndexes = new IntList();

	#endregion Attributes

	#region Constructors and code initialization

	/// <summary>
	/// Writer-only instance. Nothing is read, position and length stay 0 and sharedFormulas is not
	/// created, so only the writing methods have the state they rely on.
	/// </summary>
	public XlsWorkbookStream()
	{
		Writer = new RecordWriter();
	}

	/// <summary>
	/// General constructor.
	/// </summary>
	/// <param name="stream">XLS file stream</param>
	/// <param name="context">Encryption context</param>
	/// <param name="contentPosition">File content stream position (usually 0)</param>
	/// <param name="contentLength">File content stream length</param>
	public XlsWorkbookStream(Stream stream, EncryptionContext context, uint contentPosition, uint contentLength)
		: base(stream, context, contentPosition, contentLength)
	{
		// The base constructor leaves the content bytes in data; length is taken from them, and
		// reading starts at offset 0 of that buffer.
		Writer = new RecordWriter();
		length = data.Length;
		position = 0;
		sharedFormulas = new RecordKeyMap();
	}

	/// <summary>
	/// Constructor that reads the whole stream.
	/// </summary>
	/// <param name="stream">XLS file stream</param>
	public XlsWorkbookStream(Stream stream)
	{
		Writer = new RecordWriter();
		// The whole stream is copied into memory, so all later reads and in-place decryption work
		// on data rather than on the stream.
		data = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(data, 0, (int)stream.Length);
		length = data.Length;
		position = 0;
		sharedFormulas = new RecordKeyMap();
	}

	#endregion Constructors and code initialization

	#region Properties

	/// <summary>
	/// Returns the file length.
	/// </summary>
	public int Length
	{
		get { return length; }
	}

	/// <summary>
	/// Returns the length of the written output.
	/// </summary>
	public int OutputLength
	{
		get { return Writer.Length; }
	}

	/// <summary>
	/// Returns current content position.
	/// </summary>
	public uint Position
	{
		get { return position; }
	}

	#endregion Properties

	#region Reading

	/// <summary>
	/// Sets file content position.
	/// </summary>
	/// <param name="offset">Reader offset in bytes</param>
	/// <param name="origin">Type of initial reader position</param>
	public void Seek(uint offset, SeekOrigin origin)
	{
		// Begin sets the position, Current adds to it and End counts back from the end: with
		// length 1000, Seek(10, End) leaves position at 990. An origin outside the three cases
		// keeps the old position.
		switch (origin)
		{
			case SeekOrigin.Begin:
				position = offset;
				break;
			case SeekOrigin.Current:
				position += offset;
				break;
			case SeekOrigin.End:
				position = (uint)length - offset;
				break;
		}
		if (position < 0) throw new IndexOutOfRangeException(StringTable3.GetString("Czek1q6TtwcmhoJJ7Cm5sn3i3DN3cuB2IXPleoHrj", 62912));
		// Landing exactly on length is allowed and makes the next ReadRecord return null; any
		// position past it throws.
		if (position > length) throw new IndexOutOfRangeException(StringTable3.GetString("Czek1q6Tt2dmhoJJ7Cm5sn3i3DN3cuB2IXPleoHrj", 58348));
	}

	/// <summary>
	/// Returns next record of XLS file.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public RecordBase ReadRecord()
	{
		// The Synchronized attribute locks the instance for the call, so concurrent callers each
		// get a record and its matching advance. At the end of data the record is null and
		// position does not move.
		RecordBase record = ReadRecordAt((int)position);
		if (record != null)
			position += (uint)record.TotalLength;
		return record;
	}

	/// <summary>
	/// Returns the record at the given offset without moving stream position.
	/// </summary>
	/// <param name="offset">Offset to read the record from</param>
	public RecordBase ReadRecordAt(int offset)
	{
		RecordBase record;
		// In encrypted mode the header is read first as a plain RecordBase, since only bodies are
		// transformed. The typed record is created only after its body has been decrypted in
		// place, and each call decrypts again at that offset.
		if (isEncrypted)
		{
			record = new RecordBase(data, (uint)offset);
			if (offset + record.TotalLength > length)
			{
				// the record goes beyond the end of the stream
				return null;
			}
			// BOF and interface header bodies stay as they are. For a BoundSheet, the first four
			// body bytes, the sheet stream offset that WriteWorkbook patches in, stay as they are
			// and only the rest is decoded. XOR decoding gets the offset just past the record,
			// plus 4 for a BoundSheet. RC4 bodies are copied from decryptedData at the same
			// offsets.
			switch (record.RecordKind)
			{
				case RecordType.InterfaceHeader:
				case RecordType.Bof:
					break;
				case RecordType.BoundSheet:
					if (encryptionType == EncryptionType.XOR)
						CryptoHelper.DecryptXORFromData(xorKey, data, record.BodyOffset + 4, record.BodyLength - 4, (uint)(offset + record.TotalLength + 4));
					else
						Array.Copy(decryptedData, record.BodyOffset + 4, data, record.BodyOffset + 4, record.BodyLength - 4);
					break;
				default:
					if (encryptionType == EncryptionType.XOR)
						CryptoHelper.DecryptXORFromData(xorKey, data, record.BodyOffset, record.BodyLength, (uint)(offset + record.TotalLength));
					else
						Array.Copy(decryptedData, record.BodyOffset, data, record.BodyOffset, (int)record.BodyLength);
					break;
			}
			record = RecordBase.CreateRecord(data, (uint)offset);
			return record;
		}

		// Plain mode parses the typed record first and only then drops it if it runs past length,
		// so a truncated final record yields null.
		record = RecordBase.CreateRecord(data, (uint)offset);
		if (offset + record.TotalLength > length)
		{
			// the record goes beyond the end of the stream
			return null;
		}
		return record;
	}

	/// <summary>
	/// Parses the entire Excel file and returns the workbook.
	/// </summary>
	internal Workbook LoadWorkbook(string password, Spreadsheet parentSpreadsheet)
	{
		// The password is kept for the FilePass checks. Globals must be read before any sheet,
		// because they create the worksheet list and the font, format and string tables that sheet
		// cells refer to.
		this.password = password;
		Workbook workbook = new Workbook(parentSpreadsheet);
		workbook.Password = password;
		ReadWorkbookGlobals(workbook);
		// Sheets are read in list order, because ReadWorksheet takes each sheet's end from the
		// next sheet's start offset and treats the last index specially.
		for (int w = 0; w < workbook.Worksheets.Count; w++)
		{
			ReadWorksheet(workbook, workbook.Worksheets[w], w);
		}
		return workbook;
	}

	private void ReadWorkbookGlobals(Workbook workbook)
	{
		// BofRecords is rebuilt from scratch. WriteWorkbook walks this list of kind and
		// header-offset pairs to find the byte ranges of the source it can copy unchanged.
		Seek(0, SeekOrigin.Begin);
		workbook.BofRecords.Clear();
		RecordBase record = ReadRecord();

		// The first record has to be a BOF. Its Index carries the version, and its Type tells a
		// workbook globals stream from a single worksheet stream.
		FormatRecord bof = record as FormatRecord;
		if (bof == null) throw new XLSInvalidDataException(StringTable3.GetString("CBEuTJEe1kmrjlIi", 61373));
		encoding = Encoding.Unicode;
		biffVersion = bof.Index;
		// codepageMode is true only for version 1536; it is later handed to fonts, labels and
		// header formats.
		workbook.codepageMode = biffVersion == 1536;
		//load palette from predefined
		if (biffVersion == 1280)
		{
			// For version 1280 the palette is seeded from the predefined table from its ninth
			// entry on: Colors[0] takes defaultColorValues[8], Colors[1] takes entry 9, and so on.
			for (int i = 0; i < workbook.Colors.Length; i++)
				workbook.Colors[i] = XLSPallette.defaultColorValues[i + 8];
		}
		// A stream that opens with a worksheet BOF holds one sheet only. A single worksheet with a
		// fixed name is created, and none of the globals tables are built.
		if (bof.Type == BofType.Worksheet)
		{
			workbook.Worksheets.Add(new Worksheet(StringTable3.GetString("aP5uu3kakadagc2yZi2G", 62751), workbook));
			return;
		}
		if (bof.Type != BofType.WorkbookGlobals)
			throw new XLSInvalidDataException(StringTable3.GetString("CBEuTJEe1kmrjlIi", 61373));

		// These two flags route Continue records: to the drawing group until a string table record
		// appears, then to the string table until the ExtSst record.
		bool inDrawingGroup = false;
		bool inStringTable = false;
		// The BOF goes in first, so index 0 of BofRecords is the globals BOF, which WriteWorkbook
		// skips by starting its walk at 1.
		workbook.BofRecords.Add(new RecordIndexEntry((ushort)record.RecordKind, record.HeaderOffset));
		FontTable = new SpreadsheetFontTable();
		CellEntries = new EntryTable();
		FormatExtensions = new List<SeriesCollectionRecord>();
		// Holds the reference most recently resolved from an ExternSheet record. In files whose
		// version is not 1536, Xct and Crn records attach to References[reference.ValueIndex] and
		// are dropped while that index is negative.
		FormatDefaults reference = new FormatDefaults();
		int externSheetCount = 0;

		// The loop ends either at an Eof record, which returns from inside the switch, or when
		// ReadRecord returns null at the end of data.
		while ((record = ReadRecord()) != null)
		{
			// Every record is indexed before it is handled, whether or not the switch knows its
			// kind.
			workbook.BofRecords.Add(new RecordIndexEntry((ushort)record.RecordKind, record.HeaderOffset));
			switch (record.RecordKind)
			{
				case RecordType.Date1904:
					if (((FlagRecord4)record).IsEnabled) workbook.date1904 = true;
					break;

				case RecordType.Window1:
					workbook.WorkbookView = ((WorkbookViewRecord)record).BuildWorkbookView();
					break;

				case RecordType.WriteProtect:
					// WriteProtect alone marks the workbook read-only recommended with protection
					// type 0; a later FileSharing record can set a nonzero type. WriteWorkbook
					// writes the protection record back only when both are set.
					workbook.ReadOnlyRecommended = true;
					workbook.structureProtectionType = 0;
					break;

				case RecordType.WriteAccess:
					{
						// The ShowFlagRecord flag is set from the version test before the record's
						// text is read; the same step comes before text access on the other record
						// kinds below.
						ChartLabelRecord writeAccess = (ChartLabelRecord)record;
						((ShowFlagRecord)writeAccess).IsEnabled = biffVersion == 1536;
						workbook.CreatedBy.UserName = writeAccess.Label;
					}
					break;

				case RecordType.FileSharing:
					{
						TextBoxRecord sharing = (TextBoxRecord)record;
						// Only a visible sharing record counts. Its Left value becomes the
						// protection type that WriteSheetProtection writes back.
						if (sharing.IsVisible)
						{
							workbook.ReadOnlyRecommended = true;
							workbook.structureProtectionType = sharing.Left;
						}
					}
					break;

				case RecordType.FilePass:
					{
						SectionRecord filePass = (SectionRecord)record;
						// FirstValue 0 marks XOR encryption. Both CryptoHelper password hashes
						// must equal the stored values, which are the same two values
						// WriteEncryption stores for XOR, or loading fails with
						// SpreadsheetProtectionPasswordRequired.
						if (filePass.FirstValue == 0)
						{
							if (CryptoHelper.GetYXORLW(password) == filePass.ThirdValue &&
								CryptoHelper.GetNXORKEY(password) == filePass.SecondValue)
							{
								isEncrypted = true;
								encryptionType = EncryptionType.XOR;
								workbook.EncryptionType = EncryptionType.XOR;
								xorKey = CryptoHelper.GetXORKEY(password);
							}
							else
							{
								throw new SpreadsheetProtectionPasswordRequired();
							}
						}
						else
						{
							// For the RC4 kinds, an empty or failing password is replaced by
							// KeyDerivation.passwordAsWritten, and that value is stored on the
							// workbook. WriteWorkbook treats that same value as no password, so
							// such a file is written back unencrypted. If it does not verify
							// either, loading fails.
							if (string.IsNullOrEmpty(password) || !KeyDerivation.VerifyPassword(filePass, password))
							{
								password = KeyDerivation.passwordAsWritten;
								workbook.Password = password;
							}
							if (KeyDerivation.VerifyPassword(filePass, password))
							{
								isEncrypted = true;
								// MajorVersion above 1 selects RC4 with the key size and salt from
								// the record's two parts. Otherwise RC4Compatible is used with a
								// fixed key size of 128 and FirstBlock as salt. In both cases
								// decryptedData is derived for the whole buffer at once, and every
								// record read after this one is decrypted.
								if (filePass.Header.MajorVersion > 1)
								{
									// The file was encrypted using the "RC4 Encryption" method
									encryptionType = EncryptionType.RC4;
									workbook.EncryptionType = EncryptionType.RC4;
									workbook.EncryptionKeyLength = (ushort)filePass.FirstPart.KeySize;
									workbook.EncryptionSaltData = filePass.SecondPart.Salt;
									decryptedData = KeyDerivation.CalculateDecodedText(filePass.Header.MajorVersion, filePass.FirstPart.KeySize, filePass.SecondPart.Salt, password, data);
								}
								else
								{
									// The file was encrypted using the "RC4-Compatible Encryption" method
									encryptionType = EncryptionType.RC4Compatible;
									workbook.EncryptionType = EncryptionType.RC4Compatible;
									workbook.EncryptionSaltData = filePass.FirstBlock;
									decryptedData = KeyDerivation.CalculateDecodedText(filePass.Header.MajorVersion, 128u, filePass.FirstBlock, password, data);
								}
							}
							else
							{
								throw new SpreadsheetProtectionPasswordRequired();
							}
						}
						workbook.EncryptionType = encryptionType;
					}
					break;

				case RecordType.Password:
					workbook.Excel97PasswordHash = ((CodeRecord)record).Code;
					break;

				case RecordType.Protect:
					// Protect, WindowProtect and Prot4Rev are read as flags that are on only when
					// the value is exactly 1.
					workbook.ProtectStructure = ((FlagRecord3)record).RecordKind2 == 1;
					break;

				case RecordType.WindowProtect:
					workbook.ProtectWindows = ((FlagRecord3)record).RecordKind2 == 1;
					break;

				case RecordType.Prot4Rev:
					workbook.dialogProtectionFlag = ((FlagRecord3)record).RecordKind2 == 1;
					break;

				case RecordType.Prot4RevPass:
					workbook.finalPasswordProtection = ((CodeRecord)record).Code;
					break;

				case RecordType.Font:
					// Fonts keep their record order, and ResolveFontAndFormat maps a format's
					// fontIndex onto this order.
					FontTable.Add(new SpreadsheetFont(record.CopyRecordBytes(), workbook.codepageMode));
					break;

				case RecordType.Format:
					{
						TextRecord formatText = (TextRecord)record;
						((ShowFlagRecord)formatText).IsEnabled = biffVersion == 1536;
						workbook.numberFormats.SetLocalized(formatText);
					}
					break;

				case RecordType.XF:
					// Entries are appended in record order, so an entry's position is the format
					// index that cell, row and column records use.
					CellEntries.Add(new CellEntry(record.CopyRecordBytes(), biffVersion));
					break;

				case RecordType.XFExt:
					FormatExtensions.Add(new SeriesCollectionRecord(record.CopyRecordBytes()));
					break;

				case RecordType.Style:
					// Style records of any other class are skipped.
					if (record is NameRecord)
					{
						NameRecord style = (NameRecord)record;
						((ShowFlagRecord)style).IsEnabled = biffVersion == 1536;
						StyleRecords.Add(style);
					}
					break;

				case RecordType.Palette:
					{
						PaletteRecord palette = (PaletteRecord)record;
						// At most as many colours as the workbook holds are copied. Fonts loaded
						// before this record then re-resolve their colour index against the new
						// palette; fonts read after it are not touched here.
						for (short cols = 0; cols < palette.ColorCount && cols < workbook.Colors.Length; cols++)
							workbook.Colors[cols] = palette.GetColor(cols);
						//rewrite default xls file palette to use actual colors
						for (int fi = 0; fi < FontTable.FontCount; fi++)
							FontTable[fi].ColorRefresh(XLSPallette.GetDefaultColorIndex(FontTable[fi].ColorValue, workbook.Colors));
					}
					break;

				case RecordType.BoundSheet:
					{
						SheetRecord boundSheet = (SheetRecord)record;
						((ShowFlagRecord)boundSheet).IsEnabled = biffVersion == 1536;
						// Only worksheets and chart sheets become Worksheet objects; other sheet
						// kinds remain only as entries in BofRecords.
						if (boundSheet.Type != SheetRecord.SheetKind.Worksheet && boundSheet.Type != SheetRecord.SheetKind.Chart) break;
						workbook.Worksheets.Add(new Worksheet(boundSheet, workbook));
					}
					break;

				case RecordType.Country:
					// SecondIndex supplies the locale and FirstIndex the regional setting;
					// WriteCountry writes the regional setting first and the locale code second.
					workbook.Locale = SpreadsheetUtils.GetCultureFromCode(((IndexPairRecord)record).SecondIndex);
					workbook.regionalSettings = ((IndexPairRecord)record).FirstIndex;
					break;

				case RecordType.SupBook: // 'link to external data sources'
					workbook.References.Add((SupBookRecord)record);
					break;

				case RecordType.ExternName:
					// External names belong to the most recent SupBook reference and take its
					// Kind; one that appears before any reference is ignored.
					if (workbook.References.Count > 0)
					{
						DefinedNameRecord externName = (DefinedNameRecord)record;
						((ShowFlagRecord)externName).IsEnabled = biffVersion == 1536;
						externName.Kind = workbook.References[workbook.References.Count - 1].Kind;
						workbook.References[workbook.References.Count - 1].AddNameRecord(externName);
					}
					break;

				case RecordType.Xct:
					if (workbook.References.Count > 0)
					{
						SheetInfoRecord2 sheetInfo = (SheetInfoRecord2)record;
						// In files whose version is not 1536, a new sheet entry is built from the
						// Extent and the offset of the last resolved reference. Version 1536 files
						// attach the record itself to the latest reference.
						if (biffVersion != 1536)
						{
							if (reference.ValueIndex > -1)
								workbook.References[reference.ValueIndex].AddSheet(new SheetInfoRecord2((short)sheetInfo.Extent, (ushort)reference.ValueOffset));
						}
						else
							workbook.References[workbook.References.Count - 1].AddSheet(sheetInfo);
					}
					break;

				case RecordType.Crn:
					if (workbook.References.Count > 0)
					{
						ArrayValuesRecord values = (ArrayValuesRecord)record;
						// Same split as for Xct: in non-1536 files the values go through the last
						// resolved reference with the flag cleared, and in version 1536 files
						// through the latest reference.
						if (biffVersion != 1536)
						{
							((ShowFlagRecord)values).IsEnabled = false;
							if (reference.ValueIndex > -1)
								workbook.References[reference.ValueIndex].AddTokenToLastSheet(values);
						}
						else
							workbook.References[workbook.References.Count - 1].AddTokenToLastSheet(values);
					}
					break;

				case RecordType.Name:
					{
						DefinedNameRecord2 nameRecord = (DefinedNameRecord2)record;
						((ShowFlagRecord)nameRecord).IsEnabled = biffVersion == 1536;
						workbook.Names.Add(new DefinedName(nameRecord, workbook));
					}
					break;

				case RecordType.NameComment: // always goes in pair with name record
					workbook.Names[workbook.Names.Count - 1].SetExternalReferenceRecord((ChartTitleRecord)record);
					break;

				case RecordType.ExternSheet:
					// Non-1536 files carry one ExternSheet record per reference. Each one is
					// resolved, its entry is found or added in workbook.externSheets, and the
					// running count and entry index are recorded.
					if (biffVersion != 1536)
					{
						ExternSheetTable externSheet = (ExternSheetTable)record;
						((ShowFlagRecord)externSheet).IsEnabled = false;
						externSheetCount++;
						reference = workbook.References.ResolveReference(externSheet.ReadText(), workbook, null);
						int entry = workbook.externSheets.FindOrAddEntry(reference);
						externSheetCounters.Add(externSheetCount);
						externSheetIndexes.Add(entry);
					}
					else
					{
						// Version 1536 has one table record, which replaces workbook.externSheets.
						// Every entry whose first value points at a self-reference sets
						// selfReferenceIndex, so the last such entry wins.
						workbook.externSheets = new ExternSheetTable(record.CopyRecordBytes());
						for (ushort st = 0; st < workbook.externSheets.EntryCount; st++)
						{
							if (workbook.References[workbook.externSheets.GetFirstValue(st)].Kind == NameKind.SelfReference)
								workbook.selfReferenceIndex = st;
						}
					}
					break;

				case RecordType.MsoDrawingGroup:
					// The first drawing-group record is kept and later ones are appended to it,
					// building one buffer for OfficeDrawingWriter to decode at Eof.
					if (inDrawingGroup)
						drawingGroupRecord.AppendRecordData((ContinuationRecord)record);
					else
					{
						drawingGroupRecord = (ContinuationRecord)record;
						inDrawingGroup = true;
						workbook.hasDrawingGroup = true;
					}
					break;

				case RecordType.Sst:
					// The string table ends drawing-group collection, and Continue records now
					// belong to it until ExtSst.
					stringTableRecord = (StringTableRecord)record;
					inDrawingGroup = false;
					inStringTable = true;
					break;

				case RecordType.Continue:
					// A Continue record outside both spans is indexed but otherwise ignored.
					if (inDrawingGroup)
						drawingGroupRecord.AppendRecordData((EmptyRecord2)record);
					else if (inStringTable)
						stringTableRecord.RegisterChunk((EmptyRecord2)record);
					break;

				case RecordType.ExtSst:
					inStringTable = false;
					break;

				case RecordType.Eof:
					// Entries are decoded only now, after all Continue chunks have been
					// registered; then FontTable[0] becomes the default font and the run formatter
					// is built over the loaded fonts.
					if (stringTableRecord != null) stringTableRecord.ReadEntries();
					workbook.DefaultFont = FontTable[0];
					FormatResolver = new PageContext(FontTable);
					// Images decoded from the drawing group are added to workbook.images, which is
					// created on first use.
					if (drawingGroupRecord != null)
					{
						if (workbook.images == null) workbook.images = new List<System.Drawing.Image>();
						OfficeDrawingWriter.ReadRecord(drawingGroupRecord.Bytes, (uint)drawingGroupRecord.BodyOffset, workbook.images);
					}
					return;

				default:
					break;
			}
		}

		// Reached only when the data ends without an Eof record in the globals.
		if (FontTable.FontCount > 0)
		{
			workbook.DefaultFont = FontTable[0];
		}
		workbook.ExtendedFormats.Add(CellEntries[15]);
	}

	/// <summary>
	/// Decodes the records of one worksheet.
	/// </summary>
	public void ReadWorksheet(Workbook workbook, Worksheet sheet, int iter)
	{
		// The first pass walks the sheet from its BOF with a local offset. Every sheet but the
		// last ends where the next sheet starts; the last sheet's end is found from its final
		// record.
		Seek(sheet.StreamStartOffset, SeekOrigin.Begin);
		if (iter < workbook.Worksheets.Count - 1)
			sheet.StreamEndOffset = (int)workbook.Worksheets[iter + 1].StreamStartOffset;

		// A sheet must start with a BOF record, or loading stops with an exception.
		FormatRecord bof = ReadRecord() as FormatRecord;
		if (bof == null) throw new Exception(StringTable3.GetString("CBEuTJEe1kmrjlIi", 63571));
		sheet.BofRecords.Add(new RecordIndexEntry((ushort)bof.RecordKind, bof.HeaderOffset));

		ushort protection = 0;
		// Cell-block offsets from the Index record. When present, the second pass reads cells
		// block by block instead of scanning every record.
		uint[] rowBlocks = new uint[0];
		int offset = bof.HeaderOffset + bof.TotalLength;
		// Depth of embedded chart substreams: a chart BOF raises it and each Eof lowers it.
		// Page-setup records inside a chart are ignored, and the loop keeps going past an
		// EmptyBiffRecord while the depth is not zero.
		int chartDepth = 0;
		ImageRecord backgroundPicture = null;
		// Kind of the last record other than Continue, which tells which record a Continue
		// extends.
		RecordType lastContinuableRecord = RecordType.Bof;
		externSheetCounters = new IntList();
		int externSheetCount = 0;
		RecordBase record;

		// The loop ends at the first EmptyBiffRecord met while chartDepth is zero. That record is
		// not handled in the body and is the one examined after the loop.
		while (!((record = ReadRecordAt(offset)) is EmptyBiffRecord) || chartDepth != 0)
		{
			if (record.RecordKind == RecordType.Bof && ((FormatRecord)record).Type == BofType.Chart) chartDepth++;
			sheet.BofRecords.Add(new RecordIndexEntry((ushort)record.RecordKind, record.HeaderOffset));
			offset += record.TotalLength;

			switch (record.RecordKind)
			{
				case RecordType.Format:
					{
						TextRecord formatText = (TextRecord)record;
						((ShowFlagRecord)formatText).IsEnabled = biffVersion == 1536;
						workbook.numberFormats.SetLocalized(formatText);
					}
					break;

				case RecordType.CalcMode:
					// Any nonzero value turns automatic calculation on.
					workbook.AutoCalculation = ((OffsetRecord)record).Offset != 0;
					break;

				case RecordType.Eof:
					chartDepth--;
					break;

				case RecordType.PrintHeaders:
					sheet.PageSetup.PrintHeadings = ((VisibleFlagRecord)record).IsVisible;
					break;

				case RecordType.PrintGridlines:
					sheet.PageSetup.PrintGridLines = ((EnabledFlagRecord)record).IsEnabled;
					break;

				case RecordType.HorizontalPageBreaks:
					sheet.HPageBreaks.Add(((PageBreaksRecord)record).PageBreakList);
					break;

				case RecordType.VerticalPageBreaks:
					sheet.VPageBreaks.Add(((PageBreakRecord)record).PageBreaks);
					break;

				case RecordType.Header:
					sheet.PageSetup.headerString = ((UnicodeStringRecord)record).Text;
					break;

				case RecordType.WsBool:
					(record as PageSetupRecord).ApplyTo(sheet.PageSetup);
					break;

				case RecordType.Footer:
					sheet.PageSetup.footerString = ((UnicodeStringRecord)record).Text;
					break;

				case RecordType.HCenter: // center horizontally
					if (chartDepth == 0) sheet.PageSetup.CenterHorizontally = ((FlagRecord2)record).IsActive;
					break;

				case RecordType.VCenter: // center vertically
					if (chartDepth == 0) sheet.PageSetup.CenterVertically = ((FlagRecord2)record).IsActive;
					break;

				case RecordType.LeftMargin:
					if (chartDepth == 0) sheet.PageSetup.LeftMargin = ((ScaledValueRecord)record).Value;
					break;

				case RecordType.RightMargin:
					if (chartDepth == 0) sheet.PageSetup.RightMargin = ((ScaledValueRecord)record).Value;
					break;

				case RecordType.TopMargin:
					if (chartDepth == 0) sheet.PageSetup.TopMargin = ((ScaledValueRecord)record).Value;
					break;

				case RecordType.BottomMargin:
					if (chartDepth == 0) sheet.PageSetup.BottomMargin = ((ScaledValueRecord)record).Value;
					break;

				case RecordType.Pls:
					if (chartDepth == 0)
					{
						FormatListRecord formats = (FormatListRecord)record;
						((ShowFlagRecord)formats).IsEnabled = biffVersion == 1536;
						sheet.PageSetup.headerFormatString = formats.Formats;
					}
					break;

				case RecordType.Setup:
					if (chartDepth == 0) (record as PageSetupRecord2).ApplyToPageSetup(sheet.PageSetup);
					break;

				case RecordType.Protect:
					protection = ((FlagRecord3)record).RecordKind2;
					break;

				case RecordType.Password:
					sheet.passwordHash = ((CodeRecord)record).Code;
					break;

				case RecordType.Index:
					{
						IndexRecord4 index = (IndexRecord4)record;
						((ShowFlagRecord)index).IsEnabled = biffVersion == 1536;
						// Rows FirstRowOffset to LastRowOffset minus one are covered: with 0 and
						// 100 the range is rows 0 to 99, and the progress span is 99.
						sheet.indexFirstRow = (int)index.FirstRowOffset;
						sheet.indexLastRow = (int)index.LastRowOffset - 1;
						rowBlocks = index.RowOffsets;
					}
					break;

				case RecordType.DefaultRowHeight:
					sheet.defaultRowHeight = (record as ShortRecord).SecondWord;
					break;

				case RecordType.DefColWidth:
					// DefColWidth is scaled by 256, while StandardWidth below is stored as it is:
					// a value of 8 becomes 2048.
					sheet.standardColumnWidth = (record as WordRecord).Value * 256u;
					break;

				case RecordType.ColInfo:
					{
						// Here FirstRow to LastRow is the column range, FirstColumn the width,
						// LastColumn the format index and Reserved the outline level. A LastRow of
						// 256 sets the sheet's last-cell format, font and default column width
						// instead of single columns.
						DimensionsRecord columnInfo = (DimensionsRecord)record;
						if (columnInfo.LastRow == 256) // default for all columns
						{
							ExtendedFormat newLatestCellFormat = null;
							SpreadsheetFont newLatestCellFont = null;
							ResolveFontAndFormat(sheet.parentWorkbook, ref newLatestCellFormat, ref newLatestCellFont, columnInfo.LastColumn);
							sheet.lastCellFormat = newLatestCellFormat;
							sheet.lastCellFont = newLatestCellFont;
							sheet.DefaultColumnWidth = columnInfo.FirstColumn;
						}
						else
						{
							for (int ci = columnInfo.FirstRow; ci <= columnInfo.LastRow; ci++)
							{
								sheet.Columns[ci].width = columnInfo.FirstColumn;
								sheet.Columns[ci].outlineLevel = columnInfo.Reserved;
								ResolveFontAndFormat(sheet.parentWorkbook, ref sheet.Columns[ci].format, ref sheet.Columns[ci].font, columnInfo.LastColumn);
							}
						}
					}
					break;

				case RecordType.Dimensions:
					{
						ChunkRecord dimensions = (ChunkRecord)record;
						((ShowFlagRecord)dimensions).IsEnabled = biffVersion == 1536;
						sheet.dimensionsValue = dimensions.Count;
					}
					break;

				case RecordType.StandardWidth:
					sheet.standardColumnWidth = (record as SheetRefRecord).Code;
					break;

				case RecordType.Window2:
					{
						StyleInfoRecord window2 = (StyleInfoRecord)record;
						((ShowFlagRecord)window2).IsEnabled = biffVersion == 1536;
						sheet.ViewOptions.options = window2.Attributes;
						// Version 1536 stores the gridline colour as a palette index in Width;
						// other versions store the colour itself in Foreground.
						if (biffVersion == 1536)
							sheet.ViewOptions.gridlinesColor = XLSPallette.GetColorFromIndex(window2.Width, true);
						else
							sheet.ViewOptions.gridlinesColor = window2.Foreground;
						sheet.ViewOptions.pageBreakZoom = window2.Height;
						sheet.ViewOptions.Zoom = window2.Spacing;
					}
					break;

				case RecordType.Scl:
					// Whichever of Window2 and Scl comes last in the sheet sets the zoom.
					sheet.ViewOptions.Zoom = (record as ProgressRecord).Percent;
					break;

				case RecordType.Pane:
					{
						PaneRecord pane = (PaneRecord)record;
						sheet.ViewOptions.ActivePane = pane.ActivePane;
						sheet.ViewOptions.SplitColumn = pane.LeftColumn;
						sheet.ViewOptions.SplitRow = pane.TopRow;
						sheet.ViewOptions.splitPositionY = pane.YPosition;
						sheet.ViewOptions.splitPositionX = pane.XPosition;
					}
					break;

				case RecordType.Selection:
					{
						SelectionRecord selection = (SelectionRecord)record;
						PaneRecord2 selectedPane;
						// The selection's pane type picks a slot: bottom-right 3, top-right 1,
						// bottom-left 2 and any other value 0.
						switch (selection.Pane)
						{
							case PaneTypes.bottomRight:
								selectedPane = sheet.ViewOptions.Pane(3);
								break;
							case PaneTypes.topRight:
								selectedPane = sheet.ViewOptions.Pane(1);
								break;
							case PaneTypes.bottomLeft:
								selectedPane = sheet.ViewOptions.Pane(2);
								break;
							default:
								selectedPane = sheet.ViewOptions.Pane(0);
								break;
						}
						selectedPane.PaneType = selection.Pane;
						selectedPane.TopRow = selection.ActiveRow;
						selectedPane.LeftColumn = selection.ActiveColumn;
						selectedPane.Flags = (uint)selection.ScrollOffset;
						selectedPane.Selections = selection.SelectedRanges;
					}
					break;

				case RecordType.MergeCells:
					{
						MergedCellsRecord mergedCells = (MergedCellsRecord)record;
						for (ushort im = 0; im < mergedCells.RangeCount; im++)
							sheet.MergedCellRanges.Add(mergedCells.GetMergedRange(im));
					}
					break;

				case RecordType.HLink:
					sheet.Hyperlinks.Add(((HyperLinkRecord)record).ToHyperLink());
					break;

				case RecordType.HLinkTooltip:
					// A tooltip belongs to the hyperlink read just before it; without one, the
					// sheet data is rejected.
					if (sheet.Hyperlinks.Count < 1) throw new XLSInvalidDataException();
					sheet.Hyperlinks[sheet.Hyperlinks.Count - 1].ScreenTip = ((HyperLinkTooltipRecord)record).ScreenTip;
					break;

				case RecordType.BkHim:
					backgroundPicture = (ImageRecord)record;
					break;

				case RecordType.DVal:
					{
						// Each DVal record starts a new list and discards earlier entries. Dv
						// records then add to it, creating the list if no DVal came first, and
						// validations without ranges are dropped.
						sheet.AutoFilterRange = new ValidationList();
						SheetViewRecord view = (SheetViewRecord)record;
						sheet.AutoFilterRange.IsActive = view.IsLocked;
						sheet.AutoFilterRange.Offset = view.WindowWidth;
						sheet.AutoFilterRange.Length = view.WindowHeight;
					}
					break;

				case RecordType.Dv:
					{
						if (sheet.AutoFilterRange == null) sheet.AutoFilterRange = new ValidationList();
						DataValidationRecord validation = (DataValidationRecord)record;
						if (validation.RangeCount > 0)
							sheet.AutoFilterRange.Add(validation.ToValidation(workbook));
					}
					break;

				case RecordType.CondFmt:
					if (sheet.AutoFilterSort == null) sheet.AutoFilterSort = new SheetItemList();
					sheet.AutoFilterSort.Add(new RangeGroup((CellRangeRecord)record));
					break;

				case RecordType.Note:
					{
						if (sheet.notes == null) sheet.notes = new CellAddressList();
						// Only the cell position of each note is kept, taken from the record's
						// Type and Size.
						HeaderRecord note = (HeaderRecord)record;
						sheet.notes.Add(new CellAddress((int)note.Type, (int)note.Size));
					}
					break;

				case RecordType.Continue:
					// A Pls continuation is appended to the header format bytes read so far, and
					// the format collection is rebuilt from the joined bytes. A BkHim continuation
					// is merged into the image record, and Continues after any other kind are
					// skipped.
					switch (lastContinuableRecord)
					{
						case RecordType.Pls:
							byte[] headerData = sheet.PageSetup.headerFormatString.formatAsData;
							byte[] combined = new byte[headerData.Length + record.BodyLength];
							Array.Copy(headerData, 0, combined, 0, headerData.Length);
							Array.Copy(record.ReadBytes(0, record.BodyLength), 0, combined, headerData.Length, (int)record.BodyLength);
							sheet.PageSetup.headerFormatString = new FormatCollection(combined, workbook.codepageMode);
							break;
						case RecordType.BkHim:
							if (backgroundPicture != null) backgroundPicture.MergeRecord((EmptyRecord2)record);
							break;
					}
					break;

				case RecordType.ExternSheet:
					if (biffVersion != 1536)
					{
						ExternSheetTable externSheet = (ExternSheetTable)record;
						((ShowFlagRecord)externSheet).IsEnabled = false;
						externSheetCount++;
						// Same handling as in the globals, except that the reference is resolved
						// against this sheet instead of the workbook.
						FormatDefaults reference = workbook.References.ResolveReference(externSheet.ReadText(), null, sheet);
						int entry = workbook.externSheets.FindOrAddEntry(reference);
						externSheetCounters.Add(externSheetCount);
						externSheetIndexes.Add(entry);
					}
					break;

				case RecordType.FeatHdr:
					{
						SheetProtectionRecord protectionRecord = (SheetProtectionRecord)record;
						// Only version 2 headers supply the sheet protection settings.
						if (protectionRecord.Version == 2) sheet.sheetProtection = protectionRecord.SheetProtection;
					}
					break;

				case RecordType.Feat:
					{
						RangeListRecord rangeList = (RangeListRecord)record;
						// Only features whose FirstIndex is 2 and that carry an optional reference
						// become named ranges.
						if (rangeList.FirstIndex == 2)
						{
							if (sheet.namedRanges == null) sheet.namedRanges = new ElementList();
							EntryView entry = rangeList.OptionalReference;
							if (entry != null) sheet.namedRanges.Add(new NamedRange(rangeList.Ranges, entry.Label, entry.Identifier));
						}
					}
					break;

				case RecordType.Row:
					// skip the cell blocks, they are read through the index
					if (!isEncrypted && rowBlocks.Length != 0)
					{
						// The jump to the last cell block is kept only if a DbCell record sits
						// there. Otherwise the walk resumes after the Row record, and if reading
						// there throws, the index is dropped too. Encrypted sheets never jump, so
						// every body is decrypted in place before the second pass.
						int savedOffset = offset;
						offset = (int)rowBlocks[rowBlocks.Length - 1];
						try
						{
							if (offset > data.Length || ReadRecordAt(offset).RecordKind != RecordType.DbCell)
								offset = savedOffset;
						}
						catch (Exception)
						{
							rowBlocks = new uint[0];
							offset = savedOffset;
						}
					}
					break;

				case RecordType.MsoDrawing:
					break;
			}
			// Continue records do not replace the remembered kind, so a chain of continuations all
			// extend the same record.
			if (record.RecordKind != RecordType.Continue) lastContinuableRecord = record.RecordKind;
		}

		if (backgroundPicture != null)
			sheet.BackgroundPicture = backgroundPicture.Image as System.Drawing.Bitmap;
		// The first pass has already decrypted this sheet's bodies in place, so the later passes
		// turn decryption off and read data as it now stands; the flag is restored at the end.
		bool wasEncrypted = isEncrypted;
		isEncrypted = false;
		sheet.BofRecords.Add(new RecordIndexEntry((ushort)record.RecordKind, record.HeaderOffset));
		// For the last sheet, an Eof stop sets the end to its header offset plus 5: an Eof at 5000
		// gives 5005.
		if (workbook.Worksheets.Count - 1 == iter && record.RecordKind == RecordType.Eof)
			sheet.StreamEndOffset = record.HeaderOffset + 4 + 1;
		// Row span from the Index record, used only to scale load progress.
		int rowSpan = sheet.indexLastRow - sheet.indexFirstRow;

		// Back to the sheet start and past its BOF; the index pass below works only through
		// ReadRecordAt with its own offsets.
		Seek(sheet.StreamStartOffset, SeekOrigin.Begin);
		record = ReadRecord();

		if (rowBlocks.Length != 0)
		{
			try
			{
				int lastRow = 0;
				for (int block = 0; block < rowBlocks.Length; block++)
				{
					// Each block offset points at a cell-block record whose DataLength is used as
					// the offset of the block's first row record. Row records are read until a
					// record of another class appears.
					OffsetTableRecord cellBlock = (OffsetTableRecord)ReadRecordAt((int)rowBlocks[block]);
					offset = cellBlock.DataLength;
					while (true)
					{
						RecordBase rowRecord = ReadRecordAt(offset);
						offset += rowRecord.TotalLength;
						ColumnInfoRecord row = rowRecord as ColumnInfoRecord;
						if (row == null) break;
						sheet.Rows[row.RowIndex].height = row.Width;
						sheet.Rows[row.RowIndex].flags = row.XfIndex;
						// Bit 128 of a row's flags marks a row with its own format, whose index
						// comes from OutlineLevel.
						if ((row.XfIndex & 128) == 128)
							ResolveFontAndFormat(sheet.parentWorkbook, ref sheet.Rows[row.RowIndex].format, ref sheet.Rows[row.RowIndex].font, row.OutlineLevel);
					}

					if (cellBlock.Offsets.Length == 0) continue;
					// Offsets[0] is taken as the block's first cell record. Cells are then read
					// until the next cell-block record or an EmptyBiffRecord.
					offset = (int)cellBlock.Offsets[0];

					while (true)
					{
						RecordBase cellRecord = ReadRecordAt(offset);
						offset += cellRecord.TotalLength;
						if (cellRecord is OffsetTableRecord)
							break;
						if (cellRecord is EmptyBiffRecord)
						{
							// For the last sheet, an EmptyBiffRecord inside the cell data fixes
							// the end at its header offset plus 4.
							if (iter == workbook.Worksheets.Count - 1) sheet.StreamEndOffset = cellRecord.HeaderOffset + 4;
							break;
						}

						if (cellRecord is MergedRangeRecord)
						{
							if (sheet.mergedRangeRecords == null) sheet.mergedRangeRecords = new MergedRangeTable();
							MergedRangeRecord mergedRange = (MergedRangeRecord)cellRecord;
							// Merged range and block header records are kept in tables keyed by
							// two of their numbers joined with a separator string.
							sheet.mergedRangeRecords.Add(mergedRange.FirstRow.ToString() + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + mergedRange.FirstColumn.ToString(), mergedRange);
						}
						else if (cellRecord is BlockHeaderRecord)
						{
							if (sheet.blockHeaderRecords == null) sheet.blockHeaderRecords = new BlockHeaderTable();
							BlockHeaderRecord blockHeader = (BlockHeaderRecord)cellRecord;
							sheet.blockHeaderRecords.Add(blockHeader.Index.ToString() + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + blockHeader.Style.ToString(), blockHeader);
						}
						else
						{
							IndexedCellRecord cell = cellRecord as IndexedCellRecord;
							if (cell == null) continue;

							// The first cell of a shared formula group is followed by the record
							// holding the shared payload. When the key built from the sheet name
							// and the token's two indices is new, that record is stored and
							// stepped over, so it is not read as a cell; later cells of the group
							// find the key already present.
							if (cell.RecordKind == RecordType.Formula && ((FormulaRecord)cell).IsShared)
							{
								ReferenceToken token = (ReferenceToken)FormulaToken.Create(((FormulaRecord)cell).FormulaTokens, 2);
								uint firstIndex = token.FirstIndex;
								uint secondIndex = token.SecondIndex;
								string key = sheet.Name + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + firstIndex.ToString() + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + secondIndex.ToString();
								if (!sharedFormulas.ContainsKey(key))
								{
									CellValueRecord sharedFormula = ReadRecordAt(offset) as CellValueRecord;
									sharedFormulas.Add(key, sharedFormula.Payload);
									offset += sharedFormula.TotalLength;
								}
							}
							ApplyCellRecord(sheet, cell);
							// Progress is reported when a callback is set, the previous row is a
							// multiple of progressStep and the row has changed. Sheet index 1 of 2
							// at row 50 with span 100 reports (0.5 + 1) / 2 times 100 = 75.
							if (workbook.CreatedBy.LoadProgress != null && lastRow % workbook.CreatedBy.progressStep == 0 && lastRow != cell.Row)
							{
								workbook.CreatedBy.LoadProgress.Invoke(((double)cell.Row / (double)rowSpan + iter) / workbook.Worksheets.Count * 100d);
							}
							lastRow = (int)cell.Row;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception in the index pass empties rowBlocks, so the sequential pass below
				// rereads the whole sheet; cells applied before the failure are applied again.
				rowBlocks = new uint[0];
			}
		}

		if (rowBlocks.Length == 0)
		{
			// Sequential pass for sheets without a usable index: from the BOF, every record is
			// read with ReadRecord until an EmptyBiffRecord, and the terminating record also goes
			// through the switch.
			Seek(sheet.StreamStartOffset, SeekOrigin.Begin);
			record = ReadRecord();
			while (!(record is EmptyBiffRecord))
			{
				// Each iteration reads the next record before the switch, so the loop test looks
				// at the record handled in the previous iteration.
				record = ReadRecord();
				switch (record.RecordKind)
				{
					case RecordType.ColWidth:
						{
							VersionRecord columnWidth = (VersionRecord)record;
							// Major to Minor is the column range and Build the width.
							for (int ci = columnWidth.Major; ci <= columnWidth.Minor; ci++)
								sheet.Columns[ci].width = columnWidth.Build;
						}
						break;

					case RecordType.ColInfo:
						{
							DimensionsRecord columnInfo = (DimensionsRecord)record;
							// Here every ColInfo is applied column by column, including one whose
							// LastRow is 256.
							for (int ci = columnInfo.FirstRow; ci <= columnInfo.LastRow; ci++)
							{
								sheet.Columns[ci].width = columnInfo.FirstColumn;
								sheet.Columns[ci].outlineLevel = columnInfo.Reserved;
								ResolveFontAndFormat(sheet.parentWorkbook, ref sheet.Columns[ci].format, ref sheet.Columns[ci].font, columnInfo.LastColumn);
							}
						}
						break;

					case RecordType.Row:
						{
							ColumnInfoRecord row = record as ColumnInfoRecord;
							sheet.Rows[row.RowIndex].height = row.Width;
							sheet.Rows[row.RowIndex].flags = row.XfIndex;
							if ((row.XfIndex & 128) == 128)
								ResolveFontAndFormat(sheet.parentWorkbook, ref sheet.Rows[row.RowIndex].format, ref sheet.Rows[row.RowIndex].font, row.OutlineLevel);
						}
						break;

					default:
						{
							IndexedCellRecord cell = record as IndexedCellRecord;
							if (cell == null) break;

							// When the key is new, the next record is consumed whatever its class,
							// and it is stored only if it is a CellValueRecord.
							if (cell.RecordKind == RecordType.Formula && ((FormulaRecord)cell).IsShared)
							{
								ReferenceToken token = (ReferenceToken)FormulaToken.Create(((FormulaRecord)cell).FormulaTokens, 2);
								uint firstIndex = token.FirstIndex;
								uint secondIndex = token.SecondIndex;
								string key = sheet.Name + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + firstIndex.ToString() + StringTable3.GetString("jbfkUr9KhG3rmwhBsOsmwqA1PC52raA3QRMad9Js8Df2tBe1TaHf3X93Eu9hLQxc2B4GrI3yR5YCV", 58148) + secondIndex.ToString();
								if (!sharedFormulas.ContainsKey(key))
								{
									record = ReadRecord();
									if (record is CellValueRecord)
									{
										CellValueRecord sharedFormula = record as CellValueRecord;
										sharedFormulas.Add(key, sharedFormula.Payload);
									}
								}
							}
							ApplyCellRecord(sheet, cell);
						}
						break;
				}
			}
			// For the last sheet, the end is the header offset of the terminating record plus 4.
			if (iter == workbook.Worksheets.Count - 1)
				sheet.StreamEndOffset = record.HeaderOffset + 4;
		}

		// Protection comes from the sheet's Protect record, or stays 0 when the sheet has none.
		sheet.protectionValue = protection;
		isEncrypted = wasEncrypted;
	}

	internal void ApplyCellRecord(Worksheet sheet, IndexedCellRecord record)
	{
		// The cell at the record's row and column gets the record's format index and the matching
		// font and format before its value is set; the multi-cell records below repeat this per
		// column.
		Cell cell = sheet.Cell((int)record.Row, (int)record.Column);
		cell._formatIndex = record.XfIndex;
		ResolveFontAndFormat(sheet.parentWorkbook, ref cell._format, ref cell._font, record.XfIndex);

		switch (record.RecordKind)
		{
			case RecordType.Number:
				cell._celltype = CellType.NUMBER;
				cell._number = ((NumberRecord)record).NumericValue;
				return;

			case RecordType.OldLabel:
				{
					DataFormatRecord label = (DataFormatRecord)record;
					cell._celltype = CellType.LABEL;
					cell._text = label.Name;
					// The label's rotation and alignment are folded into a new format copied from
					// the resolved one.
					cell._format = new ExtendedFormat(cell._format, label.Rotation, label.Alignment);
				}
				return;

			case RecordType.Label:
				{
					cell._celltype = CellType.LABEL;
					LabelRecord label = (LabelRecord)record;
					((ShowFlagRecord)label).IsEnabled = sheet.parentWorkbook.codepageMode;
					cell._text = label.Text;
				}
				return;

			case RecordType.RString:
				{
					cell._celltype = CellType.LABEL;
					FormattedStringRecord formatted = (FormattedStringRecord)record;
					((ShowFlagRecord)formatted).IsEnabled = sheet.parentWorkbook.codepageMode;
					cell._text = formatted.Text;
					// Rich text is built from the record's format runs, with the cell font as the
					// base.
					cell._richText = FormatResolver.ApplyRunFormats(formatted.Text, formatted.FormatRuns, cell._font);
				}
				return;

			case RecordType.LabelSst:
				{
					cell._celltype = CellType.LABEL;
					// The index selects an entry of the string table decoded at the end of the
					// globals; a missing entry leaves the text unset. Phonetic entries also get
					// rich text built from their ranges.
					ReferenceRecord2 entry = stringTableRecord.GetEntry(((ExternSheetReference)record).ExternSheetIndex);
					if (entry != null)
					{
						cell._text = entry.Text;
						if (entry.HasPhonetic) cell._richText = FormatResolver.ApplyRunFormats(entry.Text, entry.Ranges, cell._font);
					}
				}
				return;

			case RecordType.Rk:
				cell._celltype = CellType.RK;
				cell._number = ((RkNumberRecord)record).Number;
				return;

			case RecordType.MulRk:
				{
					RkTableRecord rkTable = (RkTableRecord)record;
					// Columns from the record's first column to LastEntry each get their own
					// format index and value, so the first column is resolved again with its own
					// index.
					for (int col = record.Column; col <= rkTable.LastEntry; col++)
					{
						cell = sheet.Cell((int)record.Row, col);
						cell._celltype = CellType.RK;
						cell._formatIndex = rkTable.GetRowIndex((ushort)col);
						ResolveFontAndFormat(sheet.parentWorkbook, ref cell._format, ref cell._font, cell._formatIndex);
						cell._number = rkTable.GetRkValue((ushort)col);
					}
				}
				return;

			case RecordType.Blank:
				cell._celltype = CellType.BLANK;
				return;

			case RecordType.MulBlank:
				{
					CellOffsetRecord blanks = (CellOffsetRecord)record;
					// Same per-column walk as MulRk, up to TrailingValue, setting only the blank
					// type and the format.
					for (int col = record.Column; col <= blanks.TrailingValue; col++)
					{
						cell = sheet.Cell((int)record.Row, col);
						cell._celltype = CellType.BLANK;
						cell._formatIndex = blanks.GetCellOffset((ushort)col);
						ResolveFontAndFormat(sheet.parentWorkbook, ref cell._format, ref cell._font, cell._formatIndex);
					}
				}
				return;

			case RecordType.BoolErr:
				{
					ExtendedCellRecord boolErr = (ExtendedCellRecord)record;
					// Level 0 is a boolean, true when Flags is 1, set through the Value property.
					// Otherwise Flags is an error code, stored as both type and number, and its
					// text comes from FormulaErrorConverter.
					if (boolErr.Level == 0)
						cell.Value = boolErr.Flags == 1;
					else
					{
						cell._type = boolErr.Flags;
						cell._number = cell._type;
						cell._text = FormulaErrorConverter.FormulaErrorToText(cell._type);
						cell._celltype = CellType.BOOLERR;
					}
				}
				return;

			case RecordType.Formula:
				{
					FormulaRecord formula = (FormulaRecord)record;
					formula.FormulaEncoding = encoding;
					// The cached result decides _resultType: string 0, bool 1, error 2, null 3
					// with empty text, double 5. A bool also gets number 1 or 0 and its ToString
					// text.
					object value = formula.Value;
					if (value == null)
					{
						cell._text = string.Empty;
						cell._resultType = 3;
					}
					else if (value is double)
					{
						cell._number = (double)value;
						cell._resultType = 5;
					}
					else if (value is FORMULAERROR)
					{
						cell._type = (byte)value;
						cell._number = (byte)value;
						cell._text = FormulaErrorConverter.FormulaErrorToText((byte)value);
						cell._resultType = 2;
					}
					else if (value is bool)
					{
						cell._number = (bool)value ? 1 : 0;
						cell._text = value.ToString();
						cell._resultType = 1;
					}
					else if (value is string)
					{
						cell._text = (string)value;
						cell._resultType = 0;
					}

					// A shared formula looks up the payload in sharedFormulas under a key built
					// from the sheet name and its reference token's two indices. Its token bytes
					// are derived from that payload and this cell's row and column. ReadWorksheet
					// must have stored the payload before this call.
					if (formula.IsShared)
					{
						ReferenceToken token = (ReferenceToken)FormulaToken.Create(formula.FormulaTokens, 2);
						uint firstIndex = token.FirstIndex;
						uint secondIndex = token.SecondIndex;
						uint row = formula.Row;
						uint column = formula.Column;
						byte[] formulaData = FormulaParser.OffsetFormulaBytes(sharedFormulas[string.Concat(new string[] { sheet.Name, StringTable3.GetString("", 61056), firstIndex.ToString(), StringTable3.GetString("", 61056), secondIndex.ToString() })], row, column);
						cell._formulaData = formulaData;
						cell._formula = FormulaParser.ParseTokens(formulaData, sheet.parentWorkbook, null);
					}
					else
					{
						cell._formulaData = formula.FormulaTokens;
						cell._formula = FormulaParser.ParseTokens(formula.FormulaTokens, sheet.parentWorkbook, null);
					}
					cell._celltype = CellType.FORMULA;
					cell._formulaFlags = formula.Flags;
				}
				return;

			default:
				return;
		}
	}

	private void ResolveFontAndFormat(Workbook workbook, ref ExtendedFormat format, ref SpreadsheetFont font, ushort index)
	{
		// A format index outside the loaded table is rejected as invalid data.
		if (CellEntries != null && index >= CellEntries.Count)
			throw new XLSInvalidDataException();
		// Format index 15 reuses the workbook's first extended format rather than adding
		// CellEntries[15]. Other indices add their entry to the workbook's formats and keep the
		// returned instance.
		if (index == 15)
		{
			format = workbook.ExtendedFormats[0];
			// Font indices above 4 are shifted down by one for the FontTable lookup: fontIndex 6
			// reads FontTable[5], while 4 and 5 both read FontTable[4].
			if (format.fontIndex > 4) font = workbook.Fonts.Add(FontTable[format.fontIndex - 1]);
			else font = workbook.Fonts.Add(FontTable[format.fontIndex]);
		}
		else if (CellEntries != null)
		{
			format = workbook.ExtendedFormats.Add(CellEntries[index]);
			if (format.fontIndex > 4) font = workbook.Fonts.Add(FontTable[format.fontIndex - 1]);
			else font = workbook.Fonts.Add(FontTable[format.fontIndex]);
		}

		// Only entries flagged as extended search FormatExtensions. The first extension whose
		// SeriesIndex equals the format index is applied, and the search stops.
		if (!CellEntries[index].hasExtension)
			return;

		for (int k = 0; k < FormatExtensions.Count; k++)
		{
			if (FormatExtensions[k].SeriesIndex == index)
			{
				format.ApplyExtension(FormatExtensions[k]);
				return;
			}
		}
	}

	#endregion Reading

	#region Writing

	public void WriteWorkbook(Workbook workbook)
	{
		// A ChartBiffWriter is constructed for every chart of every sheet before anything is
		// written, and the instances are not kept.
		for (int k = 0; k < workbook.Worksheets.Count; k++)
		{
			if (workbook.Worksheets[k].Charts != null)
			{
				for (int m = 0; m < workbook.Worksheets[k].Charts.Count; m++)
					new ChartBiffWriter(workbook.Worksheets[k].Charts[m]);
			}
		}

		// The output is encrypted only for a nonempty password other than
		// KeyDerivation.passwordAsWritten, which is the value set while reading files that opened
		// without a usable password.
		if (workbook.Password != null && workbook.Password != "" && workbook.Password != KeyDerivation.passwordAsWritten)
		{
			isEncrypted = true;
			password = workbook.Password;
		}
		else
			isEncrypted = false;

		if (!workbook.CreatedBy.License.IsLicenseValid)
		{
			// Without a valid license, a notice sheet is added unless a sheet of that name exists.
			// Its first 15 rows in the first column get the version text in bold red 12-point
			// type.
			if (workbook.Worksheets[StringTable3.GetString("", 61202)] == null)
			{
				Worksheet notice = workbook.Worksheets.Add(StringTable3.GetString("", 61202));
				for (int row = 0; row < 15; row++)
				{
					notice.Cell(row, 0).Value = TrialLicense.BuildVersionText();
					notice.Cell(row, 0).Font = new System.Drawing.Font(StringTable3.GetString("", 62221), 12f, System.Drawing.FontStyle.Bold);
					notice.Cell(row, 0).FontColor = System.Drawing.Color.Red;
				}
			}
		}

		// Taken after the notice sheet is added, so that sheet gets a bound sheet record and a
		// stream too.
		int sheetCount = workbook.Worksheets.Count;
		// Palette used to map font and format colours while formats are prepared and written.
		ColorPalette palette = new ColorPalette(workbook.Colors);
		Writer.Reset();
		uint stringCount = 0;
		ByteList stringTable = new ByteList();
		int current = 0;
		int start, end;
		RecordIndexEntryList records = null;

		// Round-trip branch. When there are source bytes and a record index from loading, runs of
		// unchanged records are copied from data between index positions, and only the records the
		// model owns are written fresh. current walks BofRecords; its entry 0, the globals BOF, is
		// replaced by the new header.
		if (data != null && workbook.BofRecords.Count > 0)
		{
			Writer.Position = (int)workbook.Worksheets[0].StreamStartOffset * 2;
			Writer.WriteRecordHeader(BofType.WorkbookGlobals);
			current++;
			if (workbook.ReadOnlyRecommended && workbook.structureProtectionType != 0) WriteProtection();
			if (isEncrypted) WriteEncryption(password, workbook);

			while (workbook.BofRecords[current].Index == 134 || workbook.BofRecords[current].Index == 47) current++;
			// After records of kinds 134 and 47 are skipped, the copy starts here. These are the
			// kinds WriteProtection and WriteEncryption produce, so they are not written twice.
			start = workbook.BofRecords[current].Value;
			// For read-only recommended files, the records before the first of kinds 92, 91 or 66
			// are copied. These are the kinds WriteAccess, WriteSheetProtection and WriteCodePage
			// write. New access and protection records follow, and copying resumes from that
			// point.
			if (workbook.ReadOnlyRecommended)
			{
				while (workbook.BofRecords[current].Index != 92 && workbook.BofRecords[current].Index != 91 && workbook.BofRecords[current].Index != 66) current++;
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
				WriteAccess(workbook);
				WriteSheetProtection(workbook);
				while (workbook.BofRecords[current].Index == 134 || workbook.BofRecords[current].Index == 47) current++;
				start = workbook.BofRecords[current].Value;
			}

			while (workbook.BofRecords[current].Index != 25 && workbook.BofRecords[current].Index != 18 && workbook.BofRecords[current].Index != 19 && workbook.BofRecords[current].Index != 61 && workbook.BofRecords[current].Index != 49) current++;
			end = workbook.BofRecords[current].Value;
			WriteOriginalRange(start, end);
			if (workbook.Excel97PasswordHash != 0) WriteWindowProtection(workbook);

			while (workbook.BofRecords[current].Index != 61 && workbook.BofRecords[current].Index != 49) current++;
			// A workbook window record is rebuilt from its source bytes with the current active
			// tab. The records after it are copied up to the first of kind 49.
			if (workbook.BofRecords[current].Index == 61)
			{
				WorkbookViewRecord view = new WorkbookViewRecord(data, (uint)workbook.BofRecords[current].Value);
				view.ActiveTab = workbook.activeSheetIndex;
				Writer.WriteBytes(view.CopyRecordBytes());
				current++;
				start = workbook.BofRecords[current].Value;
				while (workbook.BofRecords[current].Index != 49) current++;
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
			}

			// Formats are prepared before strings and format records are written, so every cell
			// has its format index before the tables go out. The source records in this stretch
			// are skipped, not copied.
			PrepareFormats(workbook, palette);
			stringCount = WriteSharedStrings(workbook);
			WriteFormats(palette);
			WriteNumberFormats(workbook.numberFormats);
			WriteCellFormats();

			while (workbook.BofRecords[current].Index != 659 && workbook.BofRecords[current].Index != 2173) current++;
			// Copying resumes at the first style record (kind 659, as WriteDefaultStyle writes, or
			// 2173) and runs to the palette, kind 352 or the first bound sheet. The palette is
			// written from the model, a source palette record is skipped, and a kind 352 record is
			// copied on its own.
			start = workbook.BofRecords[current].Value;
			while (workbook.BofRecords[current].Index != 146 && workbook.BofRecords[current].Index != 352 && workbook.BofRecords[current].Index != 133) current++;
			end = workbook.BofRecords[current].Value;
			WriteOriginalRange(start, end);
			WritePalette(workbook.Colors);
			if (workbook.BofRecords[current].Index == 146) current++;
			if (workbook.BofRecords[current].Index == 352)
			{
				start = workbook.BofRecords[current].Value;
				current++;
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
			}
			// The string table is built now, with the current output length as the base of its
			// ExtSst positions. It is written after the names and drawings.
			stringTable = BuildSharedStringTable(stringCount, Writer.Length);
		}
		else
		{
			// Fresh branch: every globals record is generated from the model in a fixed order.
			PrepareFormats(workbook, palette);
			Writer.WriteRecordHeader(BofType.WorkbookGlobals);
			if (workbook.ReadOnlyRecommended && workbook.structureProtectionType != 0) WriteProtection();
			if (isEncrypted) WriteEncryption(password, workbook);
			WriteInterfaceHeader();
			WriteAccess(workbook);
			if (workbook.ReadOnlyRecommended)
			{
				WriteSheetProtection(workbook);
			}
			WriteCodePage();
			WriteCalcSettings();
			WriteSheetTabIds(workbook.Worksheets.Count);
			WriteWindowProtection(workbook);
			WriteWorkbookWindow(workbook);
			WriteBackup();
			WriteHideObjects();
			WriteDate1904(workbook.date1904);
			WritePrecision(true);
			WriteRefreshAll(false);
			WriteBookBool();
			stringCount = WriteSharedStrings(workbook);
			WriteFormats(palette);
			WriteNumberFormats(workbook.numberFormats);
			WriteCellFormats();
			WriteStyles();
			WritePalette(workbook.Colors);
			WriteUsesElfs();
			stringTable = BuildSharedStringTable(stringCount, Writer.Length);
		}

		for (int s = 0; s < sheetCount; s++)
		{
			// Each bound sheet is written with offset 0, and boundSheetOffset remembers where that
			// field lies, just past the 4-byte header. With Writer.Length at 2000 the field sits
			// at 2004; it is patched once the sheet stream's position is known.
			workbook.Worksheets[s].boundSheetOffset = Writer.Length + 4;
			WriteBoundSheet(workbook.Worksheets[s], 0);
		}

		// Round trip: past the source bound sheets, records are copied up to the first of kinds
		// 140 (WriteCountry), 430, 24, 449, 235, 252 or 10. This happens only when bound sheets
		// preceded, at least one record lies between and the stop is not 10; a stop at 10 rewinds
		// current to just after the bound sheets.
		if (current != 0)
		{
			while (workbook.BofRecords[current].Index == 133) current++;
			int firstAfterSheets = current;
			while (workbook.BofRecords[current].Index != 140 && workbook.BofRecords[current].Index != 430 && workbook.BofRecords[current].Index != 24 && workbook.BofRecords[current].Index != 449 && workbook.BofRecords[current].Index != 235 && workbook.BofRecords[current].Index != 252 && workbook.BofRecords[current].Index != 10) current++;
			if (workbook.BofRecords[firstAfterSheets - 1].Index == 133 && current - firstAfterSheets > 0 && workbook.BofRecords[current].Index != 10)
			{
				start = workbook.BofRecords[firstAfterSheets].Value;
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
			}
			else if (workbook.BofRecords[current].Index == 10)
				current = firstAfterSheets;
		}

		// Country, external references, the extern sheet table and defined names are always
		// written from the model.
		WriteCountry(workbook.regionalSettings, SpreadsheetUtils.GetCodeFromCulture(workbook.Locale));

		// References are serialized only when an extern sheet table exists, all of them before the
		// table itself.
		if (workbook.externSheets != null)
		{
			for (int r = 0; r < workbook.References.Count; r++)
				Writer.WriteBytes(workbook.References[r].Serialize());
			Writer.WriteBytes(workbook.externSheets.CopyRecordBytes());
		}

		if (workbook.Names != null)
		{
			for (int n = 0; n < workbook.Names.Count; n++)
			{
				Writer.WriteBytes(workbook.Names[n].ToRecordBytes());
				// A name comment record follows its name only when the comment is nonempty.
				if (workbook.Names[n].Comment != null && workbook.Names[n].Comment.Length > 0)
					Writer.WriteBytes(workbook.Names[n].ToCommentBytes());
			}
		}

		// Round trip: kinds already written or regenerated are skipped, and the source records
		// from there up to the string table (kind 252, as BuildSharedStringTable writes) are
		// copied. With no string table left in the index, the copy runs to the last entry and
		// current is reset to 0, which turns off the later round-trip steps.
		if (current != 0)
		{
			while (workbook.BofRecords[current].Index == 133 || workbook.BofRecords[current].Index == 140 || workbook.BofRecords[current].Index == 430 || workbook.BofRecords[current].Index == 23 || workbook.BofRecords[current].Index == 35 || workbook.BofRecords[current].Index == 89 || workbook.BofRecords[current].Index == 90 || workbook.BofRecords[current].Index == 24 || workbook.BofRecords[current].Index == 2196) current++;
			start = workbook.BofRecords[current].Value;
			while (workbook.BofRecords[current].Index != 252 && current < workbook.BofRecords.Count - 1) current++;
			if (current < workbook.BofRecords.Count - 1)
			{
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
			}
			else
			{
				end = workbook.BofRecords[workbook.BofRecords.Count - 1].Value;
				WriteOriginalRange(start, end);
				current = 0;
			}
		}

		// Drawings are generated from the model when the round trip has ended or the source had no
		// drawing group, and only if some sheet has pictures or charts.
		if (current == 0 || !workbook.hasDrawingGroup)
		{
			bool hasPictures = false;
			bool hasCharts = false;
			for (int s = 0; s < workbook.Worksheets.Count; s++)
			{
				if (workbook.Worksheets[s].Pictures != null && workbook.Worksheets[s].Pictures.Count > 0) hasPictures = true;
				if (workbook.Worksheets[s].Charts != null && workbook.Worksheets[s].Charts.Count > 0) hasCharts = true;
			}
			if (hasPictures | hasCharts)
			{
				DrawingObjects = new OfficeDrawingWriter(workbook);
				WriteDrawings(DrawingObjects);
			}
		}

		// The string table built earlier, which is empty when no label cells were found.
		Writer.WriteBytes(stringTable.ToArray());

		// Round trip: after the ExtSst entry (kind 255), source records are copied up to kind 10.
		// The copy restarts after any run beginning with kind 2172, so that run and everything
		// before it are left out.
		if (current != 0)
		{
			while (current < workbook.BofRecords.Count && workbook.BofRecords[current].Index != 255) current++;
			if (current < workbook.BofRecords.Count)
			{
				start = workbook.BofRecords[current + 1].Value;
				while (workbook.BofRecords[current].Index != 10)
				{
					if (workbook.BofRecords[current].Index == 2172)
					{
						while (workbook.BofRecords[current].Index == 2172 || workbook.BofRecords[current].Index == 2173) current++;
						start = workbook.BofRecords[current].Value;
					}
					else
						current++;
				}
				end = workbook.BofRecords[current].Value;
				WriteOriginalRange(start, end);
			}
		}

		Writer.WriteEmptyHeader();

		// Each sheet's bound sheet offset is patched with the current length before its stream is
		// appended, so the stored value is the absolute position of that sheet's stream.
		for (int s = 0; s < sheetCount; s++)
		{
			Writer.WriteAt(BitConverter.GetBytes((uint)Writer.Length), workbook.Worksheets[s].boundSheetOffset);
			Writer.WriteBytes(new SheetStreamWriter(workbook.Worksheets[s], (uint)Writer.Length, data, this).ToByteArray());
		}

		// Encryption runs over the finished plain output. The RC4 kinds derive an encrypted image
		// of the whole output from the salt WriteEncryption generated, and XOR derives its key
		// from the password.
		if (isEncrypted)
		{
			byte[] output = Writer.ToByteArray();
			switch (workbook.EncryptionType)
			{
				case EncryptionType.RC4:
					decryptedData = KeyDerivation.CalculateDecodedText(2, workbook.EncryptionKeyLength, salt, password, output);
					break;
				case EncryptionType.RC4Compatible:
					decryptedData = KeyDerivation.CalculateDecodedText(1, 128u, salt, password, output);
					break;
				case EncryptionType.XOR:
					xorKey = CryptoHelper.GetXORKEY(password);
					break;
			}

			uint pos = 0;
			uint total = (uint)output.Length;
			// Records are walked from the start. pos advances before the switch, so the XOR
			// position passed is the offset just past the record, as when reading. FilePass, BOF
			// and interface header records stay plain, and a BoundSheet keeps its first four body
			// bytes plain.
			while (pos < total)
			{
				RecordBase outputRecord = RecordBase.CreateRecord(output, pos);
				pos += (uint)outputRecord.TotalLength;
				switch (outputRecord.RecordKind)
				{
					case RecordType.FilePass:
					case RecordType.Bof:
					case RecordType.InterfaceHeader:
						break;
					case RecordType.BoundSheet:
						if (workbook.EncryptionType == EncryptionType.XOR)
							CryptoHelper.EncryptXORFromData(xorKey, output, outputRecord.BodyOffset + 4, outputRecord.BodyLength - 4, pos + 4u);
						else
							Array.Copy(decryptedData, outputRecord.BodyOffset + 4, output, outputRecord.BodyOffset + 4, outputRecord.BodyLength - 4);
						break;
					default:
						if (workbook.EncryptionType == EncryptionType.XOR)
							CryptoHelper.EncryptXORFromData(xorKey, output, outputRecord.BodyOffset, outputRecord.BodyLength, pos);
						else
							Array.Copy(decryptedData, outputRecord.BodyOffset, output, outputRecord.BodyOffset, (int)outputRecord.BodyLength);
						break;
				}
			}
			// The writer is refilled with the encrypted bytes.
			Writer.Reset();
			Writer.WriteBytes(output);
		}

		// Short outputs are padded with zeros to 4096 bytes: 3000 bytes gain 1096.
		if (Writer.Length < 4096)
		{
			Writer.WriteBytes(new byte[4096 - Writer.Length]);
		}

		// An instance without source bytes takes the output as its data.
		if (data == null)
			SetData(Writer.ToByteArray());
	}

	private void WriteOriginalRange(int start, int end)
	{
		// Copies data from start up to but not including end; an end equal to start copies
		// nothing.
		byte[] chunk = new byte[end - start];
		Array.Copy(data, start, chunk, 0, chunk.Length);
		Writer.WriteBytes(chunk);
	}

	private void PrepareFormats(Workbook workbook, ColorPalette palette)
	{
		// Without a loaded font table, five copies of the default font are used, so font indices 0
		// to 4 all refer to it.
		if (FontTable == null)
		{
			FontTable = new SpreadsheetFontTable();
			for (int i = 0; i < 5; i++)
				FontTable.Add(workbook.DefaultFont);
		}

		if (CellEntries == null)
		{
			// Without loaded formats, 15 style entries at indices 0 to 14 and one cell entry at 15
			// are created, which lines up with the index 15 case in ResolveFontAndFormat.
			CellEntries = new EntryTable();
			CellEntry styleEntry = new CellEntry(CellEntryKind.Style);
			for (int i = 0; i <= 14; i++)
				CellEntries.Add(styleEntry);
			CellEntries.Add(new CellEntry(CellEntryKind.Cell));
		}

		// Each sheet's default cell format, its columns, its used-range rows and their cells get a
		// format index. These indices are computed against the current tables, so this has to run
		// before the font and cell format records are written.
		for (int k = 0; k < workbook.Worksheets.Count; k++)
		{
			Worksheet sheet = workbook.Worksheets[k];
			if (sheet.lastCellFont != null && sheet.lastCellFormat != null)
			{
				sheet.lastCellFormatIndex = GetFormatIndex(sheet.lastCellFont, sheet.lastCellFormat, palette);
			}

			for (int m = 0; m < sheet.Columns.Items.Count; m++)
			{
				Column column = sheet.Columns[m];
				column.formatIndex = GetFormatIndex(column.font, column.format, palette);
			}

			if (sheet.UsedRangeRowMin > -1)
			{
				for (int r = sheet.UsedRangeRowMin; r <= sheet.UsedRangeRowMax; r++)
				{
					Row row = sheet.Rows[r];
					row.formatIndex = GetFormatIndex(row.font, row.format, palette);
					// The column loop runs only when ColumnMin is not negative, and empty slots
					// are skipped.
					for (int t = sheet.Rows[r].ColumnMin; t > -1 && t <= sheet.Rows[r].ColumnMax; t++)
					{
						Cell cell = sheet.Rows[r][t];
						if (cell != null)
						{
							cell._formatIndex = GetFormatIndex(cell._font, cell._format, palette);
						}
					}
				}
			}
		}
	}

	private ushort GetFormatIndex(SpreadsheetFont font, ExtendedFormat format, ColorPalette palette)
	{
		// The font's position in FontTable is combined with the format and palette to obtain the
		// entry index, which is narrowed to 16 bits.
		ushort fontIndex = FontTable.GetFontIndex(font);
		return (ushort)CellEntries.GetOrAddIndex(format, fontIndex, palette);
	}

	private void WriteWordRecord(ushort recordType, ushort value)
	{
		// Builds a record with a 2-byte body: kind, length 2, value. WriteWordRecord(66, 1200)
		// produces kind 66, length 2 and body 1200.
		byte[] record = new byte[6];
		BitConverter.GetBytes(recordType).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes(value).CopyTo(record, 4);
		Writer.WriteBytes(record);
	}

	internal void WriteWindowProtection(Workbook workbook)
	{
		// Five word records; the password hash and final protection value are narrowed to 16 bits.
		WriteWordRecord(25, (ushort)(workbook.ProtectWindows ? 1 : 0));
		WriteWordRecord(18, (ushort)(workbook.ProtectStructure ? 1 : 0));
		WriteWordRecord(19, (ushort)workbook.Excel97PasswordHash);
		WriteWordRecord(431, (ushort)(workbook.dialogProtectionFlag ? 1 : 0));
		WriteWordRecord(444, (ushort)workbook.finalPasswordProtection);
	}

	internal void WriteDrawings(OfficeDrawingWriter drawing)
	{
		ByteList stream = new ByteList();
		stream.AddRange(drawing.BuildDrawingStream());
		// A drawing stream longer than 8224 bytes is cut into 8224-byte chunks, each given a
		// 4-byte header. Inserts go from the end towards the start, so earlier positions stay
		// valid.
		if (stream.Count > 8224)
		{
			// With 20000 bytes, blocks is 2 and the remainder 3552. A kind 60 header with length
			// 3552 goes in at 16448, then headers with length 8224 go in at 8224 and at 0, both of
			// kind 235, because only chunks above index 1 get kind 60. An exact multiple of 8224
			// leaves a final header of length 0.
			int blocks = (int)Math.Floor(stream.Count / 8224d);
			int remainder = stream.Count - blocks * 8224;
			stream.InsertRange(blocks * 8224, BitConverter.GetBytes((ushort)remainder));
			stream.InsertRange(blocks * 8224, BitConverter.GetBytes((ushort)60));
			for (int f = blocks - 1; f >= 0; f--)
			{
				stream.InsertRange(8224 * f, BitConverter.GetBytes((ushort)8224));
				if (f > 1)
					stream.InsertRange(8224 * f, BitConverter.GetBytes((ushort)60));
				else
					stream.InsertRange(8224 * f, BitConverter.GetBytes((ushort)235));
			}
		}
		else
		{
			// A stream that fits gets one kind 235 header with its full length.
			stream.InsertRange(0, BitConverter.GetBytes((ushort)stream.Count));
			stream.InsertRange(0, BitConverter.GetBytes((ushort)235));
		}
		Writer.WriteBytes(stream.ToArray());
	}

	internal uint WriteSharedStrings(Workbook workbook)
	{
		// Rebuilds the unique-string table and the run formatter from FontTable, so FontTable must
		// already be set. Each label cell with a value in the used range counts once, duplicates
		// included, and stores its index in the table.
		SharedStrings = new SharedStringTable2();
		FormatResolver = new PageContext(FontTable);
		uint count = 0;
		for (int d = 0; d < workbook.Worksheets.Count; d++)
		{
			Worksheet sheet = workbook.Worksheets[d];
			if (sheet.UsedRangeRowMin > -1)
			{
				for (int f = sheet.UsedRangeRowMin; f <= sheet.UsedRangeRowMax; f++)
				{
					for (int g = sheet.Rows[f].ColumnMin; g > -1 && g <= sheet.Rows[f].ColumnMax; g++)
					{
						Cell cell = sheet.Cell(f, g);
						if (cell.Value != null && cell._celltype == CellType.LABEL)
						{
							// Texts over 32767 characters are rejected only when the option to
							// throw on format incompatibilities is set.
							if (workbook.CreatedBy.Options.ThrowExceptionsOnFormatIncompatibilities && cell._text.Length > 32767L)
								throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(ResourceStrings.StringTooLong, 32767u));
							count++;
							NameRecord2 entry;
							// Cells with rich text add their runs, encoded against the cell font,
							// to the entry.
							if (cell._richText != null && cell._richText != "")
							{
								byte[] runs = FormatResolver.EncodeText(cell._richText, cell._font);
								entry = new NameRecord2(cell._text, runs);
							}
							else
								entry = new NameRecord2(cell._text);
							cell._sharedStringIndex = SharedStrings.AddString(entry);
						}
					}
				}
			}
		}
		return count;
	}

	internal ByteList BuildSharedStringTable(uint totalCount, int streamOffset)
	{
		// With no strings, neither a string table nor an ExtSst is written.
		if (SharedStrings.Count <= 0)
			return new ByteList();

		ByteList sst = new ByteList();
		// String table header: kind 252, a length placeholder patched later, the total use count
		// and the unique count. The record lengths below include the 4-byte header, so 8228 means
		// a full 8224-byte body.
		sst.AddRange(BitConverter.GetBytes((ushort)252));
		sst.AddRange(BitConverter.GetBytes((ushort)0));
		sst.AddRange(BitConverter.GetBytes(totalCount));
		sst.AddRange(BitConverter.GetBytes((uint)SharedStrings.Count));

		ByteList extSst = new ByteList();
		// ExtSst header: kind 255, a length placeholder and 8, the number of strings per bucket
		// used below.
		extSst.AddRange(BitConverter.GetBytes((ushort)255));
		extSst.AddRange(BitConverter.GetBytes((ushort)0));
		extSst.AddRange(BitConverter.GetBytes((ushort)8));

		int sstRecordLength = sst.Count;
		int extRecordLength = extSst.Count;
		byte[] lengthBytes = new byte[2];

		for (int m = 0; m < SharedStrings.Count; m++)
		{
			// Every eighth string (m is 0, 8, 16 and so on) adds an ExtSst bucket. It holds the
			// string's absolute position, streamOffset plus the bytes built so far, and its offset
			// within the current string table record. A full ExtSst record is closed and continued
			// with a kind 60 header.
			if (Math.IEEERemainder((double)m, 8d) == 0d)
			{
				if (extRecordLength + 8 > 8228)
				{
					BitConverter.GetBytes((ushort)(extRecordLength - 4)).CopyTo(lengthBytes, 0);
					extSst[extSst.Count - extRecordLength + 2] = lengthBytes[0];
					extSst[extSst.Count - extRecordLength + 3] = lengthBytes[1];
					extSst.AddRange(BitConverter.GetBytes((ushort)60));
					extSst.AddRange(BitConverter.GetBytes((ushort)0));
					extRecordLength = 4;
				}
				extSst.AddRange(BitConverter.GetBytes((uint)(streamOffset + sst.Count)));
				extSst.AddRange(BitConverter.GetBytes((ushort)sstRecordLength));
				extSst.AddRange(BitConverter.GetBytes((ushort)0));
				extRecordLength += 8;
			}

			byte[] encoded = StringCodec.EncodeNameRecord(SharedStrings[m]);
			// A string that would overflow the current record is split across continuation records
			// of kind 60.
			if (sstRecordLength + encoded.Length > 8228)
			{
				bool hasRuns = SharedStrings[m].RichTextData != null && SharedStrings[m].RichTextData.Length != 0;
				// The first cut needs 3 bytes of room, or 5 with rich text; with less, the record
				// is closed as it stands and the string starts in the next one. Later cuts have no
				// minimum.
				int minimumSpace = hasRuns ? 5 : 3;
				int copied = 0;
				int remaining = encoded.Length;
				byte[] part;
				while (sstRecordLength + remaining > 8228)
				{
					int space = 8228 - sstRecordLength;
					if (space < minimumSpace)
					{
						BitConverter.GetBytes((ushort)(sstRecordLength - 4)).CopyTo(lengthBytes, 0);
						sst[sst.Count - sstRecordLength + 2] = lengthBytes[0];
						sst[sst.Count - sstRecordLength + 3] = lengthBytes[1];
						sst.AddRange(BitConverter.GetBytes((ushort)60));
						sst.AddRange(BitConverter.GetBytes((ushort)0));
						sstRecordLength = 4;
					}
					else if (hasRuns && remaining - space <= SharedStrings[m].RichTextData.Length)
					{
						// When the cut falls inside the rich-text run data, space shrinks so the
						// run bytes split on a 4-byte boundary, and the continuation carries no
						// flag byte. With 10 run bytes and 20 remaining, 14 bytes of space give
						// (10 - 20 + 14) % 4 = 0 and no padding, while 15 give 1 byte of padding.
						int padding = 0;
						if ((SharedStrings[m].RichTextData.Length - remaining + space) % 4 != 0)
						{
							padding = (SharedStrings[m].RichTextData.Length - remaining + space) % 4;
							space -= padding;
						}
						part = new byte[space];
						Array.Copy(encoded, copied, part, 0, space);
						sst.AddRange(part);
						remaining -= space;
						copied += space;
						// The record is full apart from the padding, so its length is 8228 minus
						// the padding minus the header.
						BitConverter.GetBytes((ushort)(8228 - padding - 4)).CopyTo(lengthBytes, 0);
						sst[sst.Count - 8228 + padding + 2] = lengthBytes[0];
						sst[sst.Count - 8228 + padding + 3] = lengthBytes[1];
						sst.AddRange(BitConverter.GetBytes((ushort)60));
						sst.AddRange(BitConverter.GetBytes((ushort)0));
						sstRecordLength = 4;
					}
					else
					{
						// For a cut in character data, skip is 0 when the record length is even
						// and bytes were already copied, or odd and none were; otherwise one byte
						// of room is left unused. The continuation then opens with a flag byte, 1
						// for wide strings, so its length starts at 5.
						int skip = 1;
						if (!(Math.IEEERemainder((double)sstRecordLength, 2d) != 0d || copied == 0) || Math.IEEERemainder((double)sstRecordLength, 2d) != 0d && copied == 0)
							skip = 0;
						part = new byte[space - skip];
						Array.Copy(encoded, copied, part, 0, space - skip);
						sst.AddRange(part);
						remaining -= space - skip;
						copied += space - skip;
						BitConverter.GetBytes((ushort)(8228 - skip - 4)).CopyTo(lengthBytes, 0);
						sst[sst.Count - (8228 - skip) + 2] = lengthBytes[0];
						sst[sst.Count - (8228 - skip) + 3] = lengthBytes[1];
						sst.AddRange(BitConverter.GetBytes((ushort)60));
						sst.AddRange(BitConverter.GetBytes((ushort)0));
						if (SharedStrings[m].IsWide) sst.Add(1); else sst.Add(0);
						sstRecordLength = 5;
					}
					minimumSpace = 0;
				}
				// The tail that fits goes into the current record.
				part = new byte[remaining];
				Array.Copy(encoded, copied, part, 0, remaining);
				sst.AddRange(part);
				sstRecordLength += remaining;
			}
			else
			{
				sst.AddRange(encoded);
				sstRecordLength += encoded.Length;
			}
		}

		// Both final records get their real body lengths, and the string table is returned
		// followed by its ExtSst.
		BitConverter.GetBytes((ushort)(sstRecordLength - 4)).CopyTo(lengthBytes, 0);
		sst[sst.Count - sstRecordLength + 2] = lengthBytes[0];
		sst[sst.Count - sstRecordLength + 3] = lengthBytes[1];
		BitConverter.GetBytes((ushort)(extRecordLength - 4)).CopyTo(lengthBytes, 0);
		extSst[extSst.Count - extRecordLength + 2] = lengthBytes[0];
		extSst[extSst.Count - extRecordLength + 3] = lengthBytes[1];

		ByteList result = new ByteList();
		result.AddRange(sst.ToArray());
		result.AddRange(extSst.ToArray());
		return result;
	}

	private void WriteInterfaceHeader()
	{
		// Three records in one buffer: kind 225 with body 1200, kind 193 with body 0, and kind 226
		// with an empty body.
		byte[] record = new byte[16];
		BitConverter.GetBytes((ushort)225).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)1200).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)193).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 12);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
		Writer.WriteBytes(record);
	}

	internal void WriteProtection()
	{
		byte[] record = new byte[4];
		// A kind 134 record with an empty body; the round trip in WriteWorkbook skips source
		// records of this kind.
		BitConverter.GetBytes((ushort)134).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		Writer.WriteBytes(record);
	}

	internal void WriteAccess(Workbook workbook)
	{
		// Kind 92 with a fixed 112-byte body: the length-prefixed user name, or a fixed fallback
		// when none is set, cut at 112 bytes or padded with zeros. A 20-byte name is followed by
		// 92 zero bytes.
		ByteList record = new ByteList();
		record.AddRange(BitConverter.GetBytes((ushort)92));
		record.AddRange(BitConverter.GetBytes((ushort)112));
		byte[] userName;
		if (workbook.CreatedBy.UserName != null && workbook.CreatedBy.UserName != "")
			userName = StringCodec.EncodeLengthPrefixed(workbook.CreatedBy.UserName);
		else
			userName = StringCodec.EncodeLengthPrefixed(StringTable3.GetString("", 60760));
		if (userName.Length > 112)
		{
			byte[] truncated = new byte[112];
			Array.Copy(userName, 0, truncated, 0, 112);
			record.AddRange(truncated);
		}
		else
			record.AddRange(userName);
		for (int g = userName.Length; g < 112; g++)
			record.Add(0);
		Writer.WriteBytes(record.ToArray());
	}

	internal void WriteSheetProtection(Workbook workbook)
	{
		// The body starts with 1. Protection type 0 writes two zero words; any other type writes
		// the type and the wide-encoded user name, cut at 54 bytes. The length and kind 91 are
		// prepended last, so the length is the body size.
		ByteList record = new ByteList();
		record.AddRange(BitConverter.GetBytes((ushort)1));
		if (workbook.structureProtectionType == 0)
		{
			record.AddRange(BitConverter.GetBytes((ushort)0));
			record.AddRange(BitConverter.GetBytes((ushort)0));
		}
		else
		{
			record.AddRange(BitConverter.GetBytes(workbook.structureProtectionType));
			byte[] userName;
			if (workbook.CreatedBy.UserName != null && workbook.CreatedBy.UserName != "")
				userName = StringCodec.EncodeWideString(workbook.CreatedBy.UserName);
			else
				userName = StringCodec.EncodeWideString(StringTable3.GetString("", 61478));
			if (userName.Length > 54)
			{
				byte[] truncated = new byte[54];
				Array.Copy(userName, 0, truncated, 0, 54);
				record.AddRange(truncated);
			}
			else
				record.AddRange(userName);
		}
		record.InsertRange(0, BitConverter.GetBytes((ushort)record.Count));
		record.InsertRange(0, BitConverter.GetBytes((ushort)91));
		Writer.WriteBytes(record.ToArray());
	}

	internal void WriteEncryption(string password, Workbook workbook)
	{
		ByteList record = new ByteList();
		byte[] key, verifier, verifierHash;
		CipherUtil cipher;
		// Builds the FilePass body for the workbook's encryption type; the body length and kind 47
		// are prepended afterwards.
		switch (workbook.EncryptionType)
		{
			case EncryptionType.RC4:
				// RC4: version words 1, 2, 2 and flag value 4, then the encryption header preceded
				// by its size. The provider string passed to the header depends on whether the key
				// length is above 56.
				record.AddRange(BitConverter.GetBytes((ushort)1));
				record.AddRange(BitConverter.GetBytes((ushort)2));
				record.AddRange(BitConverter.GetBytes((ushort)2));
				record.AddRange(BitConverter.GetBytes(4u));
				EncryptionHeader header;
				if (workbook.EncryptionKeyLength > 56)
					header = new EncryptionHeader(StringTable3.GetString("", 60718));
				else
					header = new EncryptionHeader(StringTable3.GetString("", 63446));
				header.Flags = new PackedFlags(4u);
				header.AlgorithmId = AlgorithmID.RC4;
				header.HashAlgorithmId = HashAlgorithmID.SHA1;
				header.KeySize = workbook.EncryptionKeyLength;
				header.ProtectionKind = ProtectionKind.CryptoApi;
				record.AddRange(BitConverter.GetBytes((uint)header.Bytes.Length));
				record.AddRange(header.Bytes);
				// A fresh salt derives the key. A random verifier and its SHA-1 hash are
				// encrypted, in that order, with one cipher instance and stored with the salt in
				// the verifier block. WriteWorkbook later reuses this salt to encrypt the record
				// bodies.
				salt = KeyDerivation.GenerateSalt();
				key = KeyDerivation.DeriveKey(2, workbook.EncryptionKeyLength, salt, password);
				verifier = KeyDerivation.GenerateSalt();
				verifierHash = HashUtility.ComputeSha1(verifier);
				cipher = new CipherUtil();
				cipher.Initialize(key);
				EncryptionVerifier encryptionVerifier = new EncryptionVerifier(ProtectionKind.CryptoApi);
				encryptionVerifier.SaltSize = 16u;
				encryptionVerifier.Salt = salt;
				encryptionVerifier.EncryptedVerifier = cipher.Transform(verifier);
				encryptionVerifier.VerifierHashSize = 20u;
				encryptionVerifier.EncryptedVerifierHash = cipher.Transform(verifierHash);
				record.AddRange(encryptionVerifier.Bytes);
				break;

			case EncryptionType.RC4Compatible:
				// RC4Compatible: a fixed key size of 128, words 1, 1, 1, the salt, then the
				// encrypted verifier and its encrypted MD5 hash.
				salt = KeyDerivation.GenerateSalt();
				key = KeyDerivation.DeriveKey(1, 128u, salt, password);
				verifier = KeyDerivation.GenerateSalt();
				verifierHash = HashUtility.ComputeMd5(verifier);
				cipher = new CipherUtil();
				cipher.Initialize(key);
				record.AddRange(BitConverter.GetBytes((ushort)1));
				record.AddRange(BitConverter.GetBytes((ushort)1));
				record.AddRange(BitConverter.GetBytes((ushort)1));
				record.AddRange(salt);
				record.AddRange(cipher.Transform(verifier));
				record.AddRange(cipher.Transform(verifierHash));
				break;

			case EncryptionType.XOR:
				// XOR: a 0 word and the two password hashes that ReadWorkbookGlobals compares on
				// loading.
				record.AddRange(BitConverter.GetBytes((ushort)0));
				record.AddRange(BitConverter.GetBytes(CryptoHelper.GetNXORKEY(password)));
				record.AddRange(BitConverter.GetBytes(CryptoHelper.GetYXORLW(password)));
				break;
		}
		record.InsertRange(0, BitConverter.GetBytes((ushort)record.Count));
		record.InsertRange(0, BitConverter.GetBytes((ushort)47));
		// The salt field is recorded on the workbook for every type, although the XOR case does
		// not generate one here.
		workbook.EncryptionSaltData = salt;
		Writer.WriteBytes(record.ToArray());
	}

	internal void WriteBoundSheet(Worksheet sheet, int streamOffset)
	{
		// Kind 133. The body is the 4-byte stream offset, a visibility byte, a sheet-type byte and
		// the encoded name, so its size is 6 plus the name. WriteWorkbook patches the offset
		// later.
		byte[] name = StringCodec.EncodeCheckedByteString(sheet.Name);
		int size = 6 + name.Length;
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((ushort)133).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
		BitConverter.GetBytes((uint)streamOffset).CopyTo(record, 4);
		// Each 2-byte write leaves a zero in the byte after it, which the next write overwrites:
		// byte 8 ends up as the visibility, byte 9 as the sheet type and byte 10 onwards as the
		// name.
		BitConverter.GetBytes((short)(byte)(ushort)sheet.Visible).CopyTo(record, 8);
		BitConverter.GetBytes((short)(byte)sheet.sheetType).CopyTo(record, 9);
		Array.Copy(name, 0, record, 10, name.Length);
		Writer.WriteBytes(record);
	}

	internal void WriteCodePage()
	{
		WriteWordRecord(66, 1200);
	}

	internal void WriteCalcSettings()
	{
		WriteWordRecord(353, 0);
	}

	internal void WriteObjectProtection()
	{
		byte[] record = new byte[4];
		BitConverter.GetBytes((ushort)448).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		Writer.WriteBytes(record);
	}

	internal void WriteSheetTabIds(int sheetCount)
	{
		// Kind 317 with one 16-bit id per sheet, numbered from 1: three sheets give ids 1, 2, 3
		// and a 6-byte body.
		byte[] record = new byte[4 + 2 * sheetCount];
		BitConverter.GetBytes((ushort)317).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)(record.Length - 4)).CopyTo(record, 2);
		for (int c = 0; c < sheetCount; c++)
			BitConverter.GetBytes((ushort)(c + 1)).CopyTo(record, 4 + 2 * c);
		Writer.WriteBytes(record);
	}

	internal void WriteBookBoolFlags()
	{
		WriteWordRecord(156, 14);
	}

	internal void WriteCountry(ushort defaultCountry, ushort systemCountry)
	{
		byte[] record = new byte[8];
		BitConverter.GetBytes((ushort)140).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes(defaultCountry).CopyTo(record, 4);
		BitConverter.GetBytes(systemCountry).CopyTo(record, 6);
		Writer.WriteBytes(record);
	}

	internal void WriteWorkbookWindow(Workbook workbook)
	{
		// Kind 61 with an 18-byte body: position and size, view flags built from the visibility
		// and display settings, then the active tab, first visible tab, selected tab count and tab
		// ratio.
		byte[] record = new byte[22];
		BitConverter.GetBytes((ushort)61).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)18).CopyTo(record, 2);
		BitConverter.GetBytes((short)workbook.WorkbookView.Left).CopyTo(record, 4);
		BitConverter.GetBytes((short)workbook.WorkbookView.Top).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)workbook.WorkbookView.Width).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)workbook.WorkbookView.Height).CopyTo(record, 10);
		WorkbookViewRecord.WorkbookViewFlags flags = 0;
		if (workbook.WorkbookView.visibility == VisibilityTypes.hidden) flags |= WorkbookViewRecord.WorkbookViewFlags.Hidden;
		if (workbook.WorkbookView.minimized) flags |= WorkbookViewRecord.WorkbookViewFlags.Iconic;
		if (workbook.WorkbookView.visibility == VisibilityTypes.veryHidden) flags |= WorkbookViewRecord.WorkbookViewFlags.VeryHidden;
		if (workbook.WorkbookView.ShowHorizontalScroll) flags |= WorkbookViewRecord.WorkbookViewFlags.HorizontalScroll;
		if (workbook.WorkbookView.ShowVerticalScroll) flags |= WorkbookViewRecord.WorkbookViewFlags.VerticalScroll;
		if (workbook.WorkbookView.ShowSheetTabs) flags |= WorkbookViewRecord.WorkbookViewFlags.SheetTabs;
		// This flag is set when date grouping is off.
		if (!workbook.WorkbookView.AutoFilterDateGrouping) flags |= WorkbookViewRecord.WorkbookViewFlags.NoAutoFilterDateGrouping;
		BitConverter.GetBytes((ushort)flags).CopyTo(record, 12);
		BitConverter.GetBytes(workbook.activeSheetIndex).CopyTo(record, 14);
		BitConverter.GetBytes(workbook.WorkbookView.FirstVisibleTab).CopyTo(record, 16);
		BitConverter.GetBytes(workbook.WorkbookView.SelectedTabCount).CopyTo(record, 18);
		BitConverter.GetBytes(workbook.WorkbookView.TabRatio).CopyTo(record, 20);
		Writer.WriteBytes(record);
	}

	private void WriteBackup()
	{
		WriteWordRecord(64, 0);
	}

	private void WriteHideObjects()
	{
		WriteWordRecord(141, 0);
	}

	private void WriteDate1904(bool enabled)
	{
		WriteWordRecord(34, (ushort)(enabled ? 1 : 0));
	}

	private void WritePrecision(bool enabled)
	{
		WriteWordRecord(14, (ushort)(enabled ? 1 : 0));
	}

	private void WriteRefreshAll(bool enabled)
	{
		WriteWordRecord(439, (ushort)(enabled ? 1 : 0));
	}

	private void WriteBookBool()
	{
		WriteWordRecord(218, 0);
	}

	internal void WriteFormats(ColorPalette palette)
	{
		// One font record per FontTable entry, with colours mapped through the palette.
		for (int b = 0; b < FontTable.FontCount; b++)
			Writer.WriteBytes(FontTable[b].ToRecordBytes(palette));
	}

	internal void WriteNumberFormats(StringTable2 formats)
	{
		// Format indices 5 to 8 and 41 to 44 are always written from the format table, followed by
		// every custom format under its own key.
		for (ushort b = 5; b < 9; b++)
			WriteFormatRecord(b, formats.GetString(b));
		for (ushort d = 41; d < 45; d++)
			WriteFormatRecord(d, formats.GetString(d));
		for (int f = 0; f < formats.CustomCount; f++)
			WriteFormatRecord(formats.GetKeyAt(f), formats.GetValueAt(f));
	}

	internal void WriteFormatRecord(ushort index, string format)
	{
		ByteList record = new ByteList();
		// Kind 1054. The body is the 16-bit index followed by the wide-encoded text, so the length
		// is the text plus 2.
		record.AddRange(BitConverter.GetBytes((ushort)1054));
		byte[] text = StringCodec.EncodeWideString(format);
		record.AddRange(BitConverter.GetBytes((ushort)(text.Length + 2)));
		record.AddRange(BitConverter.GetBytes(index));
		record.AddRange(text);
		Writer.WriteBytes(record.ToArray());
	}

	internal void WriteCellFormats()
	{
		// Entries go out in table order, so each record's position matches the format indices
		// assigned to cells, rows and columns.
		for (int a = 0; a < CellEntries.Count; a++)
			Writer.WriteBytes(CellEntries[a].ToRecordBytes());
	}

	internal void WriteStyles()
	{
		WriteDefaultStyle();
	}

	internal void WriteDefaultStyle()
	{
		byte[] record = new byte[8];
		// Kind 659 with a 4-byte body: the word 32768, then the bytes 0 and 255.
		BitConverter.GetBytes((ushort)659).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)32768).CopyTo(record, 4);
		record[6] = 0;
		record[7] = 255;
		Writer.WriteBytes(record);
	}

	internal void WritePalette(System.Drawing.Color[] colors)
	{
		bool changed = false;
		// The record is written only if one of the 56 colours differs from the standard table read
		// from its ninth entry on.
		for (int c = 0; c < 56; c++)
		{
			if (colors[c] != XLSPallette.standardColorValues[c + 8])
			{
				changed = true;
				break;
			}
		}
		if (!changed)
			return;

		// Kind 146 with a 226-byte body: count 56, then four bytes per colour for red, green, blue
		// and a zero, since 2 + 56 times 4 = 226.
		byte[] record = new byte[230];
		BitConverter.GetBytes((ushort)146).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)56).CopyTo(record, 4);
		for (int h = 0; h < 56; h++)
		{
			record[6 + 4 * h] = colors[h].R;
			record[7 + 4 * h] = colors[h].G;
			record[8 + 4 * h] = colors[h].B;
		}
		Writer.WriteBytes(record);
	}

	private void WriteUsesElfs()
	{
		WriteWordRecord(352, 0);
	}

	#endregion Writing
}
