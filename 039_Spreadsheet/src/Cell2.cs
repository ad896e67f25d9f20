/*
 * Holds a cell's text, name, parent link and style parts (alignment, borders, font, fill, number
 * format, comment), and maps them onto the spreadsheet library's style types. Each style class
 * takes raw string attribute values in its constructor, parses only the non-empty ones, and leaves
 * defaults in place for the rest. Conversion methods then turn the parsed local enums into the
 * library's AlignmentHorizontal, AlignmentVertical, LineStyle and PatternStyle values, or into a
 * System.Drawing.Font. Any value that fails to parse throws out of the constructor, so a caller
 * gets either a fully built style object or none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Plain data holder for one cell; every field starts null and no setter checks its value, so
/// consumers must handle null Alignment, Borders, Font, Fill and strings.
/// </summary>
internal class Cell2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string text;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string name;
	
	/// <summary>
	/// Another Cell2 instance; nothing here walks or checks this link, so a cycle is possible if a
	/// caller creates one.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Cell2 parent;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CellAlignment alignment;
	
	/// <summary>
	/// One entry per border; nothing stops two entries with the same Position.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<CellBorder> borders;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CellFont font;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CellFill fill;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string numberFormat;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string comment;
	
	public string Text
	{
		get { return this.text; }
		set { this.text = value; }
	}
	
	public string Name
	{
		get { return this.name; }
		set { this.name = value; }
	}
	
	public Cell2 Parent
	{
		get { return this.parent; }
		set { this.parent = value; }
	}
	
	public CellAlignment Alignment
	{
		get { return this.alignment; }
		set { this.alignment = value; }
	}
	
	public List<CellBorder> Borders
	{
		get { return this.borders; }
		set { this.borders = value; }
	}
	
	public CellFont Font
	{
		get { return this.font; }
		set { this.font = value; }
	}
	
	public CellFill Fill
	{
		get { return this.fill; }
		set { this.fill = value; }
	}
	
	public string NumberFormat
	{
		get { return this.numberFormat; }
		set { this.numberFormat = value; }
	}
	
	public string Comment
	{
		get { return this.comment; }
		set { this.comment = value; }
	}
}



/// <summary>
/// Alignment settings parsed from strings; unset vertical and horizontal stay at their first enum
/// members, Top and Left, because enum fields default to zero.
/// </summary>
internal class CellAlignment
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private VerticalAlignments vertical;
	
	public VerticalAlignments Vertical
	{
		get { return this.vertical; }
		set { this.vertical = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HorizontalAlignments horizontal;
	
	public HorizontalAlignments Horizontal
	{
		get { return this.horizontal; }
		set { this.horizontal = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int indentLevel;
	
	public int IndentLevel
	{
		get { return this.indentLevel; }
		set { this.indentLevel = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool wrapText;
	
	public bool WrapText
	{
		get { return this.wrapText; }
		set { this.wrapText = value; }
	}
	internal enum VerticalAlignments
	{
		Top,
		
		Center,
		
		Bottom,
		
		Justify,
		
		Distributed
	}

	
	internal enum HorizontalAlignments
	{
		Left,
		
		Center,
		
		Right,
		
		Fill,
		
		Justify,
		
		CenterAcrossSelection,
		
		Distributed
	}
	
	/// <summary>
	/// Empty or null strings leave the matching property at its default rather than failing.
	/// </summary>
	public CellAlignment(string vertical, string horizontal, string indentLevel, string wrapText)
	{
		// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name, but
		// it also accepts numeric strings, so "9" is stored as an undefined value.
		if(!string.IsNullOrEmpty(vertical)) this.Vertical = (VerticalAlignments) Enum.Parse(typeof(VerticalAlignments),
			vertical);
		if(!string.IsNullOrEmpty(horizontal)) this.Horizontal = (HorizontalAlignments) Enum.Parse(typeof(HorizontalAlignments),
			horizontal);
		// Unlike the border width, this int.Parse uses the current culture and throws
		// FormatException on non-numeric text.
		if(!string.IsNullOrEmpty(indentLevel)) this.IndentLevel = int.Parse(indentLevel);
		if(!string.IsNullOrEmpty(wrapText)) this.WrapText = WorkbookXmlReader.ParseFlag(wrapText);
	}
	
	/// <summary>
	/// Maps each local member one-to-one to the library's names; Center becomes Centered and
	/// CenterAcrossSelection becomes CenteredSelect.
	/// </summary>
	public AlignmentHorizontal ToSpreadsheetHorizontal()
	{
		switch(this.Horizontal)
		{
			case HorizontalAlignments.Left:
			
				return AlignmentHorizontal.Left;
			
			case HorizontalAlignments.Center:
			
				return AlignmentHorizontal.Centered;
			
			case HorizontalAlignments.Right:
			
				return AlignmentHorizontal.Right;
			
			case HorizontalAlignments.Fill:
			
				return AlignmentHorizontal.Filled;
			
			case HorizontalAlignments.Justify:
			
				return AlignmentHorizontal.Justified;
			
			case HorizontalAlignments.CenterAcrossSelection:
			
				return AlignmentHorizontal.CenteredSelect;
			
			case HorizontalAlignments.Distributed:
			
				return AlignmentHorizontal.Distributed;
		}
		
		// Reached only when Horizontal holds a value with no named member, for example one parsed
		// from a numeric string such as "9".
		throw new ArgumentOutOfRangeException();
	}
	
	public AlignmentVertical ToSpreadsheetVertical()
	{
		switch(this.Vertical)
		{
			case VerticalAlignments.Top:
			
				return AlignmentVertical.Top;
			
			case VerticalAlignments.Center:
			
				return AlignmentVertical.Centered;
			
			case VerticalAlignments.Bottom:
			
				return AlignmentVertical.Bottom;
			
			case VerticalAlignments.Justify:
			
				return AlignmentVertical.Justified;
			
			case VerticalAlignments.Distributed:
			
				return AlignmentVertical.Distributed;
		}
		
		// As above, reached only for an undefined numeric Vertical value.
		throw new ArgumentOutOfRangeException();
	}
}


/// <summary>
/// One border edge, holding its position, line style, width and colour as parsed from strings.
/// </summary>
internal class CellBorder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderPositions position;
	
	public BorderPositions Position
	{
		get { return this.position; }
		set { this.position = value; }
	}
	
	/// <summary>
	/// Defaults to None, so a border built without a style maps to LineStyle.None.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderLineStyles style = BorderLineStyles.None;
	
	public BorderLineStyles Style
	{
		get { return this.style; }
		set { this.style = value; }
	}
	internal enum BorderPositions
	{
		Left,
		
		Top,
		
		Right,
		
		Bottom,
		
		DiagonalLeft,
		
		DiagonalRight
	}
	
	internal enum BorderLineStyles
	{
		None,
		
		Continuous,
		
		Dot,
		
		Dash,
		
		DashDot,
		
		DashDotDot,
		
		Double,
		
		SlantDashDot
	}
	
	/// <summary>
	/// Default width of 1 makes a style-only Continuous border map to Thin.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int width = 1;
	
	public int Width
	{
		get { return this.width; }
		set { this.width = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color borderColor = Color.Black;
	
	public Color BorderColor
	{
		get { return this.borderColor; }
		set { this.borderColor = value; }
	}
	
	/// <summary>
	/// Each argument is applied only when non-empty; Width uses the invariant culture, so it does
	/// not depend on the machine's locale.
	/// </summary>
	public CellBorder(string position, string style, string width, string borderColor)
	{
		if(!string.IsNullOrEmpty(position)) this.Position = (BorderPositions) Enum.Parse(typeof(BorderPositions), position);
		if(!string.IsNullOrEmpty(style)) this.Style = (BorderLineStyles) Enum.Parse(typeof(BorderLineStyles), style);
		if(!string.IsNullOrEmpty(width)) this.Width = int.Parse(width, System.Globalization.CultureInfo.InvariantCulture);
		// ColorTranslator.FromHtml accepts "#RRGGBB"-style values and known colour names, and
		// throws on text it cannot read.
		if(!string.IsNullOrEmpty(borderColor)) this.BorderColor = ColorTranslator.FromHtml(borderColor);
	}
	
	/// <summary>
	/// Combines Style with Width to pick a LineStyle. For example, Continuous with width 1 gives
	/// Thin, with width 2 gives Medium, and with 3, 0 or a negative width gives Thick.
	/// </summary>
	public LineStyle ToSpreadsheetLineStyle()
	{
		switch(this.Style)
		{
			case BorderLineStyles.Continuous:
			
				if(this.Width == 1) return LineStyle.Thin;
				if(this.Width == 2) return LineStyle.Medium;
				return LineStyle.Thick;
			
			case BorderLineStyles.Dot:
			
				return LineStyle.Dotted;
			
			case BorderLineStyles.Dash:
			
				// Any width other than exactly 1 picks the medium variant, so Dash with width 3
				// gives MediumDashed and with width 1 gives Dashed.
				if(this.Width != 1) return LineStyle.MediumDashed;
				return LineStyle.Dashed;
			
			case BorderLineStyles.DashDot:
			
				if(this.Width != 1) return LineStyle.MediumDashDotted;
				return LineStyle.ThinDashDotted;
			
			case BorderLineStyles.DashDotDot:
			
				if(this.Width != 1) return LineStyle.MediumDashDotDotted;
				return LineStyle.ThinDashDotDoted;
			
			case BorderLineStyles.Double:
			
				return LineStyle.Double;
			
			case BorderLineStyles.SlantDashDot:
			
				return LineStyle.SlantedMediumDashDotted;
			
			case BorderLineStyles.None:
			
				return LineStyle.None;
		}
		
		// Covers Style values outside the named members, such as one parsed from a numeric string.
		return LineStyle.None;
	}
}


/// <summary>
/// Font settings parsed from strings, used to build a System.Drawing.Font.
/// </summary>
internal class CellFont
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string fontName;
	
	public string FontName
	{
		get { return this.fontName; }
		set { this.fontName = value; }
	}
	
	/// <summary>
	/// Passed straight through as the gdiCharSet argument in CreateFont when no charset string is
	/// given.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte charSet = 1;
	
	public byte CharSet
	{
		get { return this.charSet; }
		set { this.charSet = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string fontFamily;
	
	public string FontFamily
	{
		get { return this.fontFamily; }
		set { this.fontFamily = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float fontSize;
	
	public float FontSize
	{
		get { return this.fontSize; }
		set { this.fontSize = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color fontColor = Color.Black;
	
	public Color FontColor
	{
		get { return this.fontColor; }
		set { this.fontColor = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool bold;
	
	public bool Bold
	{
		get { return this.bold; }
		set { this.bold = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool italic;
	
	public bool Italic
	{
		get { return this.italic; }
		set { this.italic = value; }
	}
	internal enum Underlines
	{
		None,
		
		Single,
		
		Double
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Underlines underline = Underlines.None;
	
	public Underlines Underline
	{
		get { return this.underline; }
		set { this.underline = value; }
	}
	
	/// <summary>
	/// Only non-empty arguments overwrite the defaults. FontName and FontFamily stay null and
	/// FontSize stays 0 when not supplied.
	/// </summary>
	public CellFont(string fontName, string charSet, string fontFamily, string fontSize, string fontColor, string bold, string italic, string underline)
	{
		if(!string.IsNullOrEmpty(fontName)) this.FontName = fontName;
		if(!string.IsNullOrEmpty(charSet)) this.CharSet = byte.Parse(charSet);
		if(!string.IsNullOrEmpty(fontFamily)) this.FontFamily = fontFamily;
		// Parsed with the invariant culture, so "10.5" reads as 10.5 whatever the current locale.
		if(!string.IsNullOrEmpty(fontSize)) this.FontSize = float.Parse(fontSize, System.Globalization.CultureInfo.InvariantCulture);
		if(!string.IsNullOrEmpty(fontColor)) this.FontColor = ColorTranslator.FromHtml(fontColor);
		if(!string.IsNullOrEmpty(bold)) this.Bold = WorkbookXmlReader.ParseFlag(bold);
		if(!string.IsNullOrEmpty(italic)) this.Italic = WorkbookXmlReader.ParseFlag(italic);
		if(!string.IsNullOrEmpty(underline)) this.Underline = (Underlines) Enum.Parse(typeof(Underlines),
			underline);
	}
	
	/// <summary>
	/// Builds the FontStyle by OR-ing flags. For example, Bold and Italic with Single underline
	/// give Bold|Italic|Underline. The Font is created in points with CharSet; System.Drawing.Font
	/// needs a positive size, so FontSize must have been set.
	/// </summary>
	public Font CreateFont()
	{
		var style = FontStyle.Regular;
		if(this.Bold) style |= FontStyle.Bold;
		if(this.Italic) style |= FontStyle.Italic;
		// Only Single adds the Underline flag; Double leaves the style without underline because
		// FontStyle has no double-underline flag.
		if(this.Underline == Underlines.Single) style |= FontStyle.Underline;
		return new Font(this.FontName, this.FontSize, style, GraphicsUnit.Point, this.CharSet);
	}
}


/// <summary>
/// Fill colours and pattern parsed from strings; both colours start as Color.Transparent and the
/// pattern as None.
/// </summary>
internal class CellFill
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color foregroundColor = Color.Transparent;
	
	public Color ForegroundColor
	{
		get { return this.foregroundColor; }
		set { this.foregroundColor = value; }
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color backgroundColor = Color.Transparent;
	
	public Color BackgroundColor
	{
		get { return this.backgroundColor; }
		set { this.backgroundColor = value; }
	}
	internal enum Patterns
	{
		None,
		
		Solid,
		
		Gray75,
		
		Gray50,
		
		Gray25,
		
		Gray125,
		
		Gray0625,
		
		HorzStripe,
		
		VertStripe,
		
		ReverseDiagStripe,
		
		DiagStripe,
		
		DiagCross,
		
		ThickDiagCross,
		
		ThinHorzStripe,
		
		ThinVertStripe,
		
		ThinReverseDiagStripe,
		
		ThinDiagStripe,
		
		ThinHorzCross,
		
		ThinDiagCross
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Patterns pattern = Patterns.None;
	
	public Patterns Pattern
	{
		get { return this.pattern; }
		set { this.pattern = value; }
	}
	
	/// <summary>
	/// Each colour goes through ColorTranslator.FromHtml only when its string is non-empty, and the
	/// pattern uses case-sensitive Enum.Parse.
	/// </summary>
	public CellFill(string foregroundColor, string backgroundColor, string pattern)
	{
		if(!string.IsNullOrEmpty(foregroundColor)) this.ForegroundColor = ColorTranslator.FromHtml(foregroundColor);
		if(!string.IsNullOrEmpty(backgroundColor)) this.BackgroundColor = ColorTranslator.FromHtml(backgroundColor);
		if(!string.IsNullOrEmpty(pattern)) this.Pattern = (Patterns) Enum.Parse(typeof(Patterns), pattern);
	}
	
	/// <summary>
	/// Translates the local pattern name to the library's PatternStyle. Some are renamed, such as
	/// Gray125 to Gray16 and Gray0625 to Gray8, and the stripe names map to Light* or plain
	/// direction names.
	/// </summary>
	public PatternStyle ToSpreadsheetPattern()
	{
		switch(this.Pattern)
		{
			case Patterns.Solid:
			
				return PatternStyle.Solid;
			
			case Patterns.Gray75:
			
				return PatternStyle.Gray75;
			
			case Patterns.Gray50:
			
				return PatternStyle.Gray50;
			
			case Patterns.Gray25:
			
				return PatternStyle.Gray25;
			
			// Gray125 maps to Gray16 and, below, Gray0625 to Gray8.
			case Patterns.Gray125:
			
				return PatternStyle.Gray16;
			
			case Patterns.Gray0625:
			
				return PatternStyle.Gray8;
			
			case Patterns.HorzStripe:
			
				return PatternStyle.LightHorizontal;
			
			case Patterns.VertStripe:
			
				return PatternStyle.LightVertical;
			
			case Patterns.ReverseDiagStripe:
			
				return PatternStyle.LightUp;
			
			case Patterns.DiagStripe:
			
				return PatternStyle.LightDown;
			
			case Patterns.DiagCross:
			
				return PatternStyle.Checker;
			
			case Patterns.ThickDiagCross:
			
				return PatternStyle.CrissCross;
			
			case Patterns.ThinHorzStripe:
			
				return PatternStyle.Horizontal;
			
			case Patterns.ThinVertStripe:
			
				return PatternStyle.Vertical;
			
			case Patterns.ThinReverseDiagStripe:
			
				return PatternStyle.Up;
			
			case Patterns.ThinDiagStripe:
			
				return PatternStyle.Down;
			
			// ThickDiagCross, ThinHorzCross and ThinDiagCross all map to the same CrissCross
			// value.
			case Patterns.ThinHorzCross:
			
				return PatternStyle.CrissCross;
			
			case Patterns.ThinDiagCross:
			
				return PatternStyle.CrissCross;
			// Handles None and any undefined numeric pattern, both giving PatternStyle.None.
			default:
				return PatternStyle.None;
		}
	}
}
