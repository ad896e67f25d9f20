/*
 * Turns positioned PDF text runs into CSS declarations and plain text. It computes left/top
 * offsets and glyph boxes, color and font styles, and joins runs or table cells into text. It also
 * reads a page's annotation list, percent-encodes strings and measures line subpaths of a GDI+
 * path. The position methods clone the run and its start and end matrices, shift their translation
 * entries by the OffsetY/OffsetX properties (VerticalShift and HorizontalShift turned by
 * PageRotation), then apply ScaleX/ScaleY, the box edges and rotation corrections. BuildPlainText
 * calls BuildRows before reading any row, and both text builders share one bounds filter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;

using PDFCore.Font;

internal partial class FormFieldConverter : IDisposable
{
	#region Offsets
	/// <summary>
	/// Horizontal offset of a text run relative to the page, taking rotation and font matrix into account.
	/// </summary>
	protected double ComputeOffsetX(ClipPath start, ClipPath end, TextRun run, double originX, double extent)
	{
		ClipPath fontMatrix = run.Font.FontMatrix.Clone();
		// MatrixScale picks a boost of the diagonal: Type3 fonts with MatrixScale strictly between
		// 1 and 160 get ×100, any font above 160 gets ×1000, and exactly 160 or at most 1 leaves
		// the matrix as is.
		if (run.Font.MatrixScale > 1 && run.Font.MatrixScale < 160)
		{
			if (run.Font.Type == FontType.Type3)
			{
				fontMatrix[0, 0] *= 100;
				fontMatrix[1, 1] *= 100;
			}
		}
		else if (run.Font.MatrixScale > 160)
		{
			fontMatrix[0, 0] *= 1000;
			fontMatrix[1, 1] *= 1000;
		}

		// Only the x diagonal carries horizontal scaling; with HorizontalScaling 100 and FontSize
		// 12, both diagonals are multiplied by 12.
		fontMatrix[0, 0] *= run.TextState.FontSize * (run.TextState.HorizontalScaling / 100);
		fontMatrix[1, 1] *= run.TextState.FontSize;

		// The translation row of each product is overwritten with that of start and end, so only
		// the linear part of the font matrix is applied and the positions stay those of the run.
		ClipPath startPoint = fontMatrix * start.Clone();
		startPoint[2, 0] = start[2, 0] * 1;
		startPoint[2, 1] = start[2, 1] * 1;
		ClipPath endPoint = fontMatrix * end;
		endPoint[2, 0] = end[2, 0] * 1;
		endPoint[2, 1] = end[2, 1] * 1;

		double fontSize = GetFontSizeValue(run);
		// The run's advance in output units; for example dx 3 and dy 4 give a length of 5, which
		// feeds the rotation correction.
		double dx = (endPoint[2, 0] - startPoint[2, 0]) * ScaleX;
		double dy = (endPoint[2, 1] - startPoint[2, 1]) * ScaleY;
		double length = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
		double rotationOffset = ComputeRotationOffsetX(startPoint.Rotation, length, fontSize);

		// The result is the scaled distance of the start point from originX plus a correction that
		// is zero for rotations from 0 to 90 degrees.
		return ScaleX * (start[2, 0] - originX) + rotationOffset;
	}

	/// <summary>
	/// Computes top and left offsets of a text run.
	/// </summary>
	protected void ComputeSpanOffsets(ClipPath end, TextRun run, ClipPath start, out double top, out double left)
	{
		// Each translation entry is shifted on copies: [2,0] by OffsetY and [2,1] by OffsetX, the
		// same pairing used in BuildPositionStyle and ComputeGlyphBounds.
		ClipPath endCopy = end.Clone();
		ClipPath startCopy = start.Clone();
		endCopy[2, 0] += OffsetY;
		endCopy[2, 1] += OffsetX;
		startCopy[2, 0] += OffsetY;
		startCopy[2, 1] += OffsetX;

		TextRun runCopy = run.Clone();
		runCopy.StartMatrix[2, 0] += OffsetY;
		runCopy.StartMatrix[2, 1] += OffsetX;
		runCopy.EndMatrix[2, 0] += OffsetY;
		runCopy.EndMatrix[2, 1] += OffsetX;

		double radians = PdfUtil.DegToRad(PageRotation);
		double width = BoxRight - BoxLeft;
		double height = BoxTop - BoxBottom;
		double originX = 0;
		double originY = 0;
		// Extents of the box after page rotation; at 90 degrees a 600×800 box gives extentX of
		// about 800 and extentY of about 600, since the sine is 1 and the cosine almost 0.
		double extentX = height * Math.Abs(Math.Sin(radians)) + width * Math.Abs(Math.Cos(radians));
		double extentY = width * Math.Abs(Math.Sin(radians)) + height * Math.Abs(Math.Cos(radians));

		// Left comes from ComputeOffsetX and top from ComputeRunOffset, both with origin 0 and the
		// shifted copies.
		left = ComputeOffsetX(startCopy, endCopy, runCopy, originX, extentX);
		top = ComputeRunOffset(startCopy, endCopy, runCopy, originY, extentY);
	}

	/// <summary>
	/// Builds CSS "left" and "top" declarations for a text run.
	/// </summary>
	protected virtual string BuildPositionStyle(ClipPath end, TextRun run, ClipPath start)
	{
		// A missing start or end matrix yields an empty string, so no position declarations are
		// written.
		if (end == null || start == null)
			return "";

		// Same shifting and extent steps as ComputeSpanOffsets; a change to one should be mirrored
		// in the other.
		ClipPath endCopy = end.Clone();
		ClipPath startCopy = start.Clone();
		endCopy[2, 0] += OffsetY;
		endCopy[2, 1] += OffsetX;
		startCopy[2, 0] += OffsetY;
		startCopy[2, 1] += OffsetX;

		TextRun runCopy = run.Clone();
		runCopy.StartMatrix[2, 0] += OffsetY;
		runCopy.StartMatrix[2, 1] += OffsetX;
		runCopy.EndMatrix[2, 0] += OffsetY;
		runCopy.EndMatrix[2, 1] += OffsetX;

		double radians = PdfUtil.DegToRad(PageRotation);
		double width = BoxRight - BoxLeft;
		double height = BoxTop - BoxBottom;
		double originX = 0;
		double originY = 0;
		double extentX = height * Math.Abs(Math.Sin(radians)) + width * Math.Abs(Math.Cos(radians));
		double extentY = width * Math.Abs(Math.Sin(radians)) + height * Math.Abs(Math.Cos(radians));

		// The invariant culture keeps a dot as decimal separator; F1 keeps one digit, so 12.34 is
		// written as "left:12.3px;".
		return string.Format(CultureInfo.InvariantCulture, "left:{0:F1}px;top:{1:F1}px;",
			ComputeOffsetX(startCopy, endCopy, runCopy, originX, extentX),
			ComputeRunOffset(startCopy, endCopy, runCopy, originY, extentY));
	}
	#endregion Offsets

	#region Styles
	/// <summary>
	/// Builds CSS color and opacity declarations for a text run.
	/// </summary>
	protected string BuildColorStyle(TextRun run)
	{
		string style = string.Empty;
		Color color = run.GetTextColor();
		// Pure black writes no color declaration at all; any nonzero channel gives, for example,
		// "color:#FF8000;".
		if (color.R != 0 || color.G != 0 || color.B != 0)
		{
			style = string.Format("color:#{0:X2}{1:X2}{2:X2};", color.R, color.G, color.B);
		}
		// Opacity is written only when the fill alpha is not 255; alpha 128 gives 128/255 ≈ 0.502,
		// written as "opacity:0.50;" because F uses two decimals in the invariant culture.
		if (run.ColorState.FillColor.A != 255)
		{
			style += string.Format(CultureInfo.InvariantCulture, "opacity:{0:F};", run.ColorState.FillColor.A / 255f);
		}
		return style;
	}

	protected string GetFontSizeString(TextRun run)
	{
		return GetFontSizePx(run).ToString();
	}

	protected int GetFontSizePx(TextRun run)
	{
		// Math.Round with zero digits rounds halves to even, so 12.5 becomes 12 and 13.5 becomes
		// 14.
		return (int)Math.Round(GetFontSizeValue(run), 0);
	}

	protected FontStyle GetFontStyle(TextRun run)
	{
		// Flags are combined, so a bold underlined run gives Bold | Underline.
		FontStyle style = FontStyle.Regular;
		if (run.Font.IsBold)
			style |= FontStyle.Bold;
		if (run.Font.IsItalic)
			style |= FontStyle.Italic;
		if (run.IsUnderline)
			style |= FontStyle.Underline;
		if (run.IsStrikeout)
			style |= FontStyle.Strikeout;
		return style;
	}

	/// <summary>
	/// Returns the hex color of a text run: stroke color for stroke rendering modes, fill color otherwise.
	/// </summary>
	protected string BuildColorHex(TextRun run)
	{
		string hex = "#";
		// PDF text rendering modes 1 (stroke) and 5 (stroke and clip) use the stroke color; every
		// other mode, including 2 (fill and stroke), uses the fill color.
		if (run.TextState.RenderingMode == 1 || run.TextState.RenderingMode == 5)
		{
			hex = hex + run.ColorState.StrokeColor.R.ToString("X2") + run.ColorState.StrokeColor.G.ToString("X2") + run.ColorState.StrokeColor.B.ToString("X2");
		}
		else
		{
			hex = hex + run.ColorState.FillColor.R.ToString("X2") + run.ColorState.FillColor.G.ToString("X2") + run.ColorState.FillColor.B.ToString("X2");
		}
		return hex;
	}

	public Color GetFillColor(CellRenderState state)
	{
		// Fill color comes from the context's GetTextColor, the same call BuildColorStyle makes on
		// a run.
		return state.Context.GetTextColor();
	}

	public Color GetStrokeColor(CellRenderState state)
	{
		return state.Context.StrokeColor;
	}
	#endregion Styles

	#region Bounds
	protected void GetTextBounds(ClipPath matrix, out double top, out double left)
	{
		// Width and height are computed but dropped; only the scaled, rounded top and left are
		// returned.
		double width = 0;
		double height = 0;
		ComputeGlyphBounds(matrix, out top, out left, out width, out height, false);
	}

	/// <summary>
	/// Computes position and size of a glyph box, taking its rotation and flipping into account.
	/// </summary>
	protected void ComputeGlyphBounds(ClipPath matrix, out double top, out double left, out double width, out double height, bool raw)
	{
		// The caller's matrix is shifted in place, so passing the same matrix twice shifts it
		// twice.
		matrix[2, 0] += OffsetY;
		matrix[2, 1] += OffsetX;

		// raw keeps unscaled sizes; otherwise each side is scaled and passed through
		// PdfUtil.Round.
		double boxHeight = raw ? matrix.Height : PdfUtil.Round(matrix.Height * ScaleY);
		double boxWidth = raw ? matrix.Width : PdfUtil.Round(matrix.Width * ScaleX);
		int angle = matrix.Rotation;
		double radians = angle * Math.PI / 180;
		// A pure horizontal mirror: negative x scale, positive y scale and no shear terms.
		bool flippedX = matrix[0, 0] < 0 && matrix[0, 1] == 0 && matrix[1, 0] == 0 && matrix[1, 1] > 0;
		// Counts as vertically flipped: a pure vertical mirror, or either of two sign patterns of
		// a mirrored and turned matrix.
		bool flippedY =
			(matrix[1, 1] < 0 && matrix[1, 0] == 0 && matrix[0, 1] == 0 && matrix[0, 0] > 0) ||
			(matrix[0, 0] < 0 && matrix[0, 1] > 0 && matrix[1, 0] < 0 && matrix[1, 1] > 0) ||
			(matrix[0, 0] > 0 && matrix[0, 1] < 0 && matrix[1, 0] < 0 && matrix[1, 1] < 0);

		double shiftX = 0;
		// By default the top edge lies one box height above the anchor point.
		double shiftY = -1 * boxHeight;
		// Unrotated: a horizontal mirror moves the box left by its width, and a vertical mirror
		// needs no vertical shift.
		if (angle == 0)
		{
			if (flippedX)
				shiftX -= boxWidth;
			if (flippedY)
				shiftY = 0;
			height = boxHeight;
			width = boxWidth;
		}
		else if (angle >= 0 && angle <= 90)
		{
			shiftY = -1 * boxHeight * Math.Cos(radians);
			height = PdfUtil.Round(boxWidth * PdfUtil.SinDeg(angle) + boxHeight * PdfUtil.CosDeg(angle));
			width = PdfUtil.Round(boxHeight * PdfUtil.SinDeg(angle) + boxWidth * PdfUtil.CosDeg(angle));
		}
		else if (angle < 0 && angle >= -90)
		{
			shiftX = boxHeight * Math.Sin(radians);
			shiftY = -1 * boxHeight * Math.Cos(radians) + boxWidth * Math.Sin(radians);
			if (flippedY)
				shiftX -= boxWidth * Math.Cos(radians);
			height = PdfUtil.Round(boxWidth * PdfUtil.SinDeg(-1 * angle) + boxHeight * PdfUtil.CosDeg(-1 * angle));
			width = PdfUtil.Round(boxWidth * PdfUtil.CosDeg(-1 * angle) + boxHeight * PdfUtil.SinDeg(-1 * angle));
		}
		else if (angle < -90 && angle >= -180)
		{
			double reduced = (180f + angle) * Math.PI / 180;
			shiftY = -1 * boxWidth * Math.Sin(reduced);
			shiftX = -1 * boxWidth * Math.Cos(reduced) - boxHeight * Math.Sin(reduced);
			if (flippedY)
				shiftX += boxWidth * Math.Cos(reduced) + boxHeight * Math.Sin(reduced);
			if (flippedX)
				shiftY += boxHeight * Math.Cos(reduced) - boxWidth * Math.Sin(reduced);
			height = PdfUtil.Round(boxWidth * PdfUtil.SinDeg(angle + 180) + boxHeight * PdfUtil.CosDeg(angle + 180));
			width = PdfUtil.Round(boxWidth * PdfUtil.CosDeg(angle + 180) + boxHeight * PdfUtil.SinDeg(angle + 180));
		}
		else
		{
			double reduced = (270f + angle) * Math.PI / 180;
			shiftX = -1 * boxWidth * Math.Sin(reduced);
			shiftY = 0;
			height = PdfUtil.Round(boxWidth * PdfUtil.CosDeg(angle + 270) + boxHeight * PdfUtil.SinDeg(angle + 270));
			width = PdfUtil.Round(boxWidth * PdfUtil.SinDeg(angle + 270) + boxHeight * PdfUtil.CosDeg(angle + 270));
		}

		double pageRadians = PdfUtil.DegToRad(PageRotation);
		// The box corner projected by page rotation: at 0 degrees the shifts are BoxBottom and
		// BoxLeft, at 90 degrees they swap.
		double boxShiftY = Math.Abs(Math.Cos(pageRadians)) * BoxBottom + Math.Abs(Math.Sin(pageRadians)) * BoxLeft;
		double boxShiftX = Math.Abs(Math.Sin(pageRadians)) * BoxBottom + Math.Abs(Math.Cos(pageRadians)) * BoxLeft;

		// Raw results keep PDF coordinates: no page-height inversion, no scaling, no rounding and
		// no VerticalOffset.
		if (raw)
		{
			top = matrix[2, 1] - boxShiftY - shiftY;
			left = matrix[2, 0] - boxShiftX + shiftX;
			return;
		}

		// The y axis is inverted against PageHeight; with PageHeight 792, y 700, boxShiftY 0,
		// ScaleY 1, shiftY -12 and VerticalOffset 0, top is 92 - 12 = 80.
		top = PdfUtil.Round(ScaleY * (PageHeight - (matrix[2, 1] - boxShiftY)) + shiftY + VerticalOffset);
		left = PdfUtil.Round(ScaleX * (matrix[2, 0] - boxShiftX) + shiftX);
	}

	protected double OffsetX
	{
		// -1 counts as unset and is read as 0; at rotation 0 this equals VerticalShift, and at 90
		// degrees it is about HorizontalShift.
		get
		{
			double primary = VerticalShift == -1 ? 0 : VerticalShift;
			if (PageRotation == 0)
				return primary;

			double secondary = HorizontalShift == -1 ? 0 : HorizontalShift;
			double radians = PdfUtil.DegToRad(PageRotation);
			if (PageRotation <= 90)
				return primary * Math.Cos(radians) + secondary * Math.Sin(radians);
			if (PageRotation <= 180)
				return -1 * (primary * Math.Cos(radians) - secondary * Math.Sin(radians));
			if (PageRotation <= 270)
				return -1 * (primary * Math.Cos(radians) + secondary * Math.Sin(radians));
			return primary * Math.Cos(radians) - secondary * Math.Sin(radians);
		}
	}

	protected double OffsetY
	{
		// At rotation 0 this is the negated HorizontalShift; at 90 degrees it is about minus
		// VerticalShift, with -1 again read as 0.
		get
		{
			double primary = HorizontalShift == -1 ? 0 : HorizontalShift;
			if (PageRotation == 0)
				return -1 * primary;

			double secondary = VerticalShift == -1 ? 0 : VerticalShift;
			double radians = PdfUtil.DegToRad(PageRotation);
			if (PageRotation <= 90)
				return -1 * (primary * Math.Cos(radians) + secondary * Math.Sin(radians));
			if (PageRotation <= 180)
				return primary * Math.Cos(radians) - secondary * Math.Sin(radians);
			if (PageRotation <= 270)
				return primary * Math.Cos(radians) + secondary * Math.Sin(radians);
			return -1 * (primary * Math.Cos(radians) - secondary * Math.Sin(radians));
		}
	}

	/// <summary>
	/// Angles 0 to 90 need no correction; for -30 degrees and font size 10 the result is 10 ×
	/// sin(-30°) = -5.
	/// </summary>
	protected double ComputeRotationOffsetX(int angle, double length, double fontSize)
	{
		double radians = PdfUtil.DegToRad(angle);
		if (angle >= 0 && angle <= 90)
			return 0;
		if (angle < 0 && angle >= -90)
			return fontSize * Math.Sin(radians);
		if (angle < -90 && angle >= -180)
		{
			radians += Math.PI;
			return -1 * length * Math.Cos(radians) - fontSize * Math.Sin(radians);
		}
		// 4.71238898038469 is 3π/2, the same 270-degree reduction ComputeGlyphBounds uses for
		// angles outside -180 to 90.
		radians += 4.71238898038469;
		return -1 * length * Math.Sin(radians);
	}

	protected double ComputeRotationOffsetY(int angle, double length, double fontSize)
	{
		double radians = PdfUtil.DegToRad(angle);
		// An unrotated run is raised by one font size; angles outside -180 to 90 get no
		// correction.
		if (angle == 0)
			return -1 * fontSize;
		if (angle > 0 && angle <= 90)
			return -1 * (fontSize * Math.Cos(radians));
		if (angle < 0 && angle >= -90)
			return length * Math.Sin(radians) - fontSize * Math.Cos(radians);
		if (angle < -90 && angle >= -180)
		{
			radians += Math.PI;
			return -1 * length * Math.Sin(radians);
		}
		return 0;
	}
	#endregion Bounds

	#region Text
	/// <summary>
	/// Builds plain text of the page, row by row, padding cells with spaces by their horizontal distance.
	/// </summary>
	protected string BuildPlainText()
	{
		StringBuilder result = new StringBuilder();
		bool wholePage = IsWholePage();
		// BuildRows must run before RowCount, GetCellCount and GetItemAt are read; progress is
		// reported at 1, 95 and 99.
		ReportProgress(1);
		BuildRows(false);
		ReportProgress(95);

		double charWidth = 4;
		int rowCount = RowCount;
		// The first and last kept cells of each row feed the line-break count and the font
		// comparison with the next row.
		CellRenderState previousFirst = null;
		CellRenderState currentFirst = null;
		CellRenderState previousLast = null;

		for (int row = 0; row < rowCount; row++)
		{
			StringBuilder line = new StringBuilder();
			CellRenderState last = null;
			int cellCount = GetCellCount(row);
			for (int column = 0; column < cellCount; column++)
			{
				StringBuilder cellText = new StringBuilder();
				CellRenderState cell = GetItemAt(row, column);
				if (cell == null || cell.Context.IsHidden)
					continue;
				// When only part of the page is wanted and clipping is off, a cell whose start
				// point lies outside the bounds is dropped whole.
				if (!wholePage && !AllowClipped &&
					(cell.Context.StartMatrix[2, 0] < BoundsLeft || cell.Context.StartMatrix[2, 0] > BoundsRight ||
					 cell.Context.StartMatrix[2, 1] < BottomMargin || cell.Context.StartMatrix[2, 1] > BoundsBottom))
					continue;

				if (!wholePage && AllowClipped)
					cellText.Append(BuildLineText(cell, true, true));
				else
					cellText.Append(BuildLineText(cell, true, false));

				// Empty text is skipped unless the run is right-to-left.
				if (cellText.Length == 0 && !cell.Context.IsRightToLeft)
					continue;

				cellText = new StringBuilder(PdfUtil.CleanString(cellText.ToString()));
				int spaces;
				// The first cell is padded from BoundsLeft and sets the row's character width;
				// later cells are padded by the gap to the previous cell, so a gap of 20 with
				// width 5 gives 4 spaces.
				if (last == null)
				{
					charWidth = cell.Context.GetAverageCharWidth();
					spaces = (int)Math.Round((cell.Anchor.Left - BoundsLeft) / charWidth);
				}
				else
				{
					spaces = (int)Math.Round(Math.Abs(cell.Anchor.Left - last.Anchor.Right) / charWidth);
				}
				// One space is forced between two pieces that touch with no space on either side.
				if (spaces == 0 && line.Length > 0 && cellText.Length > 0 && line[line.Length - 1] != ' ' && cellText[0] != ' ')
					spaces = 1;
				if (spaces > 0)
					cellText.Insert(0, "".PadLeft(spaces));

				PdfUtil.NormalizeSpacing(cellText);
				line.Append(cellText);
				if (currentFirst == null)
					currentFirst = cell;
				last = cell;
			}

			int lineBreaks = 0;
			if (AddLineBreaks && previousFirst != null && currentFirst != null)
			{
				// Blank lines are the floor of the vertical distance over LineSpacing, at least 1;
				// distance 30 with spacing 12 gives 2, and spacing 0 divides by 1.
				lineBreaks = (int)Math.Floor((double)((float)currentFirst.Context.GetVerticalDistance(previousFirst.Context) / (float)Math.Max(1, LineSpacing)));
				for (int index = 0; index < lineBreaks; index++)
					result.AppendLine();
			}

			bool sameFont = previousLast != null && currentFirst != null && currentFirst.Context.IsSameFont(previousLast.Context, true);

			// A row with no kept cell leaves previousFirst null, so the row after it gets no
			// line-break count.
			previousFirst = currentFirst;
			currentFirst = null;
			previousLast = last;

			string text = line.ToString();
			// Without breaks the row is joined by AppendLineText, with kerning only when
			// AllowKerning is set and the fonts match; otherwise it starts on a new line.
			if (lineBreaks == 0)
				PdfUtil.AppendLineText(ref result, text, false, AllowKerning & sameFont, true, FontResourceName, false, false);
			else
				result.AppendLine().Append(text);
		}

		ReportProgress(99);
		// Trailing spaces and line breaks are trimmed from the whole text.
		return result.ToString().TrimEnd();
	}

	protected string JoinLines(List<TextRun> runs)
	{
		return BuildLines(runs, false);
	}

	/// <summary>
	/// Joins text runs into text, optionally collecting words.
	/// </summary>
	protected string BuildLines(List<TextRun> runs, bool collectWords)
	{
		bool wholePage = IsWholePage();
		TextRun previous = null;
		TextRun run = null;
		StringBuilder text = new StringBuilder();
		double minX = BoundsLeft;
		double maxX = BoundsRight;
		double minY = BottomMargin;
		double maxY = BoundsBottom;

		for (int index = 0; index < runs.Count; index++)
		{
			run = runs[index];
			if (run.IsHidden)
				continue;

			// For left-to-right runs with CheckOverlap off, a run of only spaces (or an empty one)
			// becomes a single space, leading ones are dropped, and previous is not updated.
			if (!run.IsRightToLeft && !CheckOverlap)
			{
				bool blank = true;
				foreach (char ch in run.Text)
				{
					if (ch != ' ')
					{
						blank = false;
						break;
					}
				}
				if (blank)
				{
					if (previous == null)
						continue;
					text.Append(' ');
					continue;
				}
			}

			if (!wholePage && !AllowClipped &&
				(run.StartMatrix[2, 0] < minX || run.StartMatrix[2, 0] > maxX ||
				 run.StartMatrix[2, 1] < minY || run.StartMatrix[2, 1] > maxY))
				continue;

			// Symbolic fonts without an /Encoding entry map each character through MapChar, and
			// the result is written back into the run in the list.
			if (run.Font.IsSymbolic && run.Font.Dictionary["/Encoding"] == null)
			{
				StringBuilder mapped = new StringBuilder();
				foreach (char ch in run.Text)
					mapped.Append(run.Font.MapChar(ch));
				run.Text = mapped.ToString();
			}

			// ExtractVisibleText may replace run through ref; firstIndex is passed on to
			// AppendWord.
			if (!wholePage && AllowClipped)
			{
				int firstIndex = -1;
				bool clipped = false;
				string visible = ExtractVisibleText(ref run, false, out firstIndex, out clipped);
				if (run.IsRightToLeft)
					visible = run.ToVisualOrder(visible);
				if (NormalizeText)
					visible = PdfUtil.NormalizeUnicode(visible);
				int spaces = run.GetSpaceCount(previous, MaxGapRatio);
				bool sameLine = run.IsOnSameLine(previous);
				// Here the word gets the text before the raw-text trim; in the other branch it
				// gets the final value.
				if (collectWords)
					AppendWord(visible, index, firstIndex, spaces, sameLine);
				if (IsRawText)
					visible = visible.Trim();
				// Wrapped lines merge only when enabled, a previous run exists, that run does not
				// end with '.', and CanMergeRuns agrees.
				bool merge = MergeWrappedLines && previous != null && !PdfUtil.EndsWithChar(previous.Text, '.', true) && CanMergeRuns(run, previous);
				PdfUtil.AppendRunText(ref text, visible, merge, AllowKerning, FontResourceName, !sameLine, spaces > 0);
			}
			else
			{
				string value = run.Text;
				if (run.IsRightToLeft)
					value = run.ToVisualOrder(value);
				// Right-to-left text keeps its visual-order value; left-to-right text uses the
				// rendered text unless IncludeAllGlyphs is set, trimmed when raw text is wanted.
				if (IsRawText && !run.IsRightToLeft)
				{
					if (IncludeAllGlyphs)
						value = value.Trim();
					else
						value = run.GetRenderedText().Trim();
				}
				else if (!IncludeAllGlyphs && !run.IsRightToLeft)
				{
					value = run.GetRenderedText();
				}
				if (NormalizeText && !run.IsRightToLeft)
					value = PdfUtil.NormalizeUnicode(value);
				int spaces = run.GetSpaceCount(previous, MaxGapRatio);
				bool sameLine = run.IsOnSameLine(previous);
				bool merge = MergeWrappedLines && previous != null && !PdfUtil.EndsWithChar(previous.Text, '.', true) && CanMergeRuns(run, previous);
				PdfUtil.AppendRunText(ref text, value, merge, AllowKerning, FontResourceName, !sameLine, spaces > 0);
				if (collectWords)
					AppendWord(value, index, 0, spaces, sameLine);
			}
			previous = run;
		}

		// Unicode ligatures U+FB00–U+FB04 are expanded to ff, fi, fl, ffi and ffl.
		text.Replace("\uFB02", "fl");
		text.Replace("\uFB01", "fi");
		text.Replace("\uFB00", "ff");
		text.Replace("\uFB03", "ffi");
		text.Replace("\uFB04", "ffl");

		// Partial-page text is trimmed of spaces and line breaks; whole-page text is returned as
		// is.
		if (!wholePage)
			return text.ToString().Trim(' ', '\r', '\n');
		return text.ToString();
	}
	#endregion Text

	#region Annotations
	/// <summary>
	/// Reads annotation dictionaries referenced by the page's /Annots entry.
	/// </summary>
	internal static PdfDictionary[] ParseAnnotations(PdfDocument document, PdfDictionary page)
	{
		List<PdfDictionary> result = new List<PdfDictionary>();
		string annots = page["/Annots"];
		// A page without /Annots yields an empty array, not null.
		if (annots == null)
			return result.ToArray();

		// A value that is not an array is read as an indirect reference: "12 0 R" gives object 12,
		// and a dictionary result wraps the reference as a one-element array, otherwise the
		// object's own string is used.
		if (!PdfUtil.StartsWithChar(annots, '['))
		{
			int objectId = PdfUtil.ParseInt(annots.Split(' ', '\n')[0]);
			PdfDictionary dictionary = null;
			string value = document.GetObjectString(objectId, out dictionary);
			if (dictionary != null)
				annots = "[" + annots + "]";
			else
				annots = value;
		}

		annots = PdfUtil.CleanObjectString(annots).Trim();
		annots = PdfUtil.NormalizeArray(annots);
		// A lone dictionary becomes the only entry.
		if (PdfUtil.IsDictionary(annots))
		{
			result.Add(new PdfDictionary(annots));
			return result.ToArray();
		}

		annots = PdfUtil.CleanString(annots);
		// Text that starts with "<<" is handed whole to ParseDictionaryArray.
		if (annots.Length > 2 && annots[0] == '<' && annots[1] == '<')
			return PdfUtil.ParseDictionaryArray(annots, document);

		string inline;
		// Inline dictionaries are pulled out one by one, leaving only references in annots.
		annots = PdfUtil.ExtractDictionary(annots, out inline);
		while (inline != null)
		{
			result.Add(new PdfDictionary(inline));
			annots = PdfUtil.ExtractDictionary(annots, out inline);
		}

		// The remaining references come in triples; "5 0 R 7 0 R" gives objects 5 and 7, each
		// tagged with /MyAdictId holding its number token.
		string[] tokens = PdfUtil.SplitTokens(annots);
		if (tokens.Length > 2)
		{
			for (int index = 0; index < tokens.Length; index += 3)
			{
				PdfDictionary annotation = document.GetDictionary(PdfUtil.ParseInt(tokens[index]));
				annotation.Add("/MyAdictId", tokens[index]);
				result.Add(annotation);
			}
		}
		return result.ToArray();
	}
	#endregion Annotations

	#region Helpers
	protected string GetFontSizeCss(TextRun run)
	{
		double size = GetFontSizeValue(run);
		// Rounded half to even, so 12.5 gives "font-size:12px;".
		return "font-size:" + ((int)Math.Round(size, 0)).ToString() + "px;";
	}

	protected double GetFontSizeValue(TextRun run)
	{
		return run.GetFontSize() * FontScale;
	}

	/// <summary>
	/// Percent-encodes every character that does not match the safe character pattern.
	/// </summary>
	public string UrlEncode(string value)
	{
		StringBuilder result = new StringBuilder();
		foreach (char ch in value)
		{
			// Each character is tested alone; others become '%' plus the uppercase hex of its
			// UTF-16 code unit, so a space gives "%20" and '€' gives "%20AC".
			if (SafeCharPattern.IsMatch(ch.ToString()))
			{
				result.Append(ch);
			}
			else
			{
				result.Append("%");
				result.Append(string.Format("{0:x2}", (int)ch).ToUpper());
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Returns bounds of every line subpath of the path. Retries once on failure.
	/// </summary>
	internal RectangleF[] GetPathBounds(GraphicsPath path)
	{
		// Any exception except FatalParseException restarts the whole walk with a fresh list;
		// after two failures the method returns null.
		for (int attempt = 0; attempt < 2; attempt++)
		{
			try
			{
				List<RectangleF> bounds = new List<RectangleF>();
				GraphicsPathIterator iterator = new GraphicsPathIterator(path);
				iterator.Rewind();
				int counter = 0;
				while (true)
				{
					// Cancellation is checked on the first subpath and then every 100th.
					if (counter++ % 100 == 0)
						CheckCancelled();

					int subpathStart, subpathEnd;
					bool isClosed;
					if (iterator.NextSubpath(out subpathStart, out subpathEnd, out isClosed) == 0)
						break;

					byte pathType = 0;
					int typeStart, typeEnd;
					// Only the first type group of each subpath is read, and only groups of type 1
					// (PathPointType.Line) are measured.
					if (iterator.NextPathType(out pathType, out typeStart, out typeEnd) == 0)
						break;
					if (pathType != 1)
						continue;

					PointF[] points = new PointF[iterator.Count];
					byte[] types = new byte[iterator.Count];
					// CopyData fills the front of the arrays, so only the first copied entries are
					// kept for the subpath.
					int copied = iterator.CopyData(ref points, ref types, typeStart, typeEnd);
					PointF[] subPoints = new PointF[copied];
					byte[] subTypes = new byte[copied];
					for (int index = 0; index < copied; index++)
					{
						subPoints[index] = points[index];
						subTypes[index] = types[index];
					}

					using (GraphicsPath subPath = new GraphicsPath(subPoints, subTypes))
					{
						bounds.Add(subPath.GetBounds());
					}
				}
				return bounds.ToArray();
			}
			catch (FatalParseException)
			{
				throw;
			}
			catch
			{
				continue;
			}
		}
		return null;
	}

	protected RectangleF[] MeasureGlyphs(ref TextRun run, ref Graphics graphics, Bitmap bitmap = null)
	{
		// Delegates to MeasureGlyphRects with false as its third argument.
		return MeasureGlyphRects(ref run, ref graphics, false, bitmap);
	}
	#endregion Helpers
}
