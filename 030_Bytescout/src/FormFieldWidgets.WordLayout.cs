/*
 * Builds the cached list of positioned text segments for this widget's content. LayoutWords hands
 * off to LayoutWordsFallback when useAdjustedWidths is set. Each method returns early when
 * HeaderItems already holds a result built with the same four flags. Otherwise it fetches items
 * through GetWidgets and rewrites each item's per-character widths, advances and text to insert
 * spaces where gaps are wide. It then routes each item to BodyItems, to the working list whole, or
 * split into words by SplitIntoWords. The working list is filtered in stages (covering boxes,
 * near-duplicate copies, decorations, MergeLines, sorting, contained segments) and joined with
 * BodyItems into HeaderItems, with the flags stored in cachedFirst to cachedFourth.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal partial class FormFieldWidgets : IDisposable
{
    /// <summary>
    /// Lays out the segments when useAdjustedWidths is false. The four flags select the source
    /// items, sorting, word splitting and cleanup. They also form the cache key compared on the
    /// next call.
    /// </summary>
    protected void LayoutWords(bool includeAll, bool sort, bool splitWords, bool skipCleanup)
    {
        // Everything after this return runs only with useAdjustedWidths false, so item.allm.hjd
        // below is always set to false in this method.
        if (useAdjustedWidths)
        {
            LayoutWordsFallback(includeAll, sort, splitWords, skipCleanup);
            return;
        }

        // A cached result leads to one of three outcomes. A pending break discards both
        // HeaderItems and Items so everything is rebuilt. Any change in the four flags discards
        // only HeaderItems and records the new flags. Otherwise the cached segments are reused
        // untouched.
        if ((HeaderItems != null))
        {
            if (HasPendingChanges() || HasPendingBreak())
            {
                HeaderItems?.Clear();
                HeaderItems = null;
                Items?.Clear();
                Items = null;
            }
            else if (!(cachedFirst == includeAll && cachedSecond == sort && cachedThird == splitWords) || !(cachedFourth == skipCleanup))
            {
                HeaderItems.Clear();
                HeaderItems = null;
                cachedFirst = includeAll;
                cachedSecond = sort;
                cachedThird = splitWords;
                cachedFourth = skipCleanup;
            }
            else
                return;
        }

        List<ContentItem> items = GetWidgets(includeAll, sort, splitWords, null);
        // CollectSegments runs when not disabled and either matchStrikethrough is set or the
        // compound test fails. For example, collapseSpaces set to true makes the inner conjunction
        // false, so segments are collected. So does FixedColumnCount true with AppearanceSetting
        // other than loo.
        if (!disabled && (!((!FixedColumnCount || AppearanceSetting == AppearanceMode.loo) && (FixedColumnCount || Mode2 == LayoutMode.los) && !collapseSpaces) || matchStrikethrough))
        {
            CollectSegments(false, items);
        }

        // The working and body lists from any earlier build are emptied before fresh ones are
        // created, so nothing from a previous layout leaks into this one.
        if ((workingSegments != null))
        {
            workingSegments.Clear();
            workingSegments = null;
        }
        if ((BodyItems != null))
        {
            BodyItems.Clear();
            BodyItems = null;
        }

        workingSegments = new List<ContentItem>();
        BodyItems = new List<ContentItem>();
        // objectItems and objectIndices grow together, as do workingSegments and segmentIndices.
        // Each index is the position of the source item in items, and MergeLines receives both
        // pairs.
        List<ContentItem> objectItems = new List<ContentItem>();
        var objectIndices = new List<int>();
        List<int> segmentIndices = new List<int>();
        ContentItem item = null;
        for (int id = 0; id < items.Count; id += 1)
        {
            // Progress is reported every 200 items and maps into the range 20 to 40. For example,
            // item 200 of 1000 reports 20 + 0.2 * 20 = 24.
            if ((id % 200 == 0))
            {
                SetPosition(20 + id / (float)items.Count * 100 * 0.2);
            }
            item = items[id];
            // The width rewrite runs only when the adjustment list hac lines up one-to-one with
            // the widths in haa. Other items keep their original widths and text.
            if ((item != null && item.hac != null && item.hac.Count == item.haa.Count))
            {
                item.allm.hjd = useAdjustedWidths;
                List<double> widths = new List<double>();
                List<double> advances = new List<double>();
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                // scale is the reciprocal of the matrix's [0,0] entry, rounded to four places; for
                // instance 0.001 gives 1000. lineHeight and spaceWidth are derived from almv and
                // almr divided by that scale and multiplied by heg and the hed percentage. For
                // example, heg 10, almv/scale 0.8 and hed 100 give a lineHeight of 8.
                double scale = Math.Round(1 / item.allm.hjj[0, 0], 4);
                double lineHeight = item.allk.heg * (item.allm.almv / scale) * (item.allk.hed / 100d);
                double spaceWidth = Math.Abs(item.allm.almr / scale * (item.allk.hed / 100d) * item.allk.heg);
                Matrix2 position = item.allq.gtp();
                // Whether the text already contains a space chooses which of the two gap tests
                // below decides if a negative adjustment becomes an inserted space.
                bool hasSpaces = false;
                for (int j = 0; j < item.alkw.Length; j += 1)
                {
                    if ((item.alkw[j] == ' '))
                    {
                        hasSpaces = true;
                        break;
                    }
                }

                for (int k = 0; k < item.haa.Count; k += 1)
                {
                    // The character width is measured as the distance moved after stepping
                    // position by hek, scaled by the hed percentage. The threshold is 45% of that.
                    // A non-positive threshold becomes double.MaxValue, which keeps distance /
                    // threshold near zero, so the spaced-text test cannot insert a space.
                    double charWidth = item.allk.hek * (item.allk.hed / 100d);
                    Matrix2 next = position.gtr(charWidth);
                    charWidth = next.gtg(position);
                    double threshold = charWidth * 0.45f;
                    if (threshold <= 0)
                        threshold = double.MaxValue;
                    // The last character gets no adjustment, so its width entry stays equal to
                    // haa.
                    double adjustment = k < item.haa.Count - 1 ? item.hac[k] : 0;
                    double minGap = Math.Min(spaceWidth, lineHeight);

                    // A negative adjustment opens a gap. With spaces present, a space is inserted
                    // when the gap exceeds 1.5 × threshold, that is 0.675 of a character width.
                    // Without spaces, a space is inserted when the gap exceeds 0.4 of the smaller
                    // of spaceWidth and lineHeight. For example, minGap 5 and hac -3 give 0.6, so
                    // a space is inserted. An inserted space gets width -hac and advance
                    // spaceWidth, and hej is incremented once per space.
                    if (item.hac[k] < 0)
                    {
                        Matrix2 shifted = position.gtr(-item.hac[k]);
                        double distance = shifted.gtg(position);
                        if ((hasSpaces && (distance / threshold > 1.5)) || (!hasSpaces && (-item.hac[k] / minGap > 0.4)))
                        {
                            widths.Add(item.haa[k]);
                            advances.Add(item.hab[k]);
                            text.Append(item.alkw[k]);

                            widths.Add(-item.hac[k]);
                            advances.Add(spaceWidth);
                            text.Append(' ');

                            item.allk.hej += 1;
                        }
                        else
                        {
                            // A gap too small for a space is folded into the character's own width
                            // instead.
                            widths.Add(item.haa[k] - adjustment);
                            advances.Add(item.hab[k]);
                            text.Append(item.alkw[k]);
                        }
                        // The position moves past the gap whether or not a space was inserted, so
                        // later distance measurements start from the shifted point.
                        position = shifted.gtp();
                    }
                    else if (item.hac[k] > 0)
                    {
                        // A positive adjustment moves the position back. scaledWidth undoes the
                        // hed percentage only to classify the width by sign. A character with zero
                        // width gets 1 - hac so its entry is not left at zero width.
                        double scaledWidth = item.haa[k] * 100 / item.allk.hed;
                        position = position.gtr(-item.hac[k]);
                        if (scaledWidth > 0)
                        {
                            widths.Add(item.haa[k] - adjustment);
                        }
                        else if (scaledWidth == 0)
                        {
                            widths.Add(1 - item.hac[k]);
                        }
                        else
                        {
                            widths.Add(item.haa[k] - adjustment);
                        }
                        advances.Add(item.hab[k]);
                        text.Append(item.alkw[k]);
                    }
                    else
                    {
                        widths.Add(item.haa[k] - adjustment);
                        advances.Add(item.hab[k]);
                        text.Append(item.alkw[k]);
                    }

                    // When heb exceeds 30% of lineHeight, a non-space character whose width minus
                    // advance minus adjustment exceeds spaceWidth / 1.1 is split. The last width
                    // entry is cut down to the advance and the rest becomes a new space entry. For
                    // example, haa 10, hab 6, hac 0 and spaceWidth 3 give 4 > 2.73, so the entry
                    // becomes 6 and the remainder 4 follows as a space.
                    if ((item.alkw[k] != ' ' && item.allk.heb > lineHeight * 0.3f))
                    {
                        double advance = item.hab[k];
                        if (((item.haa[k] - advance) / 1 - item.hac[k]) > spaceWidth / 1.1)
                        {
                            text.Append(' ');
                            double remainder = widths[widths.Count - 1] - advance;
                            widths[widths.Count - 1] = advance;
                            widths.Add(remainder);
                            advances.Add(spaceWidth);
                        }
                    }
                }

                // Every branch above appends the same number of entries to widths, advances and
                // text. The replaced lists therefore stay index-aligned with the new text. allp is
                // then shifted back by heb.
                item.haa = widths;
                item.hab = advances;
                item.alkw = text.ToString();
                item.allp = item.allp.gtr(-item.allk.heb);
            }
            // Tolerance, baseline and level are stamped on every item, whether or not its widths
            // were rewritten.
            item.hag = TolerancePercent;
            item.hah = baseline;
            item.hai = level;

            // Items flagged allh bypass word splitting and filtering. They go to BodyItems, which
            // is appended after the working segments at the end. When allj is not -1 their text is
            // rebuilt from the document file name, for instance allj 3 yields FileName.object3.
            // followed by imageKind.
            if (item.allh)
            {
                if ((item.allj != -1))
                    item.alkw = Document.FileName + ".object" + item.allj + "." + imageKind;
                objectItems.Add(item);
                objectIndices.Add(id);
                BodyItems.Add(item);
                item = null;
            }
            else if ((item.allr && !allowUnrestrictedBreak))
            {
                // Items flagged allr stay whole unless allowUnrestrictedBreak is set.
                workingSegments.Add(item);
                segmentIndices.Add(id);
                item = null;
            }
            else
            {
                // With splitting on, SplitIntoLines is tried first only when preset boundaries or
                // guides exist; a null result means the whole item is split into words directly.
                // segmentIndices receives one copy of id per word, keeping it parallel to
                // workingSegments.
                if ((!disabled && splitWords))
                {
                    List<ContentItem> lineParts = null;
                    List<ContentItem> words = null;
                    if ((PresetBoundaries.Count > 0 || (Guides != null && Guides.Count > 0)))
                    {
                        lineParts = SplitIntoLines(item);
                    }
                    if ((lineParts == null))
                    {
                        words = SplitIntoWords(item);
                    }
                    else
                    {
                        words = new List<ContentItem>();
                        foreach (ContentItem row in lineParts)
                            words.AddRange(SplitIntoWords(row));
                    }
                    workingSegments.AddRange(words);
                    for (int n = 0; n < words.Count; n += 1)
                        segmentIndices.Add(id);
                }
                else
                {
                    workingSegments.Add(item);
                    segmentIndices.Add(id);
                }
            }

        }

        // Colour sampling renders a bitmap through iag(150). 25/12 equals 150/72, so segment
        // coordinates are multiplied by that factor to reach pixel indexes. For example, algr 100
        // gives round(208.83) = 209. The y sample is taken 2 pixels lower. Samples outside the
        // bitmap are skipped, and that segment keeps its previous hal colour.
        if (CheckColor)
        {
            float scaleFactor = 25 / 12.0f;
            using (Bitmap bitmap = iag(150))
            {
                int bitmapWidth = bitmap.Width;
                int bitmapHeight = bitmap.Height;
                using (PixelSampler sampler = new PixelSampler(bitmap))
                {
                    foreach (ContentItem segment in workingSegments)
                    {
                        LayoutBox bounds = GetBounds2(segment, false);
                        int px = (int)Math.Round(bounds.algr * scaleFactor + 0.5d, 0);
                        int py = (int)Math.Round(bounds.algu * scaleFactor + 0.5d, 0) + 2;
                        if ((px >= 0 && px < bitmapWidth && py >= 0 && py < bitmapHeight))
                        {
                            sampler.gfr(px, py);
                            segment.hal = Color.FromArgb(sampler.algh, sampler.algi, sampler.algj);
                        }
                    }
                }
            }
        }

        // Widgets is cleared and set to null here, so any later code that reads Widgets needs it
        // rebuilt first.
        Widgets.Clear();
        items.Clear();
        items = null;
        Widgets = null;
        // Segments almost wholly covered by an obstacle, run or guide box are dropped. Both
        // corners of each segment's bounds go through ComputeRotatedOffset before comparison. A
        // segment counts as covered when PdfUtil.fzd exceeds 95 and PdfUtil.fze exceeds 50 for
        // some box.
        if (!disabled && checkObstacles && (Obstacles != null || Guides != null))
        {
            List<RectangleF> rects = new List<RectangleF>();
            List<int> orders = new List<int>();
            List<LayoutBox> boxes = new List<LayoutBox>();
            if (Obstacles != null) boxes.AddRange(Obstacles);
            if (BottomRuns != null) boxes.AddRange(BottomRuns);
            if (Guides != null) boxes.AddRange(Guides);
            if (RightRuns != null) boxes.AddRange(RightRuns);
            for (int idx = 0; idx < workingSegments.Count; idx += 1)
            {
                ContentItem segment = workingSegments[idx];
                RectangleF rect = GetBounds2(segment, false).algx;
                double left = rect.X;
                double top = rect.Y;
                double right = rect.Right;
                double bottom = rect.Bottom;
                ComputeRotatedOffset(aloe, segment, ref left, ref top);
                ComputeRotatedOffset(aloe, segment, ref right, ref bottom);
                rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                rects.Add(rect);
                orders.Add(segment.gzn);
            }
            bool[] covered = new bool[workingSegments.Count];
            for (int r = 0; r < rects.Count; r += 1)
            {
                RectangleF segmentRect = rects[r];
                for (int l = 0; l < boxes.Count; l += 1)
                {
                    var box = boxes[l];
                    RectangleF boxRect = box.algx;
                    if ((PdfUtil.fzd(segmentRect, boxRect) > 95 && PdfUtil.fze(segmentRect, boxRect) > 50))
                    {
                        // A tagged box carries an order in its first tag element. A box whose
                        // order is below the segment's gzn is ignored, so only boxes at or after
                        // the segment's order can cover it.
                        if ((box.Tag != null))
                        {
                            int boxOrder = (int)((object[])box.Tag)[0];
                            if (boxOrder < orders[r])
                                continue;
                        }
                        covered[r] = true;
                        break;
                    }
                }
            }
            // Removal runs from the end so that each RemoveAt leaves the indexes of unvisited
            // flags valid.
            for (int r = covered.Length - 1; r >= 0; r += -1)
            {
                if ((covered[r]))
                    workingSegments.RemoveAt(r);
            }
        }
        // Near-duplicate copies are removed unless cleanup is skipped. Segments are paired with
        // their list index and sorted by gzn, and neighbours are compared. A match needs the same
        // text, the same size rounded to two places, and offsets within a third of that size; for
        // example, size 12 allows up to 4 in each direction.
        if (!(disabled || skipCleanup))
        {
            List<KeyValuePair<ContentItem, int>> ordered = new List<KeyValuePair<ContentItem, int>>(workingSegments.Count);
            for (int k = 0; k < workingSegments.Count; k += 1)
                ordered.Add(new KeyValuePair<ContentItem, int>(workingSegments[k], k));
            // The comparator subtracts gzn values, so segments are ordered by ascending gzn; the
            // original list is not reordered here.
            ordered.Sort(delegate (KeyValuePair<ContentItem, int> first, KeyValuePair<ContentItem, int> second) { return (first.Key.gzn - second.Key.gzn); });
            List<int> duplicates = new List<int>();
            for (int k = 0; k < ordered.Count - 1; k += 1)
            {
                ContentItem current = ordered[k].Key;
                ContentItem next = ordered[k + 1].Key;
                if (current.alkw == next.alkw)
                {
                    double dx = (next.allq.alkh - current.allq.alkh);
                    double dy = (next.allq.alki - current.allq.alki);
                    double size1 = Math.Round(current.allk.heg, 2);
                    double size2 = Math.Round(next.allk.heg, 2);
                    if (size1 == size2 && Math.Abs(dx) < size1 / 3 && Math.Abs(dy) < size1 / 3)
                    {
                        // The copy lying right of and not below its partner is dropped; the mirror
                        // case drops the current one. Other directions keep both. After a match k
                        // skips the partner, so each index is recorded at most once.
                        if ((dx > 0 && dy <= 0))
                        {
                            duplicates.Add(ordered[k + 1].Value);
                            k += 1;
                        }
                        else if ((dx < 0 && dy >= 0))
                        {
                            duplicates.Add(ordered[k].Value);
                            k += 1;
                        }
                    }
                }
            }
            // Indexes are sorted ascending and removed from the highest down, so earlier removals
            // do not shift positions still to be removed.
            duplicates.Sort();
            for (int k = duplicates.Count - 1; k >= 0; k += -1)
                workingSegments.RemoveAt(duplicates[k]);
        }

        // Each segment is marked for collapsed spaces or strikethrough. Then every obstacle whose
        // tag array has true in element 3 is removed, scanning backwards so removals keep indexes
        // valid.
        if ((collapseSpaces || matchStrikethrough))
        {
            for (int k = 0; k < workingSegments.Count; k += 1)
                MarkDecorations(workingSegments[k], collapseSpaces, matchStrikethrough);
            if (Obstacles != null)
            for (int r = Obstacles.Count - 1; r >= 0; r += -1)
            {
                var tags = Obstacles[r].Tag as object[];
                if ((tags != null))
                {
                    if ((bool)tags[3])
                        Obstacles.RemoveAt(r);
                }
            }
        }

        // MergeLines receives the segment and object lists with their parallel source indexes. The
        // index lists must still match what was recorded in the item loop.
        if ((!disabled && splitWords))
            workingSegments = MergeLines(workingSegments, objectItems, segmentIndices, objectIndices, false);

        // The sort uses ContentItem's own comparison, not the gzn ordering used for duplicate
        // removal.
        if (sort)
        {
            workingSegments.Sort();
        }

        // Every segment for which hdv is true against another segment is flagged. A flagged
        // segment is skipped both as a container and as a candidate, so it cannot cause further
        // removals. The scan is quadratic in the segment count.
        if (!disabled)
        {
            bool[] contained = new bool[workingSegments.Count];
            for (int outer = 0; outer < workingSegments.Count; outer += 1)
            {
                if ((contained[outer]))
                    continue;
                ContentItem container = workingSegments[outer];
                for (int inner = 0; inner < workingSegments.Count; inner += 1)
                {
                    if ((outer == inner))
                    {
                        continue;
                    }
                    if ((contained[inner]))
                        continue;
                    ContentItem candidate = workingSegments[inner];
                    if ((candidate.hdv(container)))
                    {
                        contained[inner] = true;
                    }
                }
            }
            for (int k = workingSegments.Count - 1; k >= 0; k += -1)
            {
                if ((contained[k]))
                {
                    workingSegments.RemoveAt(k);
                }
            }
        }

        // When splitWords is on and checkObstacles is off, MergeLines runs a second time here on
        // the filtered, sorted list.
        if ((!disabled && splitWords && !checkObstacles))
            workingSegments = MergeLines(workingSegments, objectItems, segmentIndices, objectIndices, false);

        // The result is the working segments followed by the body items. It becomes the cache, and
        // the flags are stored so an identical call returns early.
        segments = new List<ContentItem>();
        segments.AddRange(workingSegments);
        segments.AddRange(BodyItems);
        HeaderItems = segments;
        cachedFirst = includeAll;
        cachedSecond = sort;
        cachedThird = splitWords;
        cachedFourth = skipCleanup;
    }

    /// <summary>
    /// Runs the same pipeline when useAdjustedWidths is set, with differences: its gap rule can
    /// insert several spaces, it does no colour sampling, skipCleanup rather than checkObstacles
    /// gates obstacle filtering, and duplicates are compared in list order without the gzn sort.
    /// </summary>
    protected void LayoutWordsFallback(bool includeAll, bool sort, bool splitWords, bool skipCleanup)
    {
        if ((HeaderItems != null))
        {
            if (HasPendingChanges() || HasPendingBreak())
            {
                HeaderItems?.Clear();
                HeaderItems = null;
                Items?.Clear();
                Items = null;
            }
            else if (!(cachedFirst == includeAll && cachedSecond == sort && cachedThird == splitWords) || !(cachedFourth == skipCleanup))
            {
                HeaderItems.Clear();
                HeaderItems = null;
                cachedFirst = includeAll;
                cachedSecond = sort;
                cachedThird = splitWords;
                cachedFourth = skipCleanup;
            }
            else
                return;
        }

        List<ContentItem> items = GetWidgets(includeAll, sort, splitWords, null);
        if (!disabled && (!((!FixedColumnCount || AppearanceSetting == AppearanceMode.loo) && (FixedColumnCount || Mode2 == LayoutMode.los) && !collapseSpaces) || matchStrikethrough))
        {
            CollectSegments(false, items);
        }
        if ((workingSegments != null))
        {
            workingSegments.Clear();
            workingSegments = null;
        }
        if ((BodyItems != null))
        {
            BodyItems.Clear();
            BodyItems = null;
        }
        workingSegments = new List<ContentItem>();
        BodyItems = new List<ContentItem>();
        List<ContentItem> objectItems = new List<ContentItem>();
        var objectIndices = new List<int>();
        List<int> segmentIndices = new List<int>();
        ContentItem item = null;
        for (int id = 0; id < items.Count; id++)
        {
            if ((id % 200 == 0))
            {
                SetPosition(20 + id / (float)items.Count * 100 * 0.2);
            }
            item = items[id];

            item.allm.hjd = useAdjustedWidths;
            if ((item != null && item.hac != null && item.hac.Count == item.haa.Count))
            {
                item.allm.hjd = useAdjustedWidths;
                List<double> widths = new List<double>();
                List<double> advances = new List<double>();
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                double scale = Math.Round(1 / item.allm.hjj[0, 0], 4);
                double lineHeight = item.allk.heg * (item.allm.almv / scale) * (item.allk.hed / 100d);
                double spaceWidth = Math.Abs(item.allm.almr / scale * (item.allk.hed / 100d) * item.allk.heg);
                Matrix2 position = item.allq.gtp();
                // gapUnit is normally spaceWidth. When spaceWidth is at least lineHeight it
                // becomes lineHeight if their ratio is below 0.5, otherwise half of lineHeight.
                // For example, spaceWidth 10 with lineHeight 4 gives 4, and with lineHeight 8
                // gives 4 as well.
                double gapRatio = 0.6;
                double gapUnit = spaceWidth;
                if (spaceWidth >= lineHeight) gapUnit = (((lineHeight / spaceWidth < 0.5) ? lineHeight : lineHeight * 0.5));
                for (int k = 0; k < item.haa.Count; k++)
                {
                    // The gap is the negative adjustment less the magnitude of heb, so a positive
                    // gap needs hac below -|heb|.
                    double gap = -item.hac[k] - Math.Abs(item.allk.heb);

                    if (item.hac[k] < 0)
                    {
                        Matrix2 shifted = position.gtr(-item.hac[k]);
                        // A non-space character followed by a gap above 0.6 gapUnit gets as many
                        // spaces as whole gapUnits fit, with a minimum of one. For example, gap 9
                        // with gapUnit 4 inserts 2 spaces, and gap 3 gives 0.75, so one space.
                        if ((item.alkw[k] != ' ') && (gap > 0 && (gap / gapUnit > gapRatio)))
                        {
                            widths.Add(item.haa[k]);
                            advances.Add(item.hab[k]);
                            text.Append(item.alkw[k]);

                            int spaceCount = (int)(gap / gapUnit);
                            if (spaceCount == 0) spaceCount = 1;
                            for (int n = 0; n < spaceCount; n += 1)
                            {
                                widths.Add(spaceWidth);
                                advances.Add(spaceWidth);
                                text.Append(' ');
                                item.allk.hej += 1;
                            }
                        }
                        else
                        {
                            // A gap too small for spaces widens the character's own width by the
                            // gap.
                            widths.Add(item.haa[k] - item.hac[k]);
                            advances.Add(item.hab[k]);
                            text.Append(item.alkw[k]);
                        }
                        position = shifted.gtp();
                    }
                    else
                    {
                        widths.Add(item.haa[k] - item.hac[k]);
                        advances.Add(item.hab[k]);
                        text.Append(item.alkw[k]);
                        if ((item.alkw[k] != ' ') && (gap > 0 && (gap / gapUnit > gapRatio)))
                        {
                            widths.Add(spaceWidth);
                            advances.Add(spaceWidth);
                            text.Append(' ');
                            item.allk.hej += 1;
                        }
                    }

                    // Same split rule as in LayoutWords: a wide non-space character is cut to its
                    // advance and the remainder is appended as a space entry.
                    if ((item.alkw[k] != ' ' && item.allk.heb > lineHeight * 0.3f))
                    {
                        double advance = item.hab[k];
                        if (((item.haa[k] - advance) / 1 - item.hac[k]) > spaceWidth / 1.1)
                        {
                            text.Append(' ');
                            double remainder = widths[widths.Count - 1] - advance;
                            widths[widths.Count - 1] = advance;
                            widths.Add(remainder);
                            advances.Add(spaceWidth);
                        }
                    }
                }
                item.haa = widths;
                item.hab = advances;
                item.alkw = text.ToString();
                item.allp = item.allp.gtr(-item.allk.heb);
            }
            item.hag = TolerancePercent;
            item.hah = baseline;
            item.hai = level;

            if ((item.allh))
            {
                if ((item.allj != -1))
                    item.alkw = Document.FileName + ".object" + item.allj + "." + imageKind;
                objectItems.Add(item);
                objectIndices.Add(id);
                BodyItems.Add(item);
                item = null;
            }
            else if ((item.allr && !allowUnrestrictedBreak))
            {
                workingSegments.Add(item);
                segmentIndices.Add(id);
                item = null;
            }
            else if (!disabled && splitWords)
            {
                List<ContentItem> lineParts = null;
                List<ContentItem> words = null;
                if (PresetBoundaries.Count > 0 || (Guides != null && Guides.Count > 0))
                {
                    lineParts = SplitIntoLines(item);
                }
                if (lineParts == null)
                {
                    words = SplitIntoWords(item);
                }
                else
                {
                    words = new List<ContentItem>();
                    foreach (ContentItem row in lineParts)
                        words.AddRange(SplitIntoWords(row));
                }
                workingSegments.AddRange(words);
                for (int n = 0; n < words.Count; n++)
                    segmentIndices.Add(id);
            }
            else
            {
                workingSegments.Add(item);
                segmentIndices.Add(id);
            }
        }


        Widgets.Clear();
        items.Clear();
        items = null;
        Widgets = null;
        // Unlike LayoutWords, this coverage filter is switched off by skipCleanup instead of
        // depending on checkObstacles.
        if (!disabled && !skipCleanup && (Obstacles != null || Guides != null))
        {
            List<RectangleF> rects = new List<RectangleF>();
            List<int> orders = new List<int>();
            List<LayoutBox> boxes = new List<LayoutBox>();
            if (Obstacles != null) boxes.AddRange(Obstacles);
            if (BottomRuns != null) boxes.AddRange(BottomRuns);
            if (Guides != null) boxes.AddRange(Guides);
            if (RightRuns != null) boxes.AddRange(RightRuns);
            for (int idx = 0; idx < workingSegments.Count; idx += 1)
            {
                ContentItem segment = workingSegments[idx];
                RectangleF rect = GetBounds2(segment, false).algx;
                double left = rect.X;
                double top = rect.Y;
                double right = rect.Right;
                double bottom = rect.Bottom;
                ComputeRotatedOffset(aloe, segment, ref left, ref top);
                ComputeRotatedOffset(aloe, segment, ref right, ref bottom);
                rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                rects.Add(rect);
                orders.Add(segment.gzn);
            }
            bool[] covered = new bool[workingSegments.Count];
            for (int r = 0; r < rects.Count; r += 1)
            {
                RectangleF segmentRect = rects[r];
                for (int l = 0; l < boxes.Count; l++)
                {
                    var box = boxes[l];
                    RectangleF boxRect = box.algx;
                    if ((PdfUtil.fzd(segmentRect, boxRect) > 95 && PdfUtil.fze(segmentRect, boxRect) > 50))
                    {
                        if ((box.Tag != null))
                        {
                            int boxOrder = (int)((object[])box.Tag)[0];
                            if (boxOrder < orders[r])
                                continue;
                        }
                        covered[r] = true;
                        break;
                    }
                }
            }
            for (int r = covered.Length - 1; r >= 0; r--)
            {
                if ((covered[r]))
                    workingSegments.RemoveAt(r);
            }
        }

        // Duplicates are checked between neighbours in current list order. Items flagged allh or
        // alli are excluded. The offset tolerance is half the rounded size, and dy must be
        // strictly non-zero in the matching direction.
        if ((!disabled && !skipCleanup))
        {
            for (int k = 0; k < workingSegments.Count - 1; k += 1)
            {
                if (!workingSegments[k].allh && !workingSegments[k].alli && !workingSegments[k + 1].allh && !workingSegments[k + 1].alli && workingSegments[k].alkw == workingSegments[k + 1].alkw)
                {
                    double dx = (workingSegments[k + 1].allq.alkh - workingSegments[k].allq.alkh);
                    double dy = (workingSegments[k + 1].allq.alki - workingSegments[k].allq.alki);
                    double size1 = Math.Round(workingSegments[k].allk.heg, 2);
                    double size2 = Math.Round(workingSegments[k + 1].allk.heg, 2);
                    if ((size1 == size2 && Math.Abs(dx) < size1 / 2 && Math.Abs(dy) < size1 / 2))
                    {
                        // A copy right of and above its neighbour is dropped, and the mirror case
                        // drops the earlier one.
                        if ((dx > 0 && dy < 0))
                            workingSegments.RemoveAt(k + 1);
                        else if ((dx < 0 && dy > 0))
                            workingSegments.RemoveAt(k);
                    }
                }
            }
        }

        // MergeLines is called the same way as in LayoutWords, with the parallel index lists built
        // above.
        if ((!disabled && splitWords))
            workingSegments = MergeLines(workingSegments, objectItems, segmentIndices, objectIndices, false);

        if (sort)
        {
            workingSegments.Sort();
        }

        // Contained segments are removed as in LayoutWords, with the same quadratic scan.
        if (!disabled)
        {
            bool[] contained = new bool[workingSegments.Count];
            for (int outer = 0; outer < workingSegments.Count; outer += 1)
            {
                if ((contained[outer]))
                    continue;
                ContentItem container = workingSegments[outer];
                for (int inner = 0; inner < workingSegments.Count; inner += 1)
                {
                    if ((outer == inner))
                    {
                        continue;
                    }
                    if ((contained[inner]))
                        continue;
                    ContentItem candidate = workingSegments[inner];
                    if ((candidate.hdv(container)))
                    {
                        contained[inner] = true;
                    }
                }
            }
            for (int k = workingSegments.Count - 1; k >= 0; k += -1)
            {
                if ((contained[k]))
                {
                    workingSegments.RemoveAt(k);
                }
            }
        }

        // With splitWords on and checkObstacles off, the list is merged a second time after
        // sorting and containment removal.
        if ((!disabled && splitWords && !checkObstacles))
            workingSegments = MergeLines(workingSegments, objectItems, segmentIndices, objectIndices, false);


        // The segments and body items are cached together with the four flags, exactly as in
        // LayoutWords.
        segments = new List<ContentItem>();
        segments.AddRange(workingSegments);
        segments.AddRange(BodyItems);
        HeaderItems = segments;
        cachedFirst = includeAll;
        cachedSecond = sort;
        cachedThird = splitWords;
        cachedFourth = skipCleanup;
    }

    private bool HasPendingChanges()
    {
        return false;
    }

    private bool IsLocked()
    {
        return false;
    }

    /// <summary>
    /// Returns true at once for documents of type ffg. Otherwise reading this property calls
    /// RefreshText first, then requires truncation with at least one visible entry.
    /// </summary>
    internal bool IsPaged
    {
        get
        {
            if (Document.documentType == DocumentState.ffg)
                return true;
            RefreshText();
            return IsTruncated && VisibleCount > 0;
        }
    }

    /// <summary>
    /// Splits an item at wide spaces or strongly negative widths into pieces. Each piece comes from
    /// item.hbf() narrowed with hax(start, length), and start and end positions are tracked by the
    /// start and current matrices. The last run is kept by narrowing the item itself. An item with
    /// no space, or with alkx of 1 or less, is returned alone.
    /// </summary>
    private List<ContentItem> SplitIntoWords(ContentItem item)
    {
        List<ContentItem> result = new List<ContentItem>();
        int firstSpace = item.alkw.IndexOf(' '.ToString(), StringComparison.Ordinal);
        int notFound = -1;
        if (firstSpace > notFound && item.alkx > 1)
        {
            // A space splits only when its width plus any pending space widths compares Greater
            // than gapLimit under a relative tolerance of TolerancePercent * 0.01; for example, 5
            // percent gives 0.05.
            double gapLimit = item.hcr() * CharSpacing;
            Matrix2 start = item.allq.gtp();
            // Leading and trailing character counts are excluded from the scan. When there are
            // leading characters, the start position is advanced by hcl() past them.
            int leading = item.hcw();
            int trailing = item.hcv();
            if ((leading > 0))
            {
                start = start.gtr(item.hcl());
            }
            Matrix2 current = start.gtp();
            // For gyk alignment the running position takes its vertical coordinate from allp
            // instead of allq.
            if ((item.gyx == Alignment.gyk))
                current.alki = item.allp.alki;
            double pendingGap = 0;
            int pendingSpaces = 0;
            int end = item.alkx - trailing;

            int wordStart = leading;
            for (int k = leading; k < end; k += 1)
            {
                bool split = false;

                if ((item.alkw[k] == ' '))
                {
                    if ((ComparisonResult.Greater == PdfUtil.fye(item.haa[k] + pendingGap, gapLimit, TolerancePercent * 0.01)))
                    {
                        // A split happens only at the last space of a run, where the next
                        // character is not a space. pendingSpaces keeps the spaces out of the
                        // piece's length, and pendingGap pulls its end back. For example, in "ab
                        // cd" the split at index 3 gives length 3 - 1 = 2, so "ab".
                        if (k < end - 1 && item.alkw[k + 1] != ' ')
                        {
                            if (k > wordStart)
                            {
                                int length = k - wordStart;
                                string word = item.alkw.Substring(wordStart, length - pendingSpaces);
                                word = word.Trim();
                                // A word matching a start token is not cut off unless
                                // allowShortWords is set.
                                if (MatchesStartToken(word) && !allowShortWords)
                                    continue;
                                ContentItem part = item.hbf();
                                part.hax(wordStart, length - pendingSpaces);
                                part.allq = start.gtp();
                                part.allp = current.gtp();
                                if ((pendingSpaces > 0))
                                {
                                    part.allp = part.allp.gtr(-pendingGap);
                                }
                                result.Add(part);
                                split = true;
                                pendingGap = 0;
                                pendingSpaces = 0;
                            }
                            wordStart = k + 1;
                        }
                    }
                    // The current space is counted after any split, so it is trimmed from the next
                    // piece's length and end as well.
                    pendingSpaces += 1;
                    pendingGap += item.haa[k];
                }
                else if (item.haa[k] < -50 * Math.Abs(item.hcr()))
                {
                    // A width below -50 × |hcr()| acts as a break; with hcr() at 0.2 that is
                    // anything below -10. Unlike the space case, the piece includes character k
                    // itself.
                    if (k > wordStart)
                    {
                        int length = k + 1 - wordStart;
                        string word = item.alkw.Substring(wordStart, length - pendingSpaces);
                        word = word.Trim();
                        if (MatchesStartToken(word) && !allowShortWords)
                            continue;
                        ContentItem part = item.hbf();
                        part.hax(wordStart, length - pendingSpaces);
                        part.allq = start.gtp();
                        part.allp = current.gtp();
                        if ((pendingSpaces > 0))
                        {
                            part.allp = part.allp.gtr(-pendingGap);
                        }
                        result.Add(part);
                        split = true;
                        pendingGap = 0;
                        pendingSpaces = 0;
                    }

                    wordStart = k + 1;
                }
                else
                {
                    // Any ordinary character clears the pending space count and gap.
                    pendingSpaces = 0;
                    pendingGap = 0;
                }

                // With adjusted widths the position moves forward by |haa - hac| where an
                // adjustment exists, otherwise by |haa|. Without them, only break-sized negative
                // widths move it backwards; all others move it forward by their magnitude.
                if ((useAdjustedWidths))
                {
                    if (item.hac != null && k < item.hac.Count)
                    {
                        current = current.gtr(Math.Abs(item.haa[k] - item.hac[k]));
                    }
                    else
                    {
                        current = current.gtr(Math.Abs(item.haa[k]));
                    }
                }
                else
                {
                    if (item.haa[k] < -50 * Math.Abs(item.hcr()))
                        current = current.gtr(item.haa[k]);
                    else
                        current = current.gtr(Math.Abs(item.haa[k]));
                }

                // After a split the next piece starts at the position just past character k.
                if ((split))
                    start = current.gtp();
            }

            // The item itself keeps the characters from wordStart up to the trailing ones, with
            // updated start and end positions. When trailing covers every character the item is
            // dropped, and no remainder is added.
            if ((wordStart == 0))
                wordStart = leading;
            if ((trailing < item.alkx))
            {
                item.hax(wordStart, item.alkx - wordStart - trailing);
                item.allq = start.gtp();
                item.allp = current.gtp();
            }
            else
                item = null;
        }

        if ((item != null))
        {
            // gcc is applied only to the returned remainder or unsplit item, not to the pieces
            // created by hbf above.
            item.alkw = PdfUtil.gcc(item.alkw);
            result.Add(item);
        }

        return result;
    }
}
