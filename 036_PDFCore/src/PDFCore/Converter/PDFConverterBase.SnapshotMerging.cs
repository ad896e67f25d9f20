using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PDFCore.Rendering;
using PDFCore.Utils;

namespace PDFCore.Converter
{
	/// <summary>
	/// Merging of neighbouring text snapshots, grouping of page objects and snapshot bounds.
	/// </summary>
	internal partial class PDFConverterBase
	{
		/// <summary>
		/// Walks the snapshots in order and joins each one to the previous kept run when both lie
		/// on the same row and merging is allowed, inserting a space for gaps, splitting at wide
		/// gaps, and overlaying overlapping text; the input list is cleared and refilled as the
		/// result.
		/// </summary>
		private List<PDFRenderingSnapshot> MergeNearestTextSnapshots(List<PDFRenderingSnapshot> normalizedtextobjects, bool forceSplit)
		{
			List<PDFRenderingSnapshot> rawobjects = new List<PDFRenderingSnapshot>();
			rawobjects.AddRange(normalizedtextobjects);
			normalizedtextobjects.Clear();
			PDFRenderingSnapshot current = null, lastadded = null;
			
			bool skip = false;
			PDFMatrix prevxy = null;
			for (int i = 0; i < rawobjects.Count; i++)
			{
				if (skip == false)
				{
					if (current != null)
					{
						prevxy = current.End.newCopy();
						lastadded = current;
					}
				}
				
				skip = false;

				current = rawobjects[i];

				// Render mode 3 is invisible text, which is dropped when skipinvisibletext is set.
				if (skipinvisibletext && current.TextState.Tr == 3)
				{
					//invisible text
					current = null;
				}
				else if (current.ContentLength == 0 && !current.IsControlSourceType)
				{
					prevxy = current.End.newCopy();
					current = null;
					skip = true;
				}
				else
				{
					bool sameRow = current.SameRow(lastadded);
					// Controls merge only when EnableControlObjectsMerging is on; otherwise both
					// sides must be plain text and a previous run must exist.
					bool canMerge = EnableControlObjectsMerging || !current.IsControlSourceType && lastadded != null && !lastadded.IsControlSourceType;


					if (sameRow)
					{
						if (IsRendering == false && canMerge == true)
						{
							double currentSpaceWidth = current.getSpaceWidthScaled();
							double currentAvgCharWidth = current.findAvgCharWidth();
							double lastSpaceWidth = lastadded.getSpaceWidthScaled();
							double lastAvgCharWidth = lastadded.findAvgCharWidth();

							double avgCharWidth = (currentAvgCharWidth + lastAvgCharWidth) / 2.0 * CharScalingFactor;
							double avgSpaceWidth = (currentSpaceWidth + lastSpaceWidth) / 2.0 * SpaceScalingFactor;

							// A zero character width is replaced by the maximum so it never wins
							// the minimum below; a non-positive space width is treated the same.
							if (avgCharWidth == 0)
							{
								avgCharWidth = Double.MaxValue;
							}
							if (avgCharWidth < 0)
							{
								avgCharWidth = -1 * avgCharWidth;
							}
							if (avgSpaceWidth <= 0)
							{
								avgSpaceWidth = Double.MaxValue;
							}

							double minWidth = Math.Min(avgCharWidth, avgSpaceWidth);

							//distance from the previous end position
							double distance = current.Start.XDifference(prevxy);
							// With equal character spacing on both sides that spacing is taken off
							// the gap, since it is part of normal glyph advance.
							if (current.getTc == lastadded.getTc)
							{
								distance -= current.getTc;
							}

							//distance from the end of the last added snapshot
							double distanceToLast = current.Start.XDifference(lastadded.End);
							if (current.getTc == lastadded.getTc)
							{
								distanceToLast -= current.getTc;
							}

							double newColumnWidth = currentSpaceWidth * SpaceWidthMultipleNewColumn;
							ComparisionWithToleranceResult comparision = PDFUtils.CompareWithTolerance(distance, newColumnWidth, XCoordinateComparisionTolerance);

							// A gap wider than the new-column threshold ends the current run; text
							// made only of spaces never starts a column.
							if (!PDFUtils.CheckIfStringContainsSpacesOnly(current.Content) && comparision == ComparisionWithToleranceResult.X1GreaterThanX2)
							{
								//too far away, new column
								normalizedtextobjects.Add(lastadded);
								lastadded = current;
							}
							else if (distance >= 0 || distanceToLast > 0)
							{
								if (!PDFUtils.EndsWith(lastadded.ContentAsStringBuilder, ' '))
								{
									double spacewidth = minWidth;
									// At most one space is inserted for a gap, however wide; the
									// gap must be at least the smaller of the average character
									// and space widths.
									int spacescount = (int)Math.Truncate(Math.Max(distance, distanceToLast) / spacewidth);

									if (spacescount > 0)
									{
										spacescount = 1;
									}

									if (spacescount > 0)
									{
										int addedspaces = 0;
										List<double> spacewidths = new List<double>();
										double addedwidth = 0;

										for (int k = 0; k < spacescount; k++)
										{
											// This branch never runs, since k stays below
											// spacescount; every inserted space gets the same
											// width.
											if (k - 1 == spacescount)
											{
												addedspaces++;
												spacewidths.Add((distance - addedwidth) / current.Start.HScale);
											}
											else
											{
												addedwidth += spacewidth;
												addedspaces++;
												spacewidths.Add(spacewidth / current.Start.HScale);
											}
										}

										lastadded.ContentAdd(new string(' ', addedspaces));
										lastadded.stringwidths.AddRange(spacewidths.ToArray());
									}
								}

								lastadded.ContentAdd(current.Content);
								lastadded.stringwidths.AddRange(current.stringwidths.ToArray());

								// The merged run takes the new end X but keeps its own baseline Y.
								double endY = lastadded.End.Y;
								lastadded.End = current.End.newCopy();
								lastadded.End.Y = endY;
								prevxy = lastadded.End.newCopy();
								current = null;
							}
							else if (distance < 0)
							{
								if (current.IsShorter(lastadded))
								{
									normalizedtextobjects.Add(lastadded);
								}
								else if (current.ContentLength == 0)
								{
									skip = true;
									current = null;
								}
								else if (ExtractShadowLikeText || lastadded.stringwidths.Count > 0 && -1 * distance < Math.Abs(lastadded.stringwidths[lastadded.stringwidths.Count - 1]) * lastadded.TextState.Tfs * lastadded.Start.HScale)
								{
									if (current.IsShiftedToLeft(lastadded) && !PDFUtils.CheckIfStringContainsSpacesOnly(lastadded.Content))
									{
										normalizedtextobjects.Add(current);
										normalizedtextobjects.Add(lastadded);
										current = null;
										lastadded = null;
									}
									else
									{
										lastadded.stringwidths.AddRange(current.stringwidths.ToArray());
										lastadded.ContentAdd(current.Content);

										double endY = lastadded.End.Y;
										lastadded.End = current.End.newCopy();
										lastadded.End.Y = endY;
										prevxy = lastadded.End.newCopy();
										current = null;
									}
								}
								else
								{
									//overlapping text, put the characters over the previous ones
									PDFMatrix position = lastadded.Start.newCopy();
									int charindex = 0;
									// Offset is the distance from the run start to the new text,
									// corrected for leading spaces on both; characters are stepped
									// over until the offset is within half a glyph, which gives
									// the index to overwrite from.
									double offset = current.Start.XDifference(lastadded.Start) + lastadded.GetLeadingSpacesWidthScaled() - current.GetLeadingSpacesWidthScaled();

									if (lastadded.stringwidths.Count > 0)
									{
										while (offset > 0 && offset > Math.Abs(lastadded.stringwidths[charindex]) * lastadded.Start.HScale * 0.5)
										{
											position = position.updateMatrix(lastadded.getTc + Math.Abs(lastadded.stringwidths[charindex]));
											charindex++;
											offset = current.Start.XDifference(position);

											if (charindex == lastadded.stringwidths.Count)
											{
												break;
											}
										}
									}

									if (charindex < lastadded.stringwidths.Count)
									{
										for (int k = 0; k < current.stringwidths.Count; k++)
										{
											if (charindex + k >= lastadded.stringwidths.Count)
											{
												lastadded.stringwidths.Add(current.stringwidths[k]);
												lastadded.ContentAdd(" ");
											}

											// Spaces in the overlaid text leave the old characters
											// in place; only non-space characters replace them,
											// and the run grows with spaces where the overlay goes
											// past its end.
											if (current.ContentAsStringBuilder[k] != ' ')
											{
												lastadded.stringwidths[charindex + k] = current.stringwidths[k];
												char[] chars = lastadded.Content.ToCharArray();
												chars[charindex + k] = current.Content[k];
												lastadded.Content = new string(chars);
											}
										}

										charindex += current.stringwidths.Count;

										// When only spaces follow the overlay, the end is pulled
										// back by their widths and the content and widths are cut
										// at charindex.
										bool onlySpacesLeft = PDFUtils.CheckIfStringContainsSpacesOnly(lastadded.Content.Substring(Math.Min(charindex, lastadded.ContentLength)));
										if (onlySpacesLeft)
										{
											for (int k = lastadded.stringwidths.Count - 1; k >= charindex; k--)
											{
												lastadded.End = lastadded.End.updateMatrix(lastadded.getTc + -1 * lastadded.getCharWidth(k));
											}
											lastadded.ContentSubstring(0, charindex);
											prevxy = lastadded.End.newCopy();
										}
									}
									else
									{
										lastadded.ContentAdd(current.Content);
										lastadded.stringwidths.AddRange(current.stringwidths.ToArray());
									}

									if (current.IsLonger(lastadded))
									{
										lastadded.End = current.End.newCopy();
										prevxy = lastadded.End.newCopy();
									}

									current = null;
								}
							}
						}
						else if (lastadded != null)
						{
							normalizedtextobjects.Add(lastadded);
						}
					}
					else if (lastadded != null)
					{
						normalizedtextobjects.Add(lastadded);
					}
				}
			}

			#region if there's something left to be added...
			// A final snapshot with no kept run before it is never assigned to lastadded, so it
			// is added here directly.
			if (lastadded == null && current != null)
			{
				normalizedtextobjects.Add(current);
			}
			else if (lastadded != null && current != null)
			{
				normalizedtextobjects.Add(current);
			}
			else if (lastadded != null)
			{
				normalizedtextobjects.Add(lastadded);
			}
			#endregion

			return normalizedtextobjects;
		}

		/// <summary>
		/// Builds a group with page-relative cell bounds (top measured down from Height) and
		/// physical bounds; when HTML tags are on, the tag prefix is put before the text with one
		/// dummy width per tag character so widths stay aligned with the characters.
		/// </summary>
		private PDFRenderingSnapshotGroup makeNewGroup(PDFRenderingSnapshot current)
		{
			
			double xc, yc;
			getTextCoords(current.End, current, current.Start, out xc, out yc);

			if (AddFontStyleHTMLTagsToText)
			{
				string prefix = "";
				if (UseCSSStyles)
				{
					prefix = "<SPAN style=\"" + getFontColorCSS(current) + getFontSizeCSS(current) + getHTMLFontCSS(current.Font) + "\">";

					if (current.Font.isItalic)
						prefix += "<I>";

					if (current.Font.isBold)
						prefix += "<B>";

				}
				else
				{
					prefix = "<font face=\"" + getHTMLFontName(current.Font) + "\" color=\"" + getFontColorHTMLValue(current) + "\" size=\"" + getFontSizeHTML(current) + "pt\">";

					if (current.Font.isItalic)
						prefix += "<i>";

					if (current.Font.isBold)
						prefix += "<b>";
				}

				for (int i = 0; i < prefix.Length; i++)
				{
					// Double.MinValue marks these entries as tag characters, not glyphs.
					current.stringwidths.Insert(0, Double.MinValue); //fake entry, not actual width				
				}
				current.ContentAsStringBuilder.Insert(0, prefix);

			}
			
			//minded the corner storage bounds
			CellDimensions cell = new CellDimensions();
			cell.Right = Math.Max(current.Start.X, current.End.X) - boundingx0;
			cell.Left = Math.Min(current.Start.X, current.End.X) - boundingx0;
			cell.Bottom = (Height) - (Math.Min(current.Start.Y, current.End.Y) - boundingy0);
			cell.Top = (Height) - (Math.Max(current.Start.Y, current.End.Y) - boundingy0);

			double unscaledheight = current.getFontUnscaledHeight();
			// Font height extends the box to the right for text rotated 90 degrees, otherwise
			// downward.
			if (current.IsRotated90Degrees)
				cell.Right += unscaledheight;
			else
				cell.Bottom += unscaledheight;

			
			//minded the corner storage bounds
			CellDimensions phycell = new CellDimensions();
			phycell.Right = Math.Max(current.Start.X, current.End.X);
			phycell.Left = Math.Min(current.Start.X, current.End.X);
			phycell.Bottom = Math.Min(current.Start.Y, current.End.Y);
			phycell.Top = Math.Max(current.Start.Y, current.End.Y) + current.getFontUnscaledHeight();



			// Only rendering scales the cell to output coordinates; the physical cell stays in
			// page units.
			if (this.IsRendering)
			{
				cell.Right *= this.coordinatescalex;
				cell.Left *= this.coordinatescalex;
				cell.Bottom *= this.coordinatescaley;
				cell.Top *= this.coordinatescaley;
            }

			return new PDFRenderingSnapshotGroup(current, cell, phycell);
		}

		public ArrayList GetGroupedPageObjects(bool tcspace, bool separateTextObjects = true)
		{
			// Grouped objects are cached and returned as they are, whatever flags are given, until
			// ResetGroupedObjects is called.
			if (this.groupedpageobjects != null)
			{
				return this.groupedpageobjects;
			}

			NormalizedPageObjects(tcspace, true, separateTextObjects);
			GroupObjects(tcspace, false);
			
			return this.groupedpageobjects;
		}
		
		public void ResetGroupedObjects()
		{
			if (this.groupedpageobjects != null)
			{
				this.groupedpageobjects.Clear();
			}
			
			this.groupedpageobjects = null;
			// the search text of the old grouping (extraction area) is rebuilt by the next FindNew
			if (search_fullPageText != null)
				search_fullPageText.Length = 0;
		}

		/// <summary>
		/// Bounds of a text snapshot, or of the characters start..start+length of it: in page
		/// coordinates (PDF units, y up) when usepdfcoordinates is set, else relative to the page box
		/// with y down (scaled to the output when rendering). The box reaches the font height above
		/// the baseline.
		/// </summary>
		internal CellDimensions getCellDimensionsForSnapshot(PDFRenderingSnapshot snapshot, bool usepdfcoordinates)
		{
			return getCellDimensionsForSnapshot(snapshot, usepdfcoordinates, -1, -1);
		}

		internal CellDimensions getCellDimensionsForSnapshot(PDFRenderingSnapshot snapshot, bool usepdfcoordinates, int start, int length)
		{
			PDFMatrix first = snapshot.Start;
			PDFMatrix last = snapshot.End;
			if (start > -1 && snapshot.stringwidths != null)
			{
				first = snapshot.Start.newCopy();
				for (int i = 0; i < start && i < snapshot.stringwidths.Count; i++)
					if (snapshot.stringwidths[i] != Double.MinValue)
						first = first.updateMatrix(snapshot.getTc + Math.Abs(snapshot.stringwidths[i]));
				last = first.newCopy();
				for (int i = start; i < start + length && i < snapshot.stringwidths.Count; i++)
					if (snapshot.stringwidths[i] != Double.MinValue)
						last = last.updateMatrix(snapshot.getTc + Math.Abs(snapshot.stringwidths[i]));
			}
			double height = snapshot.IsImage ? 0 : snapshot.getFontUnscaledHeight();
			double left = Math.Min(first.X, last.X);
			double right = Math.Max(first.X, last.X);
			double bottom = Math.Min(first.Y, last.Y);
			double top = Math.Max(first.Y, last.Y);
			if (snapshot.IsRotated90Degrees)
				left -= height;
			else
				top += height;
			if (usepdfcoordinates)
				return new CellDimensions(left, top, right, bottom);

			CellDimensions cell = new CellDimensions(left - boundingx0, Height - (top - boundingy0), right - boundingx0, Height - (bottom - boundingy0));
			if (this.IsRendering)
			{
				cell.Left *= this.coordinatescalex;
				cell.Right *= this.coordinatescalex;
				cell.Top *= this.coordinatescaley;
				cell.Bottom *= this.coordinatescaley;
			}
			return cell;
		}

		/// <summary>
		/// Cuts a text snapshot into one snapshot per word (runs between spaces), each placed at its
		/// own position along the baseline. Snapshots without spaces come back as they are.
		/// </summary>
		internal List<PDFRenderingSnapshot> SplitTextRenderingSnapshotsIntoMultipleBySpace(PDFRenderingSnapshot snapshot)
		{
			List<PDFRenderingSnapshot> parts = new List<PDFRenderingSnapshot>();
			string content = snapshot.Content;
			if (snapshot.IsImage || snapshot.stringwidths == null || snapshot.stringwidths.Count != content.Length || content.Trim().IndexOf(' ') < 0)
			{
				parts.Add(snapshot);
				return parts;
			}
			PDFMatrix position = snapshot.Start.newCopy();
			int wordStart = -1;
			PDFMatrix wordPosition = null;
			for (int i = 0; i <= content.Length; i++)
			{
				bool space = i == content.Length || content[i] == ' ';
				if (!space && wordStart < 0)
				{
					wordStart = i;
					wordPosition = position.newCopy();
				}
				else if (space && wordStart > -1)
				{
					PDFRenderingSnapshot part = snapshot.newCopy();
					part.ContentSubstring(wordStart, i - wordStart);
					part.Start = wordPosition;
					part.End = position.newCopy();
					parts.Add(part);
					wordStart = -1;
				}
				if (i < content.Length)
					position = position.updateMatrix(snapshot.getTc + Math.Abs(snapshot.stringwidths[i]));
			}
			return parts;
		}

		/// <summary>
		/// Two snapshots on one row may join unless a control is involved and control merging is
		/// off.
		/// </summary>
		internal bool checkIfAllowMergeSnapshotsByFontOrBorders(PDFRenderingSnapshot old, PDFRenderingSnapshot current)
		{
			bool canMerge = EnableControlObjectsMerging || !current.IsControlSourceType && old != null && !old.IsControlSourceType;
			return canMerge;
		}
	}
}
