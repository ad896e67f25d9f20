/*
 * Turns the runs collected for a page into a filtered, word-level list. The result is stored in
 * both result and LeftWords, with the text runs first and the image runs after them. LayoutRuns,
 * or LayoutLinesSimple when useDifferenceMode is set, works in stages. It rebuilds each run's
 * widths and text so that positioning gaps become spaces, then sorts each run into images, whole
 * runs, or pieces cut by SplitAtBreaks and SplitWords. After that it drops runs hidden under boxes
 * and near-duplicate runs, merges, sorts and deduplicates. The four cachedFlag fields and
 * LeftWords act as a cache: a later call with the same flags and no pending text returns at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

internal partial class FormFieldConverter : IDisposable
{
	/// <summary>
	/// Builds the layout list with the word-spacing heuristics and optional pixel sampling, overlap
	/// hiding and clipping. Difference mode is handed to LayoutLinesSimple instead. Callers read
	/// the outcome from LeftWords or result, not from a return value.
	/// </summary>
	protected void LayoutRuns(bool includeAll, bool sortRuns, bool splitWords, bool keepDuplicates)
	{
		if (this.useDifferenceMode)
		{
			this.LayoutLinesSimple(includeAll, sortRuns, splitWords, keepDuplicates);
			return;
		}
		// The cached LeftWords survives only when no text is pending and all four flags match the
		// previous call. Otherwise the list is discarded and rebuilt below. When pending text
		// forces the rebuild, cache is also cleared and the flags are left as they were until the
		// end of the method.
		if (this.LeftWords != null)
		{
			if (this.HasPendingBreak() || this.HasPendingText())
			{
				if (this.LeftWords != null)
				{
					this.LeftWords.Clear();
					this.LeftWords = null;
				}
				if (this.cache != null)
				{
					this.cache.Clear();
					this.cache = null;
				}
			}
			else
			{
				if (this.cachedFlagA == includeAll && this.cachedFlagB == sortRuns && this.cachedFlagC == splitWords && this.cachedFlagE == keepDuplicates)
				{
					return;
				}
				this.LeftWords.Clear();
				this.LeftWords = null;
				this.cachedFlagA = includeAll;
				this.cachedFlagB = sortRuns;
				this.cachedFlagC = splitWords;
				this.cachedFlagE = keepDuplicates;
			}
		}
		// Each element of runs may be replaced, re-texted or split below. The whole list is
		// released after classification.
		List<TextRun> runs = this.CollectRuns(includeAll, sortRuns, splitWords, null);
		if (this.candidates != null)
		{
			this.candidates.Clear();
			this.candidates = null;
		}
		if (this.RightWords != null)
		{
			this.RightWords.Clear();
			this.RightWords = null;
		}
		// candidates holds text runs that are still subject to filtering, and RightWords collects
		// image runs. runIndices records, for each candidate, the index i of the collected run it
		// came from, and imageIndices does the same for images. Both are handed to MergeRuns
		// later.
		this.candidates = new List<TextRun>();
		this.RightWords = new List<TextRun>();
		List<TextRun> imageRuns = new List<TextRun>();
		List<int> imageIndices = new List<int>();
		List<int> runIndices = new List<int>();
		TextRun run = null;
		for (int i = 0; i < runs.Count; i++)
		{
			// Progress is reported every 200 runs, from 20 up to just under 40. For example, i =
			// 100 of 200 runs gives 20 + 0.5 * 100 * 0.2 = 30.
			if (i % 200 == 0)
			{
				this.ReportProgress(20d + (float)i / (float)runs.Count * 100f * 0.2);
			}
			run = runs[i];
			// The glyph arrays are rebuilt only when there is exactly one adjustment per width.
			// Other runs keep their text and widths as collected.
			if (run != null && run.Adjustments != null && run.Adjustments.Count == run.Widths.Count)
			{
				run.Font.DifferenceMode = this.useDifferenceMode;
				List<double> widths = new List<double>();
				List<double> advances = new List<double>();
				StringBuilder stringBuilder = new StringBuilder();
				// scale is the rounded reciprocal of the font matrix's first entry. For example, a
				// matrix entry of 0.001 gives a scale of 1000; then FontSize 12, AverageWidth 500
				// and HorizontalScaling 100 give fontWidth = 12 * 0.5 * 1 = 6.
				double scale = Math.Round(1d / run.Font.Matrix[0, 0], 4);
				double fontWidth = run.State.FontSize * (run.Font.AverageWidth / scale) * (run.State.HorizontalScaling / 100d);
				double spaceWidth = Math.Abs(run.Font.SpaceWidth / scale * (run.State.HorizontalScaling / 100d) * run.State.FontSize);
				// position is a cloned pen that moves by each negative adjustment, so that gaps
				// can be measured as distances in device space.
				ClipPath position = run.StartPoint.Clone();
				// Whether the run already contains a space decides which gap test applies further
				// down.
				bool hasSpaces = false;
				for (int k = 0; k < run.Text.Length; k++)
				{
					if (run.Text[k] == ' ')
					{
						hasSpaces = true;
						break;
					}
				}
				int count = Math.Min(run.Length, run.Widths.Count);
				for (int j = 0; j < count; j++)
				{
					// Word spacing is turned into a distance, and roughly 0.45 of it becomes the
					// gap unit. When word spacing is zero or negative, the unit becomes
					// double.MaxValue, so the ratio test for runs with spaces can never succeed.
					double wordSpacing = run.State.WordSpacing * (run.State.HorizontalScaling / 100d);
					wordSpacing = position.Offset(wordSpacing).DistanceTo(position);
					double spaceThreshold = wordSpacing * 0.44999998807907104;
					if (spaceThreshold <= 0d)
					{
						spaceThreshold = double.MaxValue;
					}
					// The final glyph's adjustment is not folded into its width.
					double adjustment = j < run.Widths.Count - 1 ? run.Adjustments[j] : 0d;
					double minWidth = Math.Min(spaceWidth, fontWidth);
					// A negative adjustment moves the next glyph further along. It counts as a
					// word gap when the run has spaces and the gap is over 1.5 gap units, or when
					// the run has no spaces and the gap is over 0.4 of the smaller of spaceWidth
					// and fontWidth. For example, with minWidth 3 and an adjustment of -1.5, the
					// ratio is 0.5, so a space of width 1.5 and advance spaceWidth is inserted.
					if (run.Adjustments[j] < 0d)
					{
						ClipPath next = position.Offset(-run.Adjustments[j]);
						double gap = next.DistanceTo(position);
						if (hasSpaces && gap / spaceThreshold > 1.5 || !hasSpaces && -run.Adjustments[j] / minWidth > 0.4)
						{
							widths.Add(run.Widths[j]);
							advances.Add(run.Advances[j]);
							stringBuilder.Append(run.Text[j]);
							widths.Add(-run.Adjustments[j]);
							advances.Add(spaceWidth);
							stringBuilder.Append(' ');
							run.State.InsertedSpaces++;
						}
						else
						{
							// A gap too small for a space is folded into the glyph's own width.
							// Subtracting the negative adjustment widens the glyph.
							widths.Add(run.Widths[j] - adjustment);
							advances.Add(run.Advances[j]);
							stringBuilder.Append(run.Text[j]);
						}
						position = next.Clone();
					}
					else if (run.Adjustments[j] > 0d)
					{
						// scaledWidth removes horizontal scaling only to test the width's sign. A
						// zero-width glyph gets 1 minus the adjustment so that it still takes up
						// room.
						double scaledWidth = run.Widths[j] * 100d / run.State.HorizontalScaling;
						position = position.Offset(-run.Adjustments[j]);
						if (scaledWidth > 0d)
						{
							widths.Add(run.Widths[j] - adjustment);
						}
						else if (scaledWidth == 0d)
						{
							widths.Add(1d - run.Adjustments[j]);
						}
						else
						{
							widths.Add(run.Widths[j] - adjustment);
						}
						advances.Add(run.Advances[j]);
						stringBuilder.Append(run.Text[j]);
					}
					else
					{
						widths.Add(run.Widths[j] - adjustment);
						advances.Add(run.Advances[j]);
						stringBuilder.Append(run.Text[j]);
					}
					// With character spacing above 0.3 of fontWidth, the last stored width is
					// split into the glyph's advance and the leftover. The leftover becomes a
					// space when the glyph's extra width, less its adjustment, is over spaceWidth
					// / 1.1. For example, a spaceWidth of 3.3 gives a limit of 3.
					if (run.Text[j] != ' ' && run.State.CharSpacing > fontWidth * 0.30000001192092896)
					{
						double advance = run.Advances[j];
						if ((run.Widths[j] - advance) / 1 - run.Adjustments[j] > spaceWidth / 1.1)
						{
							stringBuilder.Append(' ');
							double rest = widths[widths.Count - 1] - advance;
							widths[widths.Count - 1] = advance;
							widths.Add(rest);
							advances.Add(spaceWidth);
						}
					}
				}
				// The rebuilt arrays replace the originals, and EndPoint is pulled back by one
				// character spacing.
				run.Widths = widths;
				run.Advances = advances;
				run.Text = stringBuilder.ToString();
				run.EndPoint = run.EndPoint.Offset(-run.State.CharSpacing);
			}
			// Every run gets the converter's tolerances and baseIndex, whether or not its glyphs
			// were rebuilt.
			run.Tolerance = this.Tolerance;
			run.OverlapTolerance = this.OverlapTolerance;
			run.BaseIndex = this.baseIndex;
			// Image runs are named from ObjectStore.BaseName, the object number and the
			// ImageFormat enum name. They go to RightWords and imageRuns instead of candidates.
			// Flagged runs, unless skipFlagged is set, stay whole.
			if (run.IsImage)
			{
				if (run.ObjectNumber != -1)
				{
					run.Text = string.Concat(new string[] { this.ObjectStore.BaseName, ".object", run.ObjectNumber.ToString(), ".", Enum.GetName(typeof(PdfUtil.ImageType), this.ImageFormat) });
				}
				imageRuns.Add(run);
				imageIndices.Add(i);
				this.RightWords.Add(run);
				run = null;
			}
			else if (run.IsFlagged && !this.skipFlagged)
			{
				this.candidates.Add(run);
				runIndices.Add(i);
				run = null;
			}
			else if (!this.passthrough && splitWords)
			{
				List<TextRun> pieces = null;
				List<TextRun> words = null;
				// Runs are cut at column breaks or segments first, and each piece is then split
				// into words. Every word records the same source index i, which keeps runIndices
				// parallel to candidates. SplitAtBreaks returns null for runs of one glyph or
				// blank runs, and the whole run then goes to SplitWords.
				if (this.ColumnBreaks.Count > 0 || this.Segments != null && this.Segments.Count > 0)
				{
					pieces = this.SplitAtBreaks(run);
				}
				if (pieces == null)
				{
					words = this.SplitWords(run);
				}
				else
				{
					words = new List<TextRun>();
					foreach (TextRun piece in pieces)
					{
						words.AddRange(this.SplitWords(piece));
					}
				}
				this.candidates.AddRange(words);
				for (int j = 0; j < words.Count; j++)
				{
					runIndices.Add(i);
				}
			}
			else
			{
				this.candidates.Add(run);
				runIndices.Add(i);
			}
		}
		// The page is rendered at 150, and pixelScale equals 150/72, which turns box coordinates
		// into pixels. For example, a box left of 100 maps to Round(208.83) = 209. The pixel
		// sampled is two rows below the box's top-left, and boxes outside the bitmap keep their
		// colour.
		if (this.renderPixels)
		{
			float pixelScale = 2.0833333f;
			using (Bitmap bitmap = this.RenderPageBitmap(150f))
			{
				int width = bitmap.Width;
				int height = bitmap.Height;
				using (PixelCanvas canvas = new PixelCanvas(bitmap))
				{
					foreach (TextRun candidate in this.candidates)
					{
						Annotation box = this.GetRunBox(candidate, false);
						int x = (int)Math.Round(box.Left * pixelScale + 0.5, 0);
						int y = (int)Math.Round(box.Top * pixelScale + 0.5, 0) + 2;
						if (x >= 0 && x < width && y >= 0 && y < height)
						{
							canvas.ReadPixel(x, y);
							candidate.TextColor = Color.FromArgb(canvas.Red, canvas.Green, canvas.Blue);
						}
					}
				}
			}
		}
		// Widgets and the collected runs are released here. Widgets stays null after this point.
		this.Widgets.Clear();
		runs.Clear();
		runs = null;
		this.Widgets = null;
		// Candidate boxes are mapped to page coordinates corner by corner and tested against every
		// primary, marker, segment and extra box. A candidate is hidden when the box covers more
		// than 95% overlap and 50% coverage, and the box has no tag or its first tag value is at
		// least the candidate's DrawOrder.
		if (!this.passthrough && this.removeOverlaps)
		{
			if (this.primaryBoxes != null || this.Segments != null)
			{
				List<RectangleF> rectangles = new List<RectangleF>();
				List<int> orders = new List<int>();
				List<Annotation> boxes = new List<Annotation>();
				if (this.primaryBoxes != null)
				{
					boxes.AddRange(this.primaryBoxes);
				}
				if (this.markerBoxes != null)
				{
					boxes.AddRange(this.markerBoxes);
				}
				if (this.Segments != null)
				{
					boxes.AddRange(this.Segments);
				}
				if (this.extraBoxes != null)
				{
					boxes.AddRange(this.extraBoxes);
				}
				for (int j = 0; j < this.candidates.Count; j++)
				{
					TextRun candidate = this.candidates[j];
					RectangleF rectangle = this.GetRunBox(candidate, false).Bounds;
					double left = rectangle.X;
					double top = rectangle.Y;
					double right = rectangle.Right;
					double bottom = rectangle.Bottom;
					this.MapToPage(this.CurrentDocument, candidate, ref left, ref top);
					this.MapToPage(this.CurrentDocument, candidate, ref right, ref bottom);
					rectangle = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
					rectangles.Add(rectangle);
					orders.Add(candidate.DrawOrder);
				}
				bool[] hidden = new bool[this.candidates.Count];
				for (int k = 0; k < rectangles.Count; k++)
				{
					RectangleF rectangle = rectangles[k];
					for (int l = 0; l < boxes.Count; l++)
					{
						Annotation box = boxes[l];
						RectangleF bounds = box.Bounds;
						if (PdfUtil.OverlapPercent(rectangle, bounds) > 95d && PdfUtil.CoveragePercent(rectangle, bounds) > 50d)
						{
							if (box.Tag == null || (int)((object[])box.Tag)[0] >= orders[k])
							{
								hidden[k] = true;
								break;
							}
						}
					}
				}
				// Hidden entries are removed from the end first, so the indices still to be
				// removed stay valid.
				for (int m = hidden.Length - 1; m >= 0; m--)
				{
					if (hidden[m])
					{
						this.candidates.RemoveAt(m);
					}
				}
			}
		}
		// Runs are paired with their list indices and sorted by DrawOrder. Neighbours with equal
		// text and an equal font size (rounded to 2 places) whose starts lie within a third of
		// that size are near-duplicates. For example, at size 12 both offsets must be under 4.
		if (!this.passthrough && !keepDuplicates)
		{
			List<KeyValuePair<TextRun, int>> pairs = new List<KeyValuePair<TextRun, int>>(this.candidates.Count);
			for (int n = 0; n < this.candidates.Count; n++)
			{
				pairs.Add(new KeyValuePair<TextRun, int>(this.candidates[n], n));
			}
			pairs.Sort((KeyValuePair<TextRun, int> left, KeyValuePair<TextRun, int> right) => left.Key.DrawOrder - right.Key.DrawOrder);
			List<int> removed = new List<int>();
			for (int o = 0; o < pairs.Count - 1; o++)
			{
				TextRun current = pairs[o].Key;
				TextRun next = pairs[o + 1].Key;
				if (current.Text == next.Text)
				{
					double dx = next.StartPoint.X - current.StartPoint.X;
					double dy = next.StartPoint.Y - current.StartPoint.Y;
					double currentSize = Math.Round(current.State.FontSize, 2);
					double nextSize = Math.Round(next.State.FontSize, 2);
					if (currentSize == nextSize && Math.Abs(dx) < currentSize / 3d && Math.Abs(dy) < currentSize / 3d)
					{
						// Which of the pair is removed depends on the signs of dx and dy. Pairs
						// with other sign combinations are both kept. After a removal, o++ skips
						// the partner so that it is not compared again.
						if (dx > 0d && dy <= 0d)
						{
							removed.Add(pairs[o + 1].Value);
							o++;
						}
						else if (dx < 0d && dy >= 0d)
						{
							removed.Add(pairs[o].Value);
							o++;
						}
					}
				}
			}
			// Indices are collected in draw order, so they are sorted and then removed from the
			// highest down.
			removed.Sort();
			for (int p = removed.Count - 1; p >= 0; p--)
			{
				this.candidates.RemoveAt(removed[p]);
			}
		}
		// Clipping is applied to every candidate. Primary boxes whose fourth tag value is true are
		// then dropped.
		if (this.clipStart || this.clipEnd)
		{
			for (int p = 0; p < this.candidates.Count; p++)
			{
				this.ApplyClipping(this.candidates[p], this.clipStart, this.clipEnd);
			}
			for (int q = this.primaryBoxes.Count - 1; q >= 0; q--)
			{
				object[] tag = this.primaryBoxes[q].Tag as object[];
				if (tag != null && (bool)tag[3])
				{
					this.primaryBoxes.RemoveAt(q);
				}
			}
		}
		// MergeRuns uses runIndices and the image lists to rebuild the candidate list from the
		// filtered words.
		if (!this.passthrough && splitWords)
		{
			this.candidates = this.MergeRuns(this.candidates, imageRuns, runIndices, imageIndices, false);
		}
		// The sort uses TextRun's own comparison.
		if (sortRuns)
		{
			this.candidates.Sort();
		}
		// Each unmarked run marks every other unmarked run that IsDuplicateOf reports as its
		// duplicate, so the first run of each group survives. This costs n² comparisons.
		if (!this.passthrough)
		{
			bool[] duplicates = new bool[this.candidates.Count];
			for (int r = 0; r < this.candidates.Count; r++)
			{
				if (!duplicates[r])
				{
					TextRun current = this.candidates[r];
					for (int s = 0; s < this.candidates.Count; s++)
					{
						if (r != s && !duplicates[s] && this.candidates[s].IsDuplicateOf(current))
						{
							duplicates[s] = true;
						}
					}
				}
			}
			for (int t = this.candidates.Count - 1; t >= 0; t--)
			{
				if (duplicates[t])
				{
					this.candidates.RemoveAt(t);
				}
			}
		}
		// With splitWords set and removeOverlaps off, MergeRuns runs a second time on the sorted,
		// deduplicated list.
		if (!this.passthrough && splitWords && !this.removeOverlaps)
		{
			this.candidates = this.MergeRuns(this.candidates, imageRuns, runIndices, imageIndices, false);
		}
		// result and LeftWords point to the same list. The flags are stored so that a repeat call
		// with the same arguments returns at the top.
		this.result = new List<TextRun>();
		this.result.AddRange(this.candidates);
		this.result.AddRange(this.RightWords);
		this.LeftWords = this.result;
		this.cachedFlagA = includeAll;
		this.cachedFlagB = sortRuns;
		this.cachedFlagC = splitWords;
		this.cachedFlagE = keepDuplicates;
	}

	/// <summary>
	/// Follows the same pipeline as LayoutRuns but with different gap rules. Spaces come from the
	/// gap left after character spacing, measured in a unit width, and several spaces can be
	/// inserted per gap. Overlap hiding is controlled by keepDuplicates rather than removeOverlaps.
	/// There is no pixel sampling or clipping, and MergeRuns runs before the sort.
	/// </summary>
	protected void LayoutLinesSimple(bool includeAll, bool sortRuns, bool splitWords, bool keepDuplicates)
	{
		if (this.LeftWords != null)
		{
			if (this.HasPendingBreak() || this.HasPendingText())
			{
				if (this.LeftWords != null)
				{
					this.LeftWords.Clear();
					this.LeftWords = null;
				}
				if (this.cache != null)
				{
					this.cache.Clear();
					this.cache = null;
				}
			}
			else
			{
				if (this.cachedFlagA == includeAll && this.cachedFlagB == sortRuns && this.cachedFlagC == splitWords && this.cachedFlagE == keepDuplicates)
				{
					return;
				}
				this.LeftWords.Clear();
				this.LeftWords = null;
				this.cachedFlagA = includeAll;
				this.cachedFlagB = sortRuns;
				this.cachedFlagC = splitWords;
				this.cachedFlagE = keepDuplicates;
			}
		}
		List<TextRun> runs = this.CollectRuns(includeAll, sortRuns, splitWords, null);
		if (this.candidates != null)
		{
			this.candidates.Clear();
			this.candidates = null;
		}
		if (this.RightWords != null)
		{
			this.RightWords.Clear();
			this.RightWords = null;
		}
		this.candidates = new List<TextRun>();
		this.RightWords = new List<TextRun>();
		List<TextRun> imageRuns = new List<TextRun>();
		List<int> imageIndices = new List<int>();
		List<int> runIndices = new List<int>();
		TextRun run = null;
		for (int i = 0; i < runs.Count; i++)
		{
			if (i % 200 == 0)
			{
				this.ReportProgress(20d + (float)i / (float)runs.Count * 100f * 0.2);
			}
			run = runs[i];
			run.Font.DifferenceMode = this.useDifferenceMode;
			if (run != null && run.Adjustments != null && run.Adjustments.Count == run.Widths.Count)
			{
				run.Font.DifferenceMode = this.useDifferenceMode;
				List<double> widths = new List<double>();
				List<double> advances = new List<double>();
				StringBuilder stringBuilder = new StringBuilder();
				double scale = Math.Round(1d / run.Font.Matrix[0, 0], 4);
				double fontWidth = run.State.FontSize * (run.Font.AverageWidth / scale) * (run.State.HorizontalScaling / 100d);
				double spaceWidth = Math.Abs(run.Font.SpaceWidth / scale * (run.State.HorizontalScaling / 100d) * run.State.FontSize);
				ClipPath position = run.StartPoint.Clone();
				// The unit width is spaceWidth, unless that is at least fontWidth. In that case it
				// is fontWidth when spaceWidth is over twice fontWidth, and half of fontWidth
				// otherwise. For example, spaceWidth 8 and fontWidth 6 give 3, and spaceWidth 20
				// and fontWidth 6 give 6.
				double gapRatio = 0.6;
				double unitWidth = spaceWidth;
				if (spaceWidth >= fontWidth)
				{
					unitWidth = fontWidth / spaceWidth < 0.5 ? fontWidth : fontWidth * 0.5;
				}
				for (int j = 0; j < run.Widths.Count; j++)
				{
					// The gap is the push beyond the character spacing. For example, an adjustment
					// of -10 with CharSpacing 1 gives 9; with a unit of 4, 9 / 4 = 2.25 > 0.6, so
					// two spaces of spaceWidth are inserted.
					double gap = -run.Adjustments[j] - Math.Abs(run.State.CharSpacing);
					if (run.Adjustments[j] < 0d)
					{
						ClipPath next = position.Offset(-run.Adjustments[j]);
						if (run.Text[j] != ' ' && gap > 0d && gap / unitWidth > gapRatio)
						{
							widths.Add(run.Widths[j]);
							advances.Add(run.Advances[j]);
							stringBuilder.Append(run.Text[j]);
							// Truncation can give zero spaces for ratios between 0.6 and 1, so at
							// least one space is inserted.
							int spaces = (int)(gap / unitWidth);
							if (spaces == 0)
							{
								spaces = 1;
							}
							for (int k = 0; k < spaces; k++)
							{
								widths.Add(spaceWidth);
								advances.Add(spaceWidth);
								stringBuilder.Append(' ');
								run.State.InsertedSpaces++;
							}
						}
						else
						{
							widths.Add(run.Widths[j] - run.Adjustments[j]);
							advances.Add(run.Advances[j]);
							stringBuilder.Append(run.Text[j]);
						}
						position = next.Clone();
					}
					else
					{
						// For zero or positive adjustments, the adjustment is folded into the
						// glyph's width.
						widths.Add(run.Widths[j] - run.Adjustments[j]);
						advances.Add(run.Advances[j]);
						stringBuilder.Append(run.Text[j]);
						if (run.Text[j] != ' ' && gap > 0d && gap / unitWidth > gapRatio)
						{
							widths.Add(spaceWidth);
							advances.Add(spaceWidth);
							stringBuilder.Append(' ');
							run.State.InsertedSpaces++;
						}
					}
					if (run.Text[j] != ' ' && run.State.CharSpacing > fontWidth * 0.30000001192092896)
					{
						double advance = run.Advances[j];
						if ((run.Widths[j] - advance) / 1 - run.Adjustments[j] > spaceWidth / 1.1)
						{
							stringBuilder.Append(' ');
							double rest = widths[widths.Count - 1] - advance;
							widths[widths.Count - 1] = advance;
							widths.Add(rest);
							advances.Add(spaceWidth);
						}
					}
				}
				run.Widths = widths;
				run.Advances = advances;
				run.Text = stringBuilder.ToString();
				run.EndPoint = run.EndPoint.Offset(-run.State.CharSpacing);
			}
			run.Tolerance = this.Tolerance;
			run.OverlapTolerance = this.OverlapTolerance;
			run.BaseIndex = this.baseIndex;
			if (run.IsImage)
			{
				if (run.ObjectNumber != -1)
				{
					run.Text = string.Concat(new string[] { this.ObjectStore.BaseName, ".object", run.ObjectNumber.ToString(), ".", Enum.GetName(typeof(PdfUtil.ImageType), this.ImageFormat) });
				}
				imageRuns.Add(run);
				imageIndices.Add(i);
				this.RightWords.Add(run);
				run = null;
			}
			else if (run.IsFlagged && !this.skipFlagged)
			{
				this.candidates.Add(run);
				runIndices.Add(i);
				run = null;
			}
			else if (!this.passthrough && splitWords)
			{
				List<TextRun> pieces = null;
				List<TextRun> words = null;
				if (this.ColumnBreaks.Count > 0 || this.Segments != null && this.Segments.Count > 0)
				{
					pieces = this.SplitAtBreaks(run);
				}
				if (pieces == null)
				{
					words = this.SplitWords(run);
				}
				else
				{
					words = new List<TextRun>();
					foreach (TextRun piece in pieces)
					{
						words.AddRange(this.SplitWords(piece));
					}
				}
				this.candidates.AddRange(words);
				for (int j = 0; j < words.Count; j++)
				{
					runIndices.Add(i);
				}
			}
			else
			{
				this.candidates.Add(run);
				runIndices.Add(i);
			}
		}
		// From here on the source runs and Widgets are released, exactly as in LayoutRuns.
		this.Widgets.Clear();
		runs.Clear();
		runs = null;
		this.Widgets = null;
		// Uses the same hiding test as LayoutRuns, but it runs when duplicates are not kept.
		if (!this.passthrough && !keepDuplicates)
		{
			if (this.primaryBoxes != null || this.Segments != null)
			{
				List<RectangleF> rectangles = new List<RectangleF>();
				List<int> orders = new List<int>();
				List<Annotation> boxes = new List<Annotation>();
				if (this.primaryBoxes != null)
				{
					boxes.AddRange(this.primaryBoxes);
				}
				if (this.markerBoxes != null)
				{
					boxes.AddRange(this.markerBoxes);
				}
				if (this.Segments != null)
				{
					boxes.AddRange(this.Segments);
				}
				if (this.extraBoxes != null)
				{
					boxes.AddRange(this.extraBoxes);
				}
				for (int j = 0; j < this.candidates.Count; j++)
				{
					TextRun candidate = this.candidates[j];
					RectangleF rectangle = this.GetRunBox(candidate, false).Bounds;
					double left = rectangle.X;
					double top = rectangle.Y;
					double right = rectangle.Right;
					double bottom = rectangle.Bottom;
					this.MapToPage(this.CurrentDocument, candidate, ref left, ref top);
					this.MapToPage(this.CurrentDocument, candidate, ref right, ref bottom);
					rectangle = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
					rectangles.Add(rectangle);
					orders.Add(candidate.DrawOrder);
				}
				bool[] hidden = new bool[this.candidates.Count];
				for (int k = 0; k < rectangles.Count; k++)
				{
					RectangleF rectangle = rectangles[k];
					for (int l = 0; l < boxes.Count; l++)
					{
						Annotation box = boxes[l];
						RectangleF bounds = box.Bounds;
						if (PdfUtil.OverlapPercent(rectangle, bounds) > 95d && PdfUtil.CoveragePercent(rectangle, bounds) > 50d)
						{
							if (box.Tag == null || (int)((object[])box.Tag)[0] >= orders[k])
							{
								hidden[k] = true;
								break;
							}
						}
					}
				}
				for (int m = hidden.Length - 1; m >= 0; m--)
				{
					if (hidden[m])
					{
						this.candidates.RemoveAt(m);
					}
				}
			}
		}
		// Neighbours in the current list order are compared, skipping images and graphics. A
		// tolerance of half the font size applies, and dx and dy must have strictly opposite
		// signs. Removal happens in place, so the list shrinks while it is being scanned.
		if (!this.passthrough && !keepDuplicates)
		{
			for (int n = 0; n < this.candidates.Count - 1; n++)
			{
				if (!this.candidates[n].IsImage && !this.candidates[n].IsGraphic && !this.candidates[n + 1].IsImage && !this.candidates[n + 1].IsGraphic && this.candidates[n].Text == this.candidates[n + 1].Text)
				{
					double dx = this.candidates[n + 1].StartPoint.X - this.candidates[n].StartPoint.X;
					double dy = this.candidates[n + 1].StartPoint.Y - this.candidates[n].StartPoint.Y;
					double currentSize = Math.Round(this.candidates[n].State.FontSize, 2);
					double nextSize = Math.Round(this.candidates[n + 1].State.FontSize, 2);
					if (currentSize == nextSize && Math.Abs(dx) < currentSize / 2 && Math.Abs(dy) < currentSize / 2)
					{
						if (dx > 0 && dy < 0)
						{
							this.candidates.RemoveAt(n + 1);
						}
						else if (dx < 0 && dy > 0)
						{
							this.candidates.RemoveAt(n);
						}
					}
				}
			}
		}
		// Here the merge comes before sorting and deduplication, whereas LayoutRuns merges after
		// clipping.
		if (!this.passthrough && splitWords)
		{
			this.candidates = this.MergeRuns(this.candidates, imageRuns, runIndices, imageIndices, false);
		}
		if (sortRuns)
		{
			this.candidates.Sort();
		}
		if (!this.passthrough)
		{
			bool[] duplicates = new bool[this.candidates.Count];
			for (int r = 0; r < this.candidates.Count; r++)
			{
				if (!duplicates[r])
				{
					TextRun current = this.candidates[r];
					for (int s = 0; s < this.candidates.Count; s++)
					{
						if (r != s && !duplicates[s] && this.candidates[s].IsDuplicateOf(current))
						{
							duplicates[s] = true;
						}
					}
				}
			}
			for (int t = this.candidates.Count - 1; t >= 0; t--)
			{
				if (duplicates[t])
				{
					this.candidates.RemoveAt(t);
				}
			}
		}
		if (!this.passthrough && splitWords && !this.removeOverlaps)
		{
			this.candidates = this.MergeRuns(this.candidates, imageRuns, runIndices, imageIndices, false);
		}
		// The flags are written only at the top of this method, when a cached list is dropped
		// because the flags differ.
		this.result = new List<TextRun>();
		this.result.AddRange(this.candidates);
		this.result.AddRange(this.RightWords);
		this.LeftWords = this.result;
	}

	/// <summary>
	/// Reports false, so cache validity in the layout methods depends only on HasPendingText and
	/// the flags.
	/// </summary>
	private bool HasPendingBreak()
	{
		return false;
	}

	/// <summary>
	/// Reports false.
	/// </summary>
	private bool CanSplitRun()
	{
		return false;
	}

	/// <summary>
	/// The page counts as columnar outright when the object store says so. Otherwise
	/// RefreshTextState has to run before hasShortText is read, and short text counts only when at
	/// least one annotation exists.
	/// </summary>
	internal bool UsesColumns
	{
		get
		{
			if (this.ObjectStore.State == DocumentState.Columnar)
			{
				return true;
			}
			this.RefreshTextState();
			if (this.hasShortText)
			{
				return this.annotationCount > 0;
			}
			return false;
		}
	}

	/// <summary>
	/// Splits a run at wide spaces or at glyphs with a very large negative width. The input run
	/// itself is changed to become the final word. Short words are dropped unless keepShortWords is
	/// set, but their text still ends the previous word.
	/// </summary>
	private List<TextRun> SplitWords(TextRun run)
	{
		List<TextRun> words = new List<TextRun>();
		string text = run.Text;
		int spaceIndex = text.IndexOf(" ", StringComparison.Ordinal);
		// A run with no space, or with a single glyph, is only space-normalised and returned on
		// its own.
		if (spaceIndex > -1 && run.Length > 1)
		{
			// The gap limit is the run's space width times MaxGapRatio, and comparisons allow a
			// tolerance of 1% of Tolerance.
			double threshold = run.GetSpaceWidth() * this.MaxGapRatio;
			ClipPath start = run.StartPoint.Clone();
			int leading = run.LeadingSpaceCount();
			int trailing = run.TrailingSpaceCount();
			if (leading > 0)
			{
				start = start.Offset(run.LeadingSpaceWidth());
			}
			ClipPath position = start.Clone();
			if (run.Kind == ElementKind.Rise)
			{
				position.Y = run.EndPoint.Y;
			}
			// spaceRun and spaceCount track consecutive spaces before j. They keep those spaces
			// out of the word and pull its EndPoint back by their width.
			double spaceRun = 0d;
			int spaceCount = 0;
			int end = run.Length - trailing;
			int wordStart = leading;
			for (int j = leading; j < end; j++)
			{
				bool split = false;
				if (run.Text[j] == ' ')
				{
					// A space splits only when it and the spaces before it are wider than the
					// limit, and the next glyph is not a space. For example, with a limit of 3 and
					// spaces of width 2, the first space gives 2 and the second gives 2 + 2 = 4,
					// so the split happens at the second.
					if (PdfUtil.CompareWithTolerance(run.Widths[j] + spaceRun, threshold, this.Tolerance * 0.01) == CompareResult.Greater && j < end - 1 && run.Text[j + 1] != ' ')
					{
						if (j > wordStart)
						{
							int length = j - wordStart;
							string word = run.Text.Substring(wordStart, length - spaceCount);
							word = word.Trim();
							// A dropped short word still counts as a split, so the next word
							// starts after it.
							if (this.IsShortWord(word) && !this.keepShortWords)
							{
								word = null;
							}
							TextRun part = run.Clone();
							part.SetRange(wordStart, length - spaceCount);
							part.StartPoint = start.Clone();
							part.EndPoint = position.Clone();
							if (spaceCount > 0)
							{
								part.EndPoint = part.EndPoint.Offset(-spaceRun);
							}
							if (word != null)
							{
								words.Add(part);
							}
							split = true;
							spaceRun = 0d;
							spaceCount = 0;
						}
						// wordStart moves past this space even when no word was emitted.
						wordStart = j + 1;
					}
					spaceCount++;
					spaceRun += run.Widths[j];
				}
				else if (run.Widths[j] < -50d * Math.Abs(run.GetSpaceWidth()))
				{
					if (j > wordStart)
					{
						int length = j + 1 - wordStart;
						string word = run.Text.Substring(wordStart, length - spaceCount);
						word = word.Trim();
						if (this.IsShortWord(word) && !this.keepShortWords)
						{
							word = null;
						}
						TextRun part = run.Clone();
						part.SetRange(wordStart, length - spaceCount);
						part.StartPoint = start.Clone();
						part.EndPoint = position.Clone();
						if (spaceCount > 0)
						{
							part.EndPoint = part.EndPoint.Offset(-spaceRun);
						}
						if (word != null)
						{
							words.Add(part);
						}
						split = true;
						spaceRun = 0d;
						spaceCount = 0;
					}
					wordStart = j + 1;
				}
				else
				{
					spaceCount = 0;
					spaceRun = 0d;
				}
				// The pen moves by the width minus the adjustment in difference mode, by the
				// signed width for huge negative glyphs, and by the absolute width otherwise.
				if (this.useDifferenceMode)
				{
					if (j < run.Adjustments.Count)
					{
						position = position.Offset(Math.Abs(run.Widths[j] - run.Adjustments[j]));
					}
					else
					{
						position = position.Offset(Math.Abs(run.Widths[j]));
					}
				}
				else if (run.Widths[j] < -50d * Math.Abs(run.GetSpaceWidth()))
				{
					position = position.Offset(run.Widths[j]);
				}
				else
				{
					position = position.Offset(Math.Abs(run.Widths[j]));
				}
				if (split)
				{
					start = position.Clone();
				}
			}
			// A wordStart of zero means no split happened, so the leading spaces are skipped.
			if (wordStart == 0)
			{
				wordStart = leading;
			}
			// The tail after the last split becomes the run itself. A run made only of trailing
			// spaces yields nothing.
			if (trailing < run.Length)
			{
				run.SetRange(wordStart, run.Length - wordStart - trailing);
				run.StartPoint = start.Clone();
				run.EndPoint = position.Clone();
			}
			else
			{
				run = null;
			}
		}
		if (run != null)
		{
			run.Text = PdfUtil.NormalizeSpaces(run.Text);
			words.Add(run);
		}
		return words;
	}

	/// <summary>
	/// Cuts a run wherever a column break, or the edge of a non-white segment that overlaps the run
	/// vertically, falls strictly inside a glyph. x positions use StartPoint.Scale and are offset
	/// by BoxLeft. It returns null for runs of one glyph or blank runs; otherwise the last entry is
	/// the run itself.
	/// </summary>
	private List<TextRun> SplitAtBreaks(TextRun run)
	{
		if (run.Length <= 1)
		{
			return null;
		}
		if (run.Text.Trim().Length == 0)
		{
			return null;
		}
		string text = run.Text;
		// Only glyphs from the first non-space up to, but not including, the last non-space can
		// cause a cut.
		int firstChar = PdfUtil.CountLeadingSpaces(text);
		int lastChar = text.Length - PdfUtil.CountTrailingSpaces(text);
		List<TextRun> pieces = new List<TextRun>();
		Annotation runBox = this.GetRunBox(run, false);
		ClipPath start = run.StartPoint.Clone();
		ClipPath position = start.Clone();
		if (run.Kind == ElementKind.Rise)
		{
			position.Y = run.EndPoint.Y;
		}
		double scale = run.StartPoint.Scale;
		int pieceStart = 0;
		for (int i = 0; i < run.Length; i++)
		{
			bool split = false;
			bool atBreak = false;
			double left = position.X;
			// Zero-width glyphs in this one named font get an estimated width. The estimate is
			// written back into the run's arrays.
			if (run.Font.Name == "/HYGoThic-Medium" && run.Widths[i] == 0d)
			{
				run.Widths[i] = run.Font.AverageWidth * run.State.FontSize * run.Font.Matrix[0, 0];
				run.Advances[i] = run.Widths[i];
			}
			double width = run.Widths[i] * scale;
			double advance = run.Advances[i] * scale;
			double right = left + width;
			double advanceRight = left + advance;
			int extra = 0;
			if (i >= firstChar && i < lastChar - 1)
			{
				if (this.ColumnBreaks.Count > 0)
				{
					foreach (double columnBreak in this.ColumnBreaks)
					{
						double breakPosition = columnBreak + this.BoxLeft;
						atBreak = left < breakPosition && breakPosition < right;
						if (atBreak)
						{
							// extra is 1 when glyph i belongs to the left piece and 0 when it
							// starts the next piece. For example, left 100, width 10, advance 6
							// and a break at 108 give 106 < 108 < 110, so extra = 1.
							if (advanceRight < breakPosition && breakPosition < right || text[i] == ' ')
							{
								extra = 1;
								break;
							}
							extra = 0;
							break;
						}
						if (breakPosition > run.EndPoint.X)
						{
							break;
						}
					}
				}
				else if (this.Segments != null && this.Segments.Count > 0)
				{
					foreach (Annotation segment in this.Segments)
					{
						// An untagged segment counts as white, and a segment breaks only when all
						// three channels are below 255.
						Color color = segment.Tag != null ? (Color)((object[])segment.Tag)[1] : Color.White;
						double segmentLeft = segment.Left + this.BoxLeft;
						double segmentRight = segment.Right + this.BoxLeft;
						atBreak = color.R < 255 && color.G < 255 && color.B < 255 && PdfUtil.VerticalOverlapPercent(runBox.Top, runBox.Bottom, segment.Top, segment.Bottom, false) > 99 && (left < segmentLeft && segmentLeft < right || left < segmentRight && segmentRight < right);
						if (atBreak)
						{
							object[] tag = segment.Tag as object[];
							if (tag != null)
							{
								TextRun owner = tag[2] as TextRun;
								// A break is cancelled when the segment owner's clip path lies
								// within 1 unit of the segment area next to the run.
								if (owner != null && owner.Graphics.ClipPaths.Count > 0)
								{
									bool clipped = false;
									RectangleF area = new RectangleF((float)segmentLeft, (float)runBox.Top, (float)(segmentRight - segmentLeft), (float)(runBox.Bottom - runBox.Top));
									foreach (GraphicsPath clipPath in owner.Graphics.ClipPaths)
									{
										RectangleF clipBounds = clipPath.GetBounds();
										if (PdfUtil.Distance(area, clipBounds) < 1d)
										{
											clipped = true;
											break;
										}
									}
									if (clipped)
									{
										atBreak = false;
									}
								}
							}
						}
						if (atBreak)
						{
							if (text[i] == ' ')
							{
								extra = 1;
							}
							else if (left + width / 4d < segmentLeft && segmentLeft < right || left + width / 4d < segmentRight && segmentRight < right)
							{
								extra = 1;
							}
							else
							{
								extra = 0;
							}
						}
						if (atBreak)
						{
							break;
						}
						// Scanning stops at the first segment or break that lies beyond the run's
						// EndPoint.X.
						if (segmentLeft > run.EndPoint.X)
						{
							break;
						}
					}
				}
			}
			// Blank ranges are not emitted. pieceStart then stays put, so the blank text joins the
			// next piece.
			if (atBreak && !PdfUtil.IsBlankRange(text, pieceStart, i - pieceStart + extra))
			{
				TextRun piece = run.Clone();
				piece.SetRange(pieceStart, i - pieceStart + extra);
				piece.StartPoint = start.Clone();
				piece.EndPoint = position.Clone();
				pieces.Add(piece);
				split = true;
				pieceStart = i + extra;
			}
			if (this.useDifferenceMode && i < run.Adjustments.Count)
			{
				position = position.Offset(run.Widths[i] - run.Adjustments[i]);
			}
			else
			{
				position = position.Offset(run.Widths[i]);
			}
			if (split)
			{
				start = position.Clone();
			}
		}
		// The text after the last cut stays in the original run, which is added as the final
		// piece.
		run.SetRange(pieceStart, run.Length - pieceStart);
		run.StartPoint = start;
		run.EndPoint = position.Clone();
		pieces.Add(run);
		return pieces;
	}
}
