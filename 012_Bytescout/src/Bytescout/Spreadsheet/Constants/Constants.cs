using System;
using System.Collections.Generic;
using System.Resources;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace Bytescout.Spreadsheet.Constants
{
	using System;

	// Cell types used for deleting or selecting a cell
	public enum XlCellType : short
	{
		// Selects all cells that have conditional formatting of a type that is the same as the ranges. Can be used only with Range.SpecialCells .
		AllFormatConditions = -4172,
		// Selects all cells that have validation that is the same as the range. Can be used only with Range.SpecialCells .
		AllValidation = -4174,
		// Blank cells.
		Blanks = 4,
		// Cells containing notes.
		Comments = -4144,
		// Cells containing constants.
		Constants = 2,
		// Cells containing formulas.
		Formulas = -4123,
		// Cell in the last row and column of the used range.
		LastCell = 11,
		// All visible cells.
		Visible = 12,
		// Selects all cells that have the same conditional formatting as the range. Can be used only with Range.SpecialCells.
		SameFormatConditions = -4173,
		// Selects all cells that have validation that is the same as the range. Can be used only with Range.SpecialCells.
		SameValidation = -4175
	}

	// Flags that indicate the special cells you want to select. You can combine flags with the And operator.
	[Flags]
	public enum XlSpecialCellsValue
	{
		// Errors
		xlErrors = 16,
		// Logical values
		xlLogical = 4,
		// Numbers
		xlNumbers = 1,
		// Text values
		xlTextValues = 2
	}

	// Data validation type.
	public enum XlDVType
	{
		// Custom formula (in Formula1).
		Custom = 7,
		// Date range (defined by Operator, Formula1, and Formula2).
		Date = 4,
		// Real number in specified range.
		Decimal = 2,
		//  Input message only - no data validation is done.
		InputOnly = 0,
		// List (in Formula1 as either a range or a delimited set of elements).
		List = 3,
		// Text with length within specified values.
		TextLength = 6,
		// Time between two specified values.
		Time = 5,
		// Whole number in a specified range.
		WholeNumber = 1
	}

	// Data validation alert style.
	public enum XlDVAlertStyle
	{
		// Information (blue balloon "i").
		Information = 3,
		// Stop (red deletion circle).
		Stop = 1,
		// Warning (yellow icon with exclamation point).
		Warning = 2
	}

	// Input method editor mode of a cell.
	public enum XlIMEMode
	{
		// Alphanumeric, single-byte characters (equivalent to ASCII in HTML).
		Alpha = 8,
		// Alphanumeric, double-byte characters (equivalent to FULLSCRIPT in HTML).
		AlphaFull = 7,
		// IME disabled for this cell.
		Disable = 3,
		// Hangul.
		Hangul = 10,
		// Double-byte Hangul characters.
		HangulFull = 9,
		// Hiragana characters.
		Hiragana = 4,
		// Full-width Katakana characters.
		Katakana = 5,
		// Half-width Katakana characters.
		KatakanaHalf = 6,
		//  No control.
		NoControl = 0,
		//  IME is turned off for the cell. Characters are entered in mixed form (double-byte and single-byte).
		Off = 2,
		// IME is turned on so that characters are entered in Hiragana, Katakana, or other double-byte forms (depending on the IME used).
		On = 1
	}

	// Specifies a conditional format type to create.
	public enum XlFormatConditionType
	{
		/// <summary>
		/// Values follow the declared order with no gaps, so inserting a member in the middle
		/// renumbers every member after it.
		/// </summary>
		CellValue = 0,
		Expression = 1,
		/// <summary>
		/// ColorScale, Databar and IconSets take no operator, unlike CellValue, which is read
		/// together with XlFormatConditionOperator.
		/// </summary>
		ColorScale = 2,
		Databar = 3,
		Top10 = 4,
		IconSets = 5,
		UniqueValues = 6,
		TextString  = 7,
		BlanksCondition = 8,
		TimePeriod = 9,
		AboveAverageCondition = 10,
		NoBlanksCondition = 11,
		ErrorsCondition = 12,
		NoErrorsCondition = 13
	}

	// Specifies a conditional format operator. All conditional format operators evaluate left to right and are combined with the logical AND operator. For example, if operator is xlGreater and Formula1 is 5, all cell values >5 are formatted.
	public enum XlFormatConditionOperator
	{
		// (Formula1 and Formula2 define the conditions - must have Formula2).
		Between = 1,
		// Equal - Formula1, and Formula2.
		Equal = 3,
		// Greater - Formula1.
		Greater = 5,
		// GreaterEqual - Formula1.
		GreaterEqual = 7,
		// Less - Formula1.
		Less = 6,
		// LessEqual - Formula1.
		LessEqual = 8,
		// Not between (Formula1 and Formula2 define the conditions - must have Formula2).
		NotBetween = 2,
		// Not equal - Formula1, and Formula2.
		NotEqual = 4
	}

	// Returns the data paper size that Windows supports.
	public enum PaperSize : ushort
	{
		/// <summary>
		/// The numbers are fixed codes rather than a sequence, so a new size must reuse its own
		/// code and not the next free integer.
		/// </summary>
		Paper10x11 = 45,
		Paper10x14 = 16,
		Paper11x17 = 17,
		Paper12x11 = 90,
		Paper15x11 = 46,
		Paper9x11 = 44,
		/// <summary>
		/// Rotated and transverse variants have codes unrelated to their base size, so no offset
		/// maps one to the other.
		/// </summary>
		PaperA2 = 66,
		// A3 paper (297 by 420 millimeters)
		PaperA3 = 8,
		PaperA3Extra = 63,
		PaperA3Rotated = 76,
		PaperA3Transverse = 67,
		PaperA3ExtraTransverse = 68,
		// A4 paper (210 by 297 millimeters)
		PaperA4 = 9,
		PaperA4Extra = 53,
		PaperA4Plus = 60,		
		PaperA4Rotated = 77,
		PaperA4Small = 10,
		PaperA4Transverse = 55,
		// A5 paper (148 by 210 millimeters)
		PaperA5 = 11,
		PaperA5Extra = 64,
		PaperA5Rotated = 78,
		PaperA5Transverse = 61,
		PaperA6 = 70,
		PaperA6Rotated = 83,
		// B4 paper (250 by 353 millimeters)
		PaperB4 = 12,
		PaperB4ISO = 42,
		PaperB4Rotated = 79,
		// B5 paper (176 by 250 millimeters)
		PaperB5 = 13,
		PaperB5Extra = 65,
		PaperB5Rotated = 80,
		PaperB5Transverse = 62,
		PaperB6 = 88,
		PaperB6Rotated = 89,
		PaperCsheet = 24,
		PaperDsheet = 25,
		PaperEnvelope09 = 19,
		PaperEnvelope10 = 20,
		PaperEnvelope11 = 21,
		PaperEnvelope12 = 22,
		PaperEnvelope14 = 23,
		PaperEnvelopeB4 = 33,
		PaperEnvelopeB5 = 34,
		PaperEnvelopeB6 = 35,
		PaperEnvelopeC3 = 29,
		PaperEnvelopeC4 = 30,
		PaperEnvelopeC5 = 28,
		PaperEnvelopeC6 = 31,
		PaperEnvelopeC65 = 32,
		PaperEnvelopeDL = 27,
		PaperEnvelopeInvite = 47,
		PaperEnvelopeItaly = 36,
		PaperEnvelopeMonarch = 37,
		PaperEnvelopePersonal = 38,
		PaperEsheet = 26,
		PaperExecutive = 7,
		PaperFanfoldLegalGerman = 41,
		PaperFanfoldStdGerman = 40,
		PaperFanfoldUS = 39,
		PaperFolio = 14,
		PaperJapaneseDoublePostcard = 69,
		PaperJapaneseDoublePostcardRotated = 82,
		PaperJapaneseEnvelopeChou3 = 73,
		PaperJapaneseEnvelopeChou3Rotated = 86,
		PaperJapaneseEnvelopeChou4 = 74,
		PaperJapaneseEnvelopeChou4Rotated = 87,
		PaperJapaneseEnvelopeKaku2 = 71,
		PaperJapaneseEnvelopeKaku2Rotated = 84,
		PaperJapaneseEnvelopeKaku3 = 72,
		PaperJapaneseEnvelopeKaku3Rotated = 85,
		PaperJapaneseEnvelopeYou4 = 91,
		PaperJapaneseEnvelopeYou4Rotated = 92,
		PaperJapanesePostcard = 43,
		PaperJapanesePostcardRotated = 81,
		PaperLedger = 4,
		PaperLegal = 5,
		PaperLegalExtra9 = 51,
		PaperLetter = 1,
		PaperLetterExtra9 = 50,
		PaperLetterExtraTransverse9 = 56,
		PaperLetterPlus = 59,
		PaperLetterRotated = 75,
		PaperLetterSmall = 2,
		PaperLetterTransverse = 54,
		PaperNote = 18,
		/// <summary>
		/// Each PRC size and its rotated form differ by a constant 13, for example 93 and 106, 105
		/// and 118.
		/// </summary>
		PaperPRC16K = 93,
		PaperPRC16KRotated = 106,
		PaperPRC32K = 94,
		PaperPRC32KRotated = 107,
		PaperPRC32KBig = 95,
		PaperPRC32KBigRotated = 108,
		PaperPRCEnvelope1 = 96,
		PaperPRCEnvelope1Rotated = 109,
		PaperPRCEnvelope2 = 97,
		PaperPRCEnvelope2Rotated = 110,
		PaperPRCEnvelope3 = 98,
		PaperPRCEnvelope3Rotated = 111,
		PaperPRCEnvelope4 = 99,
		PaperPRCEnvelope4Rotated = 112,
		PaperPRCEnvelope5 = 100,
		PaperPRCEnvelope5Rotated = 113,
		PaperPRCEnvelope6 = 101,
		PaperPRCEnvelope6Rotated = 114,
		PaperPRCEnvelope7 = 102,
		PaperPRCEnvelope7Rotated = 115,
		PaperPRCEnvelope8 = 103,
		PaperPRCEnvelope8Rotated = 116,
		PaperPRCEnvelope9 = 104,
		PaperPRCEnvelope9Rotated = 117,
		PaperPRCEnvelope10 = 105,
		PaperPRCEnvelope10Rotated = 118,
		PaperQuarto = 15,
		PaperStatement = 6,
		PaperSuperA = 57,
		PaperSuperB = 58,
		// Tabloid paper (11 by 17 inches)
		PaperTabloid = 3,
		PaperTabloidExtra = 52,
		/// <summary>
		/// PaperUser is 256, outside the byte range, which is why the underlying type is ushort.
		/// </summary>
		PaperUser = 256
	}

	//Specifies the format in which you want to save a workbook.
	public enum SpreadsheetFormatType : byte
	{
		Unknown = 0,
		//Excel 97, Excel 2000, Excel 2003 - spreadsheet file format
		XLS = 1,
		//Comma-separated values, for exporting to external applications
		CSV = 2,
		//Excel 2007, Excel 2010, Excel 2012 spreadsheet file format
		XLSX = 3,
		//Open Document Format Spreadsheet
		ODS = 4,
		//Excel 2003 XML file format
		XML = 5,
		//Plain text
		TXT = 6,
		//HTML pages
		HTML = 7
	}


	//Sort orientation.
	public enum SortOrientation : int
	{
		/// <summary>
		/// Both sort enums start at 1, so a default-initialised value of 0 matches no member.
		/// </summary>
		SortColumns = 1,
		SortRows = 2
	}

	// Sort order used in GetSortedColumns/GetSortedRows
	public enum SortOrder : int
	{
		/// <summary>
		/// A zero value from a default field is not a valid order and should be set explicitly.
		/// </summary>
		Ascending = 1,
		Descending = 2
	}


	//Sort data option used in GetSortedColumns/GetSortedRows function
	public enum SortDataOption : int
	{
		/// <summary>
		/// SortTextAsNumbers is 1 and SortNormal is 0, so a default value means normal sorting.
		/// </summary>
		SortNormal = 0,
		SortTextAsNumbers = 1
	}

	// Flags used in the GetVisibleWorksheetsCellValues function
	// Defines the type of cells to extract - hidden, very hidden, or visible.
	internal enum VisibilityTypes : int
	{
		// Value of the constant: 0
		hidden = 0,
		// Value of the constant: 1
		veryHidden = 1,
		// Value of the constant: 2
		visible = 2
	}


	//Flags that specify how cells print in a worksheet.
	public enum PrintErrors : byte
	{
		//Displayed as it appears in the worksheet.
		Displayed = 0,
		//No cell values print.
		Blank = 1,
		//A dash is put in place of any cell errors.
		Dash = 2,
		//# N/A is put in place of any cell errors.
		NA = 3,
	}

	//Enumeration for comments print locations.
	public enum PrintLocation : short
	{
		// Comments are not printed.
		PrintNoComments = -4142,
		// Prints all the comments at the end of the sheet.
		PrintSheetEnd = 1,
		// Prints the comments as they appear on the sheet.
		PrintInPlace = 16,
	}

	//Enumeration for sheet visibility types.
	public enum SHEETVISIBILITY : ushort
	{
		//Sheet is visible.
		Visible = 0,
		//Sheet is hidden.
		Hidden = 1,
		//Sheet is very hidden - is not possible to show sheet using Excel
		VeryHidden = 2,
	};

	//Specifies reading order of text - left-to-right or right-to-left.
	public enum ReadingOrder : byte
	{
		//Context reading order
		Context = 0,
		//Left-to-right reading order
		LeftToRight = 0x40,
		//Right-to-left reading order
		RightToLeft = 0x80
	}

	//Specifies a color by its index in the color palette.
	public struct xlColorIndex
	{
		//Automatic color.
		public const short Automatic = -4105;
		//No color.
		public const short None = -4142;
	}
}
