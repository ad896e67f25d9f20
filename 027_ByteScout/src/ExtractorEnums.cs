/// <summary>
/// Declares int-backed enums for image formats, page layout, rotation, text classes, table roles
/// and parse states. Every one starts at 0, so default(T) and zeroed fields read as the first
/// member, for example ImageFormat2.Unknown or ParseStatus.Pending.
/// </summary>
internal enum ImageFormat2
{
	Unknown = 0,
	Png = 1,
	Jpeg = 2,
	Bmp = 3,
	Tiff = 4
}

internal enum PageOrientation
{
	Portrait = 0,
	Landscape = 1
}

/// <summary>
/// Each Low name shares its value with the plain name, so Enum.Parse of either gives the same value
/// and ToString may return either name. A switch also cannot list both names as cases.
/// </summary>
internal enum ColorDepth
{
	Depth1Low = 0,
	Depth1 = 0,
	Depth2Low = 1,
	Depth2 = 1,
	Depth4Low = 2,
	Depth4 = 2,
	Depth8Low = 3,
	Depth8 = 3,
	Depth16Low = 4,
	Depth16 = 4,
	Depth24Low = 5,
	Depth24 = 5,
	Depth32Low = 6,
	Depth32 = 6,
	Depth48Low = 7,
	Depth48 = 7
}

/// <summary>
/// Values are ordinals, not degrees: (int)Degrees270 is 3, Degrees360 (4) is a different value from
/// Degrees0, and DegreesAuto is 5.
/// </summary>
internal enum RotationAngle
{
	Degrees0 = 0,
	Degrees90 = 1,
	Degrees180 = 2,
	Degrees270 = 3,
	Degrees360 = 4,
	DegreesAuto = 5
}

internal enum TextAlignment
{
	Left = 0,
	Center = 1,
	Right = 2,
	Justified = 3
}

internal enum LineBreakMode
{
	Wrap = 0,
	Truncate = 1
}

internal enum ReadingOrder
{
	LeftToRight = 0,
	RightToLeft = 1
}

internal enum ColumnKind
{
	Single = 0,
	Double = 1,
	Mixed = 2
}

internal enum VisibilityState
{
	Visible = 0,
	Hidden = 1
}

internal enum SelectionMode
{
	Single = 0,
	Multiple = 1
}

internal enum DirectionKind
{
	Horizontal = 0,
	Vertical = 1
}

internal enum CharacterClass
{
	Letter = 0,
	Digit = 1,
	Space = 2,
	Punctuation = 3,
	Symbol = 4,
	Currency = 5,
	Bracket = 6,
	Quote = 7,
	Hyphen = 8,
	Other = 9
}

internal enum BoundaryKind
{
	Start = 0,
	End = 1
}

internal enum TableRole
{
	Header = 0,
	Body = 1,
	Footer = 2,
	Caption = 3
}

internal enum ScaleKind
{
	Fit = 0,
	Fill = 1,
	Stretch = 2,
	Actual = 3
}

internal enum SearchScope
{
	CurrentPage = 0,
	AllPages = 1
}

internal enum CaptionPosition
{
	Top = 0,
	Bottom = 1,
	Left = 2,
	Right = 3
}

internal enum AlignmentMode
{
	Left = 0,
	Center = 1,
	Justify = 2
}

internal enum ParseStatus
{
	Pending = 0,
	Succeeded = 1,
	Partial = 2,
	Failed = 3
}
