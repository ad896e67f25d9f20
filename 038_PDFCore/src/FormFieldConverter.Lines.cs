/*
 * Groups a page's text and image runs from LeftWords into lines (CellRenderState entries in
 * Lines), then reads text, bounds and offsets back out of them. BuildLines consumes LeftWords,
 * merges neighbouring runs on the same line with computed spaces and optional HTML-like style
 * markup, gives each image its own line, and sorts the lines top to bottom unless told to keep
 * their order. Each line's Context keeps a Widths list parallel to its characters, with
 * double.MinValue marking markup characters, and GetRawRunText relies on that marker to drop tags
 * when reading the text. The readers find lines through GetChainAt, GetItemAt and each state's
 * Index chain, so Lines must be built before they are used. The file also renders a page bitmap,
 * tests a line against column boundaries, clips a run to the page bounds, and maps run corners and
 * offsets into output coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using PDFCore.Converter;
using PDFCore.Font;

internal partial class FormFieldConverter : IDisposable
{
    /// <summary>
    /// Builds Lines from LeftWords in one pass, tracking the open line, the last run appended to it
    /// (previous), and whether a skipped blank run shared that line (sameLine). When keepOrder is
    /// false, it then reorders the lines vertically.
    /// </summary>
    protected void BuildLines(bool refresh, bool keepOrder)
    {
        // Lines also serves as the built flag. Once it is set the call returns at once, so
        // building again needs Lines set back to null and LeftWords non-null, because the end of
        // this method nulls LeftWords.
        if (Lines != null)
        {
            return;
        }
        // On a full-page area the clip tests below are bypassed, so no run is dropped or trimmed
        // for lying outside the bounds.
        bool fullPage = IsFullPageArea();
        TextRun previous = null;
        TextRun run = null;
        CellRenderState line = null;
        bool sameLine = false;
        Lines = new List<CellRenderState>();
        int imageCount = 0;
        for (int o = 0; o < LeftWords.Count; o++)
        {
            // Progress is reported every 200 runs and maps the loop into the 40 to 60 range. For
            // example, run 200 of 1000 reports 40 + 0.2 * 20 = 44.
            if (o % 200 == 0)
            {
                ReportProgress(40.0 + (float)o / (float)LeftWords.Count * 100f * 0.2);
            }
            // The loop edits this clone's Text, Widths, Chars and StartMatrix, not the LeftWords
            // entry it came from.
            run = LeftWords[o].Clone();
            if (!run.IsImage)
            {
                // Empty runs that are not form fields are skipped. When clipping without
                // AllowClipped, a run is dropped whole if its start point lies outside
                // BoundsLeft..BoundsRight or BottomMargin..BoundsBottom, even if part of it would
                // show.
                if ((run.Length == 0 && !run.IsFormField) || (FilterByClip && !fullPage && !AllowClipped && (run.StartMatrix.X < BoundsLeft || run.StartMatrix.X > BoundsRight ||
                    run.StartMatrix.Y < BottomMargin || run.StartMatrix.Y > BoundsBottom)))
                {
                    continue;
                }
                run.Text = PdfUtil.CleanString(run.Text);
                // A symbolic font with no /Encoding entry has each character translated through
                // the font's MapChar, one character at a time.
                if (run.Font.IsSymbolic && run.Font.Dictionary["/Encoding"] == null)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    string text = run.Text;
                    for (int i = 0; i < text.Length; i++)
                    {
                        char ch = text[i];
                        stringBuilder.Append(run.Font.MapChar(ch));
                    }
                    run.Text = stringBuilder.ToString();
                }
                // With AllowClipped, the run is trimmed in place to its glyphs inside the bounds
                // (apply is true). A run with no visible glyph, and for a form field no visible
                // box, is skipped.
                if (FilterByClip && !fullPage && AllowClipped)
                {
                    int firstIndex = -1;
                    bool visible;
                    ExtractVisibleText(ref run, true, out firstIndex, out visible);
                    if (!visible)
                    {
                        continue;
                    }
                }
            }
            else if (run.IsHidden)
            {
                // This branch is reached only by image runs, so a hidden image is dropped before
                // any of the image handling below.
                run = null;
                continue;
            }
            // An image ends the current text line and becomes a line of its own. With SkipImages
            // it is discarded without closing the open line.
            if (run.IsImage)
            {
                if (SkipImages)
                {
                    run = null;
                    continue;
                }
                // A non-null previous means a text line is still open. Its inline and font/SPAN
                // tags are closed and it is stored before the image line is added.
                if (previous != null)
                {
                    if (IncludeMarkup)
                    {
                        string text = "";
                        if (previous.Font.IsBold)
                        {
                            text += "</B>";
                        }
                        if (previous.Font.IsItalic)
                        {
                            text += "</I>";
                        }
                        if (previous.IsUnderline)
                        {
                            text += "</U>";
                        }
                        if (previous.IsStrikeout)
                        {
                            text += "</S>";
                        }
                        text = ((!UseSpanStyles) ? (text + "</font>") : (text + "</SPAN>"));
                        // One double.MinValue width is added per markup character so Widths stays
                        // index-aligned with the text and the tags are filtered out when the text
                        // is read.
                        for (int len = 0; len < text.Length; len++)
                        {
                            line.Context.Widths.Add(double.MinValue);
                        }
                        line.Context.AppendText(text);
                    }
                    Lines.Add(line);
                }
                imageCount++;
                double[] array = new double[4];
                // The outputs are top, left, width and height: the box is Top = [0], Left = [1],
                // Right = [1] + [2], Bottom = [0] + [3]. This first box is computed with the flag
                // false and rounded; the second uses the flag true and keeps exact values.
                ComputeGlyphBounds(run.StartMatrix, out array[0], out array[1], out array[2], out array[3], false);
                Annotation pixelBox = new Annotation();
                pixelBox.Run = run;
                pixelBox.Top = PdfUtil.RoundCoordinate(array[0]);
                if (array[1] < 0.0)
                {
                    pixelBox.Left = PdfUtil.RoundCoordinate(array[1]);
                    pixelBox.Right = PdfUtil.RoundCoordinate(array[1] + array[2]);
                }
                else
                {
                    pixelBox.Right = PdfUtil.RoundCoordinate(array[1] + array[2]);
                    pixelBox.Left = PdfUtil.RoundCoordinate(array[1]);
                }
                pixelBox.Bottom = PdfUtil.RoundCoordinate(array[0] + array[3]);
                // The image run's text becomes a generated name. For example, the second image on
                // page 3 with format png gives BaseName + ".page3.image2.png". imageCount counts
                // images within this call only, starting at 1.
                run.Text = ObjectStore.BaseName + ".page" + PageIndex + ".image" + imageCount + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
                Annotation pointBox = new Annotation();
                pointBox.Run = run;
                ComputeGlyphBounds(run.StartMatrix, out array[0], out array[1], out array[2], out array[3], true);
                pointBox.Top = array[0];
                if (array[1] < 0.0)
                {
                    pointBox.Left = array[1];
                    pointBox.Right = array[1] + array[2];
                }
                else
                {
                    pointBox.Right = array[1] + array[2];
                    pointBox.Left = array[1];
                }
                pointBox.Bottom = array[0] + array[3];
                Lines.Add(new CellRenderState(run, pixelBox, pointBox));
                // Clearing previous makes the next text run open a fresh line through CreateLine
                // instead of joining the line closed above.
                previous = null;
                run = null;
                continue;
            }
            if (previous == null)
            {
                // Blank runs that are not form fields never start a line. Only the sameLine flag
                // is kept from them, for the single-space case further down.
                if (run.Length == 0 || PdfUtil.IsBlank(run.Text))
                {
                    if (!run.IsFormField)
                    {
                        sameLine = run.IsOnSameLine(previous);
                        run = null;
                        continue;
                    }
                }
                line = CreateLine(run);
            }
            else
            {
                if (run.Length == 0 || PdfUtil.IsBlank(run.Text))
                {
                    if (!run.IsFormField)
                    {
                        sameLine = run.IsOnSameLine(previous);
                        run = null;
                        continue;
                    }
                }
                // The gap is the distance from the previous run's end to this run's start, widened
                // by both runs' side gaps, and it decides both merging and the number of spaces.
                double gap = run.StartMatrix.DistanceTo(previous.EndMatrix);
                double spacing = run.GetLeadingGap() + previous.GetTrailingGap();
                gap += spacing;
                // Runs on the same line are split when a column break x lies strictly between the
                // previous run's right edge and this run's left edge. For example, a right edge at
                // 100, a left edge at 130 and a break at 120 give separate lines. If no break
                // separates them, forced makes them merge whatever the gap.
                bool follows = run.IsOnSameLine(previous);
                bool adjacent = true;
                bool forced = false;
                if (follows)
                {
                    adjacent = AreOnSameLine(previous, run);
                    if (adjacent && ColumnBreaks.Count > 0)
                    {
                        forced = true;
                        Annotation previousBounds = GetRunBounds(previous, false);
                        Annotation runBounds = GetRunBounds(run, false);
                        foreach (double item in ColumnBreaks)
                        {
                            if (previousBounds.Right < item && runBounds.Left > item)
                            {
                                adjacent = false;
                                forced = false;
                                break;
                            }
                        }
                    }
                }
                // Runs are merged only if neither is a form field and they follow on one line, and
                // either forced is set or the gap is positive and at most MaxGapRatio space
                // widths. For example, a space width of 4 and a ratio of 3 accept gaps up to 12.
                if (follows && !run.IsFormField && !previous.IsFormField && (forced || (adjacent && gap > double.Epsilon && gap <= previous.GetSpaceWidth() * MaxGapRatio)))
                {
                    if (gap >= 0.0)
                    {
                        double spaceWidth = previous.GetSpaceWidth() * SpaceWidthRatio;
                        previous.EndMatrix.Clone();
                        bool single = false;
                        // The gap in space widths is rounded to one decimal and then truncated by
                        // the int cast. For example, a gap of 9 with a space width of 4 gives
                        // 2.25, then 2.3, then 2 spaces. A gap of 3 gives 0.75, then 0.8, then 0
                        // spaces.
                        int spaces = (int)Math.Round(gap / spaceWidth, 1, MidpointRounding.AwayFromZero);
                        if (spaces == 0 && gap - spaceWidth > gap / 10.0)
                        {
                            single = true;
                        }
                        if (!single)
                        {
                            for (int j = 0; j < spaces; j++)
                            {
                                // Each inserted space is given the previous run's space glyph
                                // width so Widths stays aligned with the text.
                                line.Context.Widths.Add(previous.State.SpaceGlyphWidth);
                                line.Context.AppendText(" ");
                            }
                        }
                        else if (single & sameLine)
                        {
                            line.Context.Widths.Add(previous.State.SpaceGlyphWidth);
                            line.Context.AppendText(" ");
                        }
                    }
                    else if (gap < 0.0 && run.Widths.Count > 0)
                    {
                        // When the runs overlap, leading spaces of this run are removed while
                        // their advance still falls short of the previous run's end. The advance
                        // is |first width| * font size * horizontal scaling / 100. For example,
                        // 0.25 * 12 * 1.0 gives 3.
                        double cid = Math.Abs(run.Widths[0]) * run.State.FontSize * (previous.State.HorizontalScaling / 100.0);
                        ClipPath position = run.StartMatrix.Clone();
                        while (PdfUtil.StartsWith(run.Chars, ' ') && position.Translate(cid).DistanceTo(previous.EndMatrix) < 0.0)
                        {
                            run.Chars.Remove(0, 1);
                            run.Widths.RemoveAt(0);
                            if (run.Widths.Count == 0)
                            {
                                break;
                            }
                            cid = Math.Abs(run.Widths[0]) * run.State.FontSize * (previous.State.HorizontalScaling / 100.0);
                        }
                    }
                    // At a run boundary, the previous run's inline tags are closed first. A style
                    // change then also closes the SPAN or font element and opens a new one
                    // carrying this run's colour, size, weight and face.
                    if (IncludeMarkup)
                    {
                        string text2 = "";
                        if (previous.Font.IsBold)
                        {
                            text2 += "</B>";
                        }
                        if (previous.Font.IsItalic)
                        {
                            text2 += "</I>";
                        }
                        if (previous.IsUnderline)
                        {
                            text2 += "</U>";
                        }
                        if (previous.IsStrikeout)
                        {
                            text2 += "</S>";
                        }
                        if (!run.HasSameStyle(previous, true))
                        {
                            if (UseSpanStyles)
                            {
                                // The SPAN style is the concatenation of the colour, font-size and
                                // font-weight CSS fragments, followed by this run's inline tags.
                                text2 = text2 + "</SPAN><SPAN style=\"" + BuildColorStyle(run) + GetFontSizeCss(run) + GetFontWeightCss(run.Font) + "\">";
                                if (run.Font.IsItalic)
                                {
                                    text2 += "<I>";
                                }
                                if (run.Font.IsBold)
                                {
                                    text2 += "<B>";
                                }
                                if (run.IsUnderline)
                                {
                                    text2 += "<U>";
                                }
                                if (run.IsStrikeout)
                                {
                                    text2 += "<S>";
                                }
                            }
                            else
                            {
                                text2 = text2 + "</font><font face=\"" + GetFontFace(run.Font) + "\" color=\"" + BuildColorHex(run) + "\" size=\"" + GetFontSizeString(run) + "\">";
                                if (run.Font.IsItalic)
                                {
                                    text2 += "<i>";
                                }
                                if (run.Font.IsBold)
                                {
                                    text2 += "<b>";
                                }
                                if (run.IsUnderline)
                                {
                                    text2 += "<u>";
                                }
                                if (run.IsStrikeout)
                                {
                                    text2 += "<s>";
                                }
                            }
                        }
                        else
                        {
                            // In the same style the inline tags are opened again here, because the
                            // closing tags above were emitted unconditionally for the previous run.
                            if (run.Font.IsItalic)
                            {
                                text2 += "<I>";
                            }
                            if (run.Font.IsBold)
                            {
                                text2 += "<B>";
                            }
                            if (run.IsUnderline)
                            {
                                text2 += "<U>";
                            }
                            if (run.IsStrikeout)
                            {
                                text2 += "<S>";
                            }
                        }
                        // Markup characters get double.MinValue widths, so GetRawRunText drops
                        // them when reading the line's text.
                        line.Context.AppendText(text2);
                        for (int k = 0; k < text2.Length; k++)
                        {
                            line.Context.Widths.Add(double.MinValue);
                        }
                    }
                    // The run's characters and widths are appended together, which keeps the
                    // Widths[i] to character i pairing the text readers depend on.
                    line.Context.AppendText(run.Text);
                    line.Context.Widths.AddRange(run.Widths.ToArray());
                    // The line's end matrix follows the run only for runs that set MovesEnd.
                    // Otherwise the line keeps its previous end.
                    if (run.MovesEnd)
                    {
                        line.Context.EndMatrix = run.EndMatrix.Clone();
                    }
                    // Cell only grows and uses output coordinates: x = (x - BoxLeft) * ScaleX, and
                    // y is flipped as (PageHeight - (y - BoxBottom)) * ScaleY. For example, with a
                    // page height of 792, BoxBottom 0, ScaleY 1 and y 700, the result is 92. Bold
                    // extra widens the right edge of vertical runs and the bottom edge of
                    // horizontal runs, except for symbols.
                    double boldExtra = run.GetBoldExtra();
                    double right = (Math.Max(run.StartMatrix.X, run.EndMatrix.X) - BoxLeft) * ScaleX;
                    if (run.IsVertical && run.Kind != ElementKind.Symbol)
                    {
                        right += boldExtra;
                    }
                    if (right > line.Cell.Right)
                    {
                        line.Cell.Right = right;
                    }
                    double left = (Math.Min(run.StartMatrix.X, run.EndMatrix.X) - BoxLeft) * ScaleX;
                    if (left < line.Cell.Left)
                    {
                        line.Cell.Left = left;
                    }
                    double bottom = (PageHeight - (Math.Min(run.StartMatrix.Y, run.EndMatrix.Y) - BoxBottom)) * ScaleY;
                    if (!run.IsVertical && run.Kind != ElementKind.Symbol)
                    {
                        bottom += boldExtra;
                    }
                    if (bottom > line.Cell.Bottom)
                    {
                        line.Cell.Bottom = bottom;
                    }
                    double top = (PageHeight - (Math.Max(run.StartMatrix.Y, run.EndMatrix.Y) - BoxBottom)) * ScaleY;
                    if (top < line.Cell.Top)
                    {
                        line.Cell.Top = top;
                    }
                    // Anchor holds the same extent in unscaled page units with y pointing up, so
                    // bottom takes the minimum and top the maximum. Bold extra goes to the bottom
                    // for vertical runs and to the top for horizontal ones.
                    right = Math.Max(run.StartMatrix.X, run.EndMatrix.X);
                    if (run.IsVertical && run.Kind != ElementKind.Symbol)
                    {
                        right += boldExtra;
                    }
                    if (right > line.Anchor.Right)
                    {
                        line.Anchor.Right = right;
                    }
                    left = Math.Min(run.StartMatrix.X, run.EndMatrix.X);
                    if (left < line.Anchor.Left)
                    {
                        line.Anchor.Left = left;
                    }
                    bottom = Math.Min(run.StartMatrix.Y, run.EndMatrix.Y);
                    if (run.IsVertical && run.Kind != ElementKind.Symbol)
                    {
                        bottom += boldExtra;
                    }
                    if (bottom < line.Anchor.Bottom)
                    {
                        line.Anchor.Bottom = bottom;
                    }
                    top = Math.Max(run.StartMatrix.Y, run.EndMatrix.Y);
                    if (!run.IsVertical && run.Kind != ElementKind.Symbol)
                    {
                        top += boldExtra;
                    }
                    if (top > line.Anchor.Top)
                    {
                        line.Anchor.Top = top;
                    }
                }
                else
                {
                    // A run that cannot join closes the line's markup, stores the line, and starts
                    // a new line from this run.
                    if (IncludeMarkup)
                    {
                        string text3 = "";
                        if (previous.Font.IsBold)
                        {
                            text3 += "</B>";
                        }
                        if (previous.Font.IsItalic)
                        {
                            text3 += "</I>";
                        }
                        if (previous.IsUnderline)
                        {
                            text3 += "</U>";
                        }
                        if (previous.IsStrikeout)
                        {
                            text3 += "</S>";
                        }
                        text3 = ((!UseSpanStyles) ? (text3 + "</font>") : (text3 + "</SPAN>"));
                        for (int l = 0; l < text3.Length; l++)
                        {
                            line.Context.Widths.Add(double.MinValue);
                        }
                        line.Context.AppendText(text3);
                    }
                    Lines.Add(line);
                    line = CreateLine(run);
                }
            }
            // sameLine is reset after every run kept, so it only reports a blank run skipped since
            // the last appended run.
            previous = run;
            sameLine = false;
        }
        // The last open line is stored here, with its markup closed, because only a non-joining
        // run or an image stores a line inside the loop.
        if (previous != null)
        {
            if (IncludeMarkup)
            {
                string text4 = "";
                if (previous.Font.IsBold)
                {
                    text4 += "</B>";
                }
                if (previous.Font.IsItalic)
                {
                    text4 += "</I>";
                }
                if (previous.IsUnderline)
                {
                    text4 += "</U>";
                }
                if (previous.IsStrikeout)
                {
                    text4 += "</S>";
                }
                text4 = ((!UseSpanStyles) ? (text4 + "</font>") : (text4 + "</SPAN>"));
                line.Context.AppendText(text4);
                for (int n = 0; n < text4.Length; n++)
                {
                    line.Context.Widths.Add(double.MinValue);
                }
            }
            Lines.Add(line);
        }
        // LeftWords is consumed and nulled, so the runs can no longer be grouped again.
        LeftWords.Clear();
        LeftWords = null;
        // The loop walks backwards so RemoveAt does not shift entries still to be visited. Blank
        // text lines are removed; image and form-field lines always stay.
        for (int index = Lines.Count - 1; index >= 0; index--)
        {
            CellRenderState state = Lines[index];
            if (!state.Context.IsImage && !state.Context.IsFormField && (state.Context.Length == 0 || PdfUtil.IsBlank(state.Context.Text)))
            {
                Lines.RemoveAt(index);
            }
        }
        // Insertion sort on Anchor (y up), comparing with tolerance OverlapTolerance / 100. A line
        // moves past each entry it lies below, and past entries it overlaps vertically, so
        // overlapping lines keep their input order. It stops before the first entry it lies wholly
        // above.
        if (!keepOrder)
        {
            List<CellRenderState> list = new List<CellRenderState>();
            foreach (CellRenderState item in Lines)
            {
                item.Context.GetLeadingGap();
                int index = 0;
                while (index < list.Count)
                {
                    CellRenderState other = list[index];
                    other.Context.GetLeadingGap();
                    // The item is below the other line when its top is under the other's bottom,
                    // or when both round to the same integer. For example, an item with top 500
                    // passes an entry whose bottom is 690.
                    if (CompareResult.Less == PdfUtil.Compare(item.Anchor.Top, other.Anchor.Bottom, OverlapTolerance * 0.01) || PdfUtil.RoundToInt(item.Anchor.Top) == PdfUtil.RoundToInt(other.Anchor.Bottom))
                    {
                        index++;
                    }
                    else if (item.Context.IsImage && item.Context.ImageId != -1 && other.Context.IsImage && other.Context.ImageId != -1 &&
                             CompareResult.Less == PdfUtil.Compare(item.Anchor.Top, other.Anchor.Top, OverlapTolerance * 0.01))
                    {
                        // Two numbered images (ImageId not -1) are also ordered by their tops
                        // alone, so the lower image passes the higher one even when they overlap.
                        index++;
                    }
                    else
                    {
                        // An item whose bottom is at or above the other's top lies wholly above it
                        // and is inserted here. For example, item bottom 710 against other top 700
                        // stops the scan.
                        if (CompareResult.Less != PdfUtil.Compare(item.Anchor.Bottom, other.Anchor.Top, OverlapTolerance * 0.01))
                        {
                            break;
                        }
                        index++;
                    }
                }
                list.Insert(index, item);
            }
            Lines.Clear();
            Lines = list;
        }
    }

    /// <summary>
    /// Image-based documents return the stored page image. Other documents are rendered onto a
    /// white 24-bit bitmap with annotations, hidden content, clipping, rotation, the text and
    /// graphics render flags and OCR all turned off. The caller owns the returned bitmap.
    /// </summary>
    private Bitmap RenderPageBitmap(float resolution)
    {
        Bitmap bitmap = null;
        if (ObjectStore.State == DocumentState.ImageBased)
        {
            bitmap = ObjectStore.GetPageImage(PageIndex);
        }
        else
        {
            PdfPageRenderer renderer = PdfPageRenderer.CreatePage(PageIndex, ObjectStore, PdfUtil.ImageType.png);
            try
            {
                renderer.RenderAnnotations = false;
                renderer.IncludeHidden = false;
                renderer.FilterByClip = false;
                renderer.IsRotated = false;
                // Pixel size is page units / 72 * resolution, plus 0.5, rounded with the default
                // to-even rounding. For example, 612 at 150 gives 1275 + 0.5, which rounds to
                // 1276.
                int pixelWidth = (int)Math.Round((double)renderer.PageWidth / 72.0 * (double)resolution + 0.5, 0);
                int pixelHeight = (int)Math.Round((double)renderer.PageHeight / 72.0 * (double)resolution + 0.5, 0);
                bitmap = new Bitmap(pixelWidth, pixelHeight, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.Clear(Color.White);
                renderer.OutputWidth = pixelWidth;
                renderer.TextRenderFlag = RenderFlag.Disabled;
                renderer.GraphicsRenderFlag = RenderFlag.Disabled;
                renderer.OcrMode = OCRMode.Off;
                renderer.RenderContent(ref graphics, ref bitmap);
                bitmap.SetResolution(resolution, resolution);
                graphics.Dispose();
            }
            finally
            {
                // The renderer is disposed in finally, so it is released even if rendering throws.
                if (renderer != null)
                {
                    ((IDisposable)renderer).Dispose();
                }
            }
        }
        return bitmap;
    }

    /// <summary>
    /// Returns start + position and advances position when the line found for this slot fits the
    /// given column, and -1 otherwise. position is a ref cursor that the caller carries across
    /// calls.
    /// </summary>
    private int MatchLineAt(int row, int column, int start, ref int position, List<double> columns)
    {
        int index = start + position;
        // In overlap mode the line is looked up by position; otherwise it is looked up by column.
        if (CheckOverlap)
        {
            bool matches = false;
            CellRenderState state = GetChainAt(position, start);
            if (state == null)
            {
                return -1;
            }
            double cellLeft = state.Cell.Left;
            double cellRight = state.Cell.Right;
            // The edges are ordered so that the overlap tests below always see left not greater
            // than right.
            if (cellLeft > cellRight)
            {
                PdfUtil.Swap(ref cellLeft, ref cellRight);
            }
            // A column index past the last boundary accepts any line.
            if (column > columns.Count - 1)
            {
                matches = true;
            }
            else
            {
                double columnStart = columns[column];
                // The last column has no right boundary, so it extends to double.MaxValue.
                double columnEnd = ((column + 1 <= columns.Count - 1) ? columns[column + 1] : double.MaxValue);
                // A cell that ends before the column starts is accepted as belonging to it.
                if (cellRight < columnStart)
                {
                    matches = true;
                }
                else
                {
                    // Three tests are tried in turn. The first is the overlap of the cell with the
                    // column. The second adds the part of the cell left of the column start. The
                    // third, used only when some overlap exists, measures the overlap from the
                    // column's side. Any one reaching MinCharOverlap accepts the line.
                    int overlap = PdfUtil.OverlapPercent(cellLeft, cellRight, columnStart, columnEnd);
                    matches = overlap >= MinCharOverlap;
                    if (!matches)
                    {
                        int leftOverlap = PdfUtil.OverlapPercent(cellLeft, cellRight, 0.0, columnStart);
                        matches = overlap + leftOverlap >= MinCharOverlap;
                    }
                    if (!matches && overlap > 0)
                    {
                        matches = PdfUtil.OverlapPercent(columnStart, columnEnd, cellLeft, cellRight) >= MinCharOverlap;
                    }
                }
            }
            if (matches)
            {
                position++;
                return index;
            }
            return -1;
        }
        // Without overlap checking, position advances even when no line is found, so the cursor
        // moves past empty slots.
        CellRenderState next = GetChainAt(column, start);
        position++;
        if (next != null)
        {
            return index;
        }
        return -1;
    }

    public string GetText(int row, int column)
    {
        return GetTextAt(row, column, false);
    }

    public string GetTextAt(int row, int column, bool raw)
    {
        return GetLineText(GetItemAt(row, column));
    }

    public string GetLineText(CellRenderState state)
    {
        return BuildLineText(state, true, false);
    }

    /// <summary>
    /// A chained line (Index above -1) is read link by link through GetChainAt, with the non-empty
    /// parts joined. Otherwise the single run's text is read, honouring visibleOnly, and cleaned.
    /// In the chained case visibleOnly has no effect.
    /// </summary>
    public string BuildLineText(CellRenderState state, bool formatFields, bool visibleOnly)
    {
        if (state != null && state.Index > -1)
        {
            StringBuilder stringBuilder = new StringBuilder();
            while (state != null)
            {
                string part = GetRunTextTrimmed(state, formatFields);
                if (!state.Context.IsFormField)
                {
                    // Form-field values bypass CleanText so their formatted text is kept as
                    // FormatFieldValue produced it.
                    part = CleanText(part);
                }
                if (!string.IsNullOrEmpty(part))
                {
                    if (stringBuilder.Length > 0)
                    {
                        if (SeparateWithSpaces)
                        {
                            bool addSpace = false;
                            // A space is added only when the text so far does not already end in
                            // one.
                            if (stringBuilder[stringBuilder.Length - 1] != ' ')
                            {
                                addSpace = true;
                            }
                            // A final link (Index -1) that is one letter is attached without a
                            // space. For example, "Pag" followed by "e" gives "Page".
                            if (addSpace && state.Index == -1 && part.Length == 1 && char.IsLetter(part[0]))
                            {
                                addSpace = false;
                            }
                            if (addSpace)
                            {
                                stringBuilder.Append(' ');
                            }
                        }
                        else
                        {
                            stringBuilder.Append(WordSeparator);
                        }
                    }
                    stringBuilder.Append(part);
                }
                // The walk ends after the link whose Index is -1 or lower has been appended.
                if (state.Index <= -1)
                {
                    break;
                }
                state = GetChainAt(state.Index, 0);
            }
            return stringBuilder.ToString();
        }
        string text = GetRawRunText(state, formatFields, visibleOnly);
        return CleanText(text);
    }

    /// <summary>
    /// Decodes raw text first when IsRawText is set, then cleans the string, and collapses runs of
    /// spaces only when NormalizeText is set.
    /// </summary>
    private string CleanText(string text)
    {
        if (IsRawText)
        {
            text = PdfUtil.DecodeRaw(text);
        }
        text = PdfUtil.CleanString(text);
        if (NormalizeText)
        {
            text = PdfUtil.CollapseSpaces(text);
        }
        return text;
    }

    /// <summary>
    /// Returns an empty string, not null, when no line sits at the given row and column.
    /// </summary>
    public string GetCellText(int row, int column)
    {
        CellRenderState state = GetItemAt(row, column);
        if (state != null)
        {
            return GetRunText(state);
        }
        return "";
    }

    /// <summary>
    /// Cell is the scaled, y-down output box built in BuildLines. null means no line is found.
    /// </summary>
    private Annotation GetLineBounds(int row, int index, int start)
    {
        CellRenderState state = GetChainAt(index, start);
        if (state != null)
        {
            return state.Cell;
        }
        return null;
    }

    /// <summary>
    /// Anchor is the same extent in unscaled page units with y up. null means no line is found.
    /// </summary>
    private Annotation GetLineExtent(int row, int index, int start)
    {
        CellRenderState state = GetChainAt(index, start);
        if (state != null)
        {
            return state.Anchor;
        }
        return null;
    }

    private double GetLineOffset(int row, int index, int start)
    {
        CellRenderState state = GetChainAt(index, start);
        if (state != null)
        {
            return state.Cell.Offset;
        }
        return 0.0;
    }

    private string GetRunText(CellRenderState state)
    {
        return GetRunTextTrimmed(state, true);
    }

    private string GetRunTextTrimmed(CellRenderState state, bool formatFields)
    {
        return GetRawRunText(state, formatFields, false);
    }

    /// <summary>
    /// Rebuilds a line's text from Chars, using Widths to drop markup (double.MinValue) and, unless
    /// IncludeAllGlyphs is set, glyphs no wider than the run's minimum char width. For example,
    /// widths w, w, six markers, w over "ab&lt;BR /&gt;c" give "ab\r\nc".
    /// </summary>
    private string GetRawRunText(CellRenderState state, bool formatFields, bool visibleOnly)
    {
        if (state == null)
        {
            return "";
        }
        string text = "";
        double minWidth = state.Context.GetMinCharWidth();
        if (visibleOnly)
        {
            // visibleOnly returns only the glyphs inside the bounds. apply is false, so the line's
            // run itself is not trimmed.
            return GetMatchedText(ref state.Context, false);
        }
        for (int i = 0; i < state.Context.Length; i++)
        {
            if (state.Context.Widths[i] != double.MinValue)
            {
                if (IncludeAllGlyphs || (!IncludeAllGlyphs && Math.Abs(state.Context.Widths[i]) > minWidth))
                {
                    text += state.Context.Chars[i];
                    continue;
                }
            }
            // A tag is matched only when all five following characters exist.
            if (i + 5 < state.Context.Length && state.Context.Chars[i] == '<' && state.Context.Chars[i + 1] == 'B' && state.Context.Chars[i + 2] == 'R' && state.Context.Chars[i + 3] == ' ' && state.Context.Chars[i + 4] == '/' && state.Context.Chars[i + 5] == '>')
            {
                // A <BR /> tag becomes a CRLF, and the loop skips its remaining five characters.
                i += 5;
                text += "\r\n";
            }
        }
        if (formatFields && state.Context.IsFormField)
        {
            // Form fields have their collected text passed through FormatFieldValue only when
            // formatFields is set.
            text = state.Context.FormatFieldValue(text);
        }
        return text;
    }

    private string GetMatchedText(ref TextRun run, bool apply)
    {
        int firstIndex = -1;
        bool visible = false;
        return ExtractVisibleText(ref run, apply, out firstIndex, out visible);
    }

    /// <summary>
    /// Steps the pen from StartMatrix by CharSpacing + |width| for each glyph. Each glyph box spans
    /// the pen positions before and after the step down to the run's rotation-adjusted base y, and
    /// is tested against the bounds rectangle. visible reports whether anything was kept, and
    /// firstIndex gives the first kept glyph.
    /// </summary>
    private string ExtractVisibleText(ref TextRun run, bool apply, out int firstIndex, out bool visible)
    {
        double minWidth = run.GetMinCharWidth();
        ClipPath position = run.StartMatrix.Clone();
        firstIndex = -1;
        visible = false;
        double hiddenAdvance = 0.0;
        double baseX = run.StartMatrix[2, 0];
        double baseY = run.StartMatrix[2, 1];
        AdjustForRotation(PageRotation, run, ref baseX, ref baseY);
        StringBuilder stringBuilder = new StringBuilder();
        List<double> list = new List<double>();
        RectangleF rectangleF = RectangleF.FromLTRB((float)BoundsLeft, (float)BottomMargin, (float)BoundsRight, (float)BoundsBottom);
        // For mirrored, y-flipped pages with a negative BoxBottom, the bounds are moved below zero
        // by the page height so they match the flipped glyph coordinates.
        if (IsMirrored && BoxBottom < 0.0 && IsYFlipped)
        {
            rectangleF = RectangleF.FromLTRB((float)BoundsLeft, (float)(0.0 - BottomMargin - PageHeight), (float)BoundsRight, (float)(0.0 - BoundsBottom - PageHeight));
        }
        for (int i = 0; i < run.Widths.Count; i++)
        {
            bool inBounds = false;
            double glyphLeft = position.X;
            double glyphTop = position.Y;
            position = position.Translate(run.CharSpacing + Math.Abs(run.Widths[i]));
            double glyphRight = position.X;
            RectangleF glyph = RectangleF.FromLTRB((float)glyphLeft, (float)glyphTop, (float)glyphRight, (float)baseY);
            // Intersects keeps glyphs that touch the bounds. Contains keeps only glyphs wholly
            // inside them. Any other mode keeps nothing.
            if (Containment == ContainmentMode.Intersects)
            {
                inBounds = glyph.IntersectsWith(rectangleF);
            }
            else if (Containment == ContainmentMode.Contains)
            {
                inBounds = rectangleF.Contains(glyph);
            }
            if (inBounds)
            {
                if (IncludeAllGlyphs || (!IncludeAllGlyphs && Math.Abs(run.Widths[i]) > minWidth))
                {
                    if (firstIndex == -1)
                    {
                        firstIndex = i;
                    }
                    stringBuilder.Append(run.Chars[i]);
                    list.Add(run.Widths[i]);
                    visible = true;
                }
            }
            else
            {
                // Only hidden glyphs before the first kept one add to hiddenAdvance. Hidden glyphs
                // after it change neither the start point nor the kept text.
                double advance = run.CharSpacing + run.Widths[i];
                if (list.Count == 0)
                {
                    hiddenAdvance += advance;
                }
            }
        }
        // A form field with no visible glyph is judged by its start-to-end box instead, so an
        // empty field inside the bounds still counts as visible.
        if (!visible && run.IsFormField)
        {
            RectangleF rectangleF2 = RectangleF.FromLTRB((float)run.StartMatrix.X, (float)run.StartMatrix.Y, (float)run.EndMatrix.X, (float)run.EndMatrix.Y);
            if (Containment == ContainmentMode.Intersects)
            {
                visible = rectangleF2.IntersectsWith(rectangleF);
            }
            else if (Containment == ContainmentMode.Contains)
            {
                visible = rectangleF.Contains(rectangleF2);
            }
        }
        // With apply, the run is trimmed in place. For example, three glyphs of width 5 with only
        // the first outside the bounds give a hiddenAdvance of 5, and Text and Widths keep the
        // last two glyphs.
        if (visible & apply)
        {
            run.StartMatrix = run.StartMatrix.Translate(hiddenAdvance);
            run.Text = stringBuilder.ToString();
            run.Widths.Clear();
            foreach (double item in list)
            {
                run.Widths.Add(item);
            }
            list.Clear();
            list = null;
        }
        return stringBuilder.ToString();
    }

    internal string GetTextByIndex(int row, int index, int start)
    {
        CellRenderState state = GetChainAt(index, start);
        return GetRunContent(state);
    }

    /// <summary>
    /// Returns the Context text as stored, including any markup tags, unlike BuildLineText. null
    /// means the state is null.
    /// </summary>
    public string GetRunContent(CellRenderState state)
    {
        if (state == null)
        {
            return null;
        }
        return state.Context.Text;
    }

    /// <summary>
    /// Follows the Index chain straight through Lines and returns the largest Cell.Offset of all
    /// links, or 0 for a null state.
    /// </summary>
    public double GetLineMaxOffset(CellRenderState state)
    {
        double result = 0.0;
        if (state == null)
        {
            return result;
        }
        result = state.Cell.Offset;
        while (state.Index > -1)
        {
            state = Lines[state.Index];
            if (state.Cell.Offset > result)
            {
                result = state.Cell.Offset;
            }
        }
        return result;
    }

    /// <summary>
    /// Takes the index-th entry of the ordered lines (reversed when ReverseOrder is set). An index
    /// out of range or an image line gives null.
    /// </summary>
    private CellRenderState FindFirstVisibleRun(int index)
    {
        List<CellRenderState> lines = GetOrderedLines(ReverseOrder);
        CellRenderState state = index < lines.Count ? lines[index] : null;
        if (state == null || state.Context.IsImage)
        {
            return null;
        }
        return state;
    }

    /// <summary>
    /// Transforms the unit square, from (0,1) clockwise to (0,0), by the run's start matrix after
    /// adding OffsetY to its x translation and OffsetX to its y translation. The corners are then
    /// moved by the rotated box origin and flipped to y-down.
    /// </summary>
    protected Point2D[] GetRotatedCorners(TextRun run)
    {
        ClipPath matrix = run.StartMatrix.Clone();
        Point2D[] array = new Point2D[4]
        {
            new Point2D(0.0, 1.0),
            new Point2D(1.0, 1.0),
            new Point2D(1.0, 0.0),
            new Point2D(0.0, 0.0)
        };
        matrix[2, 0] += OffsetY;
        matrix[2, 1] += OffsetX;
        array[0] = matrix.Transform(array[0]);
        array[1] = matrix.Transform(array[1]);
        array[2] = matrix.Transform(array[2]);
        array[3] = matrix.Transform(array[3]);
        // The box origin is projected for the page rotation. At 0° boxOffsetY is BoxBottom and boxOffsetX is
        // BoxLeft. At 90° the two are swapped.
        double boxOffsetY = Math.Abs(Math.Cos(PdfUtil.ToRadians(PageRotation))) * BoxBottom + Math.Abs(Math.Sin(PdfUtil.ToRadians(PageRotation))) * BoxLeft;
        double boxOffsetX = Math.Abs(Math.Sin(PdfUtil.ToRadians(PageRotation))) * BoxBottom + Math.Abs(Math.Cos(PdfUtil.ToRadians(PageRotation))) * BoxLeft;
        for (int i = 0; i < 4; i++)
        {
            array[i].X -= boxOffsetX;
            // The y flip is PageHeight + boxOffsetY - y. For example, a page height of 792 with
            // offset 0 maps y 100 to 692.
            array[i].Y = PageHeight + boxOffsetY - array[i].Y;
        }
        return array;
    }

    /// <summary>
    /// Builds an axis-aligned box from the start and end points and maps its corners with the same
    /// origin shift and y flip as GetRotatedCorners, without the OffsetX and OffsetY shift.
    /// </summary>
    protected Point2D[] GetBoxCorners(TextRun run)
    {
        ClipPath start = run.StartMatrix.Clone();
        ClipPath end = run.EndMatrix.Clone();
        Point2D[] array = new Point2D[4]
        {
            new Point2D(start.X, end.Y),
            new Point2D(start.X, start.Y),
            new Point2D(end.X, start.Y),
            new Point2D(end.X, end.Y)
        };
        double boxOffsetY = Math.Abs(Math.Cos(PdfUtil.ToRadians(PageRotation))) * BoxBottom + Math.Abs(Math.Sin(PdfUtil.ToRadians(PageRotation))) * BoxLeft;
        double boxOffsetX = Math.Abs(Math.Sin(PdfUtil.ToRadians(PageRotation))) * BoxBottom + Math.Abs(Math.Cos(PdfUtil.ToRadians(PageRotation))) * BoxLeft;
        for (int i = 0; i < 4; i++)
        {
            array[i].X -= boxOffsetX;
            array[i].Y = PageHeight + boxOffsetY - array[i].Y;
        }
        return array;
    }

    /// <summary>
    /// Scales the font matrix and multiplies it with the start and end matrices, but then resets
    /// both translations to those of start and end. As a result, the distance depends only on the
    /// two origins scaled by ScaleX and ScaleY, and the matrix product reaches the result only
    /// through startPoint.Angle.
    /// </summary>
    protected double ComputeRunOffset(ClipPath start, ClipPath end, TextRun run, double baseline, double y)
    {
        ClipPath fontMatrix = run.Font.FontMatrix.Clone();
        // A Type3 font with MatrixScale above 1 and below 160 is scaled by 100, and any font above
        // 160 by 1000. A scale of exactly 160 gets neither.
        if (run.Font.MatrixScale > 1.0 && run.Font.MatrixScale < 160.0 && run.Font.Type == FontType.Type3)
        {
            fontMatrix[0, 0] *= 100.0;
            fontMatrix[1, 1] *= 100.0;
        }
        else if (run.Font.MatrixScale > 160.0)
        {
            fontMatrix[0, 0] *= 1000.0;
            fontMatrix[1, 1] *= 1000.0;
        }
        fontMatrix[0, 0] *= run.State.FontSize * (run.State.HorizontalScaling / 100.0);
        fontMatrix[1, 1] *= run.State.FontSize;
        ClipPath startPoint = fontMatrix * start.Clone();
        startPoint[2, 0] = start[2, 0] * 1.0;
        startPoint[2, 1] = start[2, 1] * 1.0;
        ClipPath endPoint = fontMatrix * end;
        endPoint[2, 0] = end[2, 0] * 1.0;
        endPoint[2, 1] = end[2, 1] * 1.0;
        double fontSize = GetFontSizeValue(run);
        double deltaX = (endPoint[2, 0] - startPoint[2, 0]) * ScaleX;
        double deltaY = (endPoint[2, 1] - startPoint[2, 1]) * ScaleY;
        double distance = Math.Sqrt(Math.Pow(deltaX, 2.0) + Math.Pow(deltaY, 2.0));
        double rotationOffset = ComputeRotationOffsetY(startPoint.Angle, distance, fontSize);
        // The baseline terms cancel, leaving ScaleY * (y - start y) + TopOffset + the rotation
        // offset. For example, y 710, start y 700, ScaleY 1.5, TopOffset 2 and no rotation offset
        // give 17.
        return ScaleY * (y - baseline - (start[2, 1] - baseline)) + TopOffset + rotationOffset;
    }
}
