/*
 * Defines the constant sets shared by the spreadsheet code: cell alignment, file-version tags,
 * border weights, built-in name indexes, cell record kinds, data types, sheet protection flags,
 * font attributes, number format kinds and page setup values. The underlying types vary between
 * byte, ushort and short, and each enum's values must fit its type.
 */
using System;


namespace Bytescout.Spreadsheet.Constants
{
	public enum AlignmentHorizontal : byte
	{
		General = 0,
		Left = 1,
		Centered = 2,
		Right = 3,
		Filled = 4,
		Justified = 5,
		CenteredSelect = 6,
		Distributed = 7
	}

	/// <summary>
	/// Vertical values are multiples of 16, so their low four bits are zero. Every
	/// AlignmentHorizontal value is at most 7 and fits in those bits without overlap.
	/// </summary>
	public enum AlignmentVertical : byte
	{
		Top = 0,
		Centered = 16,
		Bottom = 32,
		Justified = 48,
		Distributed = 64
	}

	/// <summary>
	/// BIFF7 is 1280, which is 0x0500, and BIFF8 is 1536, which is 0x0600.
	/// </summary>
	public enum BIFF_VERSION : ushort
	{
		BIFF7 = 1280,
		BIFF8 = 1536
	}

	/// <summary>
	/// BorderWeight is based on short, which lets Medium hold a negative value.
	/// </summary>
	public enum BorderWeight : short
	{
		Hairline = 1,
		Medium = -4138,
		Thick = 4,
		Thin = 2
	}

	#region Constants
		/// <summary>
		/// BuiltInNames is internal, byte-backed and runs without gaps from 0 to 13. Any value
		/// below 14 cast to it lands on a named member.
		/// </summary>
		internal enum BuiltInNames : byte
		{
			 Consolidate_Area	=0		
			,Auto_Open			=1			
			,Auto_Close			=2			
			,Extract			=3		
			,Database			=4			
			,Criteria			=5			
			,Print_Area			=6			
			,Print_Titles		=7			
			,Recorder			=8			
			,Data_Form			=9			
			,Auto_Activate		=10			
			,Auto_Deactivate	=11				
			,Sheet_Title		=12	
			,_FilterDatabase		=13	
		}
	#endregion

	/// <summary>
	/// CellType is a ushort and is not ordered by value: BLANK is 513 (0x0201) while LABELSST is
	/// 253 (0xFD). Test for a record kind by equality, not by range.
	/// </summary>
	public enum CellType : ushort
	{
		BLANK = 513,
		BOOLERR = 517,
		FORMULA = 6,
		NUMBER = 515,
		LABEL = 516,
		LABELSST = 253,
		RK = 638
	}

	/// <summary>
	/// BOOLEAN is 0, so default(DataType) and any zero-initialized DataType field read as BOOLEAN,
	/// not EMPTY.
	/// </summary>
	public enum DataType
	{
		BOOLEAN = 0,
		EMPTY = 1,
		ERROR = 2,
		NUMERIC = 3,
		STRING = 4
	}

	/// <summary>
	/// Each of the 15 flags is a distinct power of two from 1 to 16384, so they combine with
	/// bitwise OR. For example, FormatCells | Sort is 4 + 2048 = 2052, and all flags together make
	/// 32767, which fits the ushort.
	/// </summary>
	[Flags]
	public enum EnhancedSheetProtection : ushort
	{
		Object = 1,
		Scenario = 2,
		FormatCells = 4,
		FormatColumns = 8,
		FormatRows = 16,
		InsertColumns = 32,
		InsertRows = 64,
		InsertHyperlinks = 128,
		DeleteColumns = 256,
		DeleteRows = 512,
		SelectLockedCells = 1024,
		Sort = 2048,
		AutoFilter = 4096,
		PivotTables = 8192,
		SelectUnlockedCells = 16384
	}

	public enum FontEscapementType : ushort
	{
		None = 0,
		Superscript = 1,
		Subscript = 2
	}

	/// <summary>
	/// SingleAccounting and DoubleAccounting are 33 and 34 (0x21 and 0x22), not the values that
	/// follow Double.
	/// </summary>
	public enum FontUnderlineStyle : byte
	{
		None = 0,
		Single = 1,
		Double = 2,
		SingleAccounting = 33,
		DoubleAccounting = 34
	}

	/// <summary>
	/// Unknown is 255, the largest byte value, set apart from the other kinds, which run from 0 to
	/// 7.
	/// </summary>
	public enum NumberFormatType : byte
	{
		General = 0,
		Decimal = 1,
		Currency = 2,
		Percent = 3,
		Scientific = 4,
		Fraction = 5,
		DateTime = 6,
		Text = 7,
		Unknown = 255
	}

	public enum PageOrder : byte
	{
		DownThenOver = 0,
		OverThenDown = 1
	}

	/// <summary>
	/// Landscape is 0, so default(PageOrientation) is Landscape, not Portrait.
	/// </summary>
	public enum PageOrientation : byte
	{
		Landscape = 0,
		Portrait = 1
	}

	/// <summary>
	/// Members are listed by name rather than value. The values run from 1 to 118 with no member at
	/// 48 or 49, plus PaperUser at 256, which the ushort base type can hold and a byte could not.
	/// </summary>
	public enum PaperSize : ushort
	{
		Paper10x11 = 45,
		Paper10x14 = 16,
		Paper11x17 = 17,
		Paper12x11 = 90,
		Paper15x11 = 46,
		Paper9x11 = 44,
		PaperA2 = 66,
		PaperA3 = 8,
		PaperA3Extra = 63,
		PaperA3Rotated = 76,
		PaperA3Transverse = 67,
		PaperA3ExtraTransverse = 68,
		PaperA4 = 9,
		PaperA4Extra = 53,
		PaperA4Plus = 60,
		PaperA4Rotated = 77,
		PaperA4Small = 10,
		PaperA4Transverse = 55,
		PaperA5 = 11,
		PaperA5Extra = 64,
		PaperA5Rotated = 78,
		PaperA5Transverse = 61,
		PaperA6 = 70,
		PaperA6Rotated = 83,
		PaperB4 = 12,
		PaperB4ISO = 42,
		PaperB4Rotated = 79,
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
		PaperTabloid = 3,
		PaperTabloidExtra = 52,
		PaperUser = 256
	}
};
