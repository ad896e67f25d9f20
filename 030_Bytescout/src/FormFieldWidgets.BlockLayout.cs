internal partial class FormFieldWidgets : System.IDisposable {
    /// <summary>
    /// Builds the cached list of character runs for the page from HeaderItems, but only when
    /// CachedItems is null; later calls return at once. Each item is cloned, filtered and cleaned.
    /// Text items that follow each other are merged into one run when they sit on the same line and
    /// are close enough. Each image becomes a run of its own. Blank runs are then removed, and
    /// unless skipSort is set the runs are insertion-sorted from top to bottom. HeaderItems is
    /// cleared and set to null at the end, so it must be refilled before the cache is reset.
    /// </summary>
    protected void LayoutBlocks(bool fullLayout, bool skipSort) {
        if (CachedItems == null) {
            // Computed once for the whole pass and reused by both clipping checks below.
            bool withinBounds = IsWithinBounds();
            // previous is the last text item merged into run, which is the run being built.
            // pendingSpace records that a blank item was dropped just before the current one.
            ContentItem previous = null;
            ContentItem item;
            CharacterRun run = null;
            bool pendingSpace = false;
            CachedItems = new System.Collections.Generic.List<CharacterRun>();
            int imageCount = 0;
            for (int index = 0; index < HeaderItems.Count; index++) {
                // Reports progress every 200 items, on a scale from 40 to just under 60. For
                // example, item 500 of 1000 reports 40 + 0.5 * 100 * 0.2 = 50.
                if ((index % 200) == 0) SetPosition(40 + (((float)index) / ((float)HeaderItems.Count) * 100 * 0.2));
                // Works on a clone, so normalising, remapping and clipping the text leave the
                // source items untouched.
                item = HeaderItems[index].Clone();
                if (!item.IsImage) {
                    // Drops non-field items with no characters. When a rebuild is pending, the
                    // page is not within bounds and region clipping is off, it also drops items
                    // whose start lies left of ClipLeft, right of ClipRight, below ClipBottom or
                    // above ClipTop.
                    if (((item.Length == 0) && !item.IsField) || (NeedsRebuild && !withinBounds && !ClipToRegion && (((item.Start.X < ClipLeft) || (item.Start.X > ClipRight) || (item.Start.Y < ClipBottom)) || (item.Start.Y > ClipTop)))) {
                        continue;
                    }
                    item.Text = PdfUtil.NormalizeText(item.Text);
                    // A symbolic font with no /Encoding entry gets each character passed through
                    // the font's MapChar before the text is used.
                    if (item.Font.IsSymbolic && item.Font.Dictionary["/Encoding"] == null) {
                        System.Text.StringBuilder builder = new System.Text.StringBuilder();
                        string text = item.Text;
                        for (int k = 0; k < text.Length; k++) {
                            char ch = text[k];
                            builder.Append(item.Font.MapChar(ch));
                        }
                        item.Text = builder.ToString();
                    }
                    // With region clipping on, ClipFragmentText is called with apply set to true.
                    // It rewrites the item's text, widths and start so that only the characters
                    // inside the clip region remain. Items with no character inside are dropped.
                    if (NeedsRebuild && !withinBounds && ClipToRegion) {
                        int firstIndex = -1;
                        bool inRegion = false;
                        ClipFragmentText(ref item, true, out firstIndex, out inRegion);
                        if (!inRegion) {
                            continue;
                        }
                    }
                } else if (item.IsSkipped) {
                    item = null;
                    continue;
                }
                // When AllowEmptyPages is set, images are discarded and the open text run stays
                // open. Otherwise the open run is closed first, so the image keeps its place in
                // reading order.
                if (item.IsImage) {
                    if (AllowEmptyPages) {
                        item = null;
                    } else {
                        if (previous != null) {
                            if (emitMarkup) {
                                string closing = "";
                                if (previous.Font.IsBold) closing += "</B>";
                                if (previous.Font.IsItalic) closing += "</I>";
                                if (previous.IsUnderline) closing += "</U>";
                                if (previous.IsStrikeout) closing += "</S>";
                                if (useCssStyles) {
                                    closing += "</SPAN>";
                                } else {
                                    closing += "</font>";
                                }
                                // Each markup character gets a width of double.MinValue. This
                                // keeps Widths aligned one-to-one with the characters, and
                                // ExtractBlockText uses that value to leave the tags out of plain
                                // text.
                                for (int k = 0; k < closing.Length; k++) run.Item.Widths.Add(double.MinValue);
                                run.Item.AppendText(closing);
                            }
                            CachedItems.Add(run);
                        }
                        imageCount++;
                        double[] placement = new double[4];
                        // placement receives top, left, width and height, in that order. For
                        // example, {100, 20, 50, 30} gives Top 100, Left 20, Right 70 and Bottom
                        // 130 after rounding.
                        ComputePlacement(item.Start, out placement[0], out placement[1], out placement[2], out placement[3], false);
                        LayoutBox box = new LayoutBox();
                        box.Item = item;
                        box.Top = PdfUtil.RoundCoordinate(placement[0]);
                        if (placement[1] < 0) {
                            box.Left = PdfUtil.RoundCoordinate(placement[1]);
                            box.Right = PdfUtil.RoundCoordinate(placement[1] + placement[2]);
                        } else {
                            box.Right = PdfUtil.RoundCoordinate(placement[1] + placement[2]);
                            box.Left = PdfUtil.RoundCoordinate(placement[1]);
                        }
                        box.Bottom = PdfUtil.RoundCoordinate(placement[0] + placement[3]);
                        // The image's text is replaced by a generated name: the document file
                        // name, ".page" with LineIndex, ".image" with the running image count, and
                        // the name of the imageKind value.
                        item.Text = Document.FileName + ".page" + LineIndex.ToString() + ".image" + imageCount.ToString() + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), imageKind);
                        LayoutBox rawBox = new LayoutBox();
                        rawBox.Item = item;
                        // The second placement, with the last argument set to true, is kept
                        // unrounded as the raw box that the final sort compares.
                        ComputePlacement(item.Start, out placement[0], out placement[1], out placement[2], out placement[3], true);
                        rawBox.Top = placement[0];
                        if (placement[1] < 0) {
                            rawBox.Left = placement[1];
                            rawBox.Right = placement[1] + placement[2];
                        } else {
                            rawBox.Right = placement[1] + placement[2];
                            rawBox.Left = placement[1];
                        }
                        rawBox.Bottom = placement[0] + placement[3];
                        CachedItems.Add(new CharacterRun(item, box, rawBox));
                        // Clearing previous makes the next text item start a new run instead of
                        // joining across the image.
                        previous = null;
                        item = null;
                    }
                } else {
                    // The first text item after the start or after an image opens a new run. Blank
                    // non-field items are skipped but leave pendingSpace set.
                    if (previous == null) {
                        if (((item.Length == 0) || PdfUtil.IsBlank(item.Text)) && !item.IsField) {
                            pendingSpace = item.IsOnSameLine(previous);
                            item = null;
                            continue;
                        }
                        run = CreateLayoutItem(item);
                    } else {
                        if (((item.Length == 0) || PdfUtil.IsBlank(item.Text)) && !item.IsField) {
                            pendingSpace = item.IsOnSameLine(previous);
                            item = null;
                            continue;
                        }
                        // The gap is the distance from the previous item's end to this item's
                        // start, widened by this item's leading space and the previous item's
                        // trailing space.
                        double gap = item.Start.DistanceTo(previous.End);
                        double spaceExtra = item.GetLeadingSpace() + previous.GetTrailingSpace();
                        gap += spaceExtra;
                        bool sameLine = item.IsOnSameLine(previous);
                        if (!item.IsField && PdfUtil.IsBlank(item.Text) && (sameLine == true)) {
                            continue;
                        }
                        bool canJoin = true;
                        bool boundaryChecked = false;
                        if (sameLine) {
                            // On the same line, CanJoinLines decides first. If preset boundaries
                            // exist and any boundary lies strictly between the previous item's
                            // right edge and this item's left edge, the two are kept apart. If
                            // none is crossed, boundaryChecked forces a join whatever the gap.
                            canJoin = CanJoinLines(previous, item);
                            if (canJoin && PresetBoundaries.Count > 0) {
                                boundaryChecked = true;
                                LayoutBox previousBounds = GetBounds2(previous, false);
                                LayoutBox itemBounds = GetBounds2(item, false);
                                foreach (double boundary in PresetBoundaries) {
                                    if (((previousBounds.Right < boundary) && (itemBounds.Left > boundary))) {
                                        canJoin = false;
                                        boundaryChecked = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // Joins only on the same line and only when neither item is a field. The
                        // second part holds when the boundaries were checked, or when joining is
                        // allowed and the gap lies in (epsilon, space size * CharSpacing]. For
                        // example, a space size of 2.5 and a CharSpacing of 3 join gaps up to 7.5.
                        bool join = ((sameLine && !item.IsField) && !previous.IsField) && (boundaryChecked || (canJoin && (gap > double.Epsilon)) && (gap <= (previous.GetSpaceSize() * CharSpacing)));
                        if (join) {
                            if (gap >= 0) {
                                double spaceSize = previous.GetSpaceSize() * heightFactor;
                                bool singleSpace = false;
                                // The number of spaces is gap / spaceSize, rounded to one decimal
                                // place and then truncated. For example, a gap of 5 with a space
                                // size of 2 gives 2.5, which becomes 2 spaces, each recorded with
                                // the previous item's word spacing as its width.
                                int spaceCount = (int)System.Math.Round(gap / spaceSize, 1, System.MidpointRounding.AwayFromZero);
                                if ((spaceCount == 0) && (gap - spaceSize) > (gap / 10)) singleSpace = true;
                                if (!singleSpace) {
                                    for (int k = 0; k < spaceCount; k++) {
                                        run.Item.Widths.Add(previous.State.WordSpacing);
                                        run.Item.AppendText(" ");
                                    }
                                } else if (singleSpace & pendingSpace) {
                                    run.Item.Widths.Add(previous.State.WordSpacing);
                                    run.Item.AppendText(" ");
                                }
                            } else if (gap < 0 && item.Widths.Count > 0) {
                                double advance = System.Math.Abs(item.Widths[0]) * item.State.FontSize * (previous.State.HorizontalScale / 100.0);
                                Matrix2 position = item.Start.Clone();
                                while (PdfUtil.StartsWith(item.Chars, ' ') && position.Translate(advance).DistanceTo(previous.End) < 0) {
                                    item.Chars.Remove(0, 1);
                                    item.Widths.RemoveAt(0);
                                    if (item.Widths.Count == 0) {
                                        break;
                                    }
                                    advance = System.Math.Abs(item.Widths[0]) * item.State.FontSize * (previous.State.HorizontalScale / 100.0);
                                }
                            }
                            // Closes the previous item's style tags. If this item's style differs,
                            // it closes the span or font element and opens a new one with this
                            // item's colour, size and family. It then reopens the style tags for
                            // this item. Every tag character gets a double.MinValue width.
                            if (emitMarkup) {
                                string markup = "";
                                if (previous.Font.IsBold) markup += "</B>";
                                if (previous.Font.IsItalic) markup += "</I>";
                                if (previous.IsUnderline) markup += "</U>";
                                if (previous.IsStrikeout) markup += "</S>";
                                if (!item.HasSameStyle(previous, true)) {
                                    if (useCssStyles) {
                                        markup += "</SPAN><SPAN style=\"" + BuildColorStyle(item) + BuildFontSizeStyle(item) + GetFontFamilyCss(item.Font) + "\">";
                                        if (item.Font.IsItalic) markup += "<I>";
                                        if (item.Font.IsBold) markup += "<B>";
                                        if (item.IsUnderline) markup += "<U>";
                                        if (item.IsStrikeout) markup += "<S>";
                                    } else {
                                        markup += "</font><font face=\"" + GetFontFamilyName(item.Font) + "\" color=\"" + BuildColorHex(item) + "\" size=\"" + GetFontSizeValue(item) + "\">";
                                        if (item.Font.IsItalic) markup += "<i>";
                                        if (item.Font.IsBold) markup += "<b>";
                                        if (item.IsUnderline) markup += "<u>";
                                        if (item.IsStrikeout) markup += "<s>";
                                    }
                                } else {
                                    if (item.Font.IsItalic) markup += "<I>";
                                    if (item.Font.IsBold) markup += "<B>";
                                    if (item.IsUnderline) markup += "<U>";
                                    if (item.IsStrikeout) markup += "<S>";
                                }
                                run.Item.AppendText(markup);
                                for (int k = 0; k < markup.Length; k++) run.Item.Widths.Add(double.MinValue);
                            }
                            // Text and widths are appended together, so the run's character and
                            // width lists grow in step.
                            run.Item.AppendText(item.Text);
                            run.Item.Widths.AddRange(item.Widths.ToArray());
                            if (item.ExtendsEnd) {
                                run.Item.End = item.End.Clone();
                            }
                            // Grows run.Bounds in output coordinates. X is shifted by OffsetX and
                            // scaled by ScaleX. Y is flipped as RotatedHeight - (y - OffsetY) and
                            // scaled by ScaleY, so smaller values are higher. For example, with
                            // RotatedHeight 800, OffsetY 0 and ScaleY 1, y = 700 maps to 100.
                            // Glyph height is added to the right edge for vertical text and to the
                            // bottom for horizontal text, except for Rotate270.
                            double height = item.GetHeight();
                            double right = (System.Math.Max(item.Start.X, item.End.X) - OffsetX) * ScaleX;
                            if (item.IsVertical && (item.TextAlignment != Alignment.Rotate270)) right += height;
                            if (right > run.Bounds.Right) run.Bounds.Right = right;
                            double left = (System.Math.Min(item.Start.X, item.End.X) - OffsetX) * ScaleX;
                            if (left < run.Bounds.Left) run.Bounds.Left = left;
                            double bottom = (RotatedHeight - (System.Math.Min(item.Start.Y, item.End.Y) - OffsetY)) * ScaleY;
                            if (!item.IsVertical && (item.TextAlignment != Alignment.Rotate270)) bottom += height;
                            if (bottom > run.Bounds.Bottom) run.Bounds.Bottom = bottom;
                            double top = (RotatedHeight - (System.Math.Max(item.Start.Y, item.End.Y) - OffsetY)) * ScaleY;
                            if (top < run.Bounds.Top) run.Bounds.Top = top;
                            // Grows RawBounds in unflipped page coordinates, where a larger Y is
                            // higher. So for horizontal text the height is added to the top rather
                            // than to the bottom.
                            right = System.Math.Max(item.Start.X, item.End.X);
                            if (item.IsVertical && (item.TextAlignment != Alignment.Rotate270)) right += height;
                            if (right > run.RawBounds.Right) run.RawBounds.Right = right;
                            left = System.Math.Min(item.Start.X, item.End.X);
                            if (left < run.RawBounds.Left) run.RawBounds.Left = left;
                            bottom = System.Math.Min(item.Start.Y, item.End.Y);
                            if (item.IsVertical && (item.TextAlignment != Alignment.Rotate270)) bottom += height;
                            if (bottom < run.RawBounds.Bottom) run.RawBounds.Bottom = bottom;
                            top = System.Math.Max(item.Start.Y, item.End.Y);
                            if (!item.IsVertical && (item.TextAlignment != Alignment.Rotate270)) top += height;
                            if (top > run.RawBounds.Top) run.RawBounds.Top = top;
                        } else {
                            // The item is not joined: the open run is closed and stored, and a new
                            // run starts from this item.
                            if (emitMarkup) {
                                string closing = "";
                                if (previous.Font.IsBold) closing += "</B>";
                                if (previous.Font.IsItalic) closing += "</I>";
                                if (previous.IsUnderline) closing += "</U>";
                                if (previous.IsStrikeout) closing += "</S>";
                                if (useCssStyles) {
                                    closing += "</SPAN>";
                                } else {
                                    closing += "</font>";
                                }
                                for (int k = 0; k < closing.Length; k++) run.Item.Widths.Add(double.MinValue);
                                run.Item.AppendText(closing);
                            }
                            CachedItems.Add(run);
                            run = CreateLayoutItem(item);
                        }
                    }
                    // Only text items that survive the filters become previous, and joining or
                    // starting a run clears any pending space.
                    previous = item;
                    pendingSpace = false;
                }
            }
            // Flushes the last open run, with its closing tags, after the loop.
            if (previous != null) {
                if (emitMarkup) {
                    string closing = "";
                    if (previous.Font.IsBold) closing += "</B>";
                    if (previous.Font.IsItalic) closing += "</I>";
                    if (previous.IsUnderline) closing += "</U>";
                    if (previous.IsStrikeout) closing += "</S>";
                    if (useCssStyles) {
                        closing += "</SPAN>";
                    } else {
                        closing += "</font>";
                    }
                    run.Item.AppendText(closing);
                    for (int k = 0; k < closing.Length; k++) run.Item.Widths.Add(double.MinValue);
                }
                CachedItems.Add(run);
            }
            HeaderItems.Clear();
            HeaderItems = null;
            // Walks backwards so that RemoveAt does not shift entries not yet visited. It removes
            // text runs that are empty or blank, while images and fields always stay.
            for (int index = CachedItems.Count - 1; index >= 0; index--) {
                CharacterRun candidate = CachedItems[index];
                if (!candidate.Item.IsImage && !candidate.Item.IsField && ((candidate.Item.Length == 0) || PdfUtil.IsBlank(candidate.Item.Text))) {
                    CachedItems.RemoveAt(index);
                }
            }
            if (skipSort) {
                return;
            }
            // Insertion sort: each run is inserted before the first sorted run it is not skipped
            // past. It skips a run when its raw top is below that run's bottom, within a tolerance
            // of baseline * 0.01, or when the two truncate to the same integer. It also skips when
            // both are indexed images and its top is lower, or when its bottom is below that run's
            // top. Raw Y grows upward, so higher runs end up first.
            System.Collections.Generic.List<CharacterRun> sorted = new System.Collections.Generic.List<CharacterRun>();
            foreach (CharacterRun entry in CachedItems) {
                int position = 0;
                for (; position < sorted.Count; position++) {
                    CharacterRun other = sorted[position];
                    if ((ComparisonResult.Less == PdfUtil.Compare(entry.RawBounds.Top, other.RawBounds.Bottom, baseline * 0.01)) || PdfUtil.ToInt(entry.RawBounds.Top) == PdfUtil.ToInt(other.RawBounds.Bottom)) {
                        continue;
                    } else if (entry.Item.IsImage && entry.Item.ImageIndex != -1 && other.Item.IsImage && other.Item.ImageIndex != -1 && (ComparisonResult.Less == PdfUtil.Compare(entry.RawBounds.Top, other.RawBounds.Top, baseline * 0.01))) {
                        continue;
                    } else if (ComparisonResult.Less == PdfUtil.Compare(entry.RawBounds.Bottom, other.RawBounds.Top, baseline * 0.01)) {
                        continue;
                    }
                    break;
                }
                sorted.Insert(position, entry);
            }
            CachedItems.Clear();
            CachedItems = sorted;
        }
    }
    /// <summary>
    /// Returns a page bitmap at the given dots per inch. In hybrid mode it returns the document's
    /// stored bitmap for LineIndex. Otherwise it renders the page through an AnnotationRenderer
    /// onto a white 24-bit RGB bitmap. The caller owns the returned bitmap.
    /// </summary>
    private System.Drawing.Bitmap RenderPageImage(float resolution) {
        System.Drawing.Bitmap bitmap = null;
        if (Document.documentType == DocumentState.HybridMode) {
            return Document.GetPageBitmap(LineIndex);
        }
        AnnotationRenderer renderer = AnnotationRenderer.CreateForPageIndex(LineIndex, Document, PdfUtil.ImageType.Png2);
        try {
            renderer.HasCropBox = false;
            renderer.ShowBorders = false;
            renderer.NeedsRebuild = false;
            renderer.UseAccurateScale = false;
            // Page sizes are in points, at 72 per inch. For example, 612 points at 150 dpi gives
            // 1275 + 0.5 = 1275.5, which Math.Round rounds to the even value 1276.
            int width = (int)System.Math.Round((renderer.RotatedWidth / 72.0) * resolution + 0.5, 0);
            int height = (int)System.Math.Round((renderer.RotatedHeight / 72.0) * resolution + 0.5, 0);
            bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.Clear(System.Drawing.Color.White);
            // The renderer is given the pixel height of the bitmap it draws into.
            renderer.PageHeight = height;
            renderer.FillColor = PageOffset.HqTrueBitsPerPixel;
            renderer.TextColor = PageOffset.HqTrueBitsPerPixel;
            renderer.Mode = FieldKind.Image;
            renderer.RenderPage(ref graphics, ref bitmap);
            // Stamps the bitmap with the resolution it was rendered at, so its physical size
            // matches the page.
            bitmap.SetResolution(resolution, resolution);
            graphics.Dispose();
        } finally {
            // The renderer is disposed even when rendering throws.
            if (renderer != null) ((System.IDisposable)renderer).Dispose();
        }
        return bitmap;
    }
    /// <summary>
    /// Decides whether a block counts toward a column. On a match it returns rowIndex plus the
    /// incoming offset and increments offset, and otherwise it returns -1. In fixed-column mode,
    /// the block is looked up at (offset, rowIndex) and measured against the column span. In the
    /// other mode, the block at (columnIndex, rowIndex) only has to exist.
    /// </summary>
    private int FindOverlappingBlock(int pageIndex, int columnIndex, int rowIndex, ref int offset, System.Collections.Generic.List<double> columns) {
        int index = rowIndex + offset;
        if (FixedColumnCount) {
            bool overlaps = false;
            CharacterRun run = GetItemAt(offset, rowIndex);
            if (run == null) {
                return -1;
            }
            double left = run.Bounds.Left;
            double right = run.Bounds.Right;
            // The bounds may be stored right-to-left, so they are ordered before comparing.
            if (left > right) PdfUtil.Swap(ref left, ref right);
            // Blocks are always assigned to a column index past the last column boundary, and also
            // to any block that ends before the column starts.
            if (columnIndex > columns.Count - 1) {
                overlaps = true;
            } else {
                double columnStart = (double)columns[columnIndex];
                // The last column extends to double.MaxValue.
                double columnEnd = ((columnIndex + 1) > columns.Count - 1) ? double.MaxValue : (double)columns[columnIndex + 1];
                if (right < columnStart) {
                    overlaps = true;
                } else {
                    // The block's overlap with the column must reach OverlapLimit. If it falls
                    // short, the overlap with the span from 0 to the column start is added. If it
                    // is still short but non-zero, the column's overlap measured against the block
                    // decides.
                    int inside = PdfUtil.GetOverlap(left, right, columnStart, columnEnd);
                    overlaps = inside >= OverlapLimit;
                    if (!overlaps) {
                        int before = PdfUtil.GetOverlap(left, right, 0, columnStart);
                        overlaps = ((inside + before) >= OverlapLimit);
                    }
                    if (!overlaps & inside > 0) {
                        int covered = PdfUtil.GetOverlap(columnStart, columnEnd, left, right);
                        overlaps = covered >= OverlapLimit;
                    }
                }
            }
            if (overlaps) {
                offset++;
                return index;
            } else {
                return -1;
            }
        }
        CharacterRun cell = GetItemAt(columnIndex, rowIndex);
        // In this mode offset advances even when no cell exists at that position.
        offset++;
        if (cell == null) {
            return -1;
        }
        return index;
    }
    public string GetText(int x, int y) {
        return GetTextInPosition(x, y, false);
    }
    /// <summary>
    /// Finds the node at the given point and returns its formatted text, optionally clipped to the
    /// clip region.
    /// </summary>
    public string GetTextInPosition(int x, int y, bool clip) {
        return BuildBlockText(GetNodeAt(x, y), true, clip);
    }
    public string GetBlockText(CharacterRun run) {
        return BuildBlockText(run, true, false);
    }
    /// <summary>
    /// A run with a successor is treated as a chain and followed through GetItemAt(NextIndex, 0),
    /// joining each non-empty filtered piece. A run without a successor, or a null run, is read
    /// directly with optional clipping. Only the single-run path honours clip.
    /// </summary>
    public string BuildBlockText(CharacterRun run, bool format, bool clip) {
        string result = "";
        if (run != null && run.NextIndex > -1) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            while (run != null) {
                string text = GetBlockTextRaw(run, format);
                // Field text skips the filters, so the FormatValue output is kept as it is.
                if (!run.Item.IsField) text = ApplyTextFilters(text);
                if (!string.IsNullOrEmpty(text)) {
                    if (builder.Length > 0) {
                        // When IsVisible, pieces are joined by one space unless the text already
                        // ends in one. Otherwise LineBreak separates them.
                        if (IsVisible) {
                            bool addSpace = false;
                            if (!(builder[builder.Length - 1] == ' ')) addSpace = true;
                            // A final single letter is glued on without a space. For example,
                            // "Hello" followed by a last run "s" gives "Hellos".
                            if (addSpace && run.NextIndex == -1 && text.Length == 1 && char.IsLetter(text[0])) addSpace = false;
                            if (addSpace) builder.Append(' ');
                        } else builder.Append(LineBreak);
                    }
                    builder.Append(text);
                }
                if (run.NextIndex > -1) run = GetItemAt(run.NextIndex, 0); else {
                    break;
                }
            }
            result = builder.ToString();
        } else {
            result = ExtractBlockText(run, format, clip);
            result = ApplyTextFilters(result);
        }
        return result;
    }
    private string ApplyTextFilters(string text) {
        // The order matters: alphanumeric trimming runs first, then normalisation, then accent
        // splitting.
        if (TrimText) text = PdfUtil.KeepAlphanumeric(text);
        text = PdfUtil.NormalizeText(text);
        if (KeepAppearance) text = PdfUtil.SplitAccents(text);
        return text;
    }
    /// <summary>
    /// Returns an empty string, not null, when no node is at the point.
    /// </summary>
    public string GetTextOfBlock(int x, int y) {
        CharacterRun run = GetNodeAt(x, y);
        if (run != null) return GetBlockTextDefault(run);
        return "";
    }
    /// <summary>
    /// Returns the run's live bounds object rather than a copy, or null when no run is at that
    /// cell.
    /// </summary>
    private LayoutBox GetRectangleBounds(int pageIndex, int column, int row) {
        CharacterRun run = GetItemAt(column, row);
        if (run != null) {
            LayoutBox bounds = run.Bounds;
            return bounds;
        }
        return null;
    }
    private LayoutBox GetAlternateBounds(int pageIndex, int column, int row) {
        CharacterRun run = GetItemAt(column, row);
        if (run != null) return run.RawBounds;
        return null;
    }
    /// <summary>
    /// Returns 0 when no run is at that cell.
    /// </summary>
    private double GetBlockWeight(int pageIndex, int column, int row) {
        CharacterRun run = GetItemAt(column, row);
        if (run != null) return run.Bounds.Weight;
        return 0;
    }
    private string GetBlockTextDefault(CharacterRun run) {
        return GetBlockTextRaw(run, true);
    }
    private string GetBlockTextRaw(CharacterRun run, bool format) {
        return ExtractBlockText(run, format, false);
    }
    /// <summary>
    /// Without clipping, a character is kept only when its width is not double.MinValue and either
    /// UseDefaults is set or its absolute width exceeds the item's minimum width. So tag characters
    /// added during layout are dropped. For example, "&lt;B&gt;Hi&lt;/B&gt;" yields "Hi".
    /// </summary>
    private string ExtractBlockText(CharacterRun run, bool format, bool clip) {
        if (run != null) {
            string text;
            if (clip) {
                // apply is false, so the run's item is read but not rewritten.
                text = ExtractFragmentText(ref run.Item, false);
            } else {
                text = "";
                double minWidth = run.Item.GetMinWidth();
                for (int k = 0; k < run.Item.Length; k++) {
                    if (run.Item.Widths[k] != double.MinValue && (UseDefaults || (!UseDefaults && System.Math.Abs(run.Item.Widths[k]) > minWidth))) {
                        text = text + run.Item.Chars[k];
                    } else if (run.Item.Chars[k] == '<') {
                        // A dropped "<BR />" sequence is turned into CRLF, and k jumps past the
                        // rest of the tag.
                        if (run.Item.Chars[k + 1] == 'B') if (run.Item.Chars[k + 2] == 'R') if (run.Item.Chars[k + 3] == ' ') if (run.Item.Chars[k + 4] == '/') if (run.Item.Chars[k + 5] == '>') {
                            k += 5;
                            text += "\r\n";
                        }
                    }
                }
                // Field values are passed through the item's formatter only when formatting is
                // requested.
                if (format && run.Item.IsField) text = run.Item.FormatValue(text);
            }
            return text;
        }
        return "";
    }
    private string ExtractFragmentText(ref ContentItem item, bool apply) {
        int firstIndex = -1;
        bool found = false;
        string text = ClipFragmentText(ref item, apply, out firstIndex, out found);
        return text;
    }
    /// <summary>
    /// Walks the item's characters from its start. Each one advances by Spacing + |width| and gets
    /// a rectangle from its left x to its right x, between its current y and the item's
    /// rotation-adjusted origin y. A character counts as inside when its rectangle intersects the
    /// clip region (COverlapped) or lies wholly within it (CInComplete). firstIndex is the first
    /// kept index, and found reports whether anything matched.
    /// </summary>
    private string ClipFragmentText(ref ContentItem item, bool apply, out int firstIndex, out bool found) {
        double minWidth = item.GetMinWidth();
        Matrix2 position = item.Start.Clone();
        firstIndex = -1;
        found = false;
        double skipped = 0;
        double originX = item.Start[2, 0];
        double originY = item.Start[2, 1];
        ComputeRotatedOffset(Rotation, item, ref originX, ref originY);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        System.Collections.Generic.List<double> widths = new System.Collections.Generic.List<double>();
        System.Drawing.RectangleF region = System.Drawing.RectangleF.FromLTRB((float)ClipLeft, (float)ClipBottom, (float)ClipRight, (float)ClipTop);
        // With a flipped page and a negative OffsetY, the clip region is mirrored vertically using
        // RotatedHeight.
        if (OffsetY < 0 && isFlipped) {
            region = System.Drawing.RectangleF.FromLTRB((float)ClipLeft, (float)(-ClipBottom - RotatedHeight), (float)ClipRight, (float)(-ClipTop - RotatedHeight));
        }
        for (int k = 0; k < item.Widths.Count; k++) {
            bool inside = false;
            double left = position.X;
            double bottom = position.Y;
            position = position.Translate(item.Spacing + System.Math.Abs(item.Widths[k]));
            double right = position.X;
            System.Drawing.RectangleF charRect = System.Drawing.RectangleF.FromLTRB((float)left, (float)bottom, (float)right, (float)originY);
            if (HitTestMode == HitTestMode.COverlapped) {
                inside = charRect.IntersectsWith(region);
            } else if (HitTestMode == HitTestMode.CInComplete) {
                inside = region.Contains(charRect);
            }
            if (inside) {
                // Inside characters still pass the same minimum-width rule that ExtractBlockText
                // uses.
                if (UseDefaults || (!UseDefaults && System.Math.Abs(item.Widths[k]) > minWidth)) {
                    if (firstIndex == -1) firstIndex = k;
                    builder.Append(item.Chars[k]);
                    widths.Add(item.Widths[k]);
                    found = true;
                }
            } else {
                double advance = item.Spacing + item.Widths[k];
                // The advance of characters outside the region is summed only until the first
                // character is kept. This gives the offset that moves the start onto the kept
                // text.
                if (widths.Count == 0) skipped += advance;
            }
        }
        // A field with no character inside is tested by its whole start-to-end rectangle, using
        // the same hit-test mode.
        if (!found && item.IsField) {
            System.Drawing.RectangleF fieldRect = System.Drawing.RectangleF.FromLTRB((float)item.Start.X, (float)item.Start.Y, (float)item.End.X, (float)item.End.Y);
            if (HitTestMode == HitTestMode.COverlapped) found = fieldRect.IntersectsWith(region); else if (HitTestMode == HitTestMode.CInComplete) found = region.Contains(fieldRect);
        }
        // Only with apply set is the item rewritten. The start moves forward by the skipped
        // advance, and the text and widths become the kept characters. For example, widths 5 and 5
        // with zero spacing, both outside and before a kept character, move the start by 10.
        if (found & apply) {
            item.Start = item.Start.Translate(skipped);
            item.Text = builder.ToString();
            item.Widths.Clear();
            foreach (double width in widths) {
                item.Widths.Add(width);
            }
            widths.Clear();
        }
        return builder.ToString();
    }
    internal string GetBlockIdentifier(int pageIndex, int column, int row) {
        CharacterRun run = GetItemAt(column, row);
        return GetBlockValue(run);
    }
    /// <summary>
    /// Returns the run's raw text, including any layout markup, or null (not an empty string) when
    /// run is null.
    /// </summary>
    public string GetBlockValue(CharacterRun run) {
        if (run != null) {
            string value = "";
            value = run.Item.Text;
            return value;
        }
        return null;
    }
    /// <summary>
    /// Follows the NextIndex chain through CachedItems and returns the largest Bounds.Weight. It
    /// returns 0 for a null run.
    /// </summary>
    public double GetMaxWeight(CharacterRun run) {
        double weight = 0;
        if (run != null) {
            weight = run.Bounds.Weight;
            while (run.NextIndex > -1) {
                run = CachedItems[run.NextIndex];
                if (run.Bounds.Weight > weight) weight = run.Bounds.Weight;
            }
        }
        return weight;
    }
    /// <summary>
    /// Returns null when the index is past the end of the list or the entry is an image, so callers
    /// only ever get text or field runs.
    /// </summary>
    private CharacterRun FindBlockAt(int index) {
        System.Collections.Generic.List<CharacterRun> items = GetItems(IncludeAll);
        CharacterRun run;
        if (index < items.Count) {
            run = items[index];
        } else {
            run = null;
        }
        if ((run == null) || run.Item.IsImage) {
            return null;
        }
        return run;
    }
    /// <summary>
    /// Maps the unit square through the item's start matrix, with the rotated offsets added to its
    /// translation. This gives the corners in the order top-left, top-right, bottom-right,
    /// bottom-left of text space. Each point is then shifted by the offsets projected through the
    /// page rotation, and Y is flipped about RotatedHeight. At 0 degrees the shifts are OffsetX and
    /// OffsetY, and at 90 degrees they swap.
    /// </summary>
    protected PdfPoint[] GetCornerPoints(ContentItem item) {
        Matrix2 matrix = item.Start.Clone();
        double shiftY, shiftX;
        matrix[2, 0] = matrix[2, 0] + RotatedOffsetX;
        matrix[2, 1] = matrix[2, 1] + RotatedOffsetY;
        PdfPoint[] points = new PdfPoint[4] { new PdfPoint(0, 1), new PdfPoint(1, 1), new PdfPoint(1, 0), new PdfPoint(0, 0) };
        points[0] = matrix.Transform(points[0]);
        points[1] = matrix.Transform(points[1]);
        points[2] = matrix.Transform(points[2]);
        points[3] = matrix.Transform(points[3]);
        shiftY = System.Math.Abs(System.Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetY + System.Math.Abs(System.Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetX;
        shiftX = System.Math.Abs(System.Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetY + System.Math.Abs(System.Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetX;
        for (int k = 0; k < 4; k++) {
            points[k].X -= shiftX;
            points[k].Y = RotatedHeight + shiftY - points[k].Y;
        }
        return points;
    }
    /// <summary>
    /// Builds the corners directly from the item's start and end positions, without the matrix
    /// transform or the rotated offsets. It then applies the same rotation-projected shift and the
    /// same Y flip as GetCornerPoints.
    /// </summary>
    protected PdfPoint[] GetCornerPointsAxis(ContentItem item) {
        Matrix2 start = item.Start.Clone();
        double shiftY, shiftX;
        Matrix2 end = item.End.Clone();
        PdfPoint[] points = new PdfPoint[4] { new PdfPoint(start.X, end.Y), new PdfPoint(start.X, start.Y), new PdfPoint(end.X, start.Y), new PdfPoint(end.X, end.Y) };
        shiftY = System.Math.Abs(System.Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetY + System.Math.Abs(System.Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetX;
        shiftX = System.Math.Abs(System.Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetY + System.Math.Abs(System.Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetX;
        for (int k = 0; k < 4; k++) {
            points[k].X -= shiftX;
            points[k].Y = RotatedHeight + shiftY - points[k].Y;
        }
        return points;
    }
}
