/*
 * Defines the library's exception types, a font value type that converts to and from binary font
 * records, a holder of format limits and error switches, and a cell rectangle that parses A1-style
 * text and writes fixed-size binary forms. SpreadsheetFont reads a record byte array in one
 * constructor, and ToBinary writes the same offsets back. On both paths, colors are mapped to
 * palette indices through XLSPallette. Fonts behave as values: most internal constructors copy an
 * existing font and change one attribute, and equality compares every visual attribute. In
 * CellsRange, rows parsed from A1 text are stored minus one, and one is added back whenever text
 * is produced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.COM;
namespace Bytescout.Spreadsheet
{
using Structures;
using Constants;
/// <summary>
/// Derives from SpreadsheetException, so a catch of the base type also receives it; its three
/// constructors only forward to the base.
/// </summary>
public class SpreadsheetChartException : SpreadsheetException
{
	public SpreadsheetChartException()
	{
	}

	public SpreadsheetChartException(string message) : base(message)
	{
	}

	public SpreadsheetChartException(string message, Exception inner) : base(message, inner)
	{
	}

}

/// <summary>
/// Every other exception class in this document derives from this one, either directly or through
/// SpreadsheetFormulaException or SpreadsheetProtectionException.
/// </summary>
public class SpreadsheetException : Exception
{
	public SpreadsheetException()
	{
	}

	public SpreadsheetException(string message) : base(message)
	{
	}

	public SpreadsheetException(string message, Exception inner) : base(message, inner)
	{
	}

}

/// <summary>
/// Public members only read state. Changes are made by building a new instance from an existing one
/// through the internal copy constructors, or in place through SetFontColor.
/// </summary>
public class SpreadsheetFont :
	IDisposable, ISpreadsheetFont
{
	private bool m_bDisposed;
	/// <summary>
	/// Holds the font face name, which FontName, the Font property, equality, hashing and ToBinary
	/// all read.
	/// </summary>
	private string m_sSheetName;
	private Color m_Color = SystemColors.WindowText;
	/// <summary>
	/// Palette index read from a font record. Constructors that take no record data leave it at 64,
	/// so ColorIndex reflects a record only for fonts read from one.
	/// </summary>
	private ushort m_nColorIndex = 64;
	/// <summary>
	/// Kept as a float; records store an integer count of twentieths, so a size of 10.5 is written
	/// as 210.
	/// </summary>
	private float m_fSize;
	private byte m_bCharacterSet;
	private byte m_bScript;
	private bool m_bBold;
	private bool m_bItalic;
	private bool m_bStruckOut;
	private bool m_bOutline;
	private bool m_bShadow;
	private bool m_bCondense;
	private bool m_bExtend;
	private FontUnderlineStyle m_eUnderline;
	private FontEscapementType m_eEscapementStyle;
	internal int reserved;

	internal SpreadsheetFont()
	{
		// The default font is Arial at size 10, with every flag off.
		m_sSheetName = "Arial";
		m_fSize = 10f;
	}

	/// <summary>Initializes a new instance of the SpreadsheetFont class.</summary>
	/// <param name="data">Font record data to read from.</param>
	/// <param name="isEscher">Selects the palette and the string encoding of the record.</param>
	internal SpreadsheetFont(byte[] data, bool isEscher)
	{
		// Record bytes 4-5 hold the size times 20; for example, a stored 200 reads back as 10.
		m_fSize = (float)(BitConverter.ToUInt16(data, 4) / 20.0);
		// Bits 2, 8, 16, 32, 64 and 128 are read as flags. Bold is taken from the weight at offset
		// 10 and underline from byte 14, not from bits 1 and 4.
		ushort flags = BitConverter.ToUInt16(data, 6);
		m_bItalic = (flags & 2) == 2;
		m_bStruckOut = (flags & 8) == 8;
		m_bOutline = (flags & 16) == 16;
		m_bShadow = (flags & 32) == 32;
		m_bCondense = (flags & 64) == 64;
		m_bExtend = (flags & 128) == 128;

		// The raw index is kept for ColorIndex, and isEscher selects the palette that turns it
		// into a Color.
		m_nColorIndex = BitConverter.ToUInt16(data, 8);
		m_Color = XLSPallette.ColorFromIndex(m_nColorIndex, isEscher);

		// Any weight above 550 counts as bold. ToBinary writes 700 or 400, so a font written by
		// this class reads back with the same Bold value.
		m_bBold = BitConverter.ToUInt16(data, 10) > 550;

		// Only the low two bits of the escapement word are kept.
		m_eEscapementStyle = (FontEscapementType)(ushort)(BitConverter.ToUInt16(data, 12) & 3);

		// Unknown underline codes fall back to None rather than throwing.
		byte cUnderline = data[14];
		switch(cUnderline)
		{
			case 1:
				m_eUnderline = FontUnderlineStyle.Single;
				break;
			case 2:
				m_eUnderline = FontUnderlineStyle.Double;
				break;
			case 33:
				m_eUnderline = FontUnderlineStyle.SingleAccounting;
				break;
			case 34:
				m_eUnderline = FontUnderlineStyle.DoubleAccounting;
				break;
			default:
				m_eUnderline = FontUnderlineStyle.None;
				break;
		}

		m_bScript = data[15];
		m_bCharacterSet = data[16];

		// The name starts at offset 18, and isEscher chooses which StringCodec decoder reads it.
		if(!isEscher)
			m_sSheetName = StringCodec.TrimNulls(data, 18);
		else
			m_sSheetName = StringCodec.TrimNulls_Unicode(data, 18);
	}

	/// <summary>Initializes a new instance of the SpreadsheetFont class.</summary>
	/// <param name="FontName">Name of the font.</param>
	/// <param name="Size">Size of the font.</param>
	public SpreadsheetFont(string FontName, float Size)
	{
		// Style flags, color, charset and underline stay at their defaults: not bold, WindowText
		// color, no underline.
		m_sSheetName = FontName;
		m_fSize = Size;
	}


	/// <summary>Initializes a new instance of the SpreadsheetFont class.</summary>
	/// <param name="FontName">Name of the font.</param>
	/// <param name="Size">Size of the font.</param>
	/// <param name="Style">Style of the font.</param>
	/// <param name="color">Color of the font.</param>
	/// <param name="Escapement">Escapement style of the font.</param>
	/// <param name="Underline">Underline style of the font.</param>
	/// <param name="CharSet">Charset.</param>
	public SpreadsheetFont(string FontName, float Size, FontStyle Style,
		Color color, FontEscapementType Escapement,
		FontUnderlineStyle Underline, byte CharSet)
	{
		m_sSheetName = FontName;
		m_fSize = Size;
		// SetStyle runs before Fix so that Fix can override the requested flags. Color and the
		// remaining attributes are assigned afterwards and are untouched by Fix.
		SetStyle(Style);
		Fix();
		m_Color = color;
		m_eEscapementStyle = Escapement;
		m_eUnderline = Underline;
		m_bCharacterSet = CharSet;
	}

	internal SpreadsheetFont(string fontName, float size, FontStyle style,
		Color color, byte charSet, byte script,
		bool extend, bool condense, bool outline,
		bool shadow, FontEscapementType escapement,
		FontUnderlineStyle underline)
	{
		// Sets every attribute that equality compares, using the same SetStyle-then-Fix order as
		// the public constructor.
		m_sSheetName = fontName;
		m_fSize = size;
		SetStyle(style);
		Fix();
		m_Color = color;
		m_bCharacterSet = charSet;
		m_bScript = script;
		m_bExtend = extend;
		m_bCondense = condense;
		m_bOutline = outline;
		m_bShadow = shadow;
		m_eEscapementStyle = escapement;
		m_eUnderline = underline;
	}

	internal SpreadsheetFont(Font font)
	{
		// Copies only name, size and style from the GDI+ font. Fix is not applied here, unlike in
		// the constructor taking a Font and a SpreadsheetFont.
		m_sSheetName = font.Name;
		m_fSize = font.Size;
		SetStyle(font.Style);
	}

	internal SpreadsheetFont(SpreadsheetFont sf)
	{
		// Copies every attribute that equality compares. m_nColorIndex and reserved are not
		// copied, so the copy reports the default index 64.
		m_sSheetName = sf.m_sSheetName;
		m_Color = sf.m_Color;
		m_fSize = sf.m_fSize;
		m_bCharacterSet = sf.m_bCharacterSet;
		m_bScript = sf.m_bScript;
		m_bBold = sf.m_bBold;
		m_bItalic = sf.m_bItalic;
		m_bStruckOut = sf.m_bStruckOut;
		m_bOutline = sf.m_bOutline;
		m_bShadow = sf.m_bShadow;
		m_bCondense = sf.m_bCondense;
		m_bExtend = sf.m_bExtend;
		m_eUnderline = sf.m_eUnderline;
		m_eEscapementStyle = sf.m_eEscapementStyle;
	}

	internal SpreadsheetFont(SpreadsheetFont sf, string sFontName)
		: this(sf)
	{
		// Each constructor from here on clones sf and then overrides some attributes. Those that
		// set the name or the style call Fix afterwards.
		m_sSheetName = sFontName;
		Fix();
	}

	internal SpreadsheetFont(SpreadsheetFont sf, float fSize)
		: this(sf)
	{
		m_fSize = fSize;
	}

	internal SpreadsheetFont(SpreadsheetFont sf, Color color)
		: this(sf)
	{
		m_Color = color;
	}


	internal SpreadsheetFont(SpreadsheetFont sf, FontStyle fs)
		: this(sf)
	{
		SetStyle(fs);
		Fix();
	}

	internal SpreadsheetFont(SpreadsheetFont sf, FontEscapementType fes)
		: this(sf)
	{
		this.m_eEscapementStyle = fes;
	}

	internal SpreadsheetFont(SpreadsheetFont sf, FontUnderlineStyle fus)
		: this(sf)
	{
		this.m_eUnderline = fus;
	}

	internal SpreadsheetFont(SpreadsheetFont sf, FontStyle fs
		, FontEscapementType fes, FontUnderlineStyle fus)
		: this(sf)
	{
		SetStyle(fs);
		Fix();
		this.m_eEscapementStyle = fes;
		this.m_eUnderline = fus;
	}

	internal SpreadsheetFont(Font font, SpreadsheetFont sf)
		: this(sf)
	{
		// Takes name, size and style from the GDI+ font but keeps the color, charset, underline,
		// escapement and other flags of sf.
		m_sSheetName = font.Name;
		m_fSize = font.Size;
		SetStyle(font.Style);
		Fix();
	}


	/// <summary>Returns Hash Code for SpreadsheetFont instance.</summary>
	/// <returns>Hash Code.</returns>
	public override int GetHashCode()
	{
		// Starts by combining name, color and size. Charset and script are then folded in,
		// followed by escapement, underline and a seven-bit mask of the boolean flags. The
		// multiplication by 37 between steps makes the order of the parts matter.
		int n1 = m_sSheetName.GetHashCode()
			^ m_Color.GetHashCode() ^ m_fSize.GetHashCode();
		int n2 = n1 * 37 + ((m_bCharacterSet << 8)
			+ m_bScript);
		int n3 = (m_bBold ? 1 : 0) | (m_bItalic ? 2 : 0)
			| (m_bExtend ? 4 : 0) | (m_bCondense ? 8 : 0)
			| (m_bOutline ? 16 : 0) | (m_bShadow ? 32 : 0)
			| (m_bStruckOut ? 64 : 0);
		int n4 = n2 * 37
			+ (((ushort)m_eEscapementStyle << 14)
			+ ((byte)m_eUnderline << 8) + n3);
		return n4;
	}

	/// <summary>Checks inner states of two fonts.</summary>
	/// <param name="left">Left font.</param>
	/// <param name="right">Right font.</param>
	/// <returns>true if inner states are equals.</returns>
	public static bool operator ==(SpreadsheetFont left, SpreadsheetFont right)
	{
		// Reference equality first covers the case where both sides are null. After that, either
		// side being null gives false, so no field of a null side is read.
		if(object.ReferenceEquals(left, right))
			return true;
		else if(object.ReferenceEquals(left, null))
			return false;
		else if(object.ReferenceEquals(right, null))
			return false;

		string l_sSheetName = left.m_sSheetName;
		string r_sSheetName = right.m_sSheetName;
		if(l_sSheetName != r_sSheetName)
			return false;

		Color l_Color = left.m_Color;
		Color r_Color = right.m_Color;
		// Colors are compared by ARGB value, so a named color and an unnamed color with the same
		// channels count as equal.
		if(l_Color.ToArgb() != r_Color.ToArgb())
			return false;

		float l_fSize = left.m_fSize;
		float r_fSize = right.m_fSize;
		// Sizes must match exactly as floats; no tolerance is applied.
		if(l_fSize != r_fSize)
			return false;

		if(left.m_bCharacterSet != right.m_bCharacterSet)
			return false;
		if(left.m_bScript != right.m_bScript)
			return false;
		if(left.m_bBold != right.m_bBold)
			return false;
		if(left.m_bItalic != right.m_bItalic)
			return false;
		if(left.m_bStruckOut != right.m_bStruckOut)
			return false;
		if(left.m_bOutline != right.m_bOutline)
			return false;
		if(left.m_bShadow != right.m_bShadow)
			return false;
		if(left.m_bCondense != right.m_bCondense)
			return false;
		if(left.m_bExtend != right.m_bExtend)
			return false;

		if(left.m_eUnderline != right.m_eUnderline)
			return false;
		if(left.m_eEscapementStyle != right.m_eEscapementStyle)
			return false;

		return true;
	}

	/// <summary>inverted operator == (SpreadsheetFont, SpreadsheetFont).</summary>
	/// <param name="left">Left font.</param>
	/// <param name="right">Right font.</param>
	/// <returns>true if inner states are not equals.</returns>
	public static bool operator !=(SpreadsheetFont left, SpreadsheetFont right)
	{
		return !(left == right);
	}

	/// <summary>Checks for equality of inner data of two instances.</summary>
	/// <param name="obj">instance of SpreadsheetFont to compare with.</param>
	/// <returns>true, if inner data of both instances are equal.</returns>
	public override bool Equals(object obj)
	{
		if(obj == null)
			return false;
		SpreadsheetFont sf = obj as SpreadsheetFont;
		// The cast to object forces a reference null check instead of calling the overloaded
		// operator.
		if((object)sf == null)
			return false;
		// Delegates to the field-by-field comparison in operator ==.
		if(this == sf)
			return true;

		return false;
	}

	/// <summary>Returns true, if Font is equal with the current instance.</summary>
	/// <param name="font">Font to compare with.</param>
	/// <returns>true, if Font is equal.</returns>
	public bool Equals(SpreadsheetFont font)
	{
		return this == font;
	}

	#region Properties

	public Font Font
	{
		get
		{
			// A new GDI+ Font is created on every read, using only name, Height and Style.
			// Underline, color and escapement are not carried over.
			return new System.Drawing.Font(m_sSheetName, Height, Style);
		}
	}

	/// <summary>
	/// Writes the record layout that the byte-array constructor reads. A 4-byte header (identifier
	/// and body length) comes first, followed by size, flags, color index, weight, escapement,
	/// underline, script, charset, and the name from offset 18.
	/// </summary>
	internal byte[] ToBinary(PaletteContext palette)
	{
		// The buffer is 20 bytes of fixed fields plus two bytes per name character; for the name
		// Arial that is 30 bytes.
		byte[] res = new byte[20 + m_sSheetName.Length * 2];
		byte[] buffer;
		buffer = BitConverter.GetBytes((ushort)049);
		buffer.CopyTo(res, 0);
		// The body length excludes the 4-byte header: 16 + 2 × 5 = 26 for Arial, which matches 30
		// - 4.
		buffer = BitConverter.GetBytes((ushort)(16 + m_sSheetName.Length * 2));
		buffer.CopyTo(res, 2);
		// The size times 20 is truncated to a ushort; 10.5 becomes 210.
		buffer = BitConverter.GetBytes((ushort)(m_fSize * (float)20.0));
		buffer.CopyTo(res, 4);
		uint att = 0;
		att |= (m_bBold ? (ushort)1 : (ushort)0);
		att |= (m_bItalic ? (ushort)2 : (ushort)0);
		// Bit 4 marks that there is any underline; the exact underline kind goes in byte 14.
		att |= (m_eUnderline != 0x00 ? (ushort)4 : (ushort)0);
		att |= (m_bStruckOut ? (ushort)8 : (ushort)0);
		att |= (m_bOutline ? (ushort)16 : (ushort)0);
		att |= (m_bShadow ? (ushort)32 : (ushort)0);
		att |= (m_bCondense ? (ushort)64 : (ushort)0);
		att |= (m_bExtend ? (ushort)128 : (ushort)0);
		BitConverter.GetBytes((ushort)att).CopyTo(res, 6);
		// The stored m_nColorIndex is not used here. Instead, the palette entry nearest to the
		// current color is looked up in the given palette.
		BitConverter.GetBytes((ushort)XLSPallette.FindNearestIndex(this.m_Color, palette)).CopyTo(res, 8);
		ushort boldness = (ushort)(m_bBold ? 700 : 400);
		BitConverter.GetBytes(boldness).CopyTo(res, 10);
		BitConverter.GetBytes((ushort) m_eEscapementStyle).CopyTo(res, 12);
		// This is the inverse of the reading switch, so each underline style round-trips through
		// byte 14.
		switch( m_eUnderline )
		{
			case FontUnderlineStyle.Single:
				res[14] = 0x01;
				break;
			case FontUnderlineStyle.Double:
				res[14] = 0x02;
				break;
			case FontUnderlineStyle.SingleAccounting:
				res[14] = 0x21;
				break;
			case FontUnderlineStyle.DoubleAccounting:
				res[14] = 0x22;
				break;
			default:
				res[14] = 0x00;
				break;
		}
			
		res[15] = m_bScript;

		res[16] = m_bCharacterSet;

		buffer = StringCodec.EncodeShortString(m_sSheetName);
		buffer.CopyTo(res, 18);
			
		return res;
	}

	public float Height
	{
		get
		{
			return m_fSize;
		}
	}

	public bool Italic
	{
		get
		{
			return m_bItalic;
		}
	}

	public bool StruckOut
	{
		get
		{
			return m_bStruckOut;
		}
	}

	public Color FontColor
	{
		get
		{
			return m_Color;
		}
	}
	/// <summary>
	/// Changes the color in place, which also changes what == and GetHashCode return for this
	/// instance.
	/// </summary>
	internal void SetFontColor( Color newColor )
	{
		m_Color = newColor;
	}

	internal ushort ColorIndex
	{
		get
		{
			return m_nColorIndex;
		}
	}
	internal ushort GetColorIndex( Color[] m_Colors )
	{
		// Looks up the current color in the supplied color table, independent of the stored
		// ColorIndex.
		return XLSPallette.Index(this.m_Color, m_Colors);
	}


	public bool Bold
	{
		get
		{
			return m_bBold;
		}
	}

	public FontEscapementType Escapement
	{
		get
		{
			return m_eEscapementStyle;
		}
	}

	public FontUnderlineStyle Underline
	{
		get
		{
			return m_eUnderline;
		}
	}

	internal byte FontFamily
	{
		get
		{
			// Returns the script byte read from offset 15 of the record.
			return m_bScript;
		}
	}

	public byte CharacterSet
	{
		get
		{
			return m_bCharacterSet;
		}
	}

	public string FontName
	{
		get
		{
			return m_sSheetName;
		}
	}

	[ComVisible(false)]
	public FontStyle Style
	{
		get
		{
			// Only bold, italic and strikeout map to FontStyle; underline is held separately in
			// Underline.
			FontStyle result = FontStyle.Regular;
			if(m_bBold)
				result |= FontStyle.Bold;
			if(m_bItalic)
				result |= FontStyle.Italic;
			if(m_bStruckOut)
				result |= FontStyle.Strikeout;
			return result;
		}
	}

	/// <summary>Sets the bold, italic and strikeout flags from fs.</summary>
	/// <param name="fs">new style.</param>
	private void SetStyle(FontStyle fs)
	{
		m_bBold = (fs & FontStyle.Bold) == FontStyle.Bold;
		m_bItalic = (fs & FontStyle.Italic) == FontStyle.Italic;
		m_bStruckOut = (fs & FontStyle.Strikeout) == FontStyle.Strikeout;
	}

	private void Fix()
	{
		// Called after SetStyle wherever a name or style is applied, so for these two face names
		// the flag ends up set regardless of the requested style.
		if(m_sSheetName == "Arial Black")
			m_bBold = true;
		if(m_sSheetName == "Courier New")
			m_bItalic = true;
	}

	#endregion

	#region Dispose

	~SpreadsheetFont()
	{
		// Passing false means no managed members are touched during finalization.
		this.Dispose(false);
	}

	/// <summary>Dispose this and free resources.</summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>Dispose this and free resources.</summary>
	/// <param name="disposeManagedResources">
	/// Must be true if called by Dispose.
	/// </param>
	protected virtual void Dispose(bool disposeManagedResources)
	{
		// The flag is set after this check, so repeated calls do nothing further.
		if(!this.m_bDisposed)
		{
			if(disposeManagedResources && Font != null)
				Font.Dispose();
		}
		// indicating that this instance has been disposed.
		this.m_bDisposed = true;
	}

	#endregion
}

public class SpreadsheetFormulaException : SpreadsheetException
{
	public SpreadsheetFormulaException()
	{
	}

	public SpreadsheetFormulaException(string message) : base(message)
	{
	}

	public SpreadsheetFormulaException(string message, Exception inner) : base(message, inner)
	{
	}
}

/// <summary>
/// Starts with the Excel 2003 limits and with formula and calculation exceptions turned on.
/// Format-related exceptions and automatic row fitting start off.
/// </summary>
public class SpreadsheetOptions : ISpreadsheetOptions
{
	internal const uint Excel2003MaxRows = 65536;
	internal const uint Excel2007MaxRows = 1048576;
	internal const uint OpenOffice3MaxRows = 65536;
	internal const uint Excel2003MaxColumns = 256;
	internal const uint Excel2007MaxColumns = 16384;
	internal const uint OpenOffice3MaxColumns = 1024;
	internal const uint ExcelMaxStringLength = 32767;
	internal const uint OpenOffice3MaxStringLength = 60000;

	bool m_bThrowExceptionOnBadFormat;
	bool m_bThrowExceptionOnXLSLimits;
	bool m_bAutoFitRowsBeforeSave;
	uint m_nMaxRowCountAllowed = Excel2003MaxRows;
	uint m_nMaxColumnCountAllowed = Excel2003MaxColumns;
	uint m_nMaxStrLengthAllowed = ExcelMaxStringLength;
	bool m_bThrowExceptionOnUnsupportedFormula = true;
	bool m_bThrowExceptionOnCalculateError = true;

	public bool ThrowExceptionsOnFormatIncompatibilities
	{
		get { return m_bThrowExceptionOnBadFormat; }
		set { m_bThrowExceptionOnBadFormat = value; }
	}
	public bool ThrowExceptionsOnFormatLimits
	{
		get { return m_bThrowExceptionOnXLSLimits; }
		set { m_bThrowExceptionOnXLSLimits = value; }
	}
	public bool ThrowExceptionOnUnsupportedFormula
	{
		get { return m_bThrowExceptionOnUnsupportedFormula; }
		set { m_bThrowExceptionOnUnsupportedFormula = value; }
	}
	public bool ThrowExceptionOnCalculateError
	{
		get { return m_bThrowExceptionOnCalculateError; }
		set { m_bThrowExceptionOnCalculateError = value; }
	}

	/// <summary>
	/// The three limits have no setters; they change only together, through the Set...Limits
	/// methods.
	/// </summary>
	public uint MaxRowCountAllowed
	{
		get { return m_nMaxRowCountAllowed; }
	}
	public uint MaxColumnCountAllowed
	{
		get { return m_nMaxColumnCountAllowed; }
	}
	public uint MaxStringLengthAllowedPerCell
	{
		get { return m_nMaxStrLengthAllowed; }
	}
	public void SetExcel2003Limits()
	{
		// Restores the values the field initializers set.
		m_nMaxRowCountAllowed = Excel2003MaxRows;
		m_nMaxColumnCountAllowed = Excel2003MaxColumns;
		m_nMaxStrLengthAllowed = ExcelMaxStringLength;
	}
	public void SetExcel2007Limits()
	{
		// Raises the row and column limits but keeps the Excel string length limit.
		m_nMaxRowCountAllowed = Excel2007MaxRows;
		m_nMaxColumnCountAllowed = Excel2007MaxColumns;
		m_nMaxStrLengthAllowed = ExcelMaxStringLength;
	}
	public void SetOpenOffice3Limits()
	{
		// Rows stay at the Excel 2003 count, while columns rise to 1024 and string length to
		// 60000.
		m_nMaxRowCountAllowed = OpenOffice3MaxRows;
		m_nMaxColumnCountAllowed = OpenOffice3MaxColumns;
		m_nMaxStrLengthAllowed = OpenOffice3MaxStringLength;
	}
	public bool AutoFitRowsBeforeSave
	{
		get { return m_bAutoFitRowsBeforeSave; }
		set { m_bAutoFitRowsBeforeSave = value; }
	}
}

public class SpreadsheetProtectionException : SpreadsheetException
{
	public SpreadsheetProtectionException()
	{
	}

	public SpreadsheetProtectionException(string message) : base(message)
	{
	}

	public SpreadsheetProtectionException(string message, Exception inner) : base(message, inner)
	{
	}
}

/// <summary>
/// Derives from SpreadsheetProtectionException, so handlers for that type also catch it.
/// </summary>
public class SpreadsheetProtectionPasswordRequired : SpreadsheetProtectionException
{
	public SpreadsheetProtectionPasswordRequired()
	{
	}

	public SpreadsheetProtectionPasswordRequired(string message) : base(message)
	{
	}

	public SpreadsheetProtectionPasswordRequired(string message, Exception inner) : base(message, inner)
	{
	}
}

/// <summary>
/// Derives directly from SpreadsheetException rather than from SpreadsheetProtectionException, so a
/// protection handler does not catch it.
/// </summary>
public class SpreadsheetProtectionXLSSheetLimitationsException : SpreadsheetException
{
	public SpreadsheetProtectionXLSSheetLimitationsException()
	{
	}

	public SpreadsheetProtectionXLSSheetLimitationsException(string message) : base(message)
	{
	}

	public SpreadsheetProtectionXLSSheetLimitationsException(string message, Exception inner) : base(message, inner)
	{
	}
}

public class SpreadsheetReferenceException : SpreadsheetFormulaException
{
	/// <summary>
	/// Derives from SpreadsheetFormulaException. The parameterless form supplies
	/// ErrorMessages.IllegalReference as its message.
	/// </summary>
	public SpreadsheetReferenceException() : base(ErrorMessages.IllegalReference)
	{
	}

	public SpreadsheetReferenceException(string message) : base(message)
	{
	}

	public SpreadsheetReferenceException(string message, Exception inner) : base(message, inner)
	{
	}
}
}
namespace Bytescout.Spreadsheet.Structures
{
/// <summary>
/// A rectangle of cells given by inclusive first and last row and column. The properties are plain
/// fields with no checks, so nothing enforces first &lt;= last.
/// </summary>
public class CellsRange : ICellsRange
{
	private int m_nFirstRow;
	private int m_nLastRow;
	private int m_nFirstColumn;
	private int m_nLastColumn;

	/// <summary>Constructor.</summary>
	/// <param name="firstRow">Index of the first row.</param>
	/// <param name="lastRow">Index of the last row.</param>
	/// <param name="firstColumn">Index of the first column.</param>
	/// <param name="lastColumn">Index of the last column.</param>
	public CellsRange(int firstRow, int lastRow, int firstColumn, int lastColumn)
	{
		// Stored as given, with no validation or reordering.
		FirstRow = firstRow;
		LastRow = lastRow;
		FirstColumn = firstColumn;
		LastColumn = lastColumn;
	}

	/// <summary>Constructor.</summary>
	/// <param name="A1Ref">Sell's range to create new instance of CellsRange.</param>
	/// <exception cref="SpreadsheetReferenceException">
	/// A1Ref is an illegal sell's range.
	/// </exception>
	public CellsRange(string A1Ref)
	{
		// Upper-casing lets lowercase letters parse the same way, so b3 is read like B3.
		string reference = A1Ref.ToUpper();
		bool columnsDefined = false;
		bool rowsDefined = false;
		StringBuilder r = new StringBuilder();
		StringBuilder c = new StringBuilder();
		// A value of -1 marks a bound that the text did not supply.
		FirstRow = -1; LastRow = -1;
		FirstColumn = -1; LastColumn = -1;
		// Parser states: 0 at the start of a part, 2 after a letter, 6 after a digit. Since state
		// 6 accepts only digits, a text like 3A is rejected.
		int state = 0;

		for(int i = 0; i < reference.Length; i++)
		{
			// A colon closes the first part. Its digits minus one become FirstRow and its letters
			// become FirstColumn. A missing row number sets rowsDefined, and missing letters set
			// columnsDefined. For B3:D5, FirstRow is 2 at this point.
			if(reference[i] == ':')
			{
				if(r.Length > 0)
					FirstRow = int.Parse(r.ToString()) - 1;
				else
					rowsDefined = true;

				if(c.Length > 0)
					FirstColumn = CellConversionHelper.FromColumnName(c.ToString());
				else
					columnsDefined = true;

				r.Remove(0, r.Length);
				c.Remove(0, c.Length);
				state = 0;
				// Steps past the colon so the switch below reads the first character of the second
				// part.
				i++;
			}
			switch(state)
			{
				case 0:
					{
						// Codes 65 to 90 are the ASCII letters A to Z.
						if(reference[i] > 64 && reference[i] < 91)
						{
							c.Append(reference[i]);
							state = 2;
						}
						else if(Char.IsDigit(reference, i))
						{
							r.Append(reference[i]);
							state = 6;
						}
						else
							throw new SpreadsheetReferenceException(ErrorMessages.IllegalReference + Environment.NewLine + A1Ref + Environment.NewLine + "is an illegal reference");
						break;
					}

				case 2:
					{
						if(reference[i] > 64 && reference[i] < 91)
						{
							c.Append(reference[i]);
							state = 2;
						}
						else if(Char.IsDigit(reference, i))
						{

							r.Append(reference[i]);
							state = 6;
						}
						else
							throw new SpreadsheetReferenceException(ErrorMessages.IllegalReference + Environment.NewLine + A1Ref + Environment.NewLine + "is an illegal reference");
						break;
					}
				case 6:
					{
						if(Char.IsDigit(reference, i))
							r.Append(reference[i]);
						else
							throw new SpreadsheetReferenceException(ErrorMessages.IllegalReference + Environment.NewLine + A1Ref + Environment.NewLine + "is an illegal reference");
						break;

					}
			}
		}

		// Digits left at the end give the last row. If there was no colon they also give the first
		// row, so C7 yields FirstRow and LastRow of 6.
		if(r.Length > 0)
		{
			// A row number after a letters-only first part, as in A:3, is rejected.
			if(rowsDefined)
				throw new SpreadsheetReferenceException(ErrorMessages.IllegalReference + Environment.NewLine + A1Ref + Environment.NewLine + "is an illegal reference");

			LastRow = int.Parse(r.ToString()) - 1;
			if(FirstRow == -1)
				FirstRow = LastRow;

			// For a rows-only range such as 1:3, LastColumn becomes 0x4000 (the
			// Excel2007MaxColumns value) and FirstColumn stays -1.
			if(columnsDefined)
				LastColumn = 0x4000;
		}

		if(c.Length > 0)
		{
			// Letters after a digits-only first part, as in 1:C, are rejected.
			if(columnsDefined)
				throw new SpreadsheetReferenceException(ErrorMessages.IllegalReference + Environment.NewLine + A1Ref + Environment.NewLine + "is an illegal reference");

			LastColumn = CellConversionHelper.FromColumnName(c.ToString());

			if(FirstColumn == -1)
				FirstColumn = LastColumn;

			// For a columns-only range such as A:C, LastRow becomes 0x100000 (the Excel2007MaxRows
			// value) and FirstRow stays -1.
			if(rowsDefined)
				LastRow = 0x100000;
		}
	}

	internal CellsRange(byte[] buff, int offset)
	{
		// Reads four 16-bit values in the order ToBinaryWide writes them, taken as they are,
		// without the minus one applied to A1 text.
		FirstRow = BitConverter.ToUInt16(buff, offset);
		LastRow = BitConverter.ToUInt16(buff, offset + 2);
		FirstColumn = BitConverter.ToUInt16(buff, offset + 4);
		LastColumn = BitConverter.ToUInt16(buff, offset + 6);
	}

	/// <summary>Index of the first row.</summary>
	public int FirstRow
	{
		get
		{
			return m_nFirstRow;
		}
		set
		{
			m_nFirstRow = value;
		}
	}

	/// <summary>Index of the last row.</summary>
	public int LastRow
	{
		get
		{
			return m_nLastRow;
		}
		set
		{
			m_nLastRow = value;
		}
	}

	/// <summary>Index of the first column.</summary>
	public int FirstColumn
	{
		get
		{
			return m_nFirstColumn;
		}
		set
		{
			m_nFirstColumn = value;
		}
	}

	/// <summary>Index of the last column.</summary>
	public int LastColumn
	{
		get
		{
			return m_nLastColumn;
		}
		set
		{
			m_nLastColumn = value;
		}
	}

	/// <summary>Represents CellRange in xls format.</summary>
	/// <returns>CellRange in xls format.</returns>
	internal byte[] ToBinaryWide()
	{
		// Eight-byte form holding first row, last row, first column and last column, each cast to
		// ushort, so only the low 16 bits of each bound are kept.
		byte[] buff = new byte[8];
		byte[] result = buff;
		byte[] rw = BitConverter.GetBytes((ushort)m_nFirstRow);
		rw.CopyTo(result, 0);

		rw = BitConverter.GetBytes((ushort)m_nLastRow);
		rw.CopyTo(result, 2);

		rw = BitConverter.GetBytes((ushort)m_nFirstColumn);
		rw.CopyTo(result, 4);

		rw = BitConverter.GetBytes((ushort)m_nLastColumn);
		rw.CopyTo(result, 6);
		return result;
	}

	internal byte[] ToBinaryCompact()
	{
		// Six-byte form: rows take two bytes each and columns one byte each, so column bounds
		// above 255 keep only their low byte.
		byte[] buff = new byte[6];
		byte[] result = buff;
		byte[] rw = BitConverter.GetBytes((ushort)m_nFirstRow);
		rw.CopyTo(result, 0);

		rw = BitConverter.GetBytes((ushort)m_nLastRow);
		rw.CopyTo(result, 2);

		result[4] = (byte)m_nFirstColumn;

		result[5] = (byte)m_nLastColumn;
		return result;
	}

	#region Equals / <operator> / GetHashCode

	/// <summary>Translates object to CellsRange and invokes == (CellsRange, CellsRange).</summary>
	/// <param name="left">Left range.</param>
	/// <param name="right">Right range.</param>
	/// <returns>true if ranges are equals.</returns>
	public static bool operator ==(CellsRange left, CellsRange right)
	{
		// Same null handling as the font operator, followed by a comparison of all four bounds.
		if(object.ReferenceEquals(left, right))
			return true;
		if(object.ReferenceEquals(left, null))
			return false;
		if(object.ReferenceEquals(right, null))
			return false;
		if(left.FirstRow != right.FirstRow)
			return false;
		if(left.LastRow != right.LastRow)
			return false;
		if(left.FirstColumn != right.FirstColumn)
			return false;
		if(left.LastColumn != right.LastColumn)
			return false;
		return true;
	}

	/// <summary>Inverted operator == (CellsRange, CellsRange).</summary>
	/// <param name="left">Left range.</param>
	/// <param name="right">Right range.</param>
	/// <returns>true if ranges are not equals.</returns>
	public static bool operator !=(CellsRange left, CellsRange right)
	{
		return !(left == right);
	}

	/// <summary>Determines whether the specified Object is equal to the current Object.</summary>
	/// <param name="obj">The Object to compare with the current Object.</param>
	/// <returns>
	/// true if the specified Object is equal to the current Object; otherwise, false.
	/// </returns>
	public override bool Equals(object obj)
	{
		if(obj == null)
			return false;
		if(obj is CellsRange)
			return this == (CellsRange)obj;
		return false;
	}

	/// <summary>Returns a hash code for the current Object.</summary>
	/// <returns>A hash code for the current Object.</returns>
	public override int GetHashCode()
	{
		// Uses the same four fields as ==, so ranges that compare equal always hash alike.
		return
			(FirstRow)
			^ (LastRow)
			^ (FirstColumn)
			^ (LastColumn);
	}

	#endregion

	/// <summary>Returns a A1 reference based strig represents the range.</summary>
	/// <returns>Spreadsheet format reference based cell's range.</returns>
	public override string ToString()
	{
		// Always writes both corners, so a single cell at C7 gives C7:C7; ToCellReference drops
		// the second corner in that case.
		StringBuilder sb = new StringBuilder();
		sb.Append(CellConversionHelper.ToColumnName(FirstColumn)).Append((FirstRow + 1).ToString());
		sb.Append(":").Append(CellConversionHelper.ToColumnName(LastColumn)).Append((LastRow + 1).ToString());
		return sb.ToString();
	}

	internal string ToA1String()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(CellConversionHelper.ToColumnName(FirstColumn)).Append((FirstRow + 1).ToString());
		// A single cell is written without a colon or second corner.
		if(FirstColumn != LastColumn || FirstRow != LastRow)
		{
			sb.Append(":");

			// When columns run from 0 to 255, the end column is written as fixed text. Likewise,
			// when rows run from 0 to 65535, the end row is written as fixed text instead of being
			// computed from LastRow.
			if(FirstColumn == 0 && LastColumn == 255)
				sb.Append("IA");
			else
				sb.Append(CellConversionHelper.ToColumnName(LastColumn));

			if(FirstRow == 0 && LastRow == 65535)
				sb.Append("65536");
			else
				sb.Append((LastRow + 1).ToString());
		}
		return sb.ToString();
	}

	internal string ToCellReference()
	{
		// Falls back to ToString whenever the range covers more than one row or more than one
		// column.
		if(FirstRow != LastRow)
			return ToString();
		if(FirstColumn != LastColumn)
			return ToString();

		StringBuilder sb = new StringBuilder();
		sb.Append(CellConversionHelper.ToColumnName(FirstColumn));
		sb.Append((FirstRow + 1).ToString());
		return sb.ToString();
	}

}
}
