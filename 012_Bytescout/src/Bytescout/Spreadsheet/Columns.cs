/*
 * Keeps a worksheet's column records in a list that grows on demand, and applies column-level
 * edits across the sheet: inserting, deleting, copying and sorting columns. Each edit works row by
 * row on the worksheet's cells, then brings merged regions and the column list into line with the
 * new positions. Insert and Delete check sheet protection first, clear the protection flag during
 * the edit and restore it afterwards. Growing the list, Insert and Delete mark the worksheet's
 * used range stale and flag the cached first and last formatted columns, which are recomputed
 * lazily on the next read.
 */
using System;
using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet
{
    public class Columns : IColumns
    {
        /// <summary>
        /// Owning sheet; new columns are bound to it, and edits reach its rows, merge regions and
        /// protection state through it.
        /// </summary>
        private Worksheet xlsWs;
        /// <summary>
        /// Cached first and last formatted column; -1 means no column differs from the defaults.
        /// Valid only while recalcFormating is false.
        /// </summary>
        protected int min = -1;
        protected int max = -1;
        /// <summary>
        /// Starts true, so a new or cloned collection computes min and max on the first read.
        /// </summary>
        private bool recalcFormating = true;

        /// <summary>
        /// Column records by position. Entries exist only up to the highest column touched, so
        /// positions past Count are treated as default columns.
        /// </summary>
        internal ColumnList columnList = new ColumnList();

        internal Columns(Worksheet Ws)
        {
            xlsWs = Ws;
        }

        /// <summary>
        /// Reading a column never fails for a non-negative index: a missing entry is created first,
        /// so reading is also how callers create columns.
        /// </summary>
        public Column this[int Index]
        {
            get
            {
                // resize if column with index parameter is not in collection
                if (Index >= columnList.Count)
                {
                    // Pads through Index inclusive, e.g. Count 3 and Index 5 adds columns 3, 4 and
                    // 5.
                    while (Index > columnList.Count - 1)
                    {
                        columnList.Add(new Column(xlsWs, columnList.Count));
                    }
                    recalcFormating = true;
                    xlsWs.usedRangeStale = true;
                }

                // set index parameter in column 
                // (that is usefull when column was copied and made before)
                columnList[Index].CellIndex = (ushort)Index;
                return columnList[Index];
            }
        }

        /// <summary>
        /// Puts a given Column object at Index. The object is stored as is, and only its CellIndex
        /// is changed to match the slot.
        /// </summary>
        internal void SetColumn(int Index, Column column)
        {
            if (Index >= columnList.Count)
            {
                // Stops at Index rather than Index - 1, so the padding leaves Count equal to Index
                // and the added column lands exactly at Index, e.g. Count 2 and Index 4 pads 2 and
                // 3, then adds at 4.
                while (Index > columnList.Count)
                {
                    columnList.Add(new Column(xlsWs, columnList.Count));
                }
                columnList.Add(column);

                columnList[Index].CellIndex = (ushort)Index;
                recalcFormating = true;
                xlsWs.usedRangeStale = true;
            }
            else
            {
                // Replacing an existing slot does not grow the list, so neither dirty flag is set
                // here.
                columnList[Index] = column;
                columnList[Index].CellIndex = (ushort)Index;
            }
        }

        #region Check sheet's protection

        /// <summary>
        /// Called before Insert changes anything, so a protected sheet without this permission is
        /// left untouched.
        /// </summary>
        private void CheckColumnInserting()
        {
            // Bit 32 of protectionOptions allows inserting columns while protection is on. Without it, the
            // insert throws before anything changes.
            if (xlsWs.protectionFlag == 1 &&
                ((ushort)xlsWs.protectionOptions & 32) != 32)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.SheetProtec);
            }
        }

        private void CheckColumnDeleting()
        {
            // Bit 256 of protectionOptions allows deleting columns while protection is on.
            if (xlsWs.protectionFlag == 1 &&
                ((ushort)xlsWs.protectionOptions & 256) != 256)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.SheetProtec);
            }
        }

        #endregion

        /// <summary>
        /// Insert specified number of columns
        /// </summary>
        /// <param name="Index">Index of column for insertion</param>
        /// <param name="ColumnCount">Count of columns to be inserted</param>
        public void Insert(int Index, int ColumnCount)
        {
            CheckColumnInserting();
            ushort oldProtectedMode = xlsWs.protectionFlag;
            xlsWs.protectionFlag = 0;

            // for every row
            for (int i = 0; i < xlsWs.Rows.rowStore.Count; i++)
            {
                // 1. Inherit column formatting, or insert empty cells

                // check index of last cell 
                if (xlsWs.Rows[i].ColumnMax >= Index)
                {
                    // Insert columns so that they inherit "i" row formatting
                    xlsWs.Rows[i].InsertCell(Index, ColumnCount);
                }
                else
                {
                    // row ends before the insertion position, so the missing cells are created
                    for (int colCur = xlsWs.Rows[i].ColumnMax + 1; colCur < Index + ColumnCount; colCur++)
                    {
                        // The local is never used; the row indexer access alone is what fills in
                        // the cell, as the comment above says.
                        Cell cell = xlsWs.Rows[i][colCur];
                    }
                }

                // do sharing inherit row formatting
                for (int j = Index; j < Index + ColumnCount; j++)
                {
                    // New cells take the row's font and format only where these differ from
                    // workbook entry 0; otherwise the cells keep their own.
                    if (xlsWs.Rows[i].rowFont != xlsWs.parentWorkbook.fonts[0])
                    {
                        xlsWs.Rows[i][j].cellFont = xlsWs.Rows[i].rowFont;
                    }

                    if (xlsWs.Rows[i].rowFormat != xlsWs.parentWorkbook.formats[0])
                    {
                        xlsWs.Rows[i][j].extFormat = xlsWs.Rows[i].rowFormat;
                    }
                }
            }

            // 3. move info in columns records

            if (columnList.Count <= Index)
            {
                // The list ends before Index, so it is padded through Index + ColumnCount
                // inclusive, e.g. Count 2, Index 4 and ColumnCount 2 add entries 2 to 6.
                for (int e = columnList.Count; e <= Index + ColumnCount; e++)
                {
                    columnList.Add(new Column(xlsWs, columnList.Count));
                }
            }
            else
            {
                for (int f = 0; f < ColumnCount; f++)
                {
                    // Inserting at Index, Index+1, ... keeps the new columns contiguous, e.g.
                    // Index 3 and ColumnCount 2 put new columns at 3 and 4 and move the old column
                    // 3 to 5.
                    columnList.Insert(Index + f, new Column(xlsWs, Index + f));
                }
            }

            // 4. add ColumnCount to merged cells

            for (int i = 0; i < xlsWs.mergeRegions.Count; i++)
            {
                //if merged region ends at or after the insertion column
                if (Index <= xlsWs.mergeRegions[i].LastColumn)
                {
                    //if merged region is partially before the First column
                    if (Index > xlsWs.mergeRegions[i].FirstColumn)
                    {
                        // The region straddles the insertion point, so it only widens, e.g.
                        // columns 2..5 with Index 4 and ColumnCount 2 become 2..7. Regions ending
                        // before Index are left alone.
                        BaseClasses.CellRangeAddress addr = xlsWs.mergeRegions[i];
                        addr.LastColumn += ColumnCount;
                        xlsWs.mergeRegions[i] = addr;
                    }
                    else
                    {
                        // The region starts at or after Index, so all of it moves right, e.g. 4..6
                        // becomes 6..8 for ColumnCount 2. Each region is read into a local,
                        // changed and stored back.
                        BaseClasses.CellRangeAddress addr = xlsWs.mergeRegions[i];
                        addr.FirstColumn += ColumnCount;
                        addr.LastColumn += ColumnCount;
                        xlsWs.mergeRegions[i] = addr;
                    }
                }
            }

            // 5. shift indexes of the moved columns

            for (int i = Index + ColumnCount; i < columnList.Count; i++)
            {
                // Only entries past the inserted block are shifted; the new columns keep the index
                // they were built with.
                columnList[i].Index += ColumnCount;
            }

            // (Row.InsertCell in step 1 has already shifted the column indexes of the moved cells.)

            xlsWs.usedRangeStale = true;
            // Formatting may have moved with the columns, so the cached min and max are recomputed
            // on the next read.
            recalcFormating = true;
            xlsWs.protectionFlag = oldProtectedMode;
        }

        public void Insert(int Index)
        {
            Insert(Index, 1);
        }

        public void Delete(int First, int Last)
        {
            CheckColumnDeleting();
            ushort oldProtectedMode = xlsWs.protectionFlag;
            xlsWs.protectionFlag = 0;
            // iCount is Last-First+1, the number of removed columns. The merged-cell code below
            // uses the same amount, and this value is used for the column index shifts; Row.DeleteCell
            // already shifts the cells.
            int iCount = Last - First + 1;

            // A row reaching Last loses First..Last; a row ending between First and Last loses
            // First..ColumnMax, e.g. ColumnMax 5 with First 3 and Last 8 deletes 3..5. Rows ending
            // before First are untouched.
            for (int i = 0; i < xlsWs.Rows.rowStore.Count; i++)
            {
                if (Last <= xlsWs.Rows[i].ColumnMax)
                {
                    xlsWs.Rows[i].DeleteCell(First, Last);
                }
                else if (First <= xlsWs.Rows[i].ColumnMax)
                {
                    Row row = xlsWs.Rows[i];
                    row.DeleteCell(First, xlsWs.Rows[i].ColumnMax);
                }
            }

            // Walks backwards so that RemoveAt does not shift a region that has not been visited
            // yet into the current slot.
            for (int i = xlsWs.mergeRegions.Count - 1; i >= 0; i--)
            {
                //if merged region ends at or after the First column
                if (First <= xlsWs.mergeRegions[i].LastColumn)
                {
                    //if merged region is after the Last column
                    if (Last < xlsWs.mergeRegions[i].FirstColumn)
                    {
                        // The region lies wholly after the deleted block and moves left by its
                        // width, e.g. deleting 2..4 turns 6..9 into 3..6.
                        BaseClasses.CellRangeAddress rg = xlsWs.mergeRegions[i];
                        rg.FirstColumn -= Last - First + 1;
                        rg.LastColumn -= Last - First + 1;
                        xlsWs.mergeRegions[i] = rg;
                    }
                    //else, if merged region is partially before the First column
                    else if (First > xlsWs.mergeRegions[i].FirstColumn)
                    {
                        BaseClasses.CellRangeAddress rg = xlsWs.mergeRegions[i];
                        if (Last > rg.LastColumn)
                        {
                            // The deletion runs past the region's end, so only the overlap is cut,
                            // e.g. region 1..5 with 3..8 deleted shrinks by 3 to 1..2.
                            rg.LastColumn -= (rg.LastColumn - First + 1);
                        }
                        else
                        {
                            rg.LastColumn -= Last - First + 1;
                        }
                        xlsWs.mergeRegions[i] = rg;
                    }
                    //else, if merged region is partially behind the Last column
                    else
                    {
                        BaseClasses.CellRangeAddress rg = xlsWs.mergeRegions[i];
                        if (Last < rg.LastColumn)
                        {
                            // The region starts inside the block and ends after it, so its start
                            // moves to First, e.g. region 3..9 with 2..4 deleted becomes 2..6.
                            rg.FirstColumn = First;
                            rg.LastColumn -= Last - First + 1;
                            xlsWs.mergeRegions[i] = rg;
                        }
                        //else, if merged region is fully in range
                        else
                        {
                            xlsWs.mergeRegions.RemoveAt(i);
                        }
                    }
                }
            }

            // Removes from the top down so earlier indexes stay valid. The cap at Count - 1 skips
            // entries that were never created, and the loop does nothing when First is past the
            // list.
            for (int i = Math.Min(Last, columnList.Count - 1); i >= First; i--)
            {
                columnList.RemoveAt(i);
            }

            for (int i = First; i < columnList.Count; i++)
            {
                // Renumbers the surviving entries that slid down into First and beyond, keeping
                // Index in step with position.
                columnList[i].Index -= iCount;
            }

            xlsWs.usedRangeStale = true;
            recalcFormating = true;
            xlsWs.protectionFlag = oldProtectedMode;
        }

        public void Delete(int Index)
        {
            Delete(Index, Index);
        }

        /// <summary>
        /// Copies columns First..Last so that they start at Dest, duplicating column records, cells
        /// and formulas. Source and target may overlap.
        /// </summary>
        public void CopyAndPaste(int First, int Last, int Dest)
        {
            int iDifference = Dest - First;
            // When Dest is after First, copying runs from Last down to First so no source column
            // is overwritten before it is read. Otherwise it runs upward. For example, First 2,
            // Last 4 and Dest 3 copy 4 to 5, then 3 to 4, then 2 to 3.
            int iStep = Dest > First ? -1 : 1;
            int iCount = Dest > First ? Last - First : 0;

            // iCount is the offset within the block, and the loop ends once it steps outside
            // 0..Last-First in either direction.
            while (iCount >= 0 && iCount <= Last - First)
            {
                int savingIndex = Dest + iCount;
                Column savingColumn = this[First + iCount].CloneForWorksheet(xlsWs);
                SetColumn(savingIndex, savingColumn);

                // Only rows in the used range whose cells span the source column are copied; other
                // rows keep whatever the target column held.
                for (int i = xlsWs.UsedRangeRowMin; i <= xlsWs.UsedRangeRowMax; i++)
                {
                    if (xlsWs.Rows[i].ColumnMin <= First + iCount && xlsWs.Rows[i].ColumnMax >= First + iCount)
                    {
                        Row R = xlsWs.Rows[i];
                        int chavedCellI = Dest + iCount;
                        Cell c = xlsWs[i, First + iCount].CloneForSheet(xlsWs);
                        R.SetCell(chavedCellI, c);

                        // After SetCell, the target holds the cloned cell, so chavedVal is its
                        // formula as cloned. It is replaced by the source tokens offset with 0 and
                        // iDifference, and both versions are handed to UpdateFormulaReferences.
                        if (xlsWs[i, Dest + iCount].formulaBytes != null && xlsWs[i, Dest + iCount].formulaBytes.Length > 0)
                        {
                            byte[] chavedVal = xlsWs[i, Dest + iCount].formulaBytes;
                            xlsWs[i, Dest + iCount].formulaBytes = FormulaCompiler.OffsetRefTokens(xlsWs[i, First + iCount].formulaBytes, 0, iDifference);
                            xlsWs[i, Dest + iCount].UpdateFormulaReferences(chavedVal, xlsWs[i, Dest + iCount].formulaBytes);
                        }
                    }
                }
                iCount += iStep;
            }

            xlsWs.usedRangeStale = true;
        }

        #region MinMax props

        /// <summary>
        /// A column counts as formatted when its font, its extended format or its raw width differs
        /// from the workbook and sheet defaults. For example, if only columns 2 and 7 are
        /// formatted, min is 2 and max is 7; if none are, both stay -1.
        /// </summary>
        private void calcMinMax()
        {
            min = -1;
            max = -1;

            for (int i = 0; i < columnList.Count; i++)
            {
                if (columnList[i].FontFormat != xlsWs.parentWorkbook.DefaultFont ||
                    columnList[i].ExtFormat != xlsWs.parentWorkbook.formats[0] ||
                    columnList[i].RawWidth != xlsWs.DefaultColumnWidth)
                {
                    if (min == -1)
                    {
                        min = i;
                    }

                    if (max < i)
                    {
                        max = i;
                    }
                }
            }

            // Caches the result until list growth, Insert or Delete sets the flag again.
            recalcFormating = false;
        }

        public int FirstFormatedColumn
        {
            get
            {
                if (recalcFormating)
                {
                    calcMinMax();
                }
                return min;
            }
        }

        public int LastFormatedColumn
        {
            get
            {
                if (recalcFormating)
                {
                    calcMinMax();
                }
                return max;
            }
        }

        #endregion

        /// <summary>
        /// Builds a collection for another sheet by cloning every column record against it. The
        /// cached min and max are not copied; the new collection recomputes them on first read.
        /// </summary>
        internal Columns Clone(Worksheet ws)
        {
            Columns res = new Columns(ws);

            //move collection of column objects
            for (int i = 0; i < columnList.Count; i++)
            {
                res.columnList.Add(columnList[i].CloneForWorksheet(ws));
            }

            return res;
        }

        #region SortForHelpers

        /// <summary>
        /// Reorders columns FirstColumn..LastColumn by the cells in row KeyRow. Each cell's
        /// ColumnIndex is left at its original value during the swaps and serves as its identity
        /// tag, and the final loop rewrites it.
        /// </summary>
        internal void SortColumns(int KeyRow, SortOrder ox, SortDataOption dox, bool hasHeader, int FirstRow, int FirstColumn, int LastRow, int LastColumn)
        {
            //for sorting
            CellCollection dataToSort = new CellCollection();

            //form a row of key cells to sort
            for (int i = FirstColumn; i <= LastColumn; i++)
            {
                dataToSort.Add(xlsWs.Rows[KeyRow][i]);
            }

            CellComparer comparer = new CellComparer(ox, dox, hasHeader);
            dataToSort.Sort(comparer);

            int _FirstRow = FirstRow;
            int _LastRow = LastRow;
            bool changeColumns = false;
            // These bound pairs are taken to mean every row, so all stored rows are swapped and
            // the column records move with their cells.
            if ((FirstRow == -1 && LastRow == -1) ||
                (FirstRow == -1 && LastRow == 1048576) ||
                (FirstRow == 1048576 && LastRow == 1048576))
            {
                _FirstRow = 0;
                _LastRow = xlsWs.Rows.rowStore.Count - 1;

                if (columnList.Count >= FirstColumn)
                {
                    changeColumns = true;
                    // Pads the list so that the column swaps below never index past its end.
                    while (columnList.Count <= LastColumn)
                    {
                        columnList.Add(new Column(xlsWs, columnList.Count));
                    }
                }
            }

            for (int i = 0; i < dataToSort.Count; i++)
            {
                int dataToSortIndex = dataToSort[i].ColumnIndex;

                // For example, keys 30, 10, 20 in columns 0..2 sorted ascending give tags 1, 2, 0.
                // Position 0 swaps with column 1, giving 1, 0, 2. Position 1 then swaps with
                // column 2, giving 1, 2, 0. Position 2 already holds tag 0, so it swaps with
                // itself.
                if (dataToSortIndex != FirstColumn + i)
                {
                    int newIndexOfColumn = FirstColumn;
                    // Tags do not follow earlier swaps, so the current column of the wanted tag is
                    // found by scanning the key row from FirstColumn.
                    while (dataToSortIndex != xlsWs.Rows[KeyRow][newIndexOfColumn].ColumnIndex)
                    {
                        newIndexOfColumn++;
                    }

                    // Every row in the span is swapped the same way, so the columns move as whole
                    // units and not just their key cells.
                    for (int j = _FirstRow; j <= _LastRow; j++)
                    {
                        Cell cellBuffer = xlsWs.Rows[j][FirstColumn + i];

                        xlsWs.Rows[j].SetCell(FirstColumn + i, xlsWs.Rows[j][newIndexOfColumn]);
                        xlsWs.Rows[j].SetCell(newIndexOfColumn, cellBuffer);
                    }

                    if (changeColumns)
                    {
                        Column columnBuffer = this[FirstColumn + i];
                        SetColumn(FirstColumn + i, this[newIndexOfColumn]);
                        SetColumn(newIndexOfColumn, columnBuffer);
                    }
                }
            }

            // Swaps left stale column numbers on the cells and columns, so each is set to its
            // final position.
            for (int i = FirstColumn; i <= LastColumn; i++)
            {
                if (changeColumns) { this[i].CellIndex = (ushort)i; }

                for (int k = _FirstRow; k <= _LastRow; k++)
                {
                    xlsWs.Rows[k][i].ColumnIndex = i;
                }
            }
        }

        /// <summary>
        /// Sorts columns by up to three key rows, where -1 means the key is unused. Each column
        /// becomes a temporary row whose RowIndex is the column number and whose cells are its key
        /// cells.
        /// </summary>
        internal void SortRange(int Index0, SortOrder ox, SortDataOption dataOption, int Index1, SortOrder ox1, SortDataOption dox1, int Index2, SortOrder ox2, SortDataOption dox2, bool hasheader, int FirstRow, int FirstColumn, int LastRow, int LastColumn)
        {
            //for sorting: one row per column, holding the key cells of that column
            Rows dataToSort = new Rows(xlsWs);
            dataToSort.AppendRows(LastColumn - FirstColumn + 1);

            for (int i = FirstColumn; i <= LastColumn; i++)
            {
                dataToSort[i - FirstColumn].RowIndex = i;
                if (Index0 > -1)
                {
                    dataToSort[i - FirstColumn].cells.Add(xlsWs.Rows[Index0][i]);
                }
                if (Index1 > -1)
                {
                    dataToSort[i - FirstColumn].cells.Add(xlsWs.Rows[Index1][i]);
                }
                if (Index2 > -1)
                {
                    dataToSort[i - FirstColumn].cells.Add(xlsWs.Rows[Index2][i]);
                }
            }

            //positions of the key cells
            IndexList sIndexes = new IndexList();
            // Records where each key sits inside a temporary row's cells. Keys present take
            // consecutive positions and missing ones are -1, e.g. Index0 5, Index1 8 and Index2 -1
            // give 0, 1, -1.
            if (Index0 > -1)
            {
                sIndexes.Add(sIndexes.Count);
            }
            if (Index1 > -1)
            {
                sIndexes.Add(sIndexes.Count);
            }
            if (Index2 > -1)
            {
                sIndexes.Add(sIndexes.Count);
            }
            while (sIndexes.Count < 3)
            {
                sIndexes.Add(-1);
            }
            RowComparer helper = new RowComparer(sIndexes[0], ox, dataOption, sIndexes[1], ox1, dox1, sIndexes[2], ox2, dox2, hasheader);
            // Sorting the temporary rows gives the new column order; from here the swapping
            // matches SortColumns.
            dataToSort.rowStore.Sort(0, dataToSort.rowStore.Count, helper);

            int _FirstRow = FirstRow;
            int _LastRow = LastRow;
            bool changeColumns = false;

            if ((FirstRow == -1 && LastRow == -1) ||
                (FirstRow == -1 && LastRow == 1048576) ||
                (FirstRow == 1048576 && LastRow == 1048576))
            {
                _FirstRow = 0;
                _LastRow = xlsWs.Rows.rowStore.Count - 1;

                if (columnList.Count >= FirstColumn)
                {
                    changeColumns = true;
                    while (columnList.Count <= LastColumn)
                    {
                        columnList.Add(new Column(xlsWs, columnList.Count));
                    }
                }
            }
            for (int i = 0; i < dataToSort.rowStore.Count; i++)
            {
                int dataToSortIndex = dataToSort[i].RowIndex;
                if (dataToSortIndex != FirstColumn + i)
                {
                    int newIndexOfColumn = FirstColumn;

                    // The tag of a column is looked up through the ColumnIndex of its cell in key
                    // row Index0.
                    while (dataToSortIndex != xlsWs.Rows[Index0][newIndexOfColumn].ColumnIndex)
                    {
                        newIndexOfColumn++;
                    }

                    for (int j = _FirstRow; j <= _LastRow; j++)
                    {
                        Cell cellBuffer = xlsWs.Rows[j][FirstColumn + i];

                        xlsWs.Rows[j].SetCell(FirstColumn + i, xlsWs.Rows[j][newIndexOfColumn]);
                        xlsWs.Rows[j].SetCell(newIndexOfColumn, cellBuffer);
                    }
                    if (changeColumns)
                    {
                        Column columnBuffer = this[FirstColumn + i];

                        SetColumn(FirstColumn + i, this[newIndexOfColumn]);
                        SetColumn(newIndexOfColumn, columnBuffer);
                    }
                }
            }

            // Same final renumbering as SortColumns: each column and cell in the span gets its new
            // position.
            for (int i = FirstColumn; i <= LastColumn; i++)
            {
                if (changeColumns) { this[i].CellIndex = (ushort)i; }

                for (int k = _FirstRow; k <= _LastRow; k++)
                {
                    xlsWs.Rows[k][i].ColumnIndex = i;
                }
            }
        }

        #endregion
    }
}
