/*
 * Holds the in-memory state of one workbook: its sheets, font and format tables, defined names,
 * charts, palette, document properties, and protection and encryption settings. The constructor
 * seeds font and format index 0 and reads display metrics. BuildStyleTables then maps column,
 * used-row and cell styles into writer font and format lists and stores the resulting format index
 * on each. Turning AutoCalculation on for the first time runs InitializeCalculation, which links
 * referenced cells, rows, columns and names to the formulas that depend on them. GetSupBook turns
 * an extern-sheet index into the sheet prefix text of a formula reference.
 */
namespace Bytescout.Spreadsheet
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Text;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Globalization;
	using Bytescout.Spreadsheet.Constants;
	using Bytescout.Spreadsheet.Charts;
	using Bytescout.Spreadsheet.Protection;

	using Bytescout.MSCompoundFile;
	#region Class..

	/// <summary>An Excel workbook object.</summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Workbook : Bytescout.Spreadsheet.COM.IWorkbook
	{
		#region Fields

		internal string			programName;
		internal bool			externalRefUpdate;
		private	 bool			autoCalculation;
		private	 bool			initialized;
		internal bool			theme;
		internal bool			multCellsBlank;

		internal CellsSelectionMethod	rangeSelMethod;

		private Worksheets				worksheetList;
		internal XLSFontList			fontList;
		internal XLSFormatList			formatList;
		internal XLSBuiltInStyleList	builtInStyleList;
		internal XLSExternBookList		externBookList;
		internal SpreadsheetExternSheetList
						 				externSheetList;
		private Bytescout.Spreadsheet.Generic.DefinedNameList
							 			namesList;

		/// <summary>
		/// The vertical resolution and two values derived from the horizontal and vertical
		/// resolutions are all set once in the constructor from a Graphics object over a 1x1
		/// bitmap.
		/// </summary>
		internal float					dpiY;
		internal uint					descentBox;
		internal uint					ascentBox;
		/// <summary>
		/// Widest digit in pixels for the default font; it is recomputed whenever DefaultFont is
		/// set.
		/// </summary>
		internal double					maxDigitWidth;
		internal Spreadsheet			workbookList;
		internal XLSPaletteColorList	paletteColorList;
		private	 string					password;
		internal byte[]					workbookKey;
		private	 bool					protectStructure;
		private	 ushort					protectPassword;//16-bit hash value
		private	 bool					protectWindows;
		private	 ushort					noModPassword;
		private	 bool					readOnly;
		private	 bool					protectRev;
		private	 ushort					revisionPassword;
		internal PackageInfo[]			packageInfos;
		internal byte[][]				encryptedParts;
		/// <summary>
		/// Defaults are RC4 and 128 bits; the EncryptionKeyLength setter keeps the length a
		/// multiple of 8 between 40 and 128.
		/// </summary>
		private	EncryptionType			encryptionType = EncryptionType.RC4;
		private ushort					EncryptionKeyLengthBits = (ushort)128;

		internal WriterFontList			writerFontList;
		internal WriterFormatList		writerFormatList;
		/// <summary>
		/// Filled in the constructor from DefaultColors entries 8 through 63, and handed out
		/// directly through Colors.
		/// </summary>
		private System.Drawing.Color[]			useColorsList;
		private Bytescout.Spreadsheet.Charts.ChartCollection 
										charts;

		private System.IO.Stream		str;
		private bool					leaveWriteStreamOpened = true;
		/// <summary>
		/// Code for the add-in function names locale. It is 1 until AddInFunctionsNamesLocale is
		/// set, and it is the key into the add-in function name tables.
		/// </summary>
		internal ushort					bookType = 1;
		private System.Globalization.CultureInfo
										m_dataFormatCulture = System.Globalization.CultureInfo.CurrentCulture;
		internal XLSRecordList			recordList = new XLSRecordList();
		private XLSRecordBuilder		recordBuilder;

		internal int					itabFirst = -1;
		private Bytescout.MSCompoundFile.SummaryInformation
										summaryInformation = new Bytescout.MSCompoundFile.SummaryInformation();
		private Bytescout.MSCompoundFile.DocumentSummaryInformation
										documentSummary = new Bytescout.MSCompoundFile.DocumentSummaryInformation();
		#endregion

		#region Constructor..
		/// <summary>
		/// Order matters here: the default font must sit at fontList index 0 before
		/// GetMaximumDigitWidth runs at the end, and index 0 of the font list is what DefaultFont
		/// reads and replaces.
		/// </summary>
		internal Workbook(Spreadsheet workbookList)
		{
			this.workbookList = workbookList;
			m_dataFormatCulture = System.Globalization.CultureInfo.CurrentCulture;
			useColorsList = new Color[56];
			for (int i = 0; i < useColorsList.Length; i++)
			{
				// The offset of 8 skips the first eight default colors, so slot 0 gets
				// DefaultColors[8] and slot 55 gets DefaultColors[63].
				useColorsList[i] = XLSPallette.DefaultColors[i+8];
			}
			worksheetList		  = new Worksheets (this);
			fontList			  = new XLSFontList (this);
			fontList.add_Font(new SpreadsheetFont());
			formatList			  = new XLSFormatList (this);
			formatList.add_Format(new ExtendedFormat(0));
			builtInStyleList	  = new XLSBuiltInStyleList();
			externBookList		  = new XLSExternBookList();
			namesList			  = new Bytescout.Spreadsheet.Generic.DefinedNameList (this);
			paletteColorList	  = new XLSPaletteColorList();
			charts = new ChartCollection(this);
			// The bitmap exists only to supply a Graphics object whose resolution can be read;
			// both are disposed before the constructor continues.
			using (Bitmap bitmap = new Bitmap(1, 1))
			{  
				using (Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					dpiY = g.DpiY;
					// descentBox uses the horizontal resolution and ascentBox the vertical one;
					// the uint cast truncates the quotient.
					descentBox = (uint)(264d / Math.Ceiling(0.17837837837837836 * g.DpiX));
	                ascentBox = (uint)(264d / Math.Ceiling(0.17837837837837836 * dpiY));
				}
			}
			maxDigitWidth = GetMaximumDigitWidth();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Exposes leaveWriteStreamOpened, which starts as true, to other classes in the assembly.
		/// </summary>
		internal bool InternalLeaveStreamOpened
		{
			get
			{
				return leaveWriteStreamOpened;
			}
			set
			{
				leaveWriteStreamOpened = value;
			}
		}

		/// <summary>
		/// Summary information of the document.
		/// </summary>
		public Bytescout.MSCompoundFile.SummaryInformation Properties
		{
			get
			{
				return summaryInformation;
			}
			set
			{
				summaryInformation = value;
			}
		}

		/// <summary>
		/// This Property sets the docpart names from the worksheets and then returns the documentProperty class 
		/// </summary>
		public Bytescout.MSCompoundFile.DocumentSummaryInformation DocumentProperties
		{
			// Each read rebuilds Docparts from the current sheet names, so a list set earlier is
			// replaced. With sheets A and B, Docparts becomes {A, B} and headerParts becomes 2.
			get
			{
				string[] tmp = new string[this.worksheetList.Count];
				for (int i = 0; i < this.worksheetList.Count; i++)
				{
					tmp[i] = this.worksheetList[i].Name;
				}

				documentSummary.Docparts = tmp;

				// A single heading pair is created only when none exists; an existing one keeps
				// its heading string and only has its count refreshed.
				if (documentSummary.Headingpair == null)
				{
					documentSummary.Headingpair = new Bytescout.MSCompoundFile.VtHeadingPair[1];
					documentSummary.Headingpair[0] = new Bytescout.MSCompoundFile.VtHeadingPair();
					documentSummary.Headingpair[0].headingString = SpreadsheetConstants.DOCUMENTSUMMARY_HEADINGPAIR;
				}
				documentSummary.Headingpair[0].headerParts = this.Worksheets.Count;

				return documentSummary;
			}
			set
			{
				documentSummary = value;
			}
		}

		/// <summary>
		/// Measures the two-character string "00" in the default font as the starting width, then
		/// each single digit from 1 to 9, keeping the largest width after
		/// SpreadsheetConverting.ToInt. Measuring uses pixel units, GenericTypographic formatting
		/// and a layout width of 100, so the result depends on fontList[0] and on the resolution of
		/// the Graphics object.
		/// </summary>
		private double GetMaximumDigitWidth()
		{
			double maximumDigitWidth;
			StringFormat stringFormat;
			int index;
			using (Bitmap bitmap = new Bitmap(1, 1))
			{  
				using (Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					g.PageUnit = GraphicsUnit.Pixel;
					stringFormat = new StringFormat (StringFormat.GenericTypographic);
                    SizeF s = g.MeasureString("00", fontList[0].Font, 0x0064, stringFormat);

                    maximumDigitWidth = SpreadsheetConverting.ToInt(s.Width);
					for(index = 1; index < 10; index++)
					{
						if (maximumDigitWidth < SpreadsheetConverting.ToInt(g.MeasureString(index.ToString(), fontList[0].Font, 0x0064, stringFormat).Width))
						{
							maximumDigitWidth = SpreadsheetConverting.ToInt(g.MeasureString(index.ToString(), fontList[0].Font, 0x0064, stringFormat).Width);
						}
					}//for
					return maximumDigitWidth;
				}
			}
		}

		/// <summary>Returns a collection of worksheets</summary>
		[Browsable(false)]
		public Worksheets Worksheets
		{ 
			get
			{
				return worksheetList;
			}
		}
		
		/// <summary>Returns a collection of charts</summary>
		[Browsable(false)]
		public ChartCollection Charts
		{
			get
			{
				return charts;
			}
		}

		/// <summary>The default spreadsheet font.</summary>
		[Description("The default spreadsheet font.")]
		public SpreadsheetFont DefaultFont
		{
			get
			{
				return this.fontList[0];
			}
			// Replacing font 0 changes the measured digit width, so maxDigitWidth is recomputed
			// right after.
			set
			{
				this.fontList.SetFont(value, 0);
				maxDigitWidth = GetMaximumDigitWidth();
			}
		}

		/// <summary>
		/// Rebuilds the writer tables from scratch. Both lists are cleared and reseeded with a
		/// default font and format at index 0. Then every column, every row in the used range and
		/// every non-null cell in those rows gets its xfIndex from GetStyleIndex. Nothing carries
		/// over between calls, so the indexes always refer to the tables built by the latest call.
		/// </summary>
		internal void BuildStyleTables(WriterFontList fonts, WriterFormatList formats)
		{
			fonts.Clear();
			formats.Clear();
			fonts.Add(new SpreadsheetFont());
			formats.Add(new ExtendedFormat(0));
			for (int sheetCounter = 0; sheetCounter < worksheetList.Count; sheetCounter++)
			{
				Worksheet worksheet = worksheetList[sheetCounter];
				for (int i = 0; i < worksheet.Columns.ColumnList.Count; i++)
				{
					Column column = worksheet.Columns[i];
					column.xfIndex = GetStyleIndex(fonts, formats, column.font, column.format);
				}
				// A UsedRangeRowMin of -1 means the sheet has no used rows, so row and cell
				// indexing is skipped for it.
				if (worksheet.UsedRangeRowMin > -1)
				{
					for (int rowIndex = worksheet.UsedRangeRowMin; rowIndex <= worksheet.UsedRangeRowMax; rowIndex++)
					{
						Row row = worksheet.Rows[rowIndex];
						row.xfIndex = GetStyleIndex(fonts, formats, row.font, row.format);
						// The columnIndex > -1 test ends the loop at once when ColumnMin is -1, so
						// a row without cells gets only its own xfIndex.
						for (int columnIndex = row.ColumnMin; columnIndex > -1 && columnIndex <= row.ColumnMax; columnIndex++)
						{
							Cell cell = row[columnIndex];
							if (cell != null)
							{
								cell.xfIndex = GetStyleIndex(fonts, formats, cell.font, cell.format);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds or adds the font, then finds or adds a format that equals the given one and points
		/// at that font, and returns the format's index. Example: with only the defaults present, a
		/// cell with a new font adds it as font 1, finds no format with FontIndex 1, appends a copy
		/// as format 1 and returns 1. A second cell with the same font and format finds both and
		/// also returns 1. Both searches are linear, and copies are added rather than the caller's
		/// objects.
		/// </summary>
		internal ushort GetStyleIndex(WriterFontList fonts, WriterFormatList formats, SpreadsheetFont font, ExtendedFormat format)
		{
			int fontIndex = -1;
			for (int i = 0; i < fonts.Count; i++)
			{
				if (font == fonts[i])
				{
					fontIndex = i;
					break;
				}
			}
			if (fontIndex == -1)
			{
				fonts.Add(new SpreadsheetFont(font));
				fontIndex = fonts.Count - 1;
			}

			int formatIndex = -1;
			for (int i = 0; i < formats.Count; i++)
			{
				// Matching also requires the font index, so equal formats bound to different fonts
				// remain separate entries.
				if (formats[i] == format && formats[i].FontIndex == fontIndex)
				{
					formatIndex = i;
					break;
				}
			}
			if (formatIndex == -1)
			{
				ExtendedFormat newFormat = new ExtendedFormat(format);
				newFormat.FontIndex = (ushort)fontIndex;
				formats.Add(newFormat);
				formatIndex = formats.Count - 1;
			}
			return (ushort)formatIndex;
		}

		/// <summary>Locale to use for number, currency, time and date formatting in workbook.</summary>
		[Description("Locale to use for number, currency, time and date formatting in workbook.")]
		public System.Globalization.CultureInfo Locale
		{
			get
			{
				return m_dataFormatCulture;
			}
			set
			{
				m_dataFormatCulture = value;
			}
		}

		/// <summary>Locale to use for add-in function names.</summary>
		[Description("Locale to use for add-in function names.")]
		public System.Globalization.CultureInfo AddInFunctionsNamesLocale
		{
			get
			{
				return XLSConstants.GetCultureInfoByCode(this.bookType);
			}
			set
			{
				// Switching the locale renames add-in function names already stored in the extern
				// books. Each name found in the current locale's table is replaced by the key at
				// the same position in the new locale's table. A locale without its own table
				// falls back to the default table, and names missing from the source table are
				// left as they are.
				ushort bookType = XLSConstants.GetCultureCode(value);
				ushort oldBookType = this.bookType;
				// Setting the locale that is already in use does nothing.
				if (oldBookType != bookType)
				{
					System.Collections.SortedList functionsToChange = null;
					if (SpreadsheetFunctionsNamesManager.addInFunctionsNamesTables.ContainsKey(this.bookType))
					{
						functionsToChange = (System.Collections.SortedList)SpreadsheetFunctionsNamesManager.addInFunctionsNamesTables[this.bookType];
					}
					else 
					{
						functionsToChange = SpreadsheetFunctionsNamesManager.defaultAddInFunctionsNamesTables;
					}

					System.Collections.SortedList destinationTable;
					if (SpreadsheetFunctionsNamesManager.addInFunctionsNamesTables.ContainsKey(bookType))
					{
						destinationTable = (System.Collections.SortedList)SpreadsheetFunctionsNamesManager.addInFunctionsNamesTables[bookType];
					}
					else 
					{
						destinationTable = SpreadsheetFunctionsNamesManager.defaultAddInFunctionsNamesTables;
					}

					for (int i = 0; i < externBookList.Count; i++)
					{
						if (externBookList[i].Type == XLSExternBookTypes.AddInFunctionsNamesTable)
						{
							for (int j = 0; j < externBookList[i].externNameList.Count; j++)
							{
								bool containsFunction = false;
								containsFunction = functionsToChange.ContainsKey(externBookList[i].externNameList[j].name);
								if (containsFunction)
								{
									int index = functionsToChange.IndexOfKey(externBookList[i].externNameList[j].name);
									externBookList[i].externNameList[j] = new XLSExternalReferenceName((string)destinationTable.GetKey(index));
								}//if
							}
						}
					}

					// bookType changes only after the renaming, because the source table above is
					// looked up with the old code.
					this.bookType = bookType;
				}
			}
		}

		/// <summary>The cell range selection method.</summary>
		[Description("The cell range selection method.")]
		public CellsSelectionMethod RangeSelectionMethod
		{
			get
			{
				return rangeSelMethod;
			}
			set
			{
				rangeSelMethod = value;
			}
		}

		/// <summary>Indicates if external references should be updated.</summary>
		[Description("Indicates if external references should be updated.")]
		public bool ExternalReferenceUpdate
		{
			get
			{
				return externalRefUpdate;
			}
			set
			{
				externalRefUpdate = value;
			}
		}

		/// <summary>Indicates if formulas should be recalculated upon any cell changes.</summary>
		[Description("Indicates if formulas should be recalculated upon any cell changes.")]
		public bool AutoCalculation
		{
			get
			{
				return autoCalculation;
			}
			set
			{
				// The dependency links are built once, the first time the flag is set to true.
				// initialized is never cleared, so turning the flag off and on again reuses the
				// existing links.
				if (initialized == false && value == true) 
				{
					InitializeCalculation ();
					initialized = true;
				}
				autoCalculation = value;
			}
		}

		/// <summary>
		/// Reports whether the dependency links have been built, not whether automatic calculation
		/// is currently on.
		/// </summary>
		internal bool AutoCalculationInsideFormula
		{
			get
			{
				return initialized;
			}
		}

		/// <summary>
		/// Builds the reverse links that recalculation follows. The first pass records the defined
		/// name's index in dependents1 of each cell the name refers to, without duplicates. The
		/// second pass parses the tokens of every formula cell. It appends that cell to the
		/// dependents of each referenced cell, row and name, and to dependentsByColumns of each
		/// referenced column. These appends are not checked for duplicates, and the only call site
		/// runs this method once.
		/// </summary>
		private void InitializeCalculation ()
		{
			for(int k = 0; k < namesList.Count; k++)
			{
				if (namesList[k].nameTokens != null)
				{
					// A name's tokens are resolved against the sheet whose index is stored in its
					// sheetNo.
					CellList mergList = MergeHelper.Merge (namesList[k].nameTokens, worksheetList [namesList[k].sheetNo]);
					for (int z = 0; z < mergList.Count; z++)
					{
						if (mergList[z].dependents1 == null)
						{
							mergList[z].dependents1 = new NameIndexList ();
						}
						if (mergList[z].dependents1.IndexOf(k) < 0)
						{
							mergList[z].dependents1.Add(k);
						}
					}
				}//if
			}//for
			for(int sheetCounter = 0; sheetCounter < this.worksheetList.Count; sheetCounter++)
			{
				Worksheet worksheet = this.worksheetList[sheetCounter];
				for(int i = 0; i < worksheet.Rows.RowList.Count; i++)
				{
					Row row = worksheet.Rows[i];
					for(int j = 0; j < row.cellList.Count; j++)
					{
						// Only formula cells with parsed tokens can refer to anything; all other
						// cells are skipped.
						if (row.cellList[j].cellType == CellType.FORMULA && row.cellList[j].pTokenArray != null)
						{
							CellList mergList1;
							NameIndexList libList;
							RowList relList;
							ColumnList deppList;
							MergeHelper.Merge (row.cellList[j].pTokenArray, this, worksheet, out mergList1, out libList, out relList, out deppList);
							for(int k = 0; k < mergList1.Count; k++)
							{
								if (mergList1[k].dependents == null )
								{
									mergList1[k].dependents = new CellList ();
								}
								mergList1[k].dependents.Add (row.cellList[j]);
							}//for
							for(int k = 0; k < libList.Count; k++)
							{
								if (namesList[libList[k]].dependents == null)
								{
									namesList[libList[k]].dependents = new CellList ();
								}
								namesList[libList[k]].dependents.Add (row.cellList[j]);
							}//for
							for(int k = 0; k < relList.Count; k++)
							{
								if (relList[k].dependents == null)
								{
									relList[k].dependents = new CellList ();
								}
								relList[k].dependents.Add (row.cellList[j]);
							}//for
							for(int k = 0; k < deppList.Count; k++)
							{
								if (deppList[k].dependentsByColumns == null)
								{
									deppList[k].dependentsByColumns = new CellList ();
								}
								deppList[k].dependentsByColumns.Add (row.cellList[j]);
							}//for
						}
					}//for
				}
			}//for

		}

		/// <summary>Password to use for encryption file.</summary>
		[Description("Password to use for encryption file.")]
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		/// <summary>
		/// Removes a password to the excel file if one is set.
		/// </summary>
		/// <example>
		/// <code>
		/// String name="..\\data\\protectedworkbook.xls";
		/// Spreadsheet document = new Spreadsheet();
		/// document.LoadFromFile(name);
		/// document.Workbook.RemovePassword();
		/// document.SaveAsXLS("..\\data\\protectedworkbook1.xls");
		/// </code>
		/// </example>
		public void RemovePassword()
		{
			// An empty string is stored, not null.
			password = string.Empty;
		}

		public EncryptionType EncryptionType
		{
			get
			{
				return encryptionType;
			}
			set
			{
				encryptionType = value;
			}
		}

		public ushort EncryptionKeyLength
		{
			get
			{
				return EncryptionKeyLengthBits;
			}
			set
			{
				// Key lengths must be whole bytes from 40 to 128 bits. For example, 56 is
				// accepted, 60 fails the remainder test and 136 fails the range test, and both
				// failures throw the same exception.
				int remainder = (int)value % 8;
				if (remainder != 0)
				{
					throw new SpreadsheetException (SpreadhseetResources.Spreadhseet_INVALIDKEYLENGTH);
				}
				if (value < 40 || value > 128)
				{
					throw new SpreadsheetException (SpreadhseetResources.Spreadhseet_INVALIDKEYLENGTH);
				}
				EncryptionKeyLengthBits = value;
			}
		}

		internal ushort WorkbookProtectStructurePassword
		{ 
			get
			{
				return protectPassword;
			}
			set
			{
				protectPassword = value;
			}
		}

		/// <summary>Indicates if structure protection is enabled.</summary>
		public bool ProtectStructure
		{
			get
			{
				return protectStructure;
			}
			internal set
			{
				protectStructure = value;
			}
		}

		/// <summary>Indicates if windows protection is enabled.</summary>
		public bool ProtectWindows
		{
			get
			{
				return protectWindows;
			}
			internal set
			{
				protectWindows = value;
			}
		}

		/// <summary>
		/// Protects a spreadsheet from modifications.
		/// </summary>
		/// <param name="Password">Password to use for protection.</param>
		/// <param name="Structure">Indicates if structure protection is enabled.</param>
		/// <param name="Windows">Indicates if windows protection is enabled.</param>
		/// <example>
		/// <code>
		/// Any existing workbook.
		/// String name="..\\data\\protectedworkbook.xls";
		/// Spreadsheet document = new Spreadsheet();
		/// document.LoadFromFile(name);
		/// 
		/// document.Workbook.Protect ("protected", false,  true);
		/// document.SaveAsXLS("..\\data\\protectedworkbook.xls");
		/// </code>
		/// See Also: Workbook.ProtectStructure; Workbook.ProtectWindows; Worksheet.ProtectContent; Worksheet.ProtectObjects; Worksheet.ProtectScenarios.
		/// </example>
		public void Protect(string Password, bool Structure, bool Windows)
		{
			// A non-zero stored hash means the book is already protected, so protecting again
			// throws instead of replacing the password.
			if (WorkbookProtectStructurePassword != 0)
			{
				throw new SpreadsheetProtectionException (SpreadhseetFileException.WorksheetAlreadyProtected);
			}
			
			// Only the 16-bit hash of the password is kept; the clear text is not stored.
			WorkbookProtectStructurePassword = SheetHelpers.ComputeHashCodeOfPassword (Password);
			protectStructure = Structure;
			protectWindows = Windows;
		}

		/// <summary>
		/// Removes specified password from protected book or throws an exception if passwords do not match.
		/// </summary>
		/// <param name="Password">Password to compare.</param>
		public void UnProtect(string Password)
		{
			// When no hash is stored, the call returns without checking the password. On a match
			// only the hash is cleared, and ProtectStructure and ProtectWindows keep their values.
			if (WorkbookProtectStructurePassword != 0)
			{
				if (SheetHelpers.ComputeHashCodeOfPassword (Password) == protectPassword)
				{
					WorkbookProtectStructurePassword = 0;
					return;
				}
				else
				{
					throw new SpreadsheetProtectionException (SpreadhseetFileException.IncorrectPasswordText);
				}
			}
		}
		internal ushort noRevisionModPassword
		{
			get
			{
				return revisionPassword;
			}
			set
			{
				revisionPassword = value;
			}
		}

		internal bool protectRevision
		{
			get
			{
				return protectRev;
			}
			set
			{
				protectRev = value;
			}
		}

		internal ushort noModificationPassword
		{
			get
			{
				return noModPassword;
			}
			set
			{
				noModPassword = value;
			}
		}

		/// <summary>
		/// Indicates that a workbook should be opened as read-only if modifications are not required.
		/// </summary>
		public bool ReadOnlyRecommended
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}

		/// <summary>
		/// Protects the spreadsheet from modifications.
		/// </summary>
		/// <param name="Password">Password to use for protection (clear text).</param>
		public void ProtectFromModifications(string Password)
		{
			// An empty password stores hash 0. In either case ReadOnlyRecommended becomes true.
			if (Password == "")
			{
				noModPassword = 0;
			}
			else
			{
				noModPassword = SheetHelpers.ComputeHashCodeOfPassword (Password);
			}
			readOnly = true;
		}

		/// <summary>
		/// Returns the workbook's own array, so assigning an element changes the workbook's colors.
		/// </summary>
		public System.Drawing.Color[] Colors
		{ 
			get
			{
				return useColorsList;
			}
		}

		/// <summary>Calculate all the values in a workbook forcefully.</summary>
		public void Calculate()
		{
			// Automatic calculation is switched off while each sheet recalculates, and the saved
			// setting is restored after the loop over the sheets.
			bool autoCalculation = this.autoCalculation;
			this.autoCalculation = false;
			for(int i= 0; i < worksheetList.Count; i++)
			{
				this.worksheetList[i].Calculate();
			}
			this.autoCalculation = autoCalculation;
		}

		/// <summary>Returns a collection of defined names.</summary>
		public Bytescout.Spreadsheet.Generic.DefinedNameList Names
		{
			get
			{
				return namesList;
			}
		}

		/// <summary>
		/// Builds the sheet prefix for a reference from its extern-sheet index. For the own
		/// document, the prefix is the first sheet name, plus the colon resource and the last sheet
		/// name when they differ, quoted when the text contains a space. For an extern document
		/// named C:\dir\book.xls with sheet S1, the last backslash is at index 6, so '[' goes in at
		/// 7 and a quote at the front, giving 'C:\dir\[book.xls]S1' before the exclamation
		/// resource. A name without a backslash just gets a leading '['. Other book types yield
		/// only the exclamation resource.
		/// </summary>
		internal string GetSupBook(ushort supbook)
		{
			System.Text.StringBuilder bldr = new System.Text.StringBuilder();			
			try
			{
				int documentNo = externSheetList.GetBookRow(supbook);
				switch(externBookList[documentNo].Type)
				{
					case XLSExternBookTypes.SpecialOwnDocumentRec: 
						bldr.Append(this.Worksheets[externSheetList.GetSheetRow(supbook)].Name);

						if (externSheetList.GetSheetRow(supbook) < externSheetList.GetLastSheetRow(supbook))
						{
							bldr.Append(SpreadhseetResources.Spreadhseet_COLON);
							bldr.Append(this.Worksheets[externSheetList.GetLastSheetRow(supbook)].Name);
						}

						if(bldr.ToString().IndexOf(' ') > -1)
						{
							bldr.Insert(0, '\'');
							bldr.Append('\'');
						}
						
						break;
					case XLSExternBookTypes.ExternDocument:
						bldr.Append(externBookList[documentNo].Name);

						int index = bldr.ToString().LastIndexOf('\\');
						if(index >= 0)
						{
							bldr.Insert(index+1,'[');
							bldr.Insert(0, '\'');
						}
						else
						{
							bldr.Insert(0, '[');
						}
						
						bldr.Append(']');
						bldr.Append(externBookList[documentNo].GetSheetName(externSheetList.GetSheetRow(supbook)));

						if(externSheetList.GetSheetRow(supbook) < externSheetList.GetLastSheetRow(supbook))
						{
							bldr.Append(SpreadhseetResources.Spreadhseet_COLON);
							bldr.Append(externBookList[documentNo].GetSheetName(externSheetList.GetLastSheetRow(supbook)));
						}

						if(index >= 0)
						{
							bldr.Append('\'');
						}
						break;
					default:
						break;
				}
				bldr.Append(SpreadhseetResources.Spreadhseet_EXCLAMATION);
			}
			catch (System.IndexOutOfRangeException) 
			{
				bldr.Remove(0, bldr.Length);
				bldr.Append(SpreadhseetResources.Spreadhseet_BADREFERENCE);
			}
			return bldr.ToString();
		}
		internal ushort paletteColorCount
		{
			get
			{
				return paletteColorList.Count;
			}
		}

		/// <summary>
		/// Holds the output stream; nothing in this class opens or closes it.
		/// </summary>
		internal System.IO.Stream WriteStream
		{
			get
			{
				return str;
			}
			set
			{
				str = value;
			}
		}

		/// <summary>
		/// This class never creates the builder, so it stays null until a caller assigns one.
		/// </summary>
		internal XLSRecordBuilder RecordBuilder
		{
			get
			{
				return recordBuilder;
			}
			set
			{
				recordBuilder = value;
			}
		}

	#endregion
	}
	#endregion
}
