/*
 * Keeps a worksheet's Column objects in a list indexed by column position, and keeps each row's
 * cells and the merged ranges in step when columns are inserted, deleted, copied or sorted.
 * Reading or placing past the end of the list pads it with new Column objects, so indexing can
 * grow the collection. Insert and Delete first check the worksheet's protection bits, then save
 * cur_proj, set it to 0 for the rest of the call and restore it at the end. Each change that grows
 * or reshapes the list sets need_calc_cols and the worksheet's need_calc_dim, so the
 * formatted-column bounds and the sheet dimensions are recomputed on the next query. Sorting
 * reorders whole columns by swapping cells in every affected row.
 */
using System;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// The class that is a collection of worksheet <see cref="Column"/> objects.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class Columns : Bytescout.Spreadsheet.COM.IColumns
	{
		private Worksheet worksheet = null;
		/// <summary>
		/// Cached lowest and highest indices of columns whose format differs from the defaults;
		/// both are -1 when no column qualifies.
		/// </summary>
		protected int min = -1;
		protected int max = -1;

		/// <summary>
		/// Dirty flag for min and max; it is cleared only by CalculateFormattedColumns.
		/// </summary>
		private bool need_calc_cols = true;

		internal ColumnList columns = new ColumnList();

		internal Columns(Worksheet ws)
		{
			this.worksheet = ws;
		}

		/// <summary>
		/// Use this method to access particular column.
		/// </summary>
		public Column this[int Index]
		{
			// Reading an index past the end appends new columns until it exists; for example, with
			// Count 3, this[5] adds columns 3, 4 and 5. CellIndex is cast to ushort, so indices
			// above 65535 wrap.
			get
			{
				if (Index <= columns.Count - 1)
				{
					columns[Index].CellIndex = (ushort)Index;
					return columns[Index];
				}
				else
				{
					while (Index > columns.Count - 1)
					{
						columns.Add(new Column(this.worksheet, columns.Count));
					}

					columns[Index].CellIndex = (ushort)Index;
					need_calc_cols = true;
					this.worksheet.need_calc_dim = true;
				}
				return columns[Index];
			}
		}

		/// <summary>
		/// Replaces the column at an existing index, or pads and appends so that c lands at Index.
		/// For example, with Count 2 and Index 4, columns 2 and 3 are created, then c is added at
		/// 4. Only the growth path marks the caches dirty.
		/// </summary>
		internal void PutAt(int Index, Column c)
		{
			if (Index <= columns.Count - 1)
			{
				columns[Index] = c;
				columns[Index].CellIndex = (ushort)Index;
			}
			else
			{
				// The loop stops at Count == Index, not Index + 1, so the following Add puts c
				// exactly at Index.
				while (Index > columns.Count)
				{
					columns.Add(new Column(this.worksheet, columns.Count));
				}
				columns.Add(c);
				columns[Index].CellIndex = (ushort)Index;
				need_calc_cols = true;
				this.worksheet.need_calc_dim = true;
			}
		}

		/// <summary>
		/// Applies only when cur_proj is 1; the operation is allowed when bit 0x20 of protect is
		/// set, and otherwise it throws.
		/// </summary>
		private void CheckProtectionInsertDelete()
		{
			if(this.worksheet.cur_proj == 1)
			{
				if ((this.worksheet.protect & 0x20) != 0x20)
				{
					throw new SpreadsheetProtectionException(SpreadsheetProtectionException.SHEET_IS_PROTECTED);
				}
			}
		}

		/// <summary>
		/// Same check as for insert, but deletion requires bit 0x100.
		/// </summary>
		private void CheckProtectionDelete()
		{
			if (this.worksheet.cur_proj == 1)
			{
				if ((this.worksheet.protect & 0x100) != 0x100)
				{
					throw new SpreadsheetProtectionException(SpreadsheetProtectionException.SHEET_IS_PROTECTED);
				}
			}
		}

		/// <summary>
		/// Use this method to insert columns. If the Index property is greater than the
		/// range of existing column indices, columns are added to the collection.
		/// </summary>
		/// <param name="Index">The zero-based index of the column the value is in.</param>
		/// <param name="ColumnCount">The count of columns to insert.</param>
		public void Insert(int Index, int ColumnCount)
		{
			CheckProtectionInsertDelete();
			ushort cur_proj = this.worksheet.cur_proj;

			// cur_proj stays 0 until the end of the method, where the saved value is put back.
			this.worksheet.cur_proj = 0;

			for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
			{
                // A row whose cells all end before Index has nothing to shift. Instead, every cell
                // from ColumnMax+1 to Index+ColumnCount-1 is read through the row indexer, and the
                // result is discarded.
                if (this.worksheet.Rows[i].ColumnMax < Index)
                {
                    for (int j = this.worksheet.Rows[i].ColumnMax + 1; j < Index + ColumnCount; j++)
                    {
                        Cell tmp = this.worksheet.Rows[i][j];
                    }
                }
                else
                {
                    this.worksheet.Rows[i].InsertCell(Index, ColumnCount);
                }

				// The new cells take the row's style and number format when these differ from the
				// workbook's first entries.
				for (int j = Index; j < Index + ColumnCount; j++)
				{
					if (this.worksheet.Rows[i].style_index != this.worksheet.workbook.cell_style_xfs[0])
					{
						this.worksheet.Rows[i][j].style_index = this.worksheet.Rows[i].style_index;
					}
					if (this.worksheet.Rows[i].format_index != this.worksheet.workbook.number_formats[0])
					{
                        this.worksheet.Rows[i][j].format_index = this.worksheet.Rows[i].format_index;
					}
				}

			}

			// When Index is at or past the end, the list is padded up to Index+ColumnCount
			// inclusive. For example, Count 2, Index 4 and ColumnCount 2 add five columns, giving
			// Count 7.
			if(this.columns.Count <= Index)
			{
				for(int i = this.columns.Count; i <= Index + ColumnCount; i++)
				{
					columns.Add(new Column(this.worksheet, columns.Count));
				}
			}
			else
			{
				for(int i = 0; i < ColumnCount; i++)
				{
					columns.Insert(Index + i, new Column(this.worksheet, Index + i));
				}
			}

			// Ranges ending before Index are left alone. A range that Index falls strictly inside
			// is widened; one starting at or after Index is shifted. For example, merge 2..5 with
			// 2 columns inserted at 3 becomes 2..7, and with 2 inserted at 1 it becomes 4..7.
			for (int i = 0; i < this.worksheet.mergedCells.Count; i++)
			{
				if (Index <= this.worksheet.mergedCells[i].LastColumn)
				{
					if (Index > this.worksheet.mergedCells[i].FirstColumn)
					{
						BaseClasses.CellRangeAddress range = this.worksheet.mergedCells[i];
						range.LastColumn = range.LastColumn + ColumnCount;
						this.worksheet.mergedCells[i] = range;
					}
					else
					{
						BaseClasses.CellRangeAddress range = this.worksheet.mergedCells[i];
						range.FirstColumn = range.FirstColumn + ColumnCount;
						range.LastColumn = range.LastColumn + ColumnCount;
						this.worksheet.mergedCells[i] = range;
					}
				}
			}

			// Columns after the inserted block have their stored column number raised to match
			// their new position.
			for (int i = Index + ColumnCount; i < columns.Count; i++)
			{
				columns[i].column += ColumnCount;
			}

			this.worksheet.cur_proj = (ushort)cur_proj;
			need_calc_cols = true;
			this.worksheet.need_calc_dim = true;
		}

		/// <summary>
        /// Use this method to insert one column. If the Index property is greater than the
		/// range of existing column indices, columns are added to the collection.
		/// </summary>
		/// <param name="Index">The zero-based index of the column the value is in.</param>
		public void Insert(int Index)
		{
			Insert(Index, 1);
		}

        /// <summary>
        /// Use this method to delete columns.
        /// </summary>
        /// <param name="First">The zero-based index of the column the deleting starts from.</param>
        /// <param name="Last">The zero-based last index of the columns to be deleted.</param>
        public void Delete(int First, int Last)
        {
            CheckProtectionDelete();
            ushort cur_proj = this.worksheet.cur_proj;

            this.worksheet.cur_proj = 0;

            for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
            {
                // Rows that end before First are untouched. A row ending inside First..Last is
                // trimmed from First to its own ColumnMax.
                if (Last <= this.worksheet.Rows[i].ColumnMax)
                {
                    this.worksheet.Rows[i].DeleteCell(First, Last);
                }
                else if (First <= this.worksheet.Rows[i].ColumnMax)
                {
                    this.worksheet.Rows[i].DeleteCell(First, this.worksheet.Rows[i].ColumnMax);
                }
            }

			// The loop runs backwards because RemoveAt shifts the later entries.
			for (int i = this.worksheet.mergedCells.Count - 1; i >= 0; i--)
			{
				if (First <= this.worksheet.mergedCells[i].LastColumn)
				{
					// The range lies wholly after the deleted block and slides left; deleting 3..5
					// moves 8..10 to 5..7.
					if (Last < this.worksheet.mergedCells[i].FirstColumn)
					{
						BaseClasses.CellRangeAddress range = this.worksheet.mergedCells[i];
						range.FirstColumn = range.FirstColumn - (Last - First + 1);
						range.LastColumn = range.LastColumn - (Last - First + 1);
						this.worksheet.mergedCells[i] = range;
					}
					else if (First > this.worksheet.mergedCells[i].FirstColumn)
					{
						BaseClasses.CellRangeAddress range = this.worksheet.mergedCells[i];
						if (Last > range.LastColumn)
						{
							range.LastColumn = range.LastColumn - (range.LastColumn - First + 1);
						}
						else
						{
							range.LastColumn = range.LastColumn - (Last - First + 1);
						}
						this.worksheet.mergedCells[i] = range;
					}
					else
					{
						// The range starts inside First..Last. If it reaches past Last it is kept
						// from First (4..9 with 3..5 deleted becomes 3..6); otherwise it is
						// removed entirely.
						BaseClasses.CellRangeAddress range = this.worksheet.mergedCells[i];
						if (Last < range.LastColumn)
						{
							range.FirstColumn = First;
							range.LastColumn = range.LastColumn - (Last - First + 1);
							this.worksheet.mergedCells[i] = range;
						}
						else
						{
							this.worksheet.mergedCells.RemoveAt(i);
						}
					}
				}
			}

			// move is Last - First + 1, the number of columns removed. For
			// example, deleting 3..5 gives move = 3. Row.DeleteCell has already shifted the cells.
			int move = Last - First + 1;
			// Removal goes from the end downwards and is clamped to Count-1, so a block reaching
			// past the list removes only the columns that exist.
			for (int i = Math.Min(Last, columns.Count - 1); i >= First; i--)
			{
				columns.RemoveAt(i);
			}

			// The columns that shift down into First and beyond get their stored column number
			// lowered by the removed count.
			for (int i = First; i < columns.Count; i++)
			{
				columns[i].column -= move;
			}

            this.worksheet.cur_proj = (ushort)cur_proj;
            need_calc_cols = true;
			this.worksheet.need_calc_dim = true;
        }

		/// <summary>
		/// Use this method to delete one column.
		/// </summary>
		/// <param name="Index">The zero-based index of the column the deleting starts from.</param>
		public void Delete(int Index)
		{
			Delete(Index, Index);
		}

		/// <summary>
		/// Use this method to copy range of columns to another place.
		/// </summary>
		/// <param name="First">The zero-based first index of the range to be copied.</param>
		/// <param name="Last">The zero-based last index of the range to be croied.</param>
		/// <param name="Dest">The zero-based index of the first column of the copied range.</param>
		public void CopyAndPaste(int First, int Last, int Dest)
		{
			// When move is positive, the loop below copies from the last source column backwards.
			// With an overlap, each source column is then read before it is overwritten. For
			// example, with First 2, Last 4 and Dest 3, the order is 4→5, 3→4, 2→3.
			int move = Dest - First;

            for (int n = 0; n <= Last - First; n++)
            {
                int i = move > 0 ? Last - First - n : n;
                int index = Dest + i;
                // this[First + i] creates the source column if the list is shorter than that
                // index.
                Column col = this[First + i].Clone(this.worksheet);
				this.PutAt(index, col);
				// Only rows inside the used range whose cells span the source column get a cloned
				// cell at the destination.
				for (int j = this.worksheet.UsedRangeRowMin; j <= this.worksheet.UsedRangeRowMax; j++)
				{
					if (this.worksheet.Rows[j].ColumnMin <= First + i)
					{
						if (this.worksheet.Rows[j].ColumnMax >= First + i)
						{
							this.worksheet.Rows[j].PutAt(Dest + i, this.worksheet[j, First + i].Clone(this.worksheet));
							if (this.worksheet[j, Dest + i].cell_value != null && this.worksheet[j, Dest + i].cell_value.Length > 0)
							{
								byte[] tmp = this.worksheet[j, Dest + i].cell_value;
								this.worksheet[j, Dest + i].cell_value = Utils.ArrayCopy(this.worksheet[j, First + i].cell_value, 0, move);
								this.worksheet[j, Dest + i].SetCellValue(tmp, this.worksheet[j, Dest + i].cell_value);
							}

						}
					}
				}
			}
			this.worksheet.need_calc_dim = true;
		}

		/// <summary>
		/// A column counts as formatted when its font, its number format or its pseudo value
		/// differs from the workbook or worksheet default. For example, if only columns 2 and 7
		/// differ, min is 2 and max is 7.
		/// </summary>
		private void CalculateFormattedColumns()
		{
			min = -1;
			max = -1;
			for (int i = 0; i < this.columns.Count; i++)
			{
				if (this.columns[i].font != this.worksheet.workbook.DefaultFont ||
					this.columns[i].format_index != this.worksheet.workbook.number_formats[0] ||
					this.columns[i].pseudo != this.worksheet.pseudo)
				{
					if (min > i || min == -1)
					{
						min = i;
					}
					if (max < i)
					{
						max = i;
					}
				}
			}
			need_calc_cols = false;
		}

		/// <summary>
		/// Gets the first column with non-default format.
		/// </summary>
		public int FirstFormatedColumn
		{
			// Lazy: the scan runs only when a change has marked the cache dirty since the last
			// query.
			get
			{
				if (need_calc_cols)
				{
					CalculateFormattedColumns();
				}
				return min;
			}
		}

		/// <summary>
		/// Gets the last column with non-default format.
		/// </summary>
		public int LastFormatedColumn
		{
			get
			{
				if (need_calc_cols)
				{
					CalculateFormattedColumns();
				}
				return max;
			}
		}

		/// <summary>
		/// Each column is cloned for the target. The new collection starts with need_calc_cols set,
		/// so its bounds are computed on first use.
		/// </summary>
		internal Columns Clone(Worksheet Target)

		{
			Columns target = new Columns(Target);
			for (int i = 0; i < this.columns.Count; i++)
			{
				target.columns.Add(this.columns[i].Clone(Target));
			}
			return target;
		}

		internal void Sort(int Key, Constants.SortOrder Order, SortDataOption DataOption, bool Case, int FirstRow, int FirstCol, int LastRow, int LastCol)
		{
			// Key is a row index. The cells of that row in FirstCol..LastCol are collected into a
			// separate list, which is sorted without touching the sheet.
			CellList cells = new CellList();

			for (int i = FirstCol; i <= LastCol; i++)
			{
				cells.Add(this.worksheet.Rows[Key][i]);
			}

			ColumnSortRowComparer comparer = new ColumnSortRowComparer(Order, DataOption, Case);
			cells.Sort(comparer);

			int start = FirstRow;
			int end = LastRow;
			bool resort = false;
			// Both bounds at -1, or both at 1048576, select every row. In that case the Column
			// objects are also swapped, with the list first padded to LastCol.
			if ((FirstRow == -1 && LastRow == -1) || (FirstRow == 1048576 && LastRow == 1048576))
			{
				start = 0;
				end = this.worksheet.Rows.rows.Count - 1;
				if (this.columns.Count >= FirstCol)
				{
					resort = true;
					while (this.columns.Count <= LastCol)
					{
						this.columns.Add(new Column(worksheet, columns.Count));
					}
				}
			}

			for (int i = 0; i < cells.Count; i++)
			{
                // Swapped cells keep their original column_index until the final stamping loop.
                // The scan therefore finds where the wanted cell currently sits. For example, with
                // key values C, A, B at columns 0..2, the first swap exchanges 0 and 1 (A, C, B),
                // and the next exchanges 1 and 2 (A, B, C).
                int new_key = cells[i].column_index;
				if (new_key != FirstCol + i)
				{
					int j = FirstCol;
					while (new_key != this.worksheet.Rows[Key][j].column_index)
					{
						j++;
					}

					// The same swap is applied to every row in start..end, so whole columns move
					// together.
					for (int k = start; k <= end; k++)
					{
						Cell tmp = this.worksheet.Rows[k][FirstCol + i];
						this.worksheet.Rows[k].PutAt(FirstCol + i, this.worksheet.Rows[k][j]);
						this.worksheet.Rows[k].PutAt(j, tmp);
					}
					if (resort)
					{
						Column tmp_col = this[FirstCol + i];
						this.PutAt(FirstCol + i, this[j]);
						this.PutAt(j, tmp_col);
					}
				}
			}

			// After the swaps, every cell in the range is stamped with its new column index.
			// Column CellIndex is updated too when the Column objects were moved.
			for (int i = FirstCol; i <= LastCol; i++)
			{
				if (resort)
				{
					this[i].CellIndex = (ushort)i;
				}
				for (int j = start; j <= end; j++)
				{
					this.worksheet.Rows[j][i].column_index = i;
				}
			}
		}

		internal void Sort(int Key, Constants.SortOrder Order, SortDataOption DataOption, int Key2, Constants.SortOrder Order2, SortDataOption DataOption2, int Key3, Constants.SortOrder Order3, SortDataOption DataOption3, bool Case, int FirstRow, int FirstCol, int LastRow, int LastCol)
		{
			// Builds one temporary row per column in the range. Each holds that column's cells
			// from the key rows that are given (Key, Key2, Key3 not -1), and new_col_index records
			// the original column.
			Rows rows1 = new Rows(this.worksheet);
			int rfc = LastCol - FirstCol + 1;
			rows1.Add(rfc);
			for (int i = FirstCol; i <= LastCol; i++)
			{
				rows1[i - FirstCol].new_col_index = i;
				if (Key > -1)
				{
					rows1[i - FirstCol].cells.Add(this.worksheet.Rows[Key][i]);
				}
				if (Key2 > -1)
				{
					rows1[i - FirstCol].cells.Add(this.worksheet.Rows[Key2][i]);
				}
				if (Key3 > -1)
				{
					rows1[i - FirstCol].cells.Add(this.worksheet.Rows[Key3][i]);
				}
			}
			// Each key that is given takes the next slot in the cells lists, and missing slots are
			// -1. For example, with only Key and Key3 set, parameters are 0, 1 and -1.
			IntList parameters = new IntList();
			if (Key > -1)
			{
				parameters.Add(parameters.Count);
			}
			if (Key2 > -1)
			{
				parameters.Add(parameters.Count);
			}
			if (Key3 > -1)
			{
				parameters.Add(parameters.Count);
			}
			while (parameters.Count < 3)
			{
				parameters.Add(-1);
			}
			ColumnsSortRowComparer comparer = new ColumnsSortRowComparer(
				parameters[0], Order, DataOption,
				parameters[1], Order2, DataOption2,
				parameters[2], Order3, DataOption3, Case);

			rows1.rows.Sort(0, rows1.rows.Count, comparer);
			int start = FirstRow;
			int end = LastRow;
			bool resort = false;
			if ((FirstRow == -1 && LastRow == -1) || (FirstRow == 1048576 && LastRow == 1048576))
			{
				start = 0;
				end = this.worksheet.Rows.rows.Count - 1;
				if (this.columns.Count >= FirstCol)
				{
					resort = true;
					while (this.columns.Count <= LastCol)
					{
						this.columns.Add(new Column(worksheet, columns.Count));
					}
				}
			}

			for (int i = 0; i < rows1.rows.Count; i++)
			{
                // new_col_index is the original column that belongs at position FirstCol+i. Its
                // current position is found by scanning row Key, as in the single-key sort.
                int new_key = rows1[i].new_col_index;
				if (new_key != FirstCol + i)
				{
					int j = FirstCol;
					while (new_key != this.worksheet.Rows[Key][j].column_index)
					{
						j++;
					}
					for (int k = start; k <= end; k++)
					{
						Cell tmp = this.worksheet.Rows[k][FirstCol + i];
						this.worksheet.Rows[k].PutAt(FirstCol + i, this.worksheet.Rows[k][j]);
						this.worksheet.Rows[k].PutAt(j, tmp);
					}
					if (resort)
					{
						Column tmp_col = this[FirstCol + i];
						this.PutAt(FirstCol + i, this[j]);
						this.PutAt(j, tmp_col);
					}
				}
			}

			for (int i = FirstCol; i <= LastCol; i++)
			{
				if (resort)
				{
					this[i].CellIndex = (ushort)i;
				}
				for (int j = start; j <= end; j++)
				{
					this.worksheet.Rows[j][i].column_index = i;
				}
			}
		}
	}
}
