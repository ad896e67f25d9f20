/*
 * Declares the public option enums of Bytescout.PDF. These are closed sets of choices for borders,
 * annotations, encryption, page layout and display, alignment, media, form submission and
 * watermarks. Every member has an explicit number, so integer casts and stored values depend on
 * those numbers rather than on declaration order. Enums with similar member names do not always
 * use the same numbers.
 */
namespace Bytescout.PDF
{
	public enum BorderEffect
	{
		None = 0,
		Cloudy = 1,
	}

	public enum BorderStyle
	{
		Solid = 0,
		Dashed = 1,
		Beveled = 2,
		Inset = 3,
		Underline = 4,
	}

	public enum CaretSymbol
	{
		Paragraph = 0,
		None = 1,
	}

	public enum Compression
	{
		None = 0,
		Flate = 1,
	}

	public enum Direction
	{
		LeftToRight = 0,
		RightToLeft = 1,
	}

	public enum EncryptionAlgorithm
	{
		None = 0,
		RC4_40bit = 1,
		RC4_128bit = 2,
		AES_128bit = 3,
		AES_256bit = 4,
	}

	public enum FileAttachmentAnnotationIcon
	{
		PushPin = 0,
		Graph = 1,
		Paperclip = 2,
		Tag = 3,
	}

	public enum FillMode
	{
		Winding = 0,
		Alternate = 1,
	}

	/// <summary>
	/// The values do not line up with PageMode: OptionalContent is 3 here but 4 there, and in
	/// PageMode the value 3 is FullScreen.
	/// </summary>
	public enum FullScreenPageMode
	{
		None = 0,
		Outlines = 1,
		Thumbnail = 2,
		OptionalContent = 3,
	}

	/// <summary>
	/// Justify is 2 here, but TextAlign uses 2 for Right. Casting a HorizontalAlign to TextAlign
	/// therefore turns Justify into Right and Right into an unnamed 3.
	/// </summary>
	public enum HorizontalAlign
	{
		Left = 0,
		Center = 1,
		Justify = 2,
		Right = 3,
	}

	public enum ImageCompression
	{
		None = 0,
		Flate = 1,
		DCT = 2,
	}

	public enum LineCapStyle
	{
		Butt = 0,
		Round = 1,
		ProjectingSquare = 2,
	}

	public enum LineCaptionType
	{
		Inline = 0,
		Top = 1,
	}

	public enum LineJoinStyle
	{
		Miter = 0,
		Round = 1,
		Bevel = 2,
	}

	public enum LinkAnnotationHighlightingMode
	{
		None = 0,
		Invert = 1,
		Outline = 2,
		Push = 3,
	}

	public enum MovieOperation
	{
		Play = 0,
		Stop = 1,
		Pause = 2,
		Resume = 3,
	}

	public enum MoviePlayMode
	{
		Once = 0,
		Open = 1,
		Repeat = 2,
		Palindrome = 3,
	}

	public enum NamedActions
	{
		NextPage = 0,
		PreviousPage = 1,
		FirstPage = 2,
		LastPage = 3,
	}

	public enum OptionalContentGroupItemType
	{
		Label = 0,
		Layer = 1,
		Group = 2,
	}

	public enum OptionalContentState
	{
		On = 0,
		Off = 1,
		Unchanged = 2,
	}

	public enum PageLayout
	{
		SinglePage = 0,
		OneColumn = 1,
		TwoColumnLeft = 2,
		TwoColumnRight = 3,
		TwoPageLeft = 4,
		TwoPageRight = 5,
	}

	public enum PageMode
	{
		None = 0,
		Outlines = 1,
		Thumbnail = 2,
		FullScreen = 3,
		OptionalContent = 4,
		Attachment = 5,
	}

	public enum PageNumberingStyle
	{
		DecimalArabic = 0,
		UppercaseRoman = 1,
		LowercaseRoman = 2,
		UppercaseLetters = 3,
		LowercaseLetters = 4,
		/// <summary>
		/// None comes last at 5, so default(PageNumberingStyle) is DecimalArabic, not None.
		/// </summary>
		None = 5,
	}

	public enum PaperOrientation
	{
		Portrait = 0,
		Landscape = 1,
	}

	public enum PrintQuality
	{
		HightResolution = 0,
		LowResolution = 1,
	}

	/// <summary>
	/// Shares the values 0 to 3 with LinkAnnotationHighlightingMode and adds Toggle at 4.
	/// </summary>
	public enum PushButtonHighlightingMode
	{
		None = 0,
		Invert = 1,
		Outline = 2,
		Push = 3,
		Toggle = 4,
	}

	public enum RenderingIntentType
	{
		RelativeColorimetric = 0,
		AbsoluteColorimetric = 1,
		Saturation = 2,
		Perceptual = 3,
	}

	/// <summary>
	/// Numbered from 1 rather than by degrees: Rotate90 is 2, and default(RotationAngle), which is
	/// 0, has no name.
	/// </summary>
	public enum RotationAngle
	{
		Rotate0 = 1,
		Rotate90 = 2,
		Rotate180 = 3,
		Rotate270 = 4,
	}

	public enum SoundAnnotationIcon
	{
		Speaker = 0,
		Mic = 1,
		Ear = 2,
	}

	public enum SoundEncoding
	{
		Raw = 0,
		Signed = 1,
		MuLaw = 2,
		ALaw = 3,
	}

	public enum SubmitDataFormat
	{
		HTML = 0,
		FDF = 1,
		XFDF = 2,
		PDF = 3,
	}

	public enum SubmitMethod
	{
		Get = 0,
		Post = 1,
	}

	public enum TableBorderStyle
	{
		Solid = 0,
		Dashed = 1,
	}

	public enum TextAlign
	{
		Left = 0,
		Center = 1,
		Right = 2,
	}

	public enum TextWatermarkLocation
	{
		Custom = 0,
		Top = 1,
		Bottom = 2,
		Center = 3,
		VerticalFromTopToBottom = 4,
		VerticalFromBottomToTop = 5,
		DiagonalFromTopLeftToBottomRight = 6,
		DiagonalFromBottomLeftToTopRight = 7,
		Tiled = 8,
	}

	/// <summary>
	/// Starts at 1, so default(TilingType), which is 0, has no name.
	/// </summary>
	public enum TilingType
	{
		ConstantSpacing = 1,
		NoDistortion = 2,
		ConstantSpacingAndFasterTiling = 3,
	}

	public enum VerticalAlign
	{
		Top = 0,
		Center = 1,
		Bottom = 2,
	}
}
