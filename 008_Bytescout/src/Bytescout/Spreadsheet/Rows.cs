/*
 * Keeps a worksheet's list of Row objects, growing it on demand whenever a row past the end is
 * read or set. Insert, Delete, CopyAndPaste and the two Sort overloads move or clone rows and then
 * rewrite row and cell rowIndex values and the sheet's CellRangeAddresses to match. Every grow or
 * edit path except Sort sets formatRecalc and the sheet's HasGridChanged flag. FirstFormatedRow
 * and LastFormatedRow rescan the rows only when formatRecalc is set. Insert and Delete check the
 * sheet's protection flags before changing anything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Represents one worksheet row object collection.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Rows : Bytescout.Spreadsheet.COM.IRows
	{
        Worksheet sheet;

		/// <summary>
		/// First and last row positions whose formatting differs from the defaults, or -1 when
		/// there are none; they are only current while formatRecalc is false.
		/// </summary>
		protected int min = -1;
		protected int max = -1;
		/// <summary>
		/// Starts true so that the first read of FirstFormatedRow or LastFormatedRow scans the
		/// rows.
		/// </summary>
		private bool formatRecalc = true;

        /// <summary>
        /// Array of Row objects.
        /// </summary>
        internal RowList rows = new RowList();

        internal Rows(Worksheet sheet)
		{
            this.sheet = sheet;
		}

		/// <summary>
		/// Gets the <see cref="Row"/> object in the specified zero-based
		/// index.
		/// </summary>
		/// <param name="Index">Index of the Row object.</param>
		/// <value>Row object</value>
		/// <returns>Row objectat specified zero-based index.</returns>
		public Row this[int Index]
		{
			get
			{
				// Reading past the end grows the list: with Count 3 and Index 5, Resize(3) appends
				// rows 3, 4 and 5, so even a read changes the collection.
				if (Index>=rows.Count)
				{
					Resize (Index-rows.Count+1);
					formatRecalc = true;
					sheet.HasGridChanged = true;
				}

				// The row's Index is rewritten on every read, which also covers rows placed by Set
				// or by sorting.
				rows [Index].Index = (ushort)Index;
 
				return rows [Index];
			}
		}
        /// <summary>
        /// Grows the list like the indexer, then replaces the slot; the stored row's own index
        /// fields are left as they are.
        /// </summary>
        internal void Set(int Index, Row row)
        {
            if (Index >= rows.Count)
            {
                Resize(Index - rows.Count + 1);
                formatRecalc = true;
                sheet.HasGridChanged = true;
            }

            rows[Index] = row;
        }

		/// <summary>
		/// Throws when the sheet is protected (protection == 1) and the InsertRows bit is not set
		/// in its protection parameters.
		/// </summary>
		private void CheckWP ()
		{
            Worksheet.wsProtectionParamsEnum m_wsP = sheet.wsProtectionParams;
			if (sheet.protection == 1 && (m_wsP & Worksheet.wsProtectionParamsEnum.InsertRows) != Worksheet.wsProtectionParamsEnum.InsertRows)
			{
				throw new SpreadsheetProtectionException (sr.InsertionProhibited);
			}
		}

		/// <summary>
		/// Same test for the DeleteRows bit, run before any row is removed.
		/// </summary>
		private void CheckDP ()
		{
            Worksheet.wsProtectionParamsEnum m_wsP = sheet.wsProtectionParams;
			if (sheet.protection == 1 && (m_wsP & Worksheet.wsProtectionParamsEnum.DeleteRows) != Worksheet.wsProtectionParamsEnum.DeleteRows)
			{
				throw new SpreadsheetProtectionException (sr.InsertionProhibited);
			}
		}

		/// <summary>
		/// Appends n rows, each built with its list position as its row number; n of zero or less
		/// adds nothing.
		/// </summary>
		internal void Resize (int n)
		{
            for (int i = 0; i < n; i++)
				rows.Add (new Row (sheet, rows.Count));
		}

		/// <summary>
		/// Inserts a row or rows.
		/// </summary>
		/// <param name="Index">Zero-based index of the row to insert.</param>
		/// <param name="RowCount">The number of rows to insert.</param>
		public void Insert (int Index, int RowCount)
		{
			CheckWP ();

			// Pads the list so that Index equals Count, which lets Insert append at the end.
			if (Index > rows.Count)
				Resize (Index - rows.Count);

			for(int t = 0; t < RowCount; t++)
			{
				// Each insert at Index pushes the previous one down, so the numbers are passed in
				// reverse. For Index 5 and RowCount 2, row 6 goes in first and row 5 is then
				// inserted in front of it.
				rows.Insert (Index, new Row (sheet, Index + RowCount - 1 - t));
			}

			// A range that spans Index grows at its end; a range starting at or after Index moves
			// down. Inserting 2 rows at 5 turns rows 3-8 into 3-10, and inserting at 3 turns them
			// into 5-10. Ranges ending above Index stay as they are.
			for (int j = 0; j < sheet.CellRangeAddresses.Count; j++)
			{
				if (Index <= sheet.CellRangeAddresses[j].LastRow)
					if (Index > sheet.CellRangeAddresses [j].FirstRow)
					{
						CellRangeAddress cr = sheet.CellRangeAddresses [j];
						cr.LastRow += RowCount;
						sheet.CellRangeAddresses [j] = cr;
					}
					else
					{
						CellRangeAddress cr = sheet.CellRangeAddresses [j];
						cr.FirstRow	+= RowCount;
						cr.LastRow += RowCount;
						sheet.CellRangeAddresses [j] = cr;
					}
			}

			// Rows after the inserted block, and their cells, take the new row numbers.
			for (int ind = Index + RowCount; ind < rows.Count; ind++)
			{
				rows[ind].rowIndex += RowCount;
				for (int s = 0; s < rows[ind].cells.Count; s++)
					rows[ind].cells[s].rowIndex += RowCount;
			}

			formatRecalc = true;
            sheet.HasGridChanged = true;
		}

		/// <summary>
		/// Inserts a row.
		/// </summary>
		/// <param name="Index">Zero-based index of the row to insert.</param>
		public void Insert (int Index)
		{
			Insert (Index, 1);			
		}

		/// <summary>
		/// Deletes a row range.
		/// </summary>
		/// <param name="First">Zero-based index of first row in a range to delete.</param>
		/// <param name="Last">Zero-based index of last row in a range to delete.</param>
		public void Delete (int First, int Last)
		{
			CheckDP ();

			// Removes from Last downward so earlier removals do not shift rows still to be
			// removed; positions past Count are skipped.
			for	(int i = Last; i >= First; i --)
			{
				if (i < rows.Count)
					rows.RemoveAt (i);
			}

			// Walks backwards because fully deleted ranges are removed during the walk. Deleting
			// rows 4-6 changes range 2-9 to 2-6, range 5-9 to 4-6 and range 2-5 to 2-3, and drops
			// range 4-5 completely.
			for (int i = sheet.CellRangeAddresses.Count - 1; i >= 0; i--)
			{
				if (First <= sheet.CellRangeAddresses[i].LastRow)
				{
					if (Last < sheet.CellRangeAddresses [i].FirstRow)
					{
						CellRangeAddress cr = sheet.CellRangeAddresses [i];
						cr.FirstRow -= Last - First + 1;
						cr.LastRow -= Last - First + 1;
						sheet.CellRangeAddresses [i] = cr;
					}
					else
						if (First > sheet.CellRangeAddresses [i].FirstRow)
					{
						CellRangeAddress cr = sheet.CellRangeAddresses [i];
						if (Last > cr.LastRow)
							cr.LastRow -= cr.LastRow - First + 1;
						else
							cr.LastRow -= Last - First + 1;
						sheet.CellRangeAddresses [i] = cr;
					}
					else
					{
						CellRangeAddress cr = sheet.CellRangeAddresses [i];
						if (Last < cr.LastRow)
						{
							cr.FirstRow = First;
							cr.LastRow -= Last - First + 1;
							sheet.CellRangeAddresses [i] = cr;
						}
						else
							sheet.CellRangeAddresses.RemoveAt (i);
					}
				}
			}

			// After removal, position First holds the first surviving row, so every row from there
			// on moves up by the deleted count.
			int offset = Last - First + 1;
			for (int ind = First; ind < rows.Count; ind++)
			{
				rows[ind].rowIndex -= offset;
				for (int s = 0; s < rows[ind].cells.Count; s++)
					rows[ind].cells[s].rowIndex -= offset;
			}

			formatRecalc = true;
            sheet.HasGridChanged = true;
		}

		/// <summary>
		/// Deletes a row.
		/// </summary>
		/// <param name="Index">Zero-based index of a row to delete.</param>
		public void Delete (int Index)
		{
			Delete (Index, Index);
		}

		/// <summary>
		/// Copies the cell range at the given row ranges to the specified
		/// row.
		/// </summary>
		/// <param name="First">Zero-based index of first row in a range to copy.</param>
		/// <param name="Last">Zero-based index of last row in a range to copy.</param>
		/// <param name="Dest">Zero-based index of destination row.</param>
		public void CopyAndPaste (int First, int Last, int Dest)
		{
			// When Dest is after First, rows are copied last-first so that overlapping source rows
			// are read before being overwritten. For First 2, Last 4 and Dest 3, the copies run
			// 4→5, 3→4, 2→3.
			int Shift = Dest - First;

			for (int k = 0; k <= Last - First; k ++)
			{
				int i = Dest > First ? Last - First - k : k;
				int index = Dest + i;
				Row r = rows[First + i].Clone (sheet);

				Set (index, r);

				// For each cell in the pasted row's column span that has a non-empty descriptor,
				// its formula references are moved by Shift rows and 0 columns, and
				// RelocateFormulasField is given the old and new descriptors.
				int j = rows[Dest + i].ColumnMin;
				while (j <= rows[Dest + i].ColumnMax)
				{
					byte[] s = rows[Dest + i].cells[j].descriptor;
					if (s != null)
						if (rows[Dest + i].cells[j].descriptor.Length>0)
						{
							byte[] prvi = rows[Dest + i].cells[j].descriptor;
							rows[Dest + i].cells[j].descriptor = Util.ShiftFormulas (rows[Dest + i].cells[j].descriptor, Shift, 0);
							rows[Dest + i].cells[j].RelocateFormulasField (prvi, rows[Dest + i].cells[j].descriptor);
						}

					j++;
				}
			}

			formatRecalc = true;
            sheet.HasGridChanged = true;
		}

		/// <summary>
		/// A row counts as formatted when its font, format, XF code or height (0x100 being the
		/// default) differs from the sheet or workbook default.
		/// </summary>
		private void FindNonempty ()
		{
			this.min = -1;
			this.max = -1;

			for (int w = 0; w < rows.Count; w++)
			{
				if (rows[w].font != sheet.parent.DefaultFont
					|| rows[w].format != sheet.parent.builtInCellStyleXF[0]
					|| rows[w].codXF_ != sheet.codXF
					|| rows[w].height != 0x100)
				{
					if (min > w || min == -1)
						min = w;
					if (max < w)
						max = w;
				}
			}
			this.formatRecalc = false;
		}
		public int FirstFormatedRow
		{
			get
			{
				// FindNonempty clears formatRecalc, so this loop runs at most once per read.
				while (formatRecalc)
				{
					FindNonempty ();
				}
				return min;
			}
		}
		public int LastFormatedRow
		{
			get
			{
				while (formatRecalc)
				{
					FindNonempty ();
				}
				return max;
			}
		}
		/// <summary>
		/// Each row is cloned against the new sheet. The copy's min and max are not carried over,
		/// and its formatRecalc starts true.
		/// </summary>
		internal Rows Clone (Worksheet shet)
		{
			Rows r = new Rows (shet);
			for (int j = 0; j < rows.Count; j ++)
			{
                RowList r1 = r.rows;
				Row r2 = rows[j].Clone (shet);
				r1.Add (r2);
			}
			return r;
		}

		/// <summary>
		/// Rows p..q are sorted on column key. When start and stop are both -1 or both 16384, whole
		/// Row objects are sorted. Otherwise only cells in columns start..stop are swapped between
		/// rows.
		/// </summary>
		internal void Sort (int key, SortOrder order, SortDataOption option, bool col, int p, int start, int q, int stop)
		{
			if ((start == -1 && stop == -1) || (start == 16384 && stop == 16384))
			{
				RowComparer r1 = new RowComparer (key, order, option, col);
				rows.Sort (p, q - p + 1, r1);

				// Конверзија индекса реда у књизи
				for (int rr = p; rr <= q; rr++)
				{
					this[rr].Index = (ushort)rr;
					for (int cc = 0; cc < this[rr].cells.Count; cc++)
					{
						this[rr][cc].rowIndex = rr;
					}
				}
				return;
			}

			// The key cells still carry their original rowIndex, which is used below to find which
			// row should come next.
			CellList cl = new CellList ();
			for (int m = p; m <= q; m++)
				cl.Add (this[m][key]);

			// Сортирање
			CellComparer c1 = new CellComparer (order, option, col);
			cl.Sort (c1);

			// Плаћање цене сортирања

			for (int i1 = 0; i1 < cl.Count; i1++)
			{
				int I = cl[i1].rowIndex;
				if (I != p +i1)
				{
					int j1 = p;
					while (I != this[j1][key].rowIndex)
						j1++;

					for (int j2 = start; j2 <= stop; j2++)
					{
						Cell ap = this[p+i1][j2];
				
						this[p + i1].SetCell (j2, this[j1][j2]);
                		this[j1].SetCell (j2, ap);
					}
				}
			}

			// Gives every cell in the sorted block its final row number.
			int rw = p;
			while (rw <= q)
			{
				int aa = start;
				while (aa <= stop)
				{
					this[rw][aa].rowIndex = rw;
					aa ++;
				}
				rw ++;
			}
		}

		internal void Sort (int firstkey, SortOrder firstOrder, SortDataOption firstType, int secondkey, SortOrder secondOrder, SortDataOption secondType, int thirdkey, SortOrder thirdOrder, SortDataOption thirdType, bool sortgrid, int p, int start, int q, int stop)
		{
			if ((start == -1 && stop == -1) || (start == 16384 && stop == 16384))
			{
				RowComparer r1 = new RowComparer (firstkey, firstOrder, firstType, secondkey, secondOrder, secondType, thirdkey, thirdOrder, thirdType, sortgrid);
				rows.Sort (p, q - p + 1, r1);

				// Конверзија индекса реда у књизи
				for (int rr = p; rr <= q; rr++)
				{
					this[rr].Index = (ushort)rr;
					for (int cc = 0; cc < this[rr].cells.Count; cc++)
					{
						this[rr][cc].rowIndex = rr;
					}
				}
				return;
			}

            // Builds a temporary Rows with one row per sorted row. Each temporary row holds only
            // that row's key cells, in key order, and its rowIndex records the source row.
            Rows dummyrow = new Rows(sheet); 
            dummyrow.Resize(q-p+1);

            for (int i = p; i <= q; i++)
            {
                dummyrow[i-p].rowIndex = i;
                if (firstkey > -1)
                {
                    dummyrow[i - p].cells.Add(this[i][firstkey]);
                }
                if (secondkey > -1)
                {
                    dummyrow[i - p].cells.Add(this[i][secondkey]);
                }
                if (thirdkey > -1)
                {
                    dummyrow[i - p].cells.Add(this[i][thirdkey]);
                }
            }
            // Maps the keys onto positions in the temporary rows, skipping keys of -1 and padding
            // to three. For firstkey 3, secondkey -1 and thirdkey 8 this gives [0, 1, -1].
            int numbOfKeys = 0;
            List<int> temp = new List<int>();
            if (firstkey > -1)
            {
                temp.Add(numbOfKeys);
                numbOfKeys++;
            }
            if (secondkey > -1)
            {
                temp.Add(numbOfKeys);
                numbOfKeys++;
            }
            if (thirdkey > -1)
            {
                temp.Add(numbOfKeys);
                numbOfKeys++;
            }

            while (temp.Count < 3)
            {
                temp.Add(-1);
            }
            RowComparer r2 = new RowComparer(temp[0], firstOrder, firstType, temp[1], secondOrder, secondType, temp[2], thirdOrder, thirdType, sortgrid);

            dummyrow.rows.Sort(0, dummyrow.rows.Count, r2);

			// Плаћање цене сортирања

            for (int i1 = 0; i1 < dummyrow.rows.Count; i1++)
            {
                int I = dummyrow[i1].rowIndex;
                if (I != p + i1)
                {
                    int j1 = p;
                    // The source row is found through the rowIndex of its cell in column start,
                    // which travels with each swap.
                    while (I != this[j1][start].rowIndex)
                        j1++;

                    for (int j2 = start; j2 <= stop; j2++)
                    {
                        Cell ap = this[p + i1][j2];

                        this[p + i1].SetCell(j2, this[j1][j2]);
                        this[j1].SetCell(j2, ap);
                    }
                }
            }

			int rw = p;
			while (rw <= q)
			{
                // Unlike the single-key overload, this pass also resets each Row's own rowIndex.
                rows[rw].rowIndex = rw;
				int aa = start;
				while (aa <= stop)
				{
					this[rw][aa].rowIndex = rw;
					aa ++;
				}
				rw ++;
			}		
		}
	}
}
