/*
 * Evaluates a two-operand reference operator by computing where its operands overlap. Combine runs
 * CombinePair on each item of a RangeList operand and writes the results back into that list. A
 * result with no overlap is marked by first bounds of 1 and last bounds of 0, so first exceeds
 * last on both axes.
 */
using System;
using Bytescout.Spreadsheet;

internal class RangeUnion : FormulaOperator
{
	internal RangeUnion(byte[] b , ushort c)
		: base(b , c)
	{
	}

	/// <summary>
	/// Returns null when both operands are lists. A list operand is changed in place and returned,
	/// so anything else holding that RangeList sees the new items.
	/// </summary>
	internal override object Combine(object b, object c, Cell g)
	{
		if (b is RangeList && c is RangeList)
		{
			return null;
		}

		if (b is RangeList)
		{
			RangeList list = (RangeList) b;
			for (int index = 0 ; index < list.Items.Count ; index ++)
			{
				list.Items[index] = CombinePair(list.Items[index], c);
			}

			return list;
		}

		if (!(c is RangeList))
		{
			return CombinePair(b, c);
		}

		RangeList other = (RangeList) c;
		for (int index = 0 ; index < other.Items.Count ; index ++)
		{
			other.Items[index] = CombinePair(b, other.Items[index]);
		}

		return other;
	}


	/// <summary>
	/// Two SheetArea operands yield a SheetArea. One SheetArea with anything else yields an empty
	/// RangeArea. Otherwise the cell or range c seeds a RangeArea that is then clipped to b.
	/// </summary>
	private object CombinePair(object b, object c)
	{
		if (b is SheetArea && c is SheetArea)
		{
			SheetArea result = new SheetArea();

			SheetArea source = (SheetArea) c;
			((ColumnSpan) result).FirstColumn = ((ColumnSpan) source).FirstColumn;
			result.LastColumn = ((ColumnSpan) source).LastColumn;
			result.FirstRow = source.FirstRow;
			result.LastRow = source.LastRow;
			result.Sheets = source.Sheets;

			// The bounds taken from c are overwritten with the empty marker just below, and the
			// overlap test reads c's bounds directly.
			source = (SheetArea) b;
			SheetArea bounds = (SheetArea) c;
			((ColumnSpan) result).FirstColumn = 1;
			result.LastColumn = 0;
			result.FirstRow = 1;
			result.LastRow = 0;

			// Unless both sides have sheets, the result stays the empty marker and keeps c's
			// sheets. Otherwise shared holds those of b's sheets that c also lists, in b's order.
			if (result.Sheets != null && result.Sheets.Length > 0 && source.Sheets != null && source.Sheets.Length > 0)
			{
				SheetSet shared = new SheetSet();
				for (int index = 0 ; index < source.Sheets.Length ; index ++)
				{
					if (Array.IndexOf(result.Sheets, source.Sheets[index]) > -1)
					{
						shared.Add(source.Sheets[index]);
					}
				}

				// The boxes overlap when each starts no later than the other ends on both axes.
				// The result takes the larger first edges and the smaller last edges. Example: b
				// at columns 2-6, rows 1-4 and c at columns 4-9, rows 3-8 give columns 4-6, rows
				// 3-4.
				if (shared.Count > 0
					&& ((ColumnSpan) bounds).FirstColumn <= ((ColumnSpan) source).LastColumn
					&& ((ColumnSpan) bounds).LastColumn >= ((ColumnSpan) source).FirstColumn
					&& bounds.FirstRow <= source.LastRow
					&& bounds.LastRow >= source.FirstRow)
				{
					result.Sheets = shared.ToArray();
					((ColumnSpan) result).FirstColumn = ((ColumnSpan) bounds).FirstColumn > ((ColumnSpan) source).FirstColumn ? ((ColumnSpan) bounds).FirstColumn : ((ColumnSpan) source).FirstColumn;
					result.LastColumn = ((ColumnSpan) bounds).LastColumn < ((ColumnSpan) source).LastColumn ? ((ColumnSpan) bounds).LastColumn : ((ColumnSpan) source).LastColumn;
					result.FirstRow = bounds.FirstRow > source.FirstRow ? bounds.FirstRow : source.FirstRow;
					result.LastRow = bounds.LastRow < source.LastRow ? bounds.LastRow : source.LastRow;
				}
			}

			return result;
		}

		if (b is SheetArea || c is SheetArea)
		{
			RangeArea empty = new RangeArea();
			((ColumnSpan) empty).FirstColumn = 1;
			empty.LastColumn = 0;
			empty.FirstRow = 1;
			empty.LastRow = 0;

			return empty;
		}

		RangeArea area = new RangeArea();

		if (c is SingleCell)
		{
			SingleCell cell = (SingleCell) c;
			((ColumnSpan) area).FirstColumn = cell.Column;
			area.LastColumn = cell.Column;
			area.FirstRow = cell.Row;
			area.LastRow = cell.Row;
			area.ffv = cell.fgy;
		}
		else if (c is RangeArea)
		{
			RangeArea range = (RangeArea) c;
			((ColumnSpan) area).FirstColumn = ((ColumnSpan) range).FirstColumn;
			area.LastColumn = ((ColumnSpan) range).LastColumn;
			area.FirstRow = range.FirstRow;
			area.LastRow = range.LastRow;
			area.ffv = range.ffv;
		}

		if (b is SingleCell)
		{
			SingleCell cell = (SingleCell) b;
			// A cell outside c's box empties the area; a cell inside collapses it to that cell,
			// while ffv stays as copied from c.
			if (((ColumnSpan) area).FirstColumn > cell.Column || ((ColumnSpan) area).LastColumn < cell.Column || area.FirstRow > cell.Row || area.LastRow < cell.Row)
			{
				((ColumnSpan) area).FirstColumn = 1;
				area.LastColumn = 0;
				area.FirstRow = 1;
				area.LastRow = 0;
			}
			else
			{
				((ColumnSpan) area).FirstColumn = cell.Column;
				area.LastColumn = cell.Column;
				area.FirstRow = cell.Row;
				area.LastRow = cell.Row;
			}
		}
		else if (b is RangeArea)
		{
			RangeArea range = (RangeArea) b;
			// Disjoint ranges give the empty marker. Overlapping ones are clipped with the same
			// larger-first, smaller-last rule.
			if (((ColumnSpan) area).FirstColumn > ((ColumnSpan) range).LastColumn || ((ColumnSpan) area).LastColumn < ((ColumnSpan) range).FirstColumn || area.FirstRow > range.LastRow || area.LastRow < range.FirstRow)
			{
				((ColumnSpan) area).FirstColumn = 1;
				area.LastColumn = 0;
				area.FirstRow = 1;
				area.LastRow = 0;
			}
			else
			{
				((ColumnSpan) area).FirstColumn = ((ColumnSpan) area).FirstColumn > ((ColumnSpan) range).FirstColumn ? ((ColumnSpan) area).FirstColumn : ((ColumnSpan) range).FirstColumn;
				area.LastColumn = ((ColumnSpan) area).LastColumn < ((ColumnSpan) range).LastColumn ? ((ColumnSpan) area).LastColumn : ((ColumnSpan) range).LastColumn;
				area.FirstRow = area.FirstRow > range.FirstRow ? area.FirstRow : range.FirstRow;
				area.LastRow = area.LastRow < range.LastRow ? area.LastRow : range.LastRow;
			}
		}

		// A non-empty result that involved a cell returns the SingleCell operand itself instead of
		// the new RangeArea. That is b when b is a cell, otherwise c. Emptiness here is read only
		// from the column marker values.
		if ((b is SingleCell || c is SingleCell) && ((ColumnSpan) area).FirstColumn != 1 && ((ColumnSpan) area).LastColumn != 0)
		{
			return b is SingleCell ? b : c;
		}

		return area;
	}


	/// <summary>
	/// The operator text comes from the resource table.
	/// </summary>
	public override string ToString()
	{
		return ResourceLookup.GetString(4710);
	}
}
