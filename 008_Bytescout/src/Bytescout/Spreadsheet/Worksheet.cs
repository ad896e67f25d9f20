using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents worksheet object containing rows and columns.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Worksheet : Bytescout.Spreadsheet.COM.IWorksheet
    {
        internal ho sheetRecords = new ho();
        internal int sheetIndex;
        internal uint streamOffset;
        internal int reservedValue;
        internal ushort protectionState;
        internal ushort passwordHash;
        internal Constants.EnhancedSheetProtection protectionOptions = Constants.EnhancedSheetProtection.SelectLockedCells | Constants.EnhancedSheetProtection.SelectUnlockedCells;
        private SHEETVISIBILITY visibility;
        internal SheetInfo.SheetKind sheetType;
        internal int usedRowMin = -1;
        internal int usedRowMax = -1;
        internal int usedColumnMin = -1;
        internal int usedColumnMax = -1;
        internal int notEmptyRowMin = -1;
        internal int notEmptyRowMax = -1;
        internal int notEmptyColumnMin = -1;
        internal int notEmptyColumnMax = -1;
        internal bool usedRangeDirty = true;
        internal bool reservedFlag;
        private string name = string.Empty;
        private Rows rows;
        private Columns columns;
        private Bytescout.Spreadsheet.Generic.Pictures pictures;
        private Bytescout.Spreadsheet.BaseClasses.ViewOptions viewOptions;
        internal Workbook workbook;
        internal uint reservedLimit = 0xff;
        internal uint defaultColumnWidth = 2048;
        internal StyleTable sheetLayout;
        internal ValueTable sheetPrintSettings;
        internal CellRangeList2 sheetRecordList;
        private Image backgroundPicture;
        private PageSetup pageSetup;
        private HyperLinks hyperlinks;
        private CellsRangeHolder comments;
        private Bytescout.Spreadsheet.Charts.ChartCollection charts;
        private ushort defaultFormatIndex = 15;
        private SpreadsheetFont defaultFont;
        private ExtendedFormat defaultFormat;
        private ReferenceList3 sheetSettings;
        private string auxiliaryName;
        private string auxiliaryValue;
        private Cell lastFoundCell;

        /// <summary>
        /// Construct new Worksheet object.
        /// </summary>
        /// <param name="sheetname">Name of the worksheet.</param>
        /// <param name="Workbook">The workbook object related to the worksheet.</param>
        public Worksheet(string sheetname, Workbook Workbook)
        {
            name = sheetname;
            workbook = Workbook;
            rows = new Rows(this);
            columns = new Columns(this);
            viewOptions = new BaseClasses.ViewOptions(182, this);
            sheetRecordList = new CellRangeList2();
            pictures = new Bytescout.Spreadsheet.Generic.Pictures(this);
            pageSetup = new Bytescout.Spreadsheet.BaseClasses.PageSetup();
            hyperlinks = new HyperLinks(this);
            charts = new Bytescout.Spreadsheet.Charts.ChartCollection(this);
        }

        /// <summary>
        /// Construct new Worksheet object.
        /// </summary>
        /// <param name="ws">The preparsed data the worksheet is taken from.</param>
        /// <param name="Workbook">The workbook object related to the worksheet.</param>
        internal Worksheet(SheetInfo ws, Workbook Workbook) : this(ws.Name, Workbook)
        {
            streamOffset = ws.StreamPosition;
            visibility = ws.Visibility;
            sheetType = ws.Kind;
        }

        /// <summary>
        /// Name of the worksheet.
        /// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if ( value != null && value.Length > 31 )
				{
					throw new Exception( cvf.arln("", 59332) );
				}
				for( int i = 0; i < workbook.Worksheets.Count; i++ )
				{
					if( workbook.Worksheets[i].Name == value ) throw new Exception( cvf.arln("", 62428) + Name + cvf.arln("", 61359) );
				}
				name = value;
			}
		}

        /// <summary>
        /// Gets and sets whether or not worksheet is active - select sheet is being displayed at first loading
        /// </summary>
		public bool Active
		{
			get
			{
				return (ViewOptions.flags & 0x600) == 0x600;
			}
			set
			{
				if ( value == true )
				{
					if ( Visible != SHEETVISIBILITY.Visible )
					{
						throw new SpreadsheetException( cvf.arln("", 61590) );
					}

					//set of unselected worksheets
					for ( int i = 0; i < workbook.Worksheets.Count; i++)
					{
						workbook.Worksheets[i].ViewOptions.flags = (ushort)(workbook.Worksheets[i].ViewOptions.flags & ~(ushort)0x600);
					}
					ViewOptions.flags = (ushort)(ViewOptions.flags | (ushort)0x600);
					workbook.windowSettings.ActiveTab = workbook.Worksheets.IndexOf( name );
				}
			}
		}

        /// <summary>
        /// Is worksheet protected or not. 
        /// Returns true if worksheet is protected and false if not.
        /// </summary>
        public bool Protected
		{
			get
			{
				return protectionState == 1;
			}
		}

        /// <summary>
        /// Protects this worksheet with the default protection options.
        /// </summary>
        /// <param name="Password">Password of protected worksheet.</param>
		public void Protect( string Password )
		{
			switch( protectionState )
			{
				case 0:
					protectionState = 1; 
					passwordHash = TextCipherTables.ComputeChecksum( Password );
					break;
				default:
					throw new Bytescout.Spreadsheet.SpreadsheetProtectionException( ErrorMessages.jqx );
			}
			protectionOptions = // default protection options
				Constants.EnhancedSheetProtection.SelectLockedCells |
				Constants.EnhancedSheetProtection.SelectUnlockedCells;
		}

        /// <summary>
        /// When the worksheet or workbook structure is protected, this method protects the worksheet.
        /// '.Protected' property is set to 'true' and all related options are method's arguments.
        /// </summary>
        /// <param name="Password">Worksheet's password.</param>
        /// <param name="Options">Protection options: which parts of worksheet will be protected with a password.</param>
        public void Protect(string Password, Bytescout.Spreadsheet.Constants.EnhancedSheetProtection Options)
        {
            switch (protectionState)
            {
                case 0:
                    protectionState = 1;
                    passwordHash = TextCipherTables.ComputeChecksum(Password);
                    break;
                default:
                    throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ErrorMessages.jqx);
            }
            protectionOptions = Options;
        }

        /// <summary>
        /// Unprotects worksheet which is protected by password Password.
        /// </summary>
        /// <param name="Password">Password of protected worksheet.</param>
		public void UnProtect( string Password )
		{
			switch( protectionState )
			{
				case 1:
					ushort num = TextCipherTables.ComputeChecksum( Password );
					if ( num == passwordHash )
					{
						protectionState = 0;
					}
					else 
					{
						throw new SpreadsheetProtectionException( ErrorMessages.jqw );
					}
					passwordHash = 0;
					break;
			}
		}

        /// <summary>
        /// Settings of the enhanced protection features, that are checked when the protection is on.
        /// </summary>
        public Bytescout.Spreadsheet.Constants.EnhancedSheetProtection ProtectionOptions
        {
            get
            {
                return protectionOptions;
            }
        }

        /// <summary>
        /// Gets and sets the default column's width for range of columns which dont have a width explicitly assigned.
        /// </summary>
        public uint DefaultColumnWidth
		{
			get
			{
				return defaultColumnWidth;
			}
			set
			{
                defaultColumnWidth = value;
			}
		}

		internal void UpdateUsedRange()
		{
			usedRowMin = -1;
			usedRowMax = -1;
			usedColumnMin = -1;
			usedColumnMax = -1;
			for ( int i = 0;i < Rows.rowStore.Count;i++ )
			{
				if (( Rows[i].IsNotEmptyCells ))
				{ 
					if ((usedRowMin > i)||(usedRowMin == -1)) usedRowMin = i;
					if (usedRowMax < i) usedRowMax = i;
					if ((usedColumnMin > Rows[i].ColumnMin)||(usedColumnMin == -1)) usedColumnMin = Rows[i].ColumnMin;
					if (usedColumnMax < Rows[i].ColumnMax) usedColumnMax = Rows[i].ColumnMax;
				}
			}
			notEmptyRowMin = usedRowMin;
			notEmptyRowMax = usedRowMax;
			notEmptyColumnMin = usedColumnMin;
			notEmptyColumnMax = usedColumnMax;
			if ((usedRowMin > Rows.FirstFormatedRow)||(usedRowMin == -1)) if (Rows.FirstFormatedRow > -1) usedRowMin = Rows.FirstFormatedRow;
			if (usedRowMax < Rows.LastFormatedRow) usedRowMax = Rows.LastFormatedRow;
			if (((usedColumnMin > Columns.FirstFormatedColumn)||(usedColumnMin == -1)) && Columns.FirstFormatedColumn > -1) usedColumnMin = Columns.FirstFormatedColumn;
			if (usedColumnMax < Columns.LastFormatedColumn) usedColumnMax = Columns.LastFormatedColumn;
			usedRangeDirty = false;
		}

        /// <summary>
        /// Gets whether or not the worksheet is empty.
        /// </summary>
		public bool IsEmpty
		{
			get
			{
				if (usedRowMax > -1) return false;
				if (Rows.FirstFormatedRow > -1) return false;
				if (Columns.FirstFormatedColumn > -1) return false;
				return true;
			}
		}

        /// <summary>
        /// Gets the index of the first used row in the worksheet.
        /// </summary>
		public int UsedRangeRowMin
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return usedRowMin;
			}
		}

        /// <summary>
        /// Gets index of the last used row in the worksheet.
        /// </summary>
		public int UsedRangeRowMax
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return usedRowMax;
			}
		}

        /// <summary>
        /// Gets index of the first used column in the worksheet.
        /// </summary>
		public int UsedRangeColumnMin
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return usedColumnMin;
			}
		}

        /// <summary>
        /// Gets index of the last used column in the worksheet.
        /// </summary>
		public int UsedRangeColumnMax
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return usedColumnMax;
			}
		}

        /// <summary>
        /// Gets index of the first used row (which contains values)
        /// </summary>
		public int NotEmptyRowMin
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return notEmptyRowMin;
			}
		}

        /// <summary>
        /// Gets index of the last used row (which contains values)
        /// </summary>
		public int NotEmptyRowMax
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return notEmptyRowMax;
			}
		}

        /// <summary>
        /// Gets index of the first used column (which contains values)
        /// </summary>
		public int NotEmptyColumnMin
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return notEmptyColumnMin;
			}
		}

        /// <summary>
        /// Gets index of the last used column (which contains values)
        /// </summary>
		public int NotEmptyColumnMax
		{
			get
			{
				if (usedRangeDirty) UpdateUsedRange();
				return notEmptyColumnMax;
			}
		}

        /// <summary>
        /// Returns collection of rows in the worksheet.
        /// </summary>
		public Rows Rows
		{
			get
			{
				return rows;
			}
		}

        /// <summary>
        /// Gets collection of columns in the worksheet.
        /// </summary>
		public Columns Columns
		{
			get
			{
				return columns;
			}
		}

        /// <summary>
        /// Returns cell in the worksheet with specified row and column indexes.
        /// </summary>
        /// <param name="row">Index of the row with this cell.</param>
        /// <param name="col">Index of the column with this cell.</param>
		public Bytescout.Spreadsheet.Cell this[int row, int col]
		{
			get
			{
				return Cell(row, col);
			}
		}

        /// <summary>
        /// Returns cell in the worksheet with specified A1 notation.
        /// </summary>
        /// <param name="A1Ref">Address of the cell in A1 notation format. i.e. "C3".</param>
        public Bytescout.Spreadsheet.Cell this[string A1Ref]
		{
			get
			{
				return Cell( A1Ref );
			}
		}

        /// <summary>
        /// Returns cell in the worksheet with specified row and column indexes.
        /// </summary>
        /// <param name="row">Index of the row with this cell.</param>
        /// <param name="col">Index of the column with this cell.</param>
		public Bytescout.Spreadsheet.Cell Cell( int row, int col )
		{
			if( row >= rows.rowStore.Count )
			{
				rows.AppendRows( row-rows.rowStore.Count+1 );
				if ( ( row < usedRowMin ) || ( usedRowMin == -1 ) ) usedRowMin = row;
				if ( row > usedRowMax ) usedRowMax = row;
			}
			return rows[row][col];
		}

        /// <summary>
        /// Returns cell in the worksheet with specified A1 notation.
        /// </summary>
        /// <param name="A1Ref">Address of the cell in A1 notation format. i.e. "C3".</param>
        public Bytescout.Spreadsheet.Cell Cell(string A1Ref)
		{
			Bytescout.Spreadsheet.BaseClasses.CellAddress ca = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress( A1Ref );
			return Cell( ca.Row, ca.Column );
		}

        /// <summary>
        /// Returns range of cells in the worksheet with specified row and column indexes.
        /// </summary>
        /// <param name="row1">Index of the first row of the range.</param>
        /// <param name="col1">Index of the first column of the range.</param>
        /// <param name="row2">Index of the last row of the range.</param>
        /// <param name="col2">Index of the last column of the range.</param>
		public Range Range( int row1, int col1, int row2, int col2 )
		{
			return new Range( row1, row2, col1, col2, this );
		}

        /// <summary>
        /// Returns range of cell in the worksheet with specified A1 notation.
        /// </summary>
        /// <param name="A1Ref">Address of the range of cells in A1 notation format. i.e. "A1:F3".</param>
		public Range Range( string A1Ref )
		{
			if ( A1Ref == null ) throw new SpreadsheetReferenceException();
			if ( A1Ref.Length == 0 ) throw new SpreadsheetReferenceException();

			int ind = workbook.Names.IndexOf( A1Ref );
			string sttt;
			int p = ind;
			if ( p > -1 )
			{
				sttt = workbook.Names[p].Value;
				int lastIndex = sttt.IndexOf( '!' );
				if ( name != sttt.Substring( 1, lastIndex - 1 ) ) throw new SpreadsheetReferenceException();
				sttt = sttt.Substring( lastIndex + 1 );
			}
			else
			{
				sttt = A1Ref;
			}

			p = sttt.IndexOf(':');
			if(p > 0)
			{
                Bytescout.Spreadsheet.BaseClasses.CellRangeAddress cra = Bytescout.Spreadsheet.BaseClasses.CellRangeAddress.GetCellRangeAddress(sttt);
				return new Range(cra.FirstRow, cra.LastRow, cra.FirstColumn, cra.LastColumn, this);
			}
			Bytescout.Spreadsheet.BaseClasses.CellAddress ca = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress( sttt );
			return new Range( ca.Row, ca.Row, ca.Column, ca.Column, this );
		}

        /// <summary>
        /// Gets worksheet view options.
        /// </summary>
		public Bytescout.Spreadsheet.BaseClasses.ViewOptions ViewOptions
		{
			get
			{
				return viewOptions;
			}
		}

        /// <summary>
        /// Gets collection of pictures in the worksheet.
        /// </summary>
        public Bytescout.Spreadsheet.Generic.Pictures Pictures
		{
			get
			{
				return pictures;
			}
		}

        /// <summary>
        /// Gets collection of charts in the worksheet.
        /// </summary>
        public Bytescout.Spreadsheet.Charts.ChartCollection Charts
		{
			get
			{
				return charts;
			}
		}

        /// <summary>
        /// Gets collection of hyperlinks in the worksheet.
        /// </summary>
        public HyperLinks Hyperlinks
		{
			get
			{
				return hyperlinks;
			}
		}

		private void WriteText( StreamWriter output, string delimiter, string qoutes, OutputFormat Format )
		{
			if ( qoutes == null ) qoutes = string.Empty;
			for ( int row = 0; row <= UsedRangeRowMax; row++ )
			{
				for ( int col = 0; col <= Rows[row].ColumnMax; col++ )
				{
					if ( Cell( row, col ).Value != null )
					{
						string str;
						switch ( Format )
						{
							case OutputFormat.None:
								str = Cell( row, col ).Value.ToString();
								break;
							case OutputFormat.OnlyDataTime:
								if ( Cell( row, col ).ValueDataTypeByNumberFormatString == NumberFormatType.DateTime )
								{
									str = Cell( row, col ).ValueAsExcelDisplays;
								}
								else
								{
									str = Cell( row, col ).Value.ToString();
								}
								break;
							default:
							case OutputFormat.AsExcel:
								str = Cell( row, col ).ValueAsExcelDisplays;
								break;
						}

						if ( ( Cell( row, col ).CellKind == CellType.LABEL ) || ( Cell( row, col ).CellKind == CellType.LABELSST ) )
						{
							if ( qoutes.Length != 0 )
							{
								if ( ( str.IndexOf( qoutes ) != -1 ) || ( str.IndexOf( delimiter ) != -1 ) || ( str.IndexOf( cvf.arln("", 59376) ) != -1 ) )
								{
									output.Write( qoutes + str.Replace( qoutes, qoutes + qoutes ) + qoutes );
								}
								else
								{
									output.Write( str );
								}
							}
							else
							{
								output.Write( str );
							}
						}
						else
						{
							output.Write( str );
						}
					}
					if ( col < Rows[row].ColumnMax )
					{
						output.Write( delimiter );
					}
				}
				output.WriteLine();
			}
			output.Flush();
		}
        
        /// <summary>
        /// Saves worksheet to the plain text form using tabulator delimiter.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
		public void SaveAsTXT( Stream stream )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			WriteText( output, cvf.arln("", 59587), cvf.arln("", 59353), OutputFormat.AsExcel );
		}
 
        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="Delimiter">String, that is used to delimite fields.</param>
 		public void SaveAsTXT( Stream stream, string Delimiter )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			WriteText( output, Delimiter, cvf.arln("", 59353), OutputFormat.AsExcel );
		}

        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter and string quote symbol 
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="Delimiter">String, that is used to delimite fields.</param>
        /// <param name="QuoteSymbol">String quote symbol</param> 
		public void SaveAsTXT( Stream stream, string Delimiter, string QuoteSymbol )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			WriteText( output, Delimiter, QuoteSymbol, OutputFormat.AsExcel );
		}

        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter and string quote symbol 
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="options">Conversion options</param>
        public void SaveAsTXT(Stream stream, ConversionOptions options)
        {
            StreamWriter output = new StreamWriter(stream, Encoding.Default);
            WriteText(output, options.Delimiter, options.Quote, options.OutputFormat);
        }

        /// <summary>
        /// Saves worksheet to the plain text form using tabulator delimiter.
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
		public void SaveAsTXT( string FileName )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteText( output, cvf.arln("", 59587), cvf.arln("", 59353), OutputFormat.AsExcel );
            }
            finally
			{
				output.Close();
			}
		}

        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter.
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="Delimiter">String, that is used to delimite fields.</param>
		public void SaveAsTXT( string FileName, string Delimiter )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteText( output, Delimiter, cvf.arln("", 59353), OutputFormat.AsExcel );
            }
            finally
			{
				output.Close();
			}
		}

        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter and string quote symbol 
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="Delimiter">String, that is used to delimite fields.</param>
        /// <param name="QuoteSymbol">String quote symbol</param> 
		public void SaveAsTXT( string FileName, string Delimiter, string QuoteSymbol )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteText( output, Delimiter, QuoteSymbol, OutputFormat.AsExcel );
            }
            finally
			{
				output.Close();
			}
		}

        /// <summary>
        /// Saves worksheet to the plain text form using specified delimiter and string quote symbol 
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="options">Conversion options</param>
        public void SaveAsTXT(string FileName, ConversionOptions options)
        {
            StreamWriter output = new StreamWriter(FileName, false, Encoding.Default);

            try
            {
                WriteText(output, options.Delimiter, options.Quote, options.OutputFormat);
            }
            finally
            {
                output.Close();
            }
        }

		private void WriteCsv( StreamWriter output, string delimiter, string qoutes, OutputFormat Format )
		{
			if ( qoutes == null ) qoutes = string.Empty;
			for ( int row = 0; row <= UsedRangeRowMax; row++ )
			{
				for ( int col = 0; col <= UsedRangeColumnMax; col++ )
				{
					if ( Cell( row, col ).Value != null )
					{
						string str;
						switch ( Format )
						{
							case OutputFormat.None:
								str = Cell( row, col ).Value.ToString();
								break;
							case OutputFormat.OnlyDataTime:
								if ( Cell( row, col ).ValueDataTypeByNumberFormatString == NumberFormatType.DateTime )
								{
									str = Cell( row, col ).ValueAsExcelDisplays;
								}
								else
								{
									str = Cell( row, col ).Value.ToString();
								}
								break;
							default:
							case OutputFormat.AsExcel:
								str = Cell( row, col ).ValueAsExcelDisplays;
								break;
						}

						if ( ( Cell( row, col ).CellKind == CellType.LABEL ) || ( Cell( row, col ).CellKind == CellType.LABELSST ) )
						{
							if ( qoutes.Length != 0 )
							{
								if ( ( str.IndexOf( qoutes ) != -1 ) || ( str.IndexOf( delimiter ) != -1 ) || ( str.IndexOf( cvf.arln("", 59376) ) != -1 ) )
								{
									output.Write( qoutes + str.Replace( qoutes, qoutes + qoutes ) + qoutes );
								}
								else
								{
									output.Write( str );
								}
							}
							else
							{ 
								output.Write( str );
							}
						}
						else 
						{
							output.Write( str );
						}
					}
					if ( col < UsedRangeColumnMax )
					{
						output.Write( delimiter );
					}
				}
				output.WriteLine();
			}
			output.Flush();
		}

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values)
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        public void SaveAsCSV( Stream stream )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			if ( workbook.Locale.NumberFormat.NumberDecimalSeparator == cvf.arln("", 63723) )
			{
				WriteCsv( output, cvf.arln("", 60978), cvf.arln("", 59353), OutputFormat.AsExcel );
			}
			else
			{
				WriteCsv( output, cvf.arln("", 63723), cvf.arln("", 59353), OutputFormat.AsExcel );
			}
		}

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="Delimiter">String, that is used to delimit fields.</param>
		public void SaveAsCSV( Stream stream, string Delimiter)
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
            WriteCsv(output, Delimiter, cvf.arln("", 59353), OutputFormat.AsExcel);
		}

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter and quotes.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="Delimiter">String, used to separate cell values.</param>
        /// <param name="Quote">String, used to be the quotes of the cell values.</param>
        public void SaveAsCSV( Stream stream, string Delimiter, string Quote )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			WriteCsv( output, Delimiter, Quote, OutputFormat.AsExcel );
		}

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter and quotes.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
        /// <param name="options">Conversion options</param>
        public void SaveAsCSV(Stream stream, ConversionOptions options)
        {
            StreamWriter output = new StreamWriter(stream, Encoding.Default);
            WriteCsv(output, options.Delimiter, options.Quote, options.OutputFormat);
        }

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values)
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        public void SaveAsCSV( string FileName )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    if ( workbook.Locale.NumberFormat.NumberDecimalSeparator == cvf.arln("", 63723) )
			    {
				    WriteCsv( output, cvf.arln("", 60978), cvf.arln("", 59353), OutputFormat.AsExcel );
			    }
			    else
			    {
				    WriteCsv( output, cvf.arln("", 63723), cvf.arln("", 59353), OutputFormat.AsExcel );
			    }
            }
            finally
			{
				output.Close();
			}
		}

        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="Delimiter">String, that is used to delimit fields.</param>
		public void SaveAsCSV( string FileName, string Delimiter )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteCsv( output, Delimiter, cvf.arln("", 59353), OutputFormat.AsExcel );
            }
            finally
			{
				output.Close();
			}

		}
        
        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter and quotes.
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="Delimiter">String, used to separate cell values.</param>
        /// <param name="Quote">String, used to be the quotes of the cell values.</param>
		public void SaveAsCSV( string FileName, string Delimiter, string Quote )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteCsv( output, Delimiter, Quote, OutputFormat.AsExcel );
            }
            finally
			{
				output.Close();
			}
		}


        /// <summary>
        /// Saves worksheet to CSV format file (comaseparated values), using specified delimiter and quotes.
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
        /// <param name="options">Conversion options</param>
        public void SaveAsCSV(string FileName, ConversionOptions options)
        {
            StreamWriter output = new StreamWriter(FileName, false, Encoding.Default);

            try
            {
                WriteCsv(output, options.Delimiter, options.Quote, options.OutputFormat);
            }
            finally
            {
                output.Close();
            }
        }

		private void SaveHtml( StreamWriter output )
		{
			WriteHtml( output, null, null, -1 );
		}

		internal void WriteHtml( StreamWriter output, string[] imageHyperLinks, string[] imageFilesNames, int currentImage)
		{
			bool isSingleBook = false;
			if ( ( workbook.styleFonts == null ) && ( workbook.styleTable == null ) )
			{
				workbook.styleFonts = new FontCollection();
				workbook.styleTable = new FormatRegistry();
				workbook.RemapStyleIndices( workbook.styleFonts, workbook.styleTable );
				isSingleBook = true;
			}
			try
			{
				Regex regex = new Regex( cvf.arln("", 61686) );
				ExtendedFormat fmt = new  ExtendedFormat( (jb) 0);

				output.WriteLine( cvf.arln("", 63738) );
				output.WriteLine( cvf.arln("", 61305) );
				output.WriteLine( cvf.arln("", 63209) + output.Encoding.WebName + cvf.arln("", 60341) );
				output.WriteLine( cvf.arln("", 59597) + WebUtility.HtmlEncode( Name ) + cvf.arln("", 59008) );
				output.WriteLine( cvf.arln("", 59614) );

				for(int i = 0;i < workbook.styleTable.Count;i++) //write CSS
				{
					SpreadsheetFont fnt = workbook.styleFonts[workbook.styleTable[i].FontIndex];
					ExtendedFormat xfx = workbook.styleTable[i];
					output.WriteLine( cvf.arln("", 57489) + i.ToString( cvf.arln("", 59611) ) + cvf.arln("", 62683) );
					output.WriteLine( cvf.arln("", 58946) );
					output.WriteLine( cvf.arln("", 60346) + CellConversionHelper.ColorToHex( fnt.FontColor ) + cvf.arln("", 60978) );
					output.WriteLine( cvf.arln("", 63721) + fnt.Height.ToString( cvf.arln("", 60598), System.Globalization.CultureInfo.InvariantCulture ) + cvf.arln("", 61059) );
					if ( fnt.Bold ) output.WriteLine( cvf.arln("", 57559) );
					else output.WriteLine( cvf.arln("", 63628) );

					if ( fnt.Italic ) output.WriteLine( cvf.arln("", 58856) );
					else output.WriteLine( cvf.arln("", 61899) );

					string fontStyle = "";
					if ( fnt.StruckOut ) fontStyle = cvf.arln("", 59894);
					if ( (byte) fnt.Underline != 0x00 )
					{
						if( fontStyle != "" ) fontStyle += cvf.arln("", 59026);
						fontStyle += cvf.arln("", 61263);
					}
					if( fontStyle != "" ) output.WriteLine( cvf.arln("", 59796) + fontStyle + cvf.arln("", 60978) );

					output.WriteLine( cvf.arln("", 60769) + WebUtility.HtmlEncode( fnt.FontName ) + cvf.arln("", 60978) );

				    switch (xfx.HorizontalAlignment)
				    {
				        case AlignmentHorizontal.Centered:
				        case AlignmentHorizontal.CenteredSelect:
				            output.WriteLine(cvf.arln("", 58817));
				            break;
				        case AlignmentHorizontal.Right:
				            output.WriteLine(cvf.arln("", 61025));
				            break;
				        case AlignmentHorizontal.Justified:
				            output.WriteLine(cvf.arln("", 58448));
				            break;
				    }

				    switch (xfx.VerticalAlignment)
				    {
				        case Constants.AlignmentVertical.Top:
				            output.WriteLine(cvf.arln("", 59697));
				            break;
				        case Constants.AlignmentVertical.Bottom:
				            output.WriteLine(cvf.arln("", 57540));
				            break;
				        default:
				            output.WriteLine(cvf.arln("", 58615));
				            break;
				    }

				    Constants.LineStyle linestyle;
					System.Drawing.Color linecolor;
					for ( int line = 0; line < 0x04; line++ )
					{
						linestyle = xfx.TopBorderStyle;
						linecolor = xfx.TopBorderColor;

						switch( line )
						{
							case 0:
								linestyle = xfx.TopBorderStyle;
								linecolor = xfx.TopBorderColor;
								break;
							case 1:
								linestyle = xfx.RightBorderStyle;
								linecolor = xfx.RightBorderColor;
								break;
							case 2:
								linestyle = xfx.BottomBorderStyle;
								linecolor = xfx.BottomBorderColor;
								break;
							case 3:
								linestyle = xfx.LeftBorderStyle;
								linecolor = xfx.LeftBorderColor;
								break;
						}
						if ( linestyle != 0 )
						{ 
							switch( line )
							{
								case 0:
									output.Write( cvf.arln("", 60555) );
									break;
								case 1:
									output.Write( cvf.arln("", 63206) );
									break;
								case 2:
									output.Write( cvf.arln("", 61025) );
									break;
								case 3:
									output.Write( cvf.arln("", 59445) );
									break;
							}
							output.WriteLine( GetBorderStyle(linestyle, linecolor) + cvf.arln("", 60978) );
						}
					}

				    if (xfx.PatternStyle != PatternStyle.None)
				    {
				        if (xfx.PatternStyle != PatternStyle.Solid)
				        {
				            if (xfx.PatternBackColor == System.Drawing.SystemColors.Window)
				            {
				                output.WriteLine(cvf.arln("", 61472));
				            }
				            else
				            {
				                output.WriteLine(cvf.arln("", 60128) + CellConversionHelper.ColorToHex(xfx.PatternBackColor) + cvf.arln("", 60978));
				            }
				        }
				        else
				        {
				            output.WriteLine(cvf.arln("", 60128) + CellConversionHelper.ColorToHex(xfx.PatternForeColor) + cvf.arln("", 60978));
				        }
				    }

                    if ( !xfx.WrapText ) output.WriteLine( cvf.arln("", 62734) );
					output.WriteLine( cvf.arln("", 59760) );
				}
				output.WriteLine( cvf.arln("", 62766) );
				output.WriteLine( cvf.arln("", 61434) );
				output.WriteLine( cvf.arln("", 60761) );

				if ( ( imageFilesNames != null ) && ( imageFilesNames.Length > 1 ) )
				{
					WriteImageLinks( output, imageHyperLinks, imageFilesNames, currentImage );
				}

				output.WriteLine( cvf.arln("", 57510) );
				output.WriteLine( cvf.arln("", 57380) );

				int maxC = ( NotEmptyColumnMax + 10 < UsedRangeColumnMax ? NotEmptyColumnMax : UsedRangeColumnMax );
				for(int c = 0; c <= maxC; c++) //write columns
				{
					output.Write( cvf.arln("", 57415) );
					if (columns[c].ColumnFlags > 0)
					{
						output.Write( cvf.arln("", 59816) + columns[c].ColumnFlags.ToString( cvf.arln("", 59611) ) + cvf.arln("", 59026) );
					}
					output.Write( cvf.arln("", 62418) + columns[c].Width.ToString() + cvf.arln("", 59026) );
					output.WriteLine( cvf.arln("", 57901) + ( (uint) Math.Floor( columns[c].Width*workbook.defaultColumnWidthY/20.0 ) ).ToString() + cvf.arln("", 59729) );
				}

				for(int r = 0; r <= UsedRangeRowMax; r++) //write rows
				{
					output.Write( cvf.arln("", 57748) + rows[r].Height.ToString() );
					output.WriteLine( cvf.arln("", 58281) + ( rows[r].heightTwips/20.0 ).ToString( cvf.arln("", 60598), System.Globalization.CultureInfo.InvariantCulture ) + cvf.arln("", 59831) );

					for(int c = 0; c <= maxC; c++) //write cells
					{
						Cell celli = Cell( r, c );
						if ( celli.Merged )
						{
							if ( celli.MergedWithCell == celli )
							{
								Range cra = celli.MergedWith;
								int nx = cra.RightColumnIndex - cra.LeftColumnIndex + 1;
								int ny = cra.BottomRowIndex - cra.TopRowIndex + 1;
								output.Write( cvf.arln("", 58296) + celli.styleIndex.ToString( cvf.arln("", 59611) ) );
								output.Write( cvf.arln("", 60127) + nx.ToString() + cvf.arln("", 63672)+ ny.ToString() );
								Cell lastCell = Cell( cra.BottomRowIndex, cra.RightColumnIndex );
								if ( ( (byte)lastCell.RightBorderStyle != 0x00 ) && ( (byte)lastCell.BottomBorderStyle != 0x00 ) )
								{
									output.Write( cvf.arln("", 62344) );
									if ( (byte)lastCell.RightBorderStyle != 0x00 ) output.Write( cvf.arln("", 61031) + GetBorderStyle( lastCell.RightBorderStyle, lastCell.RightBorderColor ) + cvf.arln("", 60978) );
									if ( (byte)lastCell.BottomBorderStyle != 0x00 ) output.Write( cvf.arln("", 63329) + GetBorderStyle( lastCell.BottomBorderStyle, lastCell.BottomBorderColor ) + cvf.arln("", 60978) );
									output.Write( cvf.arln("", 59089) );
								}
								output.Write( cvf.arln("", 62132) );

								if ( celli.Value != null )
								{
									string st = FormatHtmlCellText( regex, celli.ValueAsExcelDisplays );
									output.WriteLine( st + cvf.arln("", 61811) );
								}
                                else output.WriteLine(cvf.arln("", 59976));
							}
						}
						else if ( celli.extFormat == fmt )
						{
							output.WriteLine(cvf.arln("", 57933));
						}
						else
						{
							output.Write( cvf.arln("", 58296) + celli.styleIndex.ToString( cvf.arln("", 59611) ) + cvf.arln("", 62132) );
							if ( celli.Value != null )
							{
								string str = FormatHtmlCellText( regex, celli.ValueAsExcelDisplays );
								output.WriteLine( str + cvf.arln("", 61811) );
							}
							else output.WriteLine(cvf.arln("", 59976));
						}
					}
					output.WriteLine( cvf.arln("", 59506) );
				}

				output.WriteLine( cvf.arln("", 57497) );
				output.WriteLine( cvf.arln("", 60116) );
				if ( ( imageFilesNames != null ) && ( imageFilesNames.Length > 1 ) )
				{
					WriteImageLinks( output, imageHyperLinks, imageFilesNames, currentImage );
				}

				output.WriteLine( cvf.arln("", 60306) );
				output.WriteLine( cvf.arln("", 60399) );
			}
			finally
			{
				if ( isSingleBook )
				{
					workbook.styleFonts = null;
					workbook.styleTable = null;
				}
			}
			output.Flush();
		}

		private static string FormatHtmlCellText( Regex regex, string text )
		{
			if ( text == null ) return string.Empty;
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			foreach ( Match m in regex.Matches( text ) )
			{
				sb.Append( WebUtility.HtmlEncode( text.Substring( pos, m.Index - pos ) ) );
				string v = WebUtility.HtmlEncode( m.Value );
				sb.Append( string.Format( cvf.arln("", 58001), v, v ) );
				pos = m.Index + m.Length;
			}
			sb.Append( WebUtility.HtmlEncode( text.Substring( pos ) ) );
			return sb.ToString();
		}

		private string GetBorderStyle( Bytescout.Spreadsheet.Constants.LineStyle style, System.Drawing.Color col )
		{
			string result = "";
			if ( style == 0 ) return result;
			switch( style )
			{
				case Constants.LineStyle.Hair:
					result = cvf.arln("", 58004);
					break;
				case Constants.LineStyle.Medium:
					result = cvf.arln("", 62104);
					break;
				case Constants.LineStyle.Thick:
					result = cvf.arln("", 57987);
					break;
				case Constants.LineStyle.Double:
					result = cvf.arln("", 59417);
					break;
				case Constants.LineStyle.Dotted:
					result = cvf.arln("", 62616);
					break;
				case Constants.LineStyle.Dashed:
					result = cvf.arln("", 62799);
					break;
				case Constants.LineStyle.ThinDashDotDoted:
				case Constants.LineStyle.ThinDashDotted:
					result = cvf.arln("", 62799);
					break;
				case Constants.LineStyle.MediumDashDotDotted:
				case Constants.LineStyle.MediumDashDotted:
				case Constants.LineStyle.MediumDashed:
				case Constants.LineStyle.SlantedMediumDashDotted:
					result = cvf.arln("", 63220);
					break;
                default:
				    result = cvf.arln("", 58004);
				    break;
			}
			result += CellConversionHelper.ColorToHex( col );
			return result;
		}

		private void WriteImageLinks( StreamWriter output, string[] hyperLinks, string[] imageFilesNames, int currentImage )
		{
			output.WriteLine( cvf.arln("", 61664) ); 
			output.WriteLine( cvf.arln("", 58244) ); 
			for ( int i = 0; i < imageFilesNames.Length; i++ )
			{ 
				if ( i == currentImage )
				{
					output.Write( hyperLinks[i] );
				}
				else
				{
					output.Write( cvf.arln("", 59592) + Path.GetFileName( imageFilesNames[i] ) + cvf.arln("", 60341) + hyperLinks[i] + cvf.arln("", 57813) );
				}

				if ( i < imageFilesNames.Length - 1 )
				{ 
					output.Write( cvf.arln("", 62068) ); 
				} 
			} 
			output.WriteLine("");
			output.WriteLine( cvf.arln("", 58535) ); 
			output.WriteLine( cvf.arln("", 60116) );
		}

        /// <summary>
        /// Saves worksheet to HTML format.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
		public void SaveAsHTML( Stream stream )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.Default );
			SaveHtml( output );
		}

        /// <summary>
        /// Saves worksheet to the HTML format.		
        /// </summary>
        /// <param name="streamWriter">StreamWriter, used to save Worksheet to HTML format.</param>
		public void SaveAsHTML( StreamWriter streamWriter )
		{
			SaveHtml( streamWriter );
		}

        /// <summary>
        /// Saves worksheet to the HTML format.		
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
		public void SaveAsHTML( string FileName )
		{
			StreamWriter output = new StreamWriter( FileName,false, Encoding.Default );

			try
			{
			    WriteHtml( output, null, null, -1 );
            }
            finally
			{
				output.Close();
			}
		}

		private void WriteXml( StreamWriter output )
		{
			output.Write( cvf.arln("", 63462) );
			output.WriteLine( cvf.arln("", 58819) + Name + cvf.arln("", 60341) );
			output.WriteLine( cvf.arln("", 61827) );
			for ( int r = Math.Max( UsedRangeRowMin, 0 ); r <= UsedRangeRowMax; r++ )
			{
				output.WriteLine( cvf.arln("", 57422) );
				if ( rows[r].ColumnMin > -1 )
				{
					for ( int c = rows[r].ColumnMin; c <= rows[r].ColumnMax; c++ )
					{
						if ( Cell( r, c ).Value != null )
						{
							Type st = Cell( r, c ).Value.GetType();
							string typeName = st.ToString();
							if ( typeName == cvf.arln("", 62588) )
							{
								output.Write( cvf.arln("", 58686) + Cell( r, c ).Value.ToString() );
							}
							else if ( ( typeName == cvf.arln("", 59238) ) ||
								( typeName == cvf.arln("", 58384) ) ||
								( typeName == cvf.arln("", 58413) ) ||
								( typeName == cvf.arln("", 60088) ) ||
								( typeName == cvf.arln("", 62360) ) ||
								( typeName == cvf.arln("", 58745) ) )
							{
								if ( Cell( r, c ).ValueDataTypeByNumberFormatString == NumberFormatType.DateTime )
								{
									output.Write( cvf.arln("", 61953) + Cell( r, c ).ValueAsDateTime.ToString( cvf.arln("", 59518) ) );
								}
								else
								{
									output.Write( cvf.arln("", 61438) + Cell( r, c ).Value.ToString() );
								}
							}
							else if ( typeName == cvf.arln("", 61155) )
							{
								output.Write( cvf.arln("", 58787) );
							}

							output.WriteLine( cvf.arln("", 63403) );
						}
					}
				}
				output.WriteLine( cvf.arln("", 57496) );
			}
			output.WriteLine( cvf.arln("", 62144) );
			output.WriteLine( cvf.arln("", 59994) );
			output.WriteLine( cvf.arln("", 63248) );
			output.Flush();
		}

        /// <summary>
        /// Saves worksheet to the XML format.
        /// </summary>
        /// <param name="stream">Stream, that is used as output for worksheets text form.</param>
		public void SaveAsXML( Stream stream )
		{
			StreamWriter output = new StreamWriter( stream, Encoding.UTF8 );
			WriteXml( output );
		}

        /// <summary>
        /// Saves worksheet to the XML format.
        /// </summary>
        /// <param name="FileName">File name of the output.</param>
		public void SaveAsXML( string FileName )
		{
			StreamWriter output = new StreamWriter( FileName, false, Encoding.UTF8 );

			try
			{
			    WriteXml( output );
            }
            finally
			{
				output.Close();
			}
		}

        /// <summary>
        /// Saves the worksheet to CSV and returns it as the bytes array.
        /// </summary>
        /// <returns>byte array with the worksheet data saved in CSV form</returns>
        public byte[] GetAsBytesArrayCSV()
        {
            byte[] __result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                SaveAsCSV(ms);
                __result = ms.ToArray();
            }
            return __result;
        }

        /// <summary>
        /// Saves the worksheet to TXT and returns it as the bytes array.
        /// </summary>
        /// <returns>byte array with the worksheet data saved in TXT form</returns>
        public byte[] GetAsBytesArrayTXT()
        {
            byte[] __result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                SaveAsTXT(ms);
                __result = ms.ToArray();
            }
            return __result;
        }

        /// <summary>
        /// Saves the worksheet to XML and returns it as the bytes array.
        /// </summary>
        /// <returns>byte array with the worksheet data saved in XML form</returns>
        public byte[] GetAsBytesArrayXML()
        {
            byte[] __result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                SaveAsXML(ms);
                __result = ms.ToArray();
            }
            return __result;
        }

        /// <summary>
        /// Saves the worksheet to HTML and returns it as the bytes array.
        /// </summary>
        /// <returns>byte array with the worksheet data saved in HTML form</returns>
        public byte[] GetAsBytesArrayHTML()
        {
            byte[] __result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                SaveAsHTML(ms);
                __result = ms.ToArray();
            }
            return __result;
        }

        internal Worksheet CloneSheet()
		{
			Worksheet sheet = (Worksheet)MemberwiseClone();
			sheet.rows = rows.Clone( sheet );
			sheet.columns = columns.Clone( sheet );
			if ( this.sheetLayout != null ) sheet.sheetLayout = new StyleTable( this.sheetLayout );
			if ( this.sheetPrintSettings != null ) sheet.sheetPrintSettings = new ValueTable( this.sheetPrintSettings );
			CellRangeList2 nop = new CellRangeList2();
			for ( int i = 0; i < sheetRecordList.Count; i++)
			{
				nop.Add( sheetRecordList[i] );
			}
			sheet.sheetRecordList = nop;
			return sheet;
		}

        /// <summary>
        /// Search specified text in the worksheet.
        /// </summary>
        /// <param name="searchString">String to search in worksheet.</param>
        /// <param name="caseSensitive">True to search case sensetive, False otherwise</param>
        /// <param name="useRegularExpressions">True to search using regular expressions, False otherwise</param>
        /// <param name="searchBackwards">True to search from end of worksheet, False otherwise</param>
        /// <returns>Cell or null if it is not found</returns>
        public Cell Find(string searchString, bool caseSensitive, bool useRegularExpressions, bool searchBackwards)
        {
            SearchOptions so = workbook.spreadsheet.SearchOptions;
            so.SearchString = searchString;
            so.CaseSensitiveSearch = caseSensitive;
            so.RegexSearch = useRegularExpressions;
            so.SearchBackwards = searchBackwards;
            return Find();
        }

        /// <summary>
        /// Search for text specified in the search options in the worksheet.
        /// </summary>
        /// <returns>Worksheet cell or null if it is not found</returns>
        public Cell Find()
        {
            SearchOptions so = workbook.spreadsheet.SearchOptions;
            lastFoundCell = null;
            if ((so.SearchString == null) || (so.SearchString.Length == 0)) return null;

            Cell cell = null;
            Regex regex = (so.RegexSearch ? new Regex(so.SearchString, so.CaseSensitiveSearch ? RegexOptions.None : RegexOptions.IgnoreCase) : null);
            int maxCol = (NotEmptyColumnMax + 10 < UsedRangeColumnMax ? NotEmptyColumnMax : UsedRangeColumnMax);
            int rowInd = (so.SearchBackwards ? UsedRangeRowMax : 0);
            while ((!so.SearchBackwards && rowInd <= UsedRangeRowMax) || (so.SearchBackwards && rowInd >= 0))
            {
                int colInd = (so.SearchBackwards ? maxCol : 0);
                while ((!so.SearchBackwards && colInd <= maxCol) || (so.SearchBackwards && colInd >= 0))
                {
                    Cell c = this[rowInd, colInd];
                    string str = c.ValueAsExcelDisplays;
                    if ((str != null) && (str.Length > 0))
                    {
                        if (so.RegexSearch)
                        {
                            if (regex.IsMatch(str))
                            {
                                cell = c;
                                break;
                            }
                        }
                        else
                        {
                            if (so.CaseSensitiveSearch)
                            {
                                if (str.IndexOf(so.SearchString) != -1)
                                {
                                    cell = c;
                                    break;
                                }
                            }
                            else
                            {
                                if (str.ToLower().IndexOf(so.SearchString.ToLower()) != -1)
                                {
                                    cell = c;
                                    break;
                                }
                            }
                        }
                    }
                    colInd += (so.SearchBackwards ? -1 : 1);
                }
                if (cell != null) break;
                rowInd += (so.SearchBackwards ? -1 : 1);
            }
            if (cell != null) lastFoundCell = cell;
            return cell;
        }

        /// <summary>
        /// Finds next cell that matches last search criteria in the worksheet.
        /// </summary>
        /// <returns>Worksheet cell or null if it is not found</returns>
        public Cell FindNext()
        {
            if (lastFoundCell == null) return null;

            SearchOptions so = workbook.spreadsheet.SearchOptions;
            Cell cell = null;
            Regex regex = (so.RegexSearch ? new Regex(so.SearchString, so.CaseSensitiveSearch ? RegexOptions.None : RegexOptions.IgnoreCase) : null);

            int maxCol = (NotEmptyColumnMax + 10 < UsedRangeColumnMax ? NotEmptyColumnMax : UsedRangeColumnMax);
            CellAddress cad = lastFoundCell.GetAddress();
            int rowInd = cad.Row;
            int colIndStart = cad.Column;
            while ((!so.SearchBackwards && rowInd <= UsedRangeRowMax) || (so.SearchBackwards && rowInd >= 0))
            {
                int colInd;
                if (colIndStart != -1)
                {
                    colInd = (so.SearchBackwards ? colIndStart - 1 : colIndStart + 1);
                    colIndStart = -1;
                }
                else colInd = (so.SearchBackwards ? maxCol : 0);

                while ((!so.SearchBackwards && colInd <= maxCol) || (so.SearchBackwards && colInd >= 0))
                {
                    Cell c = this[rowInd, colInd];
                    string str = c.ValueAsExcelDisplays;
                    if ((str != null) && (str.Length > 0))
                    {
                        if (so.RegexSearch)
                        {
                            if (regex.IsMatch(str))
                            {
                                cell = c;
                                break;
                            }
                        }
                        else
                        {
                            if (so.CaseSensitiveSearch)
                            {
                                if (str.IndexOf(so.SearchString) != -1)
                                {
                                    cell = c;
                                    break;
                                }
                            }
                            else
                            {
                                if (str.ToLower().IndexOf(so.SearchString.ToLower()) != -1)
                                {
                                    cell = c;
                                    break;
                                }
                            }
                        }
                    }
                    colInd += (so.SearchBackwards ? -1 : 1);
                }
                if (cell != null) break;
                rowInd += (so.SearchBackwards ? -1 : 1);
            }

            if (cell != null) lastFoundCell = cell;
            return cell;
        }

        /// <summary>
        /// Background picture for worksheet
        /// </summary>
        public Image BackgroundPicture
        {
            get
            {
                return backgroundPicture;
            }
            set
            {
                backgroundPicture = value;
            }
        }

        /// <summary>
        /// Gets and sets visibility of the worksheet.
        /// </summary>
        public Bytescout.Spreadsheet.Constants.SHEETVISIBILITY Visible
        {
            get
            {
                return visibility;
            }
            set
            {
                if (value != SHEETVISIBILITY.Visible)
                {
                    if (Active)
                    {
                        int i = workbook.Worksheets.IndexOf(name);
                        for (int w = i - 1; w > -1; w--)
                        {
                            if (workbook.Worksheets[w].visibility == SHEETVISIBILITY.Visible)
                            {
                                workbook.Worksheets[w].Active = true;
                                break;
                            }
                        }
                        if (Active)
                        {
                            for (int w = i + 1; w < workbook.Worksheets.Count; w++)
                            {
                                if (workbook.Worksheets[w].visibility == SHEETVISIBILITY.Visible)
                                {
                                    workbook.Worksheets[w].Active = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (Active) throw new SpreadsheetException(cvf.arln("", 59019));
                }
                visibility = value;
            }
        }

        /// <summary>
        /// Gets Pagesetup object that contains page setup info
        /// </summary>
        public PageSetup PageSetup
        {
            get
            {
                return pageSetup;
            }
            set
            {
                pageSetup = value;
            }
        }

        /// <summary>
        /// Gets and sets comments collection for this worksheet.
        /// Internal usage only.
        /// </summary>
        internal CellsRangeHolder Comments
        {
            get
            {
                return comments;
            }
            set
            {
                comments = value;
            }
        }

        /// <summary>
        /// Public method Calculate that calculate all formulas and values of the cells in the worksheet.
        /// </summary>
        public void Calculate()
        {
            for (int r = 0; r <= UsedRangeRowMax; r++)
            {
                for (int q = 0; q <= Rows[r].ColumnMax; q++)
                {
                    object value = this[r, q].Value;
                    if (value != null)
                    {
                        switch (this[r, q].CellKind)
                        {
                            case CellType.FORMULA:
                                this[r, q].Calculate();
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the worksheet into a PDF file.
        /// </summary>
        /// <param name="fileName">File name of the output.</param>
        public void SaveAsPDF(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                SaveAsPDF(stream, true);
            }
        }

        /// <summary>
        /// Save the worksheet into a PDF file.
        /// </summary>
        /// <param name="fileName">File name of the output.</param>
        /// <param name="autoSize">Automatically calculates the size of the table and changes the size of pages accordingly. If false then the output page size will be as specified in pagesetup. Default is 'true'</param>
        public void SaveAsPDF(string fileName, bool autoSize)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                SaveAsPDF(stream, autoSize);
            }
        }

        /// <summary>
        /// Save the worksheet into a PDF stream.
        /// </summary>
        /// <param name="stream">Stream to save worksheet to.</param> 
        public void SaveAsPDF(Stream stream)
        {
            wc.nkl(this, stream, true);
        }

        /// <summary>
        /// Save the worksheet into a PDF stream.
        /// </summary>
        /// <param name="stream">Stream to save worksheet to.</param> 
        /// <param name="autoSize">Automatically calculate the size of the page.</param>
        public void SaveAsPDF(Stream stream, bool autoSize)
        {
            wc.nkl(this, stream, autoSize);
        }

        internal ushort DefaultFormatIndex
        {
            get
            {
                return defaultFormatIndex;
            }
            set
            {
                defaultFormatIndex = value;
            }
        }

        internal SpreadsheetFont DefaultFont
        {
            get
            {
                return defaultFont;
            }
            set
            {
                defaultFont = value;
            }
        }

        internal ExtendedFormat DefaultFormat
        {
            get
            {
                return defaultFormat;
            }
            set
            {
                defaultFormat = value;
            }
        }

        internal ReferenceList3 SheetSettings
        {
            get
            {
                return sheetSettings;
            }
            set
            {
                sheetSettings = value;
            }
        }

        internal string AuxiliaryName
        {
            get
            {
                return auxiliaryName;
            }
            set
            {
                auxiliaryName = value;
            }
        }

        internal string AuxiliaryValue
        {
            get
            {
                return auxiliaryValue;
            }
            set
            {
                auxiliaryValue = value;
            }
        }
    }
}
