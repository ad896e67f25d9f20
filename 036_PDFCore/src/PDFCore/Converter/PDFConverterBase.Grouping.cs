/*
 * Builds the page's grouped objects from its normalized rendering snapshots and answers later
 * queries about them. Text snapshots on the same row are merged into one group when their gap is
 * positive and at most a set multiple of the space width. Merged text gets padding spaces and,
 * optionally, HTML font tags, whose characters carry the width double.MinValue so raw text
 * extraction can skip them. Images become their own groups with a generated file name, and vector
 * images are dropped. GroupObjects runs once, consumes normalizedpageobjects, drops empty text
 * groups and can sort groups top to bottom. The other methods map table cells to groups, build a
 * group's text or paragraph text, filter characters by the extraction area and compute corner
 * points in flipped output coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using PDFCore.Core;
using PDFCore.Rendering;
using PDFCore.Utils;

namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    {
        /// <summary>
        /// Grouping PDF objects by linear logic
        /// </summary>
        protected void GroupObjects(bool tcspace, bool doNotSort)
        {
            // Grouping runs only once; when groupedpageobjects already exists the earlier result
            // is kept, which matters because normalizedpageobjects is released at the end of the
            // first run.
            if (groupedpageobjects != null)
                return;

            // old is the last text snapshot handled (merged or starting a group) and is the
            // reference for gap and row tests; it is null at the start and after an image, so the
            // next text starts a new group.
            PDFRenderingSnapshot old = null, current = null;
            PDFRenderingSnapshotGroup group = null;

            // samerow records whether a blank snapshot that was just skipped lay on the same row
            // as old; it is reset after each handled text snapshot and only matters when the gap
            // rounds to zero spaces.
            bool samerow = false;
            // A whole-page extraction switches off both area filters below.
            bool WholePageExtraction = IsExtractingWholePage();

            groupedpageobjects = new ArrayList();
            // Creating list of page objects and drawing text and rectangles
            int ImagesCounter = 0;
            double FirstStringsLeftBorderInTheRow = 0;
            for (int i = 0; i < normalizedpageobjects.Count; i++)
            {
                // Progress is reported every 200 snapshots and maps this loop onto the range 40 to
                // 60: for snapshot 500 of 1000 it reports 40 + 50 * 0.2 = 50.
                if (i % 200 == 0)
                {
                    ReportProgressAndCheckCancellation(40 + (((float)i / (float)normalizedpageobjects.Count) * 100) * (double)0.2);
                }

                current = normalizedpageobjects[i].newCopy();

                if (!current.IsImage)
                {
                    // Text is dropped if it is empty and not a control. It is also dropped when
                    // area filtering works by start point (RectanglePrecisionChar off) and that
                    // start point lies outside the extraction rectangle.
                    if ((current.ContentLength == 0 && !current.IsControlSourceType) || (FilterByExtractionAreaOnParsing && !WholePageExtraction
                        && !RectanglePrecisionChar && (current.Start.X < extractionx0 || current.Start.X > extractionx1 || current.Start.Y < extractiony0 || current.Start.Y > extractiony1)))
                        continue;

                    current.Content = PDFUtils.replaceLowOrderASCII(current.Content);

                    // For a base-14 font with no /Encoding entry, each character is passed through
                    // the font's unEncode before any width or gap logic runs.
                    if (current.Font.isBase14Font && current.Font.Dictionary["/Encoding"] == null)
                    {
                        var sb = new StringBuilder();
                        foreach (var cc in current.Content)
                        {
                            sb.Append(current.Font.unEncode(cc));
                        }
                        current.Content = sb.ToString();
                    }

                    // In per-character mode the snapshot is trimmed in place to the characters
                    // inside the area. WasProcessed stays false when no character qualifies and it
                    // is not a control inside the area; the snapshot is then skipped.
                    if (FilterByExtractionAreaOnParsing && !WholePageExtraction && RectanglePrecisionChar)
                    {
                        int contentOffset = -1;
                        bool WasProcessed = false;
                        LimitSnapshotByExtractionArea(ref current, true, out contentOffset, out WasProcessed);
                        if (!WasProcessed) continue;
                    }

                }
                else
                {
                    // Vector images are discarded before the image branch, so they neither close
                    // the open text group nor get a file name.
                    if (current.IsVector == true)
                    {
                        current = null;
                        continue;
                    }
                }

                if (current.IsImage)
                {
                    // A skipped image leaves old and group untouched, so text after it can still
                    // merge into the text group that was open before the image.
                    if (GroupingObjectsSkipImages) current = null;
                    else
                    {
                        // A kept image closes the open text group first: the old font's bold and
                        // italic tags are closed, then its SPAN or font tag, and the group is
                        // stored before the image group.
                        if (old != null)
                        {
                            if (AddFontStyleHTMLTagsToText)
                            {
                                string tageng = "";
                                if (old.Font.isBold) tageng += "</B>";
                                if (old.Font.isItalic) tageng += "</I>";
                                if (UseCSSStyles)
                                    tageng += "</SPAN>";
                                else
                                    tageng += "</font>";
                                // Each tag character gets the width double.MinValue so
                                // stringwidths stays index-aligned with the content and raw
                                // extraction can recognise markup.
                                for (int j = 0; j < tageng.Length; j++) group.Snapshot.stringwidths.Add(double.MinValue);
                                group.Snapshot.ContentAdd(tageng);
                            }

                            groupedpageobjects.Add(group);
                        }
                        // creating png file
                        ImagesCounter++;
                        // getImageCoords fills top, left, width and height in that order. Both
                        // cells use right = left + width and bottom = top + height; for top 10,
                        // left 20, width 30, height 40 that gives right 50 and bottom 50.
                        double[] coord = new double[4];
                        // This first cell comes from the call with false and has every edge
                        // rounded by PDFCoordinateRound; the second comes from the call with true
                        // and is left unrounded.
                        getImageCoords(current.Start, out coord[0], out coord[1], out coord[2], out coord[3], false);
                        CellDimensions temp = new CellDimensions();
                        temp.Top = PDFUtils.PDFCoordinateRound(coord[0]);
                        temp.Right = PDFUtils.PDFCoordinateRound(coord[1] + coord[2]);
                        temp.Left = PDFUtils.PDFCoordinateRound(coord[1]);
                        temp.Bottom = PDFUtils.PDFCoordinateRound(coord[0] + coord[3]);
                        // The image's content becomes its output file name: the document file
                        // name, then ".page", the page number, ".image", the per-call image
                        // counter, a dot and the name of the imagetype value. For the second kept
                        // image on page 3 the middle part is ".page3.image2.".
                        current.Content = doc.filename + ".page" + PageNumber.ToString() + ".image" + ImagesCounter.ToString() + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
                        CellDimensions temp2 = new CellDimensions();
                        getImageCoords(current.Start, out coord[0], out coord[1], out coord[2], out coord[3], true);
                        temp2.Top = coord[0];
                        temp2.Right = (coord[1] + coord[2]);
                        temp2.Left = coord[1];
                        temp2.Bottom = coord[0] + coord[3];

                        groupedpageobjects.Add(new PDFRenderingSnapshotGroup(current, temp, temp2));
                        // Clearing old makes the next text snapshot start a fresh group instead of
                        // measuring a gap from the image.
                        old = null;
                        current = null;
                    }
                }
                else
                {
                    // No reference snapshot: this text can only start a new group, unless it is
                    // blank.
                    if (old == null)
                    {
                        //load first object
                        if ((current.ContentLength == 0 || PDFUtils.CheckIfStringContainsSpacesOnly(current.Content)) && !current.IsControlSourceType)
                        {
                            samerow = current.SameRow(old);
                            current = null;
                            continue;
                        }

                        FirstStringsLeftBorderInTheRow = current.Start.X;
                        group = makeNewGroup(current);
                    }
                    else
                    {
                        // A blank, non-control snapshot after text is skipped. It keeps old as the
                        // reference, so the next gap is measured from the last real string.
                        if ((current.ContentLength == 0 || PDFUtils.CheckIfStringContainsSpacesOnly(current.Content)) && !current.IsControlSourceType)
                        {
                            samerow = current.SameRow(old);
                            current = null;
                            continue;
                        }

                        // The gap is the horizontal distance from old's end to current's start,
                        // plus the scaled widths of current's leading spaces and old's trailing
                        // spaces, so spaces inside the strings count as gap.
                        double leadingspacewidth = current.Start.XDifference(old.End);
                        double spacestrwidth = current.GetLeadingSpacesWidthScaled() + old.GetTrailingSpacesWidthScaled();
                        leadingspacewidth += spacestrwidth;
                        bool currentSameRow = current.SameRow(old);

                        if (!current.IsControlSourceType && PDFUtils.CheckIfStringContainsSpacesOnly(current.Content))
                        {
                            if (currentSameRow)
                            {
                                continue;
                            }
                        }

                        // On the same row, merging needs permission from the font and border
                        // check. When forced column borders exist, the merge is forced unless some
                        // forced border lies strictly between old's right edge and current's left
                        // edge.
                        bool mergereuslt = true;
                        bool byfontsizeremakingnewline = false;
                        if (currentSameRow)
                        {
                            mergereuslt = checkIfAllowMergeSnapshotsByFontOrBorders(old, current);

                            if (mergereuslt && tableHeaderColumnsOverrideForced.Count > 0)
                            {
                                byfontsizeremakingnewline = true;
                                CellDimensions cella = getCellDimensionsForSnapshot(old, false);
                                CellDimensions cellb = getCellDimensionsForSnapshot(current, false);
                                foreach (double columnleftborder in tableHeaderColumnsOverrideForced)
                                {
                                    if (cella.Right < columnleftborder && cellb.Left > columnleftborder)
                                    {
                                        mergereuslt = false;
                                        byfontsizeremakingnewline = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // Merge needs the same row, neither snapshot a control, and either a
                        // forced merge or an allowed gap with 0 < gap <= space width *
                        // SpaceWidthMultipleNewColumn. With space width 3 and multiple 2, a gap of
                        // 5 merges and 7 starts a new group. A zero or negative gap merges only
                        // when forced.
                        bool mergecells = currentSameRow && !current.IsControlSourceType && !old.IsControlSourceType && ((byfontsizeremakingnewline) || (mergereuslt == true && leadingspacewidth > double.Epsilon && leadingspacewidth <= old.getSpaceWidthScaled() * SpaceWidthMultipleNewColumn));
                        if (mergecells)
                        {
                            // beginning of the group of objects written string by string
                            // in one cell (e.g. text lines are sentencies
                            // in one paragraph inside one cell of a table)
                            if (leadingspacewidth >= 0)
                            {
                                // The space count is the gap divided by the scaled space width,
                                // rounded to one decimal and then truncated by the int cast. A gap
                                // of 7.4 at width 3 gives 2.47, then 2.5, so 2 spaces; a gap of
                                // 2.9 gives 0.97, then 1.0, so 1 space.
                                double spacewidth = old.getSpaceWidthScaled() * SpaceScalingFactor;
                                PDFMatrix startptr = old.End.newCopy();
                                bool SkipFirstSpace = false;
                                int spaceobjs = (int)Math.Round((leadingspacewidth / spacewidth), 1, MidpointRounding.AwayFromZero);
                                // When the gap rounds to no spaces, SkipFirstSpace is set if the
                                // gap exceeds the space width by more than a tenth of the gap. A
                                // single space is then added only if a same-row blank snapshot was
                                // skipped just before.
                                if (spaceobjs == 0)
                                {
                                    if ((leadingspacewidth - spacewidth) > (leadingspacewidth / 10))
                                        SkipFirstSpace = true;
                                }
                                if (!SkipFirstSpace)
                                {
                                    for (int j = 0; j < spaceobjs; j++)
                                    {
                                        // Each inserted space uses old's text-state space width,
                                        // keeping stringwidths the same length as the content.
                                        group.Snapshot.stringwidths.Add(old.TextState.spacewidth);
                                        group.Snapshot.ContentAdd(" ");
                                    }

                                }
                                else if (SkipFirstSpace & samerow)
                                {
                                    group.Snapshot.stringwidths.Add(old.TextState.spacewidth);
                                    group.Snapshot.ContentAdd(" ");
                                }
                            }
                            else if ((leadingspacewidth < 0) & (current.stringwidths.Count > 0))
                            {
                                //step#1. Single space char processing
                                double dx = Math.Abs(current.stringwidths[0]) * current.TextState.Tfs * (old.TextState.Th / 100.0);

                                //step#2. Remove space(s) if glyphs already overlapped
                                PDFMatrix startptr = current.Start.newCopy();
                                // Leading spaces of current are removed while advancing past them
                                // would still end left of old's end. Each removal also drops the
                                // matching width, and the loop stops when no widths remain.
                                while (PDFUtils.StartsWith(current.ContentAsStringBuilder, ' ') && startptr.updateMatrix(dx).XDifference(old.End) < 0)
                                {
                                    current.ContentAsStringBuilder.Remove(0, 1);
                                    current.stringwidths.RemoveAt(0);
                                    if (current.stringwidths.Count == 0)
                                        break;
                                    dx = Math.Abs(current.stringwidths[0]) * current.TextState.Tfs * (old.TextState.Th / 100.0);
                                }
                            }

                            //Workaround
                            if (AddFontStyleHTMLTagsToText)
                            {
                                string tageng = "";
                                if (old.Font.isBold) tageng += "</B>";
                                if (old.Font.isItalic) tageng += "</I>";

                                if (!current.SameFont(old))
                                {
                                    if (UseCSSStyles)
                                    {
                                        tageng += "</SPAN><SPAN style=\"" + (getFontColorCSS(current) + getFontSizeCSS(current) + getHTMLFontCSS(current.Font)) + "\">";
                                        if (current.Font.isItalic) tageng += "<I>";
                                        if (current.Font.isBold) tageng += "<B>";
                                    }
                                    else
                                    {
                                        tageng += "</font><font face=\"" + getHTMLFontName(current.Font) + "\" color=\"" + getFontColorHTMLValue(current) + "\" size=\"" + getFontSizeHTML(current) + "\">";
                                        if (current.Font.isItalic) tageng += "<i>";
                                        if (current.Font.isBold) tageng += "<b>";
                                    }
                                }
                                else
                                {
                                    if (current.Font.isItalic) tageng += "<I>";
                                    if (current.Font.isBold) tageng += "<B>";
                                }

                                group.Snapshot.ContentAdd(tageng);
                                for (int j = 0; j < tageng.Length; j++) group.Snapshot.stringwidths.Add(double.MinValue);
                            }

                            // The merged string is appended along with its widths, so the group's
                            // content and widths grow in step.
                            group.Snapshot.ContentAdd(current.Content);
                            group.Snapshot.stringwidths.AddRange(current.stringwidths.ToArray());

                            // The group's end point moves to current's end only when current's end
                            // matrix was adjusted; otherwise it keeps its earlier value.
                            if (current.IsEndMatrixWasAdjusted)
                                group.Snapshot.End = current.End.newCopy();

                            // width includes rotated text character width (add leading)
                            double currentfontHeight = current.getFontUnscaledHeight();
                            // RenderingCell is kept in output space: x is shifted by boundingx0
                            // and scaled, and y is flipped as Height minus (y - boundingy0) and
                            // then scaled. With Height 800, no offset and scale 1, a y of 700 maps
                            // to 100, so Top is the smaller value.
                            double xmax = (Math.Max(current.Start.X, current.End.X) - boundingx0) * coordinatescalex;

                            // For text rotated 90 degrees that is not from OCR, the font height
                            // widens the right edge; for other non-OCR text it is added to the
                            // lower edge below.
                            if (current.IsRotated90Degrees && current.SourceType != SnapshotSourceType.OCR)
                            {
                                xmax += currentfontHeight;
                            }

                            if (xmax > group.RenderingCell.Right)
                            {
                                group.RenderingCell.Right = xmax;
                            }
                            double xmin = (Math.Min(current.Start.X, current.End.X) - boundingx0) * coordinatescalex;
                            if (xmin < group.RenderingCell.Left)
                            {
                                group.RenderingCell.Left = xmin;
                            }
                            double ymax = (Height - (Math.Min(current.Start.Y, current.End.Y) - boundingy0)) * coordinatescaley;
                            if (!current.IsRotated90Degrees && current.SourceType != SnapshotSourceType.OCR)
                            {
                                ymax += currentfontHeight;
                            }
                            if (ymax > group.RenderingCell.Bottom)
                            {
                                group.RenderingCell.Bottom = ymax;
                            }
                            double ymin = (Height - (Math.Max(current.Start.Y, current.End.Y) - boundingy0)) * coordinatescaley;
                            if (ymin < group.RenderingCell.Top)
                            {
                                group.RenderingCell.Top = ymin;
                            }

                            // PDFCell is grown the same way in unscaled PDF coordinates, where y
                            // rises upward, so Top is the larger value. Font height goes to the
                            // top for unrotated non-OCR text and to the bottom candidate for
                            // rotated non-OCR text.
                            xmax = (Math.Max(current.Start.X, current.End.X));
                            if (current.IsRotated90Degrees && current.SourceType != SnapshotSourceType.OCR)
                            {
                                xmax += currentfontHeight;
                            }
                            if (xmax > group.PDFCell.Right)
                            {
                                group.PDFCell.Right = xmax;
                            }
                            xmin = (Math.Min(current.Start.X, current.End.X));
                            if (xmin < group.PDFCell.Left)
                            {
                                group.PDFCell.Left = xmin;
                            }
                            ymin = (Math.Min(current.Start.Y, current.End.Y));
                            if (current.IsRotated90Degrees && current.SourceType != SnapshotSourceType.OCR)
                            {
                                ymin += currentfontHeight;
                            }
                            if (ymin < group.PDFCell.Bottom)
                            {
                                group.PDFCell.Bottom = ymin;
                            }
                            ymax = (Math.Max(current.Start.Y, current.End.Y));
                            if (!current.IsRotated90Degrees && current.SourceType != SnapshotSourceType.OCR)
                            {
                                ymax += currentfontHeight;
                            }
                            if (ymax > group.PDFCell.Top)
                            {
                                group.PDFCell.Top = ymax;
                            }
                        }
                        else
                        {
                            // No merge: the open group is closed with end tags and stored, and
                            // current starts a new group.
                            FirstStringsLeftBorderInTheRow = current.Start.X;

                            if (AddFontStyleHTMLTagsToText)
                            {
                                string tageng = "";
                                if (old.Font.isBold) tageng += "</B>";
                                if (old.Font.isItalic) tageng += "</I>";
                                if (UseCSSStyles)
                                    tageng += "</SPAN>";
                                else
                                    tageng += "</font>";
                                for (int j = 0; j < tageng.Length; j++) group.Snapshot.stringwidths.Add(double.MinValue);
                                group.Snapshot.ContentAdd(tageng);
                            }

                            groupedpageobjects.Add(group);
                            group = makeNewGroup(current);
                        }
                    }
                    // storing last group object
                    old = current;
                    samerow = false;
                }

            }
            // The group still open after the loop is closed with its end tags and stored.
            if (old != null)
            {
                if (AddFontStyleHTMLTagsToText)
                {
                    string tageng = "";
                    if (old.Font.isBold) tageng += "</B>";
                    if (old.Font.isItalic) tageng += "</I>";
                    if (UseCSSStyles)
                        tageng += "</SPAN>";
                    else
                        tageng += "</font>";
                    group.Snapshot.ContentAdd(tageng);
                    for (int j = 0; j < tageng.Length; j++) group.Snapshot.stringwidths.Add(double.MinValue);
                }

                groupedpageobjects.Add(group);
            }

            // to free some memory
            normalizedpageobjects.Clear();
            // The normalized list is cleared and released, so GroupObjects cannot rebuild the
            // groups; the early return at the top relies on this result staying set.
            normalizedpageobjects = null;
            //------------------

            // deleting empty text groups
            for (int i = groupedpageobjects.Count - 1; i >= 0; i--)
            {
                // The list is walked backwards so RemoveAt does not shift entries that are still
                // to be checked. Non-image, non-control groups that are empty or contain only
                // spaces are removed.
                PDFRenderingSnapshotGroup gr = (PDFRenderingSnapshotGroup)groupedpageobjects[i];
                if (!gr.Snapshot.IsImage && !gr.Snapshot.IsControlSourceType)
                {
                    if (gr.Snapshot.ContentLength == 0 || PDFUtils.CheckIfStringContainsSpacesOnly(gr.Snapshot.Content))
                    {
                        gr = null;
                        groupedpageobjects.RemoveAt(i);
                    }
                }

            }
            //sorting
            if (!doNotSort)
            {
                // An insertion sort: each group walks past entries it lies below and is inserted
                // before the first entry that passes no test.
                ArrayList Tmp = new ArrayList();

                foreach (PDFRenderingSnapshotGroup currentGroup in groupedpageobjects)
                {
                    double leadingSpacesLengthInScaledUnits = 0;
                    leadingSpacesLengthInScaledUnits = currentGroup.Snapshot.GetLeadingSpacesWidthScaled();
                    int i = 0;
                    while (i < Tmp.Count)
                    {
                        PDFRenderingSnapshotGroup previ = (PDFRenderingSnapshotGroup)Tmp[i];
                        double previousSpacesLengthInScaledUnits = 0;
                        previousSpacesLengthInScaledUnits = previ.Snapshot.GetLeadingSpacesWidthScaled();

                        // A group goes after an entry when its top is below that entry's bottom,
                        // within a tolerance of YCoordinateComparisionTolerance * 0.01, or when
                        // the rounded values are equal. For example, a top of 690 under a bottom
                        // of 700 moves on. Groups that overlap vertically stop the walk.
                        if (ComparisionWithToleranceResult.X1LesserThanX2 == PDFUtils.CompareWithTolerance(currentGroup.PDFCell.Top, previ.PDFCell.Bottom, YCoordinateComparisionTolerance * 0.01) ||
                            PDFUtils.FloatRound(currentGroup.PDFCell.Top) == PDFUtils.FloatRound(previ.PDFCell.Bottom))
                            i++;
                        else if (currentGroup.Snapshot.IsImage && currentGroup.Snapshot.ImageID != -1 && previ.Snapshot.IsImage && previ.Snapshot.ImageID != -1 &&
                            ComparisionWithToleranceResult.X1LesserThanX2 == PDFUtils.CompareWithTolerance(currentGroup.PDFCell.Top, previ.PDFCell.Top, YCoordinateComparisionTolerance * 0.01))
                        {
                            i++;
                        }
                        else if (ComparisionWithToleranceResult.X1LesserThanX2 == PDFUtils.CompareWithTolerance(currentGroup.PDFCell.Bottom, previ.PDFCell.Top, YCoordinateComparisionTolerance * 0.01))
                        {
                            i++;
                        }
                        else
                            break;
                    }
                    Tmp.Insert(i, currentGroup);
                }
                // grouped objects are sorted by line
                groupedpageobjects.Clear();
                groupedpageobjects = null;
                // From here on, group indices refer to positions in the sorted list.
                groupedpageobjects = Tmp;
            }
        }

        /// <summary>
        /// Returns the group index for a table cell, or -1. With formatting preserved, a shifted
        /// lookup finds the candidate group and its RenderingCell span is tested against the
        /// column's span; otherwise the lookup by col only checks that a group exists. A success
        /// increments RealShiftFromCurrentRow, so the next column takes the next group; on -1 with
        /// formatting preserved, the shift stays and the same group is tried for the next column.
        /// </summary>
        private int getPDFSnapshotGroupIndexForCell(int row, int col, int NumberOfPDFGroupsAlreadyScanned, ref int RealShiftFromCurrentRow)
        {
            int index = -1;
            index = NumberOfPDFGroupsAlreadyScanned + RealShiftFromCurrentRow;

            if (PreserveFormattingOnTextExtraction)
            {
                bool reallyLessThanColumnHeaderX1 = false;
                PDFRenderingSnapshotGroup groupZeroCheck = GetPDFSnapshotGroupByColumnShiftedIndex(RealShiftFromCurrentRow, NumberOfPDFGroupsAlreadyScanned);

                if (groupZeroCheck == null)
                    return -1;

                // The edges are swapped when reversed so that the overlap ratios below always get
                // cellX0 <= cellX1.
                double cellX0 = groupZeroCheck.RenderingCell.Left, cellX1 = groupZeroCheck.RenderingCell.Right;
                if (cellX0 > cellX1)
                {
                    PDFUtils.ExchangeValues(ref cellX0, ref cellX1);
                }

                if ((col) <= (tableHeaderColumns.Count - 1))
                {
                    double columnX0 = (double)this.tableHeaderColumns[col];
                    // A column spans from its own left border to the next column's left border;
                    // the last column extends to double.MaxValue.
                    double columnX1 = (col + 1) > (tableHeaderColumns.Count - 1) ? double.MaxValue : (double)this.tableHeaderColumns[(col + 1)];

                    if (cellX1 >= columnX0)//меряем по правой границе
                    {
                        // The group is accepted when its overlap with the column meets
                        // TableXMinIntersectionRequiredInPercents. Failing that, the share lying
                        // left of the column is added in; failing that, and only if there is some
                        // overlap, the share of the column covered by the group is tested.
                        int ratio = PDFUtils.HowMuchLine1BelongsToLine2(cellX0, cellX1, columnX0, columnX1);
                        reallyLessThanColumnHeaderX1 = ratio >= TableXMinIntersectionRequiredInPercents;
                        if (!reallyLessThanColumnHeaderX1)
                        {
                            int ratioPrev = PDFUtils.HowMuchLine1BelongsToLine2(cellX0, cellX1, 0, columnX0);
                            reallyLessThanColumnHeaderX1 = (ratio + ratioPrev) >= TableXMinIntersectionRequiredInPercents;
                        }

                        if (!reallyLessThanColumnHeaderX1 && ratio > 0)
                        {
                            int ratioNext = PDFUtils.HowMuchLine1BelongsToLine2(columnX0, columnX1, cellX0, cellX1);
                            reallyLessThanColumnHeaderX1 = ratioNext >= TableXMinIntersectionRequiredInPercents;
                        }
                    }
                    else
                    {
                        // A group lying wholly left of the column start is always accepted for
                        // this column.
                        reallyLessThanColumnHeaderX1 = true;
                    }
                }
                else
                {
                    //ignoring this check as column is out of tableHeaderColumns bounds
                    reallyLessThanColumnHeaderX1 = true;
                }
                if (reallyLessThanColumnHeaderX1)
                {
                    RealShiftFromCurrentRow++;
                    return index;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Without preserved formatting the shift always advances, even when no group is
                // found.
                PDFRenderingSnapshotGroup hmm = GetPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
                RealShiftFromCurrentRow++;

                if (hmm != null)
                    return index;
                else
                    return -1;
            }
        }

        public string getPDFGroupContentAsString(int row, int col)
        {
            return getPDFGroupContentAsString(row, col, false);
        }

        public string getPDFGroupContentAsString(int row, int col, bool addControlFormatting)
        {
            // Both overloads build the cell's text with control formatting on and no coordinate
            // limit.
            return getPDFGroupMultilineContent(GetPDFGroupForCellInTable(row, col));
        }

        public string getPDFGroupMultilineContent(PDFRenderingSnapshotGroup group)
        {
            return getPDFGroupMultilineContent(group, true, false);
        }

        /// <summary>
        /// For a group in a paragraph chain, the text of each linked group is joined in turn until
        /// an index of -1 ends the chain. With UnwrapText the joins are single spaces and no space
        /// is doubled; otherwise NewLineSeparator is used. Empty pieces add no separator, and
        /// control groups skip post-processing. A group outside a chain, or a null one, is handled
        /// by itself, and only that path honours LimitByCoordinates.
        /// </summary>
        public string getPDFGroupMultilineContent(PDFRenderingSnapshotGroup group, bool addControlFormatting, bool LimitByCoordinates)
        {
            string result = "";
            if (group != null && group.NextGroupIndexInParagraph > -1)
            {
                StringBuilder sb = new StringBuilder();

                while (group != null)
                {
                    string s = getPDFGroupStringRaw(group, addControlFormatting);
                    if (!group.Snapshot.IsControlSourceType)
                        s = getPDFGroupStringRawPostprocess(s);
                    if (!string.IsNullOrEmpty(s))
                    {
                        if (sb.Length > 0)
                        {
                            if (UnwrapText)
                            {
                                if (sb[sb.Length - 1] != ' ')
                                    sb.Append(' ');
                            }
                            else
                            {
                                sb.Append(NewLineSeparator);
                            }
                        }
                        sb.Append(s);
                    }
                    if (group.NextGroupIndexInParagraph > -1)
                    {
                        // The next link is looked up by NextGroupIndexInParagraph through the
                        // shifted-index lookup with no scanned offset.
                        group = GetPDFSnapshotGroupByColumnShiftedIndex(group.NextGroupIndexInParagraph, 0);
                    }
                    else
                        break;
                }
                result = sb.ToString();
            }
            else
            {
                result = getPDFGroupStringRaw(group, addControlFormatting, LimitByCoordinates);
                result = getPDFGroupStringRawPostprocess(result);
            }
            return result;
        }

        /// <summary>
        /// The order is: collapse runs of spaces when TrimSpaces is set, replace low-order ASCII,
        /// then reverse Arabic or Hebrew words when RTL detection is on.
        /// </summary>
        private string getPDFGroupStringRawPostprocess(string s)
        {
            if (TrimSpaces)
                s = PDFUtils.ShrinkContinuousSpaces(s);
            s = PDFUtils.replaceLowOrderASCII(s);
            if (RTLTextAutoDetectionEnabled)
                s = PDFUtils.ReverseArabicHebrewWordsIfAny(s);

            return s;
        }

        public string getCellLeadingSpacesString(int row, int col)
        {
            // Returns the group's whole raw text with control formatting, or an empty string when
            // the cell has no group.
            PDFRenderingSnapshotGroup gr = GetPDFGroupForCellInTable(row, col);
            if (gr != null)
                return getPDFGroupStringRaw(gr);

            return "";
        }

        private CellDimensions getRealDataRenderingCellDimensions(int row, int col, int NumberOfPDFGroupsAlreadyScanned)
        {
            // These three lookups find the group by col and the scanned count and return null or 0
            // when there is none. Since CellDimensions can be null it is a reference type, so
            // callers get the group's own cell object.
            PDFRenderingSnapshotGroup gr = GetPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
            if (gr != null)
            {
                CellDimensions toreturn = gr.RenderingCell;
                return toreturn;
            }
            else return null;
        }

        private CellDimensions getRealDataPDFCellDimensions(int row, int col, int NumberOfPDFGroupsAlreadyScanned)
        {
            PDFRenderingSnapshotGroup gr = GetPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
            if (gr != null)
                return gr.PDFCell;
            else return null;
        }

        private double getRealDataCellWidth(int row, int col, int NumberOfPDFGroupsAlreadyScanned)
        {
            PDFRenderingSnapshotGroup gr = GetPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
            if (gr != null)
                return gr.RenderingCell.Width;
            else return 0;
        }

        private string getPDFGroupStringRaw(PDFRenderingSnapshotGroup g)
        {
            return getPDFGroupStringRaw(g, true);
        }

        private string getPDFGroupStringRaw(PDFRenderingSnapshotGroup g, bool addControlFormatting)
        {
            return getPDFGroupStringRaw(g, addControlFormatting, false);
        }

        /// <summary>
        /// Builds a group's plain text. With LimitByCoordinates, only characters inside the
        /// extraction area are kept and the snapshot is left as it is. Otherwise each character is
        /// kept unless it is tag markup (width double.MinValue) or its absolute width is at or
        /// below the snapshot's minimum width per character while ExtractShadowLikeText is off.
        /// </summary>
        private string getPDFGroupStringRaw(PDFRenderingSnapshotGroup g, bool addControlFormatting, bool LimitByCoordinates)
        {
            if (g == null)
                return "";

            string str = "";
            double MinAllowedWidthPerSingleChar = g.Snapshot.GetMinAllowedWidthPerSingleChar();
            if (LimitByCoordinates)
            {
                // This path returns before control formatting is applied.
                str = LimitSnapshotByExtractionArea(ref g.Snapshot, false);
            }
            else
            {
                for (int i = 0; i < g.Snapshot.ContentLength; i++)
                {
                    if (g.Snapshot.stringwidths[i] != double.MinValue)
                    {
                        if (ExtractShadowLikeText || (!ExtractShadowLikeText && Math.Abs(g.Snapshot.stringwidths[i]) > MinAllowedWidthPerSingleChar))
                        {
                            str += g.Snapshot.ContentAsStringBuilder[i].ToString();
                            continue;
                        }
                    }
                    // Of the markup, only "<BR />" is kept, as a CRLF; the index then jumps past
                    // the tag. A tag is matched only when all five following characters exist.
                    if (i + 5 < g.Snapshot.ContentLength && g.Snapshot.ContentAsStringBuilder[i] == '<' && g.Snapshot.ContentAsStringBuilder[i + 1] == 'B' && g.Snapshot.ContentAsStringBuilder[i + 2] == 'R' && g.Snapshot.ContentAsStringBuilder[i + 3] == ' ' && g.Snapshot.ContentAsStringBuilder[i + 4] == '/' && g.Snapshot.ContentAsStringBuilder[i + 5] == '>')
                    {
                        i = i + 5;
                        str += "\r\n";
                    }
                }
                // A control snapshot's collected text is turned into its value text only when
                // addControlFormatting is set.
                if (addControlFormatting && g.Snapshot.IsControlSourceType)
                    str = g.Snapshot.GetControlValueAsText(str);
            }
            return str;
        }

        private string LimitSnapshotByExtractionArea(ref PDFRenderingSnapshot current, bool updateSnapshotToo)
        {
            int contentOffsetStart = -1;
            bool WasProcessed = false;
            // The start offset and processed flag are discarded; only the filtered text is
            // returned.
            return LimitSnapshotByExtractionArea(ref current, updateSnapshotToo, out contentOffsetStart, out WasProcessed);
        }

        /// <summary>
        /// Walks the characters with a pen that advances by the character spacing plus each
        /// absolute width. Each character's box runs from the pen position before to the one after,
        /// and vertically from the start y to endptrY. The box must intersect the area or lie
        /// inside it, depending on extractionAreaUsageMode; any other mode rejects every character.
        /// Controls with no kept character are tested with their whole start-to-end box.
        /// </summary>
        private string LimitSnapshotByExtractionArea(ref PDFRenderingSnapshot current, bool updateSnapshotToo, out int contentOffsetStart, out bool WasProcessed)
        {
            //translate coordinates into .NET reverse coordinates
            //filter by coordinates
            double MinAllowedWidthPerSingleChar = current.GetMinAllowedWidthPerSingleChar();
            PDFMatrix startptr = current.Start.newCopy();
            contentOffsetStart = -1;
            WasProcessed = false;
            //removeFirstSpaceCharacter
            double SpaceWidthPixelsToRemove = 0;

            // The box's far y edge comes from the start matrix translation after adjustXY corrects
            // it for AutoRotateAngle.
            double curstrwidth = current.Start[2, 0];
            double endptrY = current.Start[2, 1];

            // auto rotate + locations calc
            adjustXY(AutoRotateAngle, current, ref curstrwidth, ref endptrY);

            StringBuilder str = new StringBuilder();
            ArrayList strwidths = new ArrayList();
            RectangleF EA = RectangleF.FromLTRB((float)this.extractionx0, (float)this.extractiony0, (float)this.extractionx1, (float)this.extractiony1);
            for (int i = 0; i < (current.stringwidths.Count); i++)
            {
                bool Intersects = false;
                double startptrX = startptr.X;
                double startptrY = startptr.Y;
                startptr = startptr.updateMatrix(current.getTc + Math.Abs(current.stringwidths[i]));
                double endptrX = startptr.X;

                RectangleF TheSnapshotCharacter = RectangleF.FromLTRB((float)startptrX, (float)(startptrY), (float)endptrX, (float)(endptrY));

                if (this.extractionAreaUsageMode == ExtractionAreaUsageMode.ProcessObjectsCrossingOrOverlappingAreaOnly)
                    Intersects = TheSnapshotCharacter.IntersectsWith(EA);
                else if (this.extractionAreaUsageMode == ExtractionAreaUsageMode.ProcessObjectsCompletelyInsideAreaOnly)
                    Intersects = EA.Contains(TheSnapshotCharacter);

                if (Intersects)
                {
                    if (ExtractShadowLikeText || (!ExtractShadowLikeText && Math.Abs(current.stringwidths[i]) > MinAllowedWidthPerSingleChar))
                    {
                        // contentOffsetStart is the index of the first kept character; it stays -1
                        // when nothing is kept.
                        if (contentOffsetStart == -1) contentOffsetStart = i;
                        str.Append(current.ContentAsStringBuilder[i]);
                        strwidths.Add(current.stringwidths[i]);
                        WasProcessed = true;
                    }
                }
                else
                {
                    double temp = current.getTc + current.stringwidths[i];
                    // Only characters before the first kept one add to the leading shift, so a
                    // start like "  ab" with the spaces outside the area moves the snapshot's
                    // start past those spaces.
                    if (strwidths.Count == 0) //only leading - could be removed
                    {
                        SpaceWidthPixelsToRemove += temp;
                    }
                }
            }
            //Workaround
            if (!WasProcessed && current.IsControlSourceType)
            {
                RectangleF TheSnapshotCharacter = RectangleF.FromLTRB((float)(current.Start.X), (float)(current.Start.Y), (float)(current.End.X), (float)(current.End.Y));
                if (this.extractionAreaUsageMode == ExtractionAreaUsageMode.ProcessObjectsCrossingOrOverlappingAreaOnly)
                    WasProcessed = TheSnapshotCharacter.IntersectsWith(EA);
                else if (this.extractionAreaUsageMode == ExtractionAreaUsageMode.ProcessObjectsCompletelyInsideAreaOnly)
                    WasProcessed = EA.Contains(TheSnapshotCharacter);
            }

            if (WasProcessed & updateSnapshotToo)
            {
                // Updating advances the start past the removed leading characters and replaces the
                // content and widths with the kept ones, keeping them index-aligned.
                current.Start = current.Start.updateMatrix(SpaceWidthPixelsToRemove);
                current.Content = str.ToString();
                current.stringwidths.Clear();
                foreach (double item in strwidths)
                    current.stringwidths.Add(item);
                strwidths.Clear();
                strwidths = null;
            }
            return str.ToString();

        }



        internal string getCellHTMLString(int row, int col, int NumberOfPDFGroupsAlreadyScanned)
        {
            // Returns the group's content as stored, including any HTML tags and inserted spaces
            // added during grouping, or null when no group matches.
            PDFRenderingSnapshotGroup group = GetPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
            return getPDFGroupAsHTMLString(group);
        }

        /// <summary>
        /// Gets a HTML string for a table cell.
        /// </summary>
        /// <param name="g">The group.</param>
        /// <returns>Returns a PDF group as HTML string.</returns>
        public string getPDFGroupAsHTMLString(PDFRenderingSnapshotGroup g)
        {
            if (g == null)
                return null;

            string str = "";
            str = g.Snapshot.Content;
            return str;
        }

        /// <summary>
        /// Gets a maximum width from a text block of sentences.
        /// </summary>
        /// <param name="g">The group.</param>
        /// <returns>Returns maximum width from a text block of sentences.</returns>
        /// <remarks>
        ///   <para>
        ///     There can be some sentences written in a cell and
        ///     they can contain differend amount of words.
        ///     Such a way this sentences can have
        ///     different widths. Maximum width in such a case is a 
        ///     rigth border coordinate of the longest sentence
        ///     in the text block.
        ///   </para>
        /// </remarks>
        public double getPDFGroupMultilineMaxWidth(PDFRenderingSnapshotGroup g)
        {
            // Returns 0 for a null group; otherwise it follows NextGroupIndexInParagraph directly
            // in groupedpageobjects and keeps the widest RenderingCell.
            double maxWidth = 0;
            if (g == null)
                return maxWidth;

            maxWidth = g.RenderingCell.Width;

            while (g.NextGroupIndexInParagraph > -1)
            {
                g = (PDFRenderingSnapshotGroup)groupedpageobjects[g.NextGroupIndexInParagraph];
                if (g.RenderingCell.Width > maxWidth)
                {
                    maxWidth = g.RenderingCell.Width;
                }
            }
            return maxWidth;
        }

        private PDFRenderingSnapshotGroup getPDFRenderingSnapshotGroupByIndex(int ObjectIndex)
        {
            PDFRenderingSnapshotGroup result = null;
            // The index refers to the list returned by GetGroupedPageObjects; indices past the end
            // and image groups both give null.
            var b = GetGroupedPageObjects(ExtractTcSpace);
            result = (ObjectIndex < b.Count) ? (PDFRenderingSnapshotGroup)b[ObjectIndex] : null;
            if ((result == null) || result.Snapshot.IsImage)
                return null;
            else return result;
        }

        protected PointD[] CalculateImageBoundaries(PDFRenderingSnapshot current)
        {

            //transform coordinates from PDF to HTML
            // reverse y coordinate & shift
            PDFMatrix start = current.Start.newCopy();

            // The start matrix is moved by Shiftx and Shifty, and the unit square's corners are
            // mapped through it to get the image's four corners.
            start[2, 0] += Shiftx;
            start[2, 1] += Shifty;
            PointD[] points = new PointD[4] { new PointD(0, 1), new PointD(1, 1), new PointD(1, 0), new PointD(0, 0) };

            points[0] = start.CoordinateTransformation(points[0]);
            points[1] = start.CoordinateTransformation(points[1]);
            points[2] = start.CoordinateTransformation(points[2]);
            points[3] = start.CoordinateTransformation(points[3]);

            // reversing coordinates
            double additionalX = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingy0
              + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingx0;
            double additionalY = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingy0
             + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingx0;

            for (int i = 0; i < 4; i++)
            {
                points[i].X -= additionalY;
                points[i].Y = Height + additionalX - points[i].Y;
            }

            return points;
        }

        protected PointD[] CalculateSnapshotControlBoundaries(PDFRenderingSnapshot current)
        {
            //transform coordinates from PDF to HTML
            // reverse y coordinate & shift
            PDFMatrix start = current.Start.newCopy();
            PDFMatrix end = current.End.newCopy();

            // The corners come straight from the start and end points, ordered like the image
            // corners; no Shiftx or Shifty is applied here.
            PointD[] points = new PointD[4] { new PointD(start.X, end.Y), new PointD(start.X, start.Y), new PointD(end.X, start.Y), new PointD(end.X, end.Y) };

            // reversing coordinates
            double additionalX = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingy0
              + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingx0;
            double additionalY = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingy0
             + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * this.boundingx0;

            for (int i = 0; i < 4; i++)
            {
                points[i].X -= additionalY;
                // The same flip and rotation-weighted offsets as for images put control corners in
                // the same output space.
                points[i].Y = Height + additionalX - points[i].Y;
            }

            return points;
        }
    }
}
