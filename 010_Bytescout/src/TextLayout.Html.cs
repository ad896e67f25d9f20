/*
 * Turns positioned text runs and glyph tables into HTML-oriented output: CSS position, colour and
 * size declarations, and plain text assembled line by line. Position math starts from a run's font
 * matrix and text matrices. It applies the page margins through OffsetX and OffsetY and the page
 * rotation, then maps PDF space (y grows upward) to screen space (y grows downward) with ScaleY,
 * HorizontalScale and VerticalOffset. BuildTextHtml walks the cell table that BuildTable fills,
 * while RenderLinesWithBreaks walks a flat run list. Both skip hidden runs, and they skip runs
 * whose start point lies outside the Clip bounds unless clipping is disabled or IncludeAllRuns is
 * set. ParseAnnotationArray reads a page's /Annots entry into dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

internal partial class TextLayout : IDisposable
{
    /// <summary>
    /// Returns the screen-space top coordinate for a run drawn from position toward reference. The
    /// y-flip is ScaleY * (extent - y) plus VerticalOffset, and the offset argument cancels out of
    /// that expression. A rotation-dependent shift from GetTopShift is then added, using the run's
    /// scaled on-screen length and font size.
    /// </summary>
    protected double ComputeTopOffset(Matrix3 position, Matrix3 reference, TextRun2 run, double offset, double extent)
    {
        // The font matrix is cloned so that the scaling below never touches the font's own matrix.
        // A Type3 font with MatrixScale strictly between 1 and 160 gets its diagonal multiplied by
        // 100. Any font with MatrixScale above 160 gets it multiplied by 1000. A scale of exactly
        // 160, or of 1 or less, is left as is.
        Matrix3 fontMatrix = run.Font.FontMatrix.Clone();
        bool isSmallType3 = run.Font.MatrixScale > 1d && run.Font.MatrixScale < 160d && run.Font.Type == PDFCore.Font.FontType.Type3;
        if (isSmallType3)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100d;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100d;
        }
        else if (run.Font.MatrixScale > 160d)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000d;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000d;
        }
        // Applies font size and horizontal scaling, where the scaling is a percentage. For
        // example, FontSize 10 and HorizontalScaling 50 multiply [0,0] by 5 and [1,1] by 10.
        fontMatrix[0, 0] = fontMatrix[0, 0] * (run.State.FontSize * (run.State.HorizontalScaling / 100d));
        fontMatrix[1, 1] = fontMatrix[1, 1] * run.State.FontSize;

        // Only the linear part of the product is kept; the translation is restored from the source
        // matrix, so the point stays where the text matrix put it.
        Matrix3 startPoint = fontMatrix * position.Clone();
        startPoint[2, 0] = position[2, 0];
        startPoint[2, 1] = position[2, 1];
        Matrix3 endPoint = fontMatrix * reference;
        endPoint[2, 0] = reference[2, 0];
        endPoint[2, 1] = reference[2, 1];

        double fontSize = GetFontSize(run);
        // The distance between the two translations, scaled to screen units, gives the run's
        // length. A 3-4 offset with both scales at 1 gives a length of 5.
        double dx = (endPoint[2, 0] - startPoint[2, 0]) * HorizontalScale;
        double dy = (endPoint[2, 1] - startPoint[2, 1]) * ScaleY;
        double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
        double shift = GetTopShift(startPoint.RotationAngle, length, fontSize);
        return ScaleY * (extent - offset - (position[2, 1] - offset)) + VerticalOffset + shift;
    }

    /// <summary>
    /// Mirrors ComputeTopOffset up to the length calculation, then returns HorizontalScale * (x -
    /// offset) plus a shift chosen by GetLeftShift for the rotation angle.
    /// </summary>
    protected double ComputeLeftOffset(Matrix3 position, Matrix3 reference, TextRun2 run, double offset, double extent)
    {
        Matrix3 fontMatrix = run.Font.FontMatrix.Clone();
        bool isSmallType3 = run.Font.MatrixScale > 1d && run.Font.MatrixScale < 160d && run.Font.Type == PDFCore.Font.FontType.Type3;
        if (isSmallType3)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100d;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100d;
        }
        else if (run.Font.MatrixScale > 160d)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000d;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000d;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * (run.State.FontSize * (run.State.HorizontalScaling / 100d));
        fontMatrix[1, 1] = fontMatrix[1, 1] * run.State.FontSize;

        Matrix3 startPoint = fontMatrix * position.Clone();
        startPoint[2, 0] = position[2, 0];
        startPoint[2, 1] = position[2, 1];
        Matrix3 endPoint = fontMatrix * reference;
        endPoint[2, 0] = reference[2, 0];
        endPoint[2, 1] = reference[2, 1];

        double fontSize = GetFontSize(run);
        double dx = (endPoint[2, 0] - startPoint[2, 0]) * HorizontalScale;
        double dy = (endPoint[2, 1] - startPoint[2, 1]) * ScaleY;
        double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
        double shift = GetLeftShift(startPoint.RotationAngle, length, fontSize);
        return HorizontalScale * (position[2, 0] - offset) + shift;
    }

    /// <summary>
    /// Computes the same left and top values as BuildPositionCss, but returns them as numbers
    /// instead of a CSS string. The second matrix is passed as the position and the first as the
    /// reference.
    /// </summary>
    protected void ComputeOffsets(Matrix3 first, TextRun2 run, Matrix3 second, out double top, out double left)
    {
        Matrix3 start = first.Clone();
        Matrix3 end = second.Clone();
        start[2, 0] += OffsetX;
        start[2, 1] += OffsetY;
        end[2, 0] += OffsetX;
        end[2, 1] += OffsetY;

        TextRun2 shifted = run.Clone();
        shifted.StartMatrix[2, 0] += OffsetX;
        shifted.StartMatrix[2, 1] += OffsetY;
        shifted.EndMatrix[2, 0] += OffsetX;
        shifted.EndMatrix[2, 1] += OffsetY;

        // Extents are the bounding box of the rotated page. A 600 by 800 page at 90 degrees gives
        // a horizontal extent of 800 and a vertical extent of 600; at 0 degrees they stay 600 and
        // 800.
        double rotation = PdfValueParser.DegreesToRadians(PageRotation);
        double width = ExtentX - OriginX;
        double height = ExtentY - OriginY;
        double horizontalExtent = height * Math.Abs(Math.Sin(rotation)) + width * Math.Abs(Math.Cos(rotation));
        double verticalExtent = width * Math.Abs(Math.Sin(rotation)) + height * Math.Abs(Math.Cos(rotation));

        left = ComputeLeftOffset(end, start, shifted, 0d, horizontalExtent);
        top = ComputeTopOffset(end, start, shifted, 0d, verticalExtent);
    }

    /// <summary>
    /// Produces a CSS fragment such as "left:12.3px;top:45.0px;". The invariant culture keeps the
    /// decimal point a dot whatever the current locale is.
    /// </summary>
    protected virtual string BuildPositionCss(Matrix3 first, TextRun2 run, Matrix3 second)
    {
        // Without both matrices no position can be derived, so no declaration is emitted.
        if (first == null || second == null)
        {
            return "";
        }

        Matrix3 start = first.Clone();
        Matrix3 end = second.Clone();
        start[2, 0] += OffsetX;
        start[2, 1] += OffsetY;
        end[2, 0] += OffsetX;
        end[2, 1] += OffsetY;

        TextRun2 shifted = run.Clone();
        shifted.StartMatrix[2, 0] += OffsetX;
        shifted.StartMatrix[2, 1] += OffsetY;
        shifted.EndMatrix[2, 0] += OffsetX;
        shifted.EndMatrix[2, 1] += OffsetY;

        double rotation = PdfValueParser.DegreesToRadians(PageRotation);
        double width = ExtentX - OriginX;
        double height = ExtentY - OriginY;
        double horizontalExtent = height * Math.Abs(Math.Sin(rotation)) + width * Math.Abs(Math.Cos(rotation));
        double verticalExtent = width * Math.Abs(Math.Sin(rotation)) + height * Math.Abs(Math.Cos(rotation));

        return string.Format(CultureInfo.InvariantCulture, "left:{0:F1}px;top:{1:F1}px;",
            ComputeLeftOffset(end, start, shifted, 0d, horizontalExtent),
            ComputeTopOffset(end, start, shifted, 0d, verticalExtent));
    }

    /// <summary>
    /// Returns an empty string for opaque black text. Otherwise it emits a hex colour and, when
    /// fill alpha is not 255, an opacity with two decimals; alpha 128 gives "opacity:0.50;".
    /// </summary>
    protected string BuildColorStyle(TextRun2 run)
    {
        string style = string.Empty;
        Color color = run.GetTextColor();
        // Pure black is left out, so such text takes whatever colour the surrounding markup
        // inherits.
        if (color.R != 0 || color.G != 0 || color.B != 0)
        {
            style = string.Format("color:#{0:X2}{1:X2}{2:X2};", color.R, color.G, color.B);
        }
        if (run.Colors.FillColor.A != 255)
        {
            style += string.Format(CultureInfo.InvariantCulture, "opacity:{0:F};", run.Colors.FillColor.A / 255f);
        }
        return style;
    }

    protected string GetFontSizeText(TextRun2 run)
    {
        return GetRoundedFontSize(run).ToString();
    }

    /// <summary>
    /// Rounds away from fractional sizes with Math.Round's default banker's rounding, so 12.5
    /// becomes 12 and 13.5 becomes 14.
    /// </summary>
    protected int GetRoundedFontSize(TextRun2 run)
    {
        return (int)Math.Round(GetFontSize(run), 0);
    }

    /// <summary>
    /// Flags combine, so a bold, underlined run yields Bold | Underline. A run with none of the
    /// four properties stays Regular.
    /// </summary>
    protected FontStyle GetFontStyle(TextRun2 run)
    {
        FontStyle style = FontStyle.Regular;
        if (run.Font.IsBold) style |= FontStyle.Bold;
        if (run.Font.IsItalic) style |= FontStyle.Italic;
        if (run.IsUnderline) style |= FontStyle.Underline;
        if (run.IsStrikeout) style |= FontStyle.Strikeout;
        return style;
    }

    protected string GetColorHex(TextRun2 run)
    {
        string hex = "#";
        // PDF text render modes 1 and 5 stroke the glyphs without filling them, so for these modes
        // the stroke colour is the visible one. Every other mode reports the fill colour.
        if (run.State.RenderMode == 1d || run.State.RenderMode == 5d)
        {
            hex = hex + run.Colors.StrokeColor.R.ToString("X2") + run.Colors.StrokeColor.G.ToString("X2") + run.Colors.StrokeColor.B.ToString("X2");
        }
        else
        {
            hex = hex + run.Colors.FillColor.R.ToString("X2") + run.Colors.FillColor.G.ToString("X2") + run.Colors.FillColor.B.ToString("X2");
        }
        return hex;
    }

    public Color GetTextColor(RenderingCellInfo cell)
    {
        return cell.Source.GetTextColor();
    }

    public Color GetFillColor(RenderingCellInfo cell)
    {
        return cell.Source.FillColor;
    }

    /// <summary>
    /// Convenience wrapper that always uses the scaled (screen) mode and discards the computed box
    /// size.
    /// </summary>
    protected void GetPosition(Matrix3 matrix, out double top, out double left)
    {
        double width;
        double height;
        ComputePositions(matrix, out top, out left, out width, out height, false);
    }

    /// <summary>
    /// Derives the top-left corner and the bounding width and height of a glyph box from its
    /// matrix, adjusted for rotation, mirroring and flipping. The margin offset is added to the
    /// caller's matrix itself, not to a copy. When unscaled is true, PDF units are kept and y is
    /// not flipped.
    /// </summary>
    protected void ComputePositions(Matrix3 matrix, out double top, out double left, out double width, out double height, bool unscaled)
    {
        matrix[2, 0] = matrix[2, 0] + OffsetX;
        matrix[2, 1] = matrix[2, 1] + OffsetY;

        double scaledHeight = unscaled ? matrix.ScaleY : PdfValueParser.Round(matrix.ScaleY * ScaleY);
        double scaledWidth = unscaled ? matrix.ScaleX : PdfValueParser.Round(matrix.ScaleX * HorizontalScale);
        int angle = matrix.RotationAngle;
        double radians = angle * Math.PI / 180d;

        // Mirrored means a negative x scale with no skew and a positive y scale. Flipped matches a
        // negative y scale with no skew, or one of two fixed sign patterns of a skewed matrix.
        bool mirrored = matrix[0, 0] < 0d && matrix[0, 1] == 0d && matrix[1, 0] == 0d && matrix[1, 1] > 0d;
        bool flipped = (matrix[1, 1] < 0d && matrix[1, 0] == 0d && matrix[0, 1] == 0d && matrix[0, 0] > 0d)
            || (matrix[0, 0] < 0d && matrix[0, 1] > 0d && matrix[1, 0] < 0d && matrix[1, 1] > 0d)
            || (matrix[0, 0] > 0d && matrix[0, 1] < 0d && matrix[1, 0] < 0d && matrix[1, 1] < 0d);

        double shiftX = 0d;
        // By default the box top sits one scaled height above the baseline point.
        double shiftY = -1d * scaledHeight;

        // Angle ranges are 0; (0, 90]; [-90, 0); [-180, -90); and every other angle, which the
        // last branch treats through angle + 270. Each branch picks the corner shift and the
        // rotated bounding size.
        if (angle == 0)
        {
            // A mirrored box extends to the left of its origin, so its left edge moves back by its
            // width. A flipped box already hangs downward, so it needs no upward shift.
            if (mirrored) shiftX -= scaledWidth;
            if (flipped) shiftY = 0d;
            height = scaledHeight;
            width = scaledWidth;
        }
        else if (angle >= 0 && angle <= 90)
        {
            shiftY = -1d * scaledHeight * Math.Cos(radians);
            // The bounding size of a rectangle rotated by angle is w*sin + h*cos by h*sin + w*cos.
            // At 90 degrees a 20 by 10 box reports height 20 and width 10.
            height = PdfValueParser.Round(scaledWidth * PdfValueParser.SinDegrees(angle) + scaledHeight * PdfValueParser.CosDegrees(angle));
            width = PdfValueParser.Round(scaledHeight * PdfValueParser.SinDegrees(angle) + scaledWidth * PdfValueParser.CosDegrees(angle));
        }
        else if (angle < 0 && angle >= -90)
        {
            shiftX = scaledHeight * Math.Sin(radians);
            shiftY = -1d * scaledHeight * Math.Cos(radians) + scaledWidth * Math.Sin(radians);
            if (flipped)
            {
                shiftX -= scaledWidth * Math.Cos(radians);
            }
            height = PdfValueParser.Round(scaledWidth * PdfValueParser.SinDegrees(-1 * angle) + scaledHeight * PdfValueParser.CosDegrees(-1 * angle));
            width = PdfValueParser.Round(scaledWidth * PdfValueParser.CosDegrees(-1 * angle) + scaledHeight * PdfValueParser.SinDegrees(-1 * angle));
        }
        else if (angle < -90 && angle >= -180)
        {
            double reduced = (180d + angle) * Math.PI / 180d;
            shiftY = -1d * scaledWidth * Math.Sin(reduced);
            shiftX = -1d * scaledWidth * Math.Cos(reduced) - scaledHeight * Math.Sin(reduced);
            if (flipped)
            {
                shiftX += scaledWidth * Math.Cos(reduced) + scaledHeight * Math.Sin(reduced);
            }
            if (mirrored)
            {
                shiftY += scaledHeight * Math.Cos(reduced) - scaledWidth * Math.Sin(reduced);
            }
            height = PdfValueParser.Round(scaledWidth * PdfValueParser.SinDegrees(angle + 180) + scaledHeight * PdfValueParser.CosDegrees(angle + 180));
            width = PdfValueParser.Round(scaledWidth * PdfValueParser.CosDegrees(angle + 180) + scaledHeight * PdfValueParser.SinDegrees(angle + 180));
        }
        else
        {
            double reduced = (270d + angle) * Math.PI / 180d;
            shiftX = -1d * scaledWidth * Math.Sin(reduced);
            shiftY = 0d;
            height = PdfValueParser.Round(scaledWidth * PdfValueParser.CosDegrees(angle + 270) + scaledHeight * PdfValueParser.SinDegrees(angle + 270));
            width = PdfValueParser.Round(scaledWidth * PdfValueParser.SinDegrees(angle + 270) + scaledHeight * PdfValueParser.CosDegrees(angle + 270));
        }

        // The page origin is projected by the page rotation, so for 90 degrees OriginX contributes
        // to top and OriginY to left.
        double pageRadians = PdfValueParser.DegreesToRadians(PageRotation);
        double originTop = Math.Abs(Math.Cos(pageRadians)) * OriginY + Math.Abs(Math.Sin(pageRadians)) * OriginX;
        double originLeft = Math.Abs(Math.Sin(pageRadians)) * OriginY + Math.Abs(Math.Cos(pageRadians)) * OriginX;

        if (unscaled)
        {
            top = matrix[2, 1] - originTop - shiftY;
            left = matrix[2, 0] - originLeft + shiftX;
            return;
        }

        // Screen top = ScaleY * (PageHeight - (y - originTop)) + shift + VerticalOffset. With unit
        // scale, no origin or offset, PageHeight 792, y 700 and height 10, the result is 792 - 700
        // - 10 = 82.
        top = PdfValueParser.Round(ScaleY * (PageHeight - (matrix[2, 1] - originTop)) + shiftY + VerticalOffset);
        left = PdfValueParser.Round(HorizontalScale * (matrix[2, 0] - originLeft) + shiftX);
    }

    /// <summary>
    /// Vertical margin displacement in page space. A margin of -1 counts as 0. At rotation 0 it is
    /// simply MarginTop; otherwise MarginTop and MarginLeft are mixed by the rotation, so at 90
    /// degrees it comes out as about MarginLeft.
    /// </summary>
    protected double OffsetY
    {
        get
        {
            double primary = MarginTop == -1d ? 0d : MarginTop;
            if (PageRotation == 0)
            {
                return primary;
            }
            double secondary = MarginLeft == -1d ? 0d : MarginLeft;
            double radians = PdfValueParser.DegreesToRadians(PageRotation);
            if (PageRotation <= 90)
            {
                return primary * Math.Cos(radians) + secondary * Math.Sin(radians);
            }
            if (PageRotation <= 180)
            {
                return -1d * (primary * Math.Cos(radians) - secondary * Math.Sin(radians));
            }
            if (PageRotation <= 270)
            {
                return -1d * (primary * Math.Cos(radians) + secondary * Math.Sin(radians));
            }
            return primary * Math.Cos(radians) - secondary * Math.Sin(radians);
        }
    }

    /// <summary>
    /// Horizontal counterpart of OffsetY, negated so that a left margin moves content left. At
    /// rotation 0 it is -MarginLeft; at 90 degrees it is about -MarginTop.
    /// </summary>
    protected double OffsetX
    {
        get
        {
            double primary = MarginLeft == -1d ? 0d : MarginLeft;
            if (PageRotation == 0)
            {
                return -1d * primary;
            }
            double secondary = MarginTop == -1d ? 0d : MarginTop;
            double radians = PdfValueParser.DegreesToRadians(PageRotation);
            if (PageRotation <= 90)
            {
                return -1d * (primary * Math.Cos(radians) + secondary * Math.Sin(radians));
            }
            if (PageRotation <= 180)
            {
                return primary * Math.Cos(radians) - secondary * Math.Sin(radians);
            }
            if (PageRotation <= 270)
            {
                return primary * Math.Cos(radians) + secondary * Math.Sin(radians);
            }
            return -1d * (primary * Math.Cos(radians) - secondary * Math.Sin(radians));
        }
    }

    /// <summary>
    /// Horizontal correction for a rotated run. Angles from 0 to 90 need none. Angles down to -90
    /// use fontSize * sin, which is negative. Steeper ranges also bring in the run length so the
    /// box's leftmost corner is used.
    /// </summary>
    protected double GetLeftShift(int angle, double length, double fontSize)
    {
        double radians = PdfValueParser.DegreesToRadians(angle);
        if (angle >= 0 && angle <= 90)
        {
            return 0d;
        }
        if (angle < 0 && angle >= -90)
        {
            return fontSize * Math.Sin(radians);
        }
        if (angle < -90 && angle >= -180)
        {
            radians += Math.PI;
            return -1d * length * Math.Cos(radians) - fontSize * Math.Sin(radians);
        }
        radians += 4.71238898038469;
        return -1d * length * Math.Sin(radians);
    }

    /// <summary>
    /// Vertical correction for a rotated run. At 0 degrees the top moves up by the full font size,
    /// so 12px text gives -12. Above 0 the correction shrinks with the cosine, and below -90 it
    /// depends only on the run length. Angles outside [-180, 90] give 0.
    /// </summary>
    protected double GetTopShift(int angle, double length, double fontSize)
    {
        double radians = PdfValueParser.DegreesToRadians(angle);
        if (angle == 0)
        {
            return -1d * fontSize;
        }
        if (angle > 0 && angle <= 90)
        {
            return -1d * (fontSize * Math.Cos(radians));
        }
        if (angle < 0 && angle >= -90)
        {
            return length * Math.Sin(radians) - fontSize * Math.Cos(radians);
        }
        if (angle < -90 && angle >= -180)
        {
            radians += Math.PI;
            return -1d * length * Math.Sin(radians);
        }
        return 0d;
    }

    /// <summary>
    /// Builds plain text from the cell table, one table row per output line. Gaps between cells
    /// become runs of spaces, sized by the space width of the row's first kept cell. With
    /// PreserveIndent, blank lines are also inserted for large vertical gaps between rows.
    /// </summary>
    protected string BuildTextHtml()
    {
        StringBuilder result = new StringBuilder();
        bool clippingDisabled = IsClippingDisabled();
        UpdatePosition(1d);
        // The table must be built before RowCount and GetGlyphAt are read; the UpdatePosition
        // calls with 1, 95 and 99 frame the table build and the row loop.
        BuildTable(false);
        UpdatePosition(95d);

        // Set again at each row's first kept cell and carried over to later cells of that row, so
        // every gap in a row is measured in the same unit.
        double spaceWidth = 4d;
        int rowCount = RowCount;
        RenderingCellInfo previousRowFirst = null;
        RenderingCellInfo rowFirst = null;
        RenderingCellInfo previousRowLast = null;

        for (int row = 0; row < rowCount; row++)
        {
            StringBuilder line = new StringBuilder();
            RenderingCellInfo lastCell = null;
            int cellCount = GetRowCellCount(row);
            for (int column = 0; column < cellCount; column++)
            {
                StringBuilder segment = new StringBuilder();
                RenderingCellInfo cell = GetGlyphAt(row, column);
                if (cell == null || cell.Source.IsHidden)
                {
                    continue;
                }
                if (!clippingDisabled && !IncludeAllRuns &&
                    (cell.Source.StartMatrix[2, 0] < ClipLeft || cell.Source.StartMatrix[2, 0] > ClipRight ||
                     cell.Source.StartMatrix[2, 1] < ClipBottom || cell.Source.StartMatrix[2, 1] > ClipTop))
                {
                    continue;
                }

                if (!clippingDisabled && IncludeAllRuns)
                {
                    segment.Append(BuildLineText(cell, true, true));
                }
                else
                {
                    segment.Append(BuildLineText(cell, true, false));
                }
                // Empty text is dropped unless the run is right-to-left, so right-to-left cells
                // still take part in spacing and in the row's first and last cells.
                if (segment.Length == 0 && !cell.Source.IsRightToLeft)
                {
                    continue;
                }

                segment = new StringBuilder(PdfValueParser.CleanString(segment.ToString()));

                int spaces;
                if (lastCell == null)
                {
                    spaceWidth = cell.Source.GetSpaceWidth();
                    // For the first cell, the indent comes from its distance to the clip's left
                    // edge. Left 40, ClipLeft 0 and a space width of 4 give 10 leading spaces.
                    spaces = (int)Math.Round((cell.Template.Left - ClipLeft) / spaceWidth);
                }
                else
                {
                    // Later cells are spaced by the gap from the previous kept cell's right edge;
                    // the absolute value keeps overlapping cells from producing a negative count.
                    spaces = (int)Math.Round(Math.Abs(cell.Template.Left - lastCell.Template.Right) / spaceWidth);
                }
                // Keeps two touching words apart: when the rounded gap is 0 and neither side
                // already has a space at the join, one space is forced.
                if (spaces == 0 && line.Length > 0 && segment.Length > 0 && line[line.Length - 1] != ' ' && segment[0] != ' ')
                {
                    spaces = 1;
                }
                if (spaces > 0)
                {
                    segment.Insert(0, new string(' ', spaces));
                }
                PdfValueParser.NormalizeSpaces(segment);

                if (CollapseWhitespace)
                {
                    bool hasRightToLeft = false;
                    for (int index = 0; index < line.Length; index++)
                    {
                        if (PdfValueParser.IsRightToLeftChar(line[index]))
                        {
                            hasRightToLeft = true;
                            break;
                        }
                    }
                    if (hasRightToLeft)
                    {
                        // When the line already holds right-to-left characters, a left-to-right
                        // mark (U+200E) is placed before the new segment to anchor its display
                        // direction.
                        line.Append("\u200E" + segment);
                    }
                    else
                    {
                        line.Append(segment);
                    }
                }
                else
                {
                    line.Append(segment);
                }

                if (rowFirst == null) rowFirst = cell;
                lastCell = cell;
            }

            int breaks = 0;
            if (PreserveIndent && previousRowFirst != null && rowFirst != null)
            {
                // Blank lines equal the floor of the distance between this row's and the previous
                // row's first cells divided by IndentUnit, which is treated as at least 1. A
                // distance of 30 with IndentUnit 12 gives 2.
                breaks = (int)Math.Floor((double)((float)rowFirst.Source.GetLineDistance(previousRowFirst.Source) / (float)Math.Max(1, IndentUnit)));
                for (int index = 0; index < breaks; index++)
                {
                    result.AppendLine();
                }
            }

            // Justified joining is allowed only when this row starts in the same style as the
            // previous row ended.
            bool sameStyle = previousRowLast != null && rowFirst != null && rowFirst.Source.IsSameStyle(previousRowLast.Source, true);
            // The row trackers move forward here. rowFirst is cleared so the next row records its
            // own first kept cell.
            previousRowFirst = rowFirst;
            rowFirst = null;
            previousRowLast = lastCell;

            string lineText = line.ToString();
            if (breaks == 0)
            {
                // With no vertical gap, AppendText decides how the line joins the text so far.
                // With a gap, the line starts after the blank lines plus one more line break.
                PdfValueParser.AppendText(ref result, lineText, false, EnableJustify & sameStyle, true, FontFamilyName, false, false);
            }
            else
            {
                result.AppendLine().Append(lineText);
            }
        }

        UpdatePosition(99d);
        // Trailing whitespace from the last line breaks is removed.
        return result.ToString().TrimEnd();
    }

    protected string RenderLines(List<TextRun2> runs)
    {
        return RenderLinesWithBreaks(runs, false);
    }

    /// <summary>
    /// Concatenates runs in list order into plain text. When collectSegments is true, each run's
    /// text, index, clip index, space count and same-line flag are also passed to AppendSegment.
    /// </summary>
    protected string RenderLinesWithBreaks(List<TextRun2> runs, bool collectSegments)
    {
        bool clippingDisabled = IsClippingDisabled();
        TextRun2 previous = null;
        StringBuilder builder = new StringBuilder();
        double left = ClipLeft;
        double right = ClipRight;
        double bottom = ClipBottom;
        double top = ClipTop;

        for (int index = 0; index < runs.Count; index++)
        {
            TextRun2 run = runs[index];
            if (run.IsHidden)
            {
                continue;
            }

            // A run of only spaces becomes one space, and only once something precedes it. It does
            // not become previous, so joining decisions still look at the last real run.
            if (!run.IsRightToLeft && !FixedColumnCount)
            {
                bool onlySpaces = true;
                foreach (char character in run.Text)
                {
                    if (character != ' ')
                    {
                        onlySpaces = false;
                        break;
                    }
                }
                if (onlySpaces)
                {
                    if (previous != null) builder.Append(' ');
                    continue;
                }
            }

            if (!clippingDisabled && !IncludeAllRuns &&
                (run.StartMatrix[2, 0] < left || run.StartMatrix[2, 0] > right ||
                 run.StartMatrix[2, 1] < bottom || run.StartMatrix[2, 1] > top))
            {
                continue;
            }

            // A symbolic font with no /Encoding entry has its characters mapped through the font
            // before any other processing, and the run's stored text is replaced.
            if (run.Font.IsSymbolic && run.Font.Dictionary["/Encoding"] is null)
            {
                StringBuilder mapped = new StringBuilder();
                foreach (char character in run.Text)
                {
                    mapped.Append(run.Font.MapChar(character));
                }
                run.Text = mapped.ToString();
            }

            // In this mode the run is cut by ClipRun, and AppendSegment receives the resulting
            // clip index. In the other branch the clip index is always 0 and the text comes from
            // normalisation rather than clipping.
            if (!clippingDisabled && IncludeAllRuns)
            {
                int clipIndex;
                bool clipped;
                string text = ClipRun(ref run, false, out clipIndex, out clipped);
                if (run.IsRightToLeft) text = run.ReverseText(text);
                if (CollapseWhitespace) text = PdfValueParser.ReorderRightToLeft(text, false);
                int spaceCount = run.GetSpaceCount(previous, CharSpacing);
                bool sameLine = run.IsSameLine(previous);
                if (collectSegments)
                {
                    AppendSegment(text, index, clipIndex, spaceCount, sameLine);
                }
                if (TrimLines) text = text.Trim();
                // Runs are joined into one paragraph only when merging is on, the previous run
                // doesn't end with a period, and MatchesRun accepts the pair.
                bool join = MergeLines && previous != null && !PdfValueParser.EndsWithChar(previous.Text, '.', true) && MatchesRun(run, previous);
                PdfValueParser.AppendRun(ref builder, text, join, EnableJustify, FontFamilyName, !sameLine, spaceCount > 0);
            }
            else
            {
                string text = run.Text;
                if (run.IsRightToLeft) text = run.ReverseText(text);
                if (TrimLines && !run.IsRightToLeft)
                {
                    if (ForceMerge) text = text.Trim(); else text = run.GetNormalizedText().Trim();
                }
                else
                {
                    if (!ForceMerge && !run.IsRightToLeft) text = run.GetNormalizedText();
                }
                if (CollapseWhitespace && !run.IsRightToLeft) text = PdfValueParser.ReorderRightToLeft(text, false);
                int spaceCount = run.GetSpaceCount(previous, CharSpacing);
                bool sameLine = run.IsSameLine(previous);
                bool join = MergeLines && previous != null && !PdfValueParser.EndsWithChar(previous.Text, '.', true) && MatchesRun(run, previous);
                PdfValueParser.AppendRun(ref builder, text, join, EnableJustify, FontFamilyName, !sameLine, spaceCount > 0);
                if (collectSegments)
                {
                    AppendSegment(text, index, 0, spaceCount, sameLine);
                }
            }
            previous = run;
        }

        // Typographic ligature characters (fl, fi, ff, ffi, ffl) are expanded to their letters so
        // the text can be searched and copied.
        builder.Replace("\uFB02", "fl");
        builder.Replace("\uFB01", "fi");
        builder.Replace("\uFB00", "ff");
        builder.Replace("\uFB03", "ffi");
        builder.Replace("\uFB04", "ffl");

        if (!clippingDisabled)
        {
            // Leading and trailing spaces and line breaks are trimmed only when clipping is
            // active; without clipping the raw result is returned.
            return builder.ToString().Trim(new char[] { ' ', '\r', '\n' });
        }
        return builder.ToString();
    }

    /// <summary>
    /// Returns the page's annotations as dictionaries, or an empty array when /Annots is absent.
    /// The entry may be an inline array, an inline dictionary, or a reference that must first be
    /// resolved.
    /// </summary>
    internal static PdfDictionary2[] ParseAnnotationArray(PdfDocument3 document, PdfDictionary2 page)
    {
        List<PdfDictionary2> annotations = new List<PdfDictionary2>();
        string value = page["/Annots"];
        if (value is null)
        {
            return annotations.ToArray();
        }

        if (!PdfValueParser.StartsWithChar(value, '['))
        {
            // A value not starting with '[' is read as an indirect reference; its first token is
            // the object number. If the object resolves to a dictionary, the reference is wrapped
            // as a one-element array; otherwise the resolved content is parsed instead.
            int objectNumber = PdfValueParser.ParseInt(value.Split(new char[] { ' ', '\n' })[0]);
            PdfDictionary2 resolved = null;
            string content = document.ResolveObject(objectNumber, out resolved);
            if (!(resolved is null)) value = "[" + value + "]"; else value = content;
        }

        value = PdfValueParser.StripComments(value).Trim();
        value = PdfValueParser.StripBrackets(value);
        if (PdfValueParser.IsDictionaryString(value))
        {
            annotations.Add(new PdfDictionary2(value));
            return annotations.ToArray();
        }

        value = PdfValueParser.CleanString(value);
        // Content starting with "<<" is handed to ParseDictionaryArray as a sequence of inline
        // dictionaries.
        if (value.Length > 2 && value[0] == '<' && value[1] == '<')
        {
            return PdfValueParser.ParseDictionaryArray(value, document);
        }

        string dictionary;
        // Inline dictionaries are pulled out one by one until none remain; the leftover text holds
        // only references.
        value = PdfValueParser.ExtractDictionary(value, out dictionary);
        while (dictionary != null)
        {
            annotations.Add(new PdfDictionary2(dictionary));
            value = PdfValueParser.ExtractDictionary(value, out dictionary);
        }

        string[] tokens = PdfValueParser.SplitTokens(value);
        // References come as number, generation, R triples. "12 0 R 15 0 R" yields 6 tokens, so
        // objects 12 and 15 are loaded, each tagged with /MyAdictId holding its object number.
        if (tokens.Length > 2)
        {
            for (int index = 0; index < tokens.Length; index += 3)
            {
                PdfDictionary2 annotation = document.GetDictionary(PdfValueParser.ParseInt(tokens[index]));
                annotation.Add("/MyAdictId", tokens[index]);
                annotations.Add(annotation);
            }
        }
        return annotations.ToArray();
    }

    /// <summary>
    /// Produces a declaration such as "font-size:12px;", rounding the scaled size the same way
    /// GetRoundedFontSize does.
    /// </summary>
    protected string BuildFontSizeStyle(TextRun2 run)
    {
        double size = GetFontSize(run);
        return "font-size:" + ((int)Math.Round(size, 0)).ToString() + "px;";
    }

    /// <summary>
    /// Every size derived here passes through this one place, so FontScale applies to CSS sizes and
    /// position shifts alike.
    /// </summary>
    protected double GetFontSize(TextRun2 run)
    {
        return run.GetFontSize() * FontScale;
    }

    /// <summary>
    /// Keeps characters matched by safeCharRegex and writes every other character as '%' plus its
    /// UTF-16 code in uppercase hex, at least two digits. A space becomes "%20" when not matched,
    /// and U+263A becomes "%263A".
    /// </summary>
    public string EncodeChars(string text)
    {
        StringBuilder builder = new StringBuilder();
        foreach (char character in text)
        {
            if (safeCharRegex.IsMatch(character.ToString()))
            {
                builder.Append(character);
            }
            else
            {
                builder.Append("%");
                builder.Append(string.Format("{0:x2}", (int)character).ToUpper());
            }
        }
        return builder.ToString();
    }
}
