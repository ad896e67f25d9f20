/*
 * Turns a page's input text and image runs into the line list `Glyphs`, then reads text, boxes and
 * previews back out of it. `BuildLines` is the producer and must run first. It clips runs, remaps
 * symbolic-font text, and merges runs sharing a baseline into one `RenderingCellInfo`, adding
 * spaces and optional HTML-style markup. Image runs become cells of their own, blank lines are
 * dropped, and the result is sorted top to bottom unless the caller keeps input order. The getters
 * follow each item's `Index` chain through `Glyphs` and share one rule: width slots equal to
 * `double.MinValue` mark markup characters that are not page text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

internal partial class TextLayout : IDisposable
{
    /// <summary>
    /// Does nothing if `Glyphs` already exists, so a layout is built once. `InputRuns` is cleared
    /// and nulled at the end, so the source runs do not outlive the build. `keepOrder` returns
    /// before the vertical sort, leaving lines in input order.
    /// </summary>
    protected void BuildLines(bool unusedFlag, bool keepOrder)
    {
        if (Glyphs != null)
            return;

        bool clipDisabled = IsClipDisabled();
        TextRun2 previous = null;
        TextRun2 run = null;
        RenderingCellInfo line = null;
        bool sameLineAsSkipped = false;
        Glyphs = new List<RenderingCellInfo>();
        int imageCount = 0;

        for (int t = 0; t < InputRuns.Count; t++)
        {
            // Reports progress every 200 runs, scaled into the 40 to 60 band. For example, run 100
            // of 200 gives 40 + 0.5 * 100 * 0.2 = 50.
            if (t % 200 == 0)
                UpdatePosition(40d + (float)t / (float)InputRuns.Count * 100f * 0.2);

            // Works on a clone, so the text cleanup, clipping and space trimming below never
            // change the entries of `InputRuns`.
            run = InputRuns[t].Clone();

            if (!run.IsImage)
            {
                // Empty runs carry nothing to place unless they are special runs, which are kept
                // for their formatted output.
                if (run.Length == 0 && !run.IsSpecial)
                    continue;

                // Whole-run clipping, used when `IncludeAllRuns` is off. The run is dropped if its
                // start point lies outside the clip box, with `ClipBottom` as the lower Y bound
                // and `ClipTop` as the upper.
                if (EnableClipping && !clipDisabled && !IncludeAllRuns &&
                    (run.StartMatrix.X < ClipLeft || run.StartMatrix.X > ClipRight ||
                     run.StartMatrix.Y < ClipBottom || run.StartMatrix.Y > ClipTop))
                    continue;

                run.Text = PdfValueParser.CleanText(run.Text);

                // A symbolic font with no `/Encoding` entry has its characters passed one by one
                // through the font's own `MapChar`.
                if (run.Font.IsSymbolic && run.Font.Dictionary["/Encoding"] == null)
                {
                    StringBuilder mapped = new StringBuilder();
                    foreach (char ch in run.Text)
                        mapped.Append(run.Font.MapChar(ch));
                    run.Text = mapped.ToString();
                }

                // Per-character clipping, used when `IncludeAllRuns` is on. `ClipRun` with apply
                // set trims the run to its visible characters and shifts its start. A run with
                // nothing visible is skipped.
                if (EnableClipping && !clipDisabled && IncludeAllRuns)
                {
                    int firstVisible;
                    bool visible;
                    ClipRun(ref run, true, out firstVisible, out visible);
                    if (!visible)
                        continue;
                }
            }
            else if (run.IsHidden)
            {
                run = null;
                continue;
            }

            if (run.IsImage)
            {
                // With `SuppressEmptyLines` the image is discarded and any open text line stays
                // open.
                if (SuppressEmptyLines)
                {
                    run = null;
                }
                else
                {
                    // An image ends the current text line. Its style tags are closed and it is
                    // stored before the image cell, so the image sits between the two lines in
                    // `Glyphs`.
                    if (previous != null)
                    {
                        if (EmitMarkup)
                        {
                            string closing = "";
                            if (previous.Font.IsBold) closing += "</B>";
                            if (previous.Font.IsItalic) closing += "</I>";
                            if (previous.IsUnderline) closing += "</U>";
                            if (previous.IsStrikeout) closing += "</S>";
                            if (UseCssMarkup)
                                closing += "</SPAN>";
                            else
                                closing += "</font>";
                            // Each markup character gets a `double.MinValue` width, so `Widths`
                            // stays index-aligned with the text. `GetRunText` uses this marker to
                            // leave markup out.
                            for (int k = 0; k < closing.Length; k++)
                                line.Source.Widths.Add(double.MinValue);
                            line.Source.AppendText(closing);
                        }
                        Glyphs.Add(line);
                    }

                    imageCount++;
                    double[] positions = new double[4];
                    // `ComputePositions` fills top, left, width and height in that order. The cell
                    // uses the call with `false` and rounds the results. The template below uses
                    // the call with `true` and keeps them unrounded.
                    ComputePositions(run.StartMatrix, out positions[0], out positions[1], out positions[2], out positions[3], false);

                    Bounds cell = new Bounds();
                    cell.Run = run;
                    cell.Top = PdfValueParser.Round(positions[0]);
                    if (positions[1] < 0d)
                    {
                        cell.Left = PdfValueParser.Round(positions[1]);
                        cell.Right = PdfValueParser.Round(positions[1] + positions[2]);
                    }
                    else
                    {
                        cell.Right = PdfValueParser.Round(positions[1] + positions[2]);
                        cell.Left = PdfValueParser.Round(positions[1]);
                    }
                    cell.Bottom = PdfValueParser.Round(positions[0] + positions[3]);

                    // The image run's text becomes a generated file name. For `Identity` 3, the
                    // fourth image and the png format it reads `<Source.Name>.page3.image4.png`.
                    run.Text = string.Concat(new string[]
                    {
                        Source.Name, ".page", Identity.ToString(), ".image", imageCount.ToString(), ".",
                        Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat)
                    });

                    Bounds template = new Bounds();
                    template.Run = run;
                    ComputePositions(run.StartMatrix, out positions[0], out positions[1], out positions[2], out positions[3], true);
                    template.Top = positions[0];
                    if (positions[1] < 0d)
                    {
                        template.Left = positions[1];
                        template.Right = positions[1] + positions[2];
                    }
                    else
                    {
                        template.Right = positions[1] + positions[2];
                        template.Left = positions[1];
                    }
                    template.Bottom = positions[0] + positions[3];

                    Glyphs.Add(new RenderingCellInfo(run, cell, template));
                    // Clearing `previous` makes the next text run open a fresh line through
                    // `BuildLayoutItem` instead of joining across the image.
                    previous = null;
                    run = null;
                }
            }
            else
            {
                // Whitespace-only runs are not stored. The code remembers whether the skipped run
                // was on the same line as `previous`, so the next join may add a single space for
                // it.
                if ((run.Length == 0 || PdfValueParser.IsWhitespace(run.Text)) && !run.IsSpecial)
                {
                    sameLineAsSkipped = run.IsSameLine(previous);
                    run = null;
                    continue;
                }

                if (previous == null)
                {
                    line = BuildLayoutItem(run);
                }
                else
                {
                    // The gap is the distance from the end of `previous` to the start of this run,
                    // widened by this run's leading space and the previous run's trailing space.
                    double gap = run.StartMatrix.DistanceTo(previous.EndMatrix);
                    gap += run.GetLeadingSpace() + previous.GetTrailingSpace();
                    bool onSameLine = run.IsSameLine(previous);

                    bool canJoin = true;
                    bool forced = false;
                    if (onSameLine)
                    {
                        canJoin = CanJoinSegments(previous, run);
                        // When column boundaries exist, a join on the same line is forced whatever
                        // the gap is. The exception is a boundary lying strictly between the
                        // previous run's right edge and this run's left edge, which forbids the
                        // join.
                        if (canJoin && ColumnBoundaries.Count > 0)
                        {
                            forced = true;
                            Bounds previousBounds = ComputeBounds(previous, false);
                            Bounds runBounds = ComputeBounds(run, false);
                            foreach (double boundary in ColumnBoundaries)
                            {
                                if (previousBounds.Right < boundary && runBounds.Left > boundary)
                                {
                                    canJoin = false;
                                    forced = false;
                                    break;
                                }
                            }
                        }
                    }

                    // Unforced joins need a gap above epsilon and no wider than the previous
                    // character width times `CharSpacing`. For example, width 5 and `CharSpacing`
                    // 2 join gaps up to 10. Special runs never join.
                    bool join = onSameLine && !run.IsSpecial && !previous.IsSpecial &&
                                (forced || canJoin && gap > double.Epsilon && gap <= previous.GetCharWidth() * CharSpacing);

                    if (join)
                    {
                        if (gap >= 0d)
                        {
                            double spaceWidth = previous.GetCharWidth() * HeightFactor;
                            bool addSingleSpace = false;
                            // The space count is the gap over the space width, rounded to one
                            // decimal and then truncated. For example, gap 7 and width 3 give
                            // 2.33, then 2.3, then 2 spaces. Gap 2.9 gives 0.97, then 1.0, then 1
                            // space.
                            int spaces = (int)Math.Round(gap / spaceWidth, 1, MidpointRounding.AwayFromZero);
                            if (spaces == 0 && gap - spaceWidth > gap / 10d)
                                addSingleSpace = true;

                            if (!addSingleSpace)
                            {
                                for (int k = 0; k < spaces; k++)
                                {
                                    line.Source.Widths.Add(previous.State.SpaceWidth);
                                    line.Source.AppendText(" ");
                                }
                            }
                            else if (addSingleSpace && sameLineAsSkipped)
                            {
                                line.Source.Widths.Add(previous.State.SpaceWidth);
                                line.Source.AppendText(" ");
                            }
                        }
                        else if (gap < 0d && run.Widths.Count > 0)
                        {
                            // A negative gap means this run overlaps `previous`. Leading spaces
                            // are removed together with their widths while the start, advanced by
                            // the first character's width, still lies before the previous end. The
                            // loop stops when no widths remain.
                            double overlap = Math.Abs(run.Widths[0]) * run.State.FontSize * (previous.State.HorizontalScaling / 100d);
                            Matrix3 start = run.StartMatrix.Clone();
                            while (PdfValueParser.StartsWith(run.TextBuffer, ' ') && start.Translate(overlap).DistanceTo(previous.EndMatrix) < 0d)
                            {
                                run.TextBuffer.Remove(0, 1);
                                run.Widths.RemoveAt(0);
                                if (run.Widths.Count == 0)
                                    break;
                                overlap = Math.Abs(run.Widths[0]) * run.State.FontSize * (previous.State.HorizontalScaling / 100d);
                            }
                        }

                        // Closes the previous run's style tags. If this run's style differs, it
                        // also closes the span or font element and opens a new one with this run's
                        // color, size and family. This run's style tags are then opened.
                        if (EmitMarkup)
                        {
                            string markup = "";
                            if (previous.Font.IsBold) markup += "</B>";
                            if (previous.Font.IsItalic) markup += "</I>";
                            if (previous.IsUnderline) markup += "</U>";
                            if (previous.IsStrikeout) markup += "</S>";

                            if (!run.HasSameStyle(previous, true))
                            {
                                if (UseCssMarkup)
                                {
                                    markup = string.Concat(new string[]
                                    {
                                        markup, "</SPAN><SPAN style=\"", BuildColorStyle(run), BuildFontSizeStyle(run), BuildFontFamilyCss(run.Font), "\">"
                                    });
                                    if (run.Font.IsItalic) markup += "<I>";
                                    if (run.Font.IsBold) markup += "<B>";
                                    if (run.IsUnderline) markup += "<U>";
                                    if (run.IsStrikeout) markup += "<S>";
                                }
                                else
                                {
                                    markup = string.Concat(new string[]
                                    {
                                        markup, "</font><font face=\"", GetFontFamily(run.Font), "\" color=\"", GetColorHex(run), "\" size=\"", GetFontSizeText(run), "\">"
                                    });
                                    if (run.Font.IsItalic) markup += "<i>";
                                    if (run.Font.IsBold) markup += "<b>";
                                    if (run.IsUnderline) markup += "<u>";
                                    if (run.IsStrikeout) markup += "<s>";
                                }
                            }

                            if (run.Font.IsItalic) markup += "<I>";
                            if (run.Font.IsBold) markup += "<B>";
                            if (run.IsUnderline) markup += "<U>";
                            if (run.IsStrikeout) markup += "<S>";

                            // The markup is appended first and then padded with `MinValue` widths,
                            // one per character, to keep text and widths aligned.
                            line.Source.AppendText(markup);
                            for (int k = 0; k < markup.Length; k++)
                                line.Source.Widths.Add(double.MinValue);
                        }

                        line.Source.AppendText(run.Text);
                        line.Source.Widths.AddRange(run.Widths.ToArray());
                        // The line's end point moves to this run's end only when the run is
                        // flagged `ExtendsEnd`.
                        if (run.ExtendsEnd)
                            line.Source.EndMatrix = run.EndMatrix.Clone();

                        double height = run.GetHeight();

                        // The display cell grows in page-down coordinates. X is shifted by
                        // `OriginX` and scaled. Y is flipped against `PageHeight`, so top is
                        // smaller than bottom. For example, `PageHeight` 792, `OriginY` 0,
                        // `ScaleY` 1 and a run at y 700 give top 92.
                        double right = (Math.Max(run.StartMatrix.X, run.EndMatrix.X) - OriginX) * HorizontalScale;
                        // The run's height widens the right edge for vertical runs and the bottom
                        // edge for horizontal ones, except when the run's action is `Skip`.
                        if (run.IsVertical && run.RenderAction != Action.Skip) right += height;
                        if (right > line.Cell.Right) line.Cell.Right = right;

                        double left = (Math.Min(run.StartMatrix.X, run.EndMatrix.X) - OriginX) * HorizontalScale;
                        if (left < line.Cell.Left) line.Cell.Left = left;

                        double bottom = (PageHeight - (Math.Min(run.StartMatrix.Y, run.EndMatrix.Y) - OriginY)) * ScaleY;
                        if (!run.IsVertical && run.RenderAction != Action.Skip) bottom += height;
                        if (bottom > line.Cell.Bottom) line.Cell.Bottom = bottom;

                        double top = (PageHeight - (Math.Max(run.StartMatrix.Y, run.EndMatrix.Y) - OriginY)) * ScaleY;
                        if (top < line.Cell.Top) line.Cell.Top = top;

                        // The template box grows in raw page coordinates with Y pointing up. Top
                        // is therefore the largest Y, raised by the height for horizontal runs.
                        right = Math.Max(run.StartMatrix.X, run.EndMatrix.X);
                        if (run.IsVertical && run.RenderAction != Action.Skip) right += height;
                        if (right > line.Template.Right) line.Template.Right = right;

                        left = Math.Min(run.StartMatrix.X, run.EndMatrix.X);
                        if (left < line.Template.Left) line.Template.Left = left;

                        bottom = Math.Min(run.StartMatrix.Y, run.EndMatrix.Y);
                        if (run.IsVertical && run.RenderAction != Action.Skip) bottom += height;
                        if (bottom < line.Template.Bottom) line.Template.Bottom = bottom;

                        top = Math.Max(run.StartMatrix.Y, run.EndMatrix.Y);
                        if (!run.IsVertical && run.RenderAction != Action.Skip) top += height;
                        if (top > line.Template.Top) line.Template.Top = top;
                    }
                    else
                    {
                        // No join. The current line's markup is closed, the line is stored, and
                        // this run starts a new one.
                        if (EmitMarkup)
                        {
                            string closing = "";
                            if (previous.Font.IsBold) closing += "</B>";
                            if (previous.Font.IsItalic) closing += "</I>";
                            if (previous.IsUnderline) closing += "</U>";
                            if (previous.IsStrikeout) closing += "</S>";
                            if (UseCssMarkup)
                                closing += "</SPAN>";
                            else
                                closing += "</font>";
                            for (int k = 0; k < closing.Length; k++)
                                line.Source.Widths.Add(double.MinValue);
                            line.Source.AppendText(closing);
                        }
                        Glyphs.Add(line);
                        line = BuildLayoutItem(run);
                    }
                }

                // Only stored text runs become `previous`, so skipped whitespace never breaks the
                // chain used for joining.
                previous = run;
                sameLineAsSkipped = false;
            }
        }

        // Flushes the line still open after the last run, closing its markup the same way as
        // above.
        if (previous != null)
        {
            if (EmitMarkup)
            {
                string closing = "";
                if (previous.Font.IsBold) closing += "</B>";
                if (previous.Font.IsItalic) closing += "</I>";
                if (previous.IsUnderline) closing += "</U>";
                if (previous.IsStrikeout) closing += "</S>";
                if (UseCssMarkup)
                    closing += "</SPAN>";
                else
                    closing += "</font>";
                line.Source.AppendText(closing);
                for (int k = 0; k < closing.Length; k++)
                    line.Source.Widths.Add(double.MinValue);
            }
            Glyphs.Add(line);
        }

        InputRuns.Clear();
        InputRuns = null;

        // Walks backwards so that removing a line does not shift lines not yet checked. Lines
        // whose text is empty or whitespace go, but images and special runs stay.
        for (int index = Glyphs.Count - 1; index >= 0; index--)
        {
            RenderingCellInfo item = Glyphs[index];
            if (!item.Source.IsImage && !item.Source.IsSpecial &&
                (item.Source.Length == 0 || PdfValueParser.IsWhitespace(item.Source.Text)))
            {
                Glyphs.RemoveAt(index);
            }
        }

        if (keepOrder)
            return;

        // Insertion sort over the template boxes, where Y points up. An item moves past each
        // sorted line it lies below, with tolerance `OffsetY2 * 0.01`. It also moves past an equal
        // rounded top/bottom, a numbered image whose top is higher, or a line whose top is above
        // its bottom. It is inserted at the first line it does not pass.
        List<RenderingCellInfo> sorted = new List<RenderingCellInfo>();
        foreach (RenderingCellInfo item in Glyphs)
        {
            int position = 0;
            while (position < sorted.Count)
            {
                RenderingCellInfo other = sorted[position];
                if (PdfValueParser.Compare(item.Template.Top, other.Template.Bottom, OffsetY2 * 0.01) == Sign.Negative ||
                    PdfValueParser.RoundValue(item.Template.Top) == PdfValueParser.RoundValue(other.Template.Bottom))
                {
                    position++;
                }
                else if (item.Source.IsImage && item.Source.ImageIndex != -1 &&
                         other.Source.IsImage && other.Source.ImageIndex != -1 &&
                         PdfValueParser.Compare(item.Template.Top, other.Template.Top, OffsetY2 * 0.01) == Sign.Negative)
                {
                    position++;
                }
                else if (PdfValueParser.Compare(item.Template.Bottom, other.Template.Top, OffsetY2 * 0.01) == Sign.Negative)
                {
                    position++;
                }
                else
                {
                    break;
                }
            }
            sorted.Insert(position, item);
        }

        Glyphs.Clear();
        Glyphs = sorted;
    }

    /// <summary>
    /// Draws a page preview. In `RenderMode` On the source renders the page itself and the
    /// resolution is ignored. Otherwise the page is drawn on a white 24-bit bitmap with annotations
    /// and clipping switched off.
    /// </summary>
    private Bitmap RenderPreview(float resolution)
    {
        Bitmap bitmap = null;

        if (Source.RenderMode == Toggle2.On)
        {
            bitmap = Source.RenderPage(Identity);
            return bitmap;
        }

        PageImageRenderer renderer = PageImageRenderer.Create(Identity, Source, PdfValueParser.ImageType.png);
        try
        {
            renderer.DrawAnnotations = false;
            renderer.ClipToPage = false;
            renderer.EnableClipping = false;
            renderer.AutoSize = false;

            // Points are converted to pixels at the given DPI. For example, 612 pt at 150 DPI
            // gives 1275, plus 0.5 is 1275.5, and `Math.Round` rounds to even, giving 1276.
            int width = (int)Math.Round(renderer.PageWidth / 72d * resolution + 0.5, 0);
            int height = (int)Math.Round(renderer.PageHeight / 72d * resolution + 0.5, 0);

            bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);

            renderer.TargetWidth = width;
            renderer.TextSmoothing = Switch.On;
            renderer.ImageSmoothing = Switch.On;
            renderer.Alignment = FieldType2.None;
            renderer.Render(ref graphics, ref bitmap);

            // Stamps the DPI on the bitmap so its physical size matches the page.
            bitmap.SetResolution(resolution, resolution);
            graphics.Dispose();
        }
        finally
        {
            if (renderer != null)
                ((IDisposable)renderer).Dispose();
        }

        return bitmap;
    }

    /// <summary>
    /// Returns `lineIndex + runIndex` when the run belongs in the column, or -1 otherwise. With
    /// `FixedColumnCount`, `runIndex` advances only on a match. Without it, `runIndex` advances on
    /// every call and the match is just whether `GetRunAt(columnIndex, lineIndex)` finds an item.
    /// </summary>
    private int FindColumnForRun(int pageIndex, int columnIndex, int lineIndex, ref int runIndex, List<double> columns)
    {
        int result = lineIndex + runIndex;

        if (FixedColumnCount)
        {
            bool fits = false;
            RenderingCellInfo item = GetRunAt(runIndex, lineIndex);
            if (item == null)
                return -1;

            double start = item.Cell.Left;
            double end = item.Cell.Right;
            // Spans are normalized so that start is not greater than end, even when the cell is
            // stored right to left.
            if (start > end)
                PdfValueParser.Swap(ref start, ref end);

            if (columnIndex > columns.Count - 1)
            {
                fits = true;
            }
            else
            {
                double columnStart = columns[columnIndex];
                // Past the last boundary, the column is open-ended up to `double.MaxValue`.
                double columnEnd = columnIndex + 1 > columns.Count - 1 ? double.MaxValue : columns[columnIndex + 1];

                // A run ending before the column starts still counts as fitting, as does any
                // column index beyond the boundary list.
                if (end < columnStart)
                {
                    fits = true;
                }
                else
                {
                    // The overlap tests run from narrowest to widest. For example, with
                    // `MergeDistance` 50, an inside share of 30 fails, but adding 25 for the part
                    // before the column gives 55 and fits. Otherwise, any nonzero overlap is
                    // checked again measured from the column's side.
                    int inside = PdfValueParser.OverlapPercent(start, end, columnStart, columnEnd);
                    fits = inside >= MergeDistance;
                    if (!fits)
                    {
                        int before = PdfValueParser.OverlapPercent(start, end, 0d, columnStart);
                        fits = inside + before >= MergeDistance;
                    }
                    if (!fits && inside > 0)
                    {
                        int covered = PdfValueParser.OverlapPercent(columnStart, columnEnd, start, end);
                        fits = covered >= MergeDistance;
                    }
                }
            }

            if (fits)
            {
                runIndex = runIndex + 1;
                return result;
            }
            return -1;
        }

        RenderingCellInfo found = GetRunAt(columnIndex, lineIndex);
        runIndex = runIndex + 1;
        if (found != null)
            return result;
        return -1;
    }

    public string GetCellText(int row, int column)
    {
        return GetCellTextAt(row, column, false);
    }

    /// <summary>
    /// Finds the item at the row and column and reads it through `GetLineText`, with special
    /// formatting on and no clipping.
    /// </summary>
    public string GetCellTextAt(int row, int column, bool raw)
    {
        return GetLineText(GetGlyphAt(row, column));
    }

    public string GetLineText(RenderingCellInfo item)
    {
        return BuildLineText(item, true, false);
    }

    /// <summary>
    /// An item with `Index` greater than -1 heads a chain. Each part is read, normalized unless
    /// special, and joined. The next part comes from `GetRunAt(item.Index, 0)`, and a part whose
    /// `Index` is -1 ends the chain after being added. A lone item is read once and normalized.
    /// </summary>
    public string BuildLineText(RenderingCellInfo item, bool formatSpecial, bool clip)
    {
        string text = "";

        if (item != null && item.Index > -1)
        {
            StringBuilder builder = new StringBuilder();
            while (item != null)
            {
                string part = GetText(item, formatSpecial);
                if (!item.Source.IsSpecial)
                    part = NormalizeText(part);

                if (!string.IsNullOrEmpty(part))
                {
                    if (builder.Length > 0)
                    {
                        if (AutoSpacing)
                        {
                            // `AutoSpacing` inserts a space unless the text already ends in one.
                            // It also adds none before a final single-letter part, so a trailing
                            // letter split into its own run stays attached.
                            bool addSpace = builder[builder.Length - 1] != ' ';
                            if (addSpace && item.Index == -1 && part.Length == 1 && char.IsLetter(part[0]))
                                addSpace = false;
                            if (addSpace)
                                builder.Append(' ');
                        }
                        else
                        {
                            // Without `AutoSpacing`, every join uses `WordSeparator`, even when
                            // the text already ends in a space.
                            builder.Append(WordSeparator);
                        }
                    }
                    builder.Append(part);
                }

                if (item.Index > -1)
                    item = GetRunAt(item.Index, 0);
                else
                    break;
            }
            text = builder.ToString();
            return text;
        }

        text = GetRunText(item, formatSpecial, clip);
        text = NormalizeText(text);
        return text;
    }

    /// <summary>
    /// Trims when `TrimLines` is set, then always cleans, then collapses runs of spaces when
    /// `CollapseWhitespace` is set, in that order.
    /// </summary>
    private string NormalizeText(string text)
    {
        if (TrimLines)
            text = PdfValueParser.TrimText(text);

        text = PdfValueParser.CleanText(text);

        if (CollapseWhitespace)
            text = PdfValueParser.CollapseSpaces(text, true);

        return text;
    }

    /// <summary>
    /// Returns the plain run text without `NormalizeText`, or an empty string when no item exists.
    /// </summary>
    public string GetRowText(int row, int column)
    {
        RenderingCellInfo item = GetGlyphAt(row, column);
        if (item != null)
            return GetPlainText(item);
        return "";
    }

    private Bounds GetLineBounds(int pageIndex, int index, int line)
    {
        RenderingCellInfo item = GetRunAt(index, line);
        if (item != null)
            return item.Cell;
        return null;
    }

    private Bounds GetCellBounds(int pageIndex, int index, int line)
    {
        RenderingCellInfo item = GetRunAt(index, line);
        if (item != null)
            return item.Template;
        return null;
    }

    /// <summary>
    /// Returns the display cell width, or 0 when no item exists at that position.
    /// </summary>
    private double GetLineOffset(int pageIndex, int index, int line)
    {
        RenderingCellInfo item = GetRunAt(index, line);
        if (item != null)
            return item.Cell.Width;
        return 0d;
    }

    private string GetPlainText(RenderingCellInfo item)
    {
        return GetText(item, true);
    }

    private string GetText(RenderingCellInfo item, bool formatSpecial)
    {
        return GetRunText(item, formatSpecial, false);
    }

    /// <summary>
    /// Keeps characters whose width is not the markup marker and is above the run's minimum
    /// character width, or keeps all of them under `ForceMerge`. Of the markup characters, only a
    /// `&lt;BR /&gt;` sequence is emitted, as CRLF. Other tags are dropped.
    /// </summary>
    private string GetRunText(RenderingCellInfo item, bool formatSpecial, bool clip)
    {
        if (item == null)
            return "";

        string text = "";
        double minWidth = item.Source.GetMinCharWidth();

        // With `clip` set, returns only the characters inside the clip box. Apply is false, so the
        // run itself is not trimmed.
        if (clip)
            return ClipRunText(ref item.Source, false);

        for (int n = 0; n < item.Source.Length; n++)
        {
            if (item.Source.Widths[n] != double.MinValue &&
                (ForceMerge || Math.Abs(item.Source.Widths[n]) > minWidth))
            {
                text += item.Source.TextBuffer[n].ToString();
            }
            else if (item.Source.TextBuffer[n] == '<')
            {
                if (item.Source.TextBuffer[n + 1] == 'B' &&
                    item.Source.TextBuffer[n + 2] == 'R' &&
                    item.Source.TextBuffer[n + 3] == ' ' &&
                    item.Source.TextBuffer[n + 4] == '/' &&
                    item.Source.TextBuffer[n + 5] == '>')
                {
                    n += 5;
                    text += "\r\n";
                }
            }
        }

        // Special runs get their final form from `FormatSpecialText` after filtering.
        if (formatSpecial && item.Source.IsSpecial)
            text = item.Source.FormatSpecialText(text);

        return text;
    }

    private string ClipRunText(ref TextRun2 run, bool apply)
    {
        int firstVisible = -1;
        bool visible = false;
        return ClipRun(ref run, apply, out firstVisible, out visible);
    }

    /// <summary>
    /// Steps a copy of the start matrix over each character by `CharSpacing` plus the absolute
    /// width, and hit-tests each character box against the clip box. With apply set, the run is
    /// rewritten to the visible characters. Its start also moves by the signed advances of the
    /// hidden characters before the first visible one. A `HitTest` value other than `Intersects` or
    /// `Contains` leaves every character hidden.
    /// </summary>
    private string ClipRun(ref TextRun2 run, bool apply, out int firstVisible, out bool visible)
    {
        double minWidth = run.GetMinCharWidth();
        Matrix3 position = run.StartMatrix.Clone();
        firstVisible = -1;
        visible = false;

        double skipped = 0d;
        double x = run.StartMatrix[2, 0];
        double y = run.StartMatrix[2, 1];
        // The box top comes from the run's start Y after rotation, while left, right and bottom
        // come from the stepped matrix.
        RotatePoint(Rotation, run, ref x, ref y);

        StringBuilder text = new StringBuilder();
        List<double> widths = new List<double>();

        RectangleF clipRect = RectangleF.FromLTRB((float)ClipLeft, (float)ClipBottom, (float)ClipRight, (float)ClipTop);
        // For mirrored, flipped pages with negative `OriginY`, the clip box is moved into negative
        // Y by subtracting `PageHeight`, matching where the run coordinates lie.
        if (isMirrored && OriginY < 0d && isFlipped)
        {
            clipRect = RectangleF.FromLTRB((float)ClipLeft, (float)(-ClipBottom - PageHeight), (float)ClipRight, (float)(-ClipTop - PageHeight));
        }

        for (int index = 0; index < run.Widths.Count; index++)
        {
            bool hit = false;
            double charLeft = position.X;
            double charBottom = position.Y;
            position = position.Translate(run.CharSpacing + Math.Abs(run.Widths[index]));
            double charRight = position.X;

            RectangleF charRect = RectangleF.FromLTRB((float)charLeft, (float)charBottom, (float)charRight, (float)y);
            if (HitTest == Toggle22.Intersects)
                hit = charRect.IntersectsWith(clipRect);
            else if (HitTest == Toggle22.Contains)
                hit = clipRect.Contains(charRect);

            if (hit)
            {
                // A character that hits the box is still dropped when its width is at or below the
                // minimum, unless `ForceMerge` is set. `firstVisible` records the index of the
                // first kept character.
                if (ForceMerge || Math.Abs(run.Widths[index]) > minWidth)
                {
                    if (firstVisible == -1)
                        firstVisible = index;
                    text.Append(run.TextBuffer[index]);
                    widths.Add(run.Widths[index]);
                    visible = true;
                }
            }
            else
            {
                double advance = run.CharSpacing + run.Widths[index];
                if (widths.Count == 0)
                    skipped += advance;
            }
        }

        // A special run with no visible characters is tested as a whole, using the box between its
        // start and end points.
        if (!visible && run.IsSpecial)
        {
            RectangleF runRect = RectangleF.FromLTRB((float)run.StartMatrix.X, (float)run.StartMatrix.Y, (float)run.EndMatrix.X, (float)run.EndMatrix.Y);
            if (HitTest == Toggle22.Intersects)
                visible = runRect.IntersectsWith(clipRect);
            else if (HitTest == Toggle22.Contains)
                visible = clipRect.Contains(runRect);
        }

        if (visible && apply)
        {
            run.StartMatrix = run.StartMatrix.Translate(skipped);
            run.Text = text.ToString();
            run.Widths.Clear();
            foreach (double width in widths)
                run.Widths.Add(width);
            widths.Clear();
            widths = null;
        }

        return text.ToString();
    }

    /// <summary>
    /// Returns the stored text including any markup, or null when nothing is at that position.
    /// </summary>
    internal string GetCellContent(int pageIndex, int index, int line)
    {
        RenderingCellInfo item = GetRunAt(index, line);
        return GetRawText(item);
    }

    public string GetRawText(RenderingCellInfo item)
    {
        if (item == null)
            return null;
        return item.Source.Text;
    }

    /// <summary>
    /// Follows the `Index` chain through `Glyphs` and returns the widest display cell. It returns 0
    /// for null.
    /// </summary>
    public double GetMaxWidth(RenderingCellInfo item)
    {
        if (item == null)
            return 0d;

        double maxWidth = item.Cell.Width;
        while (item.Index > -1)
        {
            item = Glyphs[item.Index];
            if (item.Cell.Width > maxWidth)
                maxWidth = item.Cell.Width;
        }
        return maxWidth;
    }

    /// <summary>
    /// Looks up the item in the list chosen by `IsRotated`. An index out of range or an image gives
    /// null.
    /// </summary>
    private RenderingCellInfo FindVisibleLine(int index)
    {
        List<RenderingCellInfo> items = GetItems(IsRotated);
        RenderingCellInfo item = index < items.Count ? items[index] : null;
        if (item == null || item.Source.IsImage)
            return null;
        return item;
    }

    /// <summary>
    /// Maps the unit-square corners (0,1), (1,1), (1,0) and (0,0) through the start matrix, shifted
    /// by `OffsetX` and `OffsetY`. The origin offset is then projected for the rotation and
    /// subtracted, and Y is flipped to point down. At rotation 0 the shifts are `OriginX` and
    /// `OriginY`; at 90 they swap.
    /// </summary>
    protected PointD[] GetTransformedCorners(TextRun2 run)
    {
        Matrix3 matrix = run.StartMatrix.Clone();
        matrix[2, 0] = matrix[2, 0] + OffsetX;
        matrix[2, 1] = matrix[2, 1] + OffsetY;

        PointD[] corners = new PointD[] { new PointD(0d, 1d), new PointD(1d, 1d), new PointD(1d, 0d), new PointD(0d, 0d) };
        corners[0] = matrix.Transform(corners[0]);
        corners[1] = matrix.Transform(corners[1]);
        corners[2] = matrix.Transform(corners[2]);
        corners[3] = matrix.Transform(corners[3]);

        double shiftY = Math.Abs(Math.Cos(PdfValueParser.ToRadians(Rotation))) * OriginY + Math.Abs(Math.Sin(PdfValueParser.ToRadians(Rotation))) * OriginX;
        double shiftX = Math.Abs(Math.Sin(PdfValueParser.ToRadians(Rotation))) * OriginY + Math.Abs(Math.Cos(PdfValueParser.ToRadians(Rotation))) * OriginX;

        for (int i = 0; i < 4; i++)
        {
            corners[i].X -= shiftX;
            corners[i].Y = PageHeight + shiftY - corners[i].Y;
        }

        return corners;
    }

    /// <summary>
    /// Builds an axis-aligned box from the start and end points only, ignoring the matrix's scale
    /// and skew. It then applies the same rotation-aware origin shift and Y flip as
    /// `GetTransformedCorners`.
    /// </summary>
    protected PointD[] GetBoundingCorners(TextRun2 run)
    {
        Matrix3 start = run.StartMatrix.Clone();
        Matrix3 end = run.EndMatrix.Clone();

        PointD[] corners = new PointD[]
        {
            new PointD(start.X, end.Y),
            new PointD(start.X, start.Y),
            new PointD(end.X, start.Y),
            new PointD(end.X, end.Y)
        };

        double shiftY = Math.Abs(Math.Cos(PdfValueParser.ToRadians(Rotation))) * OriginY + Math.Abs(Math.Sin(PdfValueParser.ToRadians(Rotation))) * OriginX;
        double shiftX = Math.Abs(Math.Sin(PdfValueParser.ToRadians(Rotation))) * OriginY + Math.Abs(Math.Cos(PdfValueParser.ToRadians(Rotation))) * OriginX;

        for (int i = 0; i < 4; i++)
        {
            corners[i].X -= shiftX;
            corners[i].Y = PageHeight + shiftY - corners[i].Y;
        }

        return corners;
    }
}
