/*
 * Splits text items where column boundaries cut through them, merges neighbouring items on one
 * line into single runs, and turns items into layout runs with bounds. SplitIntoLines cuts an item
 * at preset x boundaries or dark guide boxes. MergeLines walks items in order, drops hidden or
 * covered ones, and joins same-line neighbours that CanJoinLines accepts, either by appending
 * (with one space for wide gaps) or by writing over overlapping characters. GetBounds2 and
 * ComputeRect give the boxes both steps measure with. BuildItems keeps its result in CachedItems
 * until ResetCache clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

internal partial class FormFieldWidgets : IDisposable
{
	/// <summary>
	/// Returns null (no split) for items of at most one character or only whitespace. Otherwise it
	/// advances a matrix glyph by glyph, and each boundary inside a glyph's advance emits a sliced
	/// copy of the text so far. The passed item is itself sliced to the remainder, gets new
	/// matrices and is added last, so a non-null result always ends with it.
	/// </summary>
	private List<ContentItem> SplitIntoLines(ContentItem item)
	{
		if (item.CharCount <= 1 || item.Text.Trim().Length == 0)
		{
			return null;
		}
		string text = item.Text;
		// Cuts are only tested for indexes in [first, last - 1). For "  ab c " (length 7), first =
		// 2 and last = 6, so indexes 2 to 4 are tested and no cut falls in the padding or after
		// the last visible character.
		int first = PdfUtil.CountLeadingSpaces(text);
		int last = text.Length - PdfUtil.CountTrailingSpaces(text);
		List<ContentItem> parts = new List<ContentItem>();
		LayoutBox bounds = GetBounds2(item, false);
		Matrix2 start = item.StartMatrix.Clone();
		Matrix2 current = start.Clone();
		if (item.Alignment == Alignment.Vertical) current.Y = item.EndMatrix.Y;
		double scale = item.StartMatrix.Scale;
		int partStart = 0;
		for (int index = 0; index < item.CharCount; index++)
		{
			bool split = false;
			bool boundary = false;
			double x = current.X;
			// For this one font name, zero widths become the default width times font size times
			// the font matrix's horizontal scale. The value is written back into the item, so
			// later slices and merges see it too.
			if (item.Font.Name == "/HYGoThic-Medium" && item.Widths[index] == 0)
			{
				item.Widths[index] = item.Font.DefaultWidth * item.State.FontSize * item.Font.FontMatrix[0, 0];
				item.GlyphWidths[index] = item.Widths[index];
			}
			double width = item.Widths[index] * scale;
			double glyphWidth = item.GlyphWidths[index] * scale;
			// right ends the glyph's advance and glyphRight ends its inked width; the gap between
			// them decides which side a boundary character falls on.
			double right = x + width;
			double glyphRight = x + glyphWidth;
			int extra = 0;
			if (index >= first && index < last - 1)
			{
				if (PresetBoundaries.Count > 0)
				{
					foreach (double boundaryX in PresetBoundaries)
					{
						double position = boundaryX + OffsetX;
						// A boundary counts only when it lies strictly inside this glyph's
						// advance, after shifting by OffsetX into the item's coordinates.
						boundary = x < position && position < right;
						if (boundary)
						{
							// extra = 1 keeps the current character in the left piece. Example: x
							// = 10, glyph width 4, advance 6, boundary at 15 gives 14 < 15 < 16,
							// so extra = 1. A boundary at 12 would start the right piece with this
							// character.
							if ((glyphRight < position && position < right) || text[index] == ' ')
							{
								extra = 1;
							}
							else
							{
								extra = 0;
							}
							break;
						}
						// Once a boundary lies past the item's end, the remaining boundaries are
						// not checked.
						if (position > item.EndMatrix.X)
						{
							break;
						}
					}
				}
				else if (Guides?.Count > 0)
				{
					foreach (LayoutBox guide in Guides)
					{
						// A guide's Tag is an object array holding its colour at [1] and its shape
						// at [2]. Untagged guides count as white, so they never cut.
						Color color = guide.Tag != null ? (Color)((object[])guide.Tag)[1] : Color.White;
						double guideLeft = guide.Left + OffsetX;
						double guideRight = guide.Right + OffsetX;
						// A guide cuts only if none of R, G or B is 255, it overlaps the item's
						// height by more than 99 percent, and its left or right edge lies inside
						// the glyph's advance.
						boundary = color.R < 255 && color.G < 255 && color.B < 255 && PdfUtil.OverlapPercent(bounds.Top, bounds.Bottom, guide.Top, guide.Bottom, false) > 99 && ((x < guideLeft && guideLeft < right) || (x < guideRight && guideRight < right));
						if (boundary)
						{
							object[] tag = guide.Tag as object[];
							if (tag != null)
							{
								ContentItem shape = tag[2] as ContentItem;
								// A clip path on the guide's shape lying within 1 unit of the
								// guide's slice across the text cancels the cut.
								if (shape?.Appearance.ClipPaths.Count > 0)
								{
									bool clipped = false;
									RectangleF guideRect = new RectangleF((float)guideLeft, (float)bounds.Top, (float)(guideRight - guideLeft), (float)(bounds.Bottom - bounds.Top));
									foreach (GraphicsPath path in shape.Appearance.ClipPaths)
									{
										RectangleF clip = path.GetBounds();
										if (PdfUtil.RectDistance(guideRect, clip) < 1)
										{
											clipped = true;
											break;
										}
									}
									if (clipped)
									{
										boundary = false;
									}
								}
							}
						}
						if (boundary)
						{
							if (text[index] == ' ')
							{
								extra = 1;
							}
							else if ((x + width / 4 < guideLeft && guideLeft < right) || (x + width / 4 < guideRight && guideRight < right))
							{
								extra = 1;
							}
							else
							{
								extra = 0;
							}
						}
						if (boundary || guideLeft > item.EndMatrix.X)
						{
							break;
						}
					}
				}
			}
			// A blank piece is not emitted and partStart stays put, so the blank run is carried
			// into the next piece.
			if (boundary && !PdfUtil.IsBlankRange(text, partStart, (index - partStart) + extra))
			{
				ContentItem part = item.Copy();
				part.Slice(partStart, (index - partStart) + extra);
				part.StartMatrix = start.Clone();
				// current has not yet advanced past this glyph, so the piece ends at the glyph's
				// starting position.
				part.EndMatrix = current.Clone();
				parts.Add(part);
				split = true;
				partStart = index + extra;
			}
			// With adjusted widths the advance uses width minus the per-character adjustment.
			// Characters beyond the adjustment list use the plain width.
			if (useAdjustedWidths && index < item.Adjustments.Count)
			{
				current = current.Translate(item.Widths[index] - item.Adjustments[index]);
			}
			else
			{
				current = current.Translate(item.Widths[index]);
			}
			if (split)
			{
				// The next piece starts after the current glyph's advance.
				start = current.Clone();
			}
		}
		// Whatever follows the last cut stays in the original item, which is appended after all
		// cut pieces.
		item.Slice(partStart, item.CharCount - partStart);
		item.StartMatrix = start;
		item.EndMatrix = current.Clone();
		parts.Add(item);
		return parts;
	}

	private bool MatchesStartToken(string text)
	{
		// Both token tests trim and normalise before pattern matching. MergeLines uses them to
		// detect a block start in the current item or a block end in the previous one.
		string trimmed = text.Trim();
		text = trimmed;
		text = PdfUtil.Normalize(text);
		return PdfUtil.MatchesPattern(text, startToken);
	}

	private bool MatchesEndToken(string text)
	{
		string trimmed = text.Trim();
		text = trimmed;
		text = PdfUtil.Normalize(text);
		return PdfUtil.MatchesPattern(text, endToken);
	}

	/// <summary>
	/// The input list is copied and then cleared, and the same list is refilled as the output.
	/// previous is the line being built, current the item under test, and lastEnd the end of the
	/// last accepted or skipped item that gaps are measured from.
	/// </summary>
	private List<ContentItem> MergeLines(List<ContentItem> lines, List<ContentItem> shapes, List<int> itemIndexes, List<int> shapeIndexes, bool respectTokens)
	{
		List<ContentItem> items = new List<ContentItem>();
		items.AddRange(lines);
		lines.Clear();
		ContentItem current = null;
		ContentItem previous = null;
		bool skipped = false;
		Matrix2 lastEnd = null;
		for (int index = 0; index < items.Count; index++)
		{
			// After a skipped item, previous is kept and lastEnd keeps the skipped item's end, so
			// the next gap is measured from there.
			if (!skipped)
			{
				if (current != null)
				{
					lastEnd = current.EndMatrix.Clone();
					previous = current;
				}
			}
			skipped = false;
			current = items[index];
			current.Font.UseAdjustedWidths = useAdjustedWidths;
			if (checkObstacles)
			{
				// Text render mode 3 is PDF invisible text. The item is dropped and previous is
				// left untouched.
				if (current.State.RenderMode == 3)
				{
					current = null;
					continue;
				}
				if (current.Appearance.ClipPaths.Count > 0)
				{
					bool visible = true;
					LayoutBox box = GetBounds2(current, false);
					foreach (GraphicsPath path in current.Appearance.ClipPaths)
					{
						RectangleF clip = path.GetBounds();
						// Any clip path within 20 units of the item's box hides the whole item.
						if (PdfUtil.RectDistance(box.Bounds, clip) < 20)
						{
							visible = false;
							break;
						}
					}
					if (visible == false)
					{
						current = null;
						continue;
					}
				}
				if (shapes != null && shapeIndexes != null && itemIndexes != null)
				{
					// pendingOffset is zeroed while shapes are measured and restored afterwards,
					// so shape rendering here does not consume it.
					double savedOffset = pendingOffset;
					pendingOffset = 0;

					int itemIndex = itemIndexes[index];
					// shapeIndexes must be sorted for BinarySearch. The complement of a miss is
					// the insertion point, so the scan starts at the first shape at or after this
					// item's content index.
					int shapeStart = shapeIndexes.BinarySearch(itemIndex);
					if (shapeStart < 0) shapeStart = ~shapeStart;

					// The item's origin in top-down page coordinates, with Y flipped by
					// PageHeight.
					RectangleF origin = new RectangleF((float)current.StartMatrix.X, (float)(PageHeight - current.StartMatrix.Y), (float)(current.EndMatrix.X - current.StartMatrix.X), (float)current.State.TextHeight);

					for (int shapeIndex = shapeStart; shapeIndex < shapes.Count; ++shapeIndex)
					{
						if (current == null)
							break;

						ContentItem shape = shapes[shapeIndex];
						if (shape.IsShape == false)
							continue;

						Graphics graphics = null;

						RectangleF[] rects = RenderShapeCore(ref shape, ref graphics, true, null);

						if (rects == null || rects.Length == 0)
							continue;

						foreach (RectangleF rect in rects)
						{
							if (rect.IsEmpty)
								continue;

							// A stroked or filled shape whose rectangle contains the origin hides
							// the item. An opaque white fill with an opaque black stroke and line
							// cap 0 is skipped instead, so such framed boxes do not hide text.
							if (rect.Contains(origin.X, origin.Y))
							{
								if ((shape.Flags & DrawFlags.Stroke) == DrawFlags.Stroke ||
									(shape.Flags & DrawFlags.Fill) == DrawFlags.Fill)
								{
									if (
										shape.Appearance.FillColor.Name == "ffffffff" &&
										shape.Appearance.HasFill &&
										shape.Appearance.StrokeColor.Name == "ff000000" &&
										shape.Appearance.StrokeAlpha == 1 &&
										shape.Appearance.FillAlpha == 1 &&
										shape.Appearance.LineCap == 0)
									{
										continue;
									}

									current = null;
									break;
								}
							}
						}
					}
					pendingOffset = savedOffset;
				}
				if (current == null)
					continue;
			}
			// Empty non-standalone items are dropped, but their end still moves lastEnd.
			if (current.CharCount == 0 && current.IsStandalone == false)
			{
				lastEnd = current.EndMatrix.Clone();
				current = null;
				skipped = true;
				continue;
			}
			bool sameLine;
			sameLine = current.IsSameLine(previous);
			bool joinable;
			joinable = CanJoinLines(previous, current);
			bool startsBlock;
			startsBlock = MatchesStartToken(current.Text);
			bool endsBlock;
			endsBlock = previous != null && MatchesEndToken(previous.Text);
			bool tokenBreak;
			tokenBreak = joinable && allowShortWords == false && (startsBlock || endsBlock);
			if (sameLine)
			{
				if (disabled == false && joinable)
				{
					double height;
					height = current.GetHeight();
					double width, previousHeight, previousWidth;
					width = current.GetWidth();
					previousHeight = previous.GetHeight();
					previousWidth = previous.GetWidth();
					double spaceWidth, spaceHeight;
					// Threshold is the smaller of average width × widthFactor and average height ×
					// heightFactor. Example: widths 20 and 30 with factor 0.2 give 5, heights 10
					// and 10 with factor 0.3 give 3, so the threshold is 3. A zero or non-positive
					// side is set to MaxValue, so the other side decides.
					spaceWidth = (width + previousWidth) / 2 * widthFactor;
					spaceHeight = (height + previousHeight) / 2 * heightFactor;
					if (spaceWidth == 0)
						spaceWidth = double.MaxValue;
					if (spaceWidth < 0)
						spaceWidth = -1 * spaceWidth;
					if (spaceHeight <= 0)
						spaceHeight = double.MaxValue;
					double threshold;
					threshold = Math.Min(spaceWidth, spaceHeight);
					double gap;
					// gap is measured from lastEnd and endGap from previous's own end. When both
					// items use the same spacing, each is reduced by it.
					gap = current.StartMatrix.DistanceTo(lastEnd);
					if (current.Spacing == previous.Spacing)
					{
						gap = gap - current.Spacing;
					}
					double endGap;
					endGap = current.StartMatrix.DistanceTo(previous.EndMatrix);
					if (current.Spacing == previous.Spacing)
					{
						endGap = endGap - current.Spacing;
					}
					double tolerance;
					tolerance = Math.Abs(height * CharSpacing);
					ComparisonResult comparison;
					// Gaps are compared against |height × CharSpacing| within TolerancePercent
					// percent.
					comparison = PdfUtil.Compare(gap, tolerance, TolerancePercent * 0.01);
					// The whitespace test cancels out, so this reduces to: no token break in force
					// and Compare returns Equal. Then previous is emitted and current starts the
					// next line. Otherwise the items are joined below.
					if ((!respectTokens || (respectTokens && !tokenBreak)) &&
						(!(PdfUtil.IsWhiteSpace(current.Text) || comparison != ComparisonResult.Equal) || comparison == ComparisonResult.Equal))
					{
						lines.Add(previous);
						previous = current;
					}
					else
					{
						// Non-negative gap, or a positive gap from previous's end: append current
						// to previous.
						if (gap >= 0 || endGap > 0)
						{
							double savedY;
							if (!PdfUtil.EndsWith(previous.Buffer, ' '))
							{
								double spaceSize = threshold;
								int spaceCount = 0;
								// At most one space is inserted, when 1.05 × the larger gap
								// (rounded to 2 places) reaches the threshold. Example: gap 2.9,
								// threshold 3 gives 3.045 ≥ 3. The space's width is gap / scale.
								if (1.05f * Math.Round(Math.Max(gap, endGap), 2, MidpointRounding.AwayFromZero) >= Math.Round(spaceSize, 2, MidpointRounding.AwayFromZero))
									spaceCount = 1;
								if (spaceCount > 0)
								{
									int added = 0;
									List<double> spaceWidths = new List<double>();
									double consumed = 0;
									for (int k = 0; k < spaceCount; ++k)
									{
										if (k - 1 == spaceCount || (spaceCount == 1 && k == 0))
										{
											++added;
											spaceWidths.Add((gap - consumed) / current.StartMatrix.Scale);
										}
										else
										{
											consumed += spaceSize;
											++added;
											spaceWidths.Add(spaceSize / current.StartMatrix.Scale);
										}
									}
									previous.AppendText(new string(' ', added));
									previous.Widths.AddRange(spaceWidths);
								}
							}
							previous.AppendText(current.Text);
							previous.Widths.AddRange(current.Widths);
							// Characters are copied only when both items do not share one list,
							// which avoids doubling entries.
							if (!useAdjustedWidths && !(object.ReferenceEquals(previous.Characters, current.Characters)))
								previous.Characters.AddRange(current.Characters);
							// previous takes current's end but keeps its own baseline Y.
							savedY = previous.EndMatrix.Y;
							previous.EndMatrix = current.EndMatrix.Clone();
							previous.EndMatrix.Y = savedY;
							lastEnd = previous.EndMatrix.Clone();
							current = null;
						}
						else
						{
							if (gap < 0)
							{
								// Disjoint overlapping items: previous is emitted, and current
								// becomes previous on the next pass.
								if (current.IsDisjoint(previous) == true)
								{
									lines.Add(previous);
								}
								else
								{
									if (current.CharCount == 0)
									{
										skipped = true;
										current = null;
									}
									else
									{
										Matrix2 position;
										int overlapIndex;
										double distance;
										// A small overlap (less than the last width × font size ×
										// scale, e.g. 0.5 × 12 × 1 = 6 against a gap of -4) or
										// UseDefaults appends directly. If current comes first and
										// previous is not blank, both are emitted in reading order
										// and neither carries on.
										if (UseDefaults == true ||
											(previous.Widths.Count > 0 && (-1 * gap) < Math.Abs(previous.Widths[previous.Widths.Count - 1]) * previous.State.FontSize * previous.StartMatrix.Scale))
										{
											if (current.PrecedesItem(previous) && !PdfUtil.IsWhiteSpace(previous.Text))
											{
												lines.Add(current);
												lines.Add(previous);
												current = null;
												previous = null;
											}
											else
											{
												previous.Widths.AddRange(current.Widths);
												previous.AppendText(current.Text);
												previous.Characters.AddRange(current.Characters);
												double savedEndY = previous.EndMatrix.Y;
												previous.EndMatrix = current.EndMatrix.Clone();
												previous.EndMatrix.Y = savedEndY;
												lastEnd = previous.EndMatrix.Clone();
												current = null;
											}
										}
										else
										{
											position = previous.StartMatrix.Clone();
											overlapIndex = 0;
											// For a large overlap, the walk goes along previous's
											// glyphs from its start, corrected for leading spaces,
											// until the remaining distance is at most half a
											// glyph. overlapIndex is where current begins inside
											// previous.
											distance = current.StartMatrix.DistanceTo(previous.StartMatrix) + previous.GetLeadingSpace() - current.GetLeadingSpace();
											if (previous.Widths.Count > 0)
											{
												while (distance > 0 && distance > Math.Abs(previous.Widths[overlapIndex]) * previous.StartMatrix.Scale * 0.5)
												{
													position = position.Translate(previous.Spacing + Math.Abs(previous.Widths[overlapIndex]));
													overlapIndex++;
													distance = current.StartMatrix.DistanceTo(position);
													if (overlapIndex == previous.Widths.Count)
													{
														break;
													}
												}
											}
											// Current's non-space characters overwrite previous's
											// from overlapIndex, with their widths. Previous is
											// padded with spaces where current runs past its end,
											// so text and widths stay the same length.
											if (overlapIndex < previous.Widths.Count)
											{
												for (int k = 0; k < current.Widths.Count; ++k)
												{
													if (overlapIndex + k >= previous.Widths.Count)
													{
														previous.Widths.Add(current.Widths[k]);
														previous.AppendText(" ");
													}
													if (current.Buffer[k] != ' ')
													{
														previous.Widths[overlapIndex + k] = current.Widths[k];
														char[] chars = previous.Text.ToCharArray();
														chars[overlapIndex + k] = current.Text[k];
														previous.Text = new string(chars);
													}
												}
												overlapIndex += current.Widths.Count;
												bool trailingBlank;
												// If only blanks follow the overlay, the end matrix
												// is pulled back by their widths and they are sliced
												// off.
												trailingBlank = PdfUtil.IsBlankFrom(previous.Text, overlapIndex);
												if (trailingBlank)
												{
													for (int k = previous.Widths.Count - 1; k >= overlapIndex; --k)
													{
														previous.EndMatrix = previous.EndMatrix.Translate(previous.Spacing + -1 * previous.GetCharWidth(k));
													}
													previous.Slice(0, overlapIndex);
													lastEnd = previous.EndMatrix.Clone();
												}
											}
											else
											{
												// When the overlap starts beyond previous's text,
												// this is a plain append, including adjustments.
												previous.AppendText(current.Text);
												previous.Widths.AddRange(current.Widths);
												previous.Adjustments.AddRange(current.Adjustments);
												previous.Characters.AddRange(current.Characters);
											}
											// The end is only moved forward, never back.
											if (current.EndsAfter(previous))
											{
												previous.EndMatrix = current.EndMatrix.Clone();
												lastEnd = previous.EndMatrix.Clone();
											}
											current = null;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Not joinable, or on a different line: previous is emitted and current
					// becomes previous next.
					if (previous != null)
						lines.Add(previous);
				}
			}
			else
			{
				if (previous != null)
					lines.Add(previous);
			}
		}
		// A surviving current with no previous is emitted. Otherwise a remaining current wins over
		// previous, and previous is emitted only when current is null.
		if (previous == null && current != null)
		{
			lines.Add(current);
		}
		else
		{
			if (previous != null && current != null)
			{
				lines.Add(current);
			}
			else
			{
				if (previous != null)
				{
					lines.Add(previous);
				}
			}
		}
		return lines;
	}

	/// <summary>
	/// Decides whether two items may be merged. Standalone items never join unless unrestricted
	/// breaking is on, and all enabled style checks must agree. A null first never joins.
	/// </summary>
	private bool CanJoinLines(ContentItem first, ContentItem second)
	{
		bool result;
		if (allowUnrestrictedBreak)
		{
			result = true;
		}
		else if (second.IsStandalone)
		{
			result = false;
		}
		else if (first == null)
		{
			result = false;
		}
		else
		{
			result = !first.IsStandalone;
		}
		// Items whose text rise differs by more than double.Epsilon never join.
		if (result && (first == null || Math.Abs(first.State.TextRise - second.State.TextRise) > double.Epsilon))
			result = false;
		if (result && CompareColor && second.MatchesColor(first) == false)
			result = false;
		if (result && CheckHorizontal && second.MatchesHorizontal(first) == false)
			result = false;
		if (result && CheckVertical && second.MatchesVertical(first) == false)
			result = false;
		if (result && CheckColor && second.MatchesFillColor(first) == false)
			result = false;
		// Underline must match only when collapseSpaces is set.
		if (result && collapseSpaces && (first.Underline == second.Underline) == false)
			result = false;
		if (result && matchStrikethrough && (first.Strikethrough == second.Strikethrough) == false)
			result = false;
		// The obstacle check runs only with allowAnyWrap or in the absolute, positioned or default
		// appearance modes.
		if (result && (allowAnyWrap || AppearanceSetting == AppearanceMode.Absolute || AppearanceSetting == AppearanceMode.Positioned || AppearanceSetting == AppearanceMode.Default) && OverlapsObstacle(first, second))
		{
			result = false;
		}
		return result;
	}

	private bool OverlapsObstacle(ContentItem first, ContentItem second)
	{
		// Null items count as blocked, which is what makes CanJoinLines refuse them.
		if (first == null || second == null)
		{
			return true;
		}
		LayoutBox firstBox = GetBounds2(first, false);
		LayoutBox secondBox = GetBounds2(second, false);

		bool found = false;
		// When preset boundaries exist, they alone decide: a boundary strictly between first's
		// right edge and second's left edge blocks the join.
		if (PresetBoundaries.Count > 0)
		{
			foreach (double boundary in PresetBoundaries)
			{
				found = firstBox.Right < boundary && boundary < secondBox.Left;
				if (found)
				{
					break;
				}
			}
			return found;
		}
		if (Guides == null)
		{
			return found;
		}
		for (int index = 0; index < Guides.Count; index++)
		{
			LayoutBox guide = Guides[index];
			// A guide between the items blocks if it overlaps both items' heights by more than 93
			// percent.
			found = PdfUtil.OverlapPercent(firstBox.Top, firstBox.Bottom, guide.Top, guide.Bottom, false) > 93 &&
				PdfUtil.OverlapPercent(secondBox.Top, secondBox.Bottom, guide.Top, guide.Bottom, false) > 93 &&
				firstBox.Left < guide.Left &&
				guide.Right < secondBox.Left;
			if (found == false)
			{
				// A guide covering over 90 percent of first blocks too, but only if it starts more
				// than 3 percent of first's width in from its left. Example: width 100 at left 0
				// needs guide.Left > 3. The check for second mirrors this at its right edge.
				found = firstBox.Intersects(guide) && PdfUtil.CoveragePercent(firstBox, guide) > 90;
				if (found)
				{
					found = guide.Left > firstBox.Left + firstBox.Width * 0.03f;
				}
				if (found == false)
				{
					found = secondBox.Intersects(guide) && PdfUtil.CoveragePercent(secondBox, guide) > 90;
					if (found)
						found = guide.Right < secondBox.Right - secondBox.Width * 0.03f;
				}
			}
			if (found)
				break;
		}
		return found;
	}

	/// <summary>
	/// Marks underline or strikethrough from thin obstacles. A line qualifies when it is at most a
	/// tenth of the text height and within a fifth of the height of the bottom (underline) or
	/// two-thirds down (strikethrough). It must also span the text without its outer spaces, with 1
	/// unit of slack each side. Example: height 10 needs a line ≤ 1 thick, within 2 of the
	/// reference.
	/// </summary>
	private void MarkDecorations(ContentItem item, bool checkUnderline, bool checkStrikethrough)
	{
		if (item == null)
			return;
		LayoutBox box = GetBounds2(item, false);
		bool underline = false;
		bool strikethrough = false;
		double left, right, bottom, middle;
		left = box.Left + item.GetLeadingSpace();
		right = box.Right - item.GetTrailingSpace();
		bottom = box.Bottom;
		middle = box.Top + (box.Bottom - box.Top) / 3 * 2;
		if (Obstacles == null)
		{
			return;
		}
		foreach (LayoutBox line in Obstacles)
		{
			bool isUnderline, isStrikethrough;
			object[] tag;
			// Obstacle coordinates are divided by ScaleX and ScaleY to match the item's box.
			if (line.Height / ScaleY <= box.Height / 10)
			{
				isUnderline = checkUnderline && Math.Abs(line.Top / ScaleY - bottom) <= box.Height / 5;
				isStrikethrough = checkStrikethrough && Math.Abs(line.Top / ScaleY - middle) <= box.Height / 5;
				if (isUnderline || isStrikethrough)
				{
					if (left + 1 > line.Left / ScaleX && right - 1 < line.Right / ScaleX)
					{
						if (isUnderline)
						{
							underline = true;
							item.Underline = true;
						}
						if (isStrikethrough)
						{
							strikethrough = true;
							item.Strikethrough = true;
						}
						tag = line.Tag as object[];
						if (tag != null)
						{
							if (underline)
								((ContentItem)tag[2]).Underline = true;
							if (strikethrough)
								((ContentItem)tag[2]).Strikethrough = true;
							// The tagged shape gets the same flag, and slot 3 of the tag is set to
							// true.
							if (underline || strikethrough)
								((object[])line.Tag)[3] = true;
						}
					}
				}
			}
			// When only one decoration is requested, the scan stops at its first match; when both
			// are, every obstacle is scanned.
			if ((checkUnderline && !checkStrikethrough && underline) || (checkStrikethrough && !checkUnderline && strikethrough))
				break;
		}
	}

	public string GetFontName(CharacterRun run)
	{
		return GetFontFamilyName(run.Item.Font);
	}

	public int GetFontSize(CharacterRun run)
	{
		return GetFontSize(run.Item);
	}

	public FontStyle GetFontStyle(CharacterRun run)
	{
		return GetFontStyle(run.Item);
	}

	public float GetCharSpacing(CharacterRun run)
	{
		if (run.Item.Alignment == Alignment.Vertical)
		{
			return run.Item.VerticalSpacing;
		}
		return 0f;
	}

	private CharacterRun CreateLayoutItem(ContentItem item)
	{
		double offsetX, offsetY;
		ComputeOffsets(item.EndMatrix, item, item.StartMatrix, out offsetX, out offsetY);
		// The opening markup is put in front of Buffer, plus one double.MinValue width per markup
		// character. This keeps widths aligned with buffer characters, and ComputeRect skips these
		// markers when advancing.
		if (emitMarkup)
		{
			string markup = "";
			if (useCssStyles)
			{
				markup = "<SPAN style=\"" + BuildColorStyle(item) + BuildFontSizeStyle(item) + GetFontFamilyCss(item.Font) + "\">";
				if (item.Font.IsItalic)
					markup += "<I>";
				if (item.Font.IsBold)
					markup += "<B>";
				if (item.Underline)
					markup += "<U>";
				if (item.Strikethrough)
					markup += "<S>";
			}
			else
			{
				markup = "<font face=\"" + GetFontFamilyName(item.Font) + "\" color=\"" + BuildColorHex(item) + "\" size=\"" + GetFontSizeValue(item) + "pt\">";
				if (item.Font.IsItalic)
					markup += "<i>";
				if (item.Font.IsBold)
					markup += "<b>";
				if (item.Underline)
					markup += "<u>";
				if (item.Strikethrough)
					markup += "<s>";
			}
			for (int i = 0; i < markup.Length; ++i)
			{
				item.Widths.Insert(0, double.MinValue);
			}
			item.Buffer.Insert(0, markup);
		}
		LayoutBox bounds, tightBounds;
		bounds = GetBounds2(item, false);
		tightBounds = GetBounds2(item, true);
		return new CharacterRun(item, bounds, tightBounds);
	}

	/// <summary>
	/// Shapes get the union of their rendered rectangles, or null when none render. Images get
	/// their placement box. Text gets a whole-item rectangle from ComputeRect.
	/// </summary>
	private LayoutBox GetBounds2(ContentItem item, bool tight)
	{
		if (item.IsShape)
		{
			System.Drawing.Graphics graphics = null;
			System.Drawing.RectangleF[] rects = RenderShapeCore(ref item, ref graphics, true, null);
			if (rects.Length == 0)
				return null;
			LayoutBox box = PdfUtil.Union(rects);
			box.Item = item;
			return box;
		}
		if (item.IsImage)
		{
			double[] coords = new double[4];
			ComputePlacement(item.StartMatrix, out coords[0], out coords[1], out coords[2], out coords[3], false);
			LayoutBox placed = new LayoutBox(coords);
			placed.Item = item;
			return placed;
		}
		return ComputeRect(item, tight, -1, -1);
	}

	/// <summary>
	/// A startIndex of -1 measures the whole item between its start and end matrices. Otherwise
	/// widths are walked to bound count characters from startIndex.
	/// </summary>
	private LayoutBox ComputeRect(ContentItem item, bool tight, int startIndex, int count)
	{
		LayoutBox box = new LayoutBox();
		box.Item = item;
		Matrix2 start, end;
		if (startIndex > -1)
		{
			start = item.StartMatrix.Clone();
			for (int k = 0; k < startIndex; ++k)
			{
				// A MinValue marker stays MinValue after adding an ordinary spacing, because the
				// small value vanishes at that magnitude, so markup positions do not advance.
				double step = (item.Widths[k] == double.MinValue ? item.Widths[k] : Math.Abs(item.Widths[k])) + item.Spacing;
				if (step == double.MinValue)
					continue;
				start = start.Translate(step);
			}
		}
		else
		{
			start = item.StartMatrix;
		}
		end = null;
		if (startIndex > -1)
		{
			end = start.Clone();
			for (int k = startIndex; k < startIndex + count; ++k)
			{
				double step = item.Widths[k] + item.Spacing;
				if (step == double.MinValue)
					continue;
				end = end.Translate(step);
			}
		}
		else
		{
			end = item.EndMatrix;
		}
		if (item.Alignment == Alignment.Vertical)
			end.Y = item.EndMatrix.Y;
		if (tight)
		{
			// Tight boxes keep raw coordinates, and the descent is added only for whole horizontal
			// items.
			box = new LayoutBox(Math.Min(start.X, end.X), Math.Max(start.Y, end.Y), Math.Max(start.X, end.X), Math.Min(start.Y, end.Y));
			box.Item = item;
			if (item.Alignment != Alignment.Vertical)
			{
				if (startIndex == -1)
					box.Top += item.GetDescent();
			}
		}
		else
		{
			// Loose boxes are shifted by OffsetX and OffsetY and flipped to top-down with
			// PageHeight. The descent then extends the left, right or top side, depending on the
			// item's flags.
			box = new LayoutBox(Math.Min(start.X, end.X) - OffsetX, PageHeight - (Math.Max(start.Y, end.Y) - OffsetY), Math.Max(start.X, end.X) - OffsetX, PageHeight - (Math.Min(start.Y, end.Y) - OffsetY));
			box.Item = item;
			if (item.Alignment != Alignment.Vertical)
			{
				double descent = item.GetDescent();
				if (item.ExtendsLeft == true)
					box.Left -= descent;
				else
					if (item.ExtendsRight == true)
						box.Right += descent;
					else
						if (item.Alignment != Alignment.Vertical)
							box.Top -= descent;
			}
			if (disabled)
			{
				// When disabled is set, the loose box is scaled into the scaled space used by
				// obstacles.
				box.Right *= ScaleX;
				box.Left *= ScaleX;
				box.Bottom *= ScaleY;
				box.Top *= ScaleY;
			}
		}
		return box;
	}

	public List<CharacterRun> GetItems(bool preserveLayout)
	{
		return BuildItems(preserveLayout, true);
	}

	/// <summary>
	/// A cached list is returned regardless of the arguments. Only after ResetCache do PrepareItems
	/// and Relayout rebuild it with new options.
	/// </summary>
	public List<CharacterRun> BuildItems(bool preserveLayout, bool mergeLines)
	{
		if (CachedItems != null)
		{
			return CachedItems;
		}
		PrepareItems(preserveLayout, true, mergeLines);
		Relayout(preserveLayout);
		return CachedItems;
	}

	public void ResetCache()
	{
		// Clearing before dropping the reference also empties any list a caller got earlier from
		// BuildItems, since it is the same instance.
		if (CachedItems != null)
		{
			CachedItems.Clear();
		}
		CachedItems = null;
	}

	protected void Relayout(bool preserveLayout)
	{
		RelayoutCore(preserveLayout, false);
	}
}
