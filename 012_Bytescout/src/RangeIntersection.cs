/*
 * Evaluates a two-operand reference operator by building the smallest rectangle that encloses both
 * operands. Intersect unpacks a RangeList operand and folds its items one at a time through
 * IntersectPair. IntersectPair copies one side's bounds and stretches them to cover the other
 * side. If a SheetArea is involved, the result is a SheetArea whose sheets merge both sides.
 * Otherwise the result is a RangeArea, or the original cell when the box stays one cell.
 */
using Bytescout.Spreadsheet;

internal class RangeIntersection : FormulaOperator
{
	internal RangeIntersection(byte[] b, ushort c)
		: base(b , c)
	{
	}

	/// <summary>
	/// Returns null when both operands are lists. A list operand must be non-empty, since Items[0]
	/// on an empty ArrayList throws. Each step feeds the previous box back in, so items A and B
	/// with other operand X give the box around X, A and B.
	/// </summary>
	internal override object Intersect(object b, object c, Cell g)
	{
		object result;
		int index;

		if (b is RangeList && c is RangeList)
		{
			return null;
		}

		if (b is RangeList)
		{
			RangeList list = (RangeList) b;

			// The list item goes in as b and the running result as c, so the running box seeds the
			// bounds and each item widens them.
			result = IntersectPair(list.Items[0], c);

			for (index = 1 ; index < list.Items.Count ; index ++)
			{
				result = IntersectPair(list.Items[index], result);
			}

			return result;
		}

		if (!(c is RangeList))
		{
			return IntersectPair(b, c);
		}

		RangeList other = (RangeList) c;

		// The order is reversed here: each list item seeds the bounds. That choice decides whose
		// sheets are copied first and which object comes back for a one-cell box.
		result = IntersectPair(b, other.Items[0]);

		for (index = 1 ; index < other.Items.Count ; index ++)
		{
			result = IntersectPair(result, other.Items[index]);
		}

		return result;
	}


	/// <summary>
	/// Example: c at columns 1-3, rows 4-6 and b a cell at column 5, row 2 give columns 1-5, rows
	/// 2-6. If c is neither a cell nor a span, the seed keeps the new object's initial bounds.
	/// </summary>
	private object IntersectPair(object b, object c)
	{
		if (b is SheetArea || c is SheetArea)
		{
			SheetArea result = new SheetArea();

			if (c is SingleCell)
			{
				SingleCell cell = (SingleCell) c;
				((ColumnSpan) result).FirstColumn = cell.Column;
				result.LastColumn = cell.Column;
				result.FirstRow = cell.Row;
				result.LastRow = cell.Row;
			}
			else if (c is ColumnSpan)
			{
				ColumnSpan span = (ColumnSpan) c;
				((ColumnSpan) result).FirstColumn = span.FirstColumn;
				result.LastColumn = span.LastColumn;
				result.FirstRow = span.FirstRow;
				result.LastRow = span.LastRow;

				// Only a SheetArea seed brings sheets; a cell or plain span seed leaves Sheets as
				// the new object starts it.
				if (c is SheetArea)
				{
					result.Sheets = ((SheetArea) c).Sheets;
				}
			}

			if (b is SingleCell)
			{
				SingleCell cell = (SingleCell) b;

				// The else-if moves only one edge per axis, which is enough as long as the seeded
				// first edge is not past the last one.
				if (((ColumnSpan) result).FirstColumn > cell.Column)
				{
					((ColumnSpan) result).FirstColumn = cell.Column;
				}
				else if (((ColumnSpan) result).LastColumn < cell.Column)
				{
					result.LastColumn = cell.Column;
				}

				if (result.FirstRow > cell.Row)
				{
					result.FirstRow = cell.Row;
				}
				else if (result.LastRow < cell.Row)
				{
					result.LastRow = cell.Row;
				}
			}
			else if (b is ColumnSpan)
			{
				ColumnSpan span = (ColumnSpan) b;

				if (((ColumnSpan) result).FirstColumn > span.FirstColumn)
				{
					((ColumnSpan) result).FirstColumn = span.FirstColumn;
				}

				if (((ColumnSpan) result).LastColumn < span.LastColumn)
				{
					result.LastColumn = span.LastColumn;
				}

				if (result.FirstRow > span.FirstRow)
				{
					result.FirstRow = span.FirstRow;
				}

				if (result.LastRow < span.LastRow)
				{
					result.LastRow = span.LastRow;
				}

				// Sheets copied from c keep their order, and b's sheets are appended unless
				// already present. When c brought no sheets, b's are added without a duplicate
				// check.
				if (b is SheetArea)
				{
					SheetArea sheets = (SheetArea) b;

					SheetSet merged;
					if (result.Sheets != null && result.Sheets.Length > 0)
					{
						merged = new SheetSet(result.Sheets);

						if (sheets.Sheets != null)
						{
							for (int index = 0 ; index < sheets.Sheets.Length ; index ++)
							{
								if (!merged.Contains(sheets.Sheets[index]))
								{
									merged.Add(sheets.Sheets[index]);
								}
							}
						}
					}
					else
					{
						merged = new SheetSet();

						if (sheets.Sheets != null)
						{
							for (int index = 0 ; index < sheets.Sheets.Length ; index ++)
							{
								merged.Add(sheets.Sheets[index]);
							}
						}
					}

					result.Sheets = merged.ToArray();
				}
			}

			return result;
		}

		RangeArea area = new RangeArea();

		if (c is SingleCell)
		{
			SingleCell cell = (SingleCell) c;
			((ColumnSpan) area).FirstColumn = cell.Column;
			area.LastColumn = cell.Column;
			area.FirstRow = cell.Row;
			area.LastRow = cell.Row;
			// The new RangeArea carries c's ffv value; b never changes it.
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

			if (((ColumnSpan) area).FirstColumn > cell.Column)
			{
				((ColumnSpan) area).FirstColumn = cell.Column;
			}
			else if (((ColumnSpan) area).LastColumn < cell.Column)
			{
				area.LastColumn = cell.Column;
			}

			if (area.FirstRow > cell.Row)
			{
				area.FirstRow = cell.Row;
			}
			else if (area.LastRow < cell.Row)
			{
				area.LastRow = cell.Row;
			}
		}
		else if (b is RangeArea)
		{
			RangeArea range = (RangeArea) b;

			if (((ColumnSpan) area).FirstColumn > ((ColumnSpan) range).FirstColumn)
			{
				((ColumnSpan) area).FirstColumn = ((ColumnSpan) range).FirstColumn;
			}

			if (((ColumnSpan) area).LastColumn < ((ColumnSpan) range).LastColumn)
			{
				area.LastColumn = ((ColumnSpan) range).LastColumn;
			}

			if (area.FirstRow > range.FirstRow)
			{
				area.FirstRow = range.FirstRow;
			}

			if (area.LastRow < range.LastRow)
			{
				area.LastRow = range.LastRow;
			}
		}

		// For a one-cell box involving a cell, b itself is returned rather than the new area, even
		// when c was the cell.
		if ((b is SingleCell || c is SingleCell)
			&& ((ColumnSpan) area).FirstColumn == ((ColumnSpan) area).LastColumn
			&& area.FirstRow == area.LastRow)
		{
			return b;
		}

		return area;
	}

	/// <summary>
	/// The operator text is read from the resource table.
	/// </summary>
	public override string ToString()
	{
		return ResourceLookup.GetString(4469);
	}
}
