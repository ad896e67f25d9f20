/*
 * Turns grouped character runs from BuildGroups into the page's final list of text lines and
 * object lines. LayoutLines returns early when the cache is not stale and its four flags match the
 * last call. Otherwise it rebuilds: it rewrites each group's widths and text so that wide gaps
 * become spaces, then splits text groups into words. Next it drops lines hidden under annotation
 * rectangles, near-identical copies and lines that duplicate others, and merges split pieces back.
 * It stores text lines followed by object lines in Lines and CachedLines. LayoutLinesFallback runs
 * the same pipeline with its own gap rule and duplicate test, and SplitWords cuts one group at
 * wide spaces while tracking the pen position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal partial class LineLayout : System.IDisposable
{
	/// <summary>
	/// Sets Lines and CachedLines to the same new list, so clearing CachedLines on a later call
	/// also empties Lines. PreviousLines is cleared and then set to null during the rebuild, so it
	/// must be non-null when the rebuild reaches that step.
	/// </summary>
	protected void LayoutLines(bool combine, bool sort, bool splitWords, bool keepDuplicates)
	{
		if (this.FallbackMode)
		{
			this.LayoutLinesFallback(combine, sort, splitWords, keepDuplicates);
			return;
		}
		// A stale cache drops both cached lines and groups. A fresh cache with identical flags
		// returns at once with the old Lines. A fresh cache with different flags drops only the
		// lines and keeps CachedGroups.
		if (this.CachedLines != null)
		{
			if (this.IsCacheStale())
			{
				this.CachedLines.Clear();
				this.CachedLines = null;
				if (this.CachedGroups != null)
				{
					this.CachedGroups.Clear();
					this.CachedGroups = null;
				}
			}
			else
			{
				if (this.lastCombine == combine && this.lastSort == sort && this.lastSplitWords == splitWords && this.lastKeepDuplicates == keepDuplicates)
				{
					return;
				}
				this.CachedLines.Clear();
				this.CachedLines = null;
				this.lastCombine = combine;
				this.lastSort = sort;
				this.lastSplitWords = splitWords;
				this.lastKeepDuplicates = keepDuplicates;
			}
		}
		// The flags are recorded before rebuilding so the next call can compare against them.
		this.lastCombine = combine;
		this.lastSort = sort;
		this.lastSplitWords = splitWords;
		this.lastKeepDuplicates = keepDuplicates;
		List<CellGroup> groups = this.BuildGroups(combine, sort, splitWords, null);
		if (this.textLines != null)
		{
			this.textLines.Clear();
			this.textLines = null;
		}
		if (this.objectLines != null)
		{
			this.objectLines.Clear();
			this.objectLines = null;
		}
		this.textLines = new List<CellGroup>();
		this.objectLines = new List<CellGroup>();
		List<CellGroup> objectGroups = new List<CellGroup>();
		List<int> objectIndexes = new List<int>();
		List<int> textIndexes = new List<int>();
		CellGroup group = null;
		for (int i = 0; i < groups.Count; i++)
		{
			// Reports progress every 200 groups, mapped into the range 20 to 40; for example, i =
			// 400 of 1000 gives 20 + 0.4 * 100 * 0.2 = 28.
			if (i % 200 == 0)
			{
				this.ReportProgress(20.0 + (float)i / (float)groups.Count * 100f * 0.2);
			}
			group = groups[i];
			// Widths and text are rewritten only when there is exactly one adjustment per width
			// entry.
			if (group != null && group.Adjustments != null && group.Adjustments.Count == group.Widths.Count)
			{
				group.FontInfo.FallbackMode = this.FallbackMode;
				List<double> widths = new List<double>();
				List<double> glyphWidths = new List<double>();
				StringBuilder text = new StringBuilder();
				// Font metrics are divided by the rounded reciprocal of Matrix[0,0], then scaled
				// by font size and horizontal scaling. For example, Matrix[0,0] 0.001 gives scale
				// 1000, and AverageWidth 500 at size 10 and 100% scaling gives averageWidth 5.
				double scale = Math.Round(1.0 / group.FontInfo.Matrix[0, 0], 4);
				double averageWidth = group.State.FontSize * (group.FontInfo.AverageWidth / scale) * (group.State.HorizontalScaling / 100.0);
				double spaceWidth = Math.Abs(group.FontInfo.SpaceWidth / scale * (group.State.HorizontalScaling / 100.0) * group.State.FontSize);
				Advance position = group.Start.Copy();
				// Whether the run already holds a real space selects which gap test is applied
				// below.
				bool hasSpace = false;
				for (int j = 0; j < group.Text.Length; j++)
				{
					if (group.Text[j] == ' ')
					{
						hasSpace = true;
						break;
					}
				}
				int count = Math.Min(group.CharCount, group.Widths.Count);
				for (int k = 0; k < count; k++)
				{
					// Character spacing becomes a distance moved by the pen and is weighted by
					// 0.45. A non-positive result is replaced by double.MaxValue so the ratio test
					// below becomes effectively zero.
					double charSpacing = group.State.CharSpacing * (group.State.HorizontalScaling / 100.0);
					charSpacing = position.Move(charSpacing).DistanceTo(position) * 0.44999998807907104;
					if (charSpacing <= 0.0)
					{
						charSpacing = 1.7976931348623157E+308;
					}
					// The last width entry is kept without subtracting its adjustment.
					double adjustment = (k < group.Widths.Count - 1) ? group.Adjustments[k] : 0.0;
					double limit = Math.Min(spaceWidth, averageWidth);
					// A negative adjustment widens the gap after the character. If the run has
					// spaces, a space is inserted when the gap exceeds 1.5 times the weighted char
					// spacing. If it has none, a space is inserted when the gap exceeds 40% of the
					// smaller of space and average width; for example, limit 5 and adjustment -2.5
					// gives 0.5 > 0.4. Otherwise the gap is folded into the character's width.
					if (group.Adjustments[k] < 0.0)
					{
						Advance next = position.Move(-group.Adjustments[k]);
						double distance = next.DistanceTo(position);
						if ((hasSpace && distance / charSpacing > 1.5) || (!hasSpace && -group.Adjustments[k] / limit > 0.4))
						{
							widths.Add(group.Widths[k]);
							glyphWidths.Add(group.GlyphWidths[k]);
							text.Append(group.Text[k]);
							widths.Add(-group.Adjustments[k]);
							glyphWidths.Add(spaceWidth);
							text.Append(' ');
							group.State.InsertedSpaces++;
						}
						else
						{
							widths.Add(group.Widths[k] - adjustment);
							glyphWidths.Add(group.GlyphWidths[k]);
							text.Append(group.Text[k]);
						}
						position = next.Copy();
					}
					else if (group.Adjustments[k] > 0.0)
					{
						// A positive adjustment pulls the pen back. A character whose width is
						// zero after undoing horizontal scaling gets width 1 minus the adjustment.
						double scaledWidth = group.Widths[k] * 100.0 / group.State.HorizontalScaling;
						position = position.Move(-group.Adjustments[k]);
						if (scaledWidth > 0.0)
						{
							widths.Add(group.Widths[k] - adjustment);
						}
						else if (scaledWidth == 0.0)
						{
							widths.Add(1.0 - group.Adjustments[k]);
						}
						else
						{
							widths.Add(group.Widths[k] - adjustment);
						}
						glyphWidths.Add(group.GlyphWidths[k]);
						text.Append(group.Text[k]);
					}
					else
					{
						widths.Add(group.Widths[k] - adjustment);
						glyphWidths.Add(group.GlyphWidths[k]);
						text.Append(group.Text[k]);
					}
					// When word spacing exceeds 30% of the average width and the character's
					// advance beyond its glyph exceeds spaceWidth / 1.1, the last width is split
					// into glyph plus remainder and a space is appended. For example, width 8,
					// glyph 5, adjustment 0 and spaceWidth 2.2 give 3 > 2, so a space of width 3
					// is added.
					if (group.Text[k] != ' ' && group.State.WordSpacing > averageWidth * 0.30000001192092896)
					{
						double glyphWidth = group.GlyphWidths[k];
						if ((group.Widths[k] - glyphWidth) / 1.0 - group.Adjustments[k] > spaceWidth / 1.1)
						{
							text.Append(' ');
							double rest = widths[widths.Count - 1] - glyphWidth;
							widths[widths.Count - 1] = glyphWidth;
							widths.Add(rest);
							glyphWidths.Add(spaceWidth);
						}
					}
				}
				// The rebuilt lists replace the group's own data, and End is pulled back by the
				// word spacing.
				group.Widths = widths;
				group.GlyphWidths = glyphWidths;
				group.Text = text.ToString();
				group.End = group.End.Move(-group.State.WordSpacing);
			}
			group.Tolerance = this.Tolerance;
			group.Offset = this.Offset;
			group.Padding = this.Padding;
			// Object groups go only to objectLines and are never split. When ObjectIndex is not
			// -1, their text becomes the template name, ".object", the index, a dot and the
			// ImageType name of ImageKind.
			if (group.IsObject)
			{
				if (group.ObjectIndex != -1)
				{
					group.Text = string.Concat(new string[]
					{
						this.Template.Name,
						".object",
						group.ObjectIndex.ToString(),
						".",
						Enum.GetName(typeof(ImageUtil.ImageType), this.ImageKind)
					});
				}
				objectGroups.Add(group);
				objectIndexes.Add(i);
				this.objectLines.Add(group);
				group = null;
			}
			else if (group.IsFixed && !this.SplitFixedGroups)
			{
				// Fixed groups stay whole unless SplitFixedGroups is set.
				this.textLines.Add(group);
				textIndexes.Add(i);
				group = null;
			}
			else if (!this.SkipLayout && splitWords)
			{
				// When extra widths or callouts exist, SplitAtColumns runs first and a null result
				// means no column split. Every word produced records its source group index i in
				// textIndexes for the later merge.
				List<CellGroup> columnParts = null;
				List<CellGroup> words;
				if (this.ExtraWidths.Count > 0 || (this.Callouts != null && this.Callouts.Count > 0))
				{
					columnParts = this.SplitAtColumns(group);
				}
				if (columnParts == null)
				{
					words = this.SplitWords(group);
				}
				else
				{
					words = new List<CellGroup>();
					foreach (CellGroup part in columnParts)
					{
						words.AddRange(this.SplitWords(part));
					}
				}
				this.textLines.AddRange(words);
				for (int l = 0; l < words.Count; l++)
				{
					textIndexes.Add(i);
				}
			}
			else
			{
				this.textLines.Add(group);
				textIndexes.Add(i);
			}
		}
		if (this.SampleColors)
		{
			// 2.0833333 equals 150 / 72, matching the 150 passed to RenderPage, and converts line
			// bounds to bitmap pixels.
			float pixelScale = 2.0833333f;
			using (Bitmap bitmap = this.RenderPage(150f))
			{
				int width = bitmap.Width;
				int height = bitmap.Height;
				using (PixelSampler sampler = new PixelSampler(bitmap))
				{
					foreach (CellGroup line in this.textLines)
					{
						Annotation bounds = this.GetBounds(line, false);
						int x = (int)Math.Round((double)(bounds.Left * pixelScale) + 0.5, 0);
						// Colour is sampled two pixels below the line's rounded top-left corner.
						// Lines whose sample point lies outside the bitmap keep their existing
						// Color.
						int y = (int)Math.Round((double)(bounds.Top * pixelScale) + 0.5, 0) + 2;
						if (x >= 0 && x < width && y >= 0 && y < height)
						{
							sampler.Sample(x, y);
							line.Color = Color.FromArgb((int)sampler.Red, (int)sampler.Green, (int)sampler.Blue);
						}
					}
				}
			}
		}
		this.PreviousLines.Clear();
		groups.Clear();
		groups = null;
		this.PreviousLines = null;
		// Highlights and Annotations are used as covers only when Markers or Callouts are present.
		// Line bounds are mapped through PageTransform before being compared with cover
		// rectangles.
		if (!this.SkipLayout && this.DedupeOverlaps && (this.Markers != null || this.Callouts != null))
		{
			List<RectangleF> lineBounds = new List<RectangleF>();
			List<int> lineOrders = new List<int>();
			List<Annotation> covers = new List<Annotation>();
			if (this.Markers != null)
			{
				covers.AddRange(this.Markers);
			}
			if (this.Highlights != null)
			{
				covers.AddRange(this.Highlights);
			}
			if (this.Callouts != null)
			{
				covers.AddRange(this.Callouts);
			}
			if (this.Annotations != null)
			{
				covers.AddRange(this.Annotations);
			}
			for (int m = 0; m < this.textLines.Count; m++)
			{
				CellGroup line = this.textLines[m];
				RectangleF rect = this.GetBounds(line, false).Bounds;
				double left = (double)rect.X;
				double top = (double)rect.Y;
				double right = (double)rect.Right;
				double bottom = (double)rect.Bottom;
				this.TransformPoint(this.PageTransform, line, ref left, ref top);
				this.TransformPoint(this.PageTransform, line, ref right, ref bottom);
				rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
				lineBounds.Add(rect);
				lineOrders.Add(line.Order);
			}
			bool[] covered = new bool[this.textLines.Count];
			for (int n = 0; n < lineBounds.Count; n++)
			{
				RectangleF lineRect = lineBounds[n];
				foreach (Annotation cover in covers)
				{
					RectangleF coverRect = cover.Bounds;

					// A line is hidden when a cover holds more than 95% of it with over 50%
					// overlap, and the cover's Tag[0] order is at least the line's Order, or the
					// cover has no Tag.
					if (ImageUtil.CoveragePercent(lineRect, coverRect) > 95.0 && ImageUtil.OverlapPercent(lineRect, coverRect) > 50.0 && (cover.Tag == null || (int)((object[])cover.Tag)[0] >= lineOrders[n]))
					{
						covered[n] = true;
						break;
					}
				}
			}
			// Removing from the back keeps earlier indices valid, and textIndexes is trimmed in
			// step with textLines.
			for (int n = covered.Length - 1; n >= 0; n--)
			{
				if (covered[n])
				{
					this.textLines.RemoveAt(n);
					textIndexes.RemoveAt(n);
				}
			}
		}
		if (!this.SkipLayout && !keepDuplicates)
		{
			// Lines are paired with their current index and ordered by Start.X so that near copies
			// become neighbours while removal still uses the original positions.
			List<KeyValuePair<CellGroup, int>> ordered = new List<KeyValuePair<CellGroup, int>>(this.textLines.Count);
			for (int j = 0; j < this.textLines.Count; j++)
			{
				ordered.Add(new KeyValuePair<CellGroup, int>(this.textLines[j], j));
			}
			ordered.Sort((KeyValuePair<CellGroup, int> kvpLeft, KeyValuePair<CellGroup, int> kvpRight) => kvpLeft.Key.Start.X.CompareTo(kvpRight.Key.Start.X));
			List<int> duplicates = new List<int>();
			for (int j = 0; j < ordered.Count - 1; j++)
			{
				CellGroup first = ordered[j].Key;
				CellGroup second = ordered[j + 1].Key;
				if (first.Text == second.Text)
				{
					double dx = second.Start.X - first.Start.X;
					double dy = second.Start.Y - first.Start.Y;
					double size = Math.Round(first.State.FontSize, 2);
					double otherSize = Math.Round(second.State.FontSize, 2);
					// Copies must share the rounded font size and lie within a third of it on both
					// axes; for example, size 12 allows offsets under 4. The j++ skips the partner
					// so each line is reported at most once.
					if (size == otherSize && Math.Abs(dx) < size / 3.0 && Math.Abs(dy) < size / 3.0)
					{
						if (dx > 0.0 && dy <= 0.0)
						{
							duplicates.Add(ordered[j + 1].Value);
							j++;
						}
						else if (dx < 0.0 && dy >= 0.0)
						{
							duplicates.Add(ordered[j].Value);
							j++;
						}
					}
				}
			}
			// Sorting the indexes and removing from the highest keeps the remaining indexes valid.
			duplicates.Sort();
			for (int j = duplicates.Count - 1; j >= 0; j--)
			{
				this.textLines.RemoveAt(duplicates[j]);
				textIndexes.RemoveAt(duplicates[j]);
			}
		}
		// ApplyMarks runs on every text line before the flagged markers are pruned.
		if (this.MarkRemoved || this.MarkHidden)
		{
			for (int j = 0; j < this.textLines.Count; j++)
			{
				this.ApplyMarks(this.textLines[j], this.MarkRemoved, this.MarkHidden);
			}
			// Markers are read here only when present. Markers whose Tag[3] is true are removed
			// once marking is done.
			for (int j = (this.Markers != null ? this.Markers.Count : 0) - 1; j >= 0; j--)
			{
				object[] tag = this.Markers[j].Tag as object[];
				if (tag != null && (bool)tag[3])
				{
					this.Markers.RemoveAt(j);
				}
			}
		}
		if (!this.SkipLayout && splitWords)
		{
			// MergeSplitLines uses textIndexes and objectIndexes to relate pieces to their source
			// groups.
			this.textLines = this.MergeSplitLines(this.textLines, objectGroups, textIndexes, objectIndexes, false);
		}
		if (sort)
		{
			// Sorting uses CellGroup's own comparison.
			this.textLines.Sort();
		}
		if (!this.SkipLayout)
		{
			// A line found to duplicate an unmarked line is marked and never serves as the outer
			// line afterwards, so of two mutual duplicates only the later one is removed. Only
			// textLines is trimmed here.
			bool[] contained = new bool[this.textLines.Count];
			for (int j = 0; j < this.textLines.Count; j++)
			{
				if (!contained[j])
				{
					CellGroup outer = this.textLines[j];
					for (int k = 0; k < this.textLines.Count; k++)
					{
						if (j != k && !contained[k] && this.textLines[k].IsDuplicateOf(outer))
						{
							contained[k] = true;
						}
					}
				}
			}
			for (int j = this.textLines.Count - 1; j >= 0; j--)
			{
				if (contained[j])
				{
					this.textLines.RemoveAt(j);
				}
			}
		}
		// A second merge runs after containment removal when overlap dedupe is off.
		if (!this.SkipLayout && splitWords && !this.DedupeOverlaps)
		{
			this.textLines = this.MergeSplitLines(this.textLines, objectGroups, textIndexes, objectIndexes, false);
		}
		// Text lines come before object lines in the published list.
		this.Lines = new List<CellGroup>();
		this.Lines.AddRange(this.textLines);
		this.Lines.AddRange(this.objectLines);
		this.CachedLines = this.Lines;
	}

	/// <summary>
	/// Cache handling matches LayoutLines, but the last-flag fields are written only when a fresh
	/// cache with different flags is replaced.
	/// </summary>
	protected void LayoutLinesFallback(bool combine, bool sort, bool splitWords, bool keepDuplicates)
	{
		if (this.CachedLines != null)
		{
			if (this.IsCacheStale())
			{
				this.CachedLines.Clear();
				this.CachedLines = null;
				if (this.CachedGroups != null)
				{
					this.CachedGroups.Clear();
					this.CachedGroups = null;
				}
			}
			else
			{
				if (this.lastCombine == combine && this.lastSort == sort && this.lastSplitWords == splitWords && this.lastKeepDuplicates == keepDuplicates)
				{
					return;
				}
				this.CachedLines.Clear();
				this.CachedLines = null;
				this.lastCombine = combine;
				this.lastSort = sort;
				this.lastSplitWords = splitWords;
				this.lastKeepDuplicates = keepDuplicates;
			}
		}
		List<CellGroup> groups = this.BuildGroups(combine, sort, splitWords, null);
		if (this.textLines != null)
		{
			this.textLines.Clear();
			this.textLines = null;
		}
		if (this.objectLines != null)
		{
			this.objectLines.Clear();
			this.objectLines = null;
		}
		this.textLines = new List<CellGroup>();
		this.objectLines = new List<CellGroup>();
		List<CellGroup> objectGroups = new List<CellGroup>();
		List<int> objectIndexes = new List<int>();
		List<int> textIndexes = new List<int>();
		for (int i = 0; i < groups.Count; i++)
		{
			if (i % 200 == 0)
			{
				this.ReportProgress(20.0 + (float)i / (float)groups.Count * 100f * 0.2);
			}
			CellGroup group = groups[i];
			group.FontInfo.FallbackMode = this.FallbackMode;
			if (group != null && group.Adjustments != null && group.Adjustments.Count == group.Widths.Count)
			{
				group.FontInfo.FallbackMode = this.FallbackMode;
				List<double> widths = new List<double>();
				List<double> glyphWidths = new List<double>();
				StringBuilder text = new StringBuilder();
				double scale = Math.Round(1.0 / group.FontInfo.Matrix[0, 0], 4);
				double averageWidth = group.State.FontSize * (group.FontInfo.AverageWidth / scale) * (group.State.HorizontalScaling / 100.0);
				double spaceWidth = Math.Abs(group.FontInfo.SpaceWidth / scale * (group.State.HorizontalScaling / 100.0) * group.State.FontSize);
				// The gap unit is spaceWidth unless that reaches averageWidth. In that case it
				// becomes averageWidth when their ratio is under 0.5, else half of averageWidth;
				// for example, average 5 and space 6 give a unit of 2.5.
				double gapRatio = 0.6;
				double gapUnit = spaceWidth;
				if (spaceWidth >= averageWidth)
				{
					gapUnit = ((averageWidth / spaceWidth < 0.5) ? averageWidth : (averageWidth * 0.5));
				}
				for (int j = 0; j < group.Widths.Count; j++)
				{
					// The gap is the widening from the adjustment less the absolute word spacing.
					double gap = -group.Adjustments[j] - Math.Abs(group.State.WordSpacing);
					if (group.Adjustments[j] < 0.0)
					{
						if (group.Text[j] != ' ' && gap > 0.0 && gap / gapUnit > gapRatio)
						{
							widths.Add(group.Widths[j]);
							glyphWidths.Add(group.GlyphWidths[j]);
							text.Append(group.Text[j]);
							// Several spaces may be inserted, one per whole gap unit, with a
							// minimum of one. For example, gap 6 and unit 2.5 give 2.4, so two
							// spaces are inserted.
							int spaces = (int)(gap / gapUnit);
							if (spaces == 0)
							{
								spaces = 1;
							}
							for (int k = 0; k < spaces; k++)
							{
								widths.Add(spaceWidth);
								glyphWidths.Add(spaceWidth);
								text.Append(' ');
								group.State.InsertedSpaces++;
							}
						}
						else
						{
							widths.Add(group.Widths[j] - group.Adjustments[j]);
							glyphWidths.Add(group.GlyphWidths[j]);
							text.Append(group.Text[j]);
						}
					}
					else
					{
						// A non-negative adjustment is absorbed into the character's width.
						widths.Add(group.Widths[j] - group.Adjustments[j]);
						glyphWidths.Add(group.GlyphWidths[j]);
						text.Append(group.Text[j]);
						if (group.Text[j] != ' ' && gap > 0.0 && gap / gapUnit > gapRatio)
						{
							widths.Add(spaceWidth);
							glyphWidths.Add(spaceWidth);
							text.Append(' ');
							group.State.InsertedSpaces++;
						}
					}
					if (group.Text[j] != ' ' && group.State.WordSpacing > averageWidth * 0.30000001192092896)
					{
						double glyphWidth = group.GlyphWidths[j];
						if ((group.Widths[j] - glyphWidth) / 1.0 - group.Adjustments[j] > spaceWidth / 1.1)
						{
							text.Append(' ');
							double rest = widths[widths.Count - 1] - glyphWidth;
							widths[widths.Count - 1] = glyphWidth;
							widths.Add(rest);
							glyphWidths.Add(spaceWidth);
						}
					}
				}
				group.Widths = widths;
				group.GlyphWidths = glyphWidths;
				group.Text = text.ToString();
				// Adjustments are reset to zeros sized to the new widths, so they stay aligned
				// with Widths and add nothing when SplitWords moves the pen in fallback mode.
				group.Adjustments = new List<double>(new double[widths.Count]);
				group.End = group.End.Move(-group.State.WordSpacing);
			}
			group.Tolerance = this.Tolerance;
			group.Offset = this.Offset;
			group.Padding = this.Padding;
			if (group.IsObject)
			{
				if (group.ObjectIndex != -1)
				{
					group.Text = string.Concat(new string[]
					{
						this.Template.Name,
						".object",
						group.ObjectIndex.ToString(),
						".",
						Enum.GetName(typeof(ImageUtil.ImageType), this.ImageKind)
					});
				}
				objectGroups.Add(group);
				objectIndexes.Add(i);
				this.objectLines.Add(group);
				group = null;
			}
			else if (group.IsFixed && !this.SplitFixedGroups)
			{
				this.textLines.Add(group);
				textIndexes.Add(i);
				group = null;
			}
			else if (!this.SkipLayout && splitWords)
			{
				List<CellGroup> columnParts = null;
				List<CellGroup> words;
				if (this.ExtraWidths.Count > 0 || (this.Callouts != null && this.Callouts.Count > 0))
				{
					columnParts = this.SplitAtColumns(group);
				}
				if (columnParts == null)
				{
					words = this.SplitWords(group);
				}
				else
				{
					words = new List<CellGroup>();
					foreach (CellGroup part in columnParts)
					{
						words.AddRange(this.SplitWords(part));
					}
				}
				this.textLines.AddRange(words);
				for (int l = 0; l < words.Count; l++)
				{
					textIndexes.Add(i);
				}
			}
			else
			{
				this.textLines.Add(group);
				textIndexes.Add(i);
			}
		}
		this.PreviousLines.Clear();
		groups.Clear();
		groups = null;
		this.PreviousLines = null;
		// Cover removal here is gated by keepDuplicates rather than DedupeOverlaps.
		if (!this.SkipLayout && !keepDuplicates && (this.Markers != null || this.Callouts != null))
		{
			List<RectangleF> lineBounds = new List<RectangleF>();
			List<int> lineOrders = new List<int>();
			List<Annotation> covers = new List<Annotation>();
			if (this.Markers != null)
			{
				covers.AddRange(this.Markers);
			}
			if (this.Highlights != null)
			{
				covers.AddRange(this.Highlights);
			}
			if (this.Callouts != null)
			{
				covers.AddRange(this.Callouts);
			}
			if (this.Annotations != null)
			{
				covers.AddRange(this.Annotations);
			}
			for (int m = 0; m < this.textLines.Count; m++)
			{
				CellGroup line = this.textLines[m];
				RectangleF rect = this.GetBounds(line, false).Bounds;
				double left = (double)rect.X;
				double top = (double)rect.Y;
				double right = (double)rect.Right;
				double bottom = (double)rect.Bottom;
				this.TransformPoint(this.PageTransform, line, ref left, ref top);
				this.TransformPoint(this.PageTransform, line, ref right, ref bottom);
				rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
				lineBounds.Add(rect);
				lineOrders.Add(line.Order);
			}
			bool[] covered = new bool[this.textLines.Count];
			for (int n = 0; n < lineBounds.Count; n++)
			{
				RectangleF lineRect = lineBounds[n];
				foreach (Annotation cover in covers)
				{
					RectangleF coverRect = cover.Bounds;

					if (ImageUtil.CoveragePercent(lineRect, coverRect) > 95.0 && ImageUtil.OverlapPercent(lineRect, coverRect) > 50.0 && (cover.Tag == null || (int)((object[])cover.Tag)[0] >= lineOrders[n]))
					{
						covered[n] = true;
						break;
					}
				}
			}
			for (int n = covered.Length - 1; n >= 0; n--)
			{
				if (covered[n])
				{
					this.textLines.RemoveAt(n);
					textIndexes.RemoveAt(n);
				}
			}
		}
		if (!this.SkipLayout && !keepDuplicates)
		{
			// Only lines adjacent in the current order are compared; objects and graphics are
			// skipped. The tolerance is half the rounded font size, so size 10 allows offsets
			// under 5.
			for (int j = 0; j < this.textLines.Count - 1; j++)
			{
				if (!this.textLines[j].IsObject && !this.textLines[j].IsGraphic && !this.textLines[j + 1].IsObject && !this.textLines[j + 1].IsGraphic && this.textLines[j].Text == this.textLines[j + 1].Text)
				{
					double dx = this.textLines[j + 1].Start.X - this.textLines[j].Start.X;
					double dy = this.textLines[j + 1].Start.Y - this.textLines[j].Start.Y;
					double size = Math.Round(this.textLines[j].State.FontSize, 2);
					double otherSize = Math.Round(this.textLines[j + 1].State.FontSize, 2);
					if (size == otherSize && Math.Abs(dx) < size / 2.0 && Math.Abs(dy) < size / 2.0)
					{
						if (dx > 0.0 && dy < 0.0)
						{
							this.textLines.RemoveAt(j + 1);
							textIndexes.RemoveAt(j + 1);
						}
						else if (dx < 0.0 && dy > 0.0)
						{
							this.textLines.RemoveAt(j);
							textIndexes.RemoveAt(j);
						}
					}
				}
			}
		}
		if (!this.SkipLayout && splitWords)
		{
			this.textLines = this.MergeSplitLines(this.textLines, objectGroups, textIndexes, objectIndexes, false);
		}
		if (sort)
		{
			this.textLines.Sort();
		}
		if (!this.SkipLayout)
		{
			bool[] contained = new bool[this.textLines.Count];
			for (int j = 0; j < this.textLines.Count; j++)
			{
				if (!contained[j])
				{
					CellGroup outer = this.textLines[j];
					for (int k = 0; k < this.textLines.Count; k++)
					{
						if (j != k && !contained[k] && this.textLines[k].IsDuplicateOf(outer))
						{
							contained[k] = true;
						}
					}
				}
			}
			for (int j = this.textLines.Count - 1; j >= 0; j--)
			{
				if (contained[j])
				{
					this.textLines.RemoveAt(j);
				}
			}
		}
		if (!this.SkipLayout && splitWords && !this.DedupeOverlaps)
		{
			this.textLines = this.MergeSplitLines(this.textLines, objectGroups, textIndexes, objectIndexes, false);
		}
		this.Lines = new List<CellGroup>();
		this.Lines.AddRange(this.textLines);
		this.Lines.AddRange(this.objectLines);
		this.CachedLines = this.Lines;
	}

	/// <summary>
	/// True in Columns mode. Otherwise EnsureLimits runs before UseLimit and ActiveCount are read.
	/// </summary>
	internal bool UsesScaling
	{
		get
		{
			if (this.Template.Mode == RenderMode.Columns)
			{
				return true;
			}
			this.EnsureLimits();
			return this.UseLimit && this.ActiveCount > 0;
		}
	}

	/// <summary>
	/// Returns the word pieces in order. Earlier pieces are clones, and the original group is
	/// sliced in place to become the last piece. A group without a space, or with one character, is
	/// returned whole.
	/// </summary>
	private List<CellGroup> SplitWords(CellGroup group)
	{
		List<CellGroup> words = new List<CellGroup>();
		int firstSpace = group.Text.IndexOf(' '.ToString(), StringComparison.Ordinal);
		if (firstSpace > -1 && group.CharCount > 1)
		{
			// A space run splits only when its total width exceeds this threshold, compared with a
			// tolerance of Tolerance * 0.01, and a non-space follows.
			double threshold = group.AverageCharWidth() * this.WordSpacingFactor;
			Advance start = group.Start.Copy();
			// Leading and trailing spaces are excluded, and the first word starts after the
			// leading spaces' width.
			int leading = group.LeadingSpaces();
			int trailing = group.TrailingSpaces();
			if (leading > 0)
			{
				start = start.Move(group.LeadingWidth());
			}
			Advance position = start.Copy();
			// Vertical groups start the pen at the group's End.Y.
			if (group.Kind == LineKind.Vertical)
			{
				position.Y = group.End.Y;
			}
			// These accumulate consecutive spaces, so a run of narrow spaces can together pass the
			// threshold.
			double gapWidth = 0.0;
			int gapCount = 0;
			int end = group.CharCount - trailing;
			int wordStart = leading;
			for (int t = leading; t < end; t++)
			{
				bool split = false;
				if (group.Text[t] == ' ')
				{
					// For example, with threshold 3 and two spaces of width 2, the first gives 2
					// and does not split. The second gives 2 + 2 = 4 and splits, and the word's
					// length excludes the earlier space. Its End is pulled back by the accumulated
					// gap width.
					if (ImageUtil.Compare(group.Widths[t] + gapWidth, threshold, this.Tolerance * 0.01) == MatchResult.Greater && t < end - 1 && group.Text[t + 1] != ' ')
					{
						if (t > wordStart)
						{
							int length = t - wordStart;
							string wordText = group.Text.Substring(wordStart, length - gapCount).Trim();
							// Ignored words are dropped unless KeepIgnoredWords is set, but they
							// still end the current word.
							bool ignored = this.IsIgnoredWord(wordText) && !this.KeepIgnoredWords;
							CellGroup word = group.Clone();
							word.Slice(wordStart, length - gapCount);
							word.Start = start.Copy();
							word.End = position.Copy();
							if (gapCount > 0)
							{
								word.End = word.End.Move(-gapWidth);
							}
							if (!ignored)
							{
								words.Add(word);
							}
							split = true;
							gapWidth = 0.0;
							gapCount = 0;
						}
						wordStart = t + 1;
					}
					gapCount++;
					gapWidth += group.Widths[t];
				}
				else if (group.Widths[t] < -50.0 * Math.Abs(group.AverageCharWidth()))
				{
					// A width below -50 times the average character width is a large backward
					// jump. It ends the word, and that character is kept inside it.
					if (t > wordStart)
					{
						int length = t + 1 - wordStart;
						string wordText = group.Text.Substring(wordStart, length - gapCount).Trim();
						bool ignored = this.IsIgnoredWord(wordText) && !this.KeepIgnoredWords;
						CellGroup word = group.Clone();
						word.Slice(wordStart, length - gapCount);
						word.Start = start.Copy();
						word.End = position.Copy();
						if (gapCount > 0)
						{
							word.End = word.End.Move(-gapWidth);
						}
						if (!ignored)
						{
							words.Add(word);
						}
						split = true;
						gapWidth = 0.0;
						gapCount = 0;
					}
					wordStart = t + 1;
				}
				else
				{
					gapCount = 0;
					gapWidth = 0.0;
				}
				// In fallback mode the pen advances by the absolute width minus adjustment. A
				// large backward jump moves by the signed width; any other character moves by the
				// absolute width.
				if (this.FallbackMode)
				{
					if (t < group.Adjustments.Count)
					{
						position = position.Move(Math.Abs(group.Widths[t] - group.Adjustments[t]));
					}
					else
					{
						position = position.Move(Math.Abs(group.Widths[t]));
					}
				}
				else if (group.Widths[t] < -50.0 * Math.Abs(group.AverageCharWidth()))
				{
					position = position.Move(group.Widths[t]);
				}
				else
				{
					position = position.Move(Math.Abs(group.Widths[t]));
				}
				if (split)
				{
					// The next word starts where the pen stands after the character that caused
					// the split.
					start = position.Copy();
				}
			}
			if (wordStart == 0)
			{
				wordStart = leading;
			}
			// The remaining tail becomes the group itself. If every character is a trailing space,
			// nothing is added.
			if (trailing < group.CharCount)
			{
				group.Slice(wordStart, group.CharCount - wordStart - trailing);
				group.Start = start.Copy();
				group.End = position.Copy();
			}
			else
			{
				group = null;
			}
		}
		if (group != null)
		{
			// Only this last piece, or an unsplit group, passes through NormalizeText; earlier
			// words keep their sliced text.
			group.Text = ImageUtil.NormalizeText(group.Text);
			words.Add(group);
		}
		return words;
	}
}
