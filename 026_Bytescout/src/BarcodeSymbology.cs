/*
 * Turns encoded data into a list of filled rectangles and paints them, optionally with a caption
 * above or below, as the shared base for barcode symbologies. Subclasses supply validation, the
 * per-character element pattern and the encoded text. RenderSymbol drives each pass: it rebuilds
 * barRectangles, measures the caption areas, then draws bars, caption background, caption and
 * overlay unless only dimensions are wanted. barRectangles and captionSize are filled by
 * BuildBarRectangles and read by DrawBars and DrawCaption, so the rebuild must come first in every
 * pass.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

/// <summary>
/// Class represents base functionality for all symbologies
/// </summary>
internal abstract class BarcodeSymbology : IDisposable
{
	/// <summary>
	/// Despite the name, this holds the symbol area returned by BuildBarRectangles, or the error
	/// text size when building fails. DrawCaption uses it for alignment and to place a caption that
	/// sits below.
	/// </summary>
	protected Size captionSize;
	/// <summary>
	/// Rectangles are relative to a (0,0) symbol origin; DrawBars shifts them by the drawing point.
	/// </summary>
	protected ArrayList barRectangles = new ArrayList();
	protected TrueSymbologyType symbologyType = TrueSymbologyType.Code39;

	private bool drawCaptionFor2DBarcodes;
	private SizeF measuredSize;
	private CaptionAlignment textAlignment;
	private bool roundDots;
	private string encodedData = "";
	private Font captionFont = new Font(ResourceStrings.akef("", 63538), 12f, FontStyle.Regular, GraphicsUnit.Pixel);
	private CaptionPosition captionLocation = CaptionPosition.Below;
	private bool addChecksum = true;
	private bool addChecksumToCaption = true;
	private string customCaption = "";
	private bool showCaption = true;
	private SymbologyOptions options = new SymbologyOptions();
	private int barHeight = 50;
	private int narrowBarWidth = 3;
	private int wideBarFactor = 3;
	private Color foreColor = Color.Black;
	private bool useExtraSpacing = true;
	/// <summary>
	/// -1 means no explicit gap: MeasureBottomCaption adds nothing and DrawCaption uses
	/// BarcodeImageHelper.GetFontScale of the font instead.
	/// </summary>
	private int captionGap = -1;
	/// <summary>
	/// Size of a round dot as a percent of its module width; 100 leaves the dot at the rectangle's
	/// size.
	/// </summary>
	private int dotScalePercent = 100;

	public abstract bool ValidateData(string data, bool isCheckOnly);

	public abstract string GetAllowedCharsHint();

	public abstract string GetEncodedText(bool isForCaption);

	protected abstract string GetCharPattern(char c);

	public BarcodeSymbology()
	{
	}

	public BarcodeSymbology(TrueSymbologyType type)
	{
		symbologyType = type;
	}

	/// <summary>
	/// Carries the listed settings over to a new symbology type; the other fields keep their
	/// defaults. Font and options are cloned so each instance owns its own objects, and Dispose on
	/// one does not reach the other's font.
	/// </summary>
	public BarcodeSymbology(BarcodeSymbology source, TrueSymbologyType type)
	{
		symbologyType = type;
		AddChecksum = source.AddChecksum;
		AddChecksumToCaption = source.AddChecksumToCaption;
		BarHeight = source.BarHeight;
		CaptionFont = (Font)source.CaptionFont.Clone();
		CaptionLocation = source.captionLocation;
		CustomCaption = (string)source.CustomCaption.Clone();
		ShowCaption = source.ShowCaption;
		ForeColor = source.ForeColor;
		NarrowBarWidth = source.NarrowBarWidth;
		Options = (SymbologyOptions)source.Options.Clone();
		WideBarFactor = source.WideBarFactor;

		// Data is checked against the new type's rules; if it is not valid there, the subclass
		// default is used instead.
		if (ValidateData(source.EncodedData, false))
			encodedData = (string)source.EncodedData.Clone();
		else
			encodedData = GetDefaultData();
	}

	/// <summary>
	/// Only the caption font is released, so a font assigned through CaptionFont becomes owned by
	/// this instance.
	/// </summary>
	public void Dispose()
	{
		captionFont.Dispose();
	}

	protected virtual string GetDefaultData()
	{
		return "";
	}

	public bool AddChecksum
	{
		get { return addChecksum; }
		set { addChecksum = value; }
	}

	public bool AddChecksumToCaption
	{
		get { return addChecksumToCaption; }
		set { addChecksumToCaption = value; }
	}

	/// <summary>
	/// A non-empty custom caption wins; otherwise the caption form of the encoded text
	/// (isForCaption true) is shown.
	/// </summary>
	public string DisplayText
	{
		get
		{
			if (CustomCaption.Length != 0)
				return CustomCaption;

			return GetEncodedText(true);
		}
	}

	public string CustomCaption
	{
		get { return customCaption; }
		set { customCaption = value; }
	}

	public bool ShowCaption
	{
		get { return showCaption; }
		set { showCaption = value; }
	}

	public bool DrawCaptionFor2DBarcodes
	{
		get { return drawCaptionFor2DBarcodes; }
		set { drawCaptionFor2DBarcodes = value; }
	}

	/// <summary>
	/// Maps the internal type to the public enum by member name; if the converter throws because no
	/// such name exists, Code39 is returned.
	/// </summary>
	public SymbologyType Symbology
	{
		get
		{
			try
			{
				return (SymbologyType)TypeDescriptor.GetConverter(typeof(SymbologyType)).ConvertFromString(symbologyType.ToString());
			}
			catch (Exception)
			{
			}

			return SymbologyType.Code39;
		}
	}

	public SymbologyOptions Options
	{
		get { return options; }
		set { options = value; }
	}

	/// <summary>
	/// Invalid values are rejected with a BarcodeException whose message ends with the subclass's
	/// hint of allowed characters.
	/// </summary>
	public virtual string EncodedData
	{
		get { return encodedData; }
		set
		{
			if (ValidateData(value, false))
			{
				encodedData = value;
				return;
			}

			throw new BarcodeException(ResourceStrings.akef("", 63402) + GetAllowedCharsHint());
		}
	}

	internal SizeF MeasuredSize
	{
		get { return measuredSize; }
		set { measuredSize = value; }
	}

	public virtual int BarHeight
	{
		get { return barHeight; }
		set { barHeight = value; }
	}

	public Font CaptionFont
	{
		get { return captionFont; }
		set { captionFont = value; }
	}

	public virtual int NarrowBarWidth
	{
		get { return narrowBarWidth; }
		set { narrowBarWidth = value; }
	}

	public int WideBarFactor
	{
		get { return wideBarFactor; }
		set { wideBarFactor = value; }
	}

	public Color ForeColor
	{
		get { return foreColor; }
		set { foreColor = value; }
	}

	public virtual CaptionPosition CaptionLocation
	{
		get { return captionLocation; }
		set { captionLocation = value; }
	}

	public virtual CaptionAlignment TextAlignment
	{
		get { return textAlignment; }
		set { textAlignment = value; }
	}

	/// <summary>
	/// ShouldDrawCaption reads this, so a subclass can hide the caption without touching
	/// ShowCaption.
	/// </summary>
	public virtual bool IsCaptionSuppressed
	{
		get { return false; }
	}

	public bool UseExtraSpacing
	{
		get { return useExtraSpacing; }
		set { useExtraSpacing = value; }
	}

	public int CaptionGap
	{
		get { return captionGap; }
		set { captionGap = value; }
	}

	public bool RoundDots
	{
		get { return roundDots; }
		set { roundDots = value; }
	}

	public int DotScalePercent
	{
		get { return dotScalePercent; }
		set { dotScalePercent = value; }
	}

	/// <summary>
	/// Returns the full footprint. Example: a SymbologyBase2 with UseExtraSpacing and
	/// NarrowBarWidth 3 gives spacing 6, so height = top caption + 6 + symbol height + 6 + bottom
	/// caption. With isCalculateDimensionsOnly nothing is painted, but the size is computed the
	/// same way.
	/// </summary>
	public virtual Size RenderSymbol(Graphics g, Point p, bool isCalculateDimensionsOnly)
	{
		bool hasError = false;

		try
		{
			// Cleared first so that rendering twice does not pile up duplicate rectangles.
			barRectangles.Clear();
			captionSize = BuildBarRectangles(g, CaptionFont);
		}
		catch (BarcodeException ex)
		{
			// The error text size replaces the symbol size so the layout reserves room for the
			// message; hasError then skips bars and caption.
			captionSize = DrawErrorMessage(g, p, ex.Message, isCalculateDimensionsOnly);
			hasError = true;
		}

		Font font = GetCaptionFont(g, CaptionLocation);
		Size topCaption = MeasureTopCaption(g, font);
		Size bottomCaption = MeasureBottomCaption(g, font);
		int leftOffset = GetCaptionLeftOffset(g, font);
		int rightOffset = GetCaptionRightOffset(g, font);
		int spacing = this is SymbologyBase2 && UseExtraSpacing ? NarrowBarWidth * 2 : 0;

		if (!isCalculateDimensionsOnly && !hasError)
		{
			using (Brush brush = new SolidBrush(ForeColor))
			{
				// Bars start below the top caption and the extra spacing, shifted right by the
				// left caption offset.
				DrawBars(g, brush, new Point(p.X + leftOffset, p.Y + topCaption.Height + spacing));

				if (ShouldDrawCaption)
				{
					DrawCaptionBackground(g, brush, font, p);
					// This point is the symbol origin, not the caption's own position: DrawCaption
					// adds the symbol height itself for a caption below, and spacing * 2 covers
					// the gaps above and below the bars.
					Point captionPoint = new Point(p.X + leftOffset, p.Y + (CaptionLocation == CaptionPosition.Below ? spacing * 2 : 0));
					DrawCaption(g, brush, font, captionPoint);
					DrawCaptionOverlay(g, brush, font, captionPoint);
				}
			}
		}

		// Width is the widest of top caption, bottom caption and symbol, plus both offsets.
		int width = leftOffset + Math.Max(topCaption.Width, Math.Max(bottomCaption.Width, captionSize.Width)) + rightOffset;
		int height = topCaption.Height + spacing + captionSize.Height + spacing + bottomCaption.Height;
		return new Size(width, height);
	}

	private Size MeasureTopCaption(Graphics g, Font font)
	{
		Size e = new Size();
		if (ShouldDrawCaption && CaptionLocation == CaptionPosition.Above)
			e = MeasureCaption(g, font);
		return e;
	}

	protected virtual Size MeasureBottomCaption(Graphics g, Font font)
	{
		Size e = new Size();
		// Only an explicit gap enlarges the reserved height; with -1 the returned height is the
		// plain text height.
		if (this.ShouldDrawCaption && this.CaptionLocation == CaptionPosition.Below)
		{
			e = MeasureCaption(g, font);
			// For Caption that is below takes in count displacement of caption
			if (this.CaptionGap != -1)
				e.Height += this.CaptionGap;
		}
		return e;
	}

	protected virtual int GetCaptionLeftOffset(Graphics g, Font font)
	{
		return 0;
	}

	/// <summary>Calculates width of displacement for barcode caption in pixels. </summary>
	/// <param name="g">Graphics object.</param>
	/// <param name="font">Font of measured text.</param>
	/// <returns>Width of displacement for barcode caption in pixels.</returns>
	protected virtual int GetCaptionRightOffset(Graphics g, Font font)
	{
		return 0;
	}

	/// <summary>
	/// Each character's pattern alternates bar and space, starting with a bar. 'w' is
	/// NarrowBarWidth * WideBarFactor wide and any other element is narrow. Example: pattern "nwn"
	/// with width 3 and factor 3 gives a bar at x=0 (width 3), a space of 9 and a bar at x=12,
	/// ending at x=15. Empty text yields zero width.
	/// </summary>
	protected virtual Size BuildBarRectangles(Graphics g, Font font)
	{
		Size size = new Size();
		int x = 0;
		int y = 0;
		string text = GetEncodedText(false);
		bool isBar = true;
		bool isFirst = true;

		foreach (char c in text)
		{
			if (!isFirst)
			{
				// Codabar always gets a narrow gap between characters; other types get one only
				// when Options.DrawIntercharacterGap is set.
				if (Symbology == SymbologyType.Codabar)
					x += NarrowBarWidth;
				else if (Options.DrawIntercharacterGap)
					x += NarrowBarWidth;

				// Resetting makes every character start with a bar, whether the previous pattern
				// had an odd or even number of elements.
				isBar = true;
			}
			else
			{
				isFirst = false;
			}

			string pattern = GetCharPattern(c);
			foreach (char element in pattern)
			{
				int width = NarrowBarWidth;
				if (element == 'w')
					width *= WideBarFactor;

				if (isBar)
					barRectangles.Add(new Rectangle(x, y, width, BarHeight));

				x += width;
				isBar = !isBar;
			}
		}

		size.Width = x;
		size.Height = BarHeight;
		return size;
	}

	private Size DrawErrorMessage(Graphics g, Point p, string message, bool isCalculateDimensionsOnly)
	{
		string text = ResourceStrings.akef("", 61032) + message;
		SizeF size = g.MeasureString(text, CaptionFont);

		if (!isCalculateDimensionsOnly)
		{
			using (Brush brush = new SolidBrush(ForeColor))
			{
				g.DrawString(text, CaptionFont, brush, p.X, p.Y);
			}
		}

		// +1 after truncation makes sure the size covers the fractional measured size.
		return new Size((int)size.Width + 1, (int)size.Height + 1);
	}

	protected virtual void DrawBars(Graphics g, Brush b, Point p)
	{
		// Round dots apply only to the listed 2D types; every other case fills plain rectangles.
		if (RoundDots &&
			(Symbology == SymbologyType.QRCode || Symbology == SymbologyType.GS1_QRCode ||
			Symbology == SymbologyType.DataMatrix || Symbology == SymbologyType.GS1_DataMatrix ||
			Symbology == SymbologyType.Aztec))
		{ // ellipse mode
			foreach (Rectangle bar in barRectangles)
			{
				var barRectF = new RectangleF(bar.X + p.X, bar.Y + p.Y, bar.Width, bar.Height);

				if (DotScalePercent != 100)
				{
					// Half the width change is applied to each side. Example: width 10 at 80%
					// gives (8 - 10) / 2 = -1, so the ellipse is 8x8 and centered on the module.
					// Both axes use the width.
					var skewPN = (bar.Width / 100f * DotScalePercent - bar.Width) / 2f;
					barRectF.Inflate(skewPN, skewPN);
				}

				g.FillEllipse(b, barRectF);
			}
		}
		else
		{ // default behavior
			foreach (Rectangle bar in barRectangles)
				g.FillRectangle(b, bar.X + p.X, bar.Y + p.Y, bar.Width, bar.Height);
		}
	}

	/// <summary>
	/// Draws additional content before the caption text. Does nothing by default.
	/// </summary>
	/// <param name="g">Graphics to draw</param>
	/// <param name="b">Brush for barcode</param>
	/// <param name="f">Font for barcode</param>
	/// <param name="p">Point in top left corner of barcode image</param>
	protected virtual void DrawCaptionBackground(Graphics g, Brush b, Font f, Point p)
	{ }

	/// <summary>
	/// Draws Barcode caption text (default behavior).
	/// </summary>
	/// <param name="g">Graphics to draw</param>
	/// <param name="b">Brush for barcode</param>
	/// <param name="f">Font for barcode</param>
	/// <param name="p">Point in top left corner of barcode image</param>
	protected virtual void DrawCaption(Graphics g, Brush b, Font f, Point p)
	{
		Size textSize = this.MeasureCaption(g, f); // calculate text size

		RectangleF rect = RectangleF.Empty;
		StringFormat sf = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);

		switch (this.TextAlignment)
		{
			case CaptionAlignment.Auto:
				// Centers the text when it fits within the symbol width, otherwise aligns it left.
				// The drawing rectangle is the wider of text and symbol, so centering is relative
				// to the symbol.
				sf.Alignment = textSize.Width <= captionSize.Width ? StringAlignment.Center : StringAlignment.Near;
				break;

			case CaptionAlignment.Left:
				sf.Alignment = StringAlignment.Near;
				break;

			case CaptionAlignment.Center:
				sf.Alignment = StringAlignment.Center;
				break;

			case CaptionAlignment.Right:
				sf.Alignment = StringAlignment.Far;
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}

		if (this.CaptionLocation == CaptionPosition.Above)
		{
			sf.LineAlignment = StringAlignment.Near;

			rect = new Rectangle(
				p.X,
				p.Y,
				textSize.Width > captionSize.Width ? textSize.Width : captionSize.Width,
				textSize.Height
			);
		}

		if (this.CaptionLocation == CaptionPosition.Below)
		{
			// A caption below starts under the symbol, at p.Y plus the symbol height plus the
			// explicit gap or the font-scale gap.
			int d = (this.CaptionGap == -1) ? BarcodeImageHelper.GetFontScale(f) : this.CaptionGap;

			sf.LineAlignment = StringAlignment.Far;

			rect = new Rectangle(
				p.X,
				p.Y + captionSize.Height + d,
				textSize.Width > captionSize.Width ? textSize.Width : captionSize.Width,
				textSize.Height
			);

			if (this.CaptionGap != -1)
			{
				// measured text can be taller than the font height, so shift the rectangle up by the difference
				float fontHeight = f.GetHeight(g.DpiY);
				float complexFontHeight = g.MeasureString("Text", f).Height;
				float fontOverhead = complexFontHeight - fontHeight;
				rect.Y -= fontOverhead;
			}
		}

		// The rectangle stays empty when the location is neither Above nor Below, and then nothing
		// is drawn.
		if (!rect.IsEmpty)
		{ // rect was adequately set
			g.DrawString(this.DisplayText, f, b, rect, sf);
		}
	}

	protected virtual void DrawCaptionOverlay(Graphics g, Brush b, Font f, Point p)
	{ }

	protected virtual bool ShouldDrawCaption
	{
		get
		{
			// Returns true only when the caption is shown, not suppressed, and placed Above or
			// Below; any other position gives false.
			if (!ShowCaption)
				return false;

			if (IsCaptionSuppressed)
				return false;

			if (CaptionLocation == CaptionPosition.Above)
				return true;

			return CaptionLocation == CaptionPosition.Below;
		}
	}

	protected Size MeasureCaption(Graphics g, Font font)
	{
		SizeF size = g.MeasureString(DisplayText, font);
		// Adding 1 before truncation rounds up; for example, a width of 41.3 becomes 42.
		return new Size((int)(size.Width + 1f), (int)(size.Height + 1f));
	}

	/// <summary>
	/// Subclasses can override this to substitute a font for the given position; RenderSymbol
	/// measures and draws the caption with the result.
	/// </summary>
	protected virtual Font GetCaptionFont(Graphics g, CaptionPosition captionPosition)
	{
		return this.CaptionFont;
	}
}
