namespace Bytescout.Spreadsheet
{
	using Bytescout.MSCompoundFile;
	using Bytescout.Spreadsheet.Charts;
	using Bytescout.Spreadsheet.Constants;
	using Bytescout.Spreadsheet.Generic;
	using Bytescout.Spreadsheet.Protection;
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Represents Excel workbook with worksheets and its properties and functions.
	/// </summary>
	public class Workbook : COM.IWorkbook
	{
        private bool _isCompatible = true;

		internal string ThemeName;

		/// <summary>
		/// Update external references prompt flag
		/// </summary>
		internal bool ExternalReferenceUpdate2;

		/// <summary>
		/// Is Spreadsheet object still in autocalc mode?.
		/// </summary>
		private bool autoCalculation;

		/// <summary>
		/// Is set to true once formula dependencies have been collected
		/// </summary>
		private bool autoCalcRecord;

		/// <summary>
		/// Iterative calculation flag
		/// </summary>
		private bool autoCalcExternalRefs;

		internal bool isProtectedFromEdit;

		internal bool hasCustomColors;

		/// <summary>
		/// Language id used for names of Excel AddIn functions
		/// </summary>
		internal ushort addInFunctionsLocaleId = 1;

		/// <summary>
		/// Method of how range selection is done in Excel UI
		/// </summary>
		internal CellsSelectionMethod RangeSelectionMethod2;

		/// <summary>
		/// Workbook locale
		/// </summary>
		private CultureInfo locale = CultureInfo.CurrentCulture;

		internal PairList sheetSettings = new PairList();

		/// <summary>
		/// Collection of spreadsheets in workbook
		/// </summary>
		private Worksheets worksheets;

		/// <summary>
		/// The workbook fonts
		/// </summary>
		internal FontCache fonts;

		/// <summary>
		/// All ExtendedFormats in the workbook
		/// </summary>
		internal FormatTable formats;

		internal LocaleTable objectTable;

		/// <summary>
		/// Supbook info SupBook refrence table
		/// </summary>
		internal ReferenceList2 externalSheets;

		/// <summary>
		/// External references table
		/// </summary>
		internal IndexTable referenceTable;

		/// <summary>
		/// Defined names in workbook
		/// </summary>
		private DefinedNameList definedNames;

		internal int activeSheetIndex = -1;

		/// <summary>
		/// Vertical resolution of the display
		/// </summary>
		internal float dpiY;

		/// <summary>
		/// Auto-width calculation: horizontal factor
		/// </summary>
		internal uint defaultColumnWidthX;

		/// <summary>
		/// Auto-width calculation: vertical factor
		/// </summary>
		internal uint defaultColumnWidthY;

		/// <summary>
		/// Auto-width calculation: maximum width of digit characters
		/// </summary>
		internal double defaultColumnWidth;

		/// <summary>
		/// Parent spreadsheet.
		/// </summary>
		internal Spreadsheet spreadsheet;	

		/// <summary>
		/// Window settings.
		/// </summary>
		internal WindowOptions2 windowSettings;

		/// <summary>
		/// Password of the workbook
		/// </summary>
		private string password;

		internal byte[] documentHash;

        private bool readOnlyRecommended;
        private ushort writeProtectPassword;
        private ushort fileSharingPassword;
        private bool protectStructure;
        private bool protectWindows;
        private bool hasModificationProtection;
        private ushort modificationKeyLength;
        internal StreamEntry[] extendedFormats;
        internal byte[][] encryptedBlocks;
        internal FontCollection styleFonts;
        internal FormatRegistry styleTable;
        private Color[] colors;
        private ChartCollection charts;
        private System.IO.Stream externalLinkVirtualStorage;
        private DataSourceInfo vba;
        internal PivotCacheTable pivotCaches;
        private Bytescout.Spreadsheet.Protection.EncryptionType encryptionType = Bytescout.Spreadsheet.Protection.EncryptionType.RC4;
        private ushort encryptionKeyLength = 128;
        private Bytescout.MSCompoundFile.SummaryInformation properties = new Bytescout.MSCompoundFile.SummaryInformation();
        private Bytescout.MSCompoundFile.DocumentSummaryInformation documentProperties = new Bytescout.MSCompoundFile.DocumentSummaryInformation();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="spreadsheet">Spreadsheet.</param>
		internal Workbook(Spreadsheet spreadsheet)
		{
			this.spreadsheet = spreadsheet;

            this.locale = CultureInfo.CurrentCulture;
            this.colors = new Color[56];
            for (int i = 0; i < this.colors.Length; ++i)
            {
                this.colors[i] = XLSPallette.DefaultPalette[i + 8];
            }
			this.worksheets = new Worksheets(this);

			this.fonts = new FontCache(this);
			this.fonts.InternFont(new SpreadsheetFont());
			this.formats = new FormatTable(this);
			this.formats.GetOrAdd(new ExtendedFormat(default(ModifierFlags)));
			this.objectTable = new LocaleTable();
			this.externalSheets = new ReferenceList2();
			this.definedNames = new DefinedNameList(this);
			this.windowSettings = new WindowOptions2();
			this.charts = new ChartCollection(this);

			using (Bitmap Bitmap = new Bitmap(1, 1))
			{
				using (Graphics Graphics = Graphics.FromImage(Bitmap))
				{
					this.dpiY = Graphics.DpiY;
					this.defaultColumnWidthY = (uint)(264d / Math.Ceiling(0.17837837837837836 * this.dpiY));
					this.defaultColumnWidthX = (uint)(264d / Math.Ceiling(0.17837837837837836 * Graphics.DpiX));
				}
			}
			this.defaultColumnWidth = this.ComputeExcelColumnMaxNameWidth();
		}

		/// <summary>
		/// Gets or sets the initialized flag. Default value is true.
		/// </summary>
		internal bool Initialized
		{
			get
			{
				return this._isCompatible;
			}
			set
			{
				this._isCompatible = value;
			}
		}

		/// <summary>
		/// Gets or sets the summary information for the workbook.
		/// </summary>
		public Bytescout.MSCompoundFile.SummaryInformation Properties
		{
			get
			{
				return this.properties;
			}
			set
			{
				this.properties = value;
			}
		}

		/// <summary>
		/// Gets or sets the documentsummary information for the workbook.
		/// </summary>
		public Bytescout.MSCompoundFile.DocumentSummaryInformation DocumentProperties
		{
			get
			{
				// Adding worksheets names to the Document Summary Information

				// Forming string array of worksheets names to use it for DocParts
                string[] worksheetsNames = new string[this.worksheets.Count];

                for (int i = 0; i < this.worksheets.Count; i++)
				{
					worksheetsNames[i] = this.worksheets[i].Name;
				}

				// Assign property Docpart of DocumentSummaryInformation to worksheetsNames
				this.documentProperties.Docparts = worksheetsNames;

				// Add nesessary information to parameters HeadingPair and HeadingPair
				if (this.documentProperties.Headingpair == null)
				{
					this.documentProperties.Headingpair = new VtHeadingPair[1];
					this.documentProperties.Headingpair[0] = new VtHeadingPair();
					this.documentProperties.Headingpair[0].headingString = "Worksheets";
				}

				this.documentProperties.Headingpair[0].headerParts = worksheets.Count;

				return this.documentProperties;
			}
			set
			{
				this.documentProperties = value;
			}
		}

		/// <summary>
		/// Calculates maximum width (in pixels) of characters <br/>
		/// 0123456789<br/>
		/// Is used in calculation of maximal Excel column name width<br/>
		/// </summary>
		/// <returns>Maximum width</returns>
		private double ComputeExcelColumnMaxNameWidth()
		{
			using (Bitmap Bitmap = new Bitmap(1, 1))
			{
				using (Graphics Graphics = Graphics.FromImage(Bitmap))
				{
					SizeF size = Graphics.MeasureString("WWW", this.fonts[0].Font);

					double ret = MathHelper.Truncate(size.Width);

					for (int i = 1; i < 10; i++)
					{
						if (ret < MathHelper.Truncate(Graphics.MeasureString(i.ToString(), this.fonts[0].Font).Width))
						{
							ret = MathHelper.Truncate(Graphics.MeasureString(i.ToString(), this.fonts[0].Font).Width);
						}
					}
					return ret;
				}
			}
		}

		/// <summary>
		/// Gets Worksheets collection
		/// </summary>
		public Worksheets Worksheets
		{
			get
			{
				return this.worksheets;
			}
		}

		/// <summary>
		/// Gets charts collection
		/// </summary>
		public ChartCollection Charts
		{
			get
			{
				return this.charts;
			}
		}

		/// <summary>
		/// Gets/Sets default font for spreadsheet
		/// </summary>
		public SpreadsheetFont DefaultFont
		{
			get
			{
				return this.fonts[0];
			}
			set
			{
				this.fonts.DefaultFont = value;
				this.defaultColumnWidth = this.ComputeExcelColumnMaxNameWidth();
			}
		}

		/// <summary>
		/// Rebuilds font and format tables and remaps style indices of columns, rows and cells.
		/// </summary>
		internal void RemapStyleIndices(FontCollection UpdatedFonts, FormatRegistry UpdatedFormats)
		{
			FontCollection workbookFonts = UpdatedFonts;

			workbookFonts.Clear();

			int lastfont = workbookFonts.GetOrAdd(new SpreadsheetFont());

			FormatRegistry workbookFormats = UpdatedFormats;
			workbookFormats.Clear();

			int lastformatting = workbookFormats.GetOrAddIndex(new ExtendedFormat(default(ModifierFlags)));

			// Changing Columns specific ExtendedFormats
			for (int ci = 0; ci < worksheets.Count; ci++)
			{
				for (int i = 0; i < worksheets[ci].Columns.columnList.Count; i++)
				{
					Column CurrentColumn = worksheets[ci].Columns[i];
					CurrentColumn.XfIndex = this.RemapFormatIndex(UpdatedFonts, UpdatedFormats, CurrentColumn.FontFormat, CurrentColumn.ExtFormat);
				}

				// Changing Cells specific ExtendedFormats
				for (int ri = worksheets[ci].UsedRangeRowMin; ri > -1 && ri <= worksheets[ci].UsedRangeRowMax; ri++)
				{
					// Changing Row format
					Row CurrentRow = worksheets[ci].Rows[ri];
					CurrentRow.xfIndex = this.RemapFormatIndex(UpdatedFonts, UpdatedFormats, CurrentRow.rowFont, CurrentRow.rowFormat);

					for (int ci2 = worksheets[ci].Rows[ri].ColumnMin; ci2 > -1 && ci2 <= worksheets[ci].Rows[ri].ColumnMax; ci2++)
					{
						// Changing Cell format
						Cell CurrentCell = worksheets[ci].Rows[ri][ci2];
						if (CurrentCell != null)
						{
							CurrentCell.styleIndex = this.RemapFormatIndex(UpdatedFonts, UpdatedFormats, CurrentCell.cellFont, CurrentCell.extFormat);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns index of the extended format in the updated tables, adding the font and the format when missing
		/// </summary>
		internal ushort RemapFormatIndex(FontCollection UpdatedFonts, FormatRegistry UpdatedFormats, SpreadsheetFont SourceFont, ExtendedFormat SourceFormat)
		{
			int CellFontIndex = UpdatedFonts.IndexOf(SourceFont);

			if (CellFontIndex == -1)
			{
				// Adding missing font
				UpdatedFonts.GetOrAdd(new SpreadsheetFont(SourceFont));
				CellFontIndex = UpdatedFonts.Count - 1;
			}

			int ret = UpdatedFormats.IndexOf(SourceFormat);

			if (ret != -1 && UpdatedFormats[ret].FontIndex != CellFontIndex)
			{
				ret = -1;
			}

			if (ret == -1)
			{
				// Adding format with the remapped font
				ExtendedFormat RemappedFormat = new ExtendedFormat(SourceFormat);
				RemappedFormat.FontIndex = (ushort)CellFontIndex;
				ret = UpdatedFormats.GetOrAddIndex(RemappedFormat);
			}

			return (ushort)ret;
		}

		/// <summary>
		/// Changes workbook locale
		/// </summary>
		public CultureInfo Locale
		{
			get
			{
				return this.locale;
			}
			set
			{
				this.locale = value;
			}
		}

		/// <summary>
		/// Gets or sets culture information for display of names of Excel AddIn functions
		/// </summary>
		public CultureInfo AddInFunctionsNamesLocale
		{
			get
			{
				return CellConversionHelper.ToCulture(this.addInFunctionsLocaleId);
			}
			set
			{
				ushort CultureLanguageId = CellConversionHelper.GetLanguageCode(value);
				if (CultureLanguageId != this.addInFunctionsLocaleId)
				{
					// nado perebrat nazwaniya nabor
					SortedList sourceFunctionsSet;
					if (SumFunctionRegistry.HandlerTablesByKind.ContainsKey(this.addInFunctionsLocaleId))
					{
						sourceFunctionsSet = (SortedList)SumFunctionRegistry.HandlerTablesByKind[this.addInFunctionsLocaleId];
					}
					else
					{
						sourceFunctionsSet = SumFunctionRegistry.PrimaryHandlers;
					}

					SortedList destinationFunctionsSet;
					if (SumFunctionRegistry.HandlerTablesByKind.ContainsKey(CultureLanguageId))
					{
						destinationFunctionsSet = (SortedList)SumFunctionRegistry.HandlerTablesByKind[CultureLanguageId];
					}
					else
					{
						destinationFunctionsSet = SumFunctionRegistry.PrimaryHandlers;
					}

					for (int i = 0; i < this.externalSheets.Count; i++)
					{
						if (this.externalSheets[i].Kind == OptionFlags.AddInFunctions)
						{
							for (int j = 0; j < this.externalSheets[i].formats.Count; j++)
							{
								if (sourceFunctionsSet.ContainsKey(this.externalSheets[i].formats[j].ObjectName))
								{
									int keyIndex = sourceFunctionsSet.IndexOfKey(this.externalSheets[i].formats[j].ObjectName);
									this.externalSheets[i].formats[j] = new ObjectRecord((string)destinationFunctionsSet.GetKey(keyIndex));
								}
							}
						}
					}

					this.addInFunctionsLocaleId = CultureLanguageId;
				}
			}
		}

		/// <summary>
		/// Method of how range selection is done in Excel UI
		/// </summary>
		public CellsSelectionMethod RangeSelectionMethod
		{
			get
			{
				return this.RangeSelectionMethod2;
			}
			set
			{
				this.RangeSelectionMethod2 = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether formulas has to be recalculated on reading from stream.
		/// </summary>
		public bool ExternalReferenceUpdate
		{
			get
			{
				return this.ExternalReferenceUpdate2;
			}
			set
			{
				this.ExternalReferenceUpdate2 = value;
			}
		}

		/// <summary>
		/// Determine of calculation process - manual (false) or automatic (true).
		/// </summary>
		public bool AutoCalculation
		{
			get
			{
				return this.autoCalculation;
			}

			set
			{
				bool calc = this.autoCalcRecord;

				while (!calc)
				{
					if (value)
					{
						this.CalculateAllWorksheets();
					}

					this.autoCalcRecord = true;
					break;
				}

				this.autoCalculation = value;
			}
		}

		/// <summary>
		/// Gets or sets the iterative calculation flag.
		/// </summary>
		internal bool IterativeCalculation
		{
			get
			{
				return this.autoCalcExternalRefs;
			}
			set
			{
				this.autoCalcExternalRefs = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether formula dependencies have been collected.
		/// </summary>
		internal bool CalculationPending
		{
			get
			{
				return this.autoCalcRecord;
			}
		}

		/// <summary>
		/// Fills FormulaDepClassTable by Cells which have formulas depend on 
		/// after Formula assigning to Worksheet Cells
		/// </summary>
		private void CalculateAllWorksheets()
		{
			for (int stackindex = 0; stackindex < definedNames.Count; stackindex++)
			{
				byte[] formulaTokenArray = definedNames[stackindex].FormulaBytes;
				if (formulaTokenArray == null)
				{
					continue;
				}

				int xf = definedNames[stackindex].SheetIndex;
				Worksheet wsh;

				if (xf > -1)
				{
					wsh = this.worksheets[definedNames[stackindex].SheetIndex];
				}
				else
				{
					wsh = this.worksheets[0];
				}

				CellCollection FormulasReferencingCells = FormulaCompiler.CollectCells(formulaTokenArray, wsh);

				for (int i = 0; i < FormulasReferencingCells.Count; i++)
				{
					if (FormulasReferencingCells[i].nameRefs == null)
					{
						FormulasReferencingCells[i].nameRefs = new IndexList();
					}
					if (FormulasReferencingCells[i].nameRefs.IndexOf(stackindex) < 0)
					{
						FormulasReferencingCells[i].nameRefs.Add(stackindex);
					}
				}
			}

			for (int worksheetsIndex = 0; worksheetsIndex < worksheets.Count; worksheetsIndex++)
			{
				Worksheet CurrentWsh = worksheets[worksheetsIndex];
				for (int indexRow = 0; indexRow < CurrentWsh.Rows.rowStore.Count; indexRow++)
				{
					Row CurrentRow = CurrentWsh.Rows[indexRow];
					for (int indexCol = 0; indexCol < CurrentRow.cells.Count; indexCol++)
					{
						Cell CurrentCell = CurrentRow.cells[indexCol];
						if (CurrentCell.CellKind == CellType.FORMULA
							&& CurrentCell.formulaBytes != null)
						{
							CellCollection FormulasReferencingCellsDep;
							IndexList FormulasReferencingReferencesDep;
							ParsedTokens FormulasReferencingRowsDep;
							ColumnList FormulasReferencingColumnsDep;

							FormulaCompiler.CollectReferences(CurrentCell.formulaBytes, this, CurrentWsh, out FormulasReferencingCellsDep, out FormulasReferencingReferencesDep, out FormulasReferencingRowsDep, out FormulasReferencingColumnsDep);

							// Add new infomation about formula
							for (int i = 0; i < FormulasReferencingCellsDep.Count; i++)
							{
								if (FormulasReferencingCellsDep[i].DependentCells == null)
								{
									FormulasReferencingCellsDep[i].DependentCells = new CellCollection();
								}

								FormulasReferencingCellsDep[i].DependentCells.Add(CurrentCell);
							}
							for (int i = 0; i < FormulasReferencingReferencesDep.Count; i++)
							{
								if (this.definedNames[FormulasReferencingReferencesDep[i]].formulas == null)
								{
									this.definedNames[FormulasReferencingReferencesDep[i]].formulas = new CellCollection();
								}

								this.definedNames[FormulasReferencingReferencesDep[i]].formulas.Add(CurrentCell);
							}
							for (int i = 0; i < FormulasReferencingRowsDep.Count; i++)
							{
								if (FormulasReferencingRowsDep[i].cellBuffer == null)
								{
									FormulasReferencingRowsDep[i].cellBuffer = new CellCollection();
								}

								FormulasReferencingRowsDep[i].cellBuffer.Add(CurrentCell);
							}
							for (int i = 0; i < FormulasReferencingColumnsDep.Count; i++)
							{
								if (FormulasReferencingColumnsDep[i].StyleRecord == null)
								{
									FormulasReferencingColumnsDep[i].StyleRecord = new CellCollection();
								}

								FormulasReferencingColumnsDep[i].StyleRecord.Add(CurrentCell);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the workbook password.
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}

		/// <summary>
		/// Removes the workbook password.
		/// </summary>
		public void RemovePassword()
		{
			this.password = string.Empty;
		}

		/// <summary>
		/// Gets or sets the encryption type.
		/// </summary>
		public Bytescout.Spreadsheet.Protection.EncryptionType EncryptionType
		{
			get
			{
				return this.encryptionType;
			}
			set
			{
				this.encryptionType = value;
			}
		}

		/// <summary>
		/// Gets or sets the encryption key length. Must be a multiple of 8 between 40 and 128.
		/// </summary>
		public ushort EncryptionKeyLength
		{
			get
			{
				return this.encryptionKeyLength;
			}
			set
			{
				if (value % 8 != 0)
				{
					throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("", 58022), 60013));
				}
				if (value < 40 || value > 128)
				{
					throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("", 63738), 62247));
				}
				this.encryptionKeyLength = value;
			}
		}

		internal ushort ModificationPasswordHash
		{
			get
			{
				return this.fileSharingPassword;
			}
			set
			{
				this.fileSharingPassword = value;
			}
		}

        public bool ProtectStructure
        {
            get
            {
                return this.protectStructure;
            }
            internal set
            {
                this.protectStructure = value;
            }
        }

        public bool ProtectWindows
        {
            get
            {
                return this.protectWindows;
            }
            internal set
            {
                this.protectWindows = value;
            }
        }

        public void Protect(string Password, bool Structure, bool Windows)
        {
            if (this.fileSharingPassword == 0)
            {
                this.fileSharingPassword = TextCipherTables.ComputeChecksum(Password);
            }
            else
            {
                throw new SpreadsheetProtectionException(ErrorMessages.ProtectionError);
            }
            this.protectStructure = Structure;
            this.protectWindows = Windows;
        }

        public void UnProtect(string Password)
        {
            if (this.fileSharingPassword != 0)
            {

                if (TextCipherTables.ComputeChecksum(Password) == this.fileSharingPassword)
                {
                    this.fileSharingPassword = 0;
                }
                else
                {
                    throw new SpreadsheetProtectionException(ErrorMessages.PasswordError);
                }

            }
        }

        internal ushort ModificationKeyLength
        {
            get
            {
                return this.modificationKeyLength;
            }
            set
            {
                this.modificationKeyLength = value;
            }
        }

        internal bool HasModificationProtection
        {
            get
            {
                return this.hasModificationProtection;
            }
            set
            {
                this.hasModificationProtection = value;
            }
        }

        internal ushort ProtectionPasswordHash
        {
            get
            {
                return this.writeProtectPassword;
            }
            set
            {
                this.writeProtectPassword = value;
            }
        }

        public bool ReadOnlyRecommended
        {
            get
            {
                return this.readOnlyRecommended;
            }
            set
            {
                this.readOnlyRecommended = value;
            }
        }

        public void ProtectFromModifications(string Password)
        {
            if (Password == "")
            {
                this.writeProtectPassword = 0;
            }
            else
            {
                this.writeProtectPassword = TextCipherTables.ComputeChecksum(Password);
            }
            this.readOnlyRecommended = true;
        }

        public System.Drawing.Color[] Colors
        {
            get
            {
                return this.colors;
            }
        }

        /// <summary>
        /// Forced calculation of all formulas in worksheet. If AutoCalculation=false this function must be called 
        /// when writing another formula data to file as shared string and after updating cells values like double numbers, strings and so on. 
        /// If AutoCalculation=false and all cells data are constants this function must be called before saving.
        /// </summary>
        public void Calculate()
        {
            bool temp = this.autoCalculation;
            this.autoCalculation = false;

            for (int i = 0; i < worksheets.Count; i++)
            {
                worksheets[i].Calculate();
            }

            this.autoCalculation = temp;
        }

		/// <summary>
		/// Gets workbook defined name table
		/// </summary>
		public DefinedNameList Names
		{
			get
			{
				return this.definedNames;
			}
		}

		/// <summary>
		/// Builds the sheet part of a reference to a worksheet of this workbook or of a linked external workbook
		/// </summary>
		/// <param name="externalRefereceTableIndex">Index in the external references table</param>
		/// <returns>Sheet reference followed by "!"</returns>
		internal string BuildReferenceName(ushort externalRefereceTableIndex)
		{
			StringBuilder GetExternalRefRangeAddress = new StringBuilder();

			try
			{
				int tmpExternalSheetFirst = this.referenceTable.GetFirstOffset(externalRefereceTableIndex);
				OptionFlags suppBookType = this.externalSheets[tmpExternalSheetFirst].Kind;

				if (suppBookType == OptionFlags.InternalSheets)
				{
					// References worksheets of this workbook
					GetExternalRefRangeAddress.Append(this.worksheets[this.referenceTable.GetSecondOffset(externalRefereceTableIndex)].Name);

					if (this.referenceTable.GetSecondOffset(externalRefereceTableIndex) < this.referenceTable.GetThirdOffset(externalRefereceTableIndex))
					{
						// There is : and second sheet in index or ref
						GetExternalRefRangeAddress.Append(":");
						GetExternalRefRangeAddress.Append(this.worksheets[this.referenceTable.GetThirdOffset(externalRefereceTableIndex)].Name);
					}

					if (GetExternalRefRangeAddress.ToString().IndexOf(' ') > -1)
					{
						GetExternalRefRangeAddress = GetExternalRefRangeAddress.Replace("'", StringDecoder.Decode(XorHelper.XorString("", 62576), 62567));
						GetExternalRefRangeAddress.Insert(0, "'");
						GetExternalRefRangeAddress.Append('\'');
					}
				}
				else if (suppBookType == OptionFlags.ExternalWorkbook)
				{
					// References 3D
					GetExternalRefRangeAddress.Append(this.externalSheets[tmpExternalSheetFirst].Value);

					int id = GetExternalRefRangeAddress.ToString().LastIndexOf('\\');
					if (id >= 0)
					{
						GetExternalRefRangeAddress.Insert(id + 1, "[");
						GetExternalRefRangeAddress.Insert(0, "'");
					}
					else
					{
						GetExternalRefRangeAddress.Insert(0, "[");
					}
					GetExternalRefRangeAddress.Append("]");
					GetExternalRefRangeAddress.Append(this.externalSheets[tmpExternalSheetFirst].GetName(this.referenceTable.GetSecondOffset(externalRefereceTableIndex)));

					if (this.referenceTable.GetSecondOffset(externalRefereceTableIndex) < this.referenceTable.GetThirdOffset(externalRefereceTableIndex))
					{
						// There is : and second sheet in index or ref
						GetExternalRefRangeAddress.Append(":");
						GetExternalRefRangeAddress.Append(this.externalSheets[tmpExternalSheetFirst].GetName(this.referenceTable.GetThirdOffset(externalRefereceTableIndex)));
					}

					if (id >= 0)
					{
						GetExternalRefRangeAddress.Append("'");
					}
				}

				GetExternalRefRangeAddress.Append("!");
			}
			catch (IndexOutOfRangeException)
			{
				GetExternalRefRangeAddress.Remove(0, GetExternalRefRangeAddress.Length);
				GetExternalRefRangeAddress.Append("#IndexOutOfRange");
			}

			return GetExternalRefRangeAddress.ToString();
		}

		/// <summary>
		/// Gets the window setting value
		/// </summary>
		internal ushort WindowWidth
		{
			get
			{
				return this.windowSettings.FirstSheet;
			}
		}

		/// <summary>
		/// Auto-fits all rows of all worksheets 
		/// </summary>
		internal void AutoFitAllRows()
		{
			for (int i = 0; i < this.worksheets.Count; i++)
			{
				Worksheet CurrentWorksheet = this.worksheets[i];
				CurrentWorksheet.AutoFitRows();
			}
		}

		/// <summary>
		/// Gets or sets the data stream
		/// </summary>
		internal Stream DataStream
		{
			get
			{
				return this.externalLinkVirtualStorage;
			}
			set
			{
				this.externalLinkVirtualStorage = value;
			}
		}

		/// <summary>
		/// Gets or sets the data source
		/// </summary>
		internal DataSourceInfo DataSource
		{
			get
			{
				return this.vba;
			}
			set
			{
				this.vba = value;
			}
		}
    }
}
