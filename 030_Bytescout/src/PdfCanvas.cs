/*
 * Builds a page's drawing content as a sequence of operators written through WriteOperator into
 * one MemoryStream. Objects such as fonts and XObjects are registered in a ResourceDictionary, and
 * the operators refer to them by the names it returns. Callers use a top-left origin with y
 * growing downward: each constructor first writes a transform that moves the origin to the top of
 * the box, and every path helper negates y. SaveState and RestoreState keep a stack of
 * GraphicsState objects in step with the save and restore operators they write. Because of that
 * stack, pen, brush and text-style setters only write the differences from the tracked state. Text
 * runs through a layout, optional bold or italic simulation, per-line text operators, and then
 * underline or strikeout rectangles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

internal class PdfCanvas
{
	/// <summary>
	/// Writes into a caller-owned stream and dictionary. The first operator translates the origin
	/// to (Left, Top + Height) of the media box, so a negated y of 0 lands on the box's top edge.
	/// </summary>
	internal PdfCanvas(MemoryStream memoryStream, ResourceDictionary resources, RectangleF mediaBox)
	{
		this.contentStream = memoryStream;
		this.resources = resources;
		this.state = new GraphicsState();
		this.stateStack = new List<GraphicsState>();
		this.WriteOperator(new TransformOperator(1f, 0f, 0f, 1f, mediaBox.Left, mediaBox.Top + mediaBox.Height));
		this.bounds = mediaBox;
	}

	/// <summary>
	/// Creates its own stream and resource dictionary. The origin starts at (0, pageHeight), so a
	/// caller's point (x, y) ends up at (x, pageHeight - y).
	/// </summary>
	internal PdfCanvas(float pageWidth, float pageHeight)
	{
		this.contentStream = new MemoryStream();
		this.resources = new ResourceDictionary();
		this.state = new GraphicsState();
		this.stateStack = new List<GraphicsState>();
		this.WriteOperator(new TransformOperator(1f, 0f, 0f, 1f, 0f, pageHeight));
		this.bounds = new RectangleF(0f, 0f, pageWidth, pageHeight);
	}

	/// <summary>
	/// Same setup as the size-only constructor, but operators go into the supplied stream and
	/// resources go into the supplied dictionary.
	/// </summary>
	internal PdfCanvas(MemoryStream memoryStream, ResourceDictionary resources, float pageWidth, float pageHeight)
	{
		this.contentStream = memoryStream;
		this.resources = resources;
		this.state = new GraphicsState();
		this.stateStack = new List<GraphicsState>();
		this.WriteOperator(new TransformOperator(1f, 0f, 0f, 1f, 0f, pageHeight));
		this.bounds = new RectangleF(0f, 0f, pageWidth, pageHeight);
	}

	/// <summary>
	/// Raised only by DrawBlockSized, after a block reports NeedsRefresh and the block's content
	/// has been written.
	/// </summary>
	internal event EventHandlerB Refreshed;

	/// <summary>
	/// Derived from bounds, which SetBounds can replace without writing any operator.
	/// </summary>
	public float Width
	{
		get
		{
			return this.bounds.Right - this.bounds.Left;
		}
	}

	public float Height
	{
		get
		{
			return this.bounds.Bottom - this.bounds.Top;
		}
	}

	public ReasonKind StrokeColor
	{
		get
		{
			return this.state.StrokeColor;
		}
		// The new colour is written at once as an operator, so it applies to everything drawn
		// after this point in the stream.
		set
		{
			this.state.StrokeColor = value;
			this.WriteOperator(new ColorOperator(OperandFactory.FromColor(this.state.StrokeColor)));
		}
	}

	public OperatorKind Font
	{
		get
		{
			return this.state.Font;
		}
		// Wraps the font in an element, registers it under the Font level, and selects it by the
		// resource name the dictionary returns. Setting the same font twice registers and writes
		// it twice.
		set
		{
			this.state.Font = value;
			ElementNode element = new ElementNode();
			element.Add(ResourceKeys.Get("\ud99e\udc02\ue479꾅䪀☳㢆ꗐ៍", 60945), new FontNameRecord(OperandFactory.FromFont(this.state.Font)));
			string param = this.resources.Register(LevelKind.Font, element);
			this.WriteOperator(new FontOperator(param));
		}
	}

	internal ResourceDictionary Resources
	{
		get
		{
			return this.resources;
		}
	}

	internal MemoryStream ContentStream
	{
		get
		{
			return this.contentStream;
		}
	}

	private Pen2 CurrentPen
	{
		get
		{
			return this.state.Pen;
		}
		// Writes only the differences between the old pen and the new one, then stores
		// value.Copy() rather than the caller's object. The diff must run before the assignment,
		// because afterwards the comparison would be against the new pen.
		set
		{
			this.state.Pen.WriteChanges(value, this.contentStream, this.resources);
			this.state.Pen = (value.Copy() as Pen2);
		}
	}

	private Brush2 CurrentBrush
	{
		get
		{
			return this.state.Brush;
		}
		// Same diff-then-store order as CurrentPen, for the brush part of the tracked state.
		set
		{
			this.state.Brush.WriteChanges(value, this.contentStream, this.resources);
			this.state.Brush = (value.Copy() as Brush2);
		}
	}

	/// <summary>
	/// All three image overloads draw the loader's Geometry through the picture methods: this one
	/// at natural size, the next two scaled into a box.
	/// </summary>
	internal void DrawImage(MetafileLoader loader, float x, float y)
	{
		this.DrawPicture(loader.Geometry, x, y);
	}

	internal void DrawImageSized(MetafileLoader loader, float x, float y, float width, float height)
	{
		this.DrawPictureSized(loader.Geometry, x, y, width, height);
	}

	[ComVisible(false)]
	internal void DrawImageInRect(MetafileLoader loader, RectangleF destRect)
	{
		this.DrawPictureSized(loader.Geometry, destRect.Left, destRect.Top, destRect.Width, destRect.Height);
	}

	/// <summary>
	/// Draws the header row, then each body row, then optional borders. Each column's Width sets
	/// the x step, each row's Height sets the y step, and HeaderHeight sets the header height.
	/// Backgrounds are drawn before text so the text is not covered.
	/// </summary>
	public void DrawTable(TableModel table, float x, float y)
	{
		ColumnCollection columns = table.Columns;
		// num becomes the total table width and num2 the total height including the header. For
		// example, columns of 50 and 70 with rows of 20 and 30 and a 25 header give 120 by 75.
		float num = 0f;
		float num2 = 0f;
		for (int i = 0; i < columns.ColumnCount; i++)
		{
			num += columns[i].Width;
		}
		RowCollection rows = table.Rows;
		int j;
		for (j = 0; j < rows.RowCount; j++)
		{
			num2 += rows[j].Height;
		}
		num2 += table.HeaderHeight;
		float num3 = 0f;
		float num4 = table.HeaderHeight;
		BorderStyle border = null;
		if (table.Border != null)
		{
			border = table.Border;
		}
		int num5 = 0;
		while (num5 < columns.ColumnCount)
		{
			Paint paint = null;
			// A header cell's background comes from its column first and falls back to the table
			// background. When neither is set, no rectangle is drawn.
			if (columns[num5].Background != null)
			{
				paint = new Paint(columns[num5].Background);
			}
			else if (table.Background != null)
			{
				paint = new Paint(table.Background);
			}
			RectangleF rect = new RectangleF(x + num3, y, columns[num5].Width, table.HeaderHeight);
			if (paint != null)
			{
				this.DrawRectF(paint, rect);
			}
			// Shrinks the text box by 2 on the left and on the right, so a 100-wide column at x
			// lays out text from x + 2 over a width of 96.
			rect.Inflate(-2f, 0f);
			this.DrawTextInRectWithPenOptions(columns[num5].HeaderText, columns[num5].HeaderFont, new Paint(columns[num5].HeaderTextColor), rect, columns[num5].HeaderStyle);
			num3 += columns[num5].Width;
			num5++;
		}
		num4 = table.HeaderHeight;
		j = 0;
		while (j < rows.RowCount)
		{
			num3 = 0f;
			for (int k = 0; k < columns.ColumnCount; k++)
			{
				// Cells are looked up by column name, not by position, so the row must contain an
				// entry for every column's Name.
				Cell cell = rows[j][columns[k].Name];
				RectangleF rect2 = new RectangleF(x + num3, y + num4, columns[k].Width, rows[j].Height);
				Paint paint2 = null;
				// Background precedence is cell fill, then column, then row, then table. The first
				// non-null one wins.
				if (cell.Fill != null)
				{
					paint2 = new Paint(cell.Fill);
				}
				else if (columns[k].Background != null)
				{
					paint2 = new Paint(columns[k].Background);
				}
				else if (rows[j].Background != null)
				{
					paint2 = new Paint(rows[j].Background);
				}
				else if (table.Background != null)
				{
					paint2 = new Paint(table.Background);
				}
				if (paint2 != null)
				{
					this.DrawRectF(paint2, rect2);
				}
				rect2.Inflate(-2f, 0f);
				this.DrawTextInRectWithPenOptions(cell.Text, cell.Font, new Paint(cell.TextColor), rect2, cell.Style);
				num3 += columns[k].Width;
			}
			num4 += rows[j].Height;
			j++;
		}
		// With no table border, only the fills and the text are drawn.
		if (border == null)
		{
			return;
		}
		CellBorder cellBorder = new CellBorder(border, table.BorderWidth);
		// SwitchKind.On gives a dash pattern of 3 on and 3 off, starting at phase 0.
		if (table.BorderDash == SwitchKind.On)
		{
			cellBorder.DashPattern = new FloatVector(new float[]
			{
				3f
			}, 0f);
		}
		// Draws the outer frame, then a separator under the header, then lines between cells. For
		// columns of 50 and 70, one vertical line is drawn at x + 50, and none at the outer edges.
		this.StrokeRectF(cellBorder, new RectangleF(x, y, num, num2));
		this.StrokeLine(cellBorder, x, y + table.HeaderHeight, x + num, y + table.HeaderHeight);
		num3 = 0f;
		int num6 = 0;
		while (num6 < columns.ColumnCount - 1)
		{
			num3 += columns[num6].Width;
			this.StrokeLine(cellBorder, x + num3, y, x + num3, y + num2);
			num6++;
		}
		num4 = table.HeaderHeight;
		int num7 = 0;
		// Horizontal separators are placed only between body rows. The first one is drawn at
		// HeaderHeight plus the first row's height.
		while (num7 < rows.RowCount - 1)
		{
			num4 += rows[num7].Height;
			this.StrokeLine(cellBorder, x, y + num4, x + num, y + num4);
			num7++;
		}
	}

	public void DrawBlock(Block block, float x, float y)
	{
		this.DrawBlockSized(block, x, y, block.Width, block.Height);
	}

	/// <summary>
	/// Inside a save/restore pair, the block is translated to its bottom-left corner (x, y + height
	/// in downward coordinates) and scaled by width and height. The block therefore draws in a
	/// unit-sized space that is stretched to fit the box.
	/// </summary>
	public void DrawBlockSized(Block block, float x, float y, float width, float height)
	{
		this.WriteOperator(default(SaveOperator));
		this.Translate(x, y + height);
		this.Scale(width, height);
		block.Write(this.contentStream, this.resources);
		// The event fires only if someone has subscribed. It fires before the restore operator is
		// written.
		if (block.NeedsRefresh && this.Refreshed != null)
		{
			this.Refreshed(this, new RefreshEventArgs(new FontNameRecord(ResourceKeys.Get("\ud99d\udc52\ue46f꾶䪻⚢㤢꘤រ꯲\udf29蔫噲镦㾱泱뗳Ꟍ駰晬\u085a猤\ud8ded\udfdd賲\ue7b1প㺕碇㟷", 60057))));
		}
		this.WriteOperator(default(RestoreOperator));
	}

	/// <summary>
	/// Translates to the picture's bottom edge and clips to the painter's own Width by Height area,
	/// so anything it draws outside that area is cut off.
	/// </summary>
	public void DrawPicture(Painter painter, float x, float y)
	{
		this.WriteOperator(default(SaveOperator));
		this.Translate(x, y + painter.Height);
		this.ClipToRect(0f, -painter.Height, painter.Width, painter.Height);
		painter.Write(this.contentStream, this.resources);
		this.WriteOperator(default(RestoreOperator));
	}

	/// <summary>
	/// The scale maps the painter's size onto the requested one. For example, a 200-wide painter
	/// drawn 100 wide gets an x factor of 0.5. The clip rectangle is then given in the scaled
	/// space.
	/// </summary>
	public void DrawPictureSized(Painter painter, float x, float y, float width, float height)
	{
		this.WriteOperator(default(SaveOperator));
		this.Translate(x, y + height);
		this.Scale(width / painter.Width, height / painter.Height);
		this.ClipToRect(0f, -height, painter.Width, painter.Height);
		painter.Write(this.contentStream, this.resources);
		this.WriteOperator(default(RestoreOperator));
	}

	/// <summary>
	/// Pushes state.Clone() and writes a save operator. The pushed object, not the live one, is
	/// what RestoreState brings back.
	/// </summary>
	public void SaveState()
	{
		this.stateStack.Add(this.state.Clone() as GraphicsState);
		this.WriteOperator(default(SaveOperator));
	}

	/// <summary>
	/// With an empty stack, nothing is restored and no operator is written, so an extra call does
	/// not unbalance the stream.
	/// </summary>
	public void RestoreState()
	{
		if (this.stateStack.Count == 0)
		{
			return;
		}
		// Pops the most recent entry and makes it the live state, so later pen and brush diffs are
		// computed against the state from before the save.
		this.state = this.stateStack[this.stateStack.Count - 1];
		this.stateStack.Remove(this.state);
		this.WriteOperator(default(RestoreOperator));
	}

	public void Skew(float xSkewRadians, float ySkewRadians)
	{
		// Each value is multiplied by -π/180 before its tangent goes into the matrix. For example,
		// -15 becomes about 0.2618, and its tangent is about 0.268.
		xSkewRadians *= -0.0174532924f;
		ySkewRadians *= -0.0174532924f;
		this.WriteOperator(new TransformOperator(1f, (float)Math.Tan((double)xSkewRadians), (float)Math.Tan((double)ySkewRadians), 1f, 0f, 0f));
	}

	public void Rotate(float degrees)
	{
		// The angle is negated because y is flipped. Positive degrees therefore turn clockwise on
		// the page as seen in the downward coordinates.
		degrees *= -0.0174532924f;
		this.WriteOperator(new TransformOperator((float)Math.Cos((double)degrees), (float)Math.Sin((double)degrees), -(float)Math.Sin((double)degrees), (float)Math.Cos((double)degrees), 0f, 0f));
	}

	public void Scale(float xScale, float yScale)
	{
		this.WriteOperator(new TransformOperator(xScale, 0f, 0f, yScale, 0f, 0f));
	}

	public void Translate(float dx, float dy)
	{
		// dy is negated to match the downward y used by callers.
		this.WriteOperator(new TransformOperator(1f, 0f, 0f, 1f, dx, -dy));
	}

	/// <summary>
	/// Lays the text out without a size limit. The width is the widest line. The height is the last
	/// line's Y plus one line height times LineSpacing: for lines at Y 0 and 12, line height 10 and
	/// spacing 1.2, that is 12 + 12 = 24.
	/// </summary>
	public SizeF MeasureText(string text, Font2 font)
	{
		CellStyle format = new CellStyle();
		TextLayout layout = new TextLayout(text, font, new SizeF(float.MaxValue, float.MaxValue), format);
		float num = 0f;
		foreach (string text2 in layout.Lines)
		{
			num = Math.Max(num, font.MeasureWidth(text2));
		}
		float num2 = font.GetLineHeight();
		PointF[] array = layout.GetLinePositions();
		return new SizeF(num, array[array.Length - 1].Y + num2 * format.LineSpacing);
	}

	/// <summary>
	/// Uses a default CellStyle and wraps lines at the given width.
	/// </summary>
	public float MeasureTextHeight(string text, Font2 font, float wrapLineWidth)
	{
		return this.MeasureWrappedTextHeight(text, font, wrapLineWidth, new CellStyle());
	}

	/// <summary>
	/// Same height rule as MeasureText, with lines wrapped at wrapLineWidth and an unlimited
	/// height.
	/// </summary>
	public float MeasureWrappedTextHeight(string text, Font2 font, float wrapLineWidth, CellStyle textFormat)
	{
		TextLayout layout = new TextLayout(text, font, new SizeF(wrapLineWidth, float.MaxValue), textFormat);
		float num = font.GetLineHeight();
		PointF[] array = layout.GetLinePositions();
		return array[array.Length - 1].Y + num * textFormat.LineSpacing;
	}

	/// <summary>
	/// Each text overload sets the pen and/or brush first, so their differences are written before
	/// the text operators. The overload then passes a render kind and a style to DrawTextAt or
	/// DrawTextInBox.
	/// </summary>
	public void DrawTextWithPen(string text, Font2 font, Pen2 fontBrush, float x, float y)
	{
		this.CurrentPen = fontBrush;
		this.DrawTextAt(text, font, TokenKind.Fill, x, y, CellStyle.Default);
	}

	public void DrawTextWithBrush(string text, Font2 font, Brush2 fontPen, float x, float y)
	{
		this.CurrentBrush = fontPen;
		this.DrawTextAt(text, font, TokenKind.Stroke, x, y, CellStyle.Default);
	}

	public void DrawTextWithPenAndBrush(string text, Font2 font, Pen2 fontBrush, Brush2 fontPen, float x, float y)
	{
		this.CurrentBrush = fontPen;
		this.CurrentPen = fontBrush;
		this.DrawTextAt(text, font, TokenKind.FillAndStroke, x, y, CellStyle.Default);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithPen(string text, Font2 font, Pen2 fontBrush, RectangleF textRect)
	{
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.Fill, textRect.Left, textRect.Top, textRect.Width, textRect.Height, CellStyle.Default);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithBrush(string text, Font2 font, Brush2 fontPen, RectangleF textRect)
	{
		this.CurrentBrush = fontPen;
		this.DrawTextInBox(text, font, TokenKind.Stroke, textRect.Left, textRect.Top, textRect.Width, textRect.Height, CellStyle.Default);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithPenAndBrush(string text, Font2 font, Pen2 fontBrush, Brush2 fontPen, RectangleF textRect)
	{
		this.CurrentBrush = fontPen;
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.FillAndStroke, textRect.Left, textRect.Top, textRect.Width, textRect.Height, CellStyle.Default);
	}

	public void DrawTextWithPenOptions(string text, Font2 font, Pen2 fontBrush, float x, float y, CellStyle textFormat)
	{
		this.CurrentPen = fontBrush;
		this.DrawTextAt(text, font, TokenKind.Fill, x, y, textFormat);
	}

	public void DrawTextWithBrushOptions(string text, Font2 font, Brush2 fontPen, float x, float y, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.DrawTextAt(text, font, TokenKind.Stroke, x, y, textFormat);
	}

	public void DrawTextWithPenAndBrushOptions(string text, Font2 font, Pen2 fontBrush, Brush2 fontPen, float x, float y, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.CurrentPen = fontBrush;
		this.DrawTextAt(text, font, TokenKind.FillAndStroke, x, y, textFormat);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithPenOptions(string text, Font2 font, Pen2 fontBrush, RectangleF textRect, CellStyle textFormat)
	{
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.Fill, textRect.Left, textRect.Top, textRect.Width, textRect.Height, textFormat);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithBrushOptions(string text, Font2 font, Brush2 fontPen, RectangleF textRect, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.DrawTextInBox(text, font, TokenKind.Stroke, textRect.Left, textRect.Top, textRect.Width, textRect.Height, textFormat);
	}

	[ComVisible(false)]
	public void DrawTextInRectWithPenAndBrushOptions(string text, Font2 font, Pen2 fontBrush, Brush2 fontPen, RectangleF textRect, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.FillAndStroke, textRect.Left, textRect.Top, textRect.Width, textRect.Height, textFormat);
	}

	public void DrawTextBoxWithPen(string text, Font2 font, Pen2 fontBrush, float x, float y, float wrapWidth, float wrapHeight, CellStyle textFormat)
	{
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.Fill, x, y, wrapWidth, wrapHeight, textFormat);
	}

	public void DrawTextBoxWithBrush(string text, Font2 font, Brush2 fontPen, float x, float y, float wrapWidth, float wrapHeight, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.DrawTextInBox(text, font, TokenKind.Stroke, x, y, wrapWidth, wrapHeight, textFormat);
	}

	public void DrawTextBoxWithPenAndBrush(string text, Font2 font, Pen2 fontBrush, Brush2 fontPen, float x, float y, float wrapWidth, float wrapHeight, CellStyle textFormat)
	{
		this.CurrentBrush = fontPen;
		this.CurrentPen = fontBrush;
		this.DrawTextInBox(text, font, TokenKind.FillAndStroke, x, y, wrapWidth, wrapHeight, textFormat);
	}

	/// <summary>
	/// Sets the brush, builds a two-point path and ends it with the Fill operator.
	/// </summary>
	public void StrokeLine(Brush2 brush, float x1, float y1, float x2, float y2)
	{
		this.CurrentBrush = brush;
		this.MoveTo(x1, y1);
		this.LineTo(x2, y2);
		this.Fill();
	}

	[ComVisible(false)]
	public void StrokeLinePoints(Brush2 brush, PointF pt1, PointF pt2)
	{
		this.StrokeLine(brush, pt1.X, pt1.Y, pt2.X, pt2.Y);
	}

	/// <summary>
	/// The rectangle helpers throw on a negative width or height, before anything is written to the
	/// stream.
	/// </summary>
	public void StrokeRect(Brush2 brush, float x, float y, float width, float height)
	{
		this.CurrentBrush = brush;
		this.AppendRect(x, y, width, height);
		this.Fill();
	}

	[ComVisible(false)]
	public void StrokeRectF(Brush2 brush, RectangleF rect)
	{
		this.CurrentBrush = brush;
		this.AppendRectF(rect);
		this.Fill();
	}

	public void DrawRect(Pen2 pen, float x, float y, float width, float height)
	{
		this.CurrentPen = pen;
		this.AppendRect(x, y, width, height);
		this.Stroke();
	}

	[ComVisible(false)]
	public void DrawRectF(Pen2 pen, RectangleF rect)
	{
		this.CurrentPen = pen;
		this.AppendRectF(rect);
		this.Stroke();
	}

	public void FillRectAndStroke(Brush2 brush, Pen2 pen, float x, float y, float width, float height)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRect(x, y, width, height);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillRectAndStrokeF(Brush2 brush, Pen2 pen, RectangleF rect)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRectF(rect);
		this.FillAndStroke();
	}

	public void FillBezier(Brush2 brush, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
	{
		this.CurrentBrush = brush;
		this.MoveTo(x1, y1);
		this.CurveTo(x2, y2, x3, y3, x4, y4);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillBezierPoints(Brush2 brush, PointF pt1, PointF pt2, PointF pt3, PointF pt4)
	{
		this.CurrentBrush = brush;
		this.MoveTo(pt1.X, pt1.Y);
		this.CurveToPoints(pt2, pt3, pt4);
		this.Fill();
	}

	public void FillEllipse(Brush2 brush, float x, float y, float width, float height)
	{
		this.CurrentBrush = brush;
		this.AppendEllipse(x, y, width, height);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillEllipseF(Brush2 brush, RectangleF rect)
	{
		this.CurrentBrush = brush;
		this.AppendEllipseF(rect);
		this.Fill();
	}

	public void DrawEllipse(Pen2 pen, float x, float y, float width, float height)
	{
		this.CurrentPen = pen;
		this.AppendEllipse(x, y, width, height);
		this.Stroke();
	}

	[ComVisible(false)]
	public void DrawEllipseF(Pen2 pen, RectangleF rect)
	{
		this.CurrentPen = pen;
		this.AppendEllipseF(rect);
		this.Stroke();
	}

	public void FillAndStrokeEllipse(Brush2 brush, Pen2 pen, float x, float y, float width, float height)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendEllipse(x, y, width, height);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillAndStrokeEllipseF(Brush2 brush, Pen2 pen, RectangleF rect)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendEllipseF(rect);
		this.FillAndStroke();
	}

	public void FillCircle(Brush2 brush, float x, float y, float r)
	{
		this.CurrentBrush = brush;
		this.AppendCircle(x, y, r);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillCirclePoint(Brush2 brush, PointF c, float r)
	{
		this.CurrentBrush = brush;
		this.AppendCirclePoint(c, r);
		this.Fill();
	}

	public void DrawCircle(Pen2 pen, float x, float y, float r)
	{
		this.CurrentPen = pen;
		this.AppendCircle(x, y, r);
		this.Stroke();
	}

	[ComVisible(false)]
	public void DrawCirclePoint(Pen2 pen, PointF c, float r)
	{
		this.CurrentPen = pen;
		this.AppendCirclePoint(c, r);
		this.Stroke();
	}

	public void FillAndStrokeCircle(Brush2 brush, Pen2 pen, float x, float y, float r)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendCircle(x, y, r);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillAndStrokeCirclePoint(Brush2 brush, Pen2 pen, PointF c, float r)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendCirclePoint(c, r);
		this.FillAndStroke();
	}

	public void FillRotatedEllipse(Brush2 brush, float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendRotatedEllipse(x, y, width, height, startAngle, sweepAngle);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillRotatedEllipseInRect(Brush2 brush, RectangleF rect, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendRotatedEllipseInRect(rect, new SizeF(startAngle, sweepAngle));
		this.Fill();
	}

	public void DrawRotatedEllipse(Pen2 pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		this.CurrentPen = pen;
		this.AppendRotatedEllipse(x, y, width, height, startAngle, sweepAngle);
		this.Stroke();
	}

	[ComVisible(false)]
	public void DrawRotatedEllipseInRect(Pen2 pen, RectangleF rect, float startAngle, float sweepAngle)
	{
		this.CurrentPen = pen;
		this.AppendRotatedEllipseInRect(rect, new SizeF(startAngle, sweepAngle));
		this.Stroke();
	}

	public void FillAndStrokeRotatedEllipse(Brush2 brush, Pen2 pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRotatedEllipse(x, y, width, height, startAngle, sweepAngle);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillAndStrokeRotatedEllipseInRect(Brush2 brush, Pen2 pen, RectangleF rect, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRotatedEllipseInRect(rect, new SizeF(startAngle, sweepAngle));
		this.FillAndStroke();
	}

	public void FillArc(Brush2 brush, float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendEllipseArc(x, y, width, height, startAngle, sweepAngle);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillArcInRect(Brush2 brush, RectangleF rect, float startAngle, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendEllipseArcInRect(rect, new SizeF(startAngle, sweepAngle));
		this.Fill();
	}

	public void FillRoundedRect(Brush2 brush, float x, float y, float width, float height, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendRoundedRect(x, y, width, height, sweepAngle);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillRoundedRectF(Brush2 brush, RectangleF rect, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.AppendRoundedRectF(rect, sweepAngle);
		this.Fill();
	}

	public void DrawRoundedRect(Pen2 pen, float x, float y, float width, float height, float sweepAngle)
	{
		this.CurrentPen = pen;
		this.AppendRoundedRect(x, y, width, height, sweepAngle);
		this.Stroke();
	}

	[ComVisible(false)]
	public void DrawRoundedRectF(Pen2 pen, RectangleF rect, float sweepAngle)
	{
		this.CurrentPen = pen;
		this.AppendRoundedRectF(rect, sweepAngle);
		this.Stroke();
	}

	public void FillAndStrokeRoundedRect(Brush2 brush, Pen2 pen, float x, float y, float width, float height, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRoundedRect(x, y, width, height, sweepAngle);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillAndStrokeRoundedRectF(Brush2 brush, Pen2 pen, RectangleF rect, float sweepAngle)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendRoundedRectF(rect, sweepAngle);
		this.FillAndStroke();
	}

	/// <summary>
	/// Copies the path's prebuilt operators straight into the stream. They are written as they are,
	/// so their coordinates are not passed through the y negation used by the helpers here.
	/// </summary>
	public void FillPath(Brush2 brush, Path2 path)
	{
		this.CurrentBrush = brush;
		IObjectNode[] array = path.Operators;
		for (int i = 0; i < array.Length; i++)
		{
			IObjectNode node = array[i];
			this.WriteOperator(node);
		}
		this.Fill();
	}

	/// <summary>
	/// A Closed path ends with close-and-stroke and an Open one with stroke. Any other Kind leaves
	/// the path written but never painted.
	/// </summary>
	public void StrokePath(Pen2 pen, Path2 path)
	{
		this.CurrentPen = pen;
		IObjectNode[] array = path.Operators;
		for (int i = 0; i < array.Length; i++)
		{
			IObjectNode node = array[i];
			this.WriteOperator(node);
		}
		if (path.Kind == HintKind.Closed)
		{
			this.CloseAndStroke();
			return;
		}
		if (path.Kind == HintKind.Open)
		{
			this.Stroke();
		}
	}

	public void FillAndStrokePath(Brush2 brush, Pen2 pen, Path2 path)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		IObjectNode[] array = path.Operators;
		for (int i = 0; i < array.Length; i++)
		{
			IObjectNode node = array[i];
			this.WriteOperator(node);
		}
		// For a Closed path, the close-and-fill operator is used. An Open path gets
		// fill-and-stroke.
		if (path.Kind == HintKind.Closed)
		{
			this.CloseAndFill();
			return;
		}
		if (path.Kind == HintKind.Open)
		{
			this.FillAndStroke();
		}
	}

	/// <summary>
	/// Writes the path and then a clipping rule chosen by Kind, followed by EndPath, so nothing is
	/// painted. DrawTextInBox uses this to clip text to its box.
	/// </summary>
	public void AppendPath(Path2 path)
	{
		IObjectNode[] array = path.Operators;
		for (int i = 0; i < array.Length; i++)
		{
			IObjectNode node = array[i];
			this.WriteOperator(node);
		}
		if (path.Kind == HintKind.Closed)
		{
			this.ApplyCloseSubpathRule();
		}
		else if (path.Kind == HintKind.Open)
		{
			this.ApplyFillRule();
		}
		this.EndPath();
	}

	/// <summary>
	/// The PointList overloads convert to an array and pass Count. The array overloads pass Length.
	/// </summary>
	public void FillPolygon(Brush2 brush, PointList points)
	{
		this.CurrentBrush = brush;
		this.AppendPolyline(points.ToArray(), points.Count);
		this.Fill();
	}

	[ComVisible(false)]
	public void FillPolygonPoints(Brush2 brush, PointF[] points)
	{
		this.CurrentBrush = brush;
		this.AppendPolyline(points, points.Length);
		this.Fill();
	}

	public void StrokePolygon(Pen2 pen, PointList points)
	{
		this.CurrentPen = pen;
		this.AppendPolyline(points.ToArray(), points.Count);
		this.Stroke();
	}

	[ComVisible(false)]
	public void StrokePolygonPoints(Pen2 pen, PointF[] points)
	{
		this.CurrentPen = pen;
		this.AppendPolyline(points, points.Length);
		this.Stroke();
	}

	public void FillAndStrokePolygon(Brush2 brush, Pen2 pen, PointList points)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendPolyline(points.ToArray(), points.Count);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void FillAndStrokePolygonPoints(Brush2 brush, Pen2 pen, PointF[] points)
	{
		this.CurrentBrush = brush;
		this.CurrentPen = pen;
		this.AppendPolyline(points, points.Length);
		this.FillAndStroke();
	}

	[ComVisible(false)]
	public void ClipToRectangle(RectangleF rect)
	{
		this.ClipToRect(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Registers the source's element as an XObject and writes an operator that refers to it by the
	/// name the dictionary returns.
	/// </summary>
	public void ShowText(TextSource cmatrix)
	{
		string text = this.resources.Register(LevelKind.XObject, cmatrix.ToElement());
		this.WriteOperator(new ShowTextOperator(ResourceKeys.Get("\ud99f\udc3d\ue46f꾶䪻⚢㤢꘤ԯ\udec0莉䯊橌銈䵆袀\uea81㘓䝕䭗\ud9e2\udd12賚\ue7a2ই㳦立㓨븪೫", 57545), new FontNameRecord(text)));
	}

	public void BeginText()
	{
		this.WriteOperator(default(BeginTextBlockOperator));
	}

	/// <summary>
	/// Writes the matrix as given. Unlike Translate or Rotate, no y negation is applied.
	/// </summary>
	internal void SetTransform(float a, float b, float c, float d, float e, float f)
	{
		this.WriteOperator(new TransformOperator(a, b, c, d, e, f));
	}

	/// <summary>
	/// Adds the rectangle, applies the fill rule and ends the path without painting, which narrows
	/// the clip for later drawing until the next restore.
	/// </summary>
	public void ClipToRect(float x, float y, float width, float height)
	{
		this.AppendRect(x, y, width, height);
		this.ApplyFillRule();
		this.EndPath();
	}

	/// <summary>
	/// Only records the rectangle. It takes effect in Width, Height and the transform that Reset
	/// writes.
	/// </summary>
	internal void SetBounds(RectangleF rect)
	{
		this.bounds = rect;
	}

	/// <summary>
	/// Appends to the end of the stream. A two-byte sequence is written stateStack.Count + 1 times,
	/// so 2 saved states give 3 sequences. The tracked state and stack are then replaced with fresh
	/// ones, and the initial transform for bounds is written again.
	/// </summary>
	internal void Reset()
	{
		this.contentStream.Position = this.contentStream.Length;
		for (int i = 0; i <= this.stateStack.Count; i++)
		{
			this.contentStream.WriteByte(13);
			this.contentStream.WriteByte(81);
		}
		this.stateStack.Clear();
		this.state = new GraphicsState();
		this.stateStack = new List<GraphicsState>();
		this.WriteOperator(new TransformOperator(1f, 0f, 0f, 1f, this.bounds.Left, this.bounds.Top + this.bounds.Height));
	}

	/// <summary>
	/// Writes a restore, then a marked-content operator, then pushes a new saved state. EndGroup's
	/// RestoreState pops that state, so the two calls must be used in pairs.
	/// </summary>
	internal void BeginGroup()
	{
		this.WriteOperator(default(RestoreOperator));
		this.WriteOperator(new MarkedContentOperator(ResourceKeys.Get("\ud99e\udc02\ue479꾥䫬▭㡩賔\ue7b1普殥㙦档頯㯥杭댾꜋玄靡袺𪰪ﬗឈ뤪퀗㱏\uf7dd샶苷썆챸ឋ䎬䵙௏︌킛㙎秴葭땯㲟뱡", 62968)));
		this.SaveState();
	}

	/// <summary>
	/// Pops the state saved by BeginGroup, then writes a begin-text operator and a save operator.
	/// </summary>
	internal void EndGroup()
	{
		this.RestoreState();
		this.WriteOperator(default(BeginTextBlockOperator));
		this.WriteOperator(default(SaveOperator));
	}

	/// <summary>
	/// With fewer than two points, no path operators are written. The calling Fill, Stroke or
	/// FillAndStroke is still written after it.
	/// </summary>
	private void AppendPolyline(PointF[] p, int n)
	{
		if (n <= 1)
		{
			return;
		}
		this.MoveTo(p[0].X, p[0].Y);
		for (int i = 1; i < n; i++)
		{
			this.LineTo(p[i].X, p[i].Y);
		}
		this.EndPolyline();
	}

	/// <summary>
	/// Like the pen and brush setters, this writes only the style differences before storing
	/// value.Clone().
	/// </summary>
	private CellStyle CurrentCellStyle
	{
		get
		{
			return this.state.TextStyle;
		}
		set
		{
			this.state.TextStyle.WriteDifferences(value, this.contentStream, this.resources);
			this.state.TextStyle = (value.Clone() as CellStyle);
		}
	}

	private void MoveTo(float x, float y)
	{
		// MoveTo, LineTo and CurveTo negate every y, so callers' downward coordinates map into the
		// flipped space set up by the constructors.
		this.WriteOperator(new MoveToOperator(x, -y));
	}

	private void LineTo(float x, float y)
	{
		this.WriteOperator(new LineToOperator(x, -y));
	}

	private void AppendRect(float x, float y, float width, float height)
	{
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceKeys.Get("\ud99b\udc02\ue46f꾶䪻⚢㤢꘎렠꯶\udfce肴䮦榨鎶䳭裦꩛\uac67炱ﹷ쇸䣤㭻旳쬼ꞯ듗\ue7ab", 62765));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceKeys.Get("\ud99b\udc02\ue46f꾶䪤━㣗觙ꜚ華꯳\udfd9胦䫩梪鏨䲯袢\ue9b7灹ﹸ짿般㱮얞글Ꟛﭾ瞄꒶烡䎢", 57849));
		}
		// Gives the operator the bottom-left corner in flipped space. With y 10 and height 20 the
		// corner is at -30, so the rectangle spans 10 to 30 down from the origin.
		this.WriteOperator(new RectangleOperator(x, -(y + height), width, height));
	}

	private void AppendRectF(RectangleF r)
	{
		this.AppendRect(r.Left, r.Top, r.Width, r.Height);
	}

	private void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		this.WriteOperator(new CurveOperator(x1, -y1, x2, -y2, x3, -y3));
	}

	private void CurveToPoints(PointF pt1, PointF pt2, PointF pt3)
	{
		this.CurveTo(pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y);
	}

	private void AppendEllipse(float x, float y, float width, float height)
	{
		// Converts a bounding box to a centre and radii. With x 10 and width 40, the centre is 30
		// and the radius 20. A full 0 to 360 sweep closes the ellipse.
		this.AppendEllipseArc(x + width / 2f, y + height / 2f, width / 2f, height / 2f, 0f, 360f);
	}

	private void AppendEllipseF(RectangleF r)
	{
		this.AppendEllipse(r.Left, r.Top, r.Width, r.Height);
	}

	private void AppendCircle(float x, float y, float r)
	{
		// Here x and y are the centre itself, not a corner, and r serves as both radii.
		this.AppendEllipseArc(x, y, r, r, 0f, 360f);
	}

	private void AppendCirclePoint(PointF c, float r)
	{
		this.AppendCircle(c.X, c.Y, r);
	}

	private void AppendRotatedEllipse(float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		// Both y and the angles are negated, so angles measured in downward coordinates keep their
		// direction after the flip.
		this.WriteOperator(new RotatedEllipseOperator(x, -y, width, height, -startAngle, -sweepAngle));
	}

	private void AppendRotatedEllipseInRect(RectangleF r, SizeF angles)
	{
		this.AppendRotatedEllipse(r.Left + r.Width / 2f, r.Top + r.Height / 2f, r.Width / 2f, r.Height / 2f, angles.Width, angles.Height);
	}

	private void AppendEllipseArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
	{
		this.WriteOperator(new EllipseOperator(x, -y, width, height, -startAngle, -sweepAngle));
	}

	private void AppendEllipseArcInRect(RectangleF r, SizeF angles)
	{
		this.AppendEllipseArc(r.Left + r.Width / 2f, r.Top + r.Height / 2f, r.Width / 2f, r.Height / 2f, angles.Width, angles.Height);
	}

	private void AppendRoundedRect(float x, float y, float width, float height, float sweepAngle)
	{
		// Uses the same corner conversion as AppendRect but has no negative-size check. sweepAngle
		// is passed through unchanged.
		this.WriteOperator(new RoundedRectOperator(x, -(y + height), width, height, sweepAngle));
	}

	private void AppendRoundedRectF(RectangleF r, float sweepAngle)
	{
		this.AppendRoundedRect(r.Left, r.Top, r.Width, r.Height, sweepAngle);
	}

	private void Fill()
	{
		this.WriteOperator(default(FillOperator));
	}

	private void Stroke()
	{
		this.WriteOperator(default(StrokeOperator));
	}

	private void FillAndStroke()
	{
		this.WriteOperator(default(FillAndStrokeOperator));
	}

	private void CloseAndStroke()
	{
		this.WriteOperator(default(CloseAndStrokeOperator));
	}

	private void CloseAndFill()
	{
		this.WriteOperator(default(CloseAndFillOperator));
	}

	private void EndPolyline()
	{
		this.WriteOperator(default(EndPolylineOperator));
	}

	private void EndPath()
	{
		this.WriteOperator(default(EndPathOperator));
	}

	private void ApplyFillRule()
	{
		this.WriteOperator(default(FillPathRuleOperator));
	}

	private void ApplyCloseSubpathRule()
	{
		this.WriteOperator(default(CloseSubpathRuleOperator));
	}

	/// <summary>
	/// Every operator written by this class passes through here. Each node serialises itself at the
	/// stream's current position, so the order of calls is the order in the stream.
	/// </summary>
	internal void WriteOperator(IObjectNode node)
	{
		node.WriteTo(this.contentStream);
	}

	/// <summary>
	/// Runs when the font's face lacks bold or italic but the font asks for it. A save is pushed
	/// here, and EndFontSimulation pops it under the same condition.
	/// </summary>
	private float BeginFontSimulation(Font2 font, TokenKind textType, float x, float y)
	{
		float result = 0f;
		if (font.Face is FontFaceStyle)
		{
			if ((!((FontFaceStyle)font.Face).IsBold && font.Bold) || (!((FontFaceStyle)font.Face).IsItalic && font.Italic))
			{
				this.SaveState();
			}
			// Simulated italic returns 15 and shears around (x, y). The translate, skew,
			// translate-back sequence keeps the text origin fixed while the glyphs lean.
			if (!((FontFaceStyle)font.Face).IsItalic && font.Italic)
			{
				result = 15f;
				this.Translate(x, y);
				this.Skew(0f, -result);
				this.Translate(-x, -y);
			}
		}
		return result;
	}

	private void EndFontSimulation(Font2 font)
	{
		if (font.Face is FontFaceStyle)
		{
			if ((!((FontFaceStyle)font.Face).IsBold && font.Bold) || (!((FontFaceStyle)font.Face).IsItalic && font.Italic))
			{
				this.RestoreState();
			}
		}
	}

	/// <summary>
	/// Writes one text block: font, render mode, style, leading, a move to the first line, and then
	/// each line's run. After the block come the end of the font simulation, a brush rewrite for
	/// Stroke text, and underline or strikeout rectangles.
	/// </summary>
	private void WriteTextLines(string s, Font2 font, TokenKind textType, float x, float y, float skewAngle, TextLayout textLines, CellStyle tf)
	{
		this.WriteOperator(default(NoopOperator));
		if (font.Face is FontFaceStyle)
		{
			// Simulated bold sets the line width to 2.5% of the font size (0.3 for size 12). It
			// switches Fill text to FillAndStroke so the outline thickens the glyphs. Stroke text
			// is left as it is.
			if (!((FontFaceStyle)font.Face).IsBold && font.Bold)
			{
				this.WriteOperator(new LineWidthOperator(font.Size * 0.025f));
				if (textType != TokenKind.Stroke)
				{
					textType = TokenKind.FillAndStroke;
				}
			}
		}
		font.WriteTo(this.contentStream, this.resources);
		this.WriteOperator(new RenderModeOperator((int)textType));
		// Setting the style writes its differences now, so the leading on the next lines uses the
		// new LineSpacing.
		this.CurrentCellStyle = tf;
		float num3 = font.GetLineHeight();
		this.WriteOperator(new LeadingOperator(num3 * this.CurrentCellStyle.LineSpacing));
		font.Face.RegisterText(s);
		string[] lines = textLines.Lines;
		PointF[] array2 = textLines.GetLinePositions();
		// The starting point is moved down to the first line's laid-out Y. y keeps this offset for
		// the decoration positions below.
		y += array2[0].Y;
		this.WriteOperator(new MoveOperator(x, -y));
		float num = 0f;
		float num2 = 0f;
		for (int i = 0; i < textLines.LineCount; i++)
		{
			this.WriteOperator(default(TextLineStartOperator));
			num = array2[i].X;
			if (skewAngle != 0f)
			{
				this.WriteOperator(new MoveOperator((float)(i + 1) * font.GetLineHeight() * (float)Math.Tan((double)skewAngle * 3.1415926535897931 / 180.0), 0f));
			}
			// Line X values are absolute, so only the change from the previous line is written.
			// For example, lines at 10 then 25 give moves of 10 and 15, and a zero change writes
			// nothing.
			if (num - num2 != 0f)
			{
				this.WriteOperator(new MoveOperator(num - num2, 0f));
			}
			this.WriteOperator(new TextArrayOperator(textLines.GetLineRuns(i)));
			num2 = array2[i].X;
		}
		this.WriteOperator(new EndTextOperator());
		this.EndFontSimulation(font);
		// For Stroke text the brush is written again after the simulation restore, because that
		// restore may have dropped it before the decorations are drawn.
		if (textType == TokenKind.Stroke)
		{
			this.CurrentBrush.WriteTo(this.contentStream, this.resources);
		}
		for (int j = 0; j < textLines.LineCount; j++)
		{
			// Each decoration's baseline is the original y plus that line's Y plus one line
			// height, with the first-line offset already in y removed.
			this.DrawTextDecorations(lines[j], font, y + array2[j].Y - array2[0].Y + num3, x + array2[j].X, this.CurrentCellStyle);
		}
	}

	/// <summary>
	/// Empty or null text writes nothing at all, not even the simulation save.
	/// </summary>
	private void DrawTextAt(string text, Font2 font, TokenKind textType, float x, float y, CellStyle tf)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		float xoffset = this.BeginFontSimulation(font, textType, x, y);
		TextLayout textLines = new TextLayout(text, font, tf);
		this.WriteTextLines(text, font, textType, x, y, xoffset, textLines, tf);
	}

	private void DrawTextInBox(string text, Font2 font, TokenKind textType, float x, float y, float wrapWidth, float wrapHeight, CellStyle tf)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		// The simulation save comes before this SaveState, and EndFontSimulation inside
		// WriteTextLines pops first. The counts balance, and the closing RestoreState drops the
		// box clip.
		float num = this.BeginFontSimulation(font, textType, x, y);
		this.SaveState();
		Path2 path = new Path2(HintKind.Open);
		path.AddRectangle(x, y, wrapWidth, wrapHeight);
		this.AppendPath(path);
		TextLayout layout = new TextLayout(text, font, new SizeF(wrapWidth, wrapHeight), tf);
		this.WriteTextLines(text, font, textType, x, y, num, layout, tf);
		this.RestoreState();
	}

	/// <summary>
	/// The decoration width is the measured width plus Indent per character gap plus Offset per
	/// space, scaled by Width percent. For example, width 100 with Indent 1 over 11 characters and
	/// Offset 2 over 2 spaces gives 114 at Width 100.
	/// </summary>
	private void DrawTextDecorations(string s, Font2 font, float y, float x, CellStyle tf)
	{
		int num = TextLayout.CountSpaces(s);
		float num2 = (font.MeasureWidth(s) + tf.Indent * (float)(s.Length - 1) + tf.Offset * (float)num) * tf.Width / 100f;
		if (font.Underline)
		{
			// The underline is a thin rectangle 5% of the font size tall, placed below the line's
			// middle and raised by Spacing. It is outlined with Stroke, not filled.
			this.AppendRect(x, y + font.GetLineHeight() / 2f - font.Size * 0.15f - tf.Spacing, num2, font.Size * 0.05f);
			this.Stroke();
		}
		if (font.Strikeout)
		{
			// The strikeout uses the same thickness as the underline, placed 15% of the font size
			// above y and raised by Spacing.
			this.AppendRect(x, y - font.Size * 0.15f - tf.Spacing, num2, font.Size * 0.05f);
			this.Stroke();
		}
	}

	/// <summary>
	/// Receives every operator in call order. The reference never changes, though Reset moves its
	/// position to the end.
	/// </summary>
	private readonly MemoryStream contentStream;

	private readonly ResourceDictionary resources;

	/// <summary>
	/// The live state that the pen, brush and style diffs are computed against. SaveState and
	/// RestoreState swap it with entries on stateStack.
	/// </summary>
	private GraphicsState state;

	private List<GraphicsState> stateStack;

	/// <summary>
	/// The page or media box, used for Width, Height and the initial transform that Reset writes
	/// again.
	/// </summary>
	private RectangleF bounds;
}
