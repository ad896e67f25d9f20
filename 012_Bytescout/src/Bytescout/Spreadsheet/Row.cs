/*
 * Models one worksheet row: its height, hidden state, row-level font and cell format, and the list
 * of cells it owns. Every row-level formatting setter first checks the sheet's protection bits. It
 * then replaces the row's font or format with the instance returned by the workbook's font or
 * format pool, and most setters also copy the new value onto each cell already in the row, while
 * cells appended later take the row's font and format. Growing, inserting or deleting cells marks
 * the cached used-column range and the worksheet's used range stale. Height changes pass through
 * HeightInTwips, which snapshots and restores picture geometry, and AutoFit measures text with
 * GDI+ to choose a height.
 */
namespace Bytescout.Spreadsheet
{
	using System;
	using Bytescout.Spreadsheet.Constants;
	using Bytescout.Spreadsheet.COM;
	using Bytescout.Spreadsheet.MSODrawing;
	using System.Drawing;
	
	
	/// <summary>
	/// A row holds its cells in a CellCollection indexed by column, so the position of a cell in
	/// that list is its column number.
	/// </summary>
	public class Row:Bytescout.Spreadsheet.COM.IExtFormat, Bytescout.Spreadsheet.COM.IFontFormat, Bytescout.Spreadsheet.COM.IRow
	{
		
		/// <summary>
		/// Zero-based row number passed to each Cell created for this row; it also decides which
		/// pictures count as below or spanning the row when the height changes.
		/// </summary>
		private int rowIndex;
		
		private Worksheet worksheet;
		
		/// <summary>
		/// Used as the row coordinate when MeasureHeight reads cells through the worksheet indexer.
		/// </summary>
		internal ushort rowKey;
		
		/// <summary>
		/// Cached lowest column index of a used cell, or -1 when none; valid only while
		/// recalcMinMax is false.
		/// </summary>
		protected int min;
		
		/// <summary>
		/// Cached highest column index of a used cell, or -1 when none; read through ColumnMax,
		/// which refreshes it first when stale.
		/// </summary>
		protected int max;
		
		/// <summary>
		/// Dirty flag for min and max; set by every operation that changes the cell list and
		/// cleared only by RecalcMinMax.
		/// </summary>
		protected bool recalcMinMax;
		
		/// <summary>
		/// Bit field: bit 32 is read and written by Hidden, and bit 64 is set by every height
		/// assignment and cleared again by UseStandardHeight and AutoFit.
		/// </summary>
		internal ushort flags;
		
		internal ushort xfIndex;
		
		/// <summary>
		/// Row-level font; starts as the workbook's first pooled font and is copied onto each cell
		/// appended later.
		/// </summary>
		internal SpreadsheetFont rowFont;
		
		/// <summary>
		/// Row-level cell format; starts as the workbook's first pooled format and, like rowFont,
		/// is given to cells appended later.
		/// </summary>
		internal ExtendedFormat rowFormat;
		
		internal CellCollection cells;
		
		internal CellCollection cellBuffer;
		
		/// <summary>
		/// Stored row height in twips; HeightInPoints divides it by 20 and Height divides it by the
		/// workbook's defaultColumnWidthY.
		/// </summary>
		internal uint heightTwips;
		
		/// <summary>
		/// A new row has no cells, uses the workbook's first font and format, and takes the
		/// worksheet's default height, so UseStandardHeight is true until the height is changed.
		/// </summary>
		internal Row(Worksheet wo, int r)
		{
			// Both -1 marks an empty range; recalcMinMax is set so the first ColumnMin or
			// ColumnMax read scans the cells anyway.
			this.min = (-1);
			this.max = (-1);
			this.recalcMinMax = true;
			this.flags = 256;
			this.xfIndex = 15;
			this.cells = new CellCollection();
			this.worksheet = wo;
			this.rowFont = wo.parentWorkbook.fonts[0];
			this.rowFormat = wo.parentWorkbook.formats[0];
			this.heightTwips = wo.defaultRowHeight;
			this.rowIndex = r;
		}
		
		/// <summary>
		/// Internal so the owning collection can renumber the row; changing it does not update
		/// ColumnIndex or row numbers of cells already created.
		/// </summary>
		internal int RowIndex
		{
			get
			{
				return this.rowIndex;
			}
			set
			{
				this.rowIndex = value;
			}
		}

        /// <summary>
        /// Guard for cell-formatting setters: on a protected sheet it throws
        /// SpreadsheetProtectionException unless bit 4 of protectionOptions is set; on an
        /// unprotected sheet it returns at once.
        /// </summary>
        private void EnsureCanFormatCells()
        {
            // The loop body runs at most once, because it either breaks or throws, so it acts as a
            // single conditional check.
            while (this.worksheet.protectionFlag == 1)
            {
                if (((ushort)this.worksheet.protectionOptions & 4) == 4) break;

                throw new SpreadsheetProtectionException(ErrorMessages.civ);
            }
        }
		
		/// <summary>
		/// Guard for height and visibility changes: on a protected sheet it throws unless bit 16 of
		/// protectionOptions is set.
		/// </summary>
		private void EnsureCanFormatRows()
		{
		    while (this.worksheet.protectionFlag == 1)
		    {
		        if (((ushort)this.worksheet.protectionOptions & 16) == 16) break;

		        throw new SpreadsheetProtectionException(ErrorMessages.civ);
		    }
		}
		
		/// <summary>
		/// Strict guard for structural edits: any protected sheet throws, whatever
		/// protectionOptions allow.
		/// </summary>
		private void EnsureNotProtected()
		{
		    if (this.worksheet.protectionFlag == 1)
		    {
		        throw new SpreadsheetProtectionException(ErrorMessages.civ);
		    }
		}

		/// <summary>
		/// Height in the workbook's own units: the getter divides twips by defaultColumnWidthY and
		/// rounds up, and the setter multiplies back. With a factor of 15, 250 twips reads as
		/// ceiling(16.67) = 17, and writing 17 stores 255 twips, so a read-then-write round trip
		/// can grow the row slightly.
		/// </summary>
		public uint Height
		{
			get
			{
				return (uint) System.Math.Ceiling((heightTwips / (double) this.worksheet.parentWorkbook.defaultColumnWidthY));
			}
			set
			{
				// Goes through HeightInTwips so the protection check, picture handling and flag
				// bit 64 all apply.
				HeightInTwips = (value * this.worksheet.parentWorkbook.defaultColumnWidthY);
			}
		}
		
		/// <summary>
		/// Single point where the row height changes; Height, UseStandardHeight and AutoFit all
		/// assign through it.
		/// </summary>
		protected uint HeightInTwips
		{
			get
			{
				return this.heightTwips;
			}
			set
			{
                // Checked before any picture is touched, so a rejected change leaves both the row
                // and the pictures unchanged.
                this.EnsureCanFormatRows();
                if (worksheet.Pictures != null)
				{
					// Parallel lists: spanning and below hold picture indexes, and the lists
					// beside them hold the Top and Height values read before the height changes,
					// matched by position.
					IndexList spanning = new IndexList(), spanningHeights = new IndexList(), below = new IndexList(), belowTops = new IndexList(), belowHeights = new IndexList();
					for (int index = 0; index < worksheet.Pictures.Count; index++)
					{
                        // Only free-floating pictures whose top row is after this row have their
                        // Top and Height recorded.
                        if (this.worksheet.Pictures[index].TopRow > this.rowIndex &&
                            this.worksheet.Pictures[index].PlacementType == Placement.FreeFloating)
                        {
                            below.Add(index);
                            belowTops.Add(this.worksheet.Pictures[index].Top);
                            belowHeights.Add(this.worksheet.Pictures[index].Height);
                        }

                        // A picture counts as spanning when its top row is at or before this row
                        // and its bottom row is at or after it. Such a picture cannot also satisfy
                        // the below test, so no picture is restored twice.
                        if (this.worksheet.Pictures[index].TopRow <= this.rowIndex &&
                            this.worksheet.Pictures[index].BottomRow >= this.rowIndex)
                        {
                            if (this.worksheet.Pictures[index].PlacementType == Placement.Move ||
                                this.worksheet.Pictures[index].PlacementType == Placement.FreeFloating)
                            {
                                spanning.Add(index);
                                spanningHeights.Add(this.worksheet.Pictures[index].Height);
                            }
                        }
					}
					
					// The height is changed only after every snapshot is taken, so the saved
					// values reflect the layout before the change.
					heightTwips = value;
					
					// Writes the saved heights back onto the spanning pictures after the row
					// height has changed.
					for (int i = 0; i < spanning.Count; i++)
					{
						worksheet.Pictures[spanning[i]].Height = spanningHeights[i];
					}
					// Pictures below the row get both their saved Top and Height reassigned from
					// values read before the change.
					for (int i = 0; i < below.Count; i++)
					{
						worksheet.Pictures[below[i]].Top = belowTops[i];
						worksheet.Pictures[below[i]].Height = belowHeights[i];
					}
				}
				else
				{
					heightTwips = value;
				}
				
				// Set on every height assignment; callers that want a standard height clear bit 64
				// after calling this setter.
				this.flags |= 64;
			}
		}
		
		/// <summary>
		/// Twips converted to points at 20 twips per point; 300 twips gives 15.0.
		/// </summary>
		internal double HeightInPoints
		{
			get
			{
				return (heightTwips / 20d);
			}
		}
		
		/// <summary>
		/// The getter is an exact twips comparison with the worksheet default, so any other stored
		/// height reads as false.
		/// </summary>
		public bool UseStandardHeight
		{
			get
			{
				return (this.heightTwips == this.worksheet.defaultRowHeight);
			}
			set
			{
                this.EnsureCanFormatRows();
                // Assigning false changes nothing, though the protection check has already run.
                if (!value)
                {
                    return;
                }

			    // Converts the default back into Height units so the Height setter can multiply it
			    // out again; with a factor of 15 and a default of 255 twips this sets 17, which
			    // becomes 255 twips.
			    Height = (uint) System.Math.Ceiling((worksheet.defaultRowHeight / (double) worksheet.parentWorkbook.defaultColumnWidthY));
			    // Clears bit 64 (mask 0xFFBF), which the Height assignment just above had set;
			    // this line must come after that assignment.
			    this.flags =  (ushort)(this.flags & 65471);
			}
		}
		
		/// <summary>
		/// Compares against fonts[0] and formats[0] by reference, so it relies on the pools
		/// returning the same instance for equal settings.
		/// </summary>
		internal bool HasNonDefaultFormat
		{
			get
			{
				return (this.rowFont != this.worksheet.parentWorkbook.fonts[0]) ||
				       (this.rowFormat != this.worksheet.parentWorkbook.formats[0]);
			}
		}
		
		public bool Hidden
		{
			get
			{
				// Visibility lives only in bit 32 of flags.
				return ((this.flags & 32) == 32);
			}
			set
			{
			    this.EnsureCanFormatRows();

			    if (!value)
			    {
			        // Mask 0xFFDF clears only bit 32 and keeps the other flag bits.
			        this.flags = (ushort)(this.flags & 65503);
			        return;
			    }

			    this.flags |= 32;
			}
		}

		/// <summary>
		/// Sets the height to the measured text height, but never below the worksheet default, and
		/// then clears bit 64 as UseStandardHeight does.
		/// </summary>
		public void AutoFit()
		{
            this.EnsureCanFormatRows();
            uint height = this.MeasureHeight();
            if (height > worksheet.defaultRowHeight)
            {
                HeightInTwips = height;
            }
            else
            {
                HeightInTwips = this.worksheet.defaultRowHeight;
            }

            // Must follow the HeightInTwips assignment, which always sets bit 64.
            flags = (ushort)(flags & 65471);
		}
		
		/// <summary>
		/// Estimates the row's height in twips by measuring cell text with a GDI+ Graphics on a 1x1
		/// bitmap. Each used column between ColumnMin and ColumnMax yields a pixel-like height; the
		/// largest, truncated to an integer and plus one, is scaled by defaultColumnWidthY. A row
		/// with no used cells gives 0 + 1, so the result equals the factor.
		/// </summary>
		private uint MeasureHeight()
		{
            double maxHeight = 0;
            using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
			{
			    // Reading ColumnMax first refreshes the min/max cache, so ColumnMin in the loop
			    // below is current.
			    if (ColumnMax > -1)
			    {
                    for (int column = ColumnMin; column <= ColumnMax; column++)
                    {
                        // Adds 5 to the column width as the space text may fill before a line
                        // counts as full.
                        int columnWidth = (int) worksheet.Columns[column].Width + 5;
                        string text = null;
                        string part = "";
                        int breakPos = 0;
                        int length = 1;
                        int partWidth = 0;
                        double cellHeight = 0;
                        SizeF size;
                        // Rich-text cells, those with non-empty htmlText, are measured run by run
                        // in each run's own font; other cells use their displayed value and single
                        // font.
                        if (worksheet[rowKey, column].htmlText != null && worksheet[rowKey, column].htmlText != "")
                        {
                            StringList runs;
                            FontTable fonts;
                            // Splits the markup into parallel lists: runs holds text pieces and
                            // fonts holds the font for the run at the same index.
                            RichTextEncoder.ParseRuns(worksheet[rowKey, column].htmlText, worksheet.parentWorkbook.DefaultFont, out runs, out fonts);
                            // The wrap setting is read from this row's own cell list, while the
                            // text comes from the worksheet indexer using rowKey.
                            if (this.cells[column].Wrap)
                            {
                                int available = columnWidth;
                                double lineHeight = 0;
                                int start = 0;
                                int breakLength = -1;
                                int breakRun = -1;
                                int run = 0;
                                // Greedy line breaking across runs: the candidate piece grows by
                                // one character at a time and is measured, and when it gets wider
                                // than the remaining line width a line is counted and measuring
                                // restarts.
                                while (run < runs.Count2)
                                {
                                    // Past the end of the current run: after the last run the
                                    // pending line is counted and the loop ends; otherwise
                                    // measuring moves to the next run, and the width already used
                                    // by the previous run's piece is taken off the space left on
                                    // the line.
                                    if (start + length > runs[run].Length)
                                    {
                                        if (run == runs.Count2 - 1)
                                        {
                                            cellHeight += (lineHeight + 1d);
                                            break;
                                        }
                                        run++;
                                        start = 0;
                                        length = 1;
                                        available -= partWidth;
                                    }

                                    // A space or hyphen is remembered as the latest place a line
                                    // may break, with the run it occurred in.
                                    if (runs[run][start + length - 1] == ' ' ||
                                        runs[run][start + length - 1] == '-')
                                    {
                                        breakLength = length - 1;
                                        breakRun = run;
                                    }
                                    part = runs[run].Substring(start, length);
                                    size = graphics.MeasureString(part, fonts[run].Font);
                                    partWidth = (int) size.Width;
                                    // Each line is as tall as the tallest piece measured on it, so
                                    // mixed font sizes raise the line height.
                                    if (lineHeight < size.Height)
                                    {
                                        lineHeight = size.Height;
                                    }

                                    if (partWidth > available)
                                    {
                                        // With a recorded break point, the line is counted and
                                        // measuring resumes just after that break character, in
                                        // the run where it was found.
                                        if (breakLength > -1)
                                        {
                                            cellHeight += (lineHeight + 1d);
                                            start = breakLength + 1;
                                            length = 1;
                                            run = breakRun;
                                            available = columnWidth;
                                            partWidth = 0;
                                            lineHeight = 0;
                                            breakLength = -1;
                                            breakRun = -1;
                                        }
                                        else
                                        {
                                            // With no break point the line breaks inside the word:
                                            // the character that caused the overflow becomes the
                                            // first character of the next line.
                                            cellHeight += (lineHeight + 1d);
                                            start += (length - 1);
                                            length = 1;
                                            available = columnWidth;
                                            partWidth = 0;
                                            lineHeight = 0;
                                        }
                                    }
                                    else
                                    {
                                        length++;
                                    }
                                }

                                // Each line already added its own 1-unit gap; the cell total is
                                // truncated to an integer when it becomes the new maximum.
                                if (maxHeight < cellHeight)
                                {
                                    maxHeight = (int) cellHeight;
                                }
                            }
                            else
                            {
                                // Without wrapping a rich-text cell is one line, as tall as its
                                // tallest run plus 1.
                                for (int run = 0; run < fonts.Count; run++)
                                {
                                    size = graphics.MeasureString(runs[run], fonts[run].Font);
                                    if (cellHeight < size.Height)
                                    {
                                        cellHeight = size.Height;
                                    }
                                }
                                size = new SizeF(columnWidth, (float) (cellHeight + 1d));
                                if (maxHeight < size.Height)
                                {
                                    maxHeight = (int) size.Height;
                                }
                            }
                        }
                        else
                        {
                            // Plain cells are measured from the value as it is displayed, in the
                            // cell's own font.
                            text = cells[column].ValueAsExcelDisplays;
                            int lines = 0;
                            size = graphics.MeasureString(text, this.cells[column].Font);
                            // Only text that is too wide and set to wrap is split; otherwise the
                            // cell counts as one line.
                            if (size.Width > columnWidth && this.cells[column].Wrap)
                            {
                                // Explicit newlines always start new lines; each segment is then
                                // broken further if it is too wide.
                                foreach (string line in text.Split('\n'))
                                {
                                    text = line;
                                    size = graphics.MeasureString(text, this.cells[column].Font);
                                    if (size.Width > columnWidth)
                                    {
                                        // Removes text from the front of the segment one line at a
                                        // time: at the overflow point it breaks after the last
                                        // space in the piece, or, with no space past the first
                                        // character, cuts a fixed number of characters, counting a
                                        // line each time.
                                        while (text.Length > 0)
                                        {
                                            // Once the piece length exceeds what is left, the
                                            // remainder fits and counts as the final line of the
                                            // segment.
                                            if (length > text.Length)
                                            {
                                                lines++;
                                                break;
                                            }

                                            part = text.Substring(0, length);
                                            partWidth = (int) graphics.MeasureString(part, this.cells[column].Font).Width;
                                            if (partWidth > columnWidth)
                                            {
                                                breakPos = part.LastIndexOf(' ');
                                                if (breakPos > 0)
                                                {
                                                    text = text.Substring((breakPos + 1), (text.Length - (breakPos + 1)));
                                                    lines++;
                                                    length = 0;
                                                }
                                                else
                                                {
                                                    text = text.Substring(length, (text.Length - length));
                                                    lines++;
                                                    length = 0;
                                                }
                                            }
                                            length++;
                                        }
                                    }
                                    else
                                    {
                                        lines++;
                                    }
                                }
                            }
                            else
                            {
                                lines++;
                            }
                            // A single sample character in the cell font gives the line height;
                            // each line adds 1, so three lines of height 15 make 48.
                            size = graphics.MeasureString("Ž", this.cells[column].Font);
                            cellHeight = (lines*(size.Height + 1));
                            if (maxHeight < cellHeight)
                            {
                                maxHeight = (int) cellHeight;
                            }
                        }
                    }
			    }
                // One extra unit is added once for the whole row, after the tallest cell is found.
                maxHeight++;
            }

            // Scales by the same factor Height uses; a maximum of 16 becomes 17, and with a factor
            // of 15 that is 255 twips.
            return (uint) (maxHeight*worksheet.parentWorkbook.defaultColumnWidthY);
	    }
		
		/// <summary>
		/// Reading an index past the end creates cells instead of failing: with 3 cells, index 5
		/// appends cells 2 through 5 positions later, at columns 3, 4 and 5, and returns the last.
		/// A read inside the range changes nothing and leaves the caches alone.
		/// </summary>
		public Cell this[int Index]
		{
			get
			{
				if ((0 <= Index) && (Index < this.cells.Count))
				{
					return this.cells[Index];
				}
				
				while (Index > (this.cells.Count - 1))
				{
					this.AppendCell();
				}
				// New cells may carry non-default formats, so both the row's used range and the
				// worksheet's used range are marked for recalculation.
				this.recalcMinMax = true;
				this.worksheet.usedRangeStale = true;

			    return this.cells[Index];
			}
		}
		
		/// <summary>
		/// Replaces the cell at an existing index; past the end it pads with AppendCell until the
		/// list reaches the index and then adds the given cell there. With 2 cells and index 4,
		/// columns 2 and 3 are appended and the cell lands at 4.
		/// </summary>
		internal void SetCell(int index, Cell cell)
		{
            if ((0 <= index) && (index < this.cells.Count))
            {
                cells[index] = cell;
            }
            else
            {
                while (index > this.cells.Count)
                {
                    this.AppendCell();
                }
                this.cells.Add(cell);
            }

            this.recalcMinMax = true;
            this.worksheet.usedRangeStale = true;
		}
		
		/// <summary>
		/// Appends one cell at the next column index and gives it a font and format from the column
		/// and from the row.
		/// </summary>
		private void AppendCell()
		{
			// The new cell's column is the current count, so it must be read before the Add.
			this.cells.Add(new Cell(this.worksheet, this.rowIndex, this.cells.Count));
			// Column settings are looked at only when the worksheet has a column entry for the new
			// position.
			if (this.worksheet.Columns.columnList.Count >= this.cells.Count)
			{
			    if (this.worksheet.Columns[this.cells.Count - 1].FontFormat != this.worksheet.parentWorkbook.fonts[0])
			    {
			        this.cells[this.cells.Count - 1].cellFont = this.worksheet.Columns[this.cells.Count - 1].FontFormat;
			    }

                if (this.worksheet.Columns[this.cells.Count - 1].ExtFormat != this.worksheet.parentWorkbook.formats[0])
                {
                    this.cells[this.cells.Count - 1].extFormat = this.worksheet.Columns[this.cells.Count - 1].ExtFormat;
                }
			}

			// These two assignments run last, so the new cell ends up with the row's font and
			// format.
			this.cells[this.cells.Count - 1].cellFont = this.rowFont;
			this.cells[this.cells.Count - 1].extFormat = this.rowFormat;
		}
		
		/// <summary>
		/// Scans every cell and records the first and last one that has a value, a font other than
		/// the workbook default font, or a format other than formats[0]. Cells formatted but empty
		/// therefore count as used, and an all-default row ends with both bounds at -1.
		/// </summary>
		private void RecalcMinMax()
		{
            this.min = -1;
            this.max = -1;
            for (int i = 0; i < this.cells.Count; i++)
            {
                if ((this.cells[i].Value != null) ||
                    (this.cells[i].cellFont != this.worksheet.parentWorkbook.DefaultFont) ||
                    (this.cells[i].extFormat != this.worksheet.parentWorkbook.formats[0]))
                {
                    if ((this.min > i) || (this.min == -1))
                    {
                        this.min = i;
                    }
                    if (this.max < i)
                    {
                        this.max = i;
                    }
                }
            }

            this.recalcMinMax = false;
		}
		
		/// <summary>
		/// Lazily refreshed lowest used column, or -1 for a row with no used cells.
		/// </summary>
		public int ColumnMin
		{
			get
			{
				if (this.recalcMinMax)
				{
					this.RecalcMinMax();
				}
				return this.min;
			}
		}
		
		/// <summary>
		/// Lazily refreshed highest used column, or -1 for a row with no used cells; MeasureHeight
		/// stops at this column.
		/// </summary>
		public int ColumnMax
		{
			get
			{
                if (this.recalcMinMax)
                {
                    RecalcMinMax();
                }

			    return this.max;
			}
		}
		
		/// <summary>
		/// True when the row's own font or format differs from the workbook defaults, whatever the
		/// cells hold.
		/// </summary>
		public bool IsFormatted
		{
			get
			{
				return (this.rowFont != worksheet.parentWorkbook.DefaultFont || 
						this.rowFormat != worksheet.parentWorkbook.formats[0]);
			}
		}
		
		/// <summary>
		/// True when at least one cell counts as used under the RecalcMinMax rule, which includes
		/// cells that only carry formatting.
		/// </summary>
		public bool IsNotEmptyCells
		{
			get
			{
				if (this.recalcMinMax)
				{
					this.RecalcMinMax();
				}
				return (this.min >= 0);
			}
		}
		
		/// <summary>
		/// Inserts CellCount new cells starting at Index and renumbers the cells after them. With
		/// Index 2 and CellCount 3, new cells take columns 2 to 4 and the cell formerly at 2 moves
		/// to position 5 with ColumnIndex 2 + 3 = 5.
		/// </summary>
		public void InsertCell(int Index, int CellCount)
		{
            this.EnsureNotProtected();
			// Before inserting, cells at or after Index take any non-default font or format from
			// their column entry, walking up to the worksheet's column count.
			for (int column = Index; column < this.worksheet.Columns.columnList.Count; column++)
			{
				if (this.worksheet.Columns[column].FontFormat != this.worksheet.parentWorkbook.fonts[0])
				{
					this.cells[column].cellFont = this.worksheet.Columns[column].FontFormat;
				}
				
				if (this.worksheet.Columns[column].ExtFormat != this.worksheet.parentWorkbook.formats[0])
				{
					this.cells[column].extFormat = this.worksheet.Columns[column].ExtFormat;
				}
			}

            // Each new cell is created with its final column index, so only the shifted cells need
            // renumbering.
            for (int i = 0; i < CellCount; i++)
			{
                this.cells.Insert(Index + i, new Cell(this.worksheet, this.rowIndex, Index + i));
			}
			
			// Cells after the inserted block keep their objects but have ColumnIndex raised by
			// CellCount, keeping ColumnIndex equal to list position.
			for (int column = (Index + CellCount); column < this.cells.Count; column++)
			{
                this.cells[column].ColumnIndex += (short)CellCount;
			}

            this.recalcMinMax = true;
            this.worksheet.usedRangeStale = true;
		}
		
		/// <summary>
		/// Deletes the inclusive range First to Last. Removal runs from Last downward so the
		/// indexes still to be removed do not move; with First 1 and Last 3 three cells go, and the
		/// cell formerly at 4 sits at 1 with ColumnIndex 4 - 3 = 1.
		/// </summary>
		public void DeleteCell(int First, int Last)
		{
            this.EnsureNotProtected();
			for (int column = Last; column >= First; column--)
			{
				this.cells.RemoveAt(column);
			}
			
			for (int column = First; column < this.cells.Count; column++)
			{
                this.cells[column].ColumnIndex -= (short)(Last - First + 1);
			}

            this.recalcMinMax = true;
            this.worksheet.usedRangeStale = true;
		}
		
		/// <summary>
		/// The setter derives a pooled font from the current row font with the new face, then
		/// pushes the same value through each cell's own Font setter.
		/// </summary>
		public System.Drawing.Font Font
		{
			get
			{
				return this.rowFont.Font;
			}
			set
			{
                this.EnsureCanFormatCells();

				this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(value, this.rowFont));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].Font = value;
				}
			}
		}
		
		/// <summary>
		/// Builds a complete font from the arguments instead of modifying the current one, so
		/// escapement is reset to none. Color.FromArgb throws ArgumentException for any component
		/// outside 0 to 255, before the row font changes.
		/// </summary>
		public void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B)
		{
            this.EnsureCanFormatCells();

			Color color = Color.FromArgb(R, G, B);
			FontStyle style = FontStyle.Regular;
			if (IsBold)
			{
				style |=  FontStyle.Bold;
			}
			if (IsItalic)
			{
				style |= FontStyle.Italic;
			}
			FontUnderlineStyle underline = FontUnderlineStyle.None;
			if (IsUnderline)
			{
				style |= FontStyle.Underline;
				// Underline is recorded twice: as a FontStyle flag for the GDI+ font and as the
				// single underline style.
				underline = FontUnderlineStyle.Single;
			}
			this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontName, Size, style, color, FontEscapementType.None, underline, 0));
			for (int i = 0; i < this.cells.Count; i++)
			{
				// Each cell receives the same pooled font instance through its field, not through
				// a cell setter.
				this.cells[i].cellFont = this.rowFont;
			}
		}
		
		public System.Drawing.Color FontColor
		{
			get
			{
				return this.rowFont.FontColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.rowFont, value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FontColor = value;
				}
			}
		}
		
		/// <summary>
		/// Goes through FontColor, so the protection check and the update of every cell happen
		/// there.
		/// </summary>
		public void SetFontColorRGB(int r, int g, int b)
		{
			this.FontColor = System.Drawing.Color.FromArgb(r, g, b);
		}
		
		/// <summary>
		/// The getter asks the current row font for its index in the workbook's color palette; the
		/// setter derives a pooled font from that index.
		/// </summary>
		public ushort FontColorIndex
		{
			get
			{
				return this.rowFont.GetColorIndex(this.worksheet.parentWorkbook.Colors);
			}
			set
			{
				this.EnsureCanFormatCells();
				this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.rowFont, value));
				
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FontColorIndex = value;
				}
			}
		}
		
		public FontEscapementType FontEscapement
		{
			get
			{
				return this.rowFont.Escapement;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(
				              new SpreadsheetFont(this.rowFont, 
				                                  value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FontEscapement = value;
				}
			}
		}
		
		public FontUnderlineStyle FontUnderline
		{
			get
			{
				return this.rowFont.Underline;
			}
			set
			{
                this.EnsureCanFormatCells(); 
				this.rowFont = this.worksheet.parentWorkbook.fonts.InternFont(
				                new SpreadsheetFont(this.rowFont, 
				                                    value));
                for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FontUnderline = value;
				}
			}
		}
		
		/// <summary>
		/// Replaces only the row format with the pooled equivalent of the given one; existing cells
		/// keep their formats, and only cells appended afterwards receive it.
		/// </summary>
		public ExtendedFormat CellFormat
		{
			get
			{
				return this.rowFormat;
			}
			set
			{
				this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(value);
			}
		}
		
		/// <summary>
		/// Each format setter builds a new ExtendedFormat from the current one and passes the
		/// current values of the sibling settings, so only the targeted setting changes; GetOrAdd
		/// then returns the pooled instance.
		/// </summary>
		public bool Locked
		{
			get
			{
				return this.rowFormat.IsLocked;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.rowFormat, value, this.rowFormat.IsHidden));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].Locked = value;
				}
			}
		}
		
		public bool HiddenFormula
		{
			get
			{
				return this.rowFormat.IsHidden;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.rowFormat, this.rowFormat.IsLocked, value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].HiddenFormula = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.AlignmentHorizontal AlignmentHorizontal
		{
			get
			{
				return this.rowFormat.HorizontalAlignment;
			}
			set
			{
                this.EnsureCanFormatCells();
                this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.rowFormat, value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].AlignmentHorizontal = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.AlignmentVertical AlignmentVertical
		{
			get
			{
				return this.rowFormat.VerticalAlignment;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.rowFormat, value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].AlignmentVertical = value;
				}
			}
		}

		/// <summary>
		/// Wrap, ShrinkToFit and the merge setting travel together in one constructor call, so the
		/// untouched two are passed through from the current format.
		/// </summary>
		public bool Wrap
		{
			get
			{
				return this.rowFormat.WrapText;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.ShrinkToFit, 
				                                                      this.rowFormat.MergeCells));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].Wrap = value;
				}
			}
		}
		
		public bool ShrinkToFit
		{
			get
			{
				return this.rowFormat.ShrinkToFit;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.WrapText, 
				                                                      value, 
				                                                      this.rowFormat.MergeCells));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].ShrinkToFit = value;
				}
			}
		}
		
		/// <summary>
		/// The getter reads IndentLevel, and the setter passes the new value in the first byte
		/// position with TextRotation carried over from the current format.
		/// </summary>
		public byte Rotation
		{
			get
			{
				return this.rowFormat.IndentLevel;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.TextRotation));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].Rotation = value;
				}
			}
		}
		
		/// <summary>
		/// The getter reads TextRotation, and the setter keeps IndentLevel and passes the new value
		/// in the second byte position.
		/// </summary>
		public byte Indent
		{
			get
			{
				return this.rowFormat.TextRotation;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.IndentLevel, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].Indent = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.ReadingOrder TextDirection
		{
			get
			{
				return this.rowFormat.ReadingOrder;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].TextDirection = value;
				}
			}
		}
		
		/// <summary>
		/// The four side border styles are rebuilt together; the three not being set are copied
		/// from the current row format.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.LineStyle LeftBorderStyle
		{
			get
			{
				return this.rowFormat.LeftBorderStyle;
				
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.RightBorderStyle, 
				                                                      this.rowFormat.TopBorderStyle, 
				                                                      this.rowFormat.BottomBorderStyle));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].LeftBorderStyle = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.LineStyle RightBorderStyle
		{
			get
			{
				return this.rowFormat.RightBorderStyle;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderStyle, 
				                                                      value, 
				                                                      this.rowFormat.TopBorderStyle, 
				                                                      this.rowFormat.BottomBorderStyle));
				for (int i = 0; i < this.cells.Count; i++)
				{
				    this.cells[i].RightBorderStyle = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.LineStyle TopBorderStyle
		{
			get
			{
				return this.rowFormat.TopBorderStyle;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderStyle, 
				                                                      this.rowFormat.RightBorderStyle, 
				                                                      value, 
				                                                      this.rowFormat.BottomBorderStyle));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].TopBorderStyle = value;
				}
			}
		}
		
		public Bytescout.Spreadsheet.Constants.LineStyle BottomBorderStyle
		{
			get
			{
				return this.rowFormat.BottomBorderStyle;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderStyle, 
				                                                      this.rowFormat.RightBorderStyle, 
				                                                      this.rowFormat.TopBorderStyle, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].BottomBorderStyle = value;
				}
			}
		}
		
		/// <summary>
		/// Diagonal direction flags, style and color share one constructor, so this setter carries
		/// over both direction flags and the color.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.LineStyle DiagonalBorderStyle
		{
			get
			{
				return this.rowFormat.DiagonalBorderStyle;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.DiagonalDown, 
				                                                      this.rowFormat.DiagonalUp, 
				                                                      value, 
				                                                      this.rowFormat.DiagonalBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].DiagonalBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Side border colors follow the same pattern as the side styles: all four are passed, with
		/// only the left one replaced.
		/// </summary>
		public System.Drawing.Color LeftBorderColor
		{
			get
			{
				return this.rowFormat.LeftBorderColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.RightBorderColor, 
				                                                      this.rowFormat.TopBorderColor, 
				                                                      this.rowFormat.BottomBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].LeftBorderColor = value;
				}
			}
		}
		
		public System.Drawing.Color RightBorderColor
		{
			get
			{
				return this.rowFormat.RightBorderColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderColor, 
				                                                      value, 
				                                                      this.rowFormat.TopBorderColor, 
				                                                      this.rowFormat.BottomBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].RightBorderColor = value;
				}
			}
		}
		
		public System.Drawing.Color TopBorderColor
		{
			get
			{
				return this.rowFormat.TopBorderColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderColor, 
				                                                      this.rowFormat.RightBorderColor, 
				                                                      value, 
				                                                      this.rowFormat.BottomBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].TopBorderColor = value;
				}
			}
		}
		
		public System.Drawing.Color BottomBorderColor
		{
			get
			{
				return this.rowFormat.BottomBorderColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.LeftBorderColor, 
				                                                      this.rowFormat.RightBorderColor, 
				                                                      this.rowFormat.TopBorderColor, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].BottomBorderColor = value;
				}
			}
		}
		
		public System.Drawing.Color DiagonalBorderColor
		{
			get
			{
				return this.rowFormat.DiagonalBorderColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.DiagonalDown, 
				                                                      this.rowFormat.DiagonalUp, 
				                                                      this.rowFormat.DiagonalBorderStyle, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].DiagonalBorderColor = value;
				}
			}
		}
		
		/// <summary>
		/// Only the down flag changes; up flag, style and color are taken from the current format.
		/// </summary>
		public bool IsDiagonalDownLine
		{
			get
			{
				return this.rowFormat.DiagonalDown;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.DiagonalUp, 
				                                                      this.rowFormat.DiagonalBorderStyle, 
				                                                      this.rowFormat.DiagonalBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].IsDiagonalDownLine = value;
				}
			}
		}
		
		public bool IsDiagonalUpLine
		{
			get
			{
				return this.rowFormat.DiagonalUp;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.DiagonalDown, 
				                                                      value, 
				                                                      this.rowFormat.DiagonalBorderStyle, 
				                                                      this.rowFormat.DiagonalBorderColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].IsDiagonalUpLine = value;
				}
			}
		}
		
		/// <summary>
		/// The pattern style is changed alone; back and fore colors are set through the properties
		/// that follow.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PatternStyle FillPattern
		{
			get
			{
				return this.rowFormat.PatternStyle;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FillPattern = value;
				}
			}
		}
		
		/// <summary>
		/// Back and fore colors are rebuilt as a pair, with the fore color kept from the current
		/// format.
		/// </summary>
		public System.Drawing.Color FillPatternBackColor
		{
			get
			{
				return this.rowFormat.PatternBackColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      value, 
				                                                      this.rowFormat.PatternForeColor));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FillPatternBackColor = value;
				}
			}
		}
		
		public System.Drawing.Color FillPatternForeColor
		{
			get
			{
				return this.rowFormat.PatternForeColor;
			}
			set
			{
                this.EnsureCanFormatCells();
				this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.PatternBackColor, 
				                                                      value));
				for (int i = 0; i < this.cells.Count; i++)
				{
					this.cells[i].FillPatternForeColor = value;
				}
			}
		}
		
		/// <summary>
		/// The getter looks up the format string for the row format's FormatIndex; the setter
		/// registers the string with AddCustomLocale and builds a format using the returned index
		/// and the current FontIndex. Cells already in the row are not updated.
		/// </summary>
		public string NumberFormat
		{
			get
			{
				return this.worksheet.parentWorkbook.objectTable.GetLocaleFormat(this.rowFormat.FormatIndex);
			}
			set
			{
                this.EnsureCanFormatCells();
			    ushort formatIndex = this.worksheet.parentWorkbook.objectTable.AddCustomLocale(value);
			    this.rowFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(
				                                   new ExtendedFormat(this.rowFormat, 
				                                                      this.rowFormat.FontIndex, 
				                                                      formatIndex));
			}
		}
		
		/// <summary>
		/// Copies the row for another worksheet: MemberwiseClone copies every field by reference,
		/// then the worksheet and the cell list are replaced with a new list of per-cell clones.
		/// rowFont, rowFormat and cellBuffer still reference the same objects as the source row.
		/// </summary>
		internal Row CloneForSheet(Worksheet wo)
		{
			Row clone = (Row) this.MemberwiseClone();
			clone.worksheet = wo;
			CellCollection clonedCells = new CellCollection();
			for (int i = 0; i < this.cells.Count; i++)
			{
				clonedCells.Add(this.cells[i].CloneForSheet(wo));
			}
			clone.cells = clonedCells;

			return clone;
		}

		/// <summary>
		/// Empties the cell list without changing the cached min and max or the recalculation
		/// flags.
		/// </summary>
		internal void ClearCells()
		{
			this.cells.Clear();
		}
		
		/// <summary>
		/// Finds the row's position by a reference search through the worksheet's row store, so the
		/// number shown is the list position rather than rowIndex; a row not in that store prints
		/// as RowNotFound.
		/// </summary>
		public override string ToString()
		{
			for (int i = 0; i < this.worksheet.Rows.rowStore.Count; i++)
			{
				if (this == this.worksheet.Rows[i])
				{
					return (this.worksheet.Name + "!Row" + i.ToString());
				}
			}

			return (this.worksheet.Name + "!RowNotFound");
		}
	}
}
