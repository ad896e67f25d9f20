/*
 * Builds a grid of text groups for one page and works out the page positions, colors and font
 * sizes used to write them out. PrepareTableStructure first trims each group's cell by its blank
 * edges. It then splits the groups into rows with CountNumberOfRows, derives one header X position
 * per column and fills TableArray with an index into groupedpageobjects for each row and column,
 * using -1 for an empty slot. Groups are consumed in order through a running index that must
 * advance by exactly each row's cell count, and three checks throw when the totals disagree. The
 * coordinate helpers shift PDF matrices by Shiftx/Shifty, allow for AutoRotateAngle and the
 * bounding box, and flip Y so positions run from the top down.
 */
using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;

namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    {
        /// <summary>
        /// Runs the full build with row merging left to EachLineDifferentGroup.
        /// </summary>
        public bool PrepareTableStructure()
        {
            return PrepareTableStructure(false);
        }
        /// <summary>
        /// Returns true only when at least one header column X was found. Passing true for
        /// noMergingRows skips TableArrayMergeRows, so each detected row stays separate.
        /// </summary>
        public bool PrepareTableStructure(bool noMergingRows)
        {
            int c;

            // Both lists are filled again below, so values left from an earlier call must be
            // cleared first.
            tableHeaderColumns.Clear();
            RowColumnsCountArray.Clear();

            if (FilterByExtractionAreaOnParsing)
            {
                ResetGroupedObjects();//Group only inside rectangle
            }
            // Shrinks each group's cell by the width of its leading and trailing blanks so that
            // column edges match the visible text. Groups flagged IsRotated90Degrees have Bottom
            // and Top adjusted instead of Left and Right. Example: Left 100, Right 200, leading 6,
            // trailing 4 gives 106 to 196.
            foreach (PDFCore.Rendering.PDFRenderingSnapshotGroup gr in GroupedPageObjects(ExtractTcSpace))
            {
                PDFCore.Rendering.CellDimensions cell = gr.RenderingCell;
                if (gr.Snapshot.IsRotated90Degrees)
                {
                    cell.Bottom = cell.Bottom + gr.Snapshot.GetLeadingSpacesWidthScaled();
                    cell.Top = cell.Top - gr.Snapshot.GetTrailingSpacesWidthScaled();

                }
                else
                {
                    cell.Left = cell.Left + gr.Snapshot.GetLeadingSpacesWidthScaled();
                    cell.Right = cell.Right - gr.Snapshot.GetTrailingSpacesWidthScaled();
                }
                gr.RenderingCell.CopyFrom(cell);
            }

            c = CountNumberOfRows();
            if (c == 0)
                return false;
            // d holds one list of CellDimensions per row. i is the index of the row's first group,
            // because groups are stored row after row and each row uses n of them. A missing cell
            // becomes an empty CellDimensions so that later cells keep their column index.
            ArrayList d = new ArrayList();
            int i = 0;
            for (int r = 0; r < c; r++)
            {
                int n = CountNumberOfColumnsWithContentInRow(r);
                ArrayList rowcells = new ArrayList();
                for (int j = 0; j < n; j++)
                {
                    PDFCore.Rendering.CellDimensions celldim = getRealDataRenderingCellDimensions(r, j, i);
                    if (celldim == null)
                        celldim = new PDFCore.Rendering.CellDimensions();
                    rowcells.Add(celldim);
                }
                d.Add(rowcells);
                i += n;
            }
            // Every group must fall into exactly one row. A mismatch means the row and column
            // counting disagrees with the grouping.
            if (i != groupedpageobjects.Count)
                throw new Exception(string.Format("#1 check: Objects in tables ({0}) not matching total groups ({1})", i, groupedpageobjects.Count));
            {


                int numberOfColumnsMax = 0;
                // Counts a row's columns as the number of times a cell's Left differs, within
                // XCoordinateComparisionTolerance, from the last counted Left, and keeps the
                // largest count found in any row. Because prevX starts at 0, a first cell whose
                // Left compares equal to 0 is not counted.
                if (AutoAlignColumnsToHeader)
                {
                    for (int r = 0; r < d.Count; r++)
                    {
                        ArrayList nRowArr = d[r] as ArrayList;
                        int columns = 0;
                        double prevX = 0;
                        for (int j = 0; j < nRowArr.Count; j++)
                        {
                            double X = (nRowArr[j] as PDFCore.Rendering.CellDimensions).Left;
                            if (PDFCore.Utils.PDFUtils.CompareWithTolerance(X, prevX, XCoordinateComparisionTolerance) != 0)
                            {
                                columns++;
                                prevX = X;
                            }
                        }
                        if (columns > numberOfColumnsMax)
                            numberOfColumnsMax = columns;

                    }//each row

                    //Get minimum X coordinates for headers
                    for (int i1 = 0; i1 < numberOfColumnsMax; i1++)
                    {
                        // Each header X is the smallest Left among the rows that have a cell at
                        // this position index. Cells are matched by position, not by X. Example:
                        // rows with Lefts [40, 200] and [35] give headers [35, 200].
                        double min = double.MaxValue;
                        foreach (ArrayList nRowArr in d)
                        {
                            if (i1 > nRowArr.Count - 1)
                                continue;
                            PDFCore.Rendering.CellDimensions cell = nRowArr[i1] as PDFCore.Rendering.CellDimensions;
                            if (cell.Left < min)
                                min = cell.Left;
                        }
                        tableHeaderColumns.Add(min);
                    }
                }
                else
                {

                    // Works on a copy, so the placeholders inserted below affect only the header
                    // calculation, while d keeps the real cells used for the counts and the grid.
                    ArrayList d1 = new ArrayList();
                    foreach (ArrayList a in d)
                    {
                        ArrayList arr = new ArrayList();
                        foreach (PDFCore.Rendering.CellDimensions cell in a)
                        {
                            PDFCore.Rendering.CellDimensions newCell = new PDFCore.Rendering.CellDimensions(new double[] { cell.Left, cell.Top, cell.Right, cell.Bottom });
                            arr.Add(newCell);
                        }
                        d1.Add(arr);
                    }



                    // For every ordered pair of rows, if the cell at index i1 in row t ends before
                    // row n's cell at the same index starts, a placeholder is inserted into row n
                    // at i1. It takes row t's horizontal span and row n's vertical span, and it
                    // pushes row n's later cells one column right. Example: t = [10-50, 100-150],
                    // n = [100-150]; at i1 = 0, 50 < 100, so n becomes [10-50, 100-150]. Rows grow
                    // while the loop runs, so later comparisons see the inserted cells.
                    for (int t = 0; t < d1.Count; t++)
                    {
                        ArrayList arrayForTable1 = (ArrayList)d1[t];
                        for (int i1 = 0; i1 < arrayForTable1.Count; i1++)
                        {
                            PDFCore.Rendering.CellDimensions cell1 = arrayForTable1[i1] as PDFCore.Rendering.CellDimensions;
                            for (int n = 0; n < d1.Count; n++)
                            {
                                if (n != t)
                                {
                                    ArrayList arrayForTable2 = d1[n] as ArrayList;
                                    if (arrayForTable2.Count > i1)
                                    {
                                        PDFCore.Rendering.CellDimensions cell2 = (PDFCore.Rendering.CellDimensions)arrayForTable2[i1];
                                        if (cell1.Left < cell2.Left && cell1.Right < cell2.Left)
                                        {
                                            PDFCore.Rendering.CellDimensions cell = new PDFCore.Rendering.CellDimensions(new double[] { cell1.Left, cell2.Top, cell1.Right, cell2.Bottom });
                                            {

                                                arrayForTable2.Insert(i1, cell);

                                            }
                                        }

                                    }
                                }//if
                            }//n
                        }//i
                    }////t

                    // The padded row with the most cells sets the number of header columns; on a
                    // tie the first such row wins.
                    int arrayindexForMaxColumns = 0;
                    int maxColumns = 0;
                    for (int n = 0; n < d1.Count; n++)
                    {
                        ArrayList arrayForTable = (ArrayList)d1[n];
                        if (maxColumns < arrayForTable.Count)
                        {
                            arrayindexForMaxColumns = n;
                            maxColumns = arrayForTable.Count;
                        }
                    }
                    ArrayList tableWithMaxColumnsCount = new ArrayList();
                    foreach (PDFCore.Rendering.CellDimensions cell in d1[arrayindexForMaxColumns] as ArrayList)
                    {
                        tableWithMaxColumnsCount.Add(cell);
                    }

                    numberOfColumnsMax = tableWithMaxColumnsCount.Count;

                    // As in the other branch, each header X is the minimum Left across the padded
                    // rows that reach this index.
                    for (int i1 = 0; i1 < numberOfColumnsMax; i1++)
                    {
                        double min = double.MaxValue;
                        foreach (ArrayList a in d1)
                        {
                            if (i1 > a.Count - 1)
                                continue;
                            if ((a[i1] as PDFCore.Rendering.CellDimensions).Left < min)
                                min = (a[i1] as PDFCore.Rendering.CellDimensions).Left;
                        }
                        tableHeaderColumns.Add(min);
                    }
                    d1.Clear();
                    d1 = null;
                    tableWithMaxColumnsCount.Clear();
                    tableWithMaxColumnsCount = null;

                }
                // Records the real cell count of each row, taken from d rather than the padded d1.
                foreach (ArrayList a in d)
                {
                    RowColumnsCountArray.Add(a.Count);
                }
                c = d.Count;
                //Create a map of group index and column number for each row
                TableArrayClear();
                TableArray = null;

                TableArray = new ArrayList(c);

                for (int r = 0; r < c; r++)
                {
                    ArrayList rowarray = new ArrayList(numberOfColumnsMax);
                    for (int j = 0; j < numberOfColumnsMax; j++)
                    {
                        rowarray.Add(-1);//No text here
                    }
                    TableArray.Add(rowarray);
                }
                i = 0;

                int totalgroups = 0;
                foreach (ArrayList ar in d)
                    totalgroups += ar.Count;
                if (totalgroups != groupedpageobjects.Count)
                    throw new Exception(string.Format("#2 check: Objects in tables ({0}) not matching total groups ({1})", totalgroups, groupedpageobjects.Count));
                // Sets the grid width. With PreserveFormattingOnTextExtraction it is the header
                // column count, which in the padding branch is at least the longest real row;
                // otherwise it is the longest real row.
                int maxTotalColumns = 0;

                if (PreserveFormattingOnTextExtraction)
                    maxTotalColumns = numberOfColumnsMax;
                else
                {
                    foreach (ArrayList ch in d)
                    {
                        int rowNumberOfColumns = ch.Count;
                        if (rowNumberOfColumns > maxTotalColumns)
                            maxTotalColumns = rowNumberOfColumns;
                    }
                }
                // Every slot starts at -1. A filled slot holds an index into groupedpageobjects.
                TableArray = new ArrayList(c);

                for (int r = 0; r < c; r++)
                {
                    ArrayList rowarray = new ArrayList(maxTotalColumns);
                    for (int j = 0; j < maxTotalColumns; j++)
                    {
                        rowarray.Add(-1);//No text here
                    }
                    TableArray.Add(rowarray);
                }

                // For each grid column, getPDFSnapshotGroupIndexForCell returns the group for that
                // slot or -1, given i as the row's first group index, and advances ncells by ref.
                // The scan stops once ncells passes the last of the row's n cells.
                for (int r = 0; r < c; r++)
                {
                    int ncells = 0;

                    int n = (d[r] as ArrayList).Count;

                    int objectsInRow = 0;
                    for (int j = 0; j < maxTotalColumns; j++)
                    {
                        int obj = getPDFSnapshotGroupIndexForCell(r, j, i, ref ncells);

                        (TableArray[r] as ArrayList)[j] = obj;
                        if (obj > -1)
                            objectsInRow++;
                        if (ncells > n - 1)
                            break;
                    }
                    // If fewer groups were placed than the row owns, every row grows by the
                    // shortfall so that all rows keep the same length. The remaining groups are
                    // then asked for at column maxTotalColumns and written from index
                    // maxTotalColumns onward. Example: n = 4 with 3 placed gives one extra -1 slot
                    // per row and puts the fourth group at maxTotalColumns.
                    if (objectsInRow < n)
                    {
                        int missedgapstofill = n - objectsInRow;
                        foreach (ArrayList j in TableArray)
                            for (int k = 0; k < missedgapstofill; k++)
                                j.Add(-1);
                        int f = maxTotalColumns;
                        for (int x = objectsInRow; x < n; x++)
                        {
                            int obj = getPDFSnapshotGroupIndexForCell(r, maxTotalColumns, i, ref ncells);
                            if (obj != -1)
                            {
                                (TableArray[r] as ArrayList)[f++] = obj;
                                objectsInRow++;
                            }
                        }
                    }

                    // i advances only by the groups actually placed, so the check after the loop
                    // throws if any were not placed.
                    i += objectsInRow;
                }
                if (i != groupedpageobjects.Count)
                    throw new Exception(string.Format("Number of scanned cells for table ({0}) not matching total groups ({1})", i, groupedpageobjects.Count));
                // Trimming runs before merging, so merging starts from a row that holds a group.
                TableArrayTrim();
                if (!noMergingRows && !EachLineDifferentGroup)
                    TableArrayMergeRows();
                d.Clear();
                d = null;
            }
            if (tableHeaderColumns.Count > 0)
                return true;
            else
                return false;
        }//PrepareTableStructure



        /// <summary>
        /// Walks adjacent pairs of rows and folds the lower row into the upper one wherever
        /// CanMergeRows allows. An empty upper slot takes the lower group. When both slots hold
        /// groups, the lower group is chained after the tail of the upper slot's paragraph if font
        /// name, size and color match, and the lower slot is cleared. Example: [5,-1] over [-1,7]
        /// becomes [5,7], and the now empty lower row is removed.
        /// </summary>
        private void TableArrayMergeRows()
        {
            int trows = TableArray.Count;
            int rowArr = 0;
            // The loop ends only through the break below. trows tracks the current row count as
            // rows are removed.
            for (int a = 0; a < int.MaxValue; a++)
            {
                int rowArray2 = rowArr + 1;

                bool cantmerge = !CanMergeRows(rowArr, rowArray2);
                bool nextrownocolumns = false;
                if (!cantmerge)
                {
                    ArrayList row1 = (ArrayList)TableArray[rowArr];
                    ArrayList row2 = (ArrayList)TableArray[rowArray2];

                    bool modified = false;
                    // Indexes both rows with row1.Count, which relies on every row in TableArray
                    // having been widened together to the same length.
                    for (int i = 0; i < row1.Count; i++)
                    {
                        int obj1 = (int)row1[i];
                        int obj2 = (int)row2[i];
                        if (obj1 == -1)
                        {
                            if (obj2 != -1)
                            {
                                row1[i] = row2[i];
                                row2[i] = -1;
                                modified = true;
                            }
                        }
                        else
                        {
                            if (obj2 != -1)
                            {
                                PDFCore.Rendering.PDFRenderingSnapshotGroup g1 = (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[obj1];
                                if (g1.NextGroupIndexInParagraph > -1)
                                {//Get last in Linked list
                                    // Linking to the tail rather than to g1 itself keeps the chain
                                    // in row order when several lines merge into one slot.
                                    g1 = getPDFGroupLastInParagraph(g1);
                                }
                                PDFCore.Rendering.PDFRenderingSnapshotGroup g2 = (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[obj2];

                                if (g1.Snapshot.SameFontNameAndSize(g2.Snapshot) && g1.Snapshot.SameColor(g2.Snapshot))
                                {
                                    // The lower group stays in groupedpageobjects but can now be
                                    // reached only through the paragraph chain, not through
                                    // TableArray.
                                    g1.NextGroupIndexInParagraph = obj2;//set in table array
                                    row2[i] = -1;
                                    modified = true;
                                }

                            }
                        }
                    }//for columns
                    if (modified)
                    {

                        TableArray[rowArr] = row1;
                        TableArray[rowArray2] = row2;

                        nextrownocolumns = true;
                        foreach (int i in row2)
                            if (i > -1)
                            {
                                nextrownocolumns = false;
                                break;
                            }

                        if (nextrownocolumns)
                        {
                            TableArray.RemoveAt(rowArray2);//Then Removed
                            trows--;
                        }
                    }
                }//if can merge rows
                // rowArr is not advanced after a removal, so the same upper row is compared again
                // with the row that has just become adjacent.
                if (rowArr > trows - 1)
                    break;
                if (!nextrownocolumns)
                    rowArr++;
            }
        }

        /// <summary>
        /// Follows NextGroupIndexInParagraph until it reaches a group whose link is -1. It returns
        /// g itself when g has no successor.
        /// </summary>
        private PDFCore.Rendering.PDFRenderingSnapshotGroup getPDFGroupLastInParagraph(PDFCore.Rendering.PDFRenderingSnapshotGroup g)
        {
            while (g.NextGroupIndexInParagraph > -1)
                g = (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[g.NextGroupIndexInParagraph];//Go to Next group if exists in paragraph
            return g;
        }
        /// <summary>
        /// Walks rows from the top and drops each empty row it inspects, stopping at the first row
        /// that holds a group index. Rows after that point are left as they are.
        /// </summary>
        private void TableArrayTrim()
        {
            for (int i = 0; i < TableArray.Count; i++)
            {

                bool empty = true;
                ArrayList row = TableArray[i] as ArrayList;
                foreach (int j in row)
                {
                    if (j > -1)
                    {
                        empty = false;
                        break;
                    }
                }
                if (empty == false)
                    break;

                row.Clear();
                row = null;
                TableArray.RemoveAt(i);


            }//for

        }//trim table array


        /// <summary>
        /// Fills PageRowsPDFCoordinatesInfo with one list of PDF-space cell dimensions per row. It
        /// uses the same row count and running group index as PrepareTableStructure, but calls
        /// getRealDataPDFCellDimensions. Returns false when there are no rows.
        /// </summary>
        private bool FindRowsOnPage()
        {
            int r, j, n;
            int c = CountNumberOfRows();
            if (c == 0)
                return false;
            //Initialize
            if (PageRowsPDFCoordinatesInfo == null)
                PageRowsPDFCoordinatesInfo = new ArrayList();
            else
                PageRowsPDFCoordinatesInfo.Clear();

            PDFCore.Rendering.CellDimensions celldim;
            ArrayList d;
            int i = 0;//pdf object index
            for (r = 0; r < c; r++)
            {
                n = CountNumberOfColumnsWithContentInRow(r);
                d = new ArrayList();
                for (j = 0; j < n; j++)
                {
                    celldim = getRealDataPDFCellDimensions(r, j, i);
                    if (celldim == null)
                        celldim = new PDFCore.Rendering.CellDimensions();
                    d.Add(celldim);
                }
                PageRowsPDFCoordinatesInfo.Add(d);
                i += n;
            }

            if (PageRowsPDFCoordinatesInfo.Count > 0)
                return true;
            else
                return false;


        }


        /// <summary>
        /// Rows are runs of consecutive groups. A new run starts at the first group and at every
        /// group that SameRow does not pair with the one before it. i starts at -1 and gains one
        /// more at the end for the last run. Example: rows A, A, B, C step i through 0, 1, 2 and
        /// return 3. An empty list leaves itotal at 0 and returns -1.
        /// </summary>
        private int CountNumberOfRows()
        {
            int i = -1;
            PDFCore.Rendering.PDFRenderingSnapshotGroup prev_g = null;
            PDFCore.Rendering.PDFRenderingSnapshotGroup g = null;
            ArrayList groups = GroupedPageObjects(ExtractTcSpace);
            int itotal = 0;
            for (int j = 0; j < groups.Count; j++)
            {
                g = (PDFCore.Rendering.PDFRenderingSnapshotGroup)groups[j];
                if (IsAnotherRow(i, g, prev_g))
                {
                    i++;
                    itotal = 1;

                }
                else
                {
                    itotal++;
                }

                prev_g = g;
            }
            if (itotal > 0)
                i++;
            return i;
        }
        /// <summary>
        /// The first group always opens a row; after that, SameRow against the previous group
        /// decides.
        /// </summary>
        private bool IsAnotherRow(int row, PDFCore.Rendering.PDFRenderingSnapshotGroup g, PDFCore.Rendering.PDFRenderingSnapshotGroup p)
        {
            if (p == null)//First group
                return true;
            if (g.Snapshot.SameRow(p.Snapshot))
                return false;
            return true;
        }

        /// <summary>
        /// Sends the unit square, in which a PDF image is painted, through the image's start matrix
        /// shifted by Shiftx/Shifty to get four corners in page space. It then subtracts yOffset
        /// from X and flips Y against Height plus xOffset. Example at angle 0: xOffset = boundingy0
        /// and yOffset = boundingx0, so with both at 0 and Height 792, corner (100, 700) becomes
        /// (100, 92).
        /// </summary>
        protected PDFCore.Core.PointD[] CalculateImageBoundaries(PDFCore.Rendering.PDFRenderingSnapshot current)
        {
            PDFCore.Rendering.PDFMatrix matrix = current.Start.newCopy();
            matrix[2][0] += Shiftx;
            matrix[2][1] += Shifty;

            PDFCore.Core.PointD[] points = new PDFCore.Core.PointD[4]
            {
                new PDFCore.Core.PointD(0d, 1d),
                new PDFCore.Core.PointD(1d, 1d),
                new PDFCore.Core.PointD(1d, 0d),
                new PDFCore.Core.PointD(0d, 0d)
            };

            for (int i = 0; i < 4; i++)
            {
                points[i] = matrix.CoordinateTransformation(points[i]);
            }

            // At 90 degrees the sine is 1 and the cosine is 0, so boundingx0 and boundingy0 swap
            // roles in the two offsets.
            double angleInRadians = PDFCore.Utils.PDFUtils.Deg2Rad(AutoRotateAngle);
            double xOffset = Math.Abs(Math.Cos(angleInRadians)) * boundingy0 + Math.Abs(Math.Sin(angleInRadians)) * boundingx0;
            double yOffset = Math.Abs(Math.Sin(angleInRadians)) * boundingy0 + Math.Abs(Math.Cos(angleInRadians)) * boundingx0;

            for (int i = 0; i < 4; i++)
            {
                points[i].X -= yOffset;
                points[i].Y = Height + xOffset - points[i].Y;
            }

            return points;
        }

        /// <summary>
        /// Applies the same offset and flip as CalculateImageBoundaries, but takes the corners from
        /// the snapshot's start and end positions and applies no Shiftx/Shifty.
        /// </summary>
        protected PDFCore.Core.PointD[] CalculateSnapshotControlBoundaries(PDFCore.Rendering.PDFRenderingSnapshot current)
        {
            PDFCore.Rendering.PDFMatrix start = current.Start.newCopy();
            PDFCore.Rendering.PDFMatrix end = current.End.newCopy();

            PDFCore.Core.PointD[] points = new PDFCore.Core.PointD[4]
            {
                new PDFCore.Core.PointD(start.X, end.Y),
                new PDFCore.Core.PointD(start.X, start.Y),
                new PDFCore.Core.PointD(end.X, start.Y),
                new PDFCore.Core.PointD(end.X, end.Y)
            };

            double angleInRadians = PDFCore.Utils.PDFUtils.Deg2Rad(AutoRotateAngle);
            double xOffset = Math.Abs(Math.Cos(angleInRadians)) * boundingy0 + Math.Abs(Math.Sin(angleInRadians)) * boundingx0;
            double yOffset = Math.Abs(Math.Sin(angleInRadians)) * boundingy0 + Math.Abs(Math.Cos(angleInRadians)) * boundingx0;

            for (int i = 0; i < 4; i++)
            {
                points[i].X -= yOffset;
                points[i].Y = Height + xOffset - points[i].Y;
            }

            return points;
        }
        /// <summary>
        /// The scaled font products m1 and m2 keep their rotation, but their translation is
        /// overwritten with the translation of sl and e. As a result, they feed only the angle
        /// passed to adjustY. deltaX and deltaY give the scaled distance from start to end of the
        /// text.
        /// </summary>
        protected int getTop(PDFCore.Rendering.PDFMatrix sl, PDFCore.Rendering.PDFMatrix e, PDFCore.Rendering.PDFRenderingSnapshot ss, double boundy0, double boundy1)
        {
            PDFCore.Rendering.PDFMatrix font = ss.Font.fontmatrix.newCopy();

            // Adjust font size based on average width
            double averageWidth = ss.Font.AverageWidth;
            // Type3 fonts with an average width strictly between 1 and 160 are scaled by 100. Any
            // font above 160 is scaled by 1000. A width of exactly 160 leaves the matrix as it is.
            if (averageWidth > 1 && averageWidth < 160 && ss.Font.Type == PDFCore.Font.FontType.Type3)
            {
                font[0][0] *= 100;
                font[1][1] *= 100;
            }
            else if (averageWidth > 160)
            {
                font[0][0] *= 1000;
                font[1][1] *= 1000;
            }

            // The horizontal factor is Tfs times Th read as a percentage; the vertical factor is
            // Tfs. Example: Tfs 12 with Th 50 gives 6 horizontally and 12 vertically.
            font[0][0] *= ss.TextState.Tfs * (ss.TextState.Th / 100d);
            font[1][1] *= ss.TextState.Tfs;

            PDFCore.Rendering.PDFMatrix m1 = font * sl.newCopy();
            m1[2][0] = sl[2][0] * 1;
            m1[2][1] = sl[2][1] * 1;

            PDFCore.Rendering.PDFMatrix m2 = font * e;
            m2[2][0] = e[2][0] * 1;
            m2[2][1] = e[2][1] * 1;

            double fontPx = getFontPx(ss);
            double deltaX = (m2[2][0] - m1[2][0]) * coordinatescalex;
            double deltaY = (m2[2][1] - m1[2][1]) * coordinatescaley;
            double hypotenuse = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));

            double adjustment = adjustY(m1.RotationAnglei, hypotenuse, fontPx);

            // Flips Y: coordinatescaley times (box height minus the start Y measured from
            // boundy0), plus ExtraOffset and the adjustment, then rounded. Example: boundy0 0,
            // boundy1 792, Y 700 and scale 1.5 give 1.5 × 92 = 138 before the offsets.
            return PDFCore.Utils.PDFUtils.PDFCoordinateRound(coordinatescaley * ((boundy1 - boundy0) - (sl[2][1] - boundy0)) + ExtraOffset + adjustment);
        }

        /// <summary>
        /// Prepares the matrices and run length exactly as getTop does, then adds adjustX to the
        /// scaled distance of the start X from boundx0. No ExtraOffset is added here.
        /// </summary>
        protected int getLeft(PDFCore.Rendering.PDFMatrix sl, PDFCore.Rendering.PDFMatrix e, PDFCore.Rendering.PDFRenderingSnapshot ss, double boundx0, double boundx1)
        {
            PDFCore.Rendering.PDFMatrix font;
            PDFCore.Rendering.PDFMatrix m1;
            PDFCore.Rendering.PDFMatrix m2;
            double fontPx;
            double deltaX;
            double deltaY;
            double hypotenuse;
            double adjustment;

            // Clone the font matrix
            font = ss.Font.fontmatrix.newCopy();
            // Adjust font size based on average width
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == PDFCore.Font.FontType.Type3)
            {
                font[0][0] *= 100;
                font[1][1] *= 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                font[0][0] *= 1000;
                font[1][1] *= 1000;
            }

            font[0][0] *= ss.TextState.Tfs * (ss.TextState.Th / 100.0);
            font[1][1] *= ss.TextState.Tfs;

            // Calculate transformation matrices
            m1 = font * sl.newCopy();
            m1[2][0] = sl[2][0] * 1;
            m1[2][1] = sl[2][1] * 1;

            m2 = font * e;
            m2[2][0] = e[2][0] * 1;
            m2[2][1] = e[2][1] * 1;

            // Calculate displacement and adjustment
            fontPx = getFontPx(ss);
            deltaX = (m2[2][0] - m1[2][0]) * coordinatescalex;
            deltaY = (m2[2][1] - m1[2][1]) * coordinatescaley;
            hypotenuse = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
            // Example: start X 150, boundx0 0, coordinatescalex 2 and adjustment 0 give 300.
            adjustment = adjustX(m1.RotationAnglei, hypotenuse, fontPx);

            // Calculate the final left coordinate
            return PDFCore.Utils.PDFUtils.PDFCoordinateRound((coordinatescalex * (sl[2][0] - boundx0)) + adjustment);
        }
        /// <summary>
        /// Computes the same left and top values as getCoords but returns them as numbers. The
        /// Shiftx/Shifty shift is added to the objects returned by newCopy, not written into e1,
        /// sl1 or ss1.
        /// </summary>
        protected void getTextCoords(PDFCore.Rendering.PDFMatrix e1, PDFCore.Rendering.PDFRenderingSnapshot ss1, PDFCore.Rendering.PDFMatrix sl1, out int top, out int left)
        {
            // Create copies of the input matrices and adjust their positions
            PDFCore.Rendering.PDFMatrix endMatrix = e1.newCopy();
            PDFCore.Rendering.PDFMatrix startMatrix = sl1.newCopy();
            endMatrix[2][0] += Shiftx;
            endMatrix[2][1] += Shifty;
            startMatrix[2][0] += Shiftx;
            startMatrix[2][1] += Shifty;

            // Create a copy of the snapshot and adjust its start and end positions
            PDFCore.Rendering.PDFRenderingSnapshot snapshot = ss1.newCopy();
            snapshot.Start[2][0] += Shiftx;
            snapshot.Start[2][1] += Shifty;
            snapshot.End[2][0] += Shiftx;
            snapshot.End[2][1] += Shifty;

            // Calculate the angle in radians and the dimensions of the bounding box
            double angleInRadians = PDFCore.Utils.PDFUtils.Deg2Rad(AutoRotateAngle);
            double boundingWidth = boundingx1 - boundingx0;
            double boundingHeight = boundingy1 - boundingy0;

            // Calculate rotated bounding box coordinates
            double x0 = 0;
            double y0 = 0;
            // The box is enlarged to cover its rotated extent. At 90 degrees width and height
            // swap, so 612 by 792 becomes 792 wide and 612 high. Zero is passed as the origin.
            double rotatedWidth = boundingHeight * Math.Abs(Math.Sin(angleInRadians)) + boundingWidth * Math.Abs(Math.Cos(angleInRadians));
            double rotatedHeight = boundingWidth * Math.Abs(Math.Sin(angleInRadians)) + boundingHeight * Math.Abs(Math.Cos(angleInRadians));

            // Compute the left and top coordinates
            left = getLeft(startMatrix, endMatrix, snapshot, x0, rotatedWidth);
            top = getTop(startMatrix, endMatrix, snapshot, y0, rotatedHeight);
        }

        /// <summary>
        /// Returns "" when either matrix is null. Otherwise it returns a "left:Npx;top:Mpx;"
        /// fragment computed in the same way as getTextCoords.
        /// </summary>
        protected virtual string getCoords(PDFCore.Rendering.PDFMatrix e1, PDFCore.Rendering.PDFRenderingSnapshot ss1, PDFCore.Rendering.PDFMatrix sl1)
        {
            if (e1 == null || sl1 == null)
            {
                return "";
            }

            // Create copies of the input matrices and adjust their positions
            PDFCore.Rendering.PDFMatrix endMatrix = e1.newCopy();
            PDFCore.Rendering.PDFMatrix startMatrix = sl1.newCopy();
            endMatrix[2][0] += Shiftx;
            endMatrix[2][1] += Shifty;
            startMatrix[2][0] += Shiftx;
            startMatrix[2][1] += Shifty;

            // Create a copy of the snapshot and adjust its start and end positions
            PDFCore.Rendering.PDFRenderingSnapshot snapshot = ss1.newCopy();
            snapshot.Start[2][0] += Shiftx;
            snapshot.Start[2][1] += Shifty;
            snapshot.End[2][0] += Shiftx;
            snapshot.End[2][1] += Shifty;

            // Calculate the angle in radians and the dimensions of the bounding box
            double angleInRadians = PDFCore.Utils.PDFUtils.Deg2Rad(AutoRotateAngle);
            double boundingWidth = boundingx1 - boundingx0;
            double boundingHeight = boundingy1 - boundingy0;

            // Calculate rotated bounding box coordinates
            double x0 = 0;
            double y0 = 0;
            double rotatedWidth = boundingHeight * Math.Abs(Math.Sin(angleInRadians)) + boundingWidth * Math.Abs(Math.Cos(angleInRadians));
            double rotatedHeight = boundingWidth * Math.Abs(Math.Sin(angleInRadians)) + boundingHeight * Math.Abs(Math.Cos(angleInRadians));

            // Generate and return the CSS-like string
            return "left:" + getLeft(startMatrix, endMatrix, snapshot, x0, rotatedWidth) + "px;top:" + getTop(startMatrix, endMatrix, snapshot, y0, rotatedHeight) + "px;";
        }

        /// <summary>
        /// Takes the RGB from getFontColor, but reads opacity from the alpha of the non-stroking
        /// color and adds it only when that alpha is below 255. Format "F" with the invariant
        /// culture gives two decimals with a dot, so A = 128 yields "opacity:0.50".
        /// </summary>
        protected string getFontColorCSS(PDFCore.Rendering.PDFRenderingSnapshot s)
        {
            string css = "color:#";
            Color color = s.getFontColor();
            css += color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            if (s.GraphicsState.scn.A != 255)
            {
                css += ";opacity:" + (s.GraphicsState.scn.A / 255f).ToString("F", CultureInfo.InvariantCulture);
            }
            return css + ";";
        }

        protected string getFontSizeHTML(PDFCore.Rendering.PDFRenderingSnapshot g)
        {
            return getFontSize(g).ToString();
        }

        /// <summary>
        /// Math.Round without a mode rounds halves to even: 12.5 gives 12 and 13.5 gives 14.
        /// </summary>
        protected int getFontSize(PDFCore.Rendering.PDFRenderingSnapshot g)
        {
            return (int)Math.Round(getFontPx(g), 0);
        }

        protected FontStyle getFontStyle(PDFCore.Rendering.PDFRenderingSnapshot g)
        {
            // Regular is the zero flag, so it remains only when neither bold nor italic is set.
            FontStyle style = FontStyle.Regular;
            if (g.Font.isBold)
                style |= FontStyle.Bold;
            if (g.Font.isItalic)
                style |= FontStyle.Italic;
            return style;
        }

        protected string getFontColorHTMLValue(PDFCore.Rendering.PDFRenderingSnapshot s)
        {
            string color = "#";
            // Text rendering modes 1 (stroke) and 5 (stroke and clip) draw only outlines, so they
            // take the stroking color SCN. Every other mode takes the non-stroking color scn. The
            // result carries no opacity.
            if (s.TextState.Tr == 1 || s.TextState.Tr == 5)
            {
                color += s.GraphicsState.SCN.R.ToString("X2") + s.GraphicsState.SCN.G.ToString("X2") + s.GraphicsState.SCN.B.ToString("X2");
            }
            else
            {
                color += s.GraphicsState.scn.R.ToString("X2") + s.GraphicsState.scn.G.ToString("X2") + s.GraphicsState.scn.B.ToString("X2");
            }
            return color;
        }

        public Color GetPDFGroupFontColor(PDFCore.Rendering.PDFRenderingSnapshotGroup g)
        {
            return g.Snapshot.getFontColor();
        }
        /// <summary>
        /// Forwards to the fuller overload with false and discards the X and Y offsets it reports.
        /// </summary>
        protected void getImageCoords(PDFCore.Rendering.PDFMatrix imrender, out double top, out double left)
        {
            double XOffset = 0.0;
            double YOffset = 0.0;
            getImageCoords(imrender, out top, out left, out XOffset, out YOffset, false);
        }
    }
}
