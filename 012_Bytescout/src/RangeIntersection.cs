using Bytescout.Spreadsheet;

/// <summary>
/// Operator whose Intersect builds the smallest bounding range covering both operands, folding
/// across every item of a RangeList operand.
/// </summary>
internal class RangeIntersection : FormulaOperator
{
	internal RangeIntersection(byte[] b, ushort c)
		: base(b , c)
	{
	}

	internal override object Intersect(object b, object c, Cell g)
	{
		object result;
		int index;

		if (b is RangeList && c is RangeList)
		{
			// Two lists are not folded; the result is null.
			return null;
		}

		if (b is RangeList)
		{
			RangeList list = (RangeList) b;

			// Reads Items[0] without checking the count, so a list operand must hold at least one
			// item.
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

		result = IntersectPair(b, other.Items[0]);

		for (index = 1 ; index < other.Items.Count ; index ++)
		{
			result = IntersectPair(result, other.Items[index]);
		}

		return result;
	}


	private object IntersectPair(object b, object c)
	{
		// If either side spans sheets, the result spans sheets too, and its sheet list is the
		// union of both sides' sheets.
		if (b is SheetArea || c is SheetArea)
		{
			SheetArea result = new SheetArea();

			if (c is SingleCell)
			{
				SingleCell cell = (SingleCell) c;
				((ColumnSpan) result).ffj = cell.fgv;
				result.ffk = cell.fgv;
				result.FirstRow = cell.fgu;
				result.LastRow = cell.fgu;
			}
			else if (c is ColumnSpan)
			{
				ColumnSpan span = (ColumnSpan) c;
				((ColumnSpan) result).ffj = span.ffj;
				result.ffk = span.ffk;
				result.FirstRow = span.FirstRow;
				result.LastRow = span.LastRow;

				if (c is SheetArea)
				{
					result.fgd = ((SheetArea) c).fgd;
				}
			}

			if (b is SingleCell)
			{
				SingleCell cell = (SingleCell) b;

				// The else-if applies because a cell can be outside at most one end of the column
				// span. Example: span columns 3..5 with a cell in column 7 gives 3..7.
				if (((ColumnSpan) result).ffj > cell.fgv)
				{
					((ColumnSpan) result).ffj = cell.fgv;
				}
				else if (((ColumnSpan) result).ffk < cell.fgv)
				{
					result.ffk = cell.fgv;
				}

				if (result.FirstRow > cell.fgu)
				{
					result.FirstRow = cell.fgu;
				}
				else if (result.LastRow < cell.fgu)
				{
					result.LastRow = cell.fgu;
				}
			}
			else if (b is ColumnSpan)
			{
				ColumnSpan span = (ColumnSpan) b;

				if (((ColumnSpan) result).ffj > span.ffj)
				{
					((ColumnSpan) result).ffj = span.ffj;
				}

				if (((ColumnSpan) result).ffk < span.ffk)
				{
					result.ffk = span.ffk;
				}

				if (result.FirstRow > span.FirstRow)
				{
					result.FirstRow = span.FirstRow;
				}

				if (result.LastRow < span.LastRow)
				{
					result.LastRow = span.LastRow;
				}

				if (b is SheetArea)
				{
					SheetArea sheets = (SheetArea) b;

					SheetSet merged;
					if (result.fgd != null && result.fgd.Length > 0)
					{
						// Sheets already present are skipped, so each sheet appears only once in
						// the merged list.
						merged = new SheetSet(result.fgd);

						if (sheets.fgd != null)
						{
							for (int index = 0 ; index < sheets.fgd.Length ; index ++)
							{
								if (!merged.guq(sheets.fgd[index]))
								{
									merged.bzw(sheets.fgd[index]);
								}
							}
						}
					}
					else
					{
						merged = new SheetSet();

						if (sheets.fgd != null)
						{
							for (int index = 0 ; index < sheets.fgd.Length ; index ++)
							{
								merged.bzw(sheets.fgd[index]);
							}
						}
					}

					result.fgd = merged.gur();
				}
			}

			return result;
		}

		RangeArea area = new RangeArea();

		if (c is SingleCell)
		{
			SingleCell cell = (SingleCell) c;
			((ColumnSpan) area).ffj = cell.fgv;
			area.ffk = cell.fgv;
			area.FirstRow = cell.fgu;
			area.LastRow = cell.fgu;
			area.ffv = cell.fgy;
		}
		else if (c is RangeArea)
		{
			RangeArea range = (RangeArea) c;
			((ColumnSpan) area).ffj = ((ColumnSpan) range).ffj;
			area.ffk = ((ColumnSpan) range).ffk;
			area.FirstRow = range.FirstRow;
			area.LastRow = range.LastRow;
			area.ffv = range.ffv;
		}

		if (b is SingleCell)
		{
			SingleCell cell = (SingleCell) b;

			// A single cell widens the area only on the side where it falls outside.
			if (((ColumnSpan) area).ffj > cell.fgv)
			{
				((ColumnSpan) area).ffj = cell.fgv;
			}
			else if (((ColumnSpan) area).ffk < cell.fgv)
			{
				area.ffk = cell.fgv;
			}

			if (area.FirstRow > cell.fgu)
			{
				area.FirstRow = cell.fgu;
			}
			else if (area.LastRow < cell.fgu)
			{
				area.LastRow = cell.fgu;
			}
		}
		else if (b is RangeArea)
		{
			RangeArea range = (RangeArea) b;

			if (((ColumnSpan) area).ffj > ((ColumnSpan) range).ffj)
			{
				((ColumnSpan) area).ffj = ((ColumnSpan) range).ffj;
			}

			if (((ColumnSpan) area).ffk < ((ColumnSpan) range).ffk)
			{
				area.ffk = ((ColumnSpan) range).ffk;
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

		// When the covering range is a single cell, the original cell operand b is returned rather
		// than a new one-cell area.
		if ((b is SingleCell || c is SingleCell)
			&& ((ColumnSpan) area).ffj == ((ColumnSpan) area).ffk
			&& area.FirstRow == area.LastRow)
		{
			return b;
		}

		return area;
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4469);
	}
}
