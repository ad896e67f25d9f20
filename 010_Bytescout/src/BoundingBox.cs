/*
 * Records vector paths, images, tables and text as content operations written to a MemoryStream,
 * registering named resources through an AcroFormManager. Callers use y values that grow downward:
 * the constructors emit an initial Matrix2 offset by the area, and each private path helper
 * negates y before emitting. Pen, brush and text settings live in a GraphicsState. Assigning
 * CurrentPen, CurrentBrush or CurrentTextSettings first writes the difference from the old value,
 * and SaveState/RestoreState keep a stack of states beside the cez and cfa operations they emit.
 * Plain text goes through DrawTextAt or DrawTextInBox to WriteTextBlock. Markup is split into
 * lines, tag-balanced, parsed per character into style runs and drawn run by run, and its link
 * spans become LinkAnnotation objects on a page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

internal class BoundingBox
{
	/// <summary>
	/// Destination for every emitted operation. Emit writes at the stream's current position, and
	/// Reset moves that position to the end before appending.
	/// </summary>
	private readonly MemoryStream stream;

	/// <summary>
	/// Resource registry, shared with the caller in two constructors. AddObject returns the name
	/// under which a dictionary was stored, and the emitted operations refer to that name; fonts,
	/// paints and images also write through it.
	/// </summary>
	private readonly AcroFormManager manager;

	/// <summary>
	/// Current pen, brush and text settings. The property setters compare against it before
	/// replacing it, so it has to match what has already been written to the stream.
	/// </summary>
	private GraphicsState state;

	/// <summary>
	/// Stack of GraphicsState snapshots with the top at the end; SaveState pushes, RestoreState
	/// pops and Reset clears it.
	/// </summary>
	private List<GraphicsState> savedStates;

	/// <summary>
	/// Drawing area in caller coordinates. Width, Height and the initial matrix emitted by the
	/// constructors and by Reset are derived from it.
	/// </summary>
	private RectangleF area;

	/// <summary>
	/// Six strings that IsLocalTarget looks for in a lowercased link target; a target containing
	/// any of them is kept as given instead of going through NormalizeUrl.
	/// </summary>
	private readonly string[] localPrefixes = new string[6]
	{
		StringDecryptor.DecryptString("", 60397),
		StringDecryptor.DecryptString("", 58399),
		StringDecryptor.DecryptString("", 57566),
		StringDecryptor.DecryptString("", 62393),
		StringDecryptor.DecryptString("", 59249),
		StringDecryptor.DecryptString("", 61158)
	};

	/// <summary>
	/// Prefix that NormalizeUrl puts in front of a target that passes its checks but does not
	/// already contain this value.
	/// </summary>
	private readonly string urlScheme = StringDecryptor.DecryptString("", 61819);

	/// <summary>
	/// When false, HasMarkup always answers false, so text is drawn character for character, tags
	/// included.
	/// </summary>
	private bool visible = true;

	/// <summary>
	/// Page that receives link annotations made from markup. When null, each markup call creates
	/// its own PdfPage and the annotations stay on that local object.
	/// </summary>
	internal PdfPage targetPage = null;

	/// <summary>
	/// Upper bound on how many characters ParseLinks and ParseColors scan forward from an opening
	/// tag while looking for its terminator or attribute.
	/// </summary>
	private const int MaxTagScan = 2000;

	/// <summary>
	/// Raised by DrawShapeSized after writing an image whose HasAlpha is true, with a PdfName in
	/// the EditorChangedArgs.
	/// </summary>
	internal event EditorChangedHandler Drawn;

	/// <summary>
	/// Derived from area, so a later SetBounds changes it at once.
	/// </summary>
	public float Width => area.Right - area.Left;

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
		}
	}

	public float Height => area.Bottom - area.Top;

	/// <summary>
	/// Reads and writes state.BlendMode. The setter also emits a cew operation built from the new
	/// value, so each assignment adds output even when the value is unchanged.
	/// </summary>
	public BorderStyle3 Pen
	{
		get
		{
			return state.BlendMode;
		}
		set
		{
			state.BlendMode = value;
			Emit(new cew(PdfEnumMapper.ZoomModeToString(state.BlendMode)));
		}
	}

	/// <summary>
	/// The setter stores the value in state.RenderingIntent and wraps its string form in a
	/// one-entry dictionary. It registers that dictionary as an ExtGState resource and emits a
	/// ResourceNameOp with the returned name. Each assignment goes through AddObject again.
	/// </summary>
	public ControlCode LineStyle
	{
		get
		{
			return state.RenderingIntent;
		}
		set
		{
			state.RenderingIntent = value;
			PdfDictionary dictionary = new PdfDictionary();
			dictionary.Set(StringDecryptor.DecryptString("", 60906), new PdfName(PdfEnumMapper.ProcessingModeToString(state.RenderingIntent)));
			string name = manager.AddObject(ResourceKind.ExtGState, dictionary);
			Emit(new ResourceNameOp(name));
		}
	}

	internal AcroFormManager Resources => manager;

	internal MemoryStream Output => stream;

	/// <summary>
	/// Paint used for filling. The old paint is asked to write whatever differs from the new one
	/// before state is replaced, so the write must happen while state still holds the old object.
	/// </summary>
	private PaintBase CurrentBrush
	{
		get
		{
			return state.Resources;
		}
		set
		{
			state.Resources.WriteChangesForNonStroking(value, stream, manager);
			state.Resources = value.__n67af429dd03abef4eab8c0be() as PaintBase;
		}
	}

	/// <summary>
	/// Stroking paint, following the CurrentBrush pattern: the old pen writes its differences
	/// through the manager, then state keeps the object returned by value.Clone().
	/// </summary>
	private PaintBase2 CurrentPen
	{
		get
		{
			return state.Paint;
		}
		set
		{
			state.Paint.__n1ab7174630ffda401b55ed57(value, stream, manager);
			state.Paint = value.Clone() as PaintBase2;
		}
	}

	/// <summary>
	/// Text settings used by WriteTextBlock. The setter writes the changes relative to the current
	/// Settings, then stores value.Clone().
	/// </summary>
	private Settings CurrentTextSettings
	{
		get
		{
			return state.Style;
		}
		set
		{
			state.Style.WriteChanges(value, stream, manager);
			state.Style = value.Clone() as Settings;
		}
	}

	/// <summary>
	/// Uses the caller's stream and manager. The first operation is a Matrix2 with identity part 1,
	/// 0, 0, 1 and offsets (area.Left, area.Top + area.Height); for example, an area of (10, 20,
	/// 100, 50) gives offsets (10, 70).
	/// </summary>
	internal BoundingBox(MemoryStream stream, AcroFormManager manager, RectangleF area)
	{
		this.stream = stream;
		this.manager = manager;
		state = new GraphicsState();
		savedStates = new List<GraphicsState>();
		Emit(new Matrix2(1f, 0f, 0f, 1f, area.Left, area.Top + area.Height));
		this.area = area;
	}

	/// <summary>
	/// Standalone instance with a new stream and a new manager. The area starts at the origin, so
	/// the initial matrix shifts only by height.
	/// </summary>
	internal BoundingBox(float width, float height)
	{
		localPrefixes = new string[6]
		{
			StringDecryptor.DecryptString("", 62529),
			StringDecryptor.DecryptString("", 59526),
			StringDecryptor.DecryptString("", 60221),
			StringDecryptor.DecryptString("", 57967),
			StringDecryptor.DecryptString("", 61498),
			StringDecryptor.DecryptString("", 58340)
		};
		urlScheme = StringDecryptor.DecryptString("", 59602);
		visible = true;
		targetPage = null;
		stream = new MemoryStream();
		manager = new AcroFormManager();
		state = new GraphicsState();
		savedStates = new List<GraphicsState>();
		Emit(new Matrix2(1f, 0f, 0f, 1f, 0f, height));
		area = new RectangleF(0f, 0f, width, height);
	}

	/// <summary>
	/// Shares the caller's stream and manager but, unlike the RectangleF constructor, places the
	/// area at the origin with the given size.
	/// </summary>
	internal BoundingBox(MemoryStream stream, AcroFormManager manager, float width, float height)
	{
		localPrefixes = new string[6]
		{
			StringDecryptor.DecryptString("", 61550),
			StringDecryptor.DecryptString("", 60448),
			StringDecryptor.DecryptString("", 57645),
			StringDecryptor.DecryptString("", 61746),
			StringDecryptor.DecryptString("", 63272),
			StringDecryptor.DecryptString("", 62676)
		};
		urlScheme = StringDecryptor.DecryptString("", 63233);
		visible = true;
		targetPage = null;
		this.stream = stream;
		this.manager = manager;
		state = new GraphicsState();
		savedStates = new List<GraphicsState>();
		Emit(new Matrix2(1f, 0f, 0f, 1f, 0f, height));
		area = new RectangleF(0f, 0f, width, height);
	}

	/// <summary>
	/// Draws the bitmap held in image.aszq at its own size; the image overloads only forward to
	/// DrawBitmap and DrawBitmapScaled.
	/// </summary>
	internal void DrawImage(cdy image, float x, float y)
	{
		DrawBitmap(image.aszq, x, y);
	}

	internal void DrawImageSized(cdy image, float x, float y, float width, float height)
	{
		DrawBitmapScaled(image.aszq, x, y, width, height);
	}

	/// <summary>
	/// Forwards the rectangle's corner and size to DrawBitmapScaled.
	/// </summary>
	[ComVisible(false)]
	internal void DrawImageInRect(cdy image, RectangleF rect)
	{
		DrawBitmapScaled(image.aszq, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Draws a header row of height table.Leading and then the data rows. Backgrounds are filled
	/// before text in each cell, and grid lines come last so they lie on top. Column widths come
	/// from athg and row heights from athv, and each cell is looked up by its column's athi key.
	/// </summary>
	public void DrawTable(TextStyle table, float x, float y)
	{
		ColumnCollection columns = table.Builder;
		RowCollection rows = table.Metrics;
		// The totals are used only by the outer border and the full-length grid lines. Example:
		// column widths 50 and 70, Leading 15 and row heights 20 and 20 give a table of 120 by 55.
		float totalWidth = 0f;
		float totalHeight = table.Leading;
		for (int i = 0; i < columns.Count; i++)
		{
			totalWidth += columns[i].athg;
		}
		for (int j = 0; j < rows.Count; j++)
		{
			totalHeight += rows[j].athv;
		}
		float left = 0f;
		float top = table.Leading;
		// The border is drawn only when FillColor is set; otherwise the method ends after the
		// cells.
		Brush2 borderColor = null;
		if (table.FillColor != null)
		{
			borderColor = table.FillColor;
		}
		for (int column = 0; column < columns.Count; column++)
		{
			// Header background precedence is the column's athj, then the table's StrokeColor;
			// with neither, the header cell is not filled.
			TintedColor background = null;
			if (columns[column].athj != null)
			{
				background = new TintedColor(columns[column].athj);
			}
			else if (table.StrokeColor != null)
			{
				background = new TintedColor(table.StrokeColor);
			}
			RectangleF headerCell = new RectangleF(x + left, y, columns[column].athg, table.Leading);
			if (background != null)
			{
				FillRectangle(background, headerCell);
			}
			// Shrinks the text box by 2 on the left and on the right only. A 50-wide column gives
			// 46 for text, while the fill above used the full width.
			headerCell.Inflate(-2f, 0f);
			DrawString(columns[column].athh, columns[column].athl, new TintedColor(columns[column].athf), headerCell, columns[column].athk);
			left += columns[column].athg;
		}
		top = table.Leading;
		for (int row = 0; row < rows.Count; row++)
		{
			left = 0f;
			for (int column = 0; column < columns.Count; column++)
			{
				// Cell background precedence is cell.Background, then the column's athj, then the
				// row's athx, then table.StrokeColor; the first non-null one wins.
				CellFormat cell = rows[row][columns[column].athi];
				RectangleF cellRect = new RectangleF(x + left, y + top, columns[column].athg, rows[row].athv);
				TintedColor background = null;
				if (cell.Background != null)
				{
					background = new TintedColor(cell.Background);
				}
				else if (columns[column].athj != null)
				{
					background = new TintedColor(columns[column].athj);
				}
				else if (rows[row].athx != null)
				{
					background = new TintedColor(rows[row].athx);
				}
				else if (table.StrokeColor != null)
				{
					background = new TintedColor(table.StrokeColor);
				}
				if (background != null)
				{
					FillRectangle(background, cellRect);
				}
				// Same 2-unit horizontal inset as the header cells.
				cellRect.Inflate(-2f, 0f);
				DrawString(cell.Text, cell.Font, new TintedColor(cell.Foreground), cellRect, cell.Style);
				left += columns[column].athg;
			}
			top += rows[row].athv;
		}
		if (borderColor == null)
		{
			return;
		}
		// All border lines share this paint. With TextMode Dashed, its PaintColor becomes a
		// NonNegativeVector built from the array {3} and 0.
		ColoredPaint border = new ColoredPaint(borderColor, table.HorizontalScale);
		if (table.TextMode == TextRenderingMode.Dashed)
		{
			border.PaintColor = new NonNegativeVector(new float[1]
			{
				3f
			}, 0f);
		}
		DrawRectangle(border, new RectangleF(x, y, totalWidth, totalHeight));
		// Separator under the header at y + Leading.
		DrawLine(border, x, y + table.Leading, x + totalWidth, y + table.Leading);
		left = 0f;
		// Inner vertical lines sit at the running column edges, while the last column's right edge
		// is part of the outer rectangle, hence Count - 1. With widths 50 and 70, one line is
		// drawn at x + 50.
		for (int column = 0; column < columns.Count - 1; column++)
		{
			left += columns[column].athg;
			DrawLine(border, x + left, y, x + left, y + totalHeight);
		}
		top = table.Leading;
		// Horizontal lines between data rows start below the header. With Leading 15 and a first
		// row of height 20, the first line is at y + 35.
		for (int row = 0; row < rows.Count - 1; row++)
		{
			top += rows[row].athv;
			DrawLine(border, x, y + top, x + totalWidth, y + top);
		}
	}

	/// <summary>
	/// Draws the shape at its own Width and Height.
	/// </summary>
	public void DrawShape(ImageSaver image, float x, float y)
	{
		DrawShapeSized(image, x, y, image.Width, image.Height);
	}

	/// <summary>
	/// Brackets the image between cez and cfa so the translate and scale apply only to it.
	/// Translates to the box's lower edge at y + height, because Translate negates y. Then scales
	/// by the full width and height rather than by a ratio as DrawBitmapScaled does, before the
	/// image writes itself.
	/// </summary>
	public void DrawShapeSized(ImageSaver image, float x, float y, float width, float height)
	{
		Emit(default(cez));
		Translate(x, y + height);
		Scale(width, height);
		image.WriteMetadata(stream, manager);
		// The event is raised only when the image has alpha and a handler is attached.
		if (image.HasAlpha && Drawn != null)
		{
			Drawn(this, new EditorChangedArgs(new PdfName(StringDecryptor.DecryptString("", 58412))));
		}
		Emit(default(cfa));
	}

	/// <summary>
	/// Draws at natural size: translates to the bitmap's lower edge, clips to its box, then lets
	/// aioq write the bitmap. With asyr 100 and asyt 50, the clip call is AppendRectangleSegment(0,
	/// -50, 100, 50), which AddRectangle turns into BoxSegment(0, 0, 100, 50).
	/// </summary>
	public void DrawBitmap(AppearanceBuilder bitmap, float x, float y)
	{
		Emit(default(cez));
		Translate(x, y + bitmap.asyt);
		AppendRectangleSegment(0f, 0f - bitmap.asyt, bitmap.asyr, bitmap.asyt);
		bitmap.aioq(stream, manager);
		Emit(default(cfa));
	}

	/// <summary>
	/// Scales by target size over natural size after translating; a 100 by 50 bitmap drawn into 200
	/// by 100 gets Scale(2, 2). The clip box is given in unscaled bitmap units because it comes
	/// after Scale. A zero asyr or asyt makes the float division give infinity rather than throw.
	/// </summary>
	public void DrawBitmapScaled(AppearanceBuilder bitmap, float x, float y, float width, float height)
	{
		Emit(default(cez));
		Translate(x, y + height);
		Scale(width / bitmap.asyr, height / bitmap.asyt);
		AppendRectangleSegment(0f, 0f - bitmap.asyt, bitmap.asyr, bitmap.asyt);
		bitmap.aioq(stream, manager);
		Emit(default(cfa));
	}

	/// <summary>
	/// Pushes state.Clone() rather than state itself, because the property setters assign fields of
	/// the live state object. The emitted cez pairs with the cfa that RestoreState emits.
	/// </summary>
	public void SaveState()
	{
		savedStates.Add(state.Clone() as GraphicsState);
		Emit(default(cez));
	}

	/// <summary>
	/// With an empty stack nothing is popped and no cfa is emitted. Otherwise the top snapshot
	/// becomes the live state again, so later setter comparisons start from the restored values.
	/// </summary>
	public void RestoreState()
	{
		if (savedStates.Count == 0)
		{
			return;
		}
		state = savedStates[savedStates.Count - 1];
		savedStates.Remove(state);
		Emit(default(cfa));
	}

	/// <summary>
	/// Angles are in degrees and negated before conversion, like the y flip elsewhere. Skew(0, 15)
	/// emits a matrix whose third value is tan(-15°), about -0.268.
	/// </summary>
	public void Skew(float xAngle, float yAngle)
	{
		xAngle *= -(float)Math.PI / 180f;
		yAngle *= -(float)Math.PI / 180f;
		Emit(new Matrix2(1f, (float)Math.Tan(xAngle), (float)Math.Tan(yAngle), 1f, 0f, 0f));
	}

	/// <summary>
	/// Rotate(90) converts to -π/2 and emits Matrix2 with values near (0, -1, 1, 0, 0, 0); the
	/// cosine comes out as a tiny float, not exactly zero.
	/// </summary>
	public void Rotate(float angle)
	{
		angle *= -(float)Math.PI / 180f;
		Emit(new Matrix2((float)Math.Cos(angle), (float)Math.Sin(angle), 0f - (float)Math.Sin(angle), (float)Math.Cos(angle), 0f, 0f));
	}

	public void Scale(float scaleX, float scaleY)
	{
		Emit(new Matrix2(scaleX, 0f, 0f, scaleY, 0f, 0f));
	}

	/// <summary>
	/// dy is negated like every other y value, so Translate(5, 10) emits offsets (5, -10).
	/// </summary>
	public void Translate(float dx, float dy)
	{
		Emit(new Matrix2(1f, 0f, 0f, 1f, dx, 0f - dy));
	}

	/// <summary>
	/// Lays the text out with no width or height limit and default Settings. The width is the
	/// widest laid-out line; the height is the last line's Y plus one line height times
	/// Settings.Scale.
	/// </summary>
	public SizeF MeasureText(string text, Font2 font)
	{
		Settings settings = new Settings();
		cic layout = new cic(text, font, new SizeF(float.MaxValue, float.MaxValue), settings);
		float width = 0f;
		foreach (string line in layout.atip)
		{
			width = Math.Max(width, font.MeasureString(line));
		}
		float lineHeight = font.GetLineHeight();
		PointF[] positions = layout.aikv();
		return new SizeF(width, positions[positions.Length - 1].Y + lineHeight * settings.Scale);
	}

	/// <summary>
	/// Same as MeasureTextHeightWithStyle with a default Settings.
	/// </summary>
	public float MeasureTextHeight(string text, Font2 font, float width)
	{
		return MeasureTextHeightWithStyle(text, font, width, new Settings());
	}

	/// <summary>
	/// Wraps at the given width with unlimited height; the result is the last line's Y from aikv
	/// plus lineHeight × settings.Scale. Example: last Y 28, line height 14 and Scale 1.2 give
	/// 44.8.
	/// </summary>
	public float MeasureTextHeightWithStyle(string text, Font2 font, float width, Settings settings)
	{
		cic layout = new cic(text, font, new SizeF(width, float.MaxValue), settings);
		float lineHeight = font.GetLineHeight();
		PointF[] positions = layout.aikv();
		return positions[positions.Length - 1].Y + lineHeight * settings.Scale;
	}

	/// <summary>
	/// Decides whether text takes the markup path. The text must be non-empty, contain an angle
	/// bracket and have Visible set. At least one of the seven tags must also have equal, non-zero
	/// counts of opening and closing matches, ignoring case. Two openings and one closing of a tag
	/// do not count; one of each does.
	/// </summary>
	private bool HasMarkup(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		if (TextHelpers.CountChar(text, '<') == 0 && TextHelpers.CountChar(text, '>') == 0)
		{
			return false;
		}
		if (!visible)
		{
			return false;
		}
		string[] tags = new string[7]
		{
			StringDecryptor.DecryptString("", 62061),
			StringDecryptor.DecryptString("", 62220),
			StringDecryptor.DecryptString("", 62058),
			StringDecryptor.DecryptString("", 62279),
			StringDecryptor.DecryptString("", 60572),
			StringDecryptor.DecryptString("", 58628),
			StringDecryptor.DecryptString("", 59768)
		};
		foreach (string tag in tags)
		{
			// Opening and closing patterns share the same suffix and differ only in their prefix.
			string openPattern = StringDecryptor.DecryptString("", 58328) + tag + StringDecryptor.DecryptString("", 60488);
			int openCount = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase).Count;
			int closeCount = Regex.Matches(text, StringDecryptor.DecryptString("", 58739) + tag + StringDecryptor.DecryptString("", 60488), RegexOptions.IgnoreCase).Count;
			if (openCount == closeCount && openCount != 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Plain text is drawn at (x, y) with Settings.Instance. For a TintedColor brush the pen takes
	/// the same colour space too, so the stroke WriteTextBlock adds for a synthetic bold font
	/// matches the fill.
	/// </summary>
	public void DrawString(string text, Font2 font, PaintBase brush, float x, float y)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			if (brush != null && brush is TintedColor)
			{
				CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
			}
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkup(text, font, brush, x, y, ref page);
			return;
		}
		CurrentBrush = brush;
		if (brush != null && brush is TintedColor)
		{
			CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
		}
		DrawTextAt(text, font, cia.Fill, x, y, Settings.Instance);
	}

	/// <summary>
	/// Stroke-only variant; the markup branch hands a null brush to DrawStyledLine through
	/// DrawMarkupStroked.
	/// </summary>
	public void StrokeString(string text, Font2 font, PaintBase2 pen, float x, float y)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupStroked(text, font, pen, x, y, ref page);
			return;
		}
		CurrentPen = pen;
		DrawTextAt(text, font, cia.Stroke, x, y, Settings.Instance);
	}

	/// <summary>
	/// Fill-and-stroke variant; the pen is set before the brush, and the markup branch goes through
	/// DrawMarkup with the brush.
	/// </summary>
	public void FillStrokeString(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkup(text, font, brush, x, y, ref page);
			return;
		}
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawTextAt(text, font, cia.FillStroke, x, y, Settings.Instance);
	}

	/// <summary>
	/// Box variant. Plain text is clipped to rect by DrawTextInBox, while markup uses a new default
	/// Settings instead of Settings.Instance.
	/// </summary>
	[ComVisible(false)]
	public void DrawString(string text, Font2 font, PaintBase brush, RectangleF rect)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFilledInBox(text, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
			return;
		}
		CurrentBrush = brush;
		if (brush != null && brush is TintedColor)
		{
			CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
		}
		DrawTextInBox(text, font, cia.Fill, rect.Left, rect.Top, rect.Width, rect.Height, Settings.Instance);
	}

	[ComVisible(false)]
	public void StrokeString(string text, Font2 font, PaintBase2 pen, RectangleF rect)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupStrokedInBox(text, font, pen, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
			return;
		}
		CurrentPen = pen;
		DrawTextInBox(text, font, cia.Stroke, rect.Left, rect.Top, rect.Width, rect.Height, Settings.Instance);
	}

	[ComVisible(false)]
	public void FillStrokeString(string text, Font2 font, PaintBase brush, PaintBase2 pen, RectangleF rect)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFillStrokeInBox(text, font, brush, pen, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
			return;
		}
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawTextInBox(text, font, cia.FillStroke, rect.Left, rect.Top, rect.Width, rect.Height, Settings.Instance);
	}

	/// <summary>
	/// Point variant with caller Settings. Markup here goes through DrawMarkupWithSettings, which
	/// treats the whole string as one line.
	/// </summary>
	public void DrawString(string text, Font2 font, PaintBase brush, float x, float y, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupWithSettings(text, font, brush, x, y, settings, ref page);
			return;
		}
		CurrentBrush = brush;
		if (brush != null && brush is TintedColor)
		{
			CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
		}
		DrawTextAt(text, font, cia.Fill, x, y, settings);
	}

	public void StrokeString(string text, Font2 font, PaintBase2 pen, float x, float y, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupStrokedWithSettings(text, font, pen, x, y, settings, ref page);
			return;
		}
		CurrentPen = pen;
		DrawTextAt(text, font, cia.Stroke, x, y, settings);
	}

	public void FillStrokeString(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			CurrentPen = pen;
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFillStrokeAt(text, font, brush, pen, x, y, settings, ref page);
			return;
		}
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawTextAt(text, font, cia.FillStroke, x, y, settings);
	}

	/// <summary>
	/// Markup is aligned inside rect through DrawMarkupInRect; plain text is clipped to rect.
	/// </summary>
	[ComVisible(false)]
	public void DrawString(string text, Font2 font, PaintBase brush, RectangleF rect, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupInRect(text, font, brush, rect, settings, ref page);
			return;
		}
		CurrentBrush = brush;
		if (brush != null && brush is TintedColor)
		{
			CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
		}
		DrawTextInBox(text, font, cia.Fill, rect.Left, rect.Top, rect.Width, rect.Height, settings);
	}

	[ComVisible(false)]
	public void StrokeString(string text, Font2 font, PaintBase2 pen, RectangleF rect, Settings settings)
	{
		if (HasMarkup(text))
		{
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupInBox(text, font, null, 0f, 0f, null, null, pen, settings, rect, ref page);
			return;
		}
		CurrentPen = pen;
		DrawTextInBox(text, font, cia.Stroke, rect.Left, rect.Top, rect.Width, rect.Height, settings);
	}

	[ComVisible(false)]
	public void FillStrokeString(string text, Font2 font, PaintBase brush, PaintBase2 pen, RectangleF rect, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFillStrokeInRectWithSettings(text, font, brush, pen, rect, settings, ref page);
			return;
		}
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawTextInBox(text, font, cia.FillStroke, rect.Left, rect.Top, rect.Width, rect.Height, settings);
	}

	/// <summary>
	/// Explicit-box variant; markup is wrapped to width and height by DrawMarkupFilledInBox.
	/// </summary>
	public void DrawString(string text, Font2 font, PaintBase brush, float x, float y, float width, float height, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFilledInBox(text, font, brush, x, y, width, height, settings, ref page);
			return;
		}
		CurrentBrush = brush;
		if (brush != null && brush is TintedColor)
		{
			CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
		}
		DrawTextInBox(text, font, cia.Fill, x, y, width, height, settings);
	}

	public void StrokeString(string text, Font2 font, PaintBase2 pen, float x, float y, float width, float height, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupStrokedInBox(text, font, pen, x, y, width, height, settings, ref page);
			return;
		}
		CurrentPen = pen;
		DrawTextInBox(text, font, cia.Stroke, x, y, width, height, settings);
	}

	public void FillStrokeString(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y, float width, float height, Settings settings)
	{
		if (HasMarkup(text))
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			PdfPage page = targetPage ?? new PdfPage(ErrorCode.Default);
			DrawMarkupFillStrokeInBox(text, font, brush, pen, x, y, width, height, settings, ref page);
			return;
		}
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawTextInBox(text, font, cia.FillStroke, x, y, width, height, settings);
	}

	/// <summary>
	/// Each shape method follows the same three steps: set the paint, which writes only
	/// differences; add the path with y negated; then emit one painting operation. Fill-and-stroke
	/// methods set the pen before the brush.
	/// </summary>
	public void DrawLine(PaintBase2 pen, float x1, float y1, float x2, float y2)
	{
		CurrentPen = pen;
		MoveTo(x1, y1);
		LineTo(x2, y2);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawLine(PaintBase2 pen, PointF start, PointF end)
	{
		DrawLine(pen, start.X, start.Y, end.X, end.Y);
	}

	public void DrawRectangle(PaintBase2 pen, float x, float y, float width, float height)
	{
		CurrentPen = pen;
		AddRectangle(x, y, width, height);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawRectangle(PaintBase2 pen, RectangleF rect)
	{
		CurrentPen = pen;
		AddRectangle(rect);
		StrokeCurrentPath();
	}

	public void FillRectangle(PaintBase brush, float x, float y, float width, float height)
	{
		CurrentBrush = brush;
		AddRectangle(x, y, width, height);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillRectangle(PaintBase brush, RectangleF rect)
	{
		CurrentBrush = brush;
		AddRectangle(rect);
		FillCurrentPath();
	}

	public void FillAndStrokeRectangle(PaintBase2 pen, PaintBase brush, float x, float y, float width, float height)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddRectangle(x, y, width, height);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeRectangle(PaintBase2 pen, PaintBase brush, RectangleF rect)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddRectangle(rect);
		FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// The control points and end point go through CurveTo, which negates each y.
	/// </summary>
	public void DrawBezier(PaintBase2 pen, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
	{
		CurrentPen = pen;
		MoveTo(x1, y1);
		CurveTo(x2, y2, x3, y3, x4, y4);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawBezier(PaintBase2 pen, PointF start, PointF control1, PointF control2, PointF end)
	{
		CurrentPen = pen;
		MoveTo(start.X, start.Y);
		CurveTo(control1, control2, end);
		StrokeCurrentPath();
	}

	public void DrawEllipse(PaintBase2 pen, float x, float y, float width, float height)
	{
		CurrentPen = pen;
		AddEllipse(x, y, width, height);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawEllipse(PaintBase2 pen, RectangleF rect)
	{
		CurrentPen = pen;
		AddEllipse(rect);
		StrokeCurrentPath();
	}

	public void FillEllipse(PaintBase brush, float x, float y, float width, float height)
	{
		CurrentBrush = brush;
		AddEllipse(x, y, width, height);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillEllipse(PaintBase brush, RectangleF rect)
	{
		CurrentBrush = brush;
		AddEllipse(rect);
		FillCurrentPath();
	}

	public void FillAndStrokeEllipse(PaintBase2 pen, PaintBase brush, float x, float y, float width, float height)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddEllipse(x, y, width, height);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeEllipse(PaintBase2 pen, PaintBase brush, RectangleF rect)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddEllipse(rect);
		FillAndStrokeCurrentPath();
	}

	public void DrawCircle(PaintBase2 pen, float centerX, float centerY, float radius)
	{
		CurrentPen = pen;
		AddCircle(centerX, centerY, radius);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawCircle(PaintBase2 pen, PointF center, float radius)
	{
		CurrentPen = pen;
		AddCircle(center, radius);
		StrokeCurrentPath();
	}

	public void FillCircle(PaintBase brush, float centerX, float centerY, float radius)
	{
		CurrentBrush = brush;
		AddCircle(centerX, centerY, radius);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillCircle(PaintBase brush, PointF center, float radius)
	{
		CurrentBrush = brush;
		AddCircle(center, radius);
		FillCurrentPath();
	}

	public void FillAndStrokeCircle(PaintBase2 pen, PaintBase brush, float centerX, float centerY, float radius)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddCircle(centerX, centerY, radius);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeCircle(PaintBase2 pen, PaintBase brush, PointF center, float radius)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddCircle(center, radius);
		FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// Angles are degrees in the caller's frame; AddArc negates both before emitting an ArcSegment.
	/// </summary>
	public void DrawArc(PaintBase2 pen, float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		AddArc(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawArc(PaintBase2 pen, RectangleF rect, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		// The RectangleF overloads pack start and sweep into a SizeF, with Width as start and
		// Height as sweep.
		AddArc(rect, new SizeF(startAngle, sweepAngle));
		StrokeCurrentPath();
	}

	public void FillArc(PaintBase brush, float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		CurrentBrush = brush;
		AddArc(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillArc(PaintBase brush, RectangleF rect, float startAngle, float sweepAngle)
	{
		CurrentBrush = brush;
		AddArc(rect, new SizeF(startAngle, sweepAngle));
		FillCurrentPath();
	}

	public void FillAndStrokeArc(PaintBase2 pen, PaintBase brush, float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddArc(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeArc(PaintBase2 pen, PaintBase brush, RectangleF rect, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddArc(rect, new SizeF(startAngle, sweepAngle));
		FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// A pie uses AddEllipseSegment rather than AddArc, emitting an EllipseSegment with the given
	/// angles.
	/// </summary>
	public void DrawPie(PaintBase2 pen, float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		AddEllipseSegment(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawPie(PaintBase2 pen, RectangleF rect, float startAngle, float sweepAngle)
	{
		CurrentPen = pen;
		AddEllipseSegment(rect, new SizeF(startAngle, sweepAngle));
		StrokeCurrentPath();
	}

	/// <summary>
	/// The radius passes through to RectSegment unchanged, and unlike AddRectangle there is no
	/// check on negative sizes.
	/// </summary>
	public void DrawRoundedRectangle(PaintBase2 pen, float x, float y, float width, float height, float radius)
	{
		CurrentPen = pen;
		AddRoundedRectangle(x, y, width, height, radius);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawRoundedRectangle(PaintBase2 pen, RectangleF rect, float radius)
	{
		CurrentPen = pen;
		AddRoundedRectangle(rect, radius);
		StrokeCurrentPath();
	}

	public void FillRoundedRectangle(PaintBase brush, float x, float y, float width, float height, float radius)
	{
		CurrentBrush = brush;
		AddRoundedRectangle(x, y, width, height, radius);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillRoundedRectangle(PaintBase brush, RectangleF rect, float radius)
	{
		CurrentBrush = brush;
		AddRoundedRectangle(rect, radius);
		FillCurrentPath();
	}

	public void FillAndStrokeRoundedRectangle(PaintBase2 pen, PaintBase brush, float x, float y, float width, float height, float radius)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddRoundedRectangle(x, y, width, height, radius);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeRoundedRectangle(PaintBase2 pen, PaintBase brush, RectangleF rect, float radius)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddRoundedRectangle(rect, radius);
		FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// Segments are emitted as the PathBuilder stores them; this class applies no y negation to
	/// them.
	/// </summary>
	public void DrawPath(PaintBase2 pen, PathBuilder path)
	{
		CurrentPen = pen;
		ContentOperation[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			Emit(segments[i]);
		}
		StrokeCurrentPath();
	}

	public void FillPath(PaintBase brush, PathBuilder path)
	{
		CurrentBrush = brush;
		ContentOperation[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			Emit(segments[i]);
		}
		// Alternate selects the even-odd fill and Winding the nonzero one. For any other FillRule
		// value the segments are emitted with no painting operation after them.
		if (path.FillRule == FillRule.Alternate)
		{
			FillCurrentPathEvenOdd();
			return;
		}
		if (path.FillRule == FillRule.Winding)
		{
			FillCurrentPath();
		}
	}

	public void FillAndStrokePath(PaintBase2 pen, PaintBase brush, PathBuilder path)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		ContentOperation[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			Emit(segments[i]);
		}
		if (path.FillRule == FillRule.Alternate)
		{
			FillAndStrokeCurrentPathEvenOdd();
		}
		else if (path.FillRule == FillRule.Winding)
		{
			FillAndStrokeCurrentPath();
		}
	}

	/// <summary>
	/// Emits the path, adds it as a clip using its fill rule, then ends the path without painting.
	/// The clip lasts until the next RestoreState, which is why DrawTextInBox brackets it with
	/// SaveState.
	/// </summary>
	public void SetClip(PathBuilder path)
	{
		ContentOperation[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			Emit(segments[i]);
		}
		if (path.FillRule == FillRule.Alternate)
		{
			ClipPathEvenOdd();
		}
		else if (path.FillRule == FillRule.Winding)
		{
			ClipPath();
		}
		EndPath();
	}

	/// <summary>
	/// PointCount, not the array length, limits how many points are used. Fewer than two points add
	/// no path, yet the stroke operation is still emitted.
	/// </summary>
	public void DrawPolygon(PaintBase2 pen, Polyline polyline)
	{
		CurrentPen = pen;
		AddPolygon(polyline.ToArray(), polyline.PointCount);
		StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void DrawPolygon(PaintBase2 pen, PointF[] points)
	{
		CurrentPen = pen;
		AddPolygon(points, points.Length);
		StrokeCurrentPath();
	}

	public void FillPolygon(PaintBase brush, Polyline polyline)
	{
		CurrentBrush = brush;
		AddPolygon(polyline.ToArray(), polyline.PointCount);
		FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillPolygon(PaintBase brush, PointF[] points)
	{
		CurrentBrush = brush;
		AddPolygon(points, points.Length);
		FillCurrentPath();
	}

	public void FillAndStrokePolygon(PaintBase2 pen, PaintBase brush, Polyline polyline)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddPolygon(polyline.ToArray(), polyline.PointCount);
		FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokePolygon(PaintBase2 pen, PaintBase brush, PointF[] points)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		AddPolygon(points, points.Length);
		FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// Adds rect as a clip through AppendRectangleSegment; nothing is painted.
	/// </summary>
	[ComVisible(false)]
	public void AppendRectangle(RectangleF rect)
	{
		AppendRectangleSegment(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Registers the layer's property bag as a Properties resource and emits a chh operation naming
	/// it; EndLayer emits chi for the other end.
	/// </summary>
	public void BeginLayer(Layer layer)
	{
		string name = manager.AddObject(ResourceKind.Properties, layer.GetBag());
		Emit(new chh(StringDecryptor.DecryptString("", 62204), new PdfName(name)));
	}

	public void EndLayer()
	{
		Emit(default(chi));
	}

	/// <summary>
	/// Emits the six values as given; unlike Translate, Rotate and Skew, nothing is negated or
	/// converted.
	/// </summary>
	internal void SetTransform(float m11, float m12, float m21, float m22, float dx, float dy)
	{
		Emit(new Matrix2(m11, m12, m21, m22, dx, dy));
	}

	/// <summary>
	/// Rectangle, clip, then end path: the box joins the clip without being painted. The bitmap
	/// methods use this inside their cez/cfa bracket.
	/// </summary>
	public void AppendRectangleSegment(float x, float y, float width, float height)
	{
		AddRectangle(x, y, width, height);
		ClipPath();
		EndPath();
	}

	/// <summary>
	/// Only updates the stored area and emits nothing. The matrix written earlier keeps the old
	/// offsets until Reset emits a new one.
	/// </summary>
	internal void SetBounds(RectangleF rect)
	{
		area = rect;
	}

	/// <summary>
	/// Appends a fixed two-byte sequence at the end of the stream once per saved state plus once
	/// more. Then it drops all saved states, starts from a new GraphicsState and emits the initial
	/// matrix from the current area. With two saved states the pair is written three times.
	/// </summary>
	internal void Reset()
	{
		stream.Position = stream.Length;
		for (int i = 0; i <= savedStates.Count; i++)
		{
			stream.WriteByte(13);
			stream.WriteByte(81);
		}
		savedStates.Clear();
		state = new GraphicsState();
		state = new GraphicsState();
		savedStates = new List<GraphicsState>();
		Emit(new Matrix2(1f, 0f, 0f, 1f, area.Left, area.Top + area.Height));
	}

	/// <summary>
	/// Opens a page block with cfa and a chg operation, then saves state. EndPage undoes these
	/// steps in reverse order: RestoreState, chi, cez.
	/// </summary>
	internal void BeginPage()
	{
		Emit(default(cfa));
		Emit(new chg(StringDecryptor.DecryptString("", 63523)));
		SaveState();
	}

	internal void EndPage()
	{
		RestoreState();
		Emit(default(chi));
		Emit(default(cez));
	}

	/// <summary>
	/// Moves to the first point, draws lines to the rest and closes the path; a count of zero or
	/// one adds nothing. count must not exceed either array's length.
	/// </summary>
	private void AddPolygon(float[] xs, float[] ys, int count)
	{
		if (count <= 1)
		{
			return;
		}
		MoveTo(xs[0], ys[0]);
		for (int i = 1; i < count; i++)
		{
			LineTo(xs[i], ys[i]);
		}
		ClosePath();
	}

	private void AddPolygon(PointF[] points, int count)
	{
		if (count <= 1)
		{
			return;
		}
		MoveTo(points[0].X, points[0].Y);
		for (int i = 1; i < count; i++)
		{
			LineTo(points[i].X, points[i].Y);
		}
		ClosePath();
	}

	/// <summary>
	/// MoveTo and LineTo negate y so that caller coordinates grow downward.
	/// </summary>
	private void MoveTo(float x, float y)
	{
		Emit(new MoveSegment(x, 0f - y));
	}

	private void LineTo(float x, float y)
	{
		Emit(new LineSegment(x, 0f - y));
	}

	/// <summary>
	/// Rejects negative sizes with ArgumentOutOfRangeException, while zero is allowed. The box is
	/// emitted from its lower corner in the flipped frame: (10, 20, 30, 40) becomes BoxSegment(10,
	/// -60, 30, 40).
	/// </summary>
	private void AddRectangle(float x, float y, float width, float height)
	{
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 58124));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 61601));
		}
		Emit(new BoxSegment(x, 0f - (y + height), width, height));
	}

	private void AddRectangle(RectangleF rect)
	{
		AddRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		Emit(new CurveSegment(x1, 0f - y1, x2, 0f - y2, x3, 0f - y3));
	}

	private void CurveTo(PointF control1, PointF control2, PointF end)
	{
		CurveTo(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
	}

	/// <summary>
	/// Turns a bounding box into a centre and radii with a full 0 to 360 sweep; (0, 0, 100, 50)
	/// gives centre (50, 25) and radii 50 and 25.
	/// </summary>
	private void AddEllipse(float x, float y, float width, float height)
	{
		AddEllipseSegment(x + width / 2f, y + height / 2f, width / 2f, height / 2f, 0f, 360f);
	}

	private void AddEllipse(PointF center, float radiusX, float radiusY)
	{
		AddEllipseSegment(center.X, center.Y, radiusX, radiusY, 0f, 360f);
	}

	private void AddEllipse(RectangleF rect)
	{
		AddEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private void AddCircle(float centerX, float centerY, float radius)
	{
		AddEllipseSegment(centerX, centerY, radius, radius, 0f, 360f);
	}

	private void AddCircle(PointF center, float radius)
	{
		AddCircle(center.X, center.Y, radius);
	}

	/// <summary>
	/// The centre y and both angles are negated together with the frame flip; AddArc(0, 10, 5, 5,
	/// 30, 90) emits ArcSegment(0, -10, 5, 5, -30, -90).
	/// </summary>
	private void AddArc(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		Emit(new ArcSegment(centerX, 0f - centerY, radiusX, radiusY, 0f - startAngle, 0f - sweepAngle));
	}

	private void AddArc(RectangleF rect, SizeF angles)
	{
		AddArc(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, angles.Width, angles.Height);
	}

	/// <summary>
	/// Same conversion as AddArc, but it emits an EllipseSegment; AddEllipse and AddCircle call it
	/// with start 0 and sweep 360.
	/// </summary>
	private void AddEllipseSegment(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		Emit(new EllipseSegment(centerX, 0f - centerY, radiusX, radiusY, 0f - startAngle, 0f - sweepAngle));
	}

	private void AddEllipseSegment(RectangleF rect, SizeF angles)
	{
		AddEllipseSegment(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, angles.Width, angles.Height);
	}

	/// <summary>
	/// Emits the lower corner the way AddRectangle does and passes the radius through.
	/// </summary>
	private void AddRoundedRectangle(float x, float y, float width, float height, float radius)
	{
		Emit(new RectSegment(x, 0f - (y + height), width, height, radius));
	}

	private void AddRoundedRectangle(RectangleF rect, float radius)
	{
		AddRoundedRectangle(rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	/// <summary>
	/// Each helper below emits one default-valued operation; the painting methods choose among them
	/// by paint mode and fill rule.
	/// </summary>
	private void StrokeCurrentPath()
	{
		Emit(default(cfj));
	}

	private void FillCurrentPath()
	{
		Emit(default(cfl));
	}

	private void FillAndStrokeCurrentPath()
	{
		Emit(default(cfn));
	}

	private void FillCurrentPathEvenOdd()
	{
		Emit(default(cfm));
	}

	private void FillAndStrokeCurrentPathEvenOdd()
	{
		Emit(default(cfo));
	}

	private void CloseAndStrokeCurrentPath()
	{
		Emit(default(cfp));
	}

	private void CloseFillAndStrokeCurrentPath()
	{
		Emit(default(cfq));
	}

	private void ClosePath()
	{
		Emit(default(cfh));
	}

	private void EndPath()
	{
		Emit(default(cfr));
	}

	private void ClipPath()
	{
		Emit(default(cfs));
	}

	private void ClipPathEvenOdd()
	{
		Emit(default(cft));
	}

	/// <summary>
	/// Single output point: each operation writes itself to the stream, so the order of Emit calls
	/// is the order of the content.
	/// </summary>
	internal void Emit(ContentOperation op)
	{
		op.__nc5fac057f999ea320baaf605(stream);
	}

	/// <summary>
	/// Prepares synthetic styling when the font engine is a cra. If atvf is false while the font is
	/// Bold, or atvg is false while it is Italic, state is saved so that EndSyntheticStyle can
	/// restore it. In the italic case it also skews by 15 degrees about (x, y) and returns 15;
	/// otherwise it returns 0, as it does for any non-cra engine.
	/// </summary>
	private float BeginSyntheticStyle(Font2 font, cia mode, float x, float y)
	{
		float skewAngle = 0f;
		if (font.Engine is cra)
		{
			if ((!(font.Engine as cra).atvf && font.Bold) || (!(font.Engine as cra).atvg && font.Italic))
			{
				SaveState();
			}
		}
		if (!(font.Engine is cra))
		{
			return skewAngle;
		}
		if (!(font.Engine as cra).atvg && font.Italic)
		{
			skewAngle = 15f;
			Translate(x, y);
			Skew(0f, 0f - skewAngle);
			Translate(0f - x, 0f - y);
		}
		return skewAngle;
	}

	/// <summary>
	/// Recomputes the same condition as BeginSyntheticStyle and restores once when it holds; both
	/// calls must see the same font for the stack to stay balanced.
	/// </summary>
	private void EndSyntheticStyle(Font2 font)
	{
		if (!(font.Engine is cra))
		{
			return;
		}
		bool synthetic = (!(font.Engine as cra).atvf && font.Bold) || (!(font.Engine as cra).atvg && font.Italic);
		if (synthetic)
		{
			RestoreState();
		}
	}

	/// <summary>
	/// Writes one text block from a prepared layout. For synthetic bold it sets a line width of
	/// 2.5% of font size (size 12 gives 0.3) and turns Fill into FillStroke, while Stroke stays
	/// Stroke. After the font, mode and settings, it moves to (x, -y). Each line then emits cgg, an
	/// optional italic shift, the X change from the previous line and its glyphs from aikx.
	/// </summary>
	private void WriteTextBlock(string text, Font2 font, cia mode, float x, float y, float skewAngle, cic layout, Settings settings)
	{
		Emit(default(cfu));
		if (font.Engine is cra)
		{
			if (!(font.Engine as cra).atvf && font.Bold)
			{
				Emit(new LineWidthOp(font.Size * 0.025f));
				if (mode != cia.Stroke)
				{
					mode = cia.FillStroke;
				}
			}
		}
		font.Save(stream, manager);
		Emit(new cgb((int)mode));
		// Assigning writes only the differences from the previous text settings.
		CurrentTextSettings = settings;
		float lineHeight = font.GetLineHeight();
		Emit(new cfz(lineHeight * CurrentTextSettings.Scale));
		// The font engine receives the whole text before any glyph operation is emitted.
		font.Engine.__n3f15e80ae00d018fddd50ecb(text);
		string[] lines = layout.atip;
		PointF[] positions = layout.aikv();
		// The decoration positions below subtract positions[0].Y again, so they are measured from
		// the first line.
		y += positions[0].Y;
		Emit(new cgd(x, 0f - y));
		float lineX = 0f;
		float previousX = 0f;
		for (int i = 0; i < layout.atim; i++)
		{
			Emit(default(cgg));
			lineX = positions[i].X;
			if (skewAngle != 0f)
			{
				Emit(new cgd((i + 1) * font.GetLineHeight() * (float)Math.Tan(skewAngle * Math.PI / 180.0), 0f));
			}
			// Positions are emitted as differences: lines at X 0, 10 and 4 emit shifts of 10 and
			// -6, and nothing for the first line.
			if (lineX - previousX != 0f)
			{
				Emit(new cgd(lineX - previousX, 0f));
			}
			object[] glyphs = layout.aikx(i);
			Emit(new cgk(glyphs));
			previousX = positions[i].X;
		}
		Emit(new cfv());
		// The synthetic-style restore comes after the block is closed with cfv, so the decorations
		// below are drawn outside the italic skew.
		EndSyntheticStyle(font);
		// In stroke mode the pen also writes its colour space for non-stroking use before the
		// filled decoration bars are drawn.
		if (mode == cia.Stroke)
		{
			CurrentPen.WriteNonStrokeColorSpace(stream, manager);
		}
		// Each line's decorations use that line's text and X; y already includes the first line's
		// offset, and one line height is added.
		for (int j = 0; j < layout.atim; j++)
		{
			DrawTextDecorations(lines[j], font, y + positions[j].Y - positions[0].Y + lineHeight, x + positions[j].X, settings);
		}
	}

	/// <summary>
	/// Null or empty text emits nothing, not even synthetic-style state changes.
	/// </summary>
	private void DrawTextAt(string text, Font2 font, cia mode, float x, float y, Settings settings)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		float skewAngle = BeginSyntheticStyle(font, mode, x, y);
		cic layout = new cic(text, font, settings);
		WriteTextBlock(text, font, mode, x, y, skewAngle, layout, settings);
	}

	/// <summary>
	/// Clips to the box before writing. When a synthetic style was begun, WriteTextBlock's own
	/// restore pops one of the two saved entries and this RestoreState pops the other, so the stack
	/// ends where it started.
	/// </summary>
	private void DrawTextInBox(string text, Font2 font, cia mode, float x, float y, float width, float height, Settings settings)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		float skewAngle = BeginSyntheticStyle(font, mode, x, y);
		SaveState();
		PathBuilder clip = new PathBuilder(FillRule.Winding);
		clip.AddBox(x, y, width, height);
		SetClip(clip);
		cic layout = new cic(text, font, new SizeF(width, height), settings);
		WriteTextBlock(text, font, mode, x, y, skewAngle, layout, settings);
		RestoreState();
	}

	/// <summary>
	/// Draws up to two filled bars for a line, one when font.Embedded is set and one when
	/// font.Subset is set. Length is (measured width + Origin × (characters - 1) + MinValue × aikw
	/// count) × MaxValue / 100. With width 100, Origin 1, 11 characters, MinValue 2, two counted
	/// and MaxValue 100, that gives 114. Thickness is 5% of font size.
	/// </summary>
	private void DrawTextDecorations(string line, Font2 font, float y, float x, Settings settings)
	{
		int spaces = cic.aikw(line);
		float width = (font.MeasureString(line) + settings.Origin * (line.Length - 1) + settings.MinValue * spaces) * settings.MaxValue / 100f;
		if (font.Embedded)
		{
			AddRectangle(x, y + font.GetLineHeight() / 2f - font.Size * 0.15f - settings.Offset + font.GetLineHeight() * (settings.Scale - 1.2f), width, font.Size * 0.05f);
			FillCurrentPath();
		}
		// The first bar sits half a line height below the second; both move by -Offset, and with
		// Scale 1.2 the final term of their y is zero.
		if (!font.Subset)
		{
			return;
		}
		AddRectangle(x, y - font.Size * 0.15f - settings.Offset + font.GetLineHeight() * (settings.Scale - 1.2f), width, font.Size * 0.05f);
		FillCurrentPath();
	}

	/// <summary>
	/// Draws one line of markup. It marks each character with style flags from five tag kinds,
	/// colours and links, removes the markup characters, then groups equal styles into runs drawn
	/// at a running offset. With bounds and settings a run is aligned inside bounds; otherwise it
	/// goes to DrawRun. Returns null when no link was found, else one ceb per link.
	/// </summary>
	private List<ceb> DrawStyledLine(string text, Font2 font, PaintBase brush, float x, float y, PaintBase2 pen = null, bool strokeOnly = false, Settings settings = null, float? width = null, float? height = null, RectangleF? bounds = null)
	{
		List<string> linkUrls = new List<string>();
		List<List<int>> linkRanges = new List<List<int>>();
		List<List<float>> linkPositions = new List<List<float>>();
		List<string> colors = new List<string>();
		List<List<int>> colorRanges = new List<List<int>>();
		float boxLeft = 0f;
		bool boxLeftSet = false;
		// One cea per input character, indexed like text until the markup characters are removed.
		List<cea> chars = new List<cea>();
		List<int> removed = new List<int>();
		for (int c = 0; c < text.Length; c++)
		{
			chars.Add(new cea
			{
				aszr = text[c].ToString()
			});
		}
		// ranges[0] holds content indices and ranges[1] markup indices for one tag kind. The first
		// kind sets aszs and aszw, the second aszs and aszx, and the next three set aszt, aszu and
		// aszv.
		List<List<int>> ranges = ParseTagRanges(text, StringDecryptor.DecryptString("", 61210));
		foreach (int index in ranges[0])
		{
			chars[index].aszs = true;
			chars[index].aszw = true;
		}
		// removed gathers markup indices, in input coordinates, without duplicates.
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		ranges = ParseTagRanges(text, StringDecryptor.DecryptString("", 59453));
		foreach (int index in ranges[0])
		{
			chars[index].aszs = true;
			chars[index].aszx = true;
		}
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		ranges = ParseTagRanges(text, StringDecryptor.DecryptString("", 61357));
		foreach (int index in ranges[0])
		{
			chars[index].aszt = true;
		}
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		ranges = ParseTagRanges(text, StringDecryptor.DecryptString("", 62894));
		foreach (int index in ranges[0])
		{
			chars[index].aszu = true;
		}
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		ranges = ParseTagRanges(text, StringDecryptor.DecryptString("", 60159));
		foreach (int index in ranges[0])
		{
			chars[index].aszv = true;
		}
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		// Colour tags: their markup joins removed, and every index from a range's first entry to
		// its last gets aszy from ParseColor. A range that throws is written to the console and
		// skipped, while the others still apply.
		List<List<int>> colorTags = ParseColors(text, out colors, out colorRanges);
		if (colorTags[1].Count > 0)
		{
			foreach (int index in colorTags[1])
			{
				if (!removed.Contains(index))
				{
					removed.Add(index);
				}
			}
		}
		if (colors.Count > 0)
		{
			for (int colorIndex = 0; colorIndex < colors.Count; colorIndex++)
			{
				try
				{
					for (int k = colorRanges[colorIndex][0]; k <= colorRanges[colorIndex][colorRanges[colorIndex].Count - 1]; k++)
					{
						chars[k].aszy = ParseColor(colors[colorIndex]);
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}
			}
		}
		// Link markup is removed as well; linkRanges keep each link's content indices.
		ranges = ParseLinks(text, out linkUrls, out linkRanges);
		foreach (int index in ranges[1])
		{
			if (!removed.Contains(index))
			{
				removed.Add(index);
			}
		}
		// originalRanges holds the same inner lists as linkRanges, so linkRanges[r][k] =
		// originalRanges[r][k] - 1 decrements in place and repeated hits accumulate. rangeStarts
		// keeps the untouched starts for the comparison. Example: link content at 9 to 12 after
		// markup at 0 to 8 shifts nine times, to 0 to 3.
		List<List<int>> originalRanges = new List<List<int>>();
		originalRanges.AddRange(linkRanges);
		List<int> rangeStarts = new List<int>();
		for (int r = 0; r < originalRanges.Count; r++)
		{
			rangeStarts.Add(originalRanges[r][0]);
		}
		removed.Sort();
		foreach (int index in removed)
		{
			for (int r = 0; r < originalRanges.Count; r++)
			{
				if (index < rangeStarts[r])
				{
					for (int k = 0; k < originalRanges[r].Count; k++)
					{
						linkRanges[r][k] = originalRanges[r][k] - 1;
					}
				}
			}
		}
		// Removing from the highest index down keeps the lower indices valid during the loop.
		removed.Sort();
		for (int r = removed.Count - 1; r >= 0; r--)
		{
			chars.RemoveAt(removed[r]);
		}
		cea current = new cea();
		string run = "";
		float offset = 0f;
		// Total width of all runs, used only for alignment inside bounds; a null settings falls
		// back to a new default Settings.
		float totalWidth = MeasureRuns(chars, font, settings ?? new Settings());
		for (int r = 0; r < linkRanges.Count; r++)
		{
			linkPositions.Add(new List<float>());
		}
		for (int i = 0; i < chars.Count; i++)
		{
			if (i == 0)
			{
				current = chars[i];
			}
			// A link's start is measured before character i is added and its end after it, both
			// from the line's left edge via offset.
			for (int l = 0; l < linkRanges.Count; l++)
			{
				if (i == linkRanges[l][0])
				{
					Font2 startFont = new Font2(font.Name, font.Size, current.aszs, current.aszt, current.aszu, current.aszv);
					float start;
					if (settings == null)
					{
						SizeF size = MeasureText(run, startFont);
						start = offset + size.Width;
					}
					else
					{
						start = offset + MeasureTextWidth(run, startFont, settings);
					}
					linkPositions[l].Add(start);
				}
				if (i == linkRanges[l][linkRanges[l].Count - 1])
				{
					Font2 endFont = new Font2(font.Name, font.Size, current.aszs, current.aszt, current.aszu, current.aszv);
					float end;
					if (settings == null)
					{
						SizeF size = MeasureText(run + chars[i].aszr, endFont);
						end = offset + size.Width;
					}
					else
					{
						end = offset + MeasureTextWidth(run + chars[i].aszr, endFont, settings);
					}
					linkPositions[l].Add(end);
				}
			}
			// A style change closes the run collected so far. The run's font adds the run's flags
			// to those the base font already has.
			if (!HasSameStyle(current, chars[i], font) && run != "")
			{
				Font2 runFont = new Font2(font.Name, font.Size, font.Bold || current.aszs, font.Italic || current.aszt, font.Embedded || current.aszu, font.Subset || current.aszv);
				float runWidth = 0f;
				if (settings == null)
				{
					runWidth = MeasureText(run, runFont).Width;
				}
				else
				{
					runWidth = MeasureTextWidth(run, runFont, settings);
				}
				// Aligned path, where the left edge comes from settings.Direction and totalWidth.
				// With box left 10, width 200 and totalWidth 120, Center gives 50, Right 90, and
				// Left or Justify 10. boxLeft keeps the first run's value for the link
				// annotations.
				if (bounds.HasValue && settings != null)
				{
					RectangleF box = bounds.Value;
					HorizontalAlignment savedDirection = settings.Direction;
					float left = 0f;
					if (settings.Direction == HorizontalAlignment.Center)
					{
						left = box.Left + (box.Width - totalWidth) / 2f;
					}
					else if (settings.Direction == HorizontalAlignment.Right)
					{
						left = box.Left + box.Width - totalWidth;
					}
					else if (settings.Direction == HorizontalAlignment.Left)
					{
						left = box.Left;
					}
					else if (settings.Direction == HorizontalAlignment.Justify)
					{
						left = box.Left;
					}
					if (!boxLeftSet)
					{
						boxLeft = left;
						boxLeftSet = true;
					}
					// The paint mode follows which paints were given; with neither, it is Fill.
					cia mode;
					if (brush == null && pen != null)
					{
						mode = cia.Stroke;
					}
					else if (pen == null && brush != null)
					{
						mode = cia.Fill;
					}
					else if (pen != null && brush != null)
					{
						mode = cia.FillStroke;
					}
					else
					{
						mode = cia.Fill;
					}
					// aszy is split on a separator into red, green, blue and a fourth value used
					// as Tint or Opacity. Brush and pen take the colour according to which of them
					// were given, and aszw or aszx forces both.
					if (current.aszy != "")
					{
						string[] parts = current.aszy.Split(Convert.ToChar(StringDecryptor.DecryptString("", 57403)));
						ColorSpace color = new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]));
						if (brush != null && pen == null)
						{
							CurrentBrush = new TintedColor(color)
							{
								Tint = Convert.ToByte(parts[3])
							};
						}
						else if (pen != null && brush == null)
						{
							CurrentPen = new ColoredPaint(color)
							{
								Opacity = Convert.ToByte(parts[3])
							};
						}
						else if (pen != null && brush != null)
						{
							CurrentBrush = new TintedColor(color)
							{
								Tint = Convert.ToByte(parts[3])
							};
							CurrentPen = new ColoredPaint(color)
							{
								Opacity = Convert.ToByte(parts[3])
							};
						}
						if (current.aszw || current.aszx)
						{
							CurrentBrush = new TintedColor(color)
							{
								Tint = Convert.ToByte(parts[3])
							};
							CurrentPen = new ColoredPaint(color)
							{
								Opacity = Convert.ToByte(parts[3])
							};
						}
					}
					else if (current.aszw || current.aszx)
					{
						// Without a colour but with aszw or aszx, both paints take the given
						// paint's colour and tint. Here brush must be a TintedColor and pen a
						// ColoredPaint, or the explicit casts throw InvalidCastException.
						ColorSpace color = new RgbColor(0, 0, 0);
						float tint = 100f;
						if (brush != null && pen == null)
						{
							color = ((TintedColor)brush).ColorSpace;
							tint = ((TintedColor)brush).Tint;
						}
						else if (pen != null && brush == null)
						{
							color = ((ColoredPaint)pen).ColorSpace;
							tint = ((ColoredPaint)pen).Opacity;
						}
						else if (pen != null && brush != null)
						{
							color = ((TintedColor)brush).ColorSpace;
							tint = ((TintedColor)brush).Tint;
						}
						CurrentBrush = new TintedColor(color)
						{
							Tint = tint
						};
						CurrentPen = new ColoredPaint(color)
						{
							Opacity = tint
						};
					}
					// Vertical placement comes from the box and settings.Fill, not from y. Center
					// gives box.Top + (box.Height - line height) / 2, so height 100 and line
					// height 20 give Top + 40. Any other Fill value leaves 0.
					float textX = left + offset;
					float textY = 0f;
					if (settings.Fill == VerticalAlignment.Top)
					{
						textY = box.Top;
					}
					else if (settings.Fill == VerticalAlignment.Bottom)
					{
						textY = box.Top + box.Height - font.GetLineHeight();
					}
					else if (settings.Fill == VerticalAlignment.Center)
					{
						textY = box.Top + (box.Height / 2f + font.GetLineHeight() / 2f) - font.GetLineHeight();
					}
					// Justify stretches each run by box width over total width: a 60-wide run of a
					// 120 total in a 200 box gets 100, clipped to a box (line height + 2) × Scale
					// tall. A totalWidth at or above the box width is drawn unstretched.
					if (settings.Direction == HorizontalAlignment.Justify && totalWidth > 0f && totalWidth < box.Width)
					{
						float stretchedWidth = runWidth * box.Width / totalWidth;
						float boxHeight = (font.GetLineHeight() + 2f) * settings.Scale;
						DrawTextInBox(run, runFont, mode, textX, textY, stretchedWidth, boxHeight, settings);
						runWidth = stretchedWidth;
					}
					else
					{
						DrawTextAt(run, runFont, mode, textX, textY, settings);
					}
					// Only a run with its own colour puts the caller's brush and pen back
					// afterwards.
					if (current.aszy != "")
					{
						if (brush != null)
						{
							CurrentBrush = brush;
						}
						if (pen != null)
						{
							CurrentPen = pen;
						}
					}
					settings.Direction = savedDirection;
				}
				else
				{
					// Unaligned path: DrawRun places the run at x + offset.
					DrawRun(run, current, runFont, brush, offset, x, y, pen, strokeOnly, settings, width, height);
				}
				// offset advances by the width actually used, including a justify stretch.
				offset += runWidth;
				run = chars[i].aszr;
				current = chars[i];
			}
			else
			{
				run += chars[i].aszr;
			}
		}
		// The loop draws a run only when the style changes, so the last run is drawn here under
		// the same rules.
		Font2 finalFont = new Font2(font.Name, font.Size, font.Bold || current.aszs, font.Italic || current.aszt, font.Embedded || current.aszu, font.Subset || current.aszv);
		float finalWidth = 0f;
		if (settings == null)
		{
			finalWidth = MeasureText(run, finalFont).Width;
		}
		else
		{
			finalWidth = MeasureTextWidth(run, finalFont, settings);
		}
		if (bounds.HasValue && settings != null)
		{
			RectangleF box = bounds.Value;
			HorizontalAlignment savedDirection = settings.Direction;
			float left = 0f;
			if (settings.Direction == HorizontalAlignment.Center)
			{
				left = box.Left + (box.Width - totalWidth) / 2f;
			}
			else if (settings.Direction == HorizontalAlignment.Right)
			{
				left = box.Left + box.Width - totalWidth;
			}
			else if (settings.Direction == HorizontalAlignment.Left)
			{
				left = box.Left;
			}
			else if (settings.Direction == HorizontalAlignment.Justify)
			{
				left = box.Left;
			}
			if (!boxLeftSet)
			{
				boxLeft = left;
				boxLeftSet = true;
			}
			cia mode;
			if (brush == null && pen != null)
			{
				mode = cia.Stroke;
			}
			else if (pen == null && brush != null)
			{
				mode = cia.Fill;
			}
			else if (pen != null && brush != null)
			{
				mode = cia.FillStroke;
			}
			else
			{
				mode = cia.Fill;
			}
			if (current.aszy != "")
			{
				string[] parts = current.aszy.Split(Convert.ToChar(StringDecryptor.DecryptString("", 57403)));
				ColorSpace color = new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]));
				if (brush != null && pen == null)
				{
					CurrentBrush = new TintedColor(color)
					{
						Tint = Convert.ToByte(parts[3])
					};
				}
				else if (pen != null && brush == null)
				{
					CurrentPen = new ColoredPaint(color)
					{
						Opacity = Convert.ToByte(parts[3])
					};
				}
				else if (pen != null && brush != null)
				{
					CurrentBrush = new TintedColor(color)
					{
						Tint = Convert.ToByte(parts[3])
					};
					CurrentPen = new ColoredPaint(color)
					{
						Opacity = Convert.ToByte(parts[3])
					};
				}
				if (current.aszw || current.aszx)
				{
					CurrentBrush = new TintedColor(color)
					{
						Tint = Convert.ToByte(parts[3])
					};
					CurrentPen = new ColoredPaint(color)
					{
						Opacity = Convert.ToByte(parts[3])
					};
				}
			}
			else if (current.aszw || current.aszx)
			{
				ColorSpace color = new RgbColor(0, 0, 0);
				float tint = 100f;
				if (brush != null && pen == null)
				{
					color = ((TintedColor)brush).ColorSpace;
					tint = ((TintedColor)brush).Tint;
				}
				else if (pen != null && brush == null)
				{
					color = ((ColoredPaint)pen).ColorSpace;
					tint = ((ColoredPaint)pen).Opacity;
				}
				else if (pen != null && brush != null)
				{
					color = ((TintedColor)brush).ColorSpace;
					tint = ((TintedColor)brush).Tint;
				}
				CurrentBrush = new TintedColor(color)
				{
					Tint = tint
				};
				CurrentPen = new ColoredPaint(color)
				{
					Opacity = tint
				};
			}
			float textX = left + offset;
			float textY = 0f;
			if (settings.Fill == VerticalAlignment.Top)
			{
				textY = box.Top;
			}
			else if (settings.Fill == VerticalAlignment.Bottom)
			{
				textY = box.Top + box.Height - font.GetLineHeight();
			}
			else if (settings.Fill == VerticalAlignment.Center)
			{
				textY = box.Top + (box.Height / 2f + font.GetLineHeight() / 2f) - font.GetLineHeight();
			}
			if (settings.Direction == HorizontalAlignment.Justify && totalWidth > 0f && totalWidth < box.Width)
			{
				float stretchedWidth = finalWidth * box.Width / totalWidth;
				float boxHeight = (font.GetLineHeight() + 2f) * settings.Scale;
				DrawTextInBox(run, finalFont, mode, textX, textY, stretchedWidth, boxHeight, settings);
				finalWidth = stretchedWidth;
			}
			else
			{
				DrawTextAt(run, finalFont, mode, textX, textY, settings);
			}
			if (current.aszy != "")
			{
				if (brush != null)
				{
					CurrentBrush = brush;
				}
				if (pen != null)
				{
					CurrentPen = pen;
				}
			}
			settings.Direction = savedDirection;
		}
		else
		{
			DrawRun(run, current, finalFont, brush, offset, x, y, pen, strokeOnly, settings, width, height);
		}
		// Targets that IsLocalTarget rejects are normalized here. atac keeps the y passed in, ataa
		// the start and end offsets, and atab the aligned left edge, which stays 0 when unaligned.
		if (linkUrls.Count <= 0)
		{
			return null;
		}
		List<ceb> links = new List<ceb>();
		for (int l = 0; l < linkUrls.Count; l++)
		{
			ceb link = new ceb();
			link.atac = y;
			string url = linkUrls[l];
			if (!IsLocalTarget(url))
			{
				url = NormalizeUrl(url);
			}
			link.aszz = url;
			link.ataa = linkPositions[l];
			link.atab = boxLeft;
			links.Add(link);
		}
		return links;
	}

	/// <summary>
	/// Draws markup at a point. It lays the text out with Settings.Instance, balances the seven tag
	/// kinds when there is more than one line, and draws each line with DrawStyledLine. Line i is
	/// placed at y + i × (Scale + line height); with Scale 1.2 and line height 14 the step is 15.2.
	/// </summary>
	private void DrawMarkup(string text, Font2 font, PaintBase brush, float x, float y, ref PdfPage page)
	{
		CurrentBrush = brush;
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		Settings settings = Settings.Instance;
		cic layout = new cic(text, font, settings);
		float lineHeight = layout.atio.Height;
		List<string> lines = new List<string>();
		int count = layout.atip.Length;
		for (int i = 0; i < count; i++)
		{
			lines.Add(layout.atip[i]);
		}
		// BalanceTags closes the tags still open at each line end and reopens them on the next
		// line, so each line parses on its own.
		if (lines.Count > 1)
		{
			string[] tags = new string[7]
			{
				StringDecryptor.DecryptString("", 62708),
				StringDecryptor.DecryptString("", 62101),
				StringDecryptor.DecryptString("", 63268),
				StringDecryptor.DecryptString("", 58707),
				StringDecryptor.DecryptString("", 58743),
				StringDecryptor.DecryptString("", 60389),
				StringDecryptor.DecryptString("", 59899)
			};
			foreach (string tag in tags)
			{
				lines = BalanceTags(lines, tag);
			}
		}
		int lineIndex = 0;
		foreach (string line in lines)
		{
			List<ceb> links = DrawStyledLine(line, font, brush, x, y + lineIndex * (settings.Scale + lineHeight));
			if (links != null)
			{
				for (int j = 0; j < links.Count; j++)
				{
					string url = links[j].aszz;
					TextField target = null;
					// Local targets become a TextField built from the string. Others are
					// normalized and parsed as a Uri, which throws UriFormatException if the
					// result is not a valid absolute URI.
					if (IsLocalTarget(url))
					{
						target = new TextField(url);
					}
					else
					{
						url = NormalizeUrl(url);
						target = new TextField(new Uri(url));
					}
					// The annotation runs from the link's measured start to its end and is 1.2
					// line heights tall; Points is set to Outline, Destination to RGB (0, 0, 255)
					// and Bounds to an empty rectangle.
					LinkAnnotation link = new LinkAnnotation(target, x + links[j].ataa[0], y + lineIndex * (settings.Scale + lineHeight), links[j].ataa[1] - links[j].ataa[0], lineHeight * 6f / 5f);
					link.Points = PointsValue.Outline;
					link.Destination = new RgbColor(0, 0, 255);
					link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
					page.Annotations.Add(link);
				}
			}
			lineIndex++;
		}
	}

	/// <summary>
	/// Leaves url unchanged when it already contains the first marker. Otherwise, if it contains
	/// both of the other markers, urlScheme is prepended unless the lowercased url already holds
	/// it; failing that, a different fixed prefix is prepended.
	/// </summary>
	private string NormalizeUrl(string url)
	{
		if (!url.Contains(StringDecryptor.DecryptString("", 60932)))
		{
			if (url.Contains(StringDecryptor.DecryptString("", 59814)) && url.Contains(StringDecryptor.DecryptString("", 58000)))
			{
				if (!url.ToLower().Contains(urlScheme))
				{
					url = urlScheme + url;
				}
			}
			else
			{
				url = StringDecryptor.DecryptString("", 63472) + url;
			}
		}
		return url;
	}

	/// <summary>
	/// Case-insensitive substring test against the six localPrefixes; a null target throws
	/// NullReferenceException from ToLower.
	/// </summary>
	private bool IsLocalTarget(string target)
	{
		target = target.ToLower();
		for (int i = 0; i < localPrefixes.Length; i++)
		{
			if (target.Contains(localPrefixes[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Finds link tags and returns [content indices, markup indices] in input coordinates, with
	/// each link's target in urls and its content indices in ranges. Empty text, unequal opening
	/// and closing counts, or no links return the two empty lists. An exception is written to the
	/// console, and whatever result holds at that moment is returned.
	/// </summary>
	private List<List<int>> ParseLinks(string text, out List<string> urls, out List<List<int>> ranges)
	{
		string tag = StringDecryptor.DecryptString("", 57347);
		List<List<int>> result = new List<List<int>>();
		List<int> markup = new List<int>();
		List<int> content = new List<int>();
		urls = new List<string>();
		ranges = new List<List<int>>();
		result.Add(content);
		result.Add(markup);
		try
		{
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			string openPattern = StringDecryptor.DecryptString("", 58232) + tag + StringDecryptor.DecryptString("", 57738);
			string closePattern = StringDecryptor.DecryptString("", 63174) + tag + StringDecryptor.DecryptString("", 57738);
			int openCount = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase).Count;
			int closeCount = Regex.Matches(text, closePattern, RegexOptions.IgnoreCase).Count;
			if (openCount != closeCount)
			{
				return result;
			}
			if (openCount == 0)
			{
				return result;
			}
			// The lists are added again at the end, so result is emptied here.
			result.Clear();
			List<int[]> spans = new List<int[]>();
			int consumed = 0;
			// Works on a shrinking copy of text; consumed counts the characters cut off and is
			// added back to turn local indices into input indices.
			while (Regex.Matches(text, openPattern, RegexOptions.IgnoreCase).Count > 0)
			{
				int openIndex = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase)[0].Index;
				int contentStart = -1;
				// Scans forward from the opening match for the terminator character. contentStart
				// becomes the absolute index just after it, and every index from the tag start up
				// to there is markup; without a match within MaxTagScan it stays -1.
				for (int k = 1; k < MaxTagScan; k++)
				{
					if (text.Substring(openIndex + k, 1) == StringDecryptor.DecryptString("", 60521))
					{
						contentStart = consumed + openIndex + k + 1;
						for (int m = consumed + openIndex; m < contentStart; m++)
						{
							markup.Add(m);
						}
						break;
					}
				}
				MatchCollection closings = Regex.Matches(text, closePattern, RegexOptions.IgnoreCase);
				Match closing = closings[0];
				// closeIndex is the last content character in local coordinates, one before the
				// closing match.
				int closeIndex = closing.Index - 1;
				// Only a link with content reads its attribute. It takes the text from the
				// 4-character name found after the tag start up to just before the terminator,
				// keeps the part after the separator, trims it, and drops the first and last
				// characters.
				if (contentStart < consumed + closeIndex)
				{
					for (int k = 1; k < MaxTagScan; k++)
					{
						string attributeName = text.Substring(openIndex + k, 4);
						if (attributeName.ToLower() == StringDecryptor.DecryptString("", 59908))
						{
							string attribute = text.Substring(openIndex + k, contentStart - openIndex - k - 1 - consumed);
							string value = attribute.Split(Convert.ToChar(StringDecryptor.DecryptString("", 62926)))[1].Trim();
							urls.Add(value.Substring(1, value.Length - 2));
							break;
						}
					}
				}
				// Span is [first content index, last content index, closing length + 1], all
				// absolute. An opening tag at 0 to 8, content at 9 to 12 and a 4-character closing
				// match give [9, 12, 5].
				spans.Add(new int[3]
				{
					contentStart,
					consumed + closeIndex,
					closing.Length + 1
				});
				// Cuts everything up to the end of this closing match, so the next iteration finds
				// the next link.
				text = ((text.Length > closeIndex + closing.Length + 1) ? text.Substring(closeIndex + closing.Length + 1) : "");
				consumed += closeIndex + closing.Length + 1;
			}
			foreach (int[] span in spans)
			{
				List<int> range = new List<int>();
				for (int k = span[0]; k <= span[1]; k++)
				{
					content.Add(k);
					range.Add(k);
				}
				if (range.Count > 0)
				{
					ranges.Add(range);
				}
				// Marks the closing-tag indices span[1] + 1 to span[1] + span[2] - 1; in the
				// example above, 13 to 16.
				for (int k = span[1] + 1; k < span[1] + span[2]; k++)
				{
					markup.Add(k);
				}
			}
			// content is appended only when it is non-empty, and markup always follows.
			if (content.Count > 0)
			{
				result.Add(content);
			}
			result.Add(markup);
			return result;
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.ToString());
			return result;
		}
	}

	/// <summary>
	/// Same scan as ParseLinks, but for colour tags. The attribute is a 5-character name, and its
	/// trimmed value is replaced by the part after the leading character when it starts with either
	/// of two prefixes. Unlike ParseLinks, the content list is always returned and the markup list
	/// is sorted.
	/// </summary>
	private List<List<int>> ParseColors(string text, out List<string> colors, out List<List<int>> ranges)
	{
		string tag = StringDecryptor.DecryptString("", 61482);
		List<List<int>> result = new List<List<int>>();
		List<int> markup = new List<int>();
		List<int> content = new List<int>();
		colors = new List<string>();
		ranges = new List<List<int>>();
		result.Add(content);
		result.Add(markup);
		try
		{
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			string openPattern = string.Concat(StringDecryptor.DecryptString("", 62875), tag, StringDecryptor.DecryptString("", 57507));
			string closePattern = string.Concat(StringDecryptor.DecryptString("", 58646), tag, StringDecryptor.DecryptString("", 57507));
			int openCount = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase).Count;
			int closeCount = Regex.Matches(text, closePattern, RegexOptions.IgnoreCase).Count;
			if (openCount != closeCount)
			{
				return result;
			}
			if (openCount == 0)
			{
				return result;
			}
			result.Clear();
			List<int[]> spans = new List<int[]>();
			int consumed = 0;
			while (Regex.Matches(text, openPattern, RegexOptions.IgnoreCase).Count > 0)
			{
				int openIndex = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase)[0].Index;
				int contentStart = -1;
				for (int k = 1; k < MaxTagScan; k++)
				{
					if (text.Substring(openIndex + k, 1) == StringDecryptor.DecryptString("", 59037))
					{
						contentStart = consumed + openIndex + k + 1;
						for (int m = consumed + openIndex; m < contentStart; m++)
						{
							markup.Add(m);
						}
						break;
					}
				}
				for (int k = 1; k < MaxTagScan; k++)
				{
					string attributeName = text.Substring(openIndex + k, 5);
					if (attributeName.ToLower() == StringDecryptor.DecryptString("", 60595))
					{
						string attribute = text.Substring(openIndex + k, contentStart - openIndex - k - 1 - consumed);
						string value = attribute.Split(Convert.ToChar(StringDecryptor.DecryptString("", 59357)))[1].Trim();
						if (value.StartsWith(StringDecryptor.DecryptString("", 59756)))
						{
							value = value.Split(Convert.ToChar(StringDecryptor.DecryptString("", 59756)))[1];
						}
						else if (value.StartsWith(StringDecryptor.DecryptString("", 59875)))
						{
							value = value.Split(Convert.ToChar(StringDecryptor.DecryptString("", 59875)))[1];
						}
						colors.Add(value);
						break;
					}
				}
				MatchCollection closings = Regex.Matches(text, closePattern, RegexOptions.IgnoreCase);
				Match closing = closings[0];
				int closeIndex = closing.Index - 1;
				// The text is cut before the span is stored, which does not change the span
				// because closeIndex was computed earlier.
				text = ((text.Length > closeIndex + closing.Length + 1) ? text.Substring(closeIndex + closing.Length + 1) : "");
				spans.Add(new int[3]
				{
					contentStart,
					consumed + closeIndex,
					closing.Length + 1
				});
				consumed += closeIndex + closing.Length + 1;
			}
			foreach (int[] span in spans)
			{
				List<int> range = new List<int>();
				for (int k = span[0]; k <= span[1]; k++)
				{
					content.Add(k);
					range.Add(k);
				}
				ranges.Add(range);
				for (int k = span[1] + 1; k < span[1] + span[2]; k++)
				{
					markup.Add(k);
				}
			}
			result.Add(content);
			markup.Sort();
			result.Add(markup);
			return result;
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.ToString());
			return result;
		}
	}

	/// <summary>
	/// Finds one tag kind in the unmodified text and pairs the i-th opening with the i-th closing
	/// by order. Content is everything between them, and markup is both tags. An opening at 3 of
	/// length 3 and a closing at 10 of length 4 give markup 3 to 5 and 10 to 13, and content 6 to
	/// 9.
	/// </summary>
	private List<List<int>> ParseTagRanges(string text, string tag)
	{
		List<List<int>> result = new List<List<int>>();
		List<int> markup = new List<int>();
		List<int> content = new List<int>();
		result.Add(content);
		result.Add(markup);
		try
		{
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			string openPattern = StringDecryptor.DecryptString("", 58069) + tag + StringDecryptor.DecryptString("", 59517);
			MatchCollection openings = Regex.Matches(text, openPattern, RegexOptions.IgnoreCase);
			int openCount = openings.Count;
			MatchCollection closings = Regex.Matches(text, StringDecryptor.DecryptString("", 58771) + tag + StringDecryptor.DecryptString("", 59517), RegexOptions.IgnoreCase);
			int closeCount = closings.Count;
			if (openCount != closeCount)
			{
				return result;
			}
			if (openCount == 0)
			{
				return result;
			}
			result.Clear();
			for (int i = 0; i < openCount; i++)
			{
				for (int k = openings[i].Index; k < openings[i].Index + openings[i].Length; k++)
				{
					markup.Add(k);
				}
				for (int k = openings[i].Index + openings[i].Length; k < closings[i].Index; k++)
				{
					content.Add(k);
				}
			}
			for (int i = 0; i < closeCount; i++)
			{
				for (int k = closings[i].Index; k <= closings[i].Index + closings[i].Length - 1; k++)
				{
					markup.Add(k);
				}
			}
			result.Add(content);
			result.Add(markup);
			return result;
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.ToString());
			return result;
		}
	}

	/// <summary>
	/// A flag difference is ignored when the base font already has that flag, because the run font
	/// ORs it in anyway; colours must match exactly. With a bold base font, characters that differ
	/// only in aszs stay in one run.
	/// </summary>
	private bool HasSameStyle(cea first, cea second, Font2 font)
	{
		if (!font.Bold && first.aszs != second.aszs)
		{
			return false;
		}
		if (!font.Italic && first.aszt != second.aszt)
		{
			return false;
		}
		if (!font.Embedded && first.aszu != second.aszu)
		{
			return false;
		}
		if (!font.Subset && first.aszv != second.aszv)
		{
			return false;
		}
		return first.aszy == second.aszy;
	}

	/// <summary>
	/// Turns a colour value into the formatted R, G, B and alpha string that DrawStyledLine and
	/// DrawRun split. Null, or a value cdz.ahfj rejects after a fixed string is removed, gives a
	/// fixed default string. Alpha runs from 0 to 100 and defaults to 100.
	/// </summary>
	private static string ParseColor(string value)
	{
		if (value == null)
		{
			return StringDecryptor.DecryptString("", 58049);
		}
		value = value.Replace(StringDecryptor.DecryptString("", 63719), "");
		if (!new cdz().ahfj(value))
		{
			return StringDecryptor.DecryptString("", 58049);
		}
		Color color;
		int alpha = 100;
		if (value.StartsWith(StringDecryptor.DecryptString("", 60692)))
		{
			try
			{
				// Nine characters: characters 1 and 2 are alpha in hex, scaled to 0 to 100 with
				// integer division (80 hex, which is 128, gives 50), and the last six are the
				// colour.
				if (value.Length == 9)
				{
					alpha = Convert.ToInt32(value.Substring(1, 2), 16) * 100 / 255;
					string hex = StringDecryptor.DecryptString("", 60692) + value.Substring(3, 6);
					color = ColorTranslator.FromHtml(hex);
				}
				else if (value.Length == 5)
				{
					string digit = char.ToString(value[1]);
					alpha = Convert.ToInt32(digit + digit, 16) * 100 / 255;
					string hex = StringDecryptor.DecryptString("", 60692) + value.Substring(2, 3);
					color = ColorTranslator.FromHtml(hex);
				}
				else
				{
					color = ColorTranslator.FromHtml(value);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
				return StringDecryptor.DecryptString("", 58049);
			}
		}
		else
		{
			// Without the prefix the value is treated as a colour name; Color.FromName gives zero
			// components for an unknown name.
			color = Color.FromName(value);
		}
		return string.Format(StringDecryptor.DecryptString("", 58746), color.R, color.G, color.B, alpha);
	}

	/// <summary>
	/// Makes each line self-contained for one tag kind. A line with more openings than closings
	/// gets closings appended, and its unclosed openings, most recent first, are prepended to the
	/// next line. Lines come back unchanged when the joined text has no openings or unequal totals,
	/// or when an exception occurs.
	/// </summary>
	private List<string> BalanceTags(List<string> lines, string tag)
	{
		string joined = string.Join(StringDecryptor.DecryptString("", 58495), lines.ToArray());
		string openPattern = StringDecryptor.DecryptString("", 61041) + tag + StringDecryptor.DecryptString("", 59899);
		string closePattern = StringDecryptor.DecryptString("", 60652) + tag + StringDecryptor.DecryptString("", 59899);
		MatchCollection openings = Regex.Matches(joined, openPattern, RegexOptions.IgnoreCase);
		if (openings.Count == 0)
		{
			return lines;
		}
		MatchCollection closings = Regex.Matches(joined, closePattern, RegexOptions.IgnoreCase);
		if (openings.Count != closings.Count)
		{
			return lines;
		}
		try
		{
			List<string> result = new List<string>();
			string suffix = "";
			string carry = "";
			int count = lines.Count;
			for (int i = 0; i < count; i++)
			{
				suffix = "";
				string line = lines[i];
				line = carry + line;
				carry = "";
				MatchCollection lineOpenings = Regex.Matches(line, openPattern, RegexOptions.IgnoreCase);
				MatchCollection lineClosings = Regex.Matches(line, closePattern, RegexOptions.IgnoreCase);
				int unclosed = lineOpenings.Count - lineClosings.Count;
				List<string> openTags = new List<string>();
				for (int k = lineOpenings.Count - 1; k >= 0; k--)
				{
					openTags.Add(line.Substring(lineOpenings[k].Index, lineOpenings[k].Length));
				}
				for (int k = 0; k < unclosed; k++)
				{
					carry += openTags[k];
					suffix = suffix + StringDecryptor.DecryptString("", 60652) + tag + StringDecryptor.DecryptString("", 60932);
				}
				result.Add(line + suffix);
			}
			return result;
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.ToString());
			return lines;
		}
	}

	/// <summary>
	/// Width of the widest laid-out line, plus MinValue for each match of a fixed pattern, plus
	/// Origin for each gap between characters. Width 50, 3 matches, MinValue 2, 10 characters and
	/// Origin 0.5 give 60.5. Empty text gives -Origin.
	/// </summary>
	public float MeasureTextWidth(string text, Font2 font, Settings settings)
	{
		cic layout = new cic(text, font, new SizeF(float.MaxValue, float.MaxValue), settings);
		float width = 0f;
		foreach (string line in layout.atip)
		{
			width = Math.Max(width, font.MeasureString(line));
		}
		int spaces = Regex.Matches(text, StringDecryptor.DecryptString("", 62627)).Count;
		width += spaces * settings.MinValue;
		width += (text.Length - 1) * settings.Origin;
		return width;
	}

	/// <summary>
	/// Fill-and-stroke form of DrawMarkup; each line also hands the pen on to DrawStyledLine.
	/// </summary>
	private void DrawMarkupFillStrokeLines(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y, ref PdfPage page)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		Settings settings = Settings.Instance;
		cic layout = new cic(text, font, settings);
		float lineHeight = layout.atio.Height;
		List<string> lines = new List<string>();
		int count = layout.atip.Length;
		for (int i = 0; i < count; i++)
		{
			lines.Add(layout.atip[i]);
		}
		if (lines.Count > 1)
		{
			string[] tags = new string[7]
			{
				StringDecryptor.DecryptString("", 60915),
				StringDecryptor.DecryptString("", 60755),
				StringDecryptor.DecryptString("", 61904),
				StringDecryptor.DecryptString("", 60933),
				StringDecryptor.DecryptString("", 58691),
				StringDecryptor.DecryptString("", 59191),
				StringDecryptor.DecryptString("", 61019)
			};
			foreach (string tag in tags)
			{
				lines = BalanceTags(lines, tag);
			}
		}
		int lineIndex = 0;
		foreach (string line in lines)
		{
			List<ceb> links = DrawStyledLine(line, font, brush, x, y + lineIndex * (settings.Scale + lineHeight), pen);
			if (links != null)
			{
				for (int j = 0; j < links.Count; j++)
				{
					string url = links[j].aszz;
					TextField target = null;
					if (IsLocalTarget(url))
					{
						target = new TextField(url);
					}
					else
					{
						url = NormalizeUrl(url);
						target = new TextField(new Uri(url));
					}
					LinkAnnotation link = new LinkAnnotation(target, x + links[j].ataa[0], y + lineIndex * (settings.Scale + lineHeight), links[j].ataa[1] - links[j].ataa[0], lineHeight * 6f / 5f);
					link.Points = PointsValue.Outline;
					link.Destination = new RgbColor(0, 0, 255);
					link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
					page.Annotations.Add(link);
				}
			}
			lineIndex++;
		}
	}

	/// <summary>
	/// Stroke-only form of DrawMarkup, with brush null and strokeOnly true.
	/// </summary>
	private void DrawMarkupStroked(string text, Font2 font, PaintBase2 pen, float x, float y, ref PdfPage page)
	{
		CurrentPen = pen;
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		Settings settings = Settings.Instance;
		cic layout = new cic(text, font, settings);
		float lineHeight = layout.atio.Height;
		List<string> lines = new List<string>();
		int count = layout.atip.Length;
		for (int i = 0; i < count; i++)
		{
			lines.Add(layout.atip[i]);
		}
		if (lines.Count > 1)
		{
			string[] tags = new string[7]
			{
				StringDecryptor.DecryptString("", 59207),
				StringDecryptor.DecryptString("", 63247),
				StringDecryptor.DecryptString("", 58012),
				StringDecryptor.DecryptString("", 57497),
				StringDecryptor.DecryptString("", 57865),
				StringDecryptor.DecryptString("", 61399),
				StringDecryptor.DecryptString("", 63366)
			};
			foreach (string tag in tags)
			{
				lines = BalanceTags(lines, tag);
			}
		}
		int lineIndex = 0;
		foreach (string line in lines)
		{
			List<ceb> links = DrawStyledLine(line, font, null, x, y + lineIndex * (settings.Scale + lineHeight), pen, true);
			if (links != null)
			{
				for (int j = 0; j < links.Count; j++)
				{
					string url = links[j].aszz;
					TextField target = null;
					if (IsLocalTarget(url))
					{
						target = new TextField(url);
					}
					else
					{
						url = NormalizeUrl(url);
						target = new TextField(new Uri(url));
					}
					LinkAnnotation link = new LinkAnnotation(target, x + links[j].ataa[0], y + lineIndex * (settings.Scale + lineHeight), links[j].ataa[1] - links[j].ataa[0], lineHeight * 6f / 5f);
					link.Points = PointsValue.Outline;
					link.Destination = new RgbColor(0, 0, 255);
					link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
					page.Annotations.Add(link);
				}
			}
			lineIndex++;
		}
	}

	/// <summary>
	/// Like DrawMarkupStroked, but caller Settings drive the layout and each line, and the
	/// annotations move up by settings.Offset.
	/// </summary>
	private void DrawMarkupStrokedWithSettings(string text, Font2 font, PaintBase2 pen, float x, float y, Settings settings, ref PdfPage page)
	{
		CurrentPen = pen;
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		cic layout = new cic(text, font, settings);
		SizeF size = layout.atio;
		float lineHeight = size.Height;
		List<string> lines = new List<string>();
		int count = layout.atip.Length;
		for (int i = 0; i < count; i++)
		{
			lines.Add(layout.atip[i]);
		}
		if (lines.Count > 1)
		{
			string[] tags = new string[7]
			{
				StringDecryptor.DecryptString("", 59665),
				StringDecryptor.DecryptString("", 59835),
				StringDecryptor.DecryptString("", 58655),
				StringDecryptor.DecryptString("", 60819),
				StringDecryptor.DecryptString("", 58081),
				StringDecryptor.DecryptString("", 58490),
				StringDecryptor.DecryptString("", 63091)
			};
			foreach (string tag in tags)
			{
				lines = BalanceTags(lines, tag);
			}
		}
		int lineIndex = 0;
		foreach (string line in lines)
		{
			List<ceb> links = DrawStyledLine(line, font, null, x, y + lineIndex * (settings.Scale + lineHeight), pen, true, settings);
			if (links != null)
			{
				for (int j = 0; j < links.Count; j++)
				{
					string url = links[j].aszz;
					TextField target = null;
					if (IsLocalTarget(url))
					{
						target = new TextField(url);
					}
					else
					{
						url = NormalizeUrl(url);
						target = new TextField(new Uri(url));
					}
					LinkAnnotation link = new LinkAnnotation(target, x + links[j].ataa[0], y + lineIndex * (settings.Scale + lineHeight) - settings.Offset, links[j].ataa[1] - links[j].ataa[0], lineHeight * 6f / 5f);
					link.Points = PointsValue.Outline;
					link.Destination = new RgbColor(0, 0, 255);
					link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
					page.Annotations.Add(link);
				}
			}
			lineIndex++;
		}
	}

	/// <summary>
	/// Sets the pen and hands it to DrawMarkupInBox with a null brush and no bounds.
	/// </summary>
	private void DrawMarkupStrokedInBox(string text, Font2 font, PaintBase2 pen, float x, float y, float width, float height, Settings settings, ref PdfPage page)
	{
		CurrentPen = pen;
		DrawMarkupInBox(text, font, null, x, y, width, height, pen, settings, null, ref page);
	}

	/// <summary>
	/// Shared path for boxes and rectangles. With width and height, it wraps the tag-free text to
	/// the box, restores the markup in each wrapped line and draws each line at its laid-out
	/// position. With bounds, each line is aligned inside that rectangle; otherwise lines follow
	/// the default layout. Link annotations are placed to match whichever mode was used.
	/// </summary>
	private void DrawMarkupInBox(string text, Font2 font, PaintBase brush, float x, float y, float? width, float? height, PaintBase2 pen, Settings settings, RectangleF? bounds, ref PdfPage page)
	{
		if (brush != null)
		{
			CurrentBrush = brush;
		}
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		cic layout = new cic(text, font, settings);
		float lineHeight = font.GetLineHeight();
		List<string> wrappedLines = new List<string>();
		PointF[] positions = null;
		if (width.HasValue && height.HasValue)
		{
			// markup holds the tag matches in the text with a separator string removed, so their
			// indices are in that coordinate space; plain is the text with the tags stripped, and
			// plain is what gets wrapped.
			MatchCollection markup = Regex.Matches(text.Replace(StringDecryptor.DecryptString("", 58940), ""), StringDecryptor.DecryptString("", 61498));
			string plain = Regex.Replace(text, StringDecryptor.DecryptString("", 61498), string.Empty);
			layout = new cic(plain, font, new SizeF(width.Value, height.Value), settings);
			// Line positions are read only when Scale differs from 1.2; otherwise positions stays
			// null and the per-line fallbacks below are used.
			if (settings.Scale != 1.2f)
			{
				positions = layout.aikv();
			}
			string remaining = plain.Replace(StringDecryptor.DecryptString("", 58940), "");
			List<string> plainLines = new List<string>();
			// Splits plain into consecutive pieces by finding each wrapped line in what remains,
			// with skipped characters joining the piece. If the pieces do not rebuild plain, a
			// message is written and nothing is drawn.
			foreach (string layoutLine in layout.atip)
			{
				string stripped = layoutLine.Replace(StringDecryptor.DecryptString("", 58940), "");
				int position = remaining.IndexOf(stripped);
				if (position >= 0)
				{
					plainLines.Add(remaining.Substring(0, stripped.Length + position));
					remaining = remaining.Remove(0, stripped.Length + position);
				}
			}
			if (string.Join("", plainLines.ToArray()) != plain.Replace(StringDecryptor.DecryptString("", 58940), ""))
			{
				Console.WriteLine(StringDecryptor.DecryptString("", 60563));
				return;
			}
			// lineStarts begins with 0, plus another 0 for each leading character removed while
			// text still starts with the separator; later entries are line starts in source
			// coordinates.
			List<int> lineStarts = new List<int>();
			lineStarts.Add(0);
			for (string rest = text; rest.StartsWith(StringDecryptor.DecryptString("", 58940)); rest = rest.Remove(0, 1))
			{
				lineStarts.Add(0);
			}
			List<int> inserted = new List<int>();
			List<int> markupIndices = new List<int>();
			for (int m = 0; m < markup.Count; m++)
			{
				for (int k = markup[m].Index; k < markup[m].Index + markup[m].Length; k++)
				{
					markupIndices.Add(k);
				}
			}
			// Walks source, skipping markup indices, until the trimmed accumulated text equals the
			// trimmed plain line; the index after that becomes the next line's start.
			string accumulated = "";
			int consumed = 0;
			string source = text.Replace(StringDecryptor.DecryptString("", 58940), "");
			foreach (string plainLine in plainLines)
			{
				accumulated = "";
				int lastStart = lineStarts[lineStarts.Count - 1];
				for (int k = consumed; k < source.Length; k++)
				{
					if (!markupIndices.Contains(k))
					{
						accumulated += source.Substring(k, 1);
					}
					if (accumulated.TrimStart() == plainLine.TrimStart())
					{
						lineStarts.Add(lastStart + k - consumed + 1);
						consumed = k + 1;
						break;
					}
				}
			}
			// Puts each tag match back into the line whose start range holds its index.
			// insertedLength, the total length of earlier restored lines, turns the source index
			// into a position inside this line, and the last line takes every remaining match from
			// its start onward.
			int insertedLength = 0;
			for (int l = 0; l < plainLines.Count; l++)
			{
				string restored = plainLines[l];
				for (int m = 0; m < markup.Count; m++)
				{
					if (!inserted.Contains(m))
					{
						bool beforeNextLine = l == plainLines.Count - 1 || markup[m].Index < lineStarts[l + 1];
						if ((markup[m].Index >= lineStarts[l]) & beforeNextLine)
						{
							restored = restored.Insert(markup[m].Index - insertedLength, markup[m].Value);
							inserted.Add(m);
						}
					}
				}
				wrappedLines.Add(restored);
				insertedLength += restored.Length;
			}
		}
		List<string> lines = new List<string>();
		int count = layout.atip.Length;
		// Lines are trimmed; without width and height they come directly from the default layout.
		if (!width.HasValue || !height.HasValue)
		{
			for (int i = 0; i < count; i++)
			{
				lines.Add(layout.atip[i].Trim());
			}
		}
		else
		{
			for (int i = 0; i < wrappedLines.Count; i++)
			{
				lines.Add(wrappedLines[i].Trim());
			}
		}
		if (lines.Count > 1)
		{
			string[] tags = new string[7]
			{
				StringDecryptor.DecryptString("", 62546),
				StringDecryptor.DecryptString("", 59514),
				StringDecryptor.DecryptString("", 59010),
				StringDecryptor.DecryptString("", 60383),
				StringDecryptor.DecryptString("", 58584),
				StringDecryptor.DecryptString("", 57755),
				StringDecryptor.DecryptString("", 60116)
			};
			foreach (string tag in tags)
			{
				lines = BalanceTags(lines, tag);
			}
		}
		int lineIndex = 0;
		foreach (string line in lines)
		{
			List<ceb> links = new List<ceb>();
			// The line step here uses font.GetLineHeight rather than the layout height that
			// DrawMarkup uses.
			float lineOffset = lineIndex * (settings.Scale + lineHeight);
			if (!width.HasValue || !height.HasValue)
			{
				// Without a box size, each line goes to DrawStyledLine at (x, y + offset), aligned
				// inside bounds when given; strokeOnly is true exactly when brush is null.
				if (!bounds.HasValue)
				{
					links = DrawStyledLine(line, font, brush, x, y + lineOffset, pen, brush == null, settings);
				}
				else
				{
					RectangleF box = bounds.Value;
					HorizontalAlignment savedDirection = settings.Direction;
					if (brush != null && pen == null)
					{
						links = DrawStyledLine(line, font, brush, x, y + lineOffset, pen, brush == null, settings, null, null, box);
					}
					else if (brush == null && pen != null)
					{
						links = DrawStyledLine(line, font, null, x, y + lineOffset, pen, brush == null, settings, null, null, box);
					}
					else if (brush != null && pen != null)
					{
						links = DrawStyledLine(line, font, brush, x, y + lineOffset, pen, brush == null, settings, null, null, box);
					}
					else
					{
						links = DrawStyledLine(line, font, brush, x, y + lineOffset, pen, brush == null, settings, null, null, box);
					}
					settings.Direction = savedDirection;
				}
			}
			else if (positions != null && positions.Length > lineIndex)
			{
				// With positions, each line gets a box starting at its laid-out Y relative to the
				// first line. A brush-only line is drawn at that box's corner; the other
				// combinations start from the laid-out point.
				RectangleF box = new RectangleF(x, y + positions[lineIndex].Y - positions[0].Y, width.Value, height.Value);
				if (pen == null && brush != null)
				{
					links = DrawStyledLine(line, font, brush, box.Left, box.Top, null, false, settings, null, null, box);
				}
				else if (pen != null && brush == null)
				{
					links = DrawStyledLine(line, font, null, x + positions[lineIndex].X, y + positions[lineIndex].Y, pen, true, settings, null, null, box);
				}
				else if (pen != null && brush != null)
				{
					links = DrawStyledLine(line, font, brush, x + positions[lineIndex].X, y + positions[lineIndex].Y, pen, false, settings, null, null, box);
				}
				else
				{
					links = DrawStyledLine(line, font, brush, x + positions[lineIndex].X, y + positions[lineIndex].Y, null, false, settings, null, null, box);
				}
			}
			else if (pen == null && brush != null)
			{
				links = DrawStyledLine(line, font, brush, x, y + lineOffset, null, false, settings);
			}
			else if (pen != null && brush == null)
			{
				links = DrawStyledLine(line, font, null, x, y + lineOffset, pen, true, settings);
			}
			else if (pen != null && brush != null)
			{
				links = DrawStyledLine(line, font, brush, x, y + lineOffset, pen, false, settings);
			}
			else
			{
				links = DrawStyledLine(line, font, brush, x, y + lineOffset, null, false, settings);
			}
			if (links != null)
			{
				// The target string comes from DrawStyledLine, which has already normalized
				// non-local targets.
				for (int k = 0; k < links.Count; k++)
				{
					TextField target = new TextField(new Uri(links[k].aszz));
					float linkWidth = links[k].ataa[1] - links[k].ataa[0];
					float linkHeight = lineHeight * 6f / 5f;
					LinkAnnotation link = new LinkAnnotation(target, 0f, 0f, 0f, 0f);
					// Without bounds, a line laid out from positions uses the aligned left plus
					// the link start and the y stored in atac. Otherwise the annotation goes at x
					// plus the link start, at the line offset.
					if (!bounds.HasValue)
					{
						if (width.HasValue && height.HasValue && positions != null)
						{
							link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], links[k].atac, linkWidth, linkHeight);
						}
						else if (positions != null)
						{
							link = new LinkAnnotation(target, x + links[k].ataa[0], links[k].atac, linkWidth, linkHeight);
						}
						else
						{
							link = new LinkAnnotation(target, x + links[k].ataa[0], y + lineOffset, linkWidth, linkHeight);
						}
					}
					else
					{
						// With bounds, Right and Center alignment start from the aligned left edge
						// atab, and other alignments from box.Left. Bottom puts the annotation's
						// lower edge on the box bottom; Center uses box.Top + height / 2 + line
						// height / 2 - annotation height; otherwise box.Top is used. Each adds the
						// line offset.
						RectangleF box = bounds.Value;
						if (settings.Direction == HorizontalAlignment.Right)
						{
							if (settings.Fill == VerticalAlignment.Bottom)
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + box.Height - linkHeight + lineOffset, linkWidth, linkHeight);
							}
							else if (settings.Fill == VerticalAlignment.Center)
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + (box.Height / 2f + lineHeight / 2f) - linkHeight + lineOffset, linkWidth, linkHeight);
							}
							else
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + lineOffset, linkWidth, linkHeight);
							}
						}
						else if (settings.Direction == HorizontalAlignment.Center)
						{
							if (settings.Fill == VerticalAlignment.Bottom)
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + box.Height - linkHeight + lineOffset, linkWidth, linkHeight);
							}
							else if (settings.Fill == VerticalAlignment.Center)
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + (box.Height / 2f + lineHeight / 2f) - linkHeight + lineOffset, linkWidth, linkHeight);
							}
							else
							{
								link = new LinkAnnotation(target, links[k].atab + links[k].ataa[0], box.Top + lineOffset, linkWidth, linkHeight);
							}
						}
						else if (settings.Fill == VerticalAlignment.Bottom)
						{
							link = new LinkAnnotation(target, box.Left + links[k].ataa[0], box.Top + box.Height - linkHeight + lineOffset, linkWidth, linkHeight);
						}
						else if (settings.Fill == VerticalAlignment.Center)
						{
							link = new LinkAnnotation(target, box.Left + links[k].ataa[0], box.Top + (box.Height / 2f + lineHeight / 2f) - linkHeight + lineOffset, linkWidth, linkHeight);
						}
						else
						{
							link = new LinkAnnotation(target, box.Left + links[k].ataa[0], box.Top + lineOffset, linkWidth, linkHeight);
						}
					}
					link.Points = PointsValue.Outline;
					link.Destination = new RgbColor(0, 0, 255);
					link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
					page.Annotations.Add(link);
				}
			}
			lineIndex++;
		}
	}

	/// <summary>
	/// Draws the whole string as one styled line with the caller's settings, without wrapping or
	/// tag balancing, then adds annotations moved up by settings.Offset.
	/// </summary>
	private void DrawMarkupWithSettings(string text, Font2 font, PaintBase brush, float x, float y, Settings settings, ref PdfPage page)
	{
		CurrentBrush = brush;
		List<ceb> links = DrawStyledLine(text, font, brush, x, y, null, false, settings);
		if (links == null)
		{
			return;
		}
		float lineHeight = font.GetLineHeight();
		for (int k = 0; k < links.Count; k++)
		{
			TextField target = new TextField(new Uri(links[k].aszz));
			LinkAnnotation link = new LinkAnnotation(target, x + links[k].ataa[0], y - settings.Offset, links[k].ataa[1] - links[k].ataa[0], lineHeight * 6f / 5f);
			link.Points = PointsValue.Outline;
			link.Destination = new RgbColor(0, 0, 255);
			link.Bounds = new RectangleF(0f, 0f, 0f, 0f);
			page.Annotations.Add(link);
		}
	}

	/// <summary>
	/// Draws one style run at x + offset. A given width and height send the run to DrawTextInBox in
	/// Stroke mode. Otherwise the branch depends on strokeOnly and on which paints exist, and a
	/// colour in style.aszy becomes a temporary pen, brush or both. A null settings falls back to
	/// Settings.Instance.
	/// </summary>
	private void DrawRun(string text, cea style, Font2 font, PaintBase brush, float offset, float x, float y, PaintBase2 pen = null, bool strokeOnly = false, Settings settings = null, float? width = null, float? height = null)
	{
		if (text == "")
		{
			return;
		}
		if (width.HasValue && height.HasValue)
		{
			float boxWidth = width.Value;
			float boxHeight = height.Value;
			DrawTextInBox(text, font, cia.Stroke, x, y, boxWidth, boxHeight, settings);
			return;
		}
		// Stroke-only: a coloured run swaps in a ColoredPaint built from aszy and puts the
		// caller's pen back afterwards.
		if (strokeOnly && pen != null)
		{
			if (style.aszy != "")
			{
				string[] parts = style.aszy.Split(Convert.ToChar(StringDecryptor.DecryptString("", 61910)));
				ColoredPaint colored = new ColoredPaint(new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2])))
				{
					Opacity = Convert.ToByte(parts[3])
				};
				if (settings != null)
				{
					CurrentPen = colored;
					DrawTextAt(text, font, cia.Stroke, x + offset, y, settings);
					CurrentPen = pen;
				}
				else
				{
					CurrentPen = colored;
					DrawTextAt(text, font, cia.Stroke, x + offset, y, Settings.Instance);
					CurrentPen = pen;
				}
			}
			else if (settings != null)
			{
				DrawTextAt(text, font, cia.Stroke, x + offset, y, settings);
			}
			else
			{
				DrawTextAt(text, font, cia.Stroke, x + offset, y, Settings.Instance);
			}
			return;
		}
		// Fill-only: a coloured run uses a TintedColor from aszy. With settings, the caller's
		// brush is put back after drawing; without settings, the pen is also set to the run's
		// colour space.
		if (pen == null && brush != null)
		{
			if (style.aszy != "")
			{
				string[] parts = style.aszy.Split(Convert.ToChar(StringDecryptor.DecryptString("", 61910)));
				TintedColor tinted = new TintedColor(new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2])))
				{
					Tint = Convert.ToByte(parts[3])
				};
				if (settings != null)
				{
					CurrentBrush = tinted;
					DrawTextAt(text, font, cia.Fill, x + offset, y, settings);
					CurrentBrush = brush;
				}
				else
				{
					CurrentBrush = tinted;
					if (tinted != null)
					{
						CurrentPen = new ColoredPaint(tinted.ColorSpace);
					}
					DrawTextAt(text, font, cia.Fill, x + offset, y, Settings.Instance);
				}
			}
			else if (settings != null)
			{
				CurrentBrush = brush;
				DrawTextAt(text, font, cia.Fill, x + offset, y, settings);
			}
			else
			{
				CurrentBrush = brush;
				if (brush != null && brush is TintedColor)
				{
					CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
				}
				DrawTextAt(text, font, cia.Fill, x + offset, y, Settings.Instance);
			}
			return;
		}
		// Coloured run when pen is set or both paints are null. With a pen it draws FillStroke in
		// both run colours, then puts both paints back. Without a pen it fills with the run
		// colour.
		if (style.aszy != "")
		{
			string[] parts = style.aszy.Split(Convert.ToChar(StringDecryptor.DecryptString("", 61910)));
			TintedColor tinted = new TintedColor(new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2])))
			{
				Tint = Convert.ToByte(parts[3])
			};
			ColoredPaint colored = new ColoredPaint(new RgbColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2])))
			{
				Opacity = Convert.ToByte(parts[3])
			};
			if (pen != null)
			{
				CurrentPen = colored;
				CurrentBrush = tinted;
				if (settings != null)
				{
					DrawTextAt(text, font, cia.FillStroke, x + offset, y, settings);
				}
				else
				{
					DrawTextAt(text, font, cia.FillStroke, x + offset, y, Settings.Instance);
				}
				CurrentPen = pen;
				CurrentBrush = brush;
			}
			else
			{
				CurrentBrush = tinted;
				if (tinted != null)
				{
					CurrentPen = new ColoredPaint(tinted.ColorSpace);
				}
				if (settings != null)
				{
					DrawTextAt(text, font, cia.Fill, x + offset, y, settings);
				}
				else
				{
					DrawTextAt(text, font, cia.Fill, x + offset, y, Settings.Instance);
				}
				CurrentBrush = brush;
			}
			return;
		}
		// Uncoloured run: FillStroke with the caller's pen and brush, or else Fill with the brush,
		// whose TintedColor colour space also becomes the pen.
		if (pen != null)
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			if (settings != null)
			{
				DrawTextAt(text, font, cia.FillStroke, x + offset, y, settings);
			}
			else
			{
				DrawTextAt(text, font, cia.FillStroke, x + offset, y, Settings.Instance);
			}
		}
		else
		{
			CurrentBrush = brush;
			if (brush != null && brush is TintedColor)
			{
				CurrentPen = new ColoredPaint(((TintedColor)brush).ColorSpace);
			}
			if (settings != null)
			{
				DrawTextAt(text, font, cia.Fill, x + offset, y, settings);
			}
			else
			{
				DrawTextAt(text, font, cia.Fill, x + offset, y, Settings.Instance);
			}
		}
	}

	/// <summary>
	/// Sets the brush and passes the box size to DrawMarkupInBox with no pen.
	/// </summary>
	private void DrawMarkupFilledInBox(string text, Font2 font, PaintBase brush, float x, float y, float width, float height, Settings settings, ref PdfPage page)
	{
		CurrentBrush = brush;
		DrawMarkupInBox(text, font, brush, x, y, width, height, null, settings, null, ref page);
	}

	/// <summary>
	/// Sets the pen only; DrawMarkupInBox sets the brush itself when it is non-null.
	/// </summary>
	private void DrawMarkupFillStrokeInBox(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y, float width, float height, Settings settings, ref PdfPage page)
	{
		CurrentPen = pen;
		DrawMarkupInBox(text, font, brush, x, y, width, height, pen, settings, null, ref page);
	}

	/// <summary>
	/// Rectangle form without a box size, so DrawMarkupInBox aligns each line inside rect according
	/// to settings.
	/// </summary>
	[ComVisible(false)]
	private void DrawMarkupInRect(string text, Font2 font, PaintBase brush, RectangleF rect, Settings settings, ref PdfPage page)
	{
		DrawMarkupInBox(text, font, brush, 0f, 0f, null, null, null, settings, rect, ref page);
	}

	/// <summary>
	/// Sums the widths of the same style runs DrawStyledLine draws, measuring each with
	/// MeasureTextWidth, so alignment and drawing split a line the same way. An empty list still
	/// measures one empty run.
	/// </summary>
	private float MeasureRuns(List<cea> chars, Font2 font, Settings settings)
	{
		cea current = new cea();
		string run = "";
		List<float> widths = new List<float>();
		for (int i = 0; i < chars.Count; i++)
		{
			if (i == 0)
			{
				current = chars[i];
			}
			if (!HasSameStyle(current, chars[i], font) && run != "")
			{
				Font2 runFont = new Font2(font.Name, font.Size, font.Bold || current.aszs, font.Italic || current.aszt, font.Embedded || current.aszu, font.Subset || current.aszv);
				widths.Add(MeasureTextWidth(run, runFont, settings));
				run = chars[i].aszr;
				current = chars[i];
			}
			else
			{
				run += chars[i].aszr;
			}
		}
		Font2 lastFont = new Font2(font.Name, font.Size, font.Bold || current.aszs, font.Italic || current.aszt, font.Embedded || current.aszu, font.Subset || current.aszv);
		widths.Add(MeasureTextWidth(run, lastFont, settings));
		float total = 0f;
		foreach (float runWidth in widths)
		{
			total += runWidth;
		}
		return total;
	}

	/// <summary>
	/// The rectangle wrappers below use a new default Settings.
	/// </summary>
	[ComVisible(false)]
	private void DrawMarkupStrokedInRect(string text, Font2 font, PaintBase2 pen, RectangleF rect, ref PdfPage page)
	{
		CurrentPen = pen;
		DrawMarkupStrokedInBox(text, font, pen, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
	}

	[ComVisible(false)]
	private void DrawMarkupFilledInRect(string text, Font2 font, PaintBase brush, RectangleF rect, ref PdfPage page)
	{
		CurrentBrush = brush;
		DrawMarkupFilledInBox(text, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
	}

	[ComVisible(false)]
	private void DrawMarkupFillStrokeInRect(string text, Font2 font, PaintBase brush, PaintBase2 pen, RectangleF rect, ref PdfPage page)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawMarkupFillStrokeInBox(text, font, brush, pen, rect.Left, rect.Top, rect.Width, rect.Height, new Settings(), ref page);
	}

	/// <summary>
	/// Aligned stroke-only form with caller settings; the pen reaches DrawMarkupInBox as a
	/// parameter.
	/// </summary>
	[ComVisible(false)]
	private void DrawMarkupStrokedInRectWithSettings(string text, Font2 font, PaintBase2 pen, RectangleF rect, Settings settings, ref PdfPage page)
	{
		DrawMarkupInBox(text, font, null, 0f, 0f, null, null, pen, settings, rect, ref page);
	}

	[ComVisible(false)]
	private void DrawMarkupFillStrokeInRectWithSettings(string text, Font2 font, PaintBase brush, PaintBase2 pen, RectangleF rect, Settings settings, ref PdfPage page)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawMarkupInBox(text, font, brush, 0f, 0f, null, null, pen, settings, rect, ref page);
	}

	/// <summary>
	/// Point form with caller Settings and no box size or bounds, so DrawMarkupInBox lays the lines
	/// out from the default layout at (x, y).
	/// </summary>
	private void DrawMarkupFillStrokeAt(string text, Font2 font, PaintBase brush, PaintBase2 pen, float x, float y, Settings settings, ref PdfPage page)
	{
		CurrentPen = pen;
		CurrentBrush = brush;
		DrawMarkupInBox(text, font, brush, x, y, null, null, pen, settings, null, ref page);
	}
}
