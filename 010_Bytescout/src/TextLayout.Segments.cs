/*
 * Cuts text runs apart where column boundaries or filled rectangles cross them, then joins runs on
 * one line back into lines, adding a space where the gap is wide enough, and works out page-space
 * bounds and layout items for the results. SplitSegment splits one run using ColumnBoundaries or,
 * failing that, Segments. ReflowLines walks runs in order, drops hidden or clipped ones when
 * CheckOverlaps is set, and asks CanJoinSegments whether each run may be appended to, merged with
 * or overlaid on the pending run. ComputeBounds and ComputeRangeBounds turn a run's start and end
 * matrices into Bounds shifted by OriginX/OriginY and flipped against PageHeight. EnsureItems
 * caches Glyphs, and ClearItems drops that cache so the next call rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal partial class TextLayout : IDisposable
{
	/// <summary>
	/// Returns null for runs of one character or fewer and for all-blank runs; otherwise walks the
	/// characters, advancing endMatrix by each width, and cuts off a piece whenever a boundary
	/// falls inside a character. The input run itself is cut down to the last piece and added last,
	/// so the caller's object changes.
	/// </summary>
	private List<TextRun2> SplitSegment(TextRun2 rectangle)
	{
		if (rectangle.Length <= 1 || rectangle.Text.Trim().Length == 0)
		{
			return null;
		}

		string rectText = rectangle.Text;
		// Only characters between the leading and trailing spaces, excluding the last non-blank
		// one, can start a cut, so blank edges never make a piece of their own.
		int startIndex = PdfValueParser.CountLeadingSpaces(rectText);
		int endIndex = rectText.Length - PdfValueParser.CountTrailingSpaces(rectText);

		List<TextRun2> result = new List<TextRun2>();

		// Bounds of the whole uncut run, used below for the vertical overlap test against each
		// filled rectangle.
		Bounds totalBounds = ComputeBounds(rectangle, false);

		Matrix3 startMatrix = rectangle.StartMatrix.Clone();
		Matrix3 endMatrix = startMatrix.Clone();

		// For vertical runs the end matrix takes the run's end Y, so every piece spans the run's
		// full height.
		if (rectangle.Kind == Action.Vertical)
			endMatrix.Y = rectangle.EndMatrix.Y;

		double scale = rectangle.StartMatrix.Scale;

		int textStart = 0;

		for (int i = 0; i < rectangle.Length; i++)
		{
			bool onNewTextRect = false;
			bool onText = false;

			double middleTextRectX = endMatrix.X;

			// For this one font, a zero width is replaced by font size times horizontal scaling
			// times the font matrix's [0,0] entry, and the advance is set to match; e.g. size 10,
			// scaling 1, entry 0.001 gives 0.01.
			if (rectangle.Font.Name == "/HYGoThic-Medium" && rectangle.Widths[i] == 0d)
			{
				rectangle.Widths[i] = rectangle.Font.Size * rectangle.Format.HorizontalScaling * rectangle.Font.Matrix[0, 0];
				rectangle.Advances[i] = rectangle.Widths[i];
			}

			// Both values are scaled to page units: endTextRectX is where this character's box
			// ends and endCharRectX where its advance ends, so a boundary between the two lies in
			// the gap after the glyph.
			double spaceTextWidth = rectangle.Widths[i] * scale;
			double spaceCharWidth = rectangle.Advances[i] * scale;

			double endTextRectX = middleTextRectX + spaceTextWidth;
			double endCharRectX = middleTextRectX + spaceCharWidth;

			int spaces = 0;

			if (i >= startIndex && i < endIndex - 1)
			{
				if (ColumnBoundaries.Count > 0)
				{
					foreach (double value in ColumnBoundaries)
					{
						// Boundaries are stored relative to OriginX.
						double middleX = value + OriginX;
						onText = middleTextRectX < middleX && middleX < endTextRectX;

						if (onText)
						{
							// spaces = 1 puts character i into the left piece and starts the next
							// piece at i + 1; a space or a boundary in the trailing gap both do
							// this.
							if (endCharRectX < middleX && middleX < endTextRectX || rectText[i] == ' ')
								spaces = 1;
							else
								spaces = 0;
							break;
						}

						// A boundary past the run's end X ends the search, so later boundaries are
						// not tested for this character.
						if (middleX > rectangle.EndMatrix.X)
						{
							break;
						}
					}
				}
				else if (Segments?.Count > 0)
				{
					foreach (Bounds rect in Segments)
					{
						// A tag is read as an object array holding the fill colour at index 1 and
						// the source run at index 2; an untagged rectangle counts as white and so
						// fails the colour test below.
						Color rectFillColor = rect.Tag != null ? (Color)((object[])rect.Tag)[1] : Color.White;

						double rectStartX = rect.Left + OriginX;
						double rectEndX = rect.Right + OriginX;

						// A rectangle splits the run only when no colour channel is 255, it covers
						// more than 99 percent of the run's height, and one of its vertical edges
						// lies strictly inside this character.
						onText = rectFillColor.R < 255 && rectFillColor.G < 255 && rectFillColor.B < 255 &&
							PdfValueParser.OverlapPercent(totalBounds.Bottom, totalBounds.Top, rect.Bottom, rect.Top, false) > 99 &&
							(middleTextRectX < rectStartX && rectStartX < endTextRectX || middleTextRectX < rectEndX && rectEndX < endTextRectX);

						if (onText)
						{
							object[] rectTag = rect.Tag as object[];

							if (rectTag != null)
							{
								TextRun2 rectInfo = rectTag[2] as TextRun2;

								// If the rectangle's source run is clipped and any clip path's
								// bounds give an overlap ratio below 1 with the rectangle's slice
								// of the run, the rectangle is ignored.
								if (rectInfo?.State.ClipPaths.Count > 0)
								{
									bool contains = false;
									RectangleF testRect = new RectangleF((float)rectStartX, (float)totalBounds.Bottom, (float)(rectEndX - rectStartX), (float)(totalBounds.Top - totalBounds.Bottom));

									foreach (GraphicsPath graphicPath in rectInfo.State.ClipPaths)
									{
										RectangleF bounds = graphicPath.GetBounds();

										if (PdfValueParser.OverlapRatio(testRect, bounds) < 1d)
										{
											contains = true;
											break;
										}
									}

									if (contains)
										onText = false;
								}
							}
						}

						if (onText)
						{
							// A space always goes to the left piece; otherwise an edge past the
							// first quarter of the character does. E.g. character from 100 to 108:
							// an edge at 101 gives spaces = 0, one at 105 gives spaces = 1.
							if (rectText[i] == ' ')
							{
								spaces = 1;
							}
							else if (middleTextRectX + spaceTextWidth / 4d < rectStartX && rectStartX < endTextRectX ||
								middleTextRectX + spaceTextWidth / 4d < rectEndX && rectEndX < endTextRectX)
							{
								spaces = 1;
							}
							else
							{
								spaces = 0;
							}
						}

						// The search stops at the first matching rectangle or once a rectangle
						// starts past the run's end.
						if (onText || rectStartX > rectangle.EndMatrix.X)
						{
							break;
						}
					}
				}
			}

			// The piece spans textStart up to i, plus i itself when spaces is 1; blank stretches
			// are not emitted and stay with the next piece. E.g. textStart 0, i 5, spaces 1 gives
			// Cut(0, 6) and textStart 6.
			if (onText && !PdfValueParser.IsBlankRange(rectText, textStart, i - textStart + spaces))
			{
				TextRun2 newRectangle = rectangle.Clone();
				newRectangle.Cut(textStart, i - textStart + spaces);
				newRectangle.StartMatrix = startMatrix.Clone();
				newRectangle.EndMatrix = endMatrix.Clone();
				result.Add(newRectangle);

				onNewTextRect = true;
				textStart = i + spaces;
			}

			// When mirrored, a character's offset, if it has one, is taken off its width before
			// advancing.
			if (Mirrored && i < rectangle.Offsets.Count)
			{
				endMatrix = endMatrix.Translate(rectangle.Widths[i] - rectangle.Offsets[i]);
			}
			else
			{
				endMatrix = endMatrix.Translate(rectangle.Widths[i]);
			}

			// A new piece's start matrix is the position after character i.
			if (onNewTextRect)
			{
				startMatrix = endMatrix.Clone();
			}
		}

		// Adding 'tail'
		rectangle.Cut(textStart, rectangle.Length - textStart);
		// The last piece keeps the running start matrix and a copy of the final end matrix.
		rectangle.StartMatrix = startMatrix;
		rectangle.EndMatrix = endMatrix.Clone();

		result.Add(rectangle);

		return result;
	}

	/// <summary>
	/// Trims and normalises the text before matching it against StartPattern; MatchesEndPattern
	/// does the same with EndPattern.
	/// </summary>
	private bool MatchesStartPattern(string text)
	{
		string textTail = text.Trim();
		text = textTail;
		text = PdfValueParser.Normalize(text);
		return PdfValueParser.MatchesPattern(text, StartPattern);
	}

	private bool MatchesEndPattern(string text)
	{
		string textTail = text.Trim();
		text = textTail;
		text = PdfValueParser.Normalize(text);
		return PdfValueParser.MatchesPattern(text, EndPattern);
	}

	/// <summary>
	/// Empties the input list and refills it with the output. rectangle is the current run,
	/// previousRectangle is the pending run being built into a line, and endMatrix holds the end
	/// position the next gap is measured from. skipped marks a dropped empty run, whose end still
	/// moves endMatrix but which must not become the pending run.
	/// </summary>
	private List<TextRun2> ReflowLines(List<TextRun2> rectangles, List<TextRun2> templateRectangles, List<int> count, List<int> checkPosition, bool checkLinkedRects)
	{
		List<TextRun2> sourceRectangles = new List<TextRun2>();
		sourceRectangles.AddRange(rectangles);
		rectangles.Clear();

		TextRun2 rectangle = null;
		TextRun2 previousRectangle = null;
		bool skipped = false;
		Matrix3 endMatrix = null;

		for (int x = 0; x < sourceRectangles.Count; x++)
		{
			// Unless the last run was skipped, the last current run becomes the pending run and
			// its end the reference for the next gap.
			if (!skipped && rectangle != null)
			{
				endMatrix = rectangle.EndMatrix.Clone();
				previousRectangle = rectangle;
			}

			skipped = false;
			rectangle = sourceRectangles[x];
			rectangle.Font.Mirrored = Mirrored;

			if (CheckOverlaps)
			{
				// Runs with render mode 3 are dropped.
				if (rectangle.Format.RenderMode == 3d)
				{
					rectangle = null;
					continue;
				}

				if (rectangle.State.ClipPaths.Count > 0)
				{
					bool visible = true;
					Bounds textBounds = ComputeBounds(rectangle, false);

					foreach (GraphicsPath clipPath in rectangle.State.ClipPaths)
					{
						RectangleF clipBounds = clipPath.GetBounds();

						// A clip path whose overlap ratio with the run's bounds is below 20 drops
						// the run.
						if (PdfValueParser.OverlapRatio(textBounds.Rect, clipBounds) < 20d)
						{
							visible = false;
							break;
						}
					}

					if (!visible)
					{
						rectangle = null;
						continue;
					}
				}

				if ((object)templateRectangles != null && (object)checkPosition != null && (object)count != null)
				{
					// pendingOffset is zeroed while template paths are rendered and put back
					// afterwards, so rendering them leaves the field unchanged.
					double savedOffset = pendingOffset;
					pendingOffset = 0d;

					// checkPosition must be sorted for BinarySearch; when the position is missing,
					// the complement of the result is the insertion point. E.g. [2, 5, 9] and
					// position 6 give ~2, so templates are scanned from index 2.
					int position = count[x];
					int firstIndex = checkPosition.BinarySearch(position);
					if (firstIndex < 0)
						firstIndex = ~firstIndex;

					// The text area's top edge is flipped to page-down coordinates with
					// PageHeight, and its height is the line height.
					RectangleF textArea = new RectangleF((float)rectangle.StartMatrix.X, (float)(PageHeight - rectangle.StartMatrix.Y), (float)(rectangle.EndMatrix.X - rectangle.StartMatrix.X), (float)rectangle.Format.LineHeight);

					for (int k = firstIndex; k < templateRectangles.Count; k++)
					{
						if (rectangle == null)
						{
							break;
						}

						TextRun2 graphic = templateRectangles[k];

						if (!graphic.IsPath)
							continue;

						Graphics graphics = null;
						RectangleF[] graphicRects = RenderElementInternal(ref graphic, ref graphics, true, null);

						if (graphicRects == null || graphicRects.Length == 0)
							continue;

						foreach (RectangleF graphicRect in graphicRects)
						{
							if (graphicRect.IsEmpty)
							{
								continue;
							}

							// A path that contains the text's top-left point and is flagged Script
							// or Symbolic hides the run, unless its fill, stroke, alpha and dash
							// state match the exact combination checked below.
							if (graphicRect.Contains(textArea.X, textArea.Y))
							{
								if ((graphic.Flags & FontFlags.Script) == FontFlags.Script || (graphic.Flags & FontFlags.Symbolic) == FontFlags.Symbolic)
								{
									if (graphic.State.FillColor.Name == "ffffffff" && graphic.State.FillEnabled && graphic.State.StrokeColor.Name == "ff000000" && graphic.State.FillAlpha == 1d && graphic.State.StrokeAlpha == 1d && graphic.State.DashCount == 0)
									{
										continue;
									}

									rectangle = null;
									break;
								}
							}
						}
					}

					pendingOffset = savedOffset;
				}

				if (rectangle == null)
					continue;
			}

			// An empty non-image run is skipped, but its end still moves endMatrix, so the next
			// gap is measured from past it.
			if (rectangle.Length == 0 && !rectangle.IsImage)
			{
				endMatrix = rectangle.EndMatrix.Clone();
				rectangle = null;
				skipped = true;
			}
			else
			{
				bool sameLine = rectangle.IsOnSameLine(previousRectangle);
				bool canJoin = CanJoinSegments(previousRectangle, rectangle);
				bool startsWithPattern = MatchesStartPattern(rectangle.Text);
				bool endsWithPattern = previousRectangle != null && MatchesEndPattern(previousRectangle.Text);

				// In C# the | binds tighter than &&, so this is canJoin and not KeepShortWords and
				// either pattern matching.
				bool patternBreak = canJoin && !KeepShortWords && startsWithPattern | endsWithPattern;

				if (sameLine)
				{
					if (!SkipLayout & canJoin)
					{
						double height = rectangle.GetHeight();
						double width = rectangle.GetAverageWidth();
						double previousHeight = previousRectangle.GetHeight();
						double previousWidth = previousRectangle.GetAverageWidth();

						// The space threshold is the smaller of the mean average character width
						// times WidthFactor and the mean height times HeightFactor; zero or
						// negative values become MaxValue, and a negative width is made positive.
						// E.g. widths 4 and 6, factor 1 give 5; heights 10 and 10, factor 0.3 give
						// 3; minAverage is 3.
						double average = (width + previousWidth) / 2d * WidthFactor;
						double oldAverage = (height + previousHeight) / 2d * HeightFactor;
						if (average == 0d)
							average = double.MaxValue;
						if (average < 0d)
							average = -1d * average;
						if (oldAverage <= 0d)
							oldAverage = double.MaxValue;
						double minAverage = Math.Min(average, oldAverage);

						// deltaLeft is the gap from the line's current end to this run's start;
						// for rotated runs it is the X distance between the two starts instead.
						double deltaLeft = rectangle.StartMatrix.DistanceTo(endMatrix);

						if (rectangle.IsRotatedLeft || rectangle.IsRotatedRight)
							deltaLeft = rectangle.StartMatrix.X - previousRectangle.StartMatrix.X;

						if (rectangle.CharSpacing == previousRectangle.CharSpacing)
							deltaLeft -= rectangle.CharSpacing;

						double spaceWidth = rectangle.GetSpaceWidth();
						// deltaRight is the gap from the pending run's own end; for rotated runs
						// it is taken along X less one space width.
						double deltaRight = rectangle.StartMatrix.DistanceTo(previousRectangle.EndMatrix);

						if (rectangle.IsRotatedLeft || rectangle.IsRotatedRight)
							deltaRight = rectangle.StartMatrix.X - previousRectangle.EndMatrix.X - spaceWidth;

						if (rectangle.CharSpacing == previousRectangle.CharSpacing)
							deltaRight -= rectangle.CharSpacing;

						double charHeight = Math.Abs(height * CharSpacing);

						// Sorts deltaLeft against the height-scaled char spacing within a
						// tolerance of OffsetX2 percent; rotated runs compare against the space
						// width within half a space width.
						Sign interval = PdfValueParser.Compare(deltaLeft, charHeight, OffsetX2 * 0.01);

						if (rectangle.IsRotatedLeft || rectangle.IsRotatedRight)
							interval = PdfValueParser.Compare(deltaLeft, spaceWidth, spaceWidth * 0.5);

						// The second clause holds exactly when interval is Positive; then, unless
						// a pattern break applies while linked runs are checked, the pending run
						// is emitted and this run becomes the pending one.
						if ((!checkLinkedRects || checkLinkedRects && !patternBreak) &&
							(!(PdfValueParser.IsBlank(rectangle.Text) || interval != Sign.Positive) || interval == Sign.Positive))
						{
							rectangles.Add(previousRectangle);
							previousRectangle = rectangle;
						}
						else if (deltaLeft >= 0d || deltaRight > 0d)
						{
							// A non-negative gap on either side merges this run into the pending
							// run, first adding one space if the pending text doesn't end in one
							// and spacing isn't suppressed.
							if (!PdfValueParser.EndsWith(previousRectangle.TextBuilder, ' ') && !rectangle.SuppressSpacing)
							{
								double autoSpacingWidth = minAverage;

								int spacesCount = 0;
								// E.g. a gap of 2.9 against a threshold of 3: 2.9 times the
								// constant is 3.045, which reaches 3, so one space is added.
								if (1.0499999523162842 * Math.Round(Math.Max(deltaLeft, deltaRight), 2, MidpointRounding.AwayFromZero) >= Math.Round(autoSpacingWidth, 2, MidpointRounding.AwayFromZero))
									spacesCount = 1;

								if (spacesCount > 0)
								{
									int trueSpaces = 0;
									List<double> newTextWidths = new List<double>();
									double fromStart = 0d;

									// With spacesCount at most 1, the loop runs once and adds a
									// single space whose width is deltaLeft in unscaled units;
									// e.g. deltaLeft 3 at scale 0.5 gives width 6.
									for (int i = 0; i < spacesCount; i++)
									{
										if (i - 1 == spacesCount || spacesCount == 1 && i == 0)
										{
											trueSpaces++;
											newTextWidths.Add((deltaLeft - fromStart) / rectangle.StartMatrix.Scale);
										}
										else
										{
											fromStart += autoSpacingWidth;

											trueSpaces++;
											newTextWidths.Add(autoSpacingWidth / rectangle.StartMatrix.Scale);
										}
									}

									previousRectangle.AppendText(new string(' ', trueSpaces));
									previousRectangle.Widths.AddRange(newTextWidths);
								}
							}

							previousRectangle.AppendText(rectangle.Text);
							previousRectangle.Widths.AddRange(rectangle.Widths);

							// Cells are copied only when the two runs hold different lists, so a
							// shared list is never appended to itself.
							if (!Mirrored && !((object)previousRectangle.Cells == (object)rectangle.Cells))
								previousRectangle.Cells.AddRange(rectangle.Cells);

							// The merged run takes this run's end matrix but keeps its own end Y,
							// so the line's baseline stays put.
							double left = previousRectangle.EndMatrix.Y;
							previousRectangle.EndMatrix = rectangle.EndMatrix.Clone();
							previousRectangle.EndMatrix.Y = left;

							endMatrix = previousRectangle.EndMatrix.Clone();

							rectangle = null;
						}
						else if (deltaLeft < 0d)
						{
							// A negative gap means the runs overlap: an exact duplicate is
							// emitted, an empty run is skipped, and others are merged or laid over
							// the pending run.
							if (rectangle.IsDuplicateOf(previousRectangle))
							{
								rectangles.Add(previousRectangle);
							}
							else if (rectangle.Length == 0)
							{
								skipped = true;
								rectangle = null;
							}
							else
							{
								// A small overlap, under the last glyph's width times horizontal
								// scaling and scale, is merged. E.g. width 5, scaling 1, scale 2
								// allow up to 10, so deltaLeft -4 merges. Overlapping non-blank
								// runs are emitted separately, current first.
								if (ForceMerge || previousRectangle.Widths.Count > 0 && -1d * deltaLeft < Math.Abs(previousRectangle.Widths[previousRectangle.Widths.Count - 1]) * previousRectangle.Format.HorizontalScaling * previousRectangle.StartMatrix.Scale)
								{
									if (rectangle.Overlaps(previousRectangle) && !PdfValueParser.IsBlank(previousRectangle.Text))
									{
										rectangles.Add(rectangle);
										rectangles.Add(previousRectangle);

										rectangle = null;
										previousRectangle = null;
									}
									else
									{
										previousRectangle.Widths.AddRange(rectangle.Widths);
										previousRectangle.AppendText(rectangle.Text);
										previousRectangle.Cells.AddRange(rectangle.Cells);

										double left = previousRectangle.EndMatrix.Y;
										previousRectangle.EndMatrix = rectangle.EndMatrix.Clone();
										previousRectangle.EndMatrix.Y = left;

										endMatrix = previousRectangle.EndMatrix.Clone();

										rectangle = null;
									}
								}
								else
								{
									// For larger overlaps, steps through the pending run's widths
									// to find the index j where this run begins, then writes this
									// run's non-space characters over the pending text from j on,
									// padding with spaces past its end.
									Matrix3 xstart = previousRectangle.StartMatrix.Clone();
									int j = 0;

									// The first distance is the gap between starts plus the width
									// difference; the loop stops once the distance drops to half a
									// glyph width or less, or at the last width.
									double charMaxHeight = rectangle.StartMatrix.DistanceTo(previousRectangle.StartMatrix) + previousRectangle.GetWidth() - rectangle.GetWidth();

									if (previousRectangle.Widths.Count > 0)
									{
										while (charMaxHeight > 0d && charMaxHeight > Math.Abs(previousRectangle.Widths[j]) * previousRectangle.StartMatrix.Scale * 0.5)
										{
											xstart = xstart.Translate(previousRectangle.CharSpacing + Math.Abs(previousRectangle.Widths[j]));
											j++;
											charMaxHeight = rectangle.StartMatrix.DistanceTo(xstart);

											if (j == previousRectangle.Widths.Count)
											{
												break;
											}
										}
									}

									if (j < previousRectangle.Widths.Count)
									{
										bool allSpaces;

										for (int k = 0; k < rectangle.Widths.Count; k++)
										{
											if (!(j + k < previousRectangle.Widths.Count))
											{
												previousRectangle.Widths.Add(rectangle.Widths[k]);
												previousRectangle.AppendText(" ");
											}

											if (!(rectangle.TextBuilder[k] == ' '))
											{
												previousRectangle.Widths[j + k] = rectangle.Widths[k];
												char[] chars = previousRectangle.Text.ToCharArray();
												chars[j + k] = rectangle.Text[k];
												previousRectangle.Text = new string(chars);
											}
										}

										j += rectangle.Widths.Count;

										// If only blanks follow the overlaid part, the end matrix
										// is pulled back by each trailing width and char spacing,
										// and those characters are cut.
										allSpaces = PdfValueParser.IsBlankFrom(previousRectangle.Text, j);

										if (allSpaces)
										{
											for (int k = previousRectangle.Widths.Count - 1; !(k < j); k--)
											{
												previousRectangle.EndMatrix = previousRectangle.EndMatrix.Translate(previousRectangle.CharSpacing + -1d * previousRectangle.GetWidthAt(k));
											}

											previousRectangle.Cut(j, previousRectangle.Length - j);
											endMatrix = previousRectangle.EndMatrix.Clone();
										}
									}
									else
									{
										// If this run begins past every character of the pending
										// run, its text, widths, offsets and cells are simply
										// appended.
										previousRectangle.AppendText(rectangle.Text);
										previousRectangle.Widths.AddRange(rectangle.Widths);
										previousRectangle.Offsets.AddRange(rectangle.Offsets);
										previousRectangle.Cells.AddRange(rectangle.Cells);
									}

									// The pending run's end moves out when this run reaches
									// further; this run is still emitted on its own as well.
									if (rectangle.ExtendsBeyond(previousRectangle))
									{
										previousRectangle.EndMatrix = rectangle.EndMatrix.Clone();
										endMatrix = previousRectangle.EndMatrix.Clone();
									}

									rectangles.Add(rectangle);
									rectangle = null;
								}
							}
						}
					}
					else if (previousRectangle != null)
					{
						// Runs that can't be joined, or any run when SkipLayout is set, flush the
						// pending run; this run becomes pending on the next pass.
						rectangles.Add(previousRectangle);
					}
				}
				else if (previousRectangle != null)
				{
					// A run on a different line flushes the pending run.
					rectangles.Add(previousRectangle);
				}
			}
		}

		// A final run with no previous run to flush is returned on its own.
		if (previousRectangle == null && rectangle != null)
		{
			rectangles.Add(rectangle);
			return rectangles;
		}

		// In each branch that leaves both set, the pending run has already been added, so only the
		// current run is added here.
		if (previousRectangle != null && rectangle != null)
		{
			rectangles.Add(rectangle);
			return rectangles;
		}

		// When the last run was merged away, the pending run holds the finished line and is
		// flushed.
		if (previousRectangle != null)
			rectangles.Add(previousRectangle);

		return rectangles;
	}

	/// <summary>
	/// A null previous run can't be joined. Images join only when IncludeHidden is set; font id and
	/// rise must match, and each Match switch adds a further test on ascent, descent, baseline,
	/// width, underline or strikeout.
	/// </summary>
	private bool CanJoinSegments(TextRun2 previous, TextRun2 current)
	{
		if (previous == null)
			return false;

		bool canJoin = IncludeHidden || !current.IsImage && !previous.IsImage;

		if (canJoin && previous.FontId != current.FontId)
			canJoin = false;
		if (canJoin && Math.Abs(previous.Format.Rise - current.Format.Rise) > double.Epsilon)
			canJoin = false;
		if (canJoin && MatchAscent && !current.AscentMatches(previous))
			canJoin = false;
		if (canJoin && MatchDescent && !current.DescentMatches(previous))
			canJoin = false;
		if (canJoin && MatchBaseline && !current.BaselineMatches(previous))
			canJoin = false;
		if (canJoin && MatchWidth && !current.WidthMatches(previous))
			canJoin = false;
		if (canJoin && MatchUnderline && previous.Underline != current.Underline)
			canJoin = false;
		if (canJoin && MatchStrikeout && previous.Strikeout != current.Strikeout)
			canJoin = false;

		if (canJoin && (AlwaysMatch || LineWrapping == Severity.Error || LineWrapping == Severity.Warning || LineWrapping == Severity.None) && IsJoinBlocked(previous, current))
			canJoin = false;

		return canJoin;
	}

	private bool IsJoinBlocked(TextRun2 previous, TextRun2 current)
	{
		return false;
	}

	private void ResetSegment(TextRun2 rectangles, bool combineTextRects, bool removeIntersectedTextRectangles)
	{
	}

	public string GetFontName(RenderingCellInfo element)
	{
		return GetFontFamily(element.Source.Font);
	}

	public int GetFontSize(RenderingCellInfo element)
	{
		return GetRoundedFontSize(element.Source);
	}

	public FontStyle GetFontStyle(RenderingCellInfo element)
	{
		return GetFontStyle(element.Source);
	}

	/// <summary>
	/// Only vertical runs report their Spacing; all others return 0.
	/// </summary>
	public float GetCharSpacing(RenderingCellInfo element)
	{
		bool vertical = element.Source.Kind == Action.Vertical;

		if (vertical)
		{
			return element.Source.Spacing;
		}

		return 0f;
	}

	/// <summary>
	/// With EmitMarkup set, opening tags for colour, size, font and style are put before the text,
	/// either CSS span or font form. One double.MinValue width is inserted for each markup
	/// character so widths stay aligned with the text; the prefix loop in ComputeRangeBounds skips
	/// these.
	/// </summary>
	private RenderingCellInfo BuildLayoutItem(TextRun2 rectInfo)
	{
		double offsetX;
		double offsetY;
		ComputeOffsets(rectInfo.EndMatrix, rectInfo, rectInfo.StartMatrix, out offsetX, out offsetY);

		if (EmitMarkup)
		{
			string markup = "";

			if (UseCssMarkup)
			{
				markup = "<SPAN style=\"" + BuildColorStyle(rectInfo) + BuildFontSizeStyle(rectInfo) + BuildFontFamilyCss(rectInfo.Font) + "\">";
				if (rectInfo.Font.Italic)
					markup += "<I>";
				if (rectInfo.Font.Bold)
					markup += "<B>";
				if (rectInfo.Underline)
					markup += "<U>";
				if (rectInfo.Strikeout)
					markup += "<S>";
			}
			else
			{
				markup = "<font face=\"" + GetFontFamily(rectInfo.Font) + "\" color=\"" + GetColorHex(rectInfo) + "\" size=\"" + GetFontSizeText(rectInfo) + "pt\">";
				if (rectInfo.Font.Italic)
					markup += "<i>";
				if (rectInfo.Font.Bold)
					markup += "<b>";
				if (rectInfo.Underline)
					markup += "<u>";
				if (rectInfo.Strikeout)
					markup += "<s>";
			}

			for (int i = 0; i < markup.Length; i++)
				rectInfo.Widths.Insert(0, double.MinValue);

			rectInfo.TextBuilder.Insert(0, markup);
		}

		Bounds bounds = ComputeBounds(rectInfo, false);
		Bounds rawBounds = ComputeBounds(rectInfo, true);

		return new RenderingCellInfo(rectInfo, bounds, rawBounds);
	}

	/// <summary>
	/// Paths are bounded by the union of their rendered rectangles, or null when none render; runs
	/// with positions use ComputePositions on the start matrix; all others use the whole range.
	/// </summary>
	private Bounds ComputeBounds(TextRun2 rect, bool raw)
	{
		if (rect.IsPath)
		{
			Graphics graphics = null;
			RectangleF[] rects = RenderElementInternal(ref rect, ref graphics, true, null);

			if (rects.Length == 0)
				return null;

			Bounds pathBounds = PdfValueParser.UnionBounds(rects);
			pathBounds.Owner = rect;
			return pathBounds;
		}

		if (rect.HasPositions)
		{
			double[] positions = new double[4];
			ComputePositions(rect.StartMatrix, out positions[0], out positions[1], out positions[2], out positions[3], false);

			Bounds positionBounds = new Bounds(positions);
			positionBounds.Owner = rect;
			return positionBounds;
		}

		return ComputeRangeBounds(rect, raw, -1, -1);
	}

	/// <summary>
	/// A start of -1 means the whole run, bounded by its start and end matrices; otherwise the
	/// prefix widths plus char spacing move the start, and the range widths move the end. Raw
	/// bounds stay in matrix coordinates and add descent only for whole horizontal runs.
	/// </summary>
	private Bounds ComputeRangeBounds(TextRun2 rect, bool raw, int start, int length)
	{
		Bounds bounds = new Bounds();
		bounds.Owner = rect;

		Matrix3 leftIndentTemplate;

		if (start > -1)
		{
			leftIndentTemplate = rect.StartMatrix.Clone();

			for (int i = 0; i < start; i++)
			{
				double nextTextWidth = Math.Abs(rect.Widths[i]) + rect.CharSpacing;

				if (rect.Widths[i] != double.MinValue)
					leftIndentTemplate = leftIndentTemplate.Translate(nextTextWidth);
			}
		}
		else
			leftIndentTemplate = rect.StartMatrix;

		Matrix3 nextTemplate;

		if (start > -1)
		{
			nextTemplate = leftIndentTemplate.Clone();

			for (int i = start; i < start + length; i++)
			{
				double nextTextWidth = rect.Widths[i] + rect.CharSpacing;

				if (nextTextWidth != double.MinValue)
					nextTemplate = nextTemplate.Translate(nextTextWidth);
			}
		}
		else
			nextTemplate = rect.EndMatrix;

		if (rect.Kind == Action.Vertical)
			nextTemplate.Y = rect.EndMatrix.Y;

		if (raw)
		{
			bounds = new Bounds(Math.Min(leftIndentTemplate.X, nextTemplate.X), Math.Max(leftIndentTemplate.Y, nextTemplate.Y), Math.Max(leftIndentTemplate.X, nextTemplate.X), Math.Min(leftIndentTemplate.Y, nextTemplate.Y));
			bounds.Owner = rect;

			if (rect.Kind != Action.Vertical && start == -1)
				bounds.Bottom += rect.GetDescent();

			return bounds;
		}

		// Shifts by the origin and flips with PageHeight; e.g. PageHeight 800, zero origin, Y of
		// 700 and 712 give Top 88 and Bottom 100.
		bounds = new Bounds(Math.Min(leftIndentTemplate.X, nextTemplate.X) - OriginX, PageHeight - (Math.Max(leftIndentTemplate.Y, nextTemplate.Y) - OriginY), Math.Max(leftIndentTemplate.X, nextTemplate.X) - OriginX, PageHeight - (Math.Min(leftIndentTemplate.Y, nextTemplate.Y) - OriginY));
		bounds.Owner = rect;

		// Descent widens the side below the text: left for left-rotated runs, right for
		// right-rotated ones, otherwise the bottom.
		if (rect.Kind != Action.Vertical)
		{
			double descent = rect.GetDescent();

			if (rect.IsRotatedLeft)
				bounds.Left -= descent;
			else if (rect.IsRotatedRight)
				bounds.Right += descent;
			else
				bounds.Bottom -= descent;
		}

		// Under SkipLayout the bounds are scaled by HorizontalScale and ScaleY.
		if (SkipLayout)
		{
			bounds.Right *= HorizontalScale;
			bounds.Left *= HorizontalScale;
			bounds.Top *= ScaleY;
			bounds.Bottom *= ScaleY;
		}

		return bounds;
	}

	public List<RenderingCellInfo> GetItems(bool ignoreCache)
	{
		return this.EnsureItems(ignoreCache, true);
	}

	/// <summary>
	/// A non-null Glyphs list is returned as is whatever ignoreCache says; otherwise
	/// ProcessDocument runs before RebuildItems, which fill it.
	/// </summary>
	public List<RenderingCellInfo> EnsureItems(bool ignoreCache, bool includeTextFromFormfields)
	{
		if ((object)Glyphs != null)
		{
			return Glyphs;
		}

		this.ProcessDocument(ignoreCache, true, includeTextFromFormfields);
		this.RebuildItems(ignoreCache);

		return Glyphs;
	}

	/// <summary>
	/// Clearing also empties any list a caller still holds; setting null makes the next EnsureItems
	/// call rebuild.
	/// </summary>
	public void ClearItems()
	{
		if ((object)Glyphs != null)
			Glyphs.Clear();

		Glyphs = null;
	}

	/// <summary>
	/// The flag is passed on as BuildLines' first argument, with false as the second.
	/// </summary>
	protected void RebuildItems(bool processHorizontalBorders)
	{
		this.BuildLines(processHorizontalBorders, false);
	}
}
