/*
 * Turns the raw text runs from CollectAnnotations into the page's word list and image list, then
 * filters and orders them into Result. BuildLayout and BuildLayoutCompact follow the same steps: a
 * cache check, a per-glyph width rebuild that inserts spaces, word splitting, overlap and
 * duplicate removal, ReflowLines and an optional sort. They differ in how gaps become spaces and
 * how duplicates are found, and BuildLayout hands off to the compact variant when Mirrored is set.
 * streamPositions is kept index for index with Words so ReflowLines can map each word back to its
 * source run. The four recorded flags and InputRuns act as a cache, so a repeat call with the same
 * flags returns at once unless IsBusy or HasNoText reports true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal partial class TextLayout : IDisposable
{
    /// <summary>
    /// Builds Words, Images and Result for the given flags and stores Result in InputRuns as the
    /// cache; nothing is returned. splitWords enables segment and word splitting and ReflowLines,
    /// sortWords sorts the final words, keepDuplicates skips the stacked-letter removal, and
    /// includeAll is passed to CollectAnnotations and recorded for the cache check.
    /// </summary>
    protected void BuildLayout(bool includeAll, bool sortWords, bool splitWords, bool keepDuplicates)
    {
        // Mirrored layouts go entirely through BuildLayoutCompact, which has its own cache check,
        // so none of the code below runs for them.
        if (this.Mirrored)
        {
            this.BuildLayoutCompact(includeAll, sortWords, splitWords, keepDuplicates);
            return;
        }

        // A non-null InputRuns is the result of an earlier build. It is discarded when IsBusy or
        // HasNoText reports true, rebuilt when any of the four flags differs from those recorded
        // with it, and otherwise reused by returning at once.
        if (this.InputRuns != null)
        {
            if (this.IsBusy() || this.HasNoText())
            {
                // CacheExtra is dropped only in this branch; a flag change alone keeps it.
                this.InputRuns?.Clear();
                this.InputRuns = null;
                this.CacheExtra?.Clear();
                this.CacheExtra = null;
            }
            else if (this.cachedFirst != includeAll || this.cachedSecond != sortWords || this.cachedThird != splitWords || this.cachedFourth != keepDuplicates)
            {
                // InputRuns is the same list object as Result (it is assigned at the end of this
                // method), so clearing it here also empties the previous Result.
                this.InputRuns.Clear();
                this.InputRuns = null;
                this.cachedFirst = includeAll;
                this.cachedSecond = sortWords;
                this.cachedThird = splitWords;
                this.cachedFourth = keepDuplicates;
            }
            else
            {
                return;
            }
        }

        // Each run's index in this list is the value that streamPositions and chinPositions record
        // below.
        List<TextRun2> runs = this.CollectAnnotations(includeAll, sortWords, splitWords, null);

        if (this.Words != null)
        {
            this.Words.Clear();
            this.Words = null;
        }

        if (this.Images != null)
        {
            this.Images.Clear();
            this.Images = null;
        }

        // Words and Images are rebuilt from scratch each time; the old lists are cleared first, so
        // any other holder of them sees them empty.
        this.Words = new List<TextRun2>();
        this.Images = new List<TextRun2>();

        // obj and chinPositions collect image runs and their run indexes. streamPositions holds,
        // for each entry in Words, the index of the run it came from, and each later removal from
        // Words removes the same index from it.
        List<TextRun2> obj = new List<TextRun2>();
        List<int> streamPositions = new List<int>();
        List<int> chinPositions = new List<int>();
        TextRun2 run = null;
        for (int index = 0; index < runs.Count; index++)
        {
            // Progress is reported every 200 runs and mapped into the range 20 to 40; for example,
            // index 200 of 400 runs gives 20 + 0.5 * 100 * 0.2 = 30.
            if (index%200 == 0) this.UpdatePosition(20 + (float) index/(float) runs.Count*100*0.2);
            run = runs[index];

            // Glyph widths are rebuilt only when hqo has exactly one entry per entry in hqm; other
            // runs keep their widths and content as they are.
            if (run != null && run.hqo != null && run.hqo.Count == run.hqm.Count)
            {
                run.apfl.hzr = Mirrored;
                List<double> widths = new List<double>();
                List<double> heights = new List<double>();
                StringBuilder hs = new StringBuilder();
                // ohei is the reciprocal of the first matrix entry, rounded to four places. oWidth
                // and fontSpaceWidth divide the font's apgw and apgr by it and scale them by hus
                // and by hup as a percentage; only fontSpaceWidth is made non-negative.
                double ohei = Math.Round((double)1 / run.apfl.hzx[0, 0], 4);
                double oWidth = run.apfj.hus * (run.apfl.apgw / ohei) * run.apfj.hup / 100;
                double fontSpaceWidth = Math.Abs((run.apfl.apgr / ohei) * run.apfj.hup / 100 * run.apfj.hus);
                Matrix3 position = run.apfp.newCopy();
                // containsSpace picks the gap test used below: runs that already hold a space
                // compare a gap with a character width, and runs without one compare it with the
                // smaller space width.
                bool containsSpace = false;
                for (int i = 0; i < run.Content.Length; i++)
                {
                    if (run.Content[i] == ' ')
                    {
                        containsSpace = true;
                        break;
                    }
                }
                // Glyphs are walked only up to the smaller of apew and the hqm count, so widths
                // beyond apew are dropped when hqm is replaced.
                int length = Math.Min(run.apew, run.hqm.Count);
                for (int j = 0; j < length; j++)
                {
                    // fontsize is recomputed for each glyph from huw scaled by hup percent and
                    // then measured through the current position matrix, so it follows the
                    // position as it moves.
                    double fontsize = run.apfj.huw*(run.apfj.hup/100d);
                    Matrix3 k = position.hkd(fontsize);
                    fontsize = k.hjs(position);

                    double chWidth = fontsize*0.45f;
                    // A non-positive estimate becomes double.MaxValue, so spaceWidth / chWidth can
                    // never exceed 1.5 and the space-containing test inserts nothing.
                    if (chWidth <= 0) chWidth = double.MaxValue;

                    // The last glyph subtracts no adjustment, because chinWidth is 0 for it.
                    double chinWidth = j < run.hqm.Count - 1 ? run.hqo[j] : 0;

                    // s is the smaller of the two space widths. For example, with fontSpaceWidth
                    // 250 and oWidth 300, s is 250, and hqo = -150 gives 150 / 250 = 0.6 > 0.4, so
                    // a run with no space of its own gets one here.
                    double s = Math.Min(fontSpaceWidth, oWidth);
                    // A negative hqo entry is treated as extra distance after the glyph: position
                    // is moved across it, and the distance either becomes its own space entry or
                    // is folded into the glyph's width.
                    if (run.hqo[j] < 0)
                    {
                        Matrix3 shifted = position.hkd(-run.hqo[j]);
                        double spaceWidth = shifted.hjs(position);
                        if ((containsSpace && spaceWidth/chWidth > 1.5) ||
                            (!containsSpace && (-run.hqo[j])/s > 0.4))
                        {
                            // The glyph keeps its own width and the gap becomes a separate space
                            // entry of width -hqo, with fontSpaceWidth as its hqn entry; huv grows
                            // by one for each inserted space.
                            widths.Add(run.hqm[j]);
                            heights.Add(run.hqn[j]);
                            hs.Append(run.Content[j]);

                            widths.Add(-run.hqo[j]);
                            heights.Add(fontSpaceWidth);
                            hs.Append(' ');
                            run.apfj.huv++;
                        }
                        else
                        {
                            // Without a space, subtracting the negative adjustment widens the
                            // glyph to cover the gap; for example, width 500 with hqo -80 becomes
                            // 580, except on the last glyph, where chinWidth is 0.
                            widths.Add(run.hqm[j] - chinWidth);
                            heights.Add(run.hqn[j]);
                            hs.Append(run.Content[j]);
                        }
                        position = shifted.newCopy();
                    }
                    else if (run.hqo[j] > 0)
                    {
                        // For positive adjustments, position moves back by hqo. advance is hqm
                        // rescaled by hup percent, and only its sign matters: a zero advance
                        // stores 1 - hqo as the width, while positive and negative advances both
                        // store hqm - chinWidth.
                        double advance = run.hqm[j]*100/run.apfj.hup;
                        position = position.hkd(-run.hqo[j]);
                        if (advance > 0)
                        {
                            widths.Add(run.hqm[j] - chinWidth);
                        }
                        else if (advance == 0)
                        {
                            widths.Add(1 - run.hqo[j]);
                        }
                        else
                        {
                            widths.Add(run.hqm[j] - chinWidth);
                        }
                        heights.Add(run.hqn[j]);
                        hs.Append(run.Content[j]);
                    }
                    else
                    {
                        // A zero adjustment leaves position where it is, and chinWidth is also
                        // zero, so the width is stored unchanged.
                        widths.Add(run.hqm[j] - chinWidth);
                        heights.Add(run.hqn[j]);
                        hs.Append(run.Content[j]);
                    }

                    // When hun exceeds 30 percent of oWidth, a non-space glyph is split if its
                    // width minus its hqn value minus its adjustment exceeds fontSpaceWidth / 1.1.
                    // The last width becomes the hqn value and the remainder becomes a space
                    // entry; for example, width 900, hqn 300, hqo 0 and fontSpaceWidth 250 give
                    // 600 > 227, so 900 becomes 300 followed by a space of 600.
                    if (run.Content[j] != ' ' && run.apfj.hun > oWidth*0.3f)
                    {
                        double pre = run.hqn[j];
                        if ((run.hqm[j] - pre)/1d - run.hqo[j] > fontSpaceWidth/1.1)
                        {
                            hs.Append(' ');

                            double tmp = widths[widths.Count - 1] - pre;
                            widths[widths.Count - 1] = pre;
                            widths.Add(tmp);
                            heights.Add(fontSpaceWidth);
                        }
                    }
                }
                // The rebuilt lists replace the run's own, so hqm, hqn and Content have one entry
                // per character, including inserted spaces; apfo is then shifted back by hun.
                run.hqm = widths;
                run.hqn = heights;
                run.Content = hs.ToString();
                run.apfo = run.apfo.hkd(-run.apfj.hun);
            }

            // Every run, rebuilt or not, is stamped with the layout's current offsets and angle
            // before it is classified.
            run.hqs = OffsetX2;
            run.hqt = OffsetY2;
            run.hqu = Angle;

            // Each run takes one of three paths. Image runs go to Images and obj. Runs with apfq
            // go to Words unsplit unless IncludeHidden is set. All others are split into words
            // when layout is on and splitWords is requested.
            if (run.apfg)
            {
                // if we want images as text
                if (run.apfi != -1) run.Content = Source.aoxg + ".object" + run.apfi + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat);

                // Image runs are recorded with their run index in chinPositions, parallel to obj,
                // for ReflowLines. They never enter Words, so none of the word filters below touch
                // them.
                obj.Add(run);
                chinPositions.Add(index);

                this.Images.Add(run);

                run = null;
                continue;
            }
            else if (run.apfq && !IncludeHidden)
            {
                this.Words.Add(run);
                streamPositions.Add(index);

                run = null;
                continue;
            }
            else
            {
                // replace big spaces with envelope blocks
                if (!SkipLayout & splitWords)
                {
                    // When column boundaries or segments exist, SplitSegment may cut the run
                    // first. A null result means the whole run goes to SplitWords; otherwise each
                    // segment is split separately.
                    List<TextRun2> segments = null;
                    List<TextRun2> envelopes = null;

                    if (this.ColumnBoundaries.Count > 0 || this.Segments != null && this.Segments.Count > 0)
                    {
                        segments = SplitSegment(run);
                    }
                    if (segments == null)
                    {
                        envelopes = SplitWords(run);
                    }
                    else
                    {
                        envelopes = new List<TextRun2>();
                        foreach (TextRun2 segment in segments)
                        {
                            envelopes.AddRange(SplitWords(segment));
                        }
                    }

                    this.Words.AddRange(envelopes);

                    // One streamPositions entry is added per produced word, and all of them point
                    // at the same source run index.
                    for (int idx = 0; idx < envelopes.Count; idx++)
                    {
                        streamPositions.Add(index);
                    }

                }
                else
                {
                    this.Words.Add(run);
                    streamPositions.Add(index);
                }
            }
        } // end of chars loop
        // Each word's colour is sampled from a 150 dpi preview: bounds are scaled by 150/72, 0.5
        // is added before rounding, and y is offset by 2 pixels. A word at apaq 100 and apat 50
        // samples pixel (209, 107).
        if (MatchWidth)
        {
            // determine the text color from a rendered preview
            const float defaultDPI = 2.0833333f; // 150 dpi / 72
            using (Bitmap bmp = this.RenderPreview(150))
            {
                int width = bmp.Width, height = bmp.Height;
                using (gw pixels = new gw(bmp))
                {
                    foreach (TextRun2 word in this.Words)
                    {
                        Bounds bounds = this.ComputeBounds(word, false);

                        int px = (int)Math.Round(bounds.apaq * defaultDPI + 0.5, 0);
                        int py = (int)Math.Round(bounds.apat * defaultDPI + 0.5, 0) + 2; // y moved a little bit up
                        // Words whose sample point falls outside the bitmap keep their existing
                        // hqx colour.
                        if (px >= 0 && px < width && py >= 0 && py < height)
                        {
                            // SetPixel is too slow
                            pixels.gwe(px, py);
                            // gwe reads the pixel at (px, py) into apag, apah and apai, which are
                            // used as red, green and blue.
                            word.hqx = Color.FromArgb(pixels.apag, pixels.apah, pixels.apai);
                        }
                    }
                }
            }
        }

        // The raw run list and Annotations are emptied and released here, so the later steps work
        // only on Words, Images and obj.
        Annotations.Clear();
        runs.Clear();
        runs = null;
        Annotations = null;

        // A word is dropped when its rectangle scores above 95 with gpr and above 50 with gps
        // against any block, figure, segment or stamp. This step runs only when Blocks or Segments
        // exist; Figures and Stamps add cells only then.
        if (!SkipLayout & CheckOverlaps && (this.Blocks != null || this.Segments != null))
        {
            List<RectangleF> rects = new List<RectangleF>();
            List<int> alsRealIndexes = new List<int>();
            List<Bounds> cells = new List<Bounds>();
            if (this.Blocks != null) cells.AddRange(this.Blocks);
            if (this.Figures != null) cells.AddRange(this.Figures);
            if (this.Segments != null) cells.AddRange(this.Segments);
            if (this.Stamps != null) cells.AddRange(this.Stamps);

            for (int w = 0; w < this.Words.Count; w++)
            {
                TextRun2 word = this.Words[w];
                RectangleF rect = this.ComputeBounds(word, false).apaw;

                double left = rect.X;
                double top = rect.Y;
                double right = rect.Right;
                double bottom = rect.Bottom;
                // Both corners go through ivp with apii, and the rectangle is rebuilt from the
                // adjusted corners, so its size is the difference of the adjusted values.
                this.ivp(this.apii, word, ref left, ref top);
                this.ivp(this.apii, word, ref right, ref bottom);
                rect = new RectangleF((float)left, (float)top, (float)(right-left), (float)(bottom-top));
                rects.Add(rect);
                // hpz is kept for each rectangle so a cell's tag can be compared with the word's
                // own index.
                alsRealIndexes.Add(word.hpz);
            }

            bool[] covered = new bool[this.Words.Count];
            for (int r = 0; r < rects.Count; r++)
            {
                RectangleF wordRect = rects[r];

                for (int q = 0; q < cells.Count; q++)
                {
                    Bounds cell = cells[q];
                    RectangleF cellRect = cell.apaw;

                    if (PdfValueParser.gpr(wordRect, cellRect) > 95 && PdfValueParser.gps(wordRect, cellRect) > 50)
                    {
                        // A tagged cell covers only words whose hpz is not greater than the index
                        // in tag[0]; for example, a cell tagged 5 covers a word with hpz 5 but not
                        // one with hpz 6.
                        if (cell.Tag != null)
                        {
                            var tag = (object[])cell.Tag;
                            int previousBoxIdx = (int)tag[0];
                            if (previousBoxIdx < alsRealIndexes[r]) continue;
                        }
                        covered[r] = true;
                        break;
                    }
                }
            }

            // Removal runs from the end so earlier indexes stay valid, and each removal is
            // mirrored in streamPositions.
            for (int r = covered.Length - 1; r >= 0; r--)
            {
                if (covered[r])
                {
                    this.Words.RemoveAt(r);
                    streamPositions.RemoveAt(r);
                }
            }
        }

        // Words are ordered by x and then y, with both directions reversed when the first run's
        // apfn has the iwn flag. Each adjacent pair with equal content, equal rounded size and
        // offsets under a third of that size then loses one member.
        if (!SkipLayout & !keepDuplicates)
        {
            // remove double letters
            List<KeyValuePair<TextRun2, int>> doubleDetector = new List<KeyValuePair<TextRun2, int>>(this.Words.Count);
            // Each word is paired with its index before sorting, so removals can be applied to
            // Words and streamPositions afterwards.
            for (int i = 0; i < this.Words.Count; i++) doubleDetector.Add(new KeyValuePair<TextRun2, int>(this.Words[i], i));
            doubleDetector.Sort(delegate(KeyValuePair<TextRun2, int> first, KeyValuePair<TextRun2, int> second)
            {
                double deltaX, deltaY;
                deltaX = second.Key.apfp.apeg - first.Key.apfp.apeg;
                deltaY = second.Key.apfp.apeh - first.Key.apfp.apeh;

                deltaX *= ((first.Key.apfn & Sign.iwn) == Sign.iwn) ? -1 : 1;
                deltaY *= ((first.Key.apfn & Sign.iwn) == Sign.iwn) ? -1 : 1;
                // x decides first; y only breaks ties where x is exactly equal.
                return deltaX > 0 ? 1 : deltaX < 0 ? -1 : deltaY > 0 ? 1 : deltaY < 0 ? -1 : 0;
            });

            List<int> rem = new List<int>();
            for (int i = 0; i < doubleDetector.Count - 1; i++)
            {
                TextRun2 ss1 = doubleDetector[i].Key, ss2 = doubleDetector[i + 1].Key;
                if (ss1.Content != ss2.Content) continue;
                double deltaX = ss2.apfp.apeg - ss1.apfp.apeg;
                double deltaY = ss2.apfp.apeh - ss1.apfp.apeh;
                // Size is hus times apei, rounded to two places, so with size 12 both offsets must
                // be under 4. For example, equal runs at x 100 and 101.5 with the same y give
                // deltaX 1.5 and deltaY 0, so the second run is removed.
                double sizeLetter1 = Math.Round(ss1.apfj.hus*ss1.apfp.apei, 2);
                double sizeLetter2 = Math.Round(ss2.apfj.hus*ss2.apfp.apei, 2);
                if (sizeLetter1 == sizeLetter2 && Math.Abs(deltaX) < sizeLetter1/3 &&
                    Math.Abs(deltaY) < sizeLetter1/3)
                {
                    // If x grows while y does not grow, the later member is removed; if x shrinks
                    // while y does not shrink, the earlier one is removed; other combinations keep
                    // both. After a removal, i skips past the pair, so each word is in at most one
                    // pair and rem holds no index twice.
                    if (deltaX > 0 && deltaY <= 0)
                    {
                        rem.Add(doubleDetector[i + 1].Value);
                        i++;
                    }
                    else if (deltaX < 0 && deltaY >= 0)
                    {
                        rem.Add(doubleDetector[i].Value);
                        i++;
                    }
                }
            }

            // Indexes are sorted and removed from the highest down, so each RemoveAt leaves the
            // remaining indexes valid.
            rem.Sort();
            for (int i = rem.Count - 1; i >= 0; i--)
            {
                this.Words.RemoveAt(rem[i]);
                streamPositions.RemoveAt(rem[i]);
            }
        }

        // ResetSegment runs on every word with the two match flags. Afterwards, blocks whose tag
        // holds true in slot 3 are removed from Blocks, walking backwards so indexes stay valid.
        if (MatchUnderline || MatchStrikeout)
        {
            for (int w = 0; w < this.Words.Count; w++) this.ResetSegment(this.Words[w], MatchUnderline, MatchStrikeout);
            for (int k = this.Blocks.Count - 1; k >= 0; k--)
            {
                var tag = this.Blocks[k].Tag as object[];
                if (tag != null && (bool)tag[3]) this.Blocks.RemoveAt(k);
            }
        }

        // ReflowLines receives the words with their run indexes and the images with theirs, and
        // its result replaces Words.
        if (!SkipLayout & splitWords)
            this.Words = ReflowLines(this.Words, obj, streamPositions, chinPositions, false);

        if (sortWords)
        {
            // Sorting uses the default comparison of TextRun2.
            this.Words.Sort();
        }

        if (!SkipLayout)
        {
            // Each unmarked word i marks every other unmarked word j for which
            // Words[j].huh(Words[i]) holds. A marked word is neither tested again nor used to mark
            // others, so when two words each satisfy huh for the other, the one reached first by i
            // survives. The cost grows with the square of the word count.
            bool[] chinIndicesToRemove = new bool[this.Words.Count];
            for (int i = 0; i < this.Words.Count; i++)
            {
                if (chinIndicesToRemove[i]) continue;
                TextRun2 cur = this.Words[i];
                for (int j = 0; j < this.Words.Count; j++)
                {
                    if (i == j) continue;
                    if (chinIndicesToRemove[j]) continue;
                    TextRun2 next = this.Words[j];
                    if (next.huh(cur))
                    {
                        chinIndicesToRemove[j] = true;
                    }
                }
            }
            for (int i = this.Words.Count - 1; i >= 0; i--)
            {
                if (chinIndicesToRemove[i])
                {
                    this.Words.RemoveAt(i);
                    streamPositions.RemoveAt(i);
                }
            }
        }
        // When splitWords is set and CheckOverlaps is off, ReflowLines runs a second time on the
        // already reflowed and filtered words.
        if (!SkipLayout & splitWords && !CheckOverlaps)
        {
            this.Words = ReflowLines(this.Words, obj, streamPositions, chinPositions, false);
        }
        // Result is the kept words followed by all images, so images come after text. With
        // ExcludeFlagged, words whose apfa is set are left out.
        this.Result = new List<TextRun2>();

        if (this.Words != null && ExcludeFlagged)
        {
            for (int w = 0; w < this.Words.Count; w++)
            {
                if (!this.Words[w].apfa)
                    this.Result.Add(this.Words[w]);
            }
        }
        else
        {
            this.Result.AddRange(this.Words);
        }
        this.Result.AddRange(this.Images);

        // The flags are recorded and Result itself becomes the cache, so the next call with the
        // same flags returns without touching it.
        this.cachedFirst = includeAll;
        this.cachedSecond = sortWords;
        this.cachedThird = splitWords;
        this.cachedFourth = keepDuplicates;
        this.InputRuns = this.Result;
    }

    ///<summary>
    /// Gets renderer page characters
    /// </summary>
    protected void BuildLayoutCompact(bool includeAll, bool sortWords, bool splitWords, bool keepDuplicates)
    {
        // Follows the same steps as BuildLayout for Mirrored layouts, with these differences: a
        // gap rule that can insert several spaces, no colour sampling or underline handling,
        // overlap removal tied to keepDuplicates rather than CheckOverlaps, and a neighbour-only
        // duplicate check.
        if (this.InputRuns != null)
        {
            if (this.IsBusy() || this.HasNoText())
            {
                this.InputRuns?.Clear();
                this.InputRuns = null;
                this.CacheExtra?.Clear();
                this.CacheExtra = null;
            }
            else if (this.cachedFirst != includeAll || this.cachedSecond != sortWords || this.cachedThird != splitWords || this.cachedFourth != keepDuplicates)
            {
                this.InputRuns.Clear();
                this.InputRuns = null;
                this.cachedFirst = includeAll;
                this.cachedSecond = sortWords;
                this.cachedThird = splitWords;
                this.cachedFourth = keepDuplicates;
            }
            else
            {
                return;
            }
        }

        List<TextRun2> runs = this.CollectAnnotations(includeAll, sortWords, splitWords, null);

        if (this.Words != null)
        {
            this.Words.Clear();
            this.Words = null;
        }

        if (this.Images != null)
        {
            this.Images.Clear();
            this.Images = null;
        }

        this.Words = new List<TextRun2>();
        this.Images = new List<TextRun2>();

        List<TextRun2> obj = new List<TextRun2>();
        List<int> streamPositions = new List<int>();
        List<int> chinPositions = new List<int>();
        TextRun2 run = null;
        for (int index = 0; index < runs.Count; index++)
        {
            if (index%200 == 0) this.UpdatePosition(20 + (float) index/(float) runs.Count*100*0.2);
            run = runs[index];
            // hzr is set from Mirrored on every run, not only on the runs whose widths are
            // rebuilt.
            run.apfl.hzr = Mirrored;
            if (run != null && run.hqo != null && run.hqo.Count == run.hqm.Count)
            {
                run.apfl.hzr = Mirrored;
                List<double> widths = new List<double>();
                List<double> heights = new List<double>();
                StringBuilder hs = new StringBuilder();
                double ohei = Math.Round((double)1 / run.apfl.hzx[0, 0], 4);
                double oWidth = run.apfj.hus * (run.apfl.apgw / ohei) * run.apfj.hup / 100;
                double fontSpaceWidth = Math.Abs((run.apfl.apgr / ohei) * run.apfj.hup / 100 * run.apfj.hus);
                Matrix3 position = run.apfp.newCopy();
                // minSpace is the unit a gap is measured in. It is fontSpaceWidth, unless that is
                // at least oWidth: then it is oWidth when oWidth is under half of it, and half of
                // oWidth otherwise. For example, 500 and 200 give 200, while 300 and 250 give 125.
                double delLimit = 0.6;
                double minSpace = fontSpaceWidth;
                if (fontSpaceWidth >= oWidth) minSpace = oWidth/fontSpaceWidth < 0.5 ? oWidth : oWidth*0.5;
                // Unlike BuildLayout, every hqm entry is walked, whatever apew is.
                for (int j = 0; j < run.hqm.Count; j++)
                {
                    // delLimit2 is the gap left after removing the magnitude of hun; it is
                    // positive only when hqo is negative and larger in size than hun.
                    double delLimit2 = -run.hqo[j] - Math.Abs(run.apfj.hun);
                    if (run.hqo[j] < 0)
                    {
                        Matrix3 k = position.hkd(-run.hqo[j]);
                        // A gap wider than 0.6 of minSpace after a non-space glyph becomes whole
                        // spaces of width fontSpaceWidth: delLimit2 / minSpace truncated, but at
                        // least one. For example, hqo -450, hun 50 and minSpace 125 give delLimit2
                        // 400 and three spaces, and a ratio of 0.8 still gives one.
                        if (run.Content[j] != ' ' && delLimit2 > 0 && delLimit2/minSpace > delLimit)
                        {
                            widths.Add(run.hqm[j]);
                            heights.Add(run.hqn[j]);
                            hs.Append(run.Content[j]);

                            int spCount = (int) (delLimit2/minSpace);
                            if (spCount == 0) spCount = 1;
                            for (int sp = 0; sp < spCount; sp++)
                            {
                                widths.Add(fontSpaceWidth);
                                heights.Add(fontSpaceWidth);
                                hs.Append(' ');
                                run.apfj.huv++;
                            }
                        }
                        else
                        {
                            // Gaps too small for a space are folded into the glyph width by
                            // subtracting the negative adjustment.
                            widths.Add(run.hqm[j] - run.hqo[j]);
                            heights.Add(run.hqn[j]);
                            hs.Append(run.Content[j]);
                        }
                        position = k.newCopy();
                    }
                    else
                    {
                        // Non-negative adjustments are subtracted from the glyph width, and
                        // position is not moved for them.
                        widths.Add(run.hqm[j] - run.hqo[j]);
                        heights.Add(run.hqn[j]);
                        hs.Append(run.Content[j]);
                        if (run.Content[j] != ' ' && delLimit2 > 0 && delLimit2/minSpace > delLimit)
                        {
                            widths.Add(fontSpaceWidth);
                            heights.Add(fontSpaceWidth);
                            hs.Append(' ');
                            run.apfj.huv++;
                        }
                    }
                    // This is the same wide-glyph split as in BuildLayout: the width beyond the
                    // hqn value becomes a separate space entry.
                    if (run.Content[j] != ' ' && run.apfj.hun > oWidth*0.3f)
                    {
                        double pre = run.hqn[j];
                        if ((run.hqm[j] - pre)/1d - run.hqo[j] > fontSpaceWidth/1.1)
                        {
                            hs.Append(' ');
                            double tmp = widths[widths.Count - 1] - pre;
                            widths[widths.Count - 1] = pre;
                            widths.Add(tmp);
                            heights.Add(fontSpaceWidth);
                        }
                    }
                }
                run.hqm = widths;
                run.hqn = heights;
                run.Content = hs.ToString();
                run.apfo = run.apfo.hkd(-run.apfj.hun);
            }

            run.hqs = OffsetX2;
            run.hqt = OffsetY2;
            run.hqu = Angle;

            // Runs are classified as in BuildLayout, using an if/else chain instead of continue.
            if (run.apfg)
            {
                // if we want images as text
                if (run.apfi != -1) run.Content = Source.aoxg + ".object" + run.apfi + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat);

                obj.Add(run);
                chinPositions.Add(index);

                this.Images.Add(run);

                run = null;
            }
            else if (run.apfq && !IncludeHidden)
            {
                this.Words.Add(run);
                streamPositions.Add(index);

                run = null;
            }
            else
            {
                if (!SkipLayout & splitWords)
                {
                    List<TextRun2> segments = null;
                    List<TextRun2> envelopes = null;
                    if (this.ColumnBoundaries.Count > 0 || this.Segments != null && this.Segments.Count > 0)
                    {
                        segments = SplitSegment(run);
                    }
                    if (segments == null)
                    {
                        envelopes = SplitWords(run);
                    }
                    else
                    {
                        envelopes = new List<TextRun2>();
                        foreach (TextRun2 segment in segments)
                        {
                            envelopes.AddRange(SplitWords(segment));
                        }
                    }

                    this.Words.AddRange(envelopes);

                    for (int idx = 0; idx < envelopes.Count; idx++)
                    {
                        streamPositions.Add(index);
                    }
                }
                else
                {
                    this.Words.Add(run);
                    streamPositions.Add(index);
                }
            }
        } // end of chars loop
        // Raw runs and Annotations are released before filtering, as in BuildLayout.
        Annotations.Clear();
        runs.Clear();
        runs = null;
        Annotations = null;

        // Overlap removal uses the same cell rules as BuildLayout, but runs when keepDuplicates is
        // off, whatever CheckOverlaps is.
        if (!SkipLayout & !keepDuplicates && (this.Blocks != null || this.Segments != null))
        {
            List<RectangleF> rects = new List<RectangleF>();
            List<int> alsRealIndexes = new List<int>();
            List<Bounds> cells = new List<Bounds>();
            if (this.Blocks != null) cells.AddRange(this.Blocks);
            if (this.Figures != null) cells.AddRange(this.Figures);
            if (this.Segments != null) cells.AddRange(this.Segments);
            if (this.Stamps != null) cells.AddRange(this.Stamps);

            for (int w = 0; w < this.Words.Count; w++)
            {
                TextRun2 word = this.Words[w];
                RectangleF rect = this.ComputeBounds(word, false).apaw;

                double left = rect.X;
                double top = rect.Y;
                double right = rect.Right;
                double bottom = rect.Bottom;
                this.ivp(this.apii, word, ref left, ref top);
                this.ivp(this.apii, word, ref right, ref bottom);
                rect = new RectangleF((float)left, (float)top, (float)(right-left), (float)(bottom-top));
                rects.Add(rect);
                alsRealIndexes.Add(word.hpz);
            }

            bool[] covered = new bool[this.Words.Count];
            for (int r = 0; r < rects.Count; r++)
            {
                RectangleF wordRect = rects[r];

                for (int q = 0; q < cells.Count; q++)
                {
                    Bounds cell = cells[q];
                    RectangleF cellRect = cell.apaw;

                    if (PdfValueParser.gpr(wordRect, cellRect) > 95 && PdfValueParser.gps(wordRect, cellRect) > 50)
                    {
                        if (cell.Tag != null)
                        {
                            var tag = (object[])cell.Tag;
                            int previousBoxIdx = (int)tag[0];
                            if (previousBoxIdx < alsRealIndexes[r]) continue;
                        }
                        covered[r] = true;
                        break;
                    }
                }
            }

            for (int r = covered.Length - 1; r >= 0; r--)
            {
                if (covered[r])
                {
                    this.Words.RemoveAt(r);
                    streamPositions.RemoveAt(r);
                }
            }
        }

        // Duplicates are looked for only between neighbours in the current Words order, skipping
        // apfg and apfh runs. Size is hus alone, rounded to two places, and both offsets must be
        // under half of it; for example, under 5 for size 10.
        if (!SkipLayout & !keepDuplicates)
        {
            for (int w = 0; w < this.Words.Count - 1; w++)
            {
                if (!this.Words[w].apfg && !this.Words[w].apfh && !this.Words[w + 1].apfg && !this.Words[w + 1].apfh && this.Words[w].Content == this.Words[w + 1].Content)
                {
                    double deltaX = this.Words[w + 1].apfp.apeg - this.Words[w].apfp.apeg;
                    double deltaY = this.Words[w + 1].apfp.apeh - this.Words[w].apfp.apeh;
                    double size1 = Math.Round(this.Words[w].apfj.hus, 2);
                    double size2 = Math.Round(this.Words[w + 1].apfj.hus, 2);
                    if (size1 == size2 && Math.Abs(deltaX) < size1 / 2 && Math.Abs(deltaY) < size1 / 2)
                    {
                        // Both offsets must be strictly non-zero with opposite signs, so two
                        // copies at exactly the same y are both kept here, unlike in BuildLayout.
                        if (deltaX > 0 && deltaY < 0)
                        {
                            // After either removal w still advances, so the two words that become
                            // neighbours across the removed one are not compared with each other.
                            this.Words.RemoveAt(w + 1);
                            streamPositions.RemoveAt(w + 1);
                        }
                        else if (deltaX < 0 && deltaY > 0)
                        {
                            this.Words.RemoveAt(w);
                            streamPositions.RemoveAt(w);
                        }
                    }
                }
            }
        }

        // ReflowLines, the sort, the huh removal, the optional second ReflowLines and the assembly
        // of Result with the cache all match BuildLayout.
        if (!SkipLayout & splitWords)
            this.Words = ReflowLines(this.Words, obj, streamPositions, chinPositions, false);

        if (sortWords)
        {
            this.Words.Sort();
        }

        if (!SkipLayout)
        {
            bool[] chinIndicesToRemove = new bool[this.Words.Count];
            for (int i = 0; i < this.Words.Count; i++)
            {
                if (chinIndicesToRemove[i]) continue;
                TextRun2 cur = this.Words[i];
                for (int j = 0; j < this.Words.Count; j++)
                {
                    if (i == j) continue;
                    if (chinIndicesToRemove[j]) continue;
                    TextRun2 next = this.Words[j];
                    if (next.huh(cur))
                    {
                        chinIndicesToRemove[j] = true;
                    }
                }
            }
            for (int i = this.Words.Count - 1; i >= 0; i--)
            {
                if (chinIndicesToRemove[i])
                {
                    this.Words.RemoveAt(i);
                    streamPositions.RemoveAt(i);
                }
            }
        }
        if (!SkipLayout & splitWords && !CheckOverlaps)
        {
            this.Words = ReflowLines(this.Words, obj, streamPositions, chinPositions, false);
        }
        this.Result = new List<TextRun2>();

        if (this.Words != null && ExcludeFlagged)
        {
            for (int w = 0; w < this.Words.Count; w++)
            {
                if (!this.Words[w].apfa)
                    this.Result.Add(this.Words[w]);
            }
        }
        else
        {
            this.Result.AddRange(this.Words);
        }
        this.Result.AddRange(this.Images);

        this.cachedFirst = includeAll;
        this.cachedSecond = sortWords;
        this.cachedThird = splitWords;
        this.cachedFourth = keepDuplicates;
        this.InputRuns = this.Result;
    }

    /// <summary>
    /// IsBusy returns false as written, so the cache checks depend only on HasNoText and the flags.
    /// </summary>
    private bool IsBusy()
    {
        return false;
    }
    private bool IsIdle()
    {
        return false;
    }

    /// <summary>
    /// True at once when Source.fxd equals Toggle2.ixb. Otherwise ExtractFieldText runs before
    /// HasDepth and Depth are read, so reading the property carries that call's effects, and the
    /// result is true only when HasDepth is set and Depth is positive.
    /// </summary>
    internal bool IsIndented
    {
        get
        {
            if (this.Source.fxd == Toggle2.ixb) return true;
            this.ExtractFieldText();
            return HasDepth && Depth > 0;
        }
    }

    /// <summary>
    /// Replace big spaces with envelope blocks
    /// </summary>
    private List<TextRun2> SplitWords(TextRun2 run)
    {
        // replace big spaces with envelope blocks
        List<TextRun2> parts = new List<TextRun2>();

        // A run is split only when its content holds a space and apew is above 1; otherwise it is
        // returned alone after gsq. When split, new runs from hrr are cut at wide spaces and at
        // very negative widths, and the original run is trimmed to the last word and added after
        // them.
        int spaceIndex = run.Content.IndexOf(" ", StringComparison.Ordinal);
        int end = -1;
        bool canSplit = spaceIndex > end && run.apew > 1;
        if (canSplit)
        {
            // Each space's width, plus the widths of the spaces just before it, is compared with
            // spaceLimit through gos, and a result of iwn marks a break.
            double spaceLimit = run.htd() * this.CharSpacing;
            Matrix3 start = run.apfp.newCopy();
            // lead is the first index examined, and trail is subtracted from apew to get the end.
            // With a lead, the start matrix is moved by hsx() first.
            int lead = run.hti();
            int trail = run.hth();
            if (lead > 0)
            {
                start = start.hkd(run.hsx());
            }
            Matrix3 pos = start.newCopy();
            // For runs whose hpj is Action.iqs, pos takes its apeh from apfo instead of apfp.
            if (run.hpj == Action.iqs) pos.apeh = run.apfo.apeh; // use altitude for vertical text
            // hasStrikethrough holds the summed widths of the spaces since the last ordinary
            // glyph, and spaces holds their count; both reset on any ordinary glyph.
            double hasStrikethrough = 0;
            int spaces = 0;
            int last = run.apew - trail;
            int wordStart = lead;
            for (int i = lead; i < last; i++)
            {
                bool hasDraw = false;
                if (run.Content[i] == ' ')
                {
                    // A break is taken only at the last space of a gap, where a next character
                    // exists and is not a space; earlier spaces in the gap only add to the running
                    // count and width.
                    if (Sign.iwn == PdfValueParser.gos(run.hqm[i] + hasStrikethrough, spaceLimit, OffsetX2*0.01))
                    {
                        // add space to new char
                        if (i < last - 1 && run.Content[i + 1] != ' ')
                        {
                            if (i > wordStart)
                            {
                                // For example, "ab  cd" with lead 0 and a break at index 3 gives
                                // len 3 and spaces 1, so the part covers two characters from index
                                // 0 and its end is pulled back by the width of the space at index
                                // 2. The next word starts at 4.
                                int len = i - wordStart;
                                string word = run.Content.Substring(wordStart, len - spaces);
                                word = word.Trim();
                                // A short word that matches the start pattern is not split off;
                                // its characters stay with the next word.
                                if (MatchesStartPattern(word) && !KeepShortWords) goto countSpace;
                                // hrr supplies the new part and hrj narrows it to the word's
                                // range. Its start is the matrix recorded at the previous break,
                                // and its end is pos, pulled back over the trailing spaces.
                                TextRun2 part = run.hrr();
                                part.hrj(wordStart, len - spaces);
                                part.apfp = start.newCopy();
                                part.apfo = pos.newCopy();
                                if (spaces > 0)
                                {
                                    part.apfo = part.apfo.hkd(-hasStrikethrough);
                                }
                                parts.Add(part);
                                hasDraw = true;
                                hasStrikethrough = 0;
                                spaces = 0;
                            }
                            // This is also reached when i equals wordStart, in which case a gap at
                            // the start of a word only moves wordStart.
                            wordStart = i + 1; // skip space
                        }
                    }
                    // Every space, whether a split happened or not, counts toward the pending gap;
                    // after a split, this space starts a fresh count.
                    countSpace:
                    spaces += 1;
                    hasStrikethrough += run.hqm[i];
                }
                else
                {
                    // detect strikethrough
                    if (run.hqm[i] < -50 * Math.Abs(run.htd()))
                    {
                        // A width below -50 times |htd()| ends the word including this glyph, so
                        // len counts i itself; for example, wordStart 4 and i 7 give len 4.
                        if (i > wordStart)
                        {
                            int len = (i + 1) - wordStart;
                            string word = run.Content.Substring(wordStart, len - spaces);
                            word = word.Trim();
                            if (MatchesStartPattern(word) && !KeepShortWords) goto advance;
                            TextRun2 part = run.hrr();
                            part.hrj(wordStart, len - spaces);
                            part.apfp = start.newCopy();
                            part.apfo = pos.newCopy();
                            if (spaces > 0)
                            {
                                part.apfo = part.apfo.hkd(-hasStrikethrough);
                            }

                            parts.Add(part);
                            hasDraw = true;
                            hasStrikethrough = 0;
                            spaces = 0;
                        }
                        // wordStart moves past the glyph whether or not a part was emitted.
                        wordStart = i + 1;
                    }
                    else
                    {
                        // Any ordinary glyph ends a gap, so the space count restarts.
                        spaces = 0;
                        hasStrikethrough = 0;
                    }
                }

                // pos advances by each character's width. In Mirrored layouts that is |hqm - hqo|
                // where an hqo entry exists, otherwise |hqm|. In other layouts, a width below the
                // break threshold moves pos by its signed value and other widths move it by their
                // magnitude.
                advance:
                if (Mirrored)
                {
                    if (run.hqo != null && i < run.hqo.Count)
                    {
                        pos = pos.hkd(Math.Abs(run.hqm[i] - run.hqo[i]));
                    }
                    else
                    {
                        pos = pos.hkd(Math.Abs(run.hqm[i]));
                    }
                }
                else
                {
                    if (run.hqm[i] < -50*Math.Abs(run.htd()))
                        pos = pos.hkd(run.hqm[i]);
                    else
                        pos = pos.hkd(Math.Abs(run.hqm[i]));
                }
                // After a part is emitted, the next word starts at pos, which lies after the
                // character that triggered the break.
                if (hasDraw)
                    start = pos.newCopy();
            }
            if (wordStart == 0)
                wordStart = lead;
            // The original run becomes the last word: it is narrowed to apew - wordStart - trail
            // characters from wordStart and placed from start to pos. When trail covers all of
            // apew, the run is dropped.
            if (trail < run.apew)
            {
                run.hrj(wordStart, run.apew - wordStart - trail);
                run.apfp = start.newCopy();
                run.apfo = pos.newCopy();
            }
            else
                run = null;
        }
        // Whatever run remains, split or not, has its content passed through gsq and is added
        // after the parts.
        if (run != null)
        {
            run.Content = PdfValueParser.gsq(run.Content);
            parts.Add(run);
        }

        return parts;
    }
}
