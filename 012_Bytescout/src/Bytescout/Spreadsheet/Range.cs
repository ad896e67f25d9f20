using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Each instance holds one rectangle. A multi-area reference is a set of instances reached
	/// through Areas, whose first entry is the instance the caller holds, so members that read only
	/// this object's bounds describe the first area.
	/// </summary>
	public class Range : Bytescout.Spreadsheet.COM.IRange
	{
		/// <summary>
		/// Worksheet that owns the cells. Every read and write goes through it, and its
		/// mergeRegions list is consulted and edited by the constructors, Merge, UnMerge and
		/// CopyInto.
		/// </summary>
		private Worksheet document;
		/// <summary>
		/// Row bounds are zero-based and inclusive, since addresses print them plus one. When both
		/// row bounds are -1 the range stands for whole columns, and when both column bounds are -1
		/// it stands for whole rows.
		/// </summary>
		private int firstRow;
		private int lastRow;
		private int firstColumn;
		private int lastColumn;
		/// <summary>
		/// Every constructor adds the new instance to this collection before any other area, which
		/// is why Areas[0] is always the object itself.
		/// </summary>
		private Bytescout.Spreadsheet.Areas areas = new Bytescout.Spreadsheet.Areas();

		// Construction

		private Range(Range Source)
		{
			// Builds an empty placeholder on the same sheet as Source, with all four bounds set to
			// -1 and itself as its only area.
			areas.AddArea(this);
			this.document = Source.document;
			firstRow = -1;
			lastRow = -1;
			firstColumn = -1;
			lastColumn = -1;
		}

		/// <summary>
		/// Parses an A1-style reference that may contain commas, spaces and brackets. An empty
		/// parse result raises a plain Exception, and malformed text fails earlier inside
		/// ConvertRange with SpreadsheetReferenceException.
		/// </summary>
		internal Range(string A1Reference, Worksheet sheet)
		{
			// Replaces the collection made by the field initializer, so the areas of this instance
			// start from an empty list.
			this.areas = new Bytescout.Spreadsheet.Areas();

			document = sheet;
			CellRangeList tempRanges = ConvertRange(A1Reference);
			if (tempRanges.Count == 0)
				throw new Exception();

			// Only the first parsed rectangle is widened or checked against merged cells here.
			// Each later rectangle goes through the same check inside the constructor that creates
			// its own Range.
			Bytescout.Spreadsheet.BaseClasses.CellRangeAddress tempRange = FixMergedRange(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(tempRanges[0].FirstRow, tempRanges[0].LastRow, tempRanges[0].FirstColumn, tempRanges[0].LastColumn), sheet);

			firstRow = tempRange.FirstRow;
			lastRow = tempRange.LastRow;
			firstColumn = tempRange.FirstColumn;
			lastColumn = tempRange.LastColumn;

			// instance of Range is added to Area collection
			areas.AddArea(this);

			// The remaining rectangles become separate Range objects on the same sheet, kept in
			// parse order after this instance, so Areas[1] onward follow the reference from left
			// to right.
			for (int i = 1; i < tempRanges.Count; i++)
				areas.AddArea(new Range(tempRanges[i].FirstRow, tempRanges[i].LastRow, tempRanges[i].FirstColumn, tempRanges[i].LastColumn, sheet));
		}

		/// <summary>
		/// Convenience overload that packs the four bounds into a CellRangeAddress and takes the
		/// same merge-aware path.
		/// </summary>
		internal Range(int firstRow, int lastRow, int firstColumn, int lastColumn, Worksheet sheet)
			: this(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn), sheet)
		{
			
		}

		internal Range(Bytescout.Spreadsheet.BaseClasses.CellRangeAddress range, Worksheet sheet)
		{
			// instance of Range is added to Area collection
			areas.AddArea(this);

			Bytescout.Spreadsheet.BaseClasses.CellRangeAddress tempRange = FixMergedRange(range, sheet);

			document = sheet;
			firstRow = tempRange.FirstRow;
			lastRow = tempRange.LastRow;
			firstColumn = tempRange.FirstColumn;
			lastColumn = tempRange.LastColumn;
		}

		/// <summary>
		/// Joins the absolute A1 text of every area with ", ". For example, areas at rows 0..1 and
		/// row 4 give "$X$1:$Y$2, $Z$5", where the column letters come from
		/// CellConversionHelper.ToColumnName.
		/// </summary>
		public string Address()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(this.Areas[0].GetA1Reference());
			for (int i = 1; i < this.Areas.Count; i++)
			{
				sb.Append(", ");
				sb.Append(this.Areas[i].GetA1Reference());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Same joining as Address() but with caller-chosen absolute markers. Each flag is
		/// forwarded unchanged to GetA1Reference for every area.
		/// </summary>
		public string Address(bool RowAbsolute, bool ColumnAbsolute, bool External)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(this.Areas[0].GetA1Reference(RowAbsolute, ColumnAbsolute, External));
			for (int i = 1; i < this.Areas.Count; i++)
			{
				sb.Append(", ");
				sb.Append(this.Areas[i].GetA1Reference(RowAbsolute, ColumnAbsolute, External));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Default form used by Address(): both rows and columns carry the "$" marker.
		/// </summary>
		private string GetA1Reference()
		{
			return GetA1Reference(true, true, false);
		}

		/// <summary>
		/// Chooses one of four text shapes from the bounds, in this order: whole columns, whole
		/// rows, single cell, rectangle. Rows are printed one-based. For example, rows 4..9 with
		/// both column bounds at -1 and RowAbsolute set give "$5:$10".
		/// </summary>
		private string GetA1Reference(bool RowAbsolute, bool ColumnAbsolute, bool External)
		{
			StringBuilder sb = new StringBuilder();

			// Whole columns
			if (firstRow == -1 && lastRow == -1)
			{
				if (ColumnAbsolute)
					sb.Append("$");
				sb.Append(CellConversionHelper.ToColumnName(firstColumn));
				sb.Append(":");
				if (ColumnAbsolute)
					sb.Append("$");
				sb.Append(CellConversionHelper.ToColumnName(lastColumn));
				return sb.ToString();
			}

			// Whole rows
			if (firstColumn == -1 && lastColumn == -1)
			{
				if (RowAbsolute)
					sb.Append("$");
				// firstRow is zero-based, so row index 4 prints as "5".
				sb.Append((firstRow + 1).ToString());
				sb.Append(":");
				if (RowAbsolute)
					sb.Append("$");
				sb.Append((lastRow + 1).ToString());
				return sb.ToString();
			}

			// Single Cell
			if (firstRow == lastRow && firstColumn == lastColumn)
			{
				if(ColumnAbsolute)
					sb.Append("$");
				sb.Append(CellConversionHelper.ToColumnName(firstColumn));
				if (RowAbsolute)
					sb.Append("$");
				sb.Append((firstRow + 1).ToString());
				return sb.ToString();
			}

			// Not a single cell, and not rows only and not columns only
			if (ColumnAbsolute)
				sb.Append("$");
			sb.Append(CellConversionHelper.ToColumnName(firstColumn));
			if (RowAbsolute)
				sb.Append("$");
			sb.Append((firstRow + 1).ToString());
			sb.Append(":");
			if (ColumnAbsolute)
				sb.Append("$");
			sb.Append(CellConversionHelper.ToColumnName(lastColumn));
			if (RowAbsolute)
				sb.Append("$");
			sb.Append((lastRow + 1).ToString());

			return sb.ToString();
		}

		// Properties	

		public Bytescout.Spreadsheet.Areas Areas			
		{
			// The collection always holds at least this instance, so Areas[0] is valid in every
			// member that uses it.
			get  { return areas; }
		}

		public int Column			
		{
			// Taken from the first area only, even when the range has several areas.
			get { return this.Areas[0].firstColumn; }
		}

		public Bytescout.Spreadsheet.Range	Columns			
		{
			// Builds a new whole-column range spanning the first area's columns. Its rows are -1,
			// so its address takes the "$X:$Y" form.
			get { return new Range(-1, -1, this.Areas[0].firstColumn, this.Areas[0].lastColumn, document); }
		}

		/// <summary>
		/// Counts cells. A single whole-column or whole-row area is counted as the number of
		/// columns or rows instead. Otherwise the row count times the column count of each area is
		/// summed, so a 2x3 area plus a single cell gives 6 + 1 = 7.
		/// </summary>
		public int Count			
		{
			get 
			{
				if (this.Areas.Count == 1)
				{
					// whole columns
					if (firstRow == -1 && lastRow == -1)
						return lastColumn - firstColumn + 1;

					// whole rows
					if (firstColumn == -1)
						if (lastColumn == -1)
							return lastRow - firstRow + 1;												
				}

				int res = 0;

				for (int i = 0; i < this.Areas.Count; i++)
					res += (this.Areas[i].lastRow - this.Areas[i].firstRow + 1) * (this.Areas[i].lastColumn - this.Areas[i].firstColumn + 1);

				return res; 
			}
		}

		public int Row			
		{
			// First row of the first area, zero-based.
			get { return this.Areas[0].firstRow; }
		}

		public Bytescout.Spreadsheet.Range	Rows			
		{
			// Builds a new whole-row range over the first area's rows. Its columns are -1, so its
			// address takes the "$5:$10" form.
			get { return new Range(this.Areas[0].firstRow, this.Areas[0].lastRow, -1, -1, document); }
		}

		/// <summary>
		/// Gives other library types access to the sheet this range writes into.
		/// </summary>
		internal Worksheet OwnerSheet
		{
			get 
			{
				return this.document;
			}
			
		}

		/// <summary>
		/// Write-only. The same value is assigned to every cell of every area through AssignValue,
		/// visiting the rows top to bottom and the columns left to right inside each row.
		/// </summary>
		public System.Object Value			
		{
			set 
			{
				for(int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).AssignValue(value);
				}
			}
		}

		/// <summary>
		/// Write-only. Sets the same HTML text on every covered cell, leaving each cell's own
		/// ValueAsHTML setter to interpret it.
		/// </summary>
		public string ValueAsHTML			
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).ValueAsHTML  = value;
				}
			}
		}

		/// <summary>
		/// Write-only. The identical formula text is stored in every cell, without any per-cell
		/// shifting of references, unlike the token offsetting that CopyInto performs.
		/// </summary>
		public string Formula			
		{
			set 
			{
				for(int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
					for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						document.Cell(j, k).Formula = value;
				}
			}
		}

		/// <summary>
		/// Read straight from this instance's fields, so in a multi-area range these four describe
		/// only the first area.
		/// </summary>
		public int TopRowIndex			
		{
			get { return firstRow; }
		}

		public int BottomRowIndex			
		{
			get { return lastRow; }
		}

		public int LeftColumnIndex			
		{
			get { return firstColumn; }
		}

		public int RightColumnIndex			
		{
			get { return lastColumn; }
		}

		/// <summary>
		/// Copies this instance's rectangle so that its top-left cell lands at (row, col), cloning
		/// each source cell and shifting formula references by the same offset. Traversal runs
		/// backwards along an axis when the destination lies further along it, so overlapping
		/// source cells are read before they are overwritten. For example, rows 0..2 copied to row
		/// 1 give rowOffset 1, and the rows are processed as 2, 1, 0.
		/// </summary>
		public void CopyInto(int row, int col)			
		{
			int rowOffset = row - firstRow;
			int colOffset = col - firstColumn;
			for (int ri = 0; ri <= lastRow - firstRow; ri++)
			{
				// When rowOffset is positive, i counts down from the last relative row to 0.
				// Otherwise it counts up from 0.
				int i = rowOffset > 0 ? lastRow - firstRow - ri : ri;
				for (int cj = 0; cj <= lastColumn - firstColumn;  cj++)
				{
					int j = colOffset > 0 ? lastColumn - firstColumn - cj : cj;
					Bytescout.Spreadsheet.Row r = document.Rows[row + i];
					int currCol = col + j;
					// The source cell is cloned before the destination slot is replaced, so
					// copying a cell onto itself still reads the original data.
					Cell currFormat = this.document[firstRow + i, firstColumn + j].CloneForSheet(document);
					r.SetCell(currCol, currFormat);
					// The clone is already in place, so a destination with formula bytes gets a
					// version of the source formula whose references are offset by rowOffset and
					// colOffset. The old and new bytes are then passed to UpdateFormulaReferences.
					if (document[row + i, col + j].formulaBytes != null && document[row + i, col + j].formulaBytes.Length > 0)
					{
						byte[] oldFormula = document[row + i, col + j].formulaBytes;
						document[row + i, col + j].formulaBytes = FormulaCompiler.OffsetRefTokens(this.document[firstRow + i, firstColumn + j].formulaBytes, rowOffset, colOffset);
						document[row + i, col + j].UpdateFormulaReferences(oldFormula, document[row + i, col + j].formulaBytes);
					}
				}
			}

			// Walks the merge list from its old end down to index 0. Regions appended during the
			// loop sit beyond the starting index, so the loop never reaches them.
			for (int i = document.mergeRegions.Count - 1; i >= 0; i--)
			{
				Bytescout.Spreadsheet.BaseClasses.CellRangeAddress currRange = document.mergeRegions[i];
					
				// Only merge regions that lie entirely inside the source rectangle are duplicated
				// at the shifted position. Regions that merely overlap it are left alone.
				if (!(firstColumn > currRange.LastColumn || currRange.FirstColumn > lastColumn || firstRow > currRange.LastRow || currRange.FirstRow > lastRow) &&
					(firstColumn <= currRange.FirstColumn && lastColumn >= currRange.LastColumn && firstRow <= currRange.FirstRow && lastRow >= currRange.LastRow))
					document.mergeRegions.Add(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(currRange.FirstRow + rowOffset, currRange.LastRow + rowOffset, currRange.FirstColumn + colOffset, currRange.LastColumn + colOffset));
			}
			// Marks the sheet's cached used range as needing recalculation, because cells may now
			// exist outside it.
			document.usedRangeStale = true;
		}

		/// <summary>
		/// Resolves the A1 text to a single cell address and copies to that cell as the new
		/// top-left corner.
		/// </summary>
		public void CopyInto(string A1Ref)			
		{
			Bytescout.Spreadsheet.BaseClasses.CellAddress address = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(A1Ref);
			CopyInto(address.Row, address.Column);
		}

		/// <summary>
		/// Write-only. Sets the CellKind of every covered cell to the given type.
		/// </summary>
		internal Bytescout.Spreadsheet.Constants.CellType CellDataType
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).CellKind = value;
				}
			}
		}

		/// <summary>
		/// Returns as soon as one cell qualifies and returns false after checking everything. Areas
		/// outside the sheet's non-empty row or column bounds are skipped whole, and each row's
		/// scan is clamped to that row's ColumnMin..ColumnMax.
		/// </summary>
		public bool IsNotEmptyCells
		{
			// true when a cell of the range has a value or a non-default font or format
			get			
			{
				for(int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					// Whole-area rejection against the sheet's recorded non-empty bounds avoids
					// touching rows that cannot hold data.
					if (currRange.lastRow < document.NotEmptyRowMin || currRange.firstRow > document.NotEmptyRowMax)
						continue;

					if (currRange.lastColumn < document.NotEmptyColumnMin || currRange.firstColumn > document.NotEmptyColumnMax)
						continue;

					for(int j = currRange.firstRow; j <= currRange.lastRow; j++)
					{
						Bytescout.Spreadsheet.Row row = document.Rows[j];
						if (currRange.lastColumn < row.ColumnMin || currRange.firstColumn > row.ColumnMax)
							continue;

						// Clamping means an area spanning columns 0..50 on a row whose cells span
						// 3..7 only checks columns 3 to 7.
						int startCol = currRange.firstColumn > row.ColumnMin ? currRange.firstColumn : row.ColumnMin;
						int endCol = currRange.lastColumn < row.ColumnMax ? currRange.lastColumn : row.ColumnMax;

						for (int k = startCol; k <= endCol; k++)
						{
							// A cell counts as non-empty if it holds a value, or if its font
							// compares unequal to the workbook's default font, or its format
							// compares unequal to the first workbook format.
							if (row[k].Value != null ||
								row[k].cellFont != document.parentWorkbook.DefaultFont ||
								row[k].extFormat != document.parentWorkbook.formats[0])

								return true;
						}
					}
				}

				return false;
			}
		}

		// All font properties
		public System.Drawing.Font Font
		{
			// Write-only. Hands the same Font object to every covered cell's Font setter.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).Font = value;
				}
			}

		}


		public System.Drawing.Color FontColor
		{
			// Write-only. Each covered cell receives this colour through its own FontColor setter.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).FontColor = value;
				}
			}

		}

		public byte FontColorIndex
		{
			// Write-only. Each covered cell receives this palette index through its own
			// FontColorIndex setter.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).FontColorIndex = value;
				}
			}
	
		}

		public Bytescout.Spreadsheet.Constants.FontEscapementType FontEscapement
		{
			// Write-only. Applies the escapement type to each covered cell in turn.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).FontEscapement = value;
				}
			}
		}

		public Bytescout.Spreadsheet.Constants.FontUnderlineStyle FontUnderline
		{
			// Write-only. Applies the underline style to each covered cell in turn.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).FontUnderline = value;
				}
			}
		}
		// All cell format properties

		public Bytescout.Spreadsheet.ExtendedFormat CellFormat
		{
			// Write-only. The format is first looked up in, or added to, the workbook's format
			// list, and the entry returned there is the one assigned, so every covered cell shares
			// the same stored format object.
			set
			{
				ExtendedFormat xf = document.parentWorkbook.formats.GetOrAdd(value);

				//Then set XF of per cell
				foreach (Bytescout.Spreadsheet.Range r in this.Areas)
					for (int i = r.firstRow; i <= r.lastRow; i++)
						for (int j = r.firstColumn; j <= r.lastColumn; j++)
						    r.document.Cell(i, j).extFormat = xf;
			}
		}

		public bool Locked
		{
			// Write-only. Sets the protection lock flag on every covered cell.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).Locked = value;
				}
			}

		}

		public bool HiddenFormula
		{
			// Write-only. Sets the hidden-formula flag on every covered cell.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).HiddenFormula = value;
				}
			}

		}

		public Bytescout.Spreadsheet.Constants.AlignmentHorizontal AlignmentHorizontal
		{
			// Write-only. Each cell's own setter handles the change of horizontal alignment.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).AlignmentHorizontal = value;
				}
			}

		}

		public Bytescout.Spreadsheet.Constants.AlignmentVertical AlignmentVertical
		{
			// Write-only. Each cell's own setter handles the change of vertical alignment.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).AlignmentVertical = value;
				}
			}

		}

		public bool Wrap
		{
			// Write-only. Turns text wrapping on or off for every covered cell.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).Wrap = value;
				}
			}

		}

		public bool ShrinkToFit
		{
			// Write-only. Turns shrink-to-fit on or off for every covered cell.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).ShrinkToFit = value;
				}
			}
			
		}

		public byte Rotation
		{
			// Write-only. Passes the byte value unchanged to every cell's Rotation setter.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).Rotation = value;
				}
			}

		}

		public byte Indent
		{
			// Write-only. Passes the byte value unchanged to every cell's Indent setter.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).Indent = value;
				}
			}
		}

		public Bytescout.Spreadsheet.Constants.ReadingOrder TextDirection
		{
			// Write-only. Sets the reading order on every covered cell.
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).TextDirection = value;
				}
			}
		}

		public Bytescout.Spreadsheet.Constants.LineStyle LeftBorderStyle
		{
			set 
			{
				// Write-only. Sets the left edge of every cell, including interior cells, not just
				// the outline. OuterBorderStyle is the outline-only variant.
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).LeftBorderStyle = value;
				}
			}
		}
		public Bytescout.Spreadsheet.Constants.LineStyle RightBorderStyle
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).RightBorderStyle = value;
				}
			}
		}
		public Bytescout.Spreadsheet.Constants.LineStyle TopBorderStyle
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).TopBorderStyle = value;
				}
			}
		}
		public Bytescout.Spreadsheet.Constants.LineStyle BottomBorderStyle
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).BottomBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Write-only. Sets the diagonal line style for every covered cell. Whether a diagonal
		/// shows depends on the IsDiagonal flags.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.LineStyle DiagonalBorderStyle
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).DiagonalBorderStyle = value;
				}
			}
		}
	
		/// <summary>
		/// Write-only. Sets only the sides that face another cell of the same area. In a 2x2 area,
		/// for example, the top-left cell gets its right and bottom sides, and the bottom-right
		/// cell gets its left and top sides.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.LineStyle InnerBorderStyle
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						{
							if (k != currRange.firstColumn)
								document.Cell(j, k).LeftBorderStyle = value;
							if (k != currRange.lastColumn)
								document.Cell(j, k).RightBorderStyle = value;
							if (j != currRange.firstRow)
								document.Cell(j, k).TopBorderStyle = value;
							if (j != currRange.lastRow)
								document.Cell(j, k).BottomBorderStyle = value;
						}
				}
			}
		}

		/// <summary>
		/// Write-only. Sets the area's outline: left and right sides along every row, top and
		/// bottom sides along every column. A single-cell area therefore gets all four sides.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.LineStyle OuterBorderStyle
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];

					for (int j = currRange.firstRow; j <= currRange.lastRow; j++) 
					{
						document.Cell(j, currRange.firstColumn).LeftBorderStyle = value;
						document.Cell(j, currRange.lastColumn).RightBorderStyle = value;
					}

					for (int j = currRange.firstColumn; j <= currRange.lastColumn; j++) 
					{
						document.Cell(currRange.firstRow, j).TopBorderStyle = value;
						document.Cell(currRange.lastRow, j).BottomBorderStyle = value;
					}
				}
			}
		}
		/// <summary>
		/// Write-only. Colours the left edge of every covered cell, interior ones included.
		/// </summary>
		public System.Drawing.Color LeftBorderColor
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).LeftBorderColor = value;
				}
			}
		}
		public System.Drawing.Color RightBorderColor
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).RightBorderColor = value;
				}
			}
		}
		public System.Drawing.Color TopBorderColor
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).TopBorderColor = value;
				}
			}
		}
		public System.Drawing.Color BottomBorderColor
		{
			set 
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).BottomBorderColor = value;
				}
			}
		}

		public System.Drawing.Color DiagonalBorderColor
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).DiagonalBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Write-only. Colours the sides that face another cell of the same area, following the
		/// same edge tests as InnerBorderStyle.
		/// </summary>
		public System.Drawing.Color InnerBorderColor
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
					{
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						{
							if (k != currRange.firstColumn)
								document.Cell(j, k).LeftBorderColor = value;
							if (k != currRange.lastColumn)
								document.Cell(j, k).RightBorderColor = value;
							if (j != currRange.firstRow)
								document.Cell(j, k).TopBorderColor = value;
							if (j != currRange.lastRow)
								document.Cell(j, k).BottomBorderColor = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Write-only. Colours the outline of each area, matching the cells chosen by
		/// OuterBorderStyle.
		/// </summary>
		public System.Drawing.Color OuterBorderColor
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];

					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
					{
						document.Cell(j, currRange.firstColumn).LeftBorderColor = value;
						document.Cell(j, currRange.lastColumn).RightBorderColor = value;
					}

					for (int j = currRange.firstColumn; j <= currRange.lastColumn; j++)
					{
						document.Cell(currRange.firstRow, j).TopBorderColor = value;
						document.Cell(currRange.lastRow, j).BottomBorderColor = value;
					}
				}
			}
		}

		/// <summary>
		/// Write-only. Switches the top-left to bottom-right diagonal on each covered cell.
		/// </summary>
		public bool IsDiagonalDownLine
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).IsDiagonalDownLine = value;
				}
			}
		}

		/// <summary>
		/// Write-only. Switches the bottom-left to top-right diagonal on each covered cell.
		/// </summary>
		public bool IsDiagonalUpLine
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
							document.Cell(j, k).IsDiagonalUpLine = value;
				}
			}
		}

		/// <summary>
		/// Write-only. Sets the fill pattern on each covered cell. The two colour properties below
		/// supply its colours.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PatternStyle FillPattern
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).FillPattern = value;
				}
			}
		}
		
		public System.Drawing.Color FillPatternBackColor
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).FillPatternBackColor= value;
				}
			}

		}

		public System.Drawing.Color FillPatternForeColor
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];
					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).FillPatternForeColor= value;
				}
			}
		}

		/// <summary>
		/// Merges each area separately. Existing merge regions fully inside the area are collected,
		/// and a partial overlap throws. The first cell with string content is moved into the
		/// top-left cell, every other cell is cleared to the first workbook font and format, and
		/// the area is then recorded as one merge region.
		/// </summary>
		public void Merge()
		{
			for (int i = 0; i < this.Areas.Count; i++)
			{
				Range currRange = this.Areas[i];

				MergedIndexList colDeleteRanges = new MergedIndexList();

                // Collects the indexes of contained regions in ascending order. Any region that
                // overlaps the area without lying fully inside it throws before any cell has been
                // changed for this area.
                for (ushort j = 0; j < document.mergeRegions.Count; j++)
				{
					Bytescout.Spreadsheet.BaseClasses.CellRangeAddress r = document.mergeRegions[j];
					if (currRange.firstColumn > r.LastColumn || r.FirstColumn > currRange.lastColumn || currRange.firstRow > r.LastRow || r.FirstRow > currRange.lastRow)
						continue;

					if ((currRange.firstColumn <= r.FirstColumn) && (currRange.lastColumn >= r.LastColumn) && (currRange.firstRow <= r.FirstRow) && (currRange.lastRow >= r.LastRow))
						colDeleteRanges.Add(j);
					else
						throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("ƹƎƎƓƎǜƓƚǜƑƙƎƛƕƒƛǜƓƚǜƟƙƐƐƏ", 62123), 62295));
				}

				// Runs only while the top-left cell has no string value. The outer condition
				// re-checks it on every row, so the scan stops once a copied value gives that cell
				// a string.
				for (int j = currRange.firstRow; document.Cell(currRange.firstRow, currRange.firstColumn).stringValue == null && j <= currRange.lastRow; j++)
					for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						if (document.Cell(j, k).stringValue != null)
						{
							// takes the first not EMPTY value from merged cells and putting it into first merged cell
							document.Cell(currRange.firstRow, currRange.firstColumn).Value = document.Cell(j, k).Value;
							document.Cell(currRange.firstRow, currRange.firstColumn).cellFont = document.Cell(j, k).cellFont;
							document.Cell(currRange.firstRow, currRange.firstColumn).extFormat = document.Cell(j, k).extFormat;
							// Leaves the column loop after the first non-empty cell of a row.
							break;
						}

				// The first row is cleared from the second column on, so the top-left cell keeps
				// the value just placed in it.
				for (int j = currRange.firstColumn + 1; j <= currRange.lastColumn; j++)
				{
					document.Cell(currRange.firstRow, j).Clear();
					document.Cell(currRange.firstRow, j).cellFont = document.parentWorkbook.fonts[0];
					document.Cell(currRange.firstRow, j).extFormat = document.parentWorkbook.formats[0];
				}

				for (int j = currRange.firstRow + 1; j <= currRange.lastRow; j++)
					for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
					{
						document.Cell(j, k).Clear();
						document.Cell(j, k).cellFont = document.parentWorkbook.fonts[0];
						document.Cell(j, k).extFormat = document.parentWorkbook.formats[0];
					}

				// With no contained regions the area is appended. Otherwise the first contained
				// region is overwritten in place and the others are removed, so no nested merge
				// survives.
				if (colDeleteRanges.Count == 0)
                    document.mergeRegions.Add(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress((ushort)currRange.firstRow, (ushort)currRange.lastRow, (ushort)currRange.firstColumn, (ushort)currRange.lastColumn));
				else
				{
                    document.mergeRegions[colDeleteRanges[0]] = new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress((ushort)currRange.firstRow, (ushort)currRange.lastRow, (ushort)currRange.firstColumn, (ushort)currRange.lastColumn);

					// Removes from the highest collected index down, so the earlier indexes still
					// point at the right entries, and stops before index 0, the entry just
					// overwritten.
					for (int j = colDeleteRanges.Count - 1; j > 0; j--)
                        document.mergeRegions.RemoveAt(colDeleteRanges[j]);
				}
			}
		}

        /// <summary>
        /// Removes every merge region that lies fully inside any area of this range. A region that
        /// only partly overlaps an area throws while the indexes are still being collected, before
        /// anything is removed.
        /// </summary>
        public void UnMerge()
        {
            MergedIndexList colDeleteRanges = new MergedIndexList();
            for (ushort i = 0; i < document.mergeRegions.Count; i++)
            {
                Bytescout.Spreadsheet.BaseClasses.CellRangeAddress currRange = document.mergeRegions[i];

                for (int j = 0; j < this.Areas.Count; j++)
                {
                    Range r = this.Areas[j];
                    if (r.firstColumn > currRange.LastColumn || currRange.FirstColumn > r.lastColumn || r.firstRow > currRange.LastRow || currRange.FirstRow > r.lastRow)
                        continue;

                    if ((r.firstColumn <= currRange.FirstColumn) && (r.lastColumn >= currRange.LastColumn) && (r.firstRow <= currRange.FirstRow) && (r.lastRow >= currRange.LastRow))
                        colDeleteRanges.Add(i);
                    else
                        throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("ƹƎƎƓƎǜƓƚǜƑƙƎƛƕƒƛǜƓƚǜƟƙƐƐƏ", 62123), 62295));
                }
            }

            // Removes in descending order, so the remaining indexes stay valid as the list
            // shrinks.
            if (colDeleteRanges.Count > 0)
                for (int i = colDeleteRanges.Count - 1; i >= 0; i--)
                    document.mergeRegions.RemoveAt(colDeleteRanges[i]);
        }

		/// <summary>
		/// Write-only. Passes the number format text to every covered cell's own setter.
		/// </summary>
		public string NumberFormatString
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];

					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						    document.Cell(j, k).NumberFormatString = value;
				}
			}
		}

		/// <summary>
		/// Write-only. Each covered cell's own setter receives the given number format type.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.NumberFormatType ValueDataTypeByNumberFormatString
		{
			set
			{
				for (int i = 0; i < this.Areas.Count; i++)
				{
					Range currRange = this.Areas[i];

					for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
						for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						  document.Cell(j, k).ValueDataTypeByNumberFormatString = value;
				}
			}
		}

		/// <summary>
		/// Recalculates only cells whose value is not null and whose kind is FORMULA. Other cells
		/// are left unchanged.
		/// </summary>
		public void Calculate()
		{
			for (int i = 0; i < this.Areas.Count; i++)
			{
				Range currRange = this.Areas[i];

				for (int j = currRange.firstRow; j <= currRange.lastRow; j++)
					for (int k = currRange.firstColumn; k <= currRange.lastColumn; k++)
						if (document.Cell(j, k).Value != null)
							if (document.Cell(j, k).CellKind == Bytescout.Spreadsheet.Constants.CellType.FORMULA)
								document.Cell(j, k).Calculate();
			}
		}

        /// <summary>
        /// Produces the absolute form "SheetName!$X$r1:$Y$r2" from this instance's bounds. For
        /// example, rows 0..1 on a sheet named Data give "Data!$X$1:$Y$2". The column letters come
        /// from ToColumnName.
        /// </summary>
        internal string FormatWithSheetName()
        {
            System.Text.StringBuilder rangeBuilder = new System.Text.StringBuilder();
            rangeBuilder.Append(document.Name + "!");

            rangeBuilder.Append("$" + CellConversionHelper.ToColumnName(firstColumn));
            int curRow = firstRow + 1;
            rangeBuilder.Append("$" + curRow.ToString() + ":");

            rangeBuilder.Append("$" + CellConversionHelper.ToColumnName(lastColumn));
            curRow = lastRow + 1;
            rangeBuilder.Append("$" + curRow.ToString());

            return rangeBuilder.ToString();
        }

		/// <summary>
		/// Sorts this instance's single rectangle. SortColumns uses the key's column and the
		/// sheet's Rows.SortRange, while SortRows, or any other orientation value, uses the key's
		/// row and Columns.SortColumns. An empty key is passed on as -1.
		/// </summary>
		public void Sort(
		  string Key,
		  Bytescout.Spreadsheet.Constants.SortOrder Order,
		  bool MatchCase,
		  Bytescout.Spreadsheet.Constants.SortOrientation Orientation,
		  Bytescout.Spreadsheet.Constants.SortDataOption DataOption)
		{
            // Multi-area ranges are rejected before anything is reordered.
            if (this.Areas.Count > 1)
                throw new SpreadsheetException(string.Format(ErrorMessages.cji, "Sort"));

            Bytescout.Spreadsheet.Constants.SortOrientation tempOrientation = Orientation;
            switch (tempOrientation)
            {
			    case Bytescout.Spreadsheet.Constants.SortOrientation.SortColumns:
				    {
					    int keyColumn = -1;
					
					    if(Key != "")
						    keyColumn = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key).Column;

					    document.Rows.SortRange(
						    keyColumn,
						    Order,
						    DataOption,
						    MatchCase,
						    firstRow, firstColumn, lastRow, lastColumn);

					    break;
				    }
			    case Bytescout.Spreadsheet.Constants.SortOrientation.SortRows:
			    default:
				    {		
					    int keyRow = -1;

					    if(Key != "")
						    keyRow = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key).Row;

					    document.Columns.SortColumns(
						    keyRow,
						    Order,
						    DataOption,
						    MatchCase,
						    firstRow, firstColumn, lastRow, lastColumn);
					
					    break;
				    }
            }
		}

		/// <summary>
		/// Three-key form of Sort. Each non-empty key is reduced to its column or row index, and an
		/// empty key is passed as -1. All three keys, with their orders and data options, go to a
		/// single call that sorts the rectangle.
		/// </summary>
		public void Sort(
			string Key1,
			Bytescout.Spreadsheet.Constants.SortOrder Order1,
			string Key2,
			Bytescout.Spreadsheet.Constants.SortOrder Order2,
			string Key3,
			Bytescout.Spreadsheet.Constants.SortOrder Order3,
			bool MatchCase,
			Bytescout.Spreadsheet.Constants.SortOrientation Orientation,
			Bytescout.Spreadsheet.Constants.SortDataOption DataOption1,
			Bytescout.Spreadsheet.Constants.SortDataOption DataOption2,
			Bytescout.Spreadsheet.Constants.SortDataOption DataOption3)
		{
            if (this.Areas.Count > 1)
                throw new SpreadsheetException(string.Format(ErrorMessages.cji, "Sort"));

            Bytescout.Spreadsheet.Constants.SortOrientation tempOrientation = Orientation;
            switch (tempOrientation)
            {
			    case Bytescout.Spreadsheet.Constants.SortOrientation.SortColumns:
				    {
					    int keyColumn1 = -1;
					    int keyColumn2 = -1;
					    int keyColumn3 = -1;

					    if(Key1 != "")
						    keyColumn1 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key1).Column;
					    if(Key2 != "")
						    keyColumn2 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key2).Column;
					    if(Key3 != "")
						    keyColumn3 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key3).Column;

					    document.Rows.SortRangeByKeys(
						    keyColumn1,
						    Order1,
						    DataOption1,
						    keyColumn2,
						    Order2,
						    DataOption2,
						    keyColumn3,
						    Order3,
						    DataOption3, 
						    MatchCase,
						    firstRow, firstColumn, lastRow, lastColumn);
				
					    break;
				    }
			    case Bytescout.Spreadsheet.Constants.SortOrientation.SortRows:
			    default:
				    {
					    int keyRow1 = -1;
					    int keyRow2 = -1;
					    int keyRow3 = -1;

					    if(Key1 != "")
						    keyRow1 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key1).Row;
					    if(Key2 != "")
						    keyRow2 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key2).Row;
					    if(Key3 != "")
						    keyRow3 = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(Key3).Row;

					    document.Columns.SortRange(
						    keyRow1,
						    Order1,
						    DataOption1,
						    keyRow2,
						    Order2,
						    DataOption2,
						    keyRow3,
						    Order3,
						    DataOption3, 
						    MatchCase,
						    firstRow, firstColumn, lastRow, lastColumn);
					
					    break;
				    }
            }
		}

		/// <summary>
		/// Returns the overlap of every pair taken from the two lists: the larger of the first
		/// bounds and the smaller of the last bounds. For example, rows 0..2 with 1..3 and columns
		/// 0..2 with 1..3 give rows 1..2 and columns 1..2. Disjoint pairs add nothing, so two
		/// disjoint lists yield an empty list.
		/// </summary>
		private static CellRangeList IntersectRanges(
			CellRangeList rangesFirstArray,
			CellRangeList rangesSecondArray)
		{
			CellRangeList resRanges = new CellRangeList();

			//Calculate intersection of both the lists
			for (int i = 0; i < rangesFirstArray.Count; i++)
			{
				for(int j = 0; j < rangesSecondArray.Count; j++)
				{
					if(!(	rangesFirstArray[i].FirstColumn > rangesSecondArray[j].LastColumn || rangesFirstArray[i].LastColumn < rangesSecondArray[j].FirstColumn || 
							rangesFirstArray[i].FirstRow > rangesSecondArray[j].LastRow || rangesFirstArray[i].LastRow < rangesSecondArray[j].FirstRow))
					{
						int firstRow = rangesFirstArray[i].FirstRow > rangesSecondArray[j].FirstRow? rangesFirstArray[i].FirstRow:rangesSecondArray[j].FirstRow;
						int lastRow = rangesFirstArray[i].LastRow < rangesSecondArray[j].LastRow? rangesFirstArray[i].LastRow:rangesSecondArray[j].LastRow;
						int firstColumn = rangesFirstArray[i].FirstColumn > rangesSecondArray[j].FirstColumn? rangesFirstArray[i].FirstColumn:rangesSecondArray[j].FirstColumn;
						int lastColumn = rangesFirstArray[i].LastColumn < rangesSecondArray[j].LastColumn ? rangesFirstArray[i].LastColumn:rangesSecondArray[j].LastColumn;

						Bytescout.Spreadsheet.Structures.CellsRange tempRange = new Bytescout.Spreadsheet.Structures.CellsRange(firstRow, lastRow, firstColumn, lastColumn);
						resRanges.Add(tempRange);
					}
				}
			}

			return resRanges;
		}

		/// <summary>
		/// Appends the second list to the first and returns the first list itself, not a copy.
		/// </summary>
		private static CellRangeList JoinRanges(
			CellRangeList unitedArrayTemp, 
			CellRangeList rangesArrayTemp)
		{
			for (int i = 0; i < rangesArrayTemp.Count; i++)
				unitedArrayTemp.Add(rangesArrayTemp[i]);

			return unitedArrayTemp;
		}

		/// <summary>
		/// Wraps one accumulated reference token, such as "A1:C3", in its own single-element list
		/// so operators can combine it with other lists.
		/// </summary>
		private static void AddStringToUnionStack(Stack rangesStack, System.Text.StringBuilder temprange)
		{
			CellRangeList tempRanges = new CellRangeList();
			tempRanges.Add(new Bytescout.Spreadsheet.Structures.CellsRange(temprange.ToString()));

			rangesStack.Push(tempRanges);
		}

		/// <summary>
		/// Evaluates a reference expression with an operand stack and an operator stack. A comma is
		/// union, a space is intersection, and brackets group. Letters, digits and ':' build a
		/// token, '$' is dropped, and any other character throws. A pending space is pushed above a
		/// comma, so intersection binds tighter: "A1,B2 C3" intersects B2 with C3 before the union
		/// with A1.
		/// </summary>
		private static CellRangeList ConvertRange(string range)
		{
			range = range.ToUpper();
			System.Text.StringBuilder tempRange = new System.Text.StringBuilder();
			Stack rangesStack = new Stack();
			Stack operatorsStack = new Stack();

			for(int i = 0; i < range.Length; i++)
				switch(range[i])
				{
					case '$':
						// absolute reference markers are skipped
						break;

					case ',':
						{
							// Each operator first flushes the token built so far onto the operand
							// stack.
							if (tempRange.Length > 0)
							{
								AddStringToUnionStack(rangesStack, tempRange);
								tempRange = new System.Text.StringBuilder();
							}
							if (operatorsStack.Count == 0)
							{
								operatorsStack.Push(',');
								break;
							}
							switch ((char)operatorsStack.Peek())
							{
								case '(':
									operatorsStack.Push(',');
									break;

								// A comma already on top is applied right away, joining the two
								// top operand lists. The existing comma then stands for the next
								// operand.
								case ',':
									rangesStack.Push(JoinRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
									break;

								// Pending intersections are resolved before a comma is recorded,
								// so "A1 B2,C3" computes A1 with B2 first.
								case ' ':
									while (operatorsStack.Count > 0 && (char)operatorsStack.Peek() == ' ')
									{
										rangesStack.Push(IntersectRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
										operatorsStack.Pop(); //Deleting the ' ' from operators stack
									}
									operatorsStack.Push(',');
									break;
							}
							break;
						}

					case '(' :
						{
							if(tempRange.Length > 0)
							{
								AddStringToUnionStack(rangesStack, tempRange);
								tempRange = new System.Text.StringBuilder();
							}
							operatorsStack.Push(range[i]);
							break;
						}
					
					case ')':
						{
							if (tempRange.Length > 0)
							{
								AddStringToUnionStack(rangesStack, tempRange);
								tempRange = new System.Text.StringBuilder();
							}
							// A closing bracket with no pending operator is malformed.
							if (operatorsStack.Count == 0)
								throw new SpreadsheetReferenceException();
							// Apply the pending operators up to the opening bracket
							switch ((char)operatorsStack.Peek())
							{
								case '(':
									{
										//Deleting the ( from bracket stack
										operatorsStack.Pop();
										break;
									}
								case ',':
									{
										// Joins back to the matching '(' and then drops it. The
										// bracketed group collapses into one list on the operand
										// stack.
										while ((char)operatorsStack.Peek() == ',')
										{
											rangesStack.Push(JoinRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
											operatorsStack.Pop(); //Deleting the "," from operators stack
										}

										if ((char)operatorsStack.Peek() == '(')
											operatorsStack.Pop();
										break;
									}
								case ' ':
									{
										while((char)operatorsStack.Peek() == ' ')
										{
											rangesStack.Push(IntersectRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
											operatorsStack.Pop(); //Deleting the ' ' from operators stack
										}

										// After the intersections inside the bracket come any
										// unions left before them, then the opening bracket, whose
										// absence throws.
										if ((char)operatorsStack.Peek() == ',')
										{
											while((char)operatorsStack.Peek() == ',')
											{
												rangesStack.Push(JoinRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
												operatorsStack.Pop(); //Deleting the "," from operators stack
											}
										}

										//Delete the "(" from the operator stack
										if ((char)operatorsStack.Peek() == '(')
										{
											operatorsStack.Pop();
											break;
										}
										else
											throw new SpreadsheetReferenceException();
									}
							}
							break;
						}

					case ' ':
						{
							if (tempRange.Length > 0)
							{
								AddStringToUnionStack(rangesStack, tempRange);
								tempRange = new System.Text.StringBuilder();
							}
							// An empty operator stack gets ' '
							if(operatorsStack.Count == 0)
							{
								operatorsStack.Push(' ');
								break;
							}

							char currentOperator = (char)operatorsStack.Peek();
							// A second space in a row intersects the two top lists at once and
							// keeps the single ' ' for the following operand. "A B C" is therefore
							// evaluated left to right.
							if (currentOperator == ' ')
							{
								rangesStack.Push(IntersectRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
								break;
							}
							// A space right after a comma, as in "A1, B2", is padding and is not
							// treated as intersection.
							if (currentOperator == '(' || (currentOperator == ',' && range[i - 1] != ','))
								operatorsStack.Push(' ');
							break;
						}

					default:
						{
							if(((range[i] >= 'A' && range[i] <= 'Z') || (range[i] >= '0' && range[i] <= '9' ) || (range[i] == ':' )))
							{
								tempRange.Append(range[i]);
								//For the last symbol
                                    if (i == range.Length - 1 && tempRange.Length > 0)
                                    {
                                        AddStringToUnionStack(rangesStack, tempRange);
                                        tempRange = new System.Text.StringBuilder();
                                    }
							}
							else
								throw new SpreadsheetReferenceException();
							break;
						}
				}

			// Applies whatever operators remain. A leftover '(' reaches the default branch and
			// throws, which rejects an unclosed bracket.
			while(operatorsStack.Count > 0)
			{
				char currentOperator = (char)operatorsStack.Pop();
				switch (currentOperator)
				{
					case ' ':
						{
							rangesStack.Push(IntersectRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
							break;
						}

					case ',':
						{
							rangesStack.Push(JoinRanges((CellRangeList)rangesStack.Pop(), (CellRangeList)rangesStack.Pop()));
							break;
						}
					default:
						{
							throw new SpreadsheetReferenceException();
						}
				}
			}


			// A well-formed expression leaves exactly one combined list.
			if (rangesStack.Count != 1)
				throw new SpreadsheetReferenceException();
			
			CellRangeList res = (CellRangeList)rangesStack.Pop();
			CellRangeList result = new CellRangeList();
			// Joins put later operands first, so reversing restores text order. For "A1,B2,C3",
			// the combined list is C3, B2, A1 and becomes A1, B2, C3.
			for(int j = res.Count - 1; j >= 0;j--)
				result.Add(res[j]);

			return result;
		}
		
		/// <summary>
		/// Compares the range with every merge region of the sheet. Disjoint regions and regions
		/// fully inside the range are ignored. For a partial overlap, the workbook's
		/// RangeSelectionMethod2 decides whether to enlarge the range, throw, or ignore the
		/// overlap.
		/// </summary>
		private static Bytescout.Spreadsheet.BaseClasses.CellRangeAddress FixMergedRange(Bytescout.Spreadsheet.BaseClasses.CellRangeAddress range, Worksheet sheet)
		{
			Bytescout.Spreadsheet.BaseClasses.CellRangeAddress resultRange = range;
			
            for (ushort i = 0; i < sheet.mergeRegions.Count; i++)
			{
				Bytescout.Spreadsheet.BaseClasses.CellRangeAddress tempRange = sheet.mergeRegions[i];
				//Merged ranges that do not touch the range
				if (range.FirstColumn > tempRange.LastColumn || tempRange.FirstColumn > range.LastColumn || range.FirstRow > tempRange.LastRow || tempRange.FirstRow > range.LastRow)
					continue;
				//Merged ranges that lie in the range
				if((range.FirstColumn <= tempRange.FirstColumn) && (range.LastColumn >= tempRange.LastColumn) && (range.FirstRow <= tempRange.FirstRow) && (range.LastRow >= tempRange.LastRow))
					continue;
				//Ranges that overlap the merged cells
				else
					switch(sheet.parentWorkbook.RangeSelectionMethod2)
					{
						// Grows the range to cover the merge region and re-checks the result,
						// since the larger rectangle may now cut into further merged blocks. For
						// example, a range at row 2, column 1, against a merge over rows 1..3 and
						// columns 1..2 becomes rows 1..3 and columns 1..2.
						case CellsSelectionMethod.ExcelLikeExtendToMergedCellsIfAny:
							Bytescout.Spreadsheet.BaseClasses.CellRangeAddress tempRange1 = new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(range.FirstRow, range.LastRow, range.FirstColumn, range.LastColumn);
							if(range.FirstRow > tempRange.FirstRow)
								tempRange1.FirstRow = tempRange.FirstRow;
							if(range.LastRow < tempRange.LastRow)
								tempRange1.LastRow = tempRange.LastRow;
							if(range.FirstColumn > tempRange.FirstColumn)
								tempRange1.FirstColumn = tempRange.FirstColumn;
							if(range.LastColumn < tempRange.LastColumn)
								tempRange1.LastColumn = tempRange.LastColumn;
							
							resultRange = FixMergedRange(tempRange1, sheet);
							break;
						case CellsSelectionMethod.ErrorOnIntersectionWithMergedCells:
							throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("\u07B9ގގޓގߜޓޚߜގޝޒޛޙߜޏޙސޙޟވ", 58942), 57794));

						// The overlap is accepted and the range is left at its current bounds.
						case CellsSelectionMethod.NoErrorOnIntersectionWithMergedCells:
							break;
					}
				
			}
			return resultRange;
		}
	 }


}
