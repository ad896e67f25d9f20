using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Structures;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Contains Worksheet object functionality.
	/// </summary>
	public partial class Worksheet : IWorksheet
	{
	#region Variables
		internal int displayIndex;
		internal uint sheetId;
		internal int rowOffset;
		internal ushort protectionFlag;
		internal ushort passwordHash;
		private Constants.SHEETVISIBILITY visibility;
		internal SheetInfo.SheetKind location;
		internal bool isLoaded;
		
		private Rows rows;
		private Columns columns;
		private Pictures pictures;

		private ViewOptions viewOptions;
		internal Workbook parentWorkbook;
		internal StyleTable rowFormats;
		internal ValueTable columnFormats;
		internal CellRangeList2 mergeRegions;
		private Image backgroundPicture;
		private PageSetup pageSetup;
		private HyperLinks hyperlinks;
		private CellsRangeHolder stateInfo;
		private ChartCollection charts;
		private SpreadsheetFont fontSetting;
		private ExtendedFormat formatSetting;
		private ReferenceList3 styleSettings;
		private string headerText;
		private string footerText;
		private string titleText;
		private EntryList rangeStyleTable;
		internal FormatSource validations;
		internal KeyList conditionalFormats;
		internal CellAddressList sortSettings;
		private HPageBreaks hPageBreaks;
		private VPageBreaks vPageBreaks;
		private uint uniqueId;
		private Cell lastFoundCell;

		internal PairList recordOffsets = new PairList();
		internal Constants.EnhancedSheetProtection protectionOptions = Constants.EnhancedSheetProtection.SelectLockedCells | Constants.EnhancedSheetProtection.SelectUnlockedCells;

		internal int usedRowMin = -1;
		internal int usedRowMax = -1;
		internal int usedColumnMin = -1;
		internal int usedColumnMax = -1;
		internal int notEmptyRowMinCache = -1;
		internal int notEmptyRowMaxCache = -1;
		internal int notEmptyColumnMinCache = -1;
		internal int notEmptyColumnMaxCache = -1;
		internal bool usedRangeStale = true;
		private string name = string.Empty;

		internal uint defaultRowHeight = 0xFF;
		internal uint columnWidthDefault = 0x800;
		private ushort protectionFlags = 0xF;
	#endregion

	#region  Constructors
		public Worksheet(string sheetname, Workbook Workbook)
		{
			name = sheetname;
			parentWorkbook = Workbook;
			rows = new Rows(this);
			columns = new Columns(this);
			viewOptions = new ViewOptions(0xB6, this);
			mergeRegions = new CellRangeList2();
			pictures = new Pictures(this);
			pageSetup = new PageSetup();
			hyperlinks = new HyperLinks(this);
			charts = new ChartCollection(this);
			hPageBreaks = new HPageBreaks();
			vPageBreaks = new VPageBreaks();
			CalcWorksheteldID();
		}

		internal Worksheet(SheetInfo sheet, Workbook Workbook) : this(sheet.Name, Workbook)
		{
			sheetId = sheet.StreamPosition;
			visibility = sheet.Visibility;
			location = sheet.Kind;
			CalcWorksheteldID();
		}
	#endregion

		public HPageBreaks HPageBreaks
		{
			get { return hPageBreaks; }
		}
		internal void SetHorizontalBreaks(HPageBreaks value)
		{
			hPageBreaks = value;
		}
		public VPageBreaks VPageBreaks
		{
			get { return vPageBreaks; }
		}
		internal void SetVerticalBreaks(VPageBreaks value)
		{
			vPageBreaks = value;
		}
		/// <summary>
		/// (Read and Write) Gets or sets worksheet's name.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (value != null && value.Length > 31)
				{
					throw new Exception( "" );
				}

				for (int i = 0; i < parentWorkbook.Worksheets.Count; i++)
				{
					if (parentWorkbook.Worksheets[i].Name == value)
					{
						throw new Exception("Worksheet '" + value + "' already exists.");
					}
				}

				name = value;
			}
		}

		/// <summary>
		/// (Read and Write) Indicates that sheet is active and become visible first when load
		/// an XLS file in Microsoft Excel or the like. Setting this value to TRUE will automatically
		/// set 1536 bits into ViewOptions for this sheet and will remove these bits from all other sheets.
		/// </summary>
		public bool Active
		{
			get { return (ViewOptions.flags & 0x600) == 0x600; }
			set
			{
				if (value == true)
				{
					if (visibility == Constants.SHEETVISIBILITY.Visible)
					{
						for (int i = 0; i < parentWorkbook.Worksheets.Count; i++)
						{
							parentWorkbook.Worksheets[i].ViewOptions.flags = (ushort)(parentWorkbook.Worksheets[i].ViewOptions.flags & ~0x600);
						}

						ViewOptions.flags = (ushort)(ViewOptions.flags | (0x400 | 0x200));
					}
					else
					{
						throw new SpreadsheetException("Cann't active hidden or very hidden worksheet.");
					}

					parentWorkbook.windowSettings.ActiveTab = parentWorkbook.Worksheets.IndexOf(name);
				}
			}
		}

		/// <summary>
		/// (Read-Only) Indicates that worksheet is protected. This value can change by using 
		/// Excel Protect and UnProtect command into main menu Tools.
		/// </summary>
		public bool Protected
		{
			get { return (protectionFlag == 1); }
		}

		/// <summary>
		/// Protects worksheet with default protection options.
		/// </summary>
		/// <param name="Password">Password as string.</param>
		public void Protect(string Password)
		{
			if (protectionFlag == 0)
			{
				protectionFlag = 1;
				passwordHash = TextCipherTables.ComputeChecksum(Password);
			}
			else
			{
                throw new SpreadsheetProtectionException(ErrorMessages.MessageSixth);
			}

			protectionOptions = Constants.EnhancedSheetProtection.SelectLockedCells | Constants.EnhancedSheetProtection.SelectUnlockedCells;
		}

		/// <summary>
		/// Protects worksheet from any changes.
		/// </summary>
		/// <param name="Password">Password as string.</param>
		/// <param name="Options">Ehhanced settings for sheet protection.</param>
		public void Protect(string Password, Constants.EnhancedSheetProtection Options)
		{
			if (protectionFlag == 0)
			{
				protectionFlag = 1;
				passwordHash = TextCipherTables.ComputeChecksum(Password);
			}
            else
            {
                throw new SpreadsheetProtectionException(ErrorMessages.MessageSixth);
            }

			protectionOptions = Options;
		}

		/// <summary>
		/// Unprotects worksheet.
		/// </summary>
		/// <param name="Password">Password as string.</param>
		public void UnProtect(string Password)
		{
			if (protectionFlag == 1)
			{
				ushort password = TextCipherTables.ComputeChecksum(Password);

				if (password == passwordHash)
				{
					protectionFlag = 0;
				}
				else
                {
					throw new SpreadsheetProtectionException( ErrorMessages.MessageFifth);
				}

				passwordHash = 0;
			}
		}

		/// <summary>
		/// (Read-Only) Gets worksheet's protection options.
		/// </summary>
		public Constants.EnhancedSheetProtection ProtectionOptions
		{
			get { return protectionOptions; }
		}

		/// <summary>
		/// (Read and Write) Gets or sets default columns width.
		/// </summary>
		public uint DefaultColumnWidth
		{
			get { return columnWidthDefault; }
			set { columnWidthDefault = value; }
		}

		/// <summary>
		/// Calculates UsedRange and NonEmptyRange, internal use only.
		/// </summary>
		internal void RecalculateUsedRange()
		{
			usedRowMin = usedRowMax = usedColumnMin = usedColumnMax = -1;

			int row = 0;

			while (row < Rows.rowStore.Count)
			{
				if (Rows[row].IsNotEmptyCells)
				{
					if (usedRowMin > row || usedRowMin == -1)
					{
						usedRowMin = row;
					}

					if (usedRowMax < row)
						usedRowMax = row;

					if (usedColumnMin > Rows[row].ColumnMin || usedColumnMin == -1)
					{
						usedColumnMin = Rows[row].ColumnMin;
					}

					if (usedColumnMax < Rows[row].ColumnMax)
					{
						usedColumnMax = Rows[row].ColumnMax;
					}
				}

				row++;
			}

			notEmptyRowMinCache = usedRowMin;
			notEmptyRowMaxCache = usedRowMax;
			notEmptyColumnMinCache = usedColumnMin;
			notEmptyColumnMaxCache = usedColumnMax;

			if (usedRowMin > Rows.FirstFormatedRow || usedRowMin == -1)
			{
				if (Rows.FirstFormatedRow > -1)
				{
					usedRowMin = Rows.FirstFormatedRow;
				}
			}

			if (usedRowMax < Rows.LastFormatedRow)
			{
				usedRowMax = Rows.LastFormatedRow;
			}

			if (usedColumnMin > Columns.FirstFormatedColumn || usedColumnMin == -1)
			{
				if (Columns.FirstFormatedColumn > -1)
				{
					usedColumnMin = Columns.FirstFormatedColumn;
				}
			}

			if (usedColumnMax < Columns.LastFormatedColumn)
			{
				usedColumnMax = Columns.LastFormatedColumn;
			}

			usedRangeStale = false;
		}

		/// <summary>
		/// [Only for internal usage] Gets value that indicates that worksheet is empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if (usedRowMax > -1)
				{
					return false;
				}

				if (Rows.FirstFormatedRow > -1)
				{
					return false;
				}

				if (Columns.FirstFormatedColumn > -1)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// (Read-Only) Gets minimum value of row indecies that used in sheet. Row indecies is from 0 to 65535.
		/// </summary>
		public int UsedRangeRowMin
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return usedRowMin;
			}
		}

		/// <summary>
		/// (Read-Only) Gets maximum value of row indecies that used in sheet. Row indecies is from 0 to 65535.
		/// </summary>
		public int UsedRangeRowMax
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return usedRowMax;
			}
		}

		/// <summary>
		/// (Read-Only) Gets minimum value of column indecies that used in sheet. Column indecies is from 0 to 255.
		/// </summary>
		public int UsedRangeColumnMin
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return usedColumnMin;
			}
		}

		/// <summary>
		/// (Read-Only) Gets maximum value of column indecies that used in sheet. Column indecies is from 0 to 255.
		/// </summary>
		public int UsedRangeColumnMax
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return usedColumnMax;
			}
		}

		/// <summary>
		/// (Read-Only) Gets minimum value of row indecies that not empty.
		/// Row indecies is from 0 to 65536. Not exists rows not included into this calculations.
		/// </summary>
		public int NotEmptyRowMin
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return notEmptyRowMinCache;
			}
		}

		/// <summary>
		/// (Read-Only) Gets maximum value of row indecies that not empty.
		/// Row indecies is from 0 to 65536. Not exists rows not included into this calculations.
		/// </summary>
		public int NotEmptyRowMax
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return notEmptyRowMaxCache;
			}
		}

		/// <summary>
		/// (Read-Only) Gets minimum value of column indecies that not empty.
		/// Row indecies is from 0 to 65536. Not exists columns not included into this calculations.
		/// </summary>
		public int NotEmptyColumnMin
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return notEmptyColumnMinCache;
			}
		}

		/// <summary>
		/// (Read-Only) Gets maximum value of column indecies that not empty.
		/// Column indecies is from 0 to 255. Not exists columns not included into this calculations.
		/// </summary>
		public int NotEmptyColumnMax
		{
			get
			{
				if (usedRangeStale)
				{
					RecalculateUsedRange();
				}

				return notEmptyColumnMaxCache;
			}
		}

	#region Collections
		/// <summary>
		/// (Read-Only) Gets reference to collection of rows.
		/// </summary>
		public Rows Rows
		{
			get { return rows; }
		}

		/// <summary>
		/// (Read-Only) Gets reference to collection of columns.
		/// </summary>
		public Columns Columns
		{
			get { return columns; }
		}
	#endregion

	#region Accessing to range shortcuts
		/// <summary>
		/// Gets specified cell in this sheet.
		/// </summary>
		public Cell this[int row, int col]
		{
			get { return Cell( row, col ); }
		}

		/// <summary>
		/// Gets range cell from cell address like A1
		/// </summary>
		public Cell this[string A1Ref]
		{
			get { return Cell( A1Ref ); }
		}
	#endregion

	#region Cell and Range
		/// <summary>
		/// Gets cell from specified range.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <param name="col">Column index.</param>
		/// <returns>Range object.</returns>
		public Cell Cell(int row, int col)
		{
			if (row < rows.rowStore.Count)
			{
				return rows[row][col];
			}

			rows.AppendRows(row - rows.rowStore.Count + 1);

			if (row < usedRowMin || usedRowMin == -1)
			{
				usedRowMin = row;
			}

			if (row > usedRowMax)
			{
				usedRowMax = row;
			}

			return rows[row][col];
		}
		
		/// <summary>
		/// Gets cell from A1 string
		/// </summary>
		/// <param name="A1Ref">A1 reference of cell to get</param>
		/// <returns>Cell object</returns>
		public Cell Cell(string A1Ref)
		{
			CellAddress add = CellAddress.GetCellAddress(A1Ref);
			return Cell(add.Row, add.Column);
		}

		/// <summary>
		/// Gets range by its corner row and column indices.
		/// </summary>
		/// <param name="row1">Top row index.</param>
		/// <param name="col1">Left column index.</param>
		/// <param name="row2">Bottom row index.</param>
		/// <param name="col2">Right column index.</param>
		/// <returns>Range object.</returns>
		public Range Range(int row1, int col1, int row2, int col2)
		{
			return new Range(row1, row2, col1, col2, this);
		}
		
		/// <summary>
		/// Gets cell from specified range.
		/// </summary>
		/// <param name="A1Ref">Coordinates of the range A1 style</param>
		/// <returns>Range object.</returns>
		public Range Range(string A1Ref)
		{
			if (A1Ref == null)
				throw new SpreadsheetReferenceException();

			if (A1Ref.Length == 0)
				throw new SpreadsheetReferenceException();

			int nameIndex = parentWorkbook.Names.IndexOf(A1Ref);

			if (nameIndex > -1)
			{
				string ex = parentWorkbook.Names[nameIndex].Value;
				int indexOfChar = ex.IndexOf('!');

				if (name != ex.Substring(1, indexOfChar - 1))
				{
					throw new SpreadsheetReferenceException();
				}

				A1Ref = ex.Substring(indexOfChar + 1);
			}

			return new Range(A1Ref, this);
		}

		/// <summary>
		/// (Read-Only) Gets reference to view optinos of worksheet.
		/// </summary>
		public ViewOptions ViewOptions
		{
			get { return viewOptions; }
		}
	#endregion

	#region Pictures
		/// <summary>
		/// (Read-Only) Gets reference to Pictures collection.
		/// </summary>
		public Pictures Pictures
		{
			get
			{
				return pictures;
			}
		}

		/// <summary>
		/// (Read-Only) Gets reference to charts collection
		/// </summary>
		public ChartCollection Charts
		{
			get
			{
				return charts;
			}
		}

		/// <summary>
		/// (Read-Only) Gets reference to hyperlinks collection
		/// </summary>
		public HyperLinks Hyperlinks
		{
			get
			{
				return hyperlinks;
			}
		}
	#endregion

	#region Save as TXT
		private void Save(StreamWriter sw, string Delimiter, string Quote, OutputFormat outputformat)
		{
			if (Quote == null)
			{
				Quote = string.Empty;
			}

			for (int row = 0; row <= UsedRangeRowMax; ++row)
			{
				string value = string.Empty;

				for (int col = 0; col <= Rows[row].ColumnMax; ++col)
				{
					if (this.Cell(row, col).Value != null)
					{
						switch (outputformat)
						{
							case OutputFormat.AsExcel:
								value = Cell(row, col).ValueAsExcelDisplays;
								break;
							case OutputFormat.None:
								value = Cell(row, col).Value.ToString();
								break;
							case OutputFormat.OnlyDataTime:
								switch (Cell(row, col).ValueDataTypeByNumberFormatString)
								{
									case Bytescout.Spreadsheet.Constants.NumberFormatType.DateTime:
										value = Cell(row, col).ValueAsExcelDisplays;
										break;
									default:
										value = Cell(row, col).Value.ToString();
										break;
								}
								break;
							default:
								value = Cell(row, col).ValueAsExcelDisplays;
								break;
						}

						if (Cell(row, col).CellKind == Bytescout.Spreadsheet.Constants.CellType.LABEL
						 || Cell(row, col).CellKind == Bytescout.Spreadsheet.Constants.CellType.LABELSST)
						{
							if (Quote.Length != 0)
							{
								if (value.IndexOf(Quote) != -1
								 || value.IndexOf(Delimiter) != -1
								 || value.IndexOf("\r\n") != -1)
								{
									sw.Write(Quote + value.Replace(Quote, Quote + Quote) + Quote);
								}
								else
								{
									sw.Write(value);
								}
							}
							else
							{
								sw.Write(value);
							}
						}
						else
						{
							sw.Write(value);
						}
					}

					if (col < Rows[row].ColumnMax)
					{
						sw.Write(Delimiter);
					}
				}

				sw.WriteLine();
			}

			sw.Flush();
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		public void SaveAsTXT(Stream stream)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			Save(sw, "\t", "\"", OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		public void SaveAsTXT(Stream stream, string Delimiter)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			Save(sw, Delimiter, "\"", OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol in the file.</param>
		public void SaveAsTXT(Stream stream, string Delimiter, string QuoteSymbol)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			Save(sw, Delimiter, QuoteSymbol, OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol in the file.</param>
		public void SaveAsTXT(Stream stream, string Delimiter, string QuoteSymbol, Encoding encoding)
		{
			StreamWriter sw = new StreamWriter(stream, encoding);
			Save(sw, Delimiter, QuoteSymbol, OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="options">Conversion options.</param>
		public void SaveAsTXT(Stream stream, ConversionOptions options)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			Save(sw, options.Delimiter, options.Quote, options.OutputFormat);
		}


		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Path to file</param>
		public void SaveAsTXT( string FileName )
		{
			StreamWriter sw = new StreamWriter( FileName, false, System.Text.Encoding.Default );

			try
			{
				Save( sw, "\t", "\"", OutputFormat.AsExcel );
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">File name to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		public void SaveAsTXT(string FileName, string Delimiter)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				Save(sw, Delimiter, "\"", OutputFormat.AsExcel);
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">File name to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol in the file.</param>
		public void SaveAsTXT( string FileName, string Delimiter, string QuoteSymbol )
		{
			StreamWriter sw = new StreamWriter( FileName, false, System.Text.Encoding.Default );

			try
			{
				Save( sw, Delimiter, QuoteSymbol, OutputFormat.AsExcel );
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">File name to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol in the file.</param>
		public void SaveAsTXT( string FileName, string Delimiter, string QuoteSymbol, Encoding encoding )
		{
			StreamWriter sw = new StreamWriter( FileName, false, encoding );

			try
			{
				Save( sw, Delimiter, QuoteSymbol,OutputFormat.AsExcel );
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">File name to save to.</param>
		/// <param name="options">Conversion options.</param>
		public void SaveAsTXT(string FileName, ConversionOptions options)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				Save(sw, options.Delimiter, options.Quote, options.OutputFormat);
			}
			finally
			{
				sw.Close();
			}
		}
	#endregion

	#region Save as CSV
		private void SaveCSV(StreamWriter sw, string Delimiter, string Quote, OutputFormat outputformat)
		{
			if (Quote == null)
			{
				Quote = string.Empty;
			}

			int maxRow = UsedRangeRowMax;
			int maxColumn = UsedRangeColumnMax;

			for (int row = 0; row <= maxRow; ++row)
			{
				for (int col = 0; col <= maxColumn; ++col)
				{
					if (Cell(row, col).Value != null)
					{
						string value;

						switch (outputformat)
						{
							case OutputFormat.None:
								value = Cell(row, col).Value.ToString();
								break;
							case OutputFormat.OnlyDataTime:
								if (Cell(row, col).ValueDataTypeByNumberFormatString == Bytescout.Spreadsheet.Constants.NumberFormatType.DateTime)
								{
									value = Cell(row, col).ValueAsExcelDisplays;
								}
								else
								{
									value = Cell(row, col).Value.ToString();
								}
								break;
							case OutputFormat.AsExcel:
							default:
								value = Cell(row, col).ValueAsExcelDisplays;
								break;
						}

						if (Cell(row, col).CellKind == Bytescout.Spreadsheet.Constants.CellType.LABEL
						 || Cell(row, col).CellKind == Bytescout.Spreadsheet.Constants.CellType.LABELSST)
						{
							if (Quote.Length != 0)
							{
								if (value.IndexOf(Quote) != -1
								 || value.IndexOf(Delimiter) != -1
								 || value.IndexOf("\r\n") != -1)
								{
									sw.Write(Quote + value.Replace(Quote, Quote + Quote) + Quote);
								}
								else
								{
									sw.Write(value);
								}
							}
							else
							{
								sw.Write(value);
							}
						}
						else
						{
							sw.Write(value);
						}
					}

					if (col < maxColumn)
					{
						sw.Write(Delimiter);
					}
				}

				sw.WriteLine();
			}

			sw.Flush();
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		public void SaveAsCSV(Stream stream)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);

			if (parentWorkbook.Locale.NumberFormat.NumberDecimalSeparator == ",")
			{
				SaveCSV(sw, ";", "\"", OutputFormat.AsExcel);
			}
			else
			{
				SaveCSV(sw, ",", "\"", OutputFormat.AsExcel);
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		public void SaveAsCSV(Stream stream, string Delimiter)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			SaveCSV(sw, Delimiter, "\"", OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol.</param>
		public void SaveAsCSV(Stream stream, string Delimiter, string Quote)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			SaveCSV(sw, Delimiter, Quote, OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol.</param>
		public void SaveAsCSV(Stream stream, string Delimiter, string Quote, Encoding encoding)
		{
			StreamWriter sw = new StreamWriter(stream, encoding);
			SaveCSV(sw, Delimiter, Quote, OutputFormat.AsExcel);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="options">Conversion options.</param>
		public void SaveAsCSV(Stream stream, ConversionOptions options)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			SaveCSV(sw, options.Delimiter, options.Quote, options.OutputFormat);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		public void SaveAsCSV(string FileName)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				if (parentWorkbook.Locale.NumberFormat.NumberDecimalSeparator == ",")
				{
					SaveCSV(sw, ";", "\"", OutputFormat.AsExcel);
				}
				else
				{
					SaveCSV(sw, ",", "\"", OutputFormat.AsExcel);
				}
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		public void SaveAsCSV(string FileName, string Delimiter)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				SaveCSV(sw, Delimiter, "\"", OutputFormat.AsExcel);
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol.</param>
		public void SaveAsCSV(string FileName, string Delimiter, string Quote)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				SaveCSV(sw, Delimiter, Quote, OutputFormat.AsExcel);
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		/// <param name="Delimiter">Delimiter symbol between columns.</param>
		/// <param name="Quote">Quote symbol.</param>
		public void SaveAsCSV(string FileName, string Delimiter, string Quote, Encoding encoding)
		{
			StreamWriter sw = new StreamWriter(FileName, false, encoding);

			try
			{
				SaveCSV(sw, Delimiter, Quote, OutputFormat.AsExcel);
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		/// <param name="options">Conversion options.</param>
		public void SaveAsCSV(string FileName, ConversionOptions options)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				SaveCSV(sw, options.Delimiter, options.Quote, options.OutputFormat);
			}
			finally
			{
				sw.Close();
			}
		}
	#endregion

	#region Save as HTML
		private void WriteHtml(StreamWriter sw)
		{
			WriteHtmlDocument(sw, null, null, -1);
		}

		internal void WriteHtmlDocument(StreamWriter sw, string[] images_tokens, string[] images_paths, int images_index)
		{
			bool remove_local_storage_if_need = false;
			Regex urlRegex = new Regex("(http|https)://[^<^ ]*");
			ExtendedFormat defaultFormat = new ExtendedFormat(default(ModifierFlags));

			if (parentWorkbook.styleFonts == null || parentWorkbook.styleTable == null)
			{
				parentWorkbook.styleFonts = new FontCollection();
				parentWorkbook.styleTable = new FormatRegistry();
				parentWorkbook.RemapStyleIndices(parentWorkbook.styleFonts, parentWorkbook.styleTable);
				remove_local_storage_if_need = true;
			}

			try
			{
				sw.WriteLine("<html>");
				sw.WriteLine("<head>");
				sw.WriteLine("<meta name=\"generator\" content=\"ByteScout Spreadsheet SDK\">");
				sw.WriteLine("<meta name=\"Originator\" content=\"ByteScout Spreadsheet 2.0\">");
				sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + sw.Encoding.WebName + "\">");
				sw.WriteLine("<Title>" + HtmlEncode(Name) + "</title>");
				sw.WriteLine("</head>");
				sw.WriteLine("<style type =\"text/css\">");

				for (int i = 0; i < parentWorkbook.styleTable.Count; ++i)
				{
					SpreadsheetFont xFont = parentWorkbook.styleFonts[parentWorkbook.styleTable[i].FontIndex];
					ExtendedFormat xFormat = parentWorkbook.styleTable[i];
					sw.WriteLine(".xf" + i.ToString("0") + " {");
					sw.WriteLine("color: " + CellConversionHelper.ColorToHex(xFont.FontColor) + ";");
					sw.WriteLine("font-size: " + xFont.Height.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + "pt;");

					if (xFont.Bold)
						sw.WriteLine("font-weight: bold;");
					else
						sw.WriteLine("font-weight: normal;");

					if (xFont.Italic)
						sw.WriteLine("font-style: italic;");
					else
						sw.WriteLine("font-style: normal;");

					string line_style = "";

					if (xFont.StruckOut)
						line_style = "line-through";

					if (xFont.Underline != Constants.FontUnderlineStyle.None)
					{
						if (line_style != "")
							line_style += " ";

						line_style += "underline";
					}

					if (line_style != "")
						sw.WriteLine("text-decoration: " + line_style + ";");

					sw.WriteLine("font-family: " + HtmlEncode(xFont.FontName) + ";");

					switch (xFormat.HorizontalAlignment)
					{
						case Constants.AlignmentHorizontal.Centered:
						case Constants.AlignmentHorizontal.CenteredSelect:
							sw.WriteLine("text-align: center;");
							break;
						case Constants.AlignmentHorizontal.Right:
							sw.WriteLine("text-align: right;");
							break;
						case Constants.AlignmentHorizontal.Justified:
							sw.WriteLine("text-align: justify;");
							break;
					}

					switch (xFormat.VerticalAlignment)
					{
						case Constants.AlignmentVertical.Top:
							sw.WriteLine("vertical-align: top;");
							break;
						case Constants.AlignmentVertical.Bottom:
							sw.WriteLine("vertical-align: bottom;");
							break;
						default:
							sw.WriteLine("vertical-align: middle;");
							break;
					}

					for (int borderIndex = 0; borderIndex < 4; ++borderIndex)
					{
						Constants.LineStyle ls = xFormat.TopBorderStyle;
						Color color = xFormat.TopBorderColor;

						switch (borderIndex)
						{
							case 0:
								ls = xFormat.TopBorderStyle;
								color = xFormat.TopBorderColor;
								break;
							case 1:
								ls = xFormat.RightBorderStyle;
								color = xFormat.RightBorderColor;
								break;
							case 2:
								ls = xFormat.BottomBorderStyle;
								color = xFormat.BottomBorderColor;
								break;
							case 3:
								ls = xFormat.LeftBorderStyle;
								color = xFormat.LeftBorderColor;
								break;
						}

						if (ls != Constants.LineStyle.None)
						{
							switch (borderIndex)
							{
								case 0:
									sw.Write("border-top: ");
									break;
								case 1:
									sw.Write("border-right: ");
									break;
								case 2:
									sw.Write("border-bottom: ");
									break;
								case 3:
									sw.Write("border-left: ");
									break;
							}

							sw.WriteLine(GetLineStyleFormat(ls, color) + ";");
						}
					}

					if (xFormat.PatternStyle != Constants.PatternStyle.None)
					{
						if (xFormat.PatternStyle != Constants.PatternStyle.Solid)
						{
							if (xFormat.PatternBackColor == SystemColors.Window)
							{
								sw.WriteLine("background-color: auto;");
							}
							else
							{
								sw.WriteLine("background-color: " + CellConversionHelper.ColorToHex(xFormat.PatternBackColor) + ";");
							}
						}
						else
						{
							sw.WriteLine("background-color: " + CellConversionHelper.ColorToHex(xFormat.PatternForeColor) + ";");
						}
					}

					if (!xFormat.WrapText)
					{
						sw.WriteLine("display: table-cell;");
					}

					sw.WriteLine("}");
				}

				sw.WriteLine("</style>");
				sw.WriteLine("<body>");
				sw.WriteLine("");

				if (images_paths != null && images_paths.Length > 1)
				{
					SaveImagesReferences(sw, images_tokens, images_paths, images_index);
				}

				sw.WriteLine("<table cellspacing=0 border=0>");
				sw.WriteLine("<colgroup>");

				int maxNotEmptyColumn = UsedRangeColumnMax;

				if (NotEmptyColumnMax + 10 < UsedRangeColumnMax)
				{
					// used for default used range size
					// 10 - number of empty columns between not empty and used ranges
					maxNotEmptyColumn = NotEmptyColumnMax;
				}

				for (int col = 0; col <= maxNotEmptyColumn; ++col)
				{
					sw.Write("<col");

					if (columns[col].ColumnFlags > 0)
					{
						sw.Write(" span=\"" + columns[col].ColumnFlags.ToString("0") + "\" ");
					}

					sw.Write(" width=\"" + columns[col].Width.ToString() + "\" ");

					sw.WriteLine(" style=\"width:" + ((uint)System.Math.Floor(columns[col].Width * (double)parentWorkbook.defaultColumnWidthY / 20D)).ToString() + "px\"/>");
				}

				for (int row = 0; row <= UsedRangeRowMax; ++row)
				{
					sw.Write("<tr height=\"" + Rows[row].Height.ToString() + "\">");
					sw.WriteLine("<td height=\"" + (Rows[row].heightTwips / 20D).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "\"></td>");

					for (int col = 0; col <= maxNotEmptyColumn; ++col)
					{
						Cell currCell = Cell(row, col);

						if (currCell.Merged == true)
						{
							if (currCell.MergedWithCell == currCell)
							{
								// upper left cell in merged area
								Range mergedWithRange = currCell.MergedWith;

								int colSpan = mergedWithRange.RightColumnIndex - mergedWithRange.LeftColumnIndex + 1;
								int rowSpan = mergedWithRange.BottomRowIndex - mergedWithRange.TopRowIndex + 1;

								sw.Write("<td class=\"xf" + currCell.styleIndex.ToString("0") + "\"");
								sw.Write(" colspan=\"" + colSpan.ToString() + "\" rowspan=\"" + rowSpan.ToString() + "\"");

								// check for right and bottom border
								Cell rightBottom = Cell(mergedWithRange.BottomRowIndex, mergedWithRange.RightColumnIndex);

								if (rightBottom.RightBorderStyle != Constants.LineStyle.None || rightBottom.BottomBorderStyle != Constants.LineStyle.None)
								{
									sw.Write(" style=\"");

									if (rightBottom.RightBorderStyle != Constants.LineStyle.None)
									{
										sw.Write("border-right: " + GetLineStyleFormat(rightBottom.RightBorderStyle, rightBottom.RightBorderColor) + ";");
									}

									if (rightBottom.BottomBorderStyle != Constants.LineStyle.None)
									{
										sw.Write("border-bottom: " + GetLineStyleFormat(rightBottom.BottomBorderStyle, rightBottom.BottomBorderColor) + ";");
									}

									sw.Write("\"");
								}

								sw.Write(">");

								if (currCell.Value != null)
								{
									string tdValue = currCell.ValueAsExcelDisplays;
									MatchCollection tdValueMatches = urlRegex.Matches(tdValue);

									if (tdValueMatches.Count > 0)
									{
										StringBuilder tdValueBuilder = new StringBuilder();
										int lastIndex = 0;

										// manual url replacements
										for (int urlIndex = 0; urlIndex < tdValueMatches.Count; ++urlIndex)
										{
											Match urlMatch = tdValueMatches[urlIndex];
											string encodedUrl = HtmlEncode(urlMatch.Value);
											string urlWithTags = String.Format("<a href=\"{0}\">{1}</a>", encodedUrl, encodedUrl);

											tdValueBuilder.Append(HtmlEncode(tdValue.Substring(lastIndex, urlMatch.Index - lastIndex)));
											tdValueBuilder.Append(urlWithTags);
											lastIndex = urlMatch.Index + urlMatch.Length;
										}

										tdValueBuilder.Append(HtmlEncode(tdValue.Substring(lastIndex)));
										tdValue = tdValueBuilder.ToString();
									}
									else
									{
										tdValue = HtmlEncode(tdValue);
									}

									sw.WriteLine(tdValue + "</td>");
								}
								else
								{
									sw.WriteLine("&nbsp;</td>");
								}
							}
						}
						else
						{
							// not merged cell
							if (currCell.extFormat == defaultFormat)
							{
								sw.Write("<td>");
							}
							else
							{
								sw.Write("<td class=\"xf" + currCell.styleIndex.ToString("0") + "\">");
							}

							if (currCell.Value != null)
							{
								string tdValue = currCell.ValueAsExcelDisplays;
								MatchCollection tdValueMatches = urlRegex.Matches(tdValue);

								if (tdValueMatches.Count > 0)
								{
									StringBuilder tdValueBuilder = new StringBuilder();
									int lastIndex = 0;

									// manual url replacement
									for (int urlIndex = 0; urlIndex < tdValueMatches.Count; ++urlIndex)
									{
										Match urlMatch = tdValueMatches[urlIndex];
										string encodedUrl = HtmlEncode(urlMatch.Value);
										string urlWithTags = String.Format("<a href=\"{0}\">{1}</a>", encodedUrl, encodedUrl);

										tdValueBuilder.Append(HtmlEncode(tdValue.Substring(lastIndex, urlMatch.Index - lastIndex)));
										tdValueBuilder.Append(urlWithTags);
										lastIndex = urlMatch.Index + urlMatch.Length;
									}

									tdValueBuilder.Append(HtmlEncode(tdValue.Substring(lastIndex)));
									tdValue = tdValueBuilder.ToString();
								}
								else
								{
									tdValue = HtmlEncode(tdValue);
								}

								sw.WriteLine(tdValue + "</td>");
							}
							else
							{
								sw.WriteLine("&nbsp;</td>");
							}
						}
					}

					sw.WriteLine("</tr>");
				}

				sw.WriteLine("</table>");
				sw.WriteLine("");

				if (images_paths != null && images_paths.Length > 1)
				{
					SaveImagesReferences(sw, images_tokens, images_paths, images_index);
				}

				sw.WriteLine("</body>");
				sw.WriteLine("</html>");
			}
			finally
			{
				if (remove_local_storage_if_need == true)
				{
					parentWorkbook.styleFonts = null;
					parentWorkbook.styleTable = null;
				}
			}

			sw.Flush();
		}

		private static string HtmlEncode(string text)
		{
			if (text == null)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder(text.Length);

			foreach (char c in text)
			{
				switch (c)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\'': sb.Append("&#39;"); break;
					default: sb.Append(c); break;
				}
			}

			return sb.ToString();
		}

		private string GetLineStyleFormat(Constants.LineStyle ls, System.Drawing.Color color)
		{
			string output = "";

			if (ls == Constants.LineStyle.None)
			{
				return output;
			}

			switch (ls)
			{
				case Constants.LineStyle.Hair:
					output = "thin solid";
					break;
				case Constants.LineStyle.Medium:
					output = "medium solid";
					break;
				case Constants.LineStyle.Thick:
					output = "thick solid";
					break;
				case Constants.LineStyle.Double:
					output = "thick double";
					break;
				case Constants.LineStyle.Dotted:
					output = "dotted";
					break;
				case Constants.LineStyle.Dashed:
					output = "dashed";
					break;
				case Constants.LineStyle.MediumDashDotDotted:
					output = "medium dashed";
					break;
				case Constants.LineStyle.MediumDashDotted:
					output = "medium dashed";
					break;
				case Constants.LineStyle.MediumDashed:
					output = "medium dashed";
					break;
				case Constants.LineStyle.SlantedMediumDashDotted:
					output = "medium dashed";
					break;
				case Constants.LineStyle.ThinDashDotDoted:
					output = "dashed";
					break;
				case Constants.LineStyle.ThinDashDotted:
					output = "dashed";
					break;
				default:
					output = "thin solid";
					break;
			}

			output += CellConversionHelper.ColorToHex(color);
			return output;
		}

		private void SaveImagesReferences(StreamWriter sw, string[] images_tokens, string[] images_paths, int images_index)
		{
			sw.WriteLine("<table cellspacing=0 border=0 width=100%>");
			sw.WriteLine("<tr>");

			for (int i = 0; i < images_paths.Length; ++i)
			{
				if (i == images_index)
				{
					sw.Write(images_tokens[i]);
				}
				else
				{
					sw.Write("<td style=\"vertical-align: bottom\">" + "<img src=\""
						+ Path.GetFileName(images_paths[i])
						+ "\" token=\"" + images_tokens[i] + "\"></td>");
				}

				if (i < images_paths.Length - 1)
				{
					sw.Write("<td>&nbsp;</td>");
				}
			}

			sw.WriteLine("");
			sw.WriteLine("</tr>");
			sw.WriteLine("</table>");
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to HTML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		public void SaveAsHTML(Stream stream)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default);
			WriteHtml(sw);
		}


		/// <summary>
		/// Performs saving of the spreadsheet worksheet to HTML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		public void SaveAsHTML(StreamWriter streamWriter)
		{
			WriteHtml(streamWriter);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to HTML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		public void SaveAsHTML(string FileName)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				WriteHtmlDocument(sw, null, null, -1);
			}
			finally
			{
				sw.Close();
			}
		}
	#endregion

	#region Save as XML
		private void WriteXml(StreamWriter sw)
		{
			sw.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			sw.WriteLine("<?mso-application progid=\"Excel.Sheet\"?>");
			sw.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"");
			sw.WriteLine(" xmlns:x=\"urn:schemas-microsoft-com:office:excel\"");
			sw.WriteLine(" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
			sw.WriteLine("  <Worksheet ss:Name=\"" + HtmlEncode(Name) + "\">");
			sw.WriteLine("    <Table>");

			for (int row = Math.Max(UsedRangeRowMin, 0); row <= UsedRangeRowMax; ++row)
			{
				sw.WriteLine("      <Row>");

				if (Rows[row].ColumnMin > -1)
				{
					for (int col = Rows[row].ColumnMin; col <= Rows[row].ColumnMax; ++col)
					{
						if (this.Cell(row, col).Value == null)
						{
							sw.WriteLine("        <Cell/>");
							continue;
						}

						Type localType = this.Cell(row, col).Value.GetType();
						switch (localType.ToString())
						{
							case "System.Boolean":
								sw.WriteLine("        <Cell><Data ss:Type=\"Boolean\">" + this.Cell(row, col).Value.ToString() + "</Data></Cell>");
								break;

							case "System.DateTime":
								if (this.Cell(row, col).ValueDataTypeByNumberFormatString == Bytescout.Spreadsheet.Constants.NumberFormatType.DateTime)
								{
									sw.WriteLine("        <Cell><Data ss:Type=\"DateTime\">" + this.Cell(row, col).ValueAsDateTime.ToString("yyyy-MM-ddTHH:mm:ss.sss") + "</Data></Cell>");
								}
								else
								{
									sw.WriteLine("        <Cell><Data ss:Type=\"Number\">" + this.Cell(row, col).Value.ToString() + "</Data></Cell>");
								}
								break;
							case "System.Byte":
							case "System.UInt16":
							case "System.UInt32":
							case "System.UInt64":
							case "System.SByte":
							case "System.Int16":
							case "System.Int32":
							case "System.Int64":
								sw.WriteLine("        <Cell><Data ss:Type=\"Number\">" + this.Cell(row, col).Value.ToString() + "</Data></Cell>");
								break;
							case "System.Single":
							case "System.Double":
							case "System.Decimal":
								sw.WriteLine("        <Cell><Data ss:Type=\"Number\">" + this.Cell(row, col).Value.ToString() + "</Data></Cell>");
								break;
							case "System.String":
								sw.WriteLine("        <Cell><Data ss:Type=\"String\" x:HRef=\"" + HtmlEncode((string)this.Cell(row, col).Value) + "\">" + HtmlEncode((string)this.Cell(row, col).Value) + "</Data></Cell>");
								break;
						}
					}
				}

				sw.WriteLine("      </Row>");
			}

			sw.WriteLine("    </Table>");
			sw.WriteLine("  </Worksheet>");
			sw.WriteLine("</Workbook>");
			sw.Flush();
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to XML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		public void SaveAsXML(Stream stream)
		{
			StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.UTF8);
			WriteXml(sw);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to XML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="encoding">Encoding for saving to.</param>
		public void SaveAsXML(Stream stream, Encoding encoding)
		{
			StreamWriter sw = new StreamWriter(stream, encoding);
			WriteXml(sw);
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to XML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		public void SaveAsXML(string FileName)
		{
			StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.UTF8);

			try
			{
				WriteXml(sw);
			}
			finally
			{
				sw.Close();
			}
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to XML file. Lines are ending with DOS style.
		/// </summary>
		/// <param name="FileName">Name of the file to save to.</param>
		/// <param name="encoding">Encoding for saving to.</param>
		public void SaveAsXML(string FileName, Encoding encoding)
		{
			StreamWriter sw = new StreamWriter(FileName, false, encoding);

			try
			{
				WriteXml(sw);
			}
			finally
			{
				sw.Close();
			}
		}
	#endregion

	#region As BytesArray methods

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to CSV file (in memory). Lines are ending with DOS style.
		/// </summary>
		public byte[] GetAsBytesArrayCSV()
		{
			byte[] output = null;

			using (MemoryStream ms = new MemoryStream())
			{
				this.SaveAsCSV(ms);
				output = ms.ToArray();
			}

			return output;
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to TXT file (in memory). Lines are ending with DOS style.
		/// </summary>
		public byte[] GetAsBytesArrayTXT()
		{
			byte[] output = null;

			using (MemoryStream ms = new MemoryStream())
			{
				this.SaveAsTXT(ms);
				output = ms.ToArray();
			}

			return output;
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to XML file. (in memory) Lines are ending with DOS style.
		/// </summary>
		public byte[] GetAsBytesArrayXML()
		{
			byte[] output = null;

			using (MemoryStream ms = new MemoryStream())
			{
				this.SaveAsXML(ms);
				output = ms.ToArray();
			}

			return output;
		}

		/// <summary>
		/// Performs saving of the spreadsheet worksheet to HTML file (in memory). Lines are ending with DOS style.
		/// </summary>
		public byte[] GetAsBytesArrayHTML()
		{
			byte[] output = null;

			using (MemoryStream ms = new MemoryStream())
			{
				this.SaveAsHTML(ms);
				output = ms.ToArray();
			}

			return output;
		}
	#endregion

		internal Worksheet CloneSheet()
		{
			Worksheet newSheet = (Worksheet)this.MemberwiseClone();

			if (parentWorkbook != null)
			{
				newSheet.UniqueId = parentWorkbook.Worksheets.GetNextSheetId();
			}

			newSheet.rows = rows.Clone(newSheet);
			newSheet.columns = columns.Clone(newSheet);

			if (rowFormats != null)
				newSheet.rowFormats = new StyleTable(rowFormats);
			if (columnFormats != null)
				newSheet.columnFormats = new ValueTable(columnFormats);

			CellRangeList2 newRegions = new CellRangeList2();

			for (int i = 0; i < mergeRegions.Count; ++i)
			{
				newRegions.Add(mergeRegions[i]);
			}

			newSheet.mergeRegions = newRegions;
			
			return newSheet;
		}

		/// <summary>
		/// Finds a cell in the current sheet the contains the search text.
		/// </summary>
		/// <param name="searchString">String that is being searched for.</param>
		/// <param name="caseSensitive">States where the current search is case sensitive or not.</param>
		/// <param name="useRegularExpressions">States whether the search string is a regular expression.</param>
		/// <param name="searchBackwards">States wheter the search will look spreadsheet backwards.</param>
		/// <returns>Returns the cell in which matching results have been found or <value>NULL</value> if no results have been found.</returns>
		public Cell Find(string searchString, bool caseSensitive, bool useRegularExpressions, bool searchBackwards)
		{
			SearchOptions so = parentWorkbook.spreadsheet.SearchOptions;
			so.SearchString = searchString;
			so.CaseSensitiveSearch = caseSensitive;
			so.RegexSearch = useRegularExpressions;
			so.SearchBackwards = searchBackwards;
			return Find();
		}

		/// <summary>
		/// Finds a cell in the current sheet the contains the search text, using the spreadsheet search options.
		/// </summary>
		/// <returns>Returns the cell in which matching results have been found or <value>NULL</value> if no results have been found.</returns>
		public Cell Find()
		{
			SearchOptions so = parentWorkbook.spreadsheet.SearchOptions;
			lastFoundCell = null;

			if (so.SearchString == null)
			{
				return null;
			}

			if (so.SearchString.Length == 0)
			{
				return null;
			}
			
			Cell foundCell = null;
			bool regexSearch = so.RegexSearch;
			Regex search = null;

			if (regexSearch)
			{
				search = new System.Text.RegularExpressions.Regex(so.SearchString, so.CaseSensitiveSearch ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}

			int maxColumnToSearch;

			if (NotEmptyColumnMax + 10 < UsedRangeColumnMax)
			{
				// used for default used range size
				// 10 - number of empty columns between not empty and used ranges
				maxColumnToSearch = NotEmptyColumnMax;
			}
			else
			{
				maxColumnToSearch = UsedRangeColumnMax;
			}

			int row = so.SearchBackwards ? UsedRangeRowMax : 0;
			int inc = so.SearchBackwards ? -1 : +1;

			while (so.SearchBackwards ? row >= 0 : row <= UsedRangeRowMax)
			{
				int col = so.SearchBackwards ? maxColumnToSearch : 0;
				int incCol = so.SearchBackwards ? -1 : +1;

				while (so.SearchBackwards ? col >= 0 : col <= maxColumnToSearch)
				{
					Cell currentCell = this[row, col];
					string currentCellString = currentCell.ValueAsExcelDisplays;

					if (currentCellString != null && currentCellString.Length > 0)
					{
						if (so.RegexSearch)
						{
							if (search.IsMatch(currentCellString))
							{
								foundCell = currentCell;
								break;
							}
						}
						else if (so.CaseSensitiveSearch)
						{
							if (currentCellString.IndexOf(so.SearchString) != -1)
							{
								foundCell = currentCell;
								break;
							}
						}
						else
						{
							if (currentCellString.ToLower().IndexOf((so.SearchString.ToLower())) != -1)
							{
								foundCell = currentCell;
								break;
							}
						}
					}

					col = col + incCol;
				}

				if (foundCell != null)
				{
					break;
				}

				row = row + inc;
			}

			if (foundCell != null)
			{
				lastFoundCell = foundCell;
			}

			return foundCell;
		}

		/// <summary>
		/// Resumes searching from the last location of the spreadsheet search.
		/// </summary>
		/// <returns>Returns the cell in which a new result was found.</returns>
		public Cell FindNext()
		{
			if (lastFoundCell == null)
			{
				return null;
			}

			SearchOptions so = parentWorkbook.spreadsheet.SearchOptions;
			Cell foundCell = null;
			bool regexSearch = so.RegexSearch;
			Regex search = null;

			if (regexSearch)
			{
				search = new System.Text.RegularExpressions.Regex(so.SearchString, so.CaseSensitiveSearch ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}

			int maxColumnToSearch;

			if (NotEmptyColumnMax + 10 < UsedRangeColumnMax)
			{
				// used for default used range size
				// 10 - number of empty columns between not empty and used ranges
				maxColumnToSearch = NotEmptyColumnMax;
			}
			else
			{
				maxColumnToSearch = UsedRangeColumnMax;
			}

			CellAddress addr = lastFoundCell.GetAddress();
			int row = addr.Row;
			int col = addr.Column;

			while (so.SearchBackwards ? row >= 0 : row <= UsedRangeRowMax)
			{
				int currentCol;

				if (col != -1)
				{
					currentCol = so.SearchBackwards ? col - 1 : col + 1;
					col = -1;
				}
				else
				{
					currentCol = so.SearchBackwards ? maxColumnToSearch : 0;
				}

				while (so.SearchBackwards ? currentCol >= 0 : currentCol <= maxColumnToSearch)
				{
					Cell currentCell = this[row, currentCol];
					string currentCellString = currentCell.ValueAsExcelDisplays;

					if (currentCellString != null && currentCellString.Length > 0)
					{
						if (so.RegexSearch)
						{
							if (search.IsMatch(currentCellString))
							{
								foundCell = currentCell;
								break;
							}
						}
						else if (so.CaseSensitiveSearch)
						{
							if (currentCellString.IndexOf(so.SearchString) != -1)
							{
								foundCell = currentCell;
								break;
							}
						}
						else
						{
							if (currentCellString.ToLower().IndexOf((so.SearchString.ToLower())) != -1)
							{
								foundCell = currentCell;
								break;
							}
						}
					}

					currentCol = so.SearchBackwards ? currentCol - 1 : currentCol + 1;
				}

				if (foundCell != null)
				{
					break;
				}

				row = so.SearchBackwards ? row - 1 : row + 1;
			}

			if (foundCell != null)
				lastFoundCell = foundCell;

			return foundCell;
		}

		/// <summary>
		/// (Read/Write) Gets or sets the background image in this sheet.
		/// </summary>
		public Image BackgroundPicture
		{
			get
			{
				return this.backgroundPicture;
			}
			set
			{
				this.backgroundPicture = value;
			}
		}

		/// <summary>
		/// (Read/Write) Gets or sets the visibility of this sheet. Hiding the active sheet activates
		/// another visible sheet; if there is none, this raises <see cref="SpreadsheetException">exception</see>.
		/// </summary>
		public Constants.SHEETVISIBILITY Visible
		{
			get { return visibility; }
			set
			{
				if (value != Bytescout.Spreadsheet.Constants.SHEETVISIBILITY.Visible)
				{
					if (Active == true)
					{
						int currWs = parentWorkbook.Worksheets.IndexOf(name);
						for (int i = currWs - 1; i > -1; --i)
						{
							if (parentWorkbook.Worksheets[i].visibility == Bytescout.Spreadsheet.Constants.SHEETVISIBILITY.Visible)
							{
								parentWorkbook.Worksheets[i].Active = true;
								break;
							}
						}

						if (Active == true)
						{
							for (int i = currWs + 1; i < parentWorkbook.Worksheets.Count; ++i)
							{
								if (parentWorkbook.Worksheets[i].visibility == Bytescout.Spreadsheet.Constants.SHEETVISIBILITY.Visible)
								{
									parentWorkbook.Worksheets[i].Active = true;
									break;
								}
							}
						}

						if (Active == true)
						{
							throw new SpreadsheetException("Can't hide active sheet");
						}
					}
				}

				visibility = value;
			}
		}

		/// <summary>
		/// (Read/Write) Gets or sets page setup of this sheet.
		/// </summary>
		public PageSetup PageSetup
		{
			get { return pageSetup; }
			set { pageSetup = value; }
		}

		internal CellsRangeHolder StateInfo
		{
			get { return stateInfo; }
			set { stateInfo = value; }
		}

		/// <summary>
		/// Calculates all formulas in cells of this sheet.
		/// </summary>
		public void Calculate()
		{
			for (int row = 0; row <= UsedRangeRowMax; ++row)
			{
				for (int col = 0; col <= Rows[row].ColumnMax; ++col)
				{
					if (this.Cell(row, col).Value == null) continue;

					if (this.Cell(row, col).CellKind == Bytescout.Spreadsheet.Constants.CellType.FORMULA)
					{
						Cell currentCell = this.Cell(row, col);
						currentCell.Calculate();
					}
				}
			}
		}

		/// <summary>
		/// Auto fit rows for all not empty cells.
		/// </summary>
		public void AutoFitRows()
		{
			for (int row = Math.Max(this.NotEmptyRowMin, 0); row <= this.NotEmptyRowMax; ++row)
			{
				if ((this.Rows[row].flags & (1 << 6)) != (1 << 6))
				{
					this.Rows[row].AutoFit();
				}
			}
		}

		internal ushort ProtectionFlags
		{
			get { return protectionFlags; }
			set { protectionFlags = value; }
		}

		internal SpreadsheetFont FontSetting
		{
			get { return fontSetting; }
			set { fontSetting = value; }
		}

		internal ExtendedFormat FormatSetting
		{
			get { return formatSetting; }
			set { formatSetting = value; }
		}

		internal ReferenceList3 StyleSettings
		{
			get { return styleSettings; }
			set { styleSettings = value; }
		}

		internal EntryList RangeStyleTable
		{
			get { return rangeStyleTable; }
			set { rangeStyleTable = value; }
		}

		internal bool IsCellInStyleRange(int row, int col)
		{
			EntryList forms = RangeStyleTable;

			if (forms != null)
			{
				for (int index = 0; index < RangeStyleTable.Count; ++index)
				{
					if (RangeStyleTable[index].Identifier != string.Empty)
					{
						continue;
					}

					for (int rangeIndex = 0; rangeIndex < RangeStyleTable[index].Header.Count; ++rangeIndex)
					{
						CellsRange range = RangeStyleTable[index].Header[rangeIndex];

						if (range.FirstRow > row)
						{
							continue;
						}

						if (range.LastRow < row)
						{
							continue;
						}

						if (range.FirstColumn > col)
						{
							continue;
						}

						if (range.LastColumn < col)
						{
							continue;
						}

						return true;
					}
				}
			}

			return false;
		}

		internal string HeaderText
		{
			get { return headerText; }
			set { headerText = value; }
		}

		internal string FooterText
		{
			get { return footerText; }
			set { footerText = value; }
		}

		internal string TitleText
		{
			get { return titleText; }
			set { titleText = value; }
		}

		internal uint UniqueId
		{
			get { return uniqueId; }
			set { uniqueId = value; }
		}

		private void CalcWorksheteldID()
		{
			uint res = 0;
			bool needCheck = true;

			while (needCheck)
			{
				res = res + 1;
				needCheck = false;

				for (int j = 0; j < parentWorkbook.Worksheets.Count; ++j)
				{
					if (res == parentWorkbook.Worksheets[j].UniqueId)
					{
						needCheck = true;
						break;
					}
				}
			}

			uniqueId = res;
		}
			
	}
}
