/*
 * Builds table structure for a converted PDF page and prepares page text for search. It derives
 * column left borders from content cells, merges each row's column boxes with vertical divider
 * rectangles, and merges or trims rows of TableArray. Column derivation uses each cell's Tag as a
 * shared processed flag across header marking, scanning and rescans. Row merging links groups
 * through NextGroupIndexInParagraph chains in groupedpageobjects and sets merged cells to -1. Row
 * and column counts come from walking GetGroupedPageObjects in order, and FindRowsOnPage depends
 * on that same order to turn a row and column into a flat group index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PDFCore.Rendering;
using PDFCore.Utils;

namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    {
        /// <summary>
        /// Returns one left X per column. It starts from the row with the most columns, or, when
        /// the index is negative, from the first cell of the width-sorted list alone. Each
        /// reference cell's Left and Right are widened toward cells of other rows that overlap it
        /// enough by width, and each absorbed cell gets Tag true. With findExtraColumns set, the
        /// first still-untagged cell becomes a new reference column and every column is scanned
        /// again. The Tag, Left and Right of cells in the passed rows are changed in place.
        /// </summary>
        private double[] TableFindColumnsBordersFromContentGroupsCells(List<List<CellDimensions>> pdfObjectsAsRows_Copy,
                                                                       bool findExtraColumns, int indexOfRowWithMaxColumns)
        {
            List<double> retvalue = new List<double>();

            // number of cells already marked as processed
            int numberOfPDFGroupObjectsAlreadyProcessed = 0;

            // set and apply row scan direction
            TableHeaderRowScanDirection rowScanDirection = TableHeaderRowScanDirection.FromTopToBottom;
            // Header alignment happens only when it is requested and a reference row exists. The
            // half test picks the scan direction. With 10 rows, index 3 is below 5, so the scan
            // runs down and rows 0..3 are tagged. With index 7 the scan runs up and rows 7..9 are
            // tagged.
            if (AutoAlignColumnsToHeader && indexOfRowWithMaxColumns >= 0)
            {
                if (indexOfRowWithMaxColumns < (pdfObjectsAsRows_Copy.Count / 2)) // row with max columns found in top half of the table: scan down to the bottom
                {
                    rowScanDirection = TableHeaderRowScanDirection.FromMaxColumnsRowFoundDownToBottom;

                    // Tagging the reference row and the rows on its far side makes the column scan
                    // skip them. Adding their counts keeps the processed counter comparable with
                    // the total cell count used to stop the rescans.
                    for (int c = indexOfRowWithMaxColumns; c >= 0; c--) // mark header and rows above it as processed
                    {
                        List<CellDimensions> row = pdfObjectsAsRows_Copy[c];
                        foreach (CellDimensions rowColumn in row)
                            rowColumn.Tag = true;

                        // The counter must include every tagged cell, or the all-processed exit
                        // test further down would never be met.
                        numberOfPDFGroupObjectsAlreadyProcessed += row.Count;
                    }
                }
                else // row with max columns found in bottom half of the table: scan up to the top
                {
                    rowScanDirection = TableHeaderRowScanDirection.FromMaxColumnsRowFoundUpToTop;

                    for (int c = indexOfRowWithMaxColumns; c < pdfObjectsAsRows_Copy.Count; c++) // mark header and rows below it as processed
                    {
                        List<CellDimensions> row = pdfObjectsAsRows_Copy[c];
                        foreach (CellDimensions rowColumn in row)
                            rowColumn.Tag = true;

                        numberOfPDFGroupObjectsAlreadyProcessed += row.Count;
                    }
                }
            }

            // get list of all cells loaded from pdf data and sort by width
            List<CellDimensions> allContentCellForColumnsBuilding = new List<CellDimensions>();
            // The flattened list holds the same cell objects as the rows, so Tag changes made
            // while scanning rows are visible when searching it for untagged cells.
            foreach (List<CellDimensions> rowCells in pdfObjectsAsRows_Copy)
            {
                foreach (CellDimensions cell in rowCells)
                    allContentCellForColumnsBuilding.Add(cell);
            }
            // The list is ordered by CellDimensionsWidthComparer, and that order decides which
            // untagged cell seeds the next extra column.
            allContentCellForColumnsBuilding.Sort(new CellDimensionsWidthComparer());
            int allContentCellsCount = allContentCellForColumnsBuilding.Count;

            // assert that contentGroupsCellsMaxColumns is a row with the most columns
            List<CellDimensions> contentGroupsCellsMaxColumns = null;
            // Without a reference row, the first cell in width order seeds a one-column reference,
            // and extra-column mode is forced on so the remaining cells become further columns.
            // This path indexes element 0, so at least one cell must be present.
            if (indexOfRowWithMaxColumns < 0)
            {
                contentGroupsCellsMaxColumns = new List<CellDimensions>();
                CellDimensions newOne = allContentCellForColumnsBuilding[0];
                newOne.Tag = true;
                contentGroupsCellsMaxColumns.Add(newOne);
                numberOfPDFGroupObjectsAlreadyProcessed++;
                findExtraColumns = true;
            }
            else
            {
                contentGroupsCellsMaxColumns = pdfObjectsAsRows_Copy[indexOfRowWithMaxColumns];
            }

            // loop that rescans until all cells are processed
            int tableFindColumnsBordersFromContentGroupsCellsRescansCount = 0;
            // Every pass starts at reference column 0, including rescans after a new seed is
            // appended, so earlier columns are checked again against cells that are still
            // untagged.
            int maxColumnsArrayFirstUnprocessedIndex = 0;
            // The counter only bounds the loop. The real exits are the breaks taken when extra
            // columns are off, when every cell is processed, or when no untagged cell is left.
            for (; tableFindColumnsBordersFromContentGroupsCellsRescansCount < 999999999; tableFindColumnsBordersFromContentGroupsCellsRescansCount++)
            {
                // find columns from header
                int numberOfColumnsInMaxColumnsRow = contentGroupsCellsMaxColumns.Count;
                // Reference column i writes its Left into slot i of the result. It appends the
                // first time and overwrites on rescans, so after the last pass the result has one
                // entry per reference cell.
                for (int sourceMaxColIndex = maxColumnsArrayFirstUnprocessedIndex; sourceMaxColIndex < numberOfColumnsInMaxColumnsRow; sourceMaxColIndex++)
                {
                    CellDimensions maxColumnsArrayCell = contentGroupsCellsMaxColumns[sourceMaxColIndex];
                    // Without extra-column mode, reference cells are stretched to tile the width.
                    // Example with Lefts 50, 120 and 300: the first Left becomes 0, the second
                    // Right becomes 299, and the third Right becomes MaxValue. The first cell's
                    // Right is left as it is.
                    if (!findExtraColumns)
                    {
                        if (sourceMaxColIndex == 0)
                        {
                            maxColumnsArrayCell.Left = 0; // to allow first column in the tables with all cells having space before values
                        }
                        else if (sourceMaxColIndex < numberOfColumnsInMaxColumnsRow - 1)
                        {
                            CellDimensions nextCell = contentGroupsCellsMaxColumns[sourceMaxColIndex + 1];
                            maxColumnsArrayCell.Right = nextCell.Left - 1;
                        }
                        else
                        {
                            maxColumnsArrayCell.Right = double.MaxValue; // to allow last column to extend to the right
                        }
                    }

                    // find columns at lower levels
                    int newCellsLoopsBeginEnd = 0;
                    // The default range covers every row from top to bottom. The branches below
                    // narrow it to start at the reference row, or make it walk backward.
                    int newCellsLoopsEnd = pdfObjectsAsRows_Copy.Count;
                    int loopInc = 1;
                    if (rowScanDirection == TableHeaderRowScanDirection.FromBottomToTop)
                    {
                        // try to find x coordinates of left and right borders of all our elements
                        newCellsLoopsBeginEnd = pdfObjectsAsRows_Copy.Count - 1; // from bottom to top
                        newCellsLoopsEnd = 0;
                        loopInc = 1;
                    }
                    else if (rowScanDirection == TableHeaderRowScanDirection.FromMaxColumnsRowFoundDownToBottom)
                    {
                        // from row with max columns to the bottom
                        newCellsLoopsBeginEnd = indexOfRowWithMaxColumns;
                        loopInc = 1;
                    }
                    else if (rowScanDirection == TableHeaderRowScanDirection.FromMaxColumnsRowFoundUpToTop)
                    {
                        // from row with max columns to the top
                        newCellsLoopsBeginEnd = indexOfRowWithMaxColumns;
                        // Upward scan runs down to row 0 inclusive.
                        loopInc = -1;
                        // An end of -1 with a step of -1 makes the != loop visit row 0 last and
                        // then stop.
                        newCellsLoopsEnd = -1;
                    }

                    for (int newLoopCellGroupsRowIndex = newCellsLoopsBeginEnd;
                        newLoopCellGroupsRowIndex != newCellsLoopsEnd; newLoopCellGroupsRowIndex += loopInc)
                    {
                        // The reference row is skipped by its index. Cells tagged elsewhere are
                        // skipped one by one inside the loop.
                        if (indexOfRowWithMaxColumns < 0 || indexOfRowWithMaxColumns != newLoopCellGroupsRowIndex)
                        {
                            // find columns from cells just under
                            List<CellDimensions> subRowCells = pdfObjectsAsRows_Copy[newLoopCellGroupsRowIndex];
                            for (int newLoopCellGroupsIndex = 0; newLoopCellGroupsIndex < subRowCells.Count; newLoopCellGroupsIndex++)
                            {
                                CellDimensions cell = subRowCells[newLoopCellGroupsIndex];
                                // skip columns from max columns row (or they will be scanned again)
                                if (cell.Tag != null && (bool)cell.Tag) continue;

                                // search with intersection
                                double xMaxableCellIntersectsWithThoroughfeeCellMinWidthPartOf = PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByWidth(cell, maxColumnsArrayCell);
                                double xThoroughfeeCellIntersectsWithMaxableCellMinWidthPartOf = PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByWidth(maxColumnsArrayCell, cell);
                                // The test is symmetric. A narrow cell lying inside a wide column
                                // matches, and so does a wide cell that covers a narrow column.
                                if (xMaxableCellIntersectsWithThoroughfeeCellMinWidthPartOf > TableXMinIntersectionRequiredInPercents || xThoroughfeeCellIntersectsWithMaxableCellMinWidthPartOf > TableXMinIntersectionRequiredInPercents)
                                { // bingo!
                                    // Borders only move outward, and only halfway toward the cell.
                                    // Example: a column Left of 100 and a cell Left of 80, beyond
                                    // tolerance, give a new Left of 90. The tolerance is
                                    // XCoordinateComparisionTolerance scaled by 0.01.
                                    if (PDFUtils.CompareWithTolerance(cell.Left, maxColumnsArrayCell.Left, XCoordinateComparisionTolerance * 0.01) == ComparisionWithToleranceResult.X1LesserThanX2)
                                    {
                                        maxColumnsArrayCell.Left = (maxColumnsArrayCell.Left + cell.Left) / 2;
                                    }
                                    if (PDFUtils.CompareWithTolerance(cell.Right, maxColumnsArrayCell.Right, XCoordinateComparisionTolerance * 0.01) == ComparisionWithToleranceResult.X1GreaterThanX2)
                                    {
                                        maxColumnsArrayCell.Right = (maxColumnsArrayCell.Right + cell.Right) / 2;
                                    }

                                    // Tagging stops this cell from also matching a later column in
                                    // this pass or in any rescan.
                                    cell.Tag = true; // processed, dont process in next classification
                                    numberOfPDFGroupObjectsAlreadyProcessed++;
                                }
                            }
                        }
                    }

                    // well, now we have column
                    if (sourceMaxColIndex < retvalue.Count) retvalue[sourceMaxColIndex] = maxColumnsArrayCell.Left;
                    else retvalue.Add(maxColumnsArrayCell.Left);
                } // end of for new columns

                // quit if no more extra columns to find
                if (!findExtraColumns || numberOfPDFGroupObjectsAlreadyProcessed >= allContentCellsCount) break;

                // get reference to first unprocessed cell
                CellDimensions firstUnprocessedCell = null;
                // The first untagged cell in width order is taken as the seed for the next column.
                foreach (CellDimensions cell in allContentCellForColumnsBuilding)
                {
                    if (cell.Tag != null && true.Equals(cell.Tag)) continue;
                    firstUnprocessedCell = cell;
                    break;
                }
                // well quit if no more unprocessed cells
                if (firstUnprocessedCell == null) break;

                // next rescan is needed for unprocessed cells, and that's from the start of newly found maxColumnsArray (we're adding new cell to it)
                maxColumnsArrayFirstUnprocessedIndex = 0;

                // add the first unprocessed cell to max row columns and repeat the cycle (rescan unrpocessed cells in context of newly found max row columns)
                firstUnprocessedCell.Tag = true;
                // The seed is tagged and counted before it is appended, so when the rows are
                // scanned again it is skipped like any other processed cell.
                numberOfPDFGroupObjectsAlreadyProcessed++;
                contentGroupsCellsMaxColumns.Add(firstUnprocessedCell);
            }

            // The values follow the reference-row order, then the seeds in the order they were
            // found. They are not sorted by X here.
            return retvalue.ToArray();
        }

        /// <summary>
        /// Counts distinct Left positions in a row. A cell counts when its Left differs, beyond
        /// tolerance, from the last counted Left, which starts at 0. Example: Lefts 10, 10 and 50
        /// give 2, and a cell at Left 0 is not counted. Only neighbours are compared, so the count
        /// is meaningful for rows ordered by Left.
        /// </summary>
        private int TableCalculatedNonDoubledRectsInRow(List<CellDimensions> row)
        {
            int retvalue = 0;

            double lastX = 0;
            for (int c = 0; c < row.Count; c++)
            {
                CellDimensions r = row[c];
                double rLeft = r.Left;

                if (PDFUtils.CompareWithTolerance(rLeft, lastX, XCoordinateComparisionTolerance * 0.01) != ComparisionWithToleranceResult.X1EqualsX2)
                {
                    retvalue++;
                    lastX = rLeft;
                }
            }

            return retvalue;
        }

        /// <summary>
        /// Combines a row's content columns with the vertical separator rectangles. The input is
        /// returned unchanged in ContentGroups mode, when there are no separators or no columns, or
        /// when no candidate survives. Borders and BorderedTables modes return only the
        /// divider-based columns. Otherwise both sets are merged into new cloned columns.
        /// </summary>
        private List<CellDimensions> AddColumnsFromVerticalVectorDividers(List<CellDimensions> rowColumns, CellDimensions pageContentBoundingRect)
        {
            if (this.ColumnDetectionMode == ColumnDetectionMode.ContentGroups)
            {
                // do not evaluate column from vertical vector dividers in ContentGroups mode
                return rowColumns;
            }

            if (tableSeparatorVerticalRectangles != null && tableSeparatorVerticalRectangles.Count > 0 && rowColumns.Count > 0)
            {
                CellDimensions rowColumnsBoundingRect = PDFUtils.GetBoundingRectFromRow(rowColumns);
                // The matching band spans horizontally from boundingx0 for Width, and vertically
                // over the row's bounding extent. A divider counts only if it overlaps this band
                // and covers enough of its height.
                CellDimensions dividersMatchingRect = new CellDimensions(boundingx0, rowColumnsBoundingRect.Top, boundingx0 + Width, rowColumnsBoundingRect.Bottom);

                // to exclude glitches
                double minValidCellWidth = CalculateMinVectorCellWidth();

                List<CellDimensions> candidates = new List<CellDimensions>();
                // Each qualifying divider closes the span from the previous divider's Left,
                // starting at the band's Left. Spans narrower than the minimum are dropped.
                // Example: a band Left of 0 and dividers at 100 and 250 give 0-100 and 100-250.
                // Min and Max keep Left no greater than Right even when dividers arrive out of X
                // order.
                double lastRight = dividersMatchingRect.Left;
                foreach (CellDimensions r in tableSeparatorVerticalRectangles)
                {
                    if (dividersMatchingRect.IntersectsWith(r)
                        && (PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByHeight(dividersMatchingRect, r) > 60))
                    {
                        CellDimensions newRect = new CellDimensions(Math.Min(lastRight, r.Left), dividersMatchingRect.Top, Math.Max(lastRight, r.Left), dividersMatchingRect.Bottom);
                        lastRight = r.Left;

                        if (newRect.Width >= minValidCellWidth)
                            candidates.Add(newRect);
                    }
                }

                // add last obligatory
                if (candidates.Count > 0 && lastRight < dividersMatchingRect.Right)
                {
                    // The span from the last divider to the band's right edge closes the row. It
                    // is kept only if it is strictly wider than the minimum.
                    CellDimensions newRect = new CellDimensions(lastRight, dividersMatchingRect.Top, dividersMatchingRect.Right, dividersMatchingRect.Bottom);

                    if (newRect.Width > minValidCellWidth)
                        candidates.Add(newRect);
                }

                // extend right sides to their intersections
                candidates.Sort();
                // After the sort, each Right is snapped to the next candidate's Left so the
                // candidates tile without overlap. Max stops a Right from falling below its own
                // Left.
                for (int i = 0; i < candidates.Count - 1; i++)
                {
                    candidates[i].Right = Math.Max(candidates[i].Left, candidates[i + 1].Left);
                }
                // remove duplicates
                for (int i = 0; i < candidates.Count - 1; )
                {
                    // Narrow candidates and ones equal to their successor are removed in place.
                    // The index advances only when nothing is removed, so runs of repeats
                    // collapse.
                    if (candidates[i].Width < minValidCellWidth || candidates[i].Equals(candidates[i + 1]))
                    {
                        candidates.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // do not take into account first and last column closer to content x boundaries
                if (candidates.Count > 0)
                {
                    // The first column's effective right edge is the next column's Left when one
                    // exists. If that edge does not lie clearly right of the content's left edge,
                    // using the percent-based tolerance, the column is in the margin and is
                    // dropped.
                    double firstCellRightX = candidates[0].Right;
                    if (candidates.Count > 1) firstCellRightX = candidates[1].Left;

                    if (ComparisionWithToleranceResult.X1GreaterThanX2 != PDFUtils.CompareWithToleranceInPercents(firstCellRightX, pageContentBoundingRect.Left, XCoordinateComparisionTolerance))
                    {
                        candidates[0] = null;
                        candidates.RemoveAt(0);
                        // When the new first column starts left of the content but reaches past
                        // it, its Left is moved right to the content's left edge.
                        if (candidates.Count > 0 && candidates[0].Left < pageContentBoundingRect.Left
                            && (candidates.Count == 1 || candidates[1].Right > pageContentBoundingRect.Left))
                        {
                            if (pageContentBoundingRect.Left < candidates[0].Right)
                                candidates[0].Left = pageContentBoundingRect.Left;
                        }
                    }
                    else if (candidates[0].Left < pageContentBoundingRect.Left)
                    {
                        if (candidates.Count == 1 || candidates[1].Right > pageContentBoundingRect.Left)
                        {
                            if (candidates[0].Right > pageContentBoundingRect.Left)
                                candidates[0].Left = pageContentBoundingRect.Left;
                        }
                    }

                    // Clipping can leave the first column too narrow, so it is dropped.
                    if (candidates.Count > 0 && candidates[0].Width < minValidCellWidth)
                    {
                        candidates[0] = null;
                        candidates.RemoveAt(0);
                    }

                    if (candidates.Count > 0)
                    {
                        CellDimensions lastCell = candidates[candidates.Count - 1];
                        double lastRectLeft = lastCell.Left;
                        // If the last column does not start clearly left of the row content's
                        // right edge, it lies beyond the content and is removed. Its Right is
                        // handed to the new last column so coverage to the right is kept.
                        if (ComparisionWithToleranceResult.X1LesserThanX2 != PDFUtils.CompareWithToleranceInPercents(lastRectLeft, rowColumnsBoundingRect.Right, XCoordinateComparisionTolerance))
                        {
                            double thatRightX = lastCell.Right;
                            candidates.RemoveAt(candidates.Count - 1);
                            if (candidates.Count > 0)
                            {
                                candidates[candidates.Count - 1].Right = thatRightX;
                            }
                        }
                    }
                }

                // enlarge rect widths to make them look more attractive :)
                for (int i = 0; i < candidates.Count - 1; i++)
                {
                    // Gaps wider than 1.1 are closed to within one unit. Example: a Right of 100
                    // with a next Left of 110 becomes 109.
                    if (candidates[i + 1].Left - 1.1 > candidates[i].Right)
                        candidates[i].Right = candidates[i + 1].Left - 1;
                }

                // check to ignore the usage of them
                if (candidates.Count == 0) return rowColumns;

                // In these modes the divider geometry alone defines the cells, and the content
                // columns are ignored.
                if (this.ColumnDetectionMode == ColumnDetectionMode.Borders || this.ColumnDetectionMode == ColumnDetectionMode.BorderedTables)
                {
                    // use only them as cells
                    return candidates;
                }

                // ..ok, now find all coincidences
                foreach (CellDimensions prect in candidates) prect.Tag = false;
                // Tag is reused here as a processed flag for both sets. Setting every Tag to false
                // also makes the (bool) casts below valid.
                foreach (CellDimensions rect in rowColumns) rect.Tag = false;

                // extend parameters of rowColumns to prect in the closest manner
                List<CellDimensions> newColumns = new List<CellDimensions>();

                // Each divider column is matched against the first unprocessed content column it
                // overlaps, and at most one outcome is taken for each divider. The three outcomes
                // are: the divider and the content column are inflated together; the content
                // column is split at the divider; or the divider is cut where the content column
                // starts.
                foreach (CellDimensions prect in candidates)
                {
                    if ((bool)prect.Tag) continue; // we already processed it
                    for (int rectIndex = 0; rectIndex < rowColumns.Count; rectIndex++)
                    {
                        CellDimensions rect = rowColumns[rectIndex];
                        if ((bool)rect.Tag) continue; // we already processed it

                        CellDimensions nextRect = rectIndex < rowColumns.Count - 1 ? rowColumns[rectIndex + 1] : null;

                        // Any positive width overlap counts here. The threshold used in the column
                        // search above does not apply.
                        double howMuchItIntersects = PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByWidth(prect, rect);
                        if (howMuchItIntersects > 0)
                        {
                            // we have an intersection
                            if (PDFUtils.CompareWithTolerance(prect.Left, rect.Left, XCoordinateComparisionTolerance * 0.01) != ComparisionWithToleranceResult.X1GreaterThanX2)
                            {
                                // PRect left is less or equals than rect left : check it
                                if (nextRect == null || nextRect.Left > prect.Left)
                                {
                                    // This branch is taken when the divider starts at or left of
                                    // the content column, within tolerance, and the next content
                                    // column starts after the divider. The inflated rect is
                                    // clipped so it does not run past the next column's Left. When
                                    // the inner test fails, control falls through to the split
                                    // test below.
                                    CellDimensions newLargest = prect.InflateToLargest(rect);
                                    prect.Tag = true;
                                    rect.Tag = true;

                                    if (nextRect != null && nextRect.Left < newLargest.Right)
                                        newLargest.Right = nextRect.Left;

                                    newColumns.Add(newLargest);
                                    break;
                                }
                            }
                            if (rect.Left < prect.Left)
                            {
                                // break current cell
                                CellDimensions newRect1 = rect.Clone();
                                // Example: content 50-150 with a divider starting at 100 gives a
                                // clone of 50-100 plus a clone of the divider. Both originals are
                                // marked processed.
                                newRect1.Right = prect.Left;
                                newColumns.Add(newRect1);
                                newColumns.Add(prect.Clone());
                                prect.Tag = true;
                                rect.Tag = true;
                                break;
                            }
                            else
                            {
                                if (rect.Right >= prect.Left)
                                {
                                    // maybe prect can be truncated at the right side
                                    CellDimensions newRect1 = prect.Clone();
                                    // Example: a divider 100-300 against content starting at 180
                                    // gives a divider clone of 100-180, kept only if it is wider
                                    // than the minimum. The content column stays unprocessed and
                                    // is added later as a clone.
                                    newRect1.Right = rect.Left;
                                    if (newRect1.Width > minValidCellWidth)
                                    {
                                        newColumns.Add(newRect1);
                                        prect.Tag = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // add missed in newcolumns
                foreach (CellDimensions prect in candidates)
                {
                    if ((bool)prect.Tag) continue; // we already processed
                    // Unmatched dividers and content columns are added as clones, so the returned
                    // list never shares objects with the inputs.
                    newColumns.Add(prect.Clone());
                }
                foreach (CellDimensions rect in rowColumns)
                {
                    if ((bool)rect.Tag) continue; // we already processed
                    newColumns.Add(rect.Clone());
                }

                // sort newColumns
                newColumns.Sort(new CellDimensionsXComparer());

                // remove duplicates
                newColumns = RemoveDuplicatesFromCellList(newColumns);

                // extend everything to the right
                for (int i = 0; i < newColumns.Count - 1; i++)
                {
                    // After sorting by X and collapsing duplicates, each column ends one unit
                    // before the next column starts. The last column keeps its own Right.
                    newColumns[i].Right = newColumns[i + 1].Left - 1;
                }

                // return them
                return newColumns;
            }
            return rowColumns;
        }

        /// <summary>
        /// Collapses neighbours in an X-sorted list in place and returns that same list. For equal
        /// cells the first is dropped. For nearly equal Lefts, the pair is replaced by the next
        /// cell inflated with the current one. The index advances only when nothing changes, so
        /// three or more close cells all merge.
        /// </summary>
        private List<CellDimensions> RemoveDuplicatesFromCellList(List<CellDimensions> arrayOfCells)
        {
            for (int i = 0; i < arrayOfCells.Count - 1; )
            {
                if (arrayOfCells[i].Equals(arrayOfCells[i + 1]))
                {
                    // simply remove them
                    arrayOfCells.RemoveAt(i);
                }
                else
                 if (arrayOfCells[i].NearlyEqualLeft(arrayOfCells[i + 1]))
                {
                    // cells left are nearly equal
                    CellDimensions thisCell = arrayOfCells[i];
                    CellDimensions nextCell = arrayOfCells[i + 1];
                    nextCell = nextCell.InflateToLargest(thisCell);
                    arrayOfCells[i + 1] = nextCell;
                    arrayOfCells.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return arrayOfCells;
        }

        /// <summary>
        /// Merges rows of TableArray according to LineGroupingMode. A merge moves a lower group
        /// into an empty upper cell, or chains the lower group onto the end of the upper cell's
        /// paragraph, and then sets the lower cell to -1. Rows left with no content are removed.
        /// Passes repeat until one pass changes nothing.
        /// </summary>
        private void TableArrayMergeRows()
        {
            if (TableArray.Count == 1) return; // nothing to merge for one row


            // Returns the column of a row's only content cell, or -1 if the row has none or more
            // than one. Example: GroupIndex values [-1, 7, -1] give 1, and [3, 7, -1] give -1.
            Func<List<TableCell>, int> IsSingleCellRow = delegate(List<TableCell> row)
            {
                int retValue = -1;
                for (int x = 0; x < row.Count; x++)
                {
                    TableCell tableCell = row[x];
                    if (tableCell.GroupIndex != -1)
                    {
                        if (retValue != -1) return -1; // we already found cell in this row, so this ain't no summary
                        retValue = x; // store index of the first column
                    }
                }
                return retValue;
            };

            if (LineGroupingMode == LineGroupingMode.GroupByRows)
            {
                // Mergeability flags are computed once per pass from the rows as they stand before
                // any merge in that pass. The flag counter advances for every pair, while row1
                // tracks the current upper row after removals.
                for (int b = 0; b < int.MaxValue; b++) // crawl for more new and better try to merge rows if they're orphaned
                {
                    var rowsCount = TableArray.Count;

                    int row1 = 0;
                    int row2 = 0;
                    var canMergeRows2 = new List<bool>();
                    for (var i = 0; i < rowsCount - 1; i++)
                    {
                        var x = CanMergeRows(i, i + 1);
                        canMergeRows2.Add(x);
                    }
                    // With fewer than two rows there is nothing to merge, so the method returns.
                    if (canMergeRows2.Count == 0) return; // we're at one row

                    bool oneMoreCrawl = false;

                    for (int i = 0; i < rowsCount - 1; i++)
                    {
                        int row2Index = row1 + 1;
                        bool canMergeRows = canMergeRows2[row2++];
                        bool rowWasRemoved = false;

                        if (canMergeRows)
                        {
                            List<TableCell> rowO = TableArray[row1];
                            List<TableCell> rowN = TableArray[row2Index];
                            bool alterThisRow = false;
                            for (int colIndex = 0; colIndex < rowO.Count; colIndex++)
                            {
                                int old_rowO_GroupIndex = rowO[colIndex].GroupIndex;
                                int new_rowO_GroupIndex = rowN[colIndex].GroupIndex;
                                // An empty upper cell simply takes the lower group. When both
                                // cells have content, the lower group is appended at the end of
                                // the upper cell's paragraph chain. Example: upper 4 with chain 4
                                // to 9 and lower 12 sets 9's next to 12.
                                if (old_rowO_GroupIndex == -1)
                                { // it is OK to use any snapshot object (probably orphan), broken enter is still already preserved in pdf
                                    if (new_rowO_GroupIndex != -1)
                                    {
                                        rowO[colIndex].GroupIndex = rowN[colIndex].GroupIndex;
                                        rowN[colIndex].GroupIndex = -1;
                                        alterThisRow = true;
                                        oneMoreCrawl = true;
                                    }
                                }
                                else
                                {
                                    if (new_rowO_GroupIndex != -1)
                                    {
                                        // make this cell part of paragraph traversable through NextGroupIndexInParagraph pointer!!
                                        PDFRenderingSnapshotGroup pdfGroup = (PDFRenderingSnapshotGroup)groupedpageobjects[old_rowO_GroupIndex];
                                        if (pdfGroup.NextGroupIndexInParagraph > -1)
                                            pdfGroup = GetPDFGroupLastInParagraph(pdfGroup);
                                        pdfGroup.NextGroupIndexInParagraph = new_rowO_GroupIndex;
                                        rowN[colIndex].GroupIndex = -1;
                                        alterThisRow = true;
                                    }
                                }
                            }
                            // The lower row is removed only when every one of its cells is -1.
                            // Decreasing rowsCount also shortens the loop, whose bound is read
                            // again on each iteration.
                            if (alterThisRow)
                            {
                                oneMoreCrawl = true;
                                TableArray[row1] = rowO;
                                TableArray[row2Index] = rowN;
                                rowWasRemoved = true;
                                foreach (TableCell tableCell in rowN) // if only one row is with non-(-1), then remove it
                                {
                                    if (tableCell.GroupIndex > -1)
                                    {
                                        rowWasRemoved = false;
                                        break;
                                    }
                                }
                                if (rowWasRemoved)
                                {
                                    TableArray.RemoveAt(row2Index);
                                    --rowsCount;
                                }
                            }
                        }
                        // When the lower row was removed, row1 stays where it is, so the same
                        // upper row is paired with the row that moved up, using the next
                        // precomputed flag.
                        if (!rowWasRemoved) row1++;
                    }
                    // Another pass runs only if this one changed something, so each pass sees the
                    // results of the previous one.
                    if (!oneMoreCrawl) break;
                }
            }
            else if (LineGroupingMode == LineGroupingMode.GroupByColumns)
            {
                for (int b = 0; b < int.MaxValue; b++) // crawl for more new and better try to merge rows if they're orphaned
                {
                    bool oneMOreCrawl = false;
                    // Columns are handled one at a time. Flags for both tests are recomputed at
                    // the start of each column, and no rows are removed until every column is
                    // done, so row indexes stay stable within a pass.
                    for (int cnt = tableHeaderColumns.Count, colIndex = 0; colIndex < cnt; colIndex++)
                    {
                        int rowsCount = TableArrayRowCount;
                        var canMergeColumns = new List<bool>();
                        var canMergeEntireRows = new List<bool>();
                        for (var i = 0; i < rowsCount - 1; i++)
                        {
                            bool x = CanMergeRowsInGivenColumns(i, i + 1, colIndex, colIndex, colIndex, colIndex);
                            canMergeColumns.Add(x);

                            x = CanMergeWholeRows(i, i + 1);
                            canMergeEntireRows.Add(x);
                        }

                        for (int row1 = 0; row1 < rowsCount - 1; row1++)
                        {
                            bool altThisOne = false;
                            List<TableCell> rowO = TableArray[row1];
                            List<TableCell> rowN = TableArray[row1 + 1];
                            int old_rowO_GroupIndex = rowO[colIndex].GroupIndex;
                            int new_rowO_GroupIndex = rowN[colIndex].GroupIndex;

                            // A pair with neither cell filled needs no work.
                            if (old_rowO_GroupIndex == -1 && new_rowO_GroupIndex == -1)
                            { // nothing
                                continue;
                            }

                            if (old_rowO_GroupIndex == -1)
                            { // fill-in missing cell if whole rows can be merged
                                // An empty upper cell is filled from below when the whole rows can
                                // merge. Otherwise the column-only test gets a chance.
                                bool x = canMergeEntireRows[row1];
                                if (x)
                                {
                                    rowO[colIndex].GroupIndex = rowN[colIndex].GroupIndex;
                                    rowN[colIndex].GroupIndex = -1;
                                    altThisOne = true;
                                }
                            }

                            if (!altThisOne)
                            {
                                // The column-only test either fills the empty upper cell or chains
                                // the lower group onto the upper paragraph, in the same way as
                                // GroupByRows.
                                if (canMergeColumns[row1])
                                {
                                    if (old_rowO_GroupIndex == -1)
                                    { // fill-in missing cell
                                        rowO[colIndex].GroupIndex = rowN[colIndex].GroupIndex;
                                        rowN[colIndex].GroupIndex = -1;
                                        altThisOne = true;
                                    }
                                    else
                                    {
                                        // make this cell part of paragraph traversable through NextGroupIndexInParagraph pointer!!
                                        PDFRenderingSnapshotGroup pdfGroup = (PDFRenderingSnapshotGroup)groupedpageobjects[old_rowO_GroupIndex];
                                        if (pdfGroup.NextGroupIndexInParagraph > -1)
                                            pdfGroup = GetPDFGroupLastInParagraph(pdfGroup);
                                        pdfGroup.NextGroupIndexInParagraph = new_rowO_GroupIndex;
                                        rowN[colIndex].GroupIndex = -1;
                                        altThisOne = true;
                                    }
                                }
                            }
                            if (altThisOne)
                            {
                                TableArray[row1] = rowO;
                                TableArray[row1 + 1] = rowN;
                                oneMOreCrawl = true;
                            }
                        }
                    }
                    if (oneMOreCrawl)
                    {
                        // Rows without content are removed from the bottom up, so removals do not
                        // shift rows that have not been checked yet.
                        int rowsCount = TableArrayRowCount;
                        for (int i = rowsCount - 1; i >= 0; i--)
                        {
                            List<TableCell> row = TableArray[i];
                            bool isEmpty = true;
                            foreach (TableCell tableCell in row)
                                if (tableCell.GroupIndex > -1)
                                {
                                    isEmpty = false;
                                    break;
                                }
                            if (isEmpty) TableArray.RemoveAt(i);
                        }
                    }
                    else break;
                }
            }
            else if (LineGroupingMode == LineGroupingMode.JoinOrphanedRows)
            {
                // Only lower rows with exactly one content cell are joined, and only when the
                // upper row has content in that same column.
                bool oneMoreCrawl;
                do
                {
                    var rowsCount = TableArray.Count;
                    int row1 = 0, row2 = 0;
                    var canMergeRows2 = new List<bool>();
                    for (var i = 0; i < rowsCount - 1; i++)
                    {
                        var x = CanMergeRows(i, i + 1);
                        canMergeRows2.Add(x);
                    }
                    if (canMergeRows2.Count == 0) return; // we're at one row

                    oneMoreCrawl = false;

                    for (int i = 0; i < rowsCount - 1; i++)
                    {
                        int row2Index = row1 + 1;
                        bool canMergeRows = canMergeRows2[row2++];
                        bool rowWasRemoved = false;

                        if (canMergeRows)
                        {
                            List<TableCell> rowO = TableArray[row1];
                            List<TableCell> rowN = TableArray[row2Index];
                            bool alterThisRow = false;

                            // After the chain step, the single content cell is set to -1, so a row
                            // that was joined is always empty and gets removed.
                            int rowIndexToExamine = IsSingleCellRow(rowN);

                            // join only consist of one cell what is orphan of empty broken row just before
                            if (rowIndexToExamine != -1 && rowO[rowIndexToExamine].GroupIndex != -1)
                            {
                                var row0Cell = rowO[rowIndexToExamine];
                                var row1Cell = rowN[rowIndexToExamine];

                                int old_rowO_GroupIndex = row0Cell.GroupIndex;
                                int new_rowO_GroupIndex = row1Cell.GroupIndex;
                                // make this cell part of paragraph traversable through NextGroupIndexInParagraph pointer!!
                                PDFRenderingSnapshotGroup pdfGroup = (PDFRenderingSnapshotGroup)groupedpageobjects[old_rowO_GroupIndex];
                                // Appends to the end of an existing chain, as the other modes do.
                                if (pdfGroup.NextGroupIndexInParagraph > -1)
                                    pdfGroup = GetPDFGroupLastInParagraph(pdfGroup);
                                // The lower group becomes the successor of the last group in the
                                // upper cell's paragraph chain.
                                pdfGroup.NextGroupIndexInParagraph = new_rowO_GroupIndex;
                                rowN[rowIndexToExamine].GroupIndex = -1;
                                alterThisRow = true;
                            }


                            if (alterThisRow)
                            {
                                oneMoreCrawl = true;
                                rowWasRemoved = true;

                                foreach (TableCell tableCell in rowN) // if only one row is with non-(-1), then remove it
                                {
                                    if (tableCell.GroupIndex > -1)
                                    {
                                        rowWasRemoved = false;
                                        break;
                                    }
                                }
                                if (rowWasRemoved)
                                {
                                    TableArray.RemoveAt(row2Index);
                                    --rowsCount;
                                }
                            }

                        }
                        // Not advancing after a removal pairs the same upper row with the next
                        // candidate row below it.
                        if (!rowWasRemoved) ++row1;
                    }
                } while (oneMoreCrawl);
            }
        }

        // make this cell group part of paragraph traversable through NextGroupIndexInParagraph pointer!!
        private PDFRenderingSnapshotGroup GetPDFGroupLastInParagraph(PDFRenderingSnapshotGroup g)
        {
            // Follows NextGroupIndexInParagraph until it is -1 and returns that last group. The
            // chain must end in -1 for the walk to stop.
            while (g.NextGroupIndexInParagraph > -1)
            {
                g = (PDFRenderingSnapshotGroup)groupedpageobjects[g.NextGroupIndexInParagraph];
            }
            return g;
        }

        /// <summary>
        /// Removes leading rows whose cells are all -1 and stops at the first row with content.
        /// Rows further down are never touched. Clearing before removal empties the list object
        /// itself, so any other reference to it also sees it empty.
        /// </summary>
        private void TableArrayTrim()
        {
            // trim top spare rows
            for (int i = 0; i < TableArray.Count; )
            {
                List<TableCell> row = TableArray[i];
                bool isEmpty = true;
                foreach (TableCell tableCell in row)
                {
                    if (tableCell.GroupIndex > -1)
                    {
                        isEmpty = false;
                        break;
                    }
                }
                if (!isEmpty) break;
                TableArray[i].Clear();
                TableArray.RemoveAt(i);
            }
        }

        /// <summary>
        /// Fills PageRowsPDFCoordinatesInfo with one ArrayList of CellDimensions per row. A running
        /// total of columns turns each row and column into a flat group index, because a row's
        /// groups are consecutive in the grouped object list. A missing dimension is replaced by a
        /// default CellDimensions so column positions stay aligned. Returns true when at least one
        /// row was added.
        /// </summary>
        private bool FindRowsOnPage()
        {
            int numRows = GetRowCount();

            // For an empty page GetRowCount returns -1. The loop then does nothing and the final
            // count check returns false.
            if (numRows == 0) return false;

            if (PageRowsPDFCoordinatesInfo == null) PageRowsPDFCoordinatesInfo = new ArrayList();
            else PageRowsPDFCoordinatesInfo.Clear();

            // this variable must be reset between ParseStepByStep calls
            int numOfPDFRenderingSnapshotGroupsAlreadyScanned = 0;

            // fill rows coordinates info
            for (int i = 0; i < numRows; ++i)
            {
                int numCols = GetCountOfColumnsWithContentInRow(i);

                ArrayList columnDimesionsInRow = new ArrayList();
                for (int j = 0; j < numCols; j++)
                {
                    CellDimensions foundDimensions = getRealDataPDFCellDimensions(i, j, numOfPDFRenderingSnapshotGroupsAlreadyScanned);
                    if (foundDimensions == null) foundDimensions = new CellDimensions(); //not found
                    columnDimesionsInRow.Add(foundDimensions);
                }
                PageRowsPDFCoordinatesInfo.Add(columnDimesionsInRow);
                // Adding this row's column count moves the offset to the first group of the next
                // row.
                numOfPDFRenderingSnapshotGroupsAlreadyScanned += numCols;
            }

            return PageRowsPDFCoordinatesInfo.Count > 0;
        }

        /// <summary>
        /// Counts rows by walking the groups in order. A new row starts at the first group and
        /// whenever a group is not in the same row as its predecessor. Example: groups A and B
        /// share a row and C does not; result becomes 0 at A, 1 at C, and the final increment gives
        /// 2. With no groups the result is -1.
        /// </summary>
        private int GetRowCount() {
            int result = -1;
            PDFRenderingSnapshotGroup p1 = null;
            PDFRenderingSnapshotGroup p2 = null;

            ArrayList pdfGroups = GetGroupedPageObjects(ExtractTcSpace);
            int numInRow = 0;
            for (int i = 0; i < pdfGroups.Count; i++) {
                p2 = (PDFRenderingSnapshotGroup)pdfGroups[i];

                if (IsAnotherRow(result, p2, p1))
                {
                    result++;
                    numInRow = 1;
                }
                else {
                    numInRow++;
                }
                p1 = p2;
            }
            if (numInRow > 0) result++;
            return result;
        }

        /// <summary>
        /// Counts the groups in the given row using the same splitting rule as GetRowCount. The
        /// walk stops once it is two rows past the target. With the A, B, C example, row 0 gives 2
        /// and row 1 gives 1.
        /// </summary>
        private int GetCountOfColumnsWithContentInRow(int row) {
            int curRow = -1;
            int result = 0;
            PDFRenderingSnapshotGroup p1 = null;
            PDFRenderingSnapshotGroup p2 = null;

            foreach (PDFRenderingSnapshotGroup p in GetGroupedPageObjects(ExtractTcSpace)) {
                p2 = p;

                // escape inner endless loop
                if (curRow > row + 1) break;

                if (IsAnotherRow(curRow, p2, p1)) {
                    curRow++;
                    if (row == curRow)
                        result++;
                } else if (row == curRow) {
                    result++;
                }

                p1 = p2;
            }

            return result;
        }

        /// <summary>
        /// A null predecessor means the first group, which always starts a row. Otherwise
        /// Snapshot.SameRow decides.
        /// </summary>
        private bool IsAnotherRow(int row, PDFRenderingSnapshotGroup g, PDFRenderingSnapshotGroup p) {
            if (p == null) return true;
            return !g.Snapshot.SameRow(p.Snapshot);
        }

        private PDFRenderingSnapshotGroup GetPDFSnapshotGroupByColumnShiftedIndex(int col, int numberOfPDFGroupObjectsAlreadyScanned) {
            ArrayList pdfGroups = GetGroupedPageObjects(ExtractTcSpace);
            // The flat index is the count of groups in earlier rows plus the column. It returns
            // null past the end of the list.
            int index = numberOfPDFGroupObjectsAlreadyScanned + col;
            if (index >= pdfGroups.Count) {
                return null;
            }
            return (PDFRenderingSnapshotGroup)pdfGroups[index];
        }

        public PDFRenderingSnapshotGroup GetPDFGroupForCellInTable(int row, int col) {
            // Returns null for a row or column beyond TableArray's extent, and also below for an
            // empty cell marked -1.
            if (row > TableArray.Count - 1 || col > TableArray[row].Count - 1) {
                return null;
            }

            int objectIndex = GetPDFRenderingSnapshotObjectIndexFromTableArrayCoordinates(row, col);
            if (objectIndex == -1) {
                return null;
            }

            return getPDFRenderingSnapshotGroupByIndex(objectIndex);
        }

        private int GetPDFRenderingSnapshotObjectIndexFromTableArrayCoordinates(int row, int col) {
            return TableArray[row][col].GroupIndex;
        }

        internal string LastFoundText { get { return search_FoundText.ToString(); } }

        /// <summary>
        /// Continues the current search, reporting PDF coordinates.
        /// </summary>
        public SearchResult FindNext() {
            return FindNext(true);
        }
        /// <summary>
        /// Starts a search for a literal string, not a regex, reporting PDF coordinates.
        /// </summary>
        public SearchResult FindNew(string s) {
            return FindNew(s, true, false);
        }

        /// <summary>
        /// Appends one object's text to the full-page text and records a map element. The element
        /// holds the source index, the offset inside the object, the text length and the start
        /// offset in the page text. The start offset is taken after the hyphen and space
        /// adjustments, so it points at the appended text itself.
        /// </summary>
        private void search_AddFullPageTextFromSnapshotObject(string contentString, int objectIndex, int contentOffsetStart, int numOfSpacesBeforePreviousObject, bool sameLine)
        {
            TextMapElementForSearch searchMapElement = new TextMapElementForSearch();
            searchMapElement.sourceSnapshotIndex = objectIndex;
            searchMapElement.contentBoundLeft = contentOffsetStart;
            searchMapElement.contentLength = contentString.Length;

            // handle hyphenation
            bool wasJoinOperationPerformed = false;
            // On a new line, a trailing hyphen that follows a word character is cut off, so the
            // word continues without a space. Example: "inter-" followed by "national" gives
            // "international".
            if (!sameLine && search_fullPageText.Length > 0)
            {
                int foundIndex = PDFUtils.FindIndexOfTrailingHyphen(search_fullPageText);
                if (foundIndex > -1 && search_fullPageText.Length > 2 && PDFUtils.IsValidCharForWord(search_fullPageText[foundIndex - 1], search_wordMatchingPunctuationMarks))
                {
                    search_fullPageText.Length = foundIndex;
                    wasJoinOperationPerformed = true;
                }
            }

            // handle orphaned spaces
            if (search_fullPageText.Length > 0 && !wasJoinOperationPerformed)
            {
                // Without a hyphen join, a single space separates objects that start a new line,
                // or that had spaces before them when the text does not already end in one.
                if ((numOfSpacesBeforePreviousObject > 0 && !PDFUtils.EndsWith(search_fullPageText, ' '))
                    || !sameLine)
                {
                    search_fullPageText.Append(' ');
                }
            }

            searchMapElement.startOffsetInsideFullPageText = search_fullPageText.Length;
            search_fullPageText.Append(contentString);
            search_fullPageTextObjectsIndexesMap.Add(searchMapElement);
        }

        public SearchResult FindNew(string s, bool usePdfCoordinates, bool useRegex) {
            // By default, searching inside columns is the inverse of SortTextObjectsByCoordinates,
            // and shadow-like text is included.
            return FindNew(s, usePdfCoordinates, useRegex, !SortTextObjectsByCoordinates, true);
        }

        public SearchResult FindNew(string s, bool usePdfCoordinates, bool useRegex, bool searchInsideColumns, bool searchShadowLikeText)
        {
            // Resetting the last end index makes the following FindNext start from the beginning
            // of the page text.
            search_stringToFind = s;
            search_lastFoundEndIndex = 0;
            search_useregex = useRegex;
            search_regex = null;

            // Page text and coordinate maps are rebuilt only when no text is cached or the OCR
            // checks ask for it. Otherwise the cached text is reused for the new search string.
            if (search_fullPageText == null || search_fullPageText.Length == 0 || OCRShouldRemoveOCRGeneratedTextObjects() || OCRCurrentStateWasChanged())
            {
                search_InitializeTextCoordinatesMaps();
                search_EnableTextCoordinatesMapGeneration = true;
                parseTextForSearch(searchInsideColumns, searchShadowLikeText);
                search_fullPageTextCachedAsString = search_fullPageText.ToString();
            }
            return FindNext(usePdfCoordinates);
        }

        private bool OCRShouldRemoveOCRGeneratedTextObjects()
        {
            // Returns false, so the rebuild test in FindNew depends only on the other conditions.
            return false;
        }
    }
}
