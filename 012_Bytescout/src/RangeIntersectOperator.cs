/*
 * Evaluates the intersection of two references, returning a new area token for the overlap or an
 * empty area whose first row and column are 1 and whose last row and column are 0. Evaluate
 * spreads the work over a ReferenceUnion on either side by intersecting each member with the other
 * operand, and Intersect handles one pair. Two external 3D areas are clipped both by their shared
 * sheets and by their rectangles. Cells and plain areas are clipped by rectangle only and take the
 * right operand's sheet.
 */
using System;

using Bytescout.Spreadsheet;

internal class RangeIntersectOperator : ComparisonToken
{
	internal RangeIntersectOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal override object Evaluate(object left, object right, Cell cell)
	{
		ReferenceUnion leftUnion = left as ReferenceUnion;
		if (leftUnion != null)
		{
			ReferenceUnion rightUnion = right as ReferenceUnion;
			if (rightUnion != null)
			{
				// Unions on both sides are not handled and yield null.
				return null;
			}
			for (int i = 0; i < leftUnion.References.Count; i++)
			{
				// Each member is replaced in place, so the left union's own list is changed and
				// then returned.
				leftUnion.References[i] = this.Intersect(leftUnion.References[i], right);
			}
			return leftUnion;
		}
		if (right is ReferenceUnion)
		{
			ReferenceUnion union = (ReferenceUnion)right;
			for (int x = 0; x < union.References.Count; x++)
			{
				union.References[x] = this.Intersect(left, union.References[x]);
			}
			return union;
		}
		return this.Intersect(left, right);
	}

	private object Intersect(object left, object right)
	{
		ExternArea3DPtg leftExtern = left as ExternArea3DPtg;
		if (leftExtern != null && right is ExternArea3DPtg)
		{
			ExternArea3DPtg result = new ExternArea3DPtg();
			ExternArea3DPtg rightExtern = (ExternArea3DPtg)right;
			result.FirstColumn = rightExtern.FirstColumn;
			result.LastColumn = rightExtern.LastColumn;
			result.FirstRow = rightExtern.FirstRow;
			result.LastRow = rightExtern.LastRow;
			result.Sheets = rightExtern.Sheets;
			bool overlaps = false;
			if (result.Sheets != null && result.Sheets.Length > 0 && leftExtern.Sheets != null && leftExtern.Sheets.Length > 0)
			{
				SheetList common = new SheetList();
				for (int s = 0; s < leftExtern.Sheets.Length; s++)
				{
					// Shared sheets are kept in the left operand's order.
					if (Array.IndexOf(result.Sheets, leftExtern.Sheets[s]) > -1)
					{
						common.Add(leftExtern.Sheets[s]);
					}
				}
				if (common.Count > 0 && result.FirstColumn <= leftExtern.LastColumn && result.LastColumn >= leftExtern.FirstColumn && result.FirstRow <= leftExtern.LastRow && result.LastRow >= leftExtern.FirstRow)
				{
					overlaps = true;
					result.Sheets = common.ToArray();
					// The overlap takes the larger first and the smaller last bound: left B2:D5
					// and right C3:F9 give C3:D5.
					result.FirstColumn = result.FirstColumn > leftExtern.FirstColumn ? result.FirstColumn : leftExtern.FirstColumn;
					result.LastColumn = result.LastColumn < leftExtern.LastColumn ? result.LastColumn : leftExtern.LastColumn;
					result.FirstRow = result.FirstRow > leftExtern.FirstRow ? result.FirstRow : leftExtern.FirstRow;
					result.LastRow = result.LastRow < leftExtern.LastRow ? result.LastRow : leftExtern.LastRow;
				}
			}
			if (!overlaps)
			{
				// First greater than last marks the empty result used throughout this class.
				result.FirstColumn = 1u;
				result.LastColumn = 0u;
				result.FirstRow = 1u;
				result.LastRow = 0u;
			}
			return result;
		}
		// Mixing an external 3D area with any other kind gives an empty plain area.
		if (left is ExternArea3DPtg || right is ExternArea3DPtg)
		{
			Area3DPtg empty = new Area3DPtg();
			empty.FirstColumn = 1u;
			empty.LastColumn = 0u;
			empty.FirstRow = 1u;
			empty.LastRow = 0u;
			return empty;
		}
		Area3DPtg range = new Area3DPtg();
		if (right is CellReference)
		{
			CellReference rightCell = (CellReference)right;
			range.FirstColumn = rightCell.Column;
			range.LastColumn = rightCell.Column;
			range.FirstRow = rightCell.Row;
			range.LastRow = rightCell.Row;
			range.Sheet = rightCell.Sheet;
		}
		else if (right is Area3DPtg)
		{
			Area3DPtg rightArea = (Area3DPtg)right;
			range.FirstColumn = rightArea.FirstColumn;
			range.LastColumn = rightArea.LastColumn;
			range.FirstRow = rightArea.FirstRow;
			range.LastRow = rightArea.LastRow;
			range.Sheet = rightArea.Sheet;
		}
		if (left is CellReference)
		{
			CellReference leftCell = (CellReference)left;
			// A left cell outside the right range empties the result; inside it, the result
			// shrinks to that one cell.
			if (range.FirstColumn > leftCell.Column || range.LastColumn < leftCell.Column || range.FirstRow > leftCell.Row || range.LastRow < leftCell.Row)
			{
				range.FirstColumn = 1u;
				range.LastColumn = 0u;
				range.FirstRow = 1u;
				range.LastRow = 0u;
			}
			else
			{
				range.FirstColumn = leftCell.Column;
				range.LastColumn = leftCell.Column;
				range.FirstRow = leftCell.Row;
				range.LastRow = leftCell.Row;
			}
		}
		else if (left is Area3DPtg)
		{
			Area3DPtg leftArea = (Area3DPtg)left;
			if (range.FirstColumn > leftArea.LastColumn || range.LastColumn < leftArea.FirstColumn || range.FirstRow > leftArea.LastRow || range.LastRow < leftArea.FirstRow)
			{
				range.FirstColumn = 1u;
				range.LastColumn = 0u;
				range.FirstRow = 1u;
				range.LastRow = 0u;
			}
			else
			{
				range.FirstColumn = range.FirstColumn > leftArea.FirstColumn ? range.FirstColumn : leftArea.FirstColumn;
				range.LastColumn = range.LastColumn < leftArea.LastColumn ? range.LastColumn : leftArea.LastColumn;
				range.FirstRow = range.FirstRow > leftArea.FirstRow ? range.FirstRow : leftArea.FirstRow;
				range.LastRow = range.LastRow < leftArea.LastRow ? range.LastRow : leftArea.LastRow;
			}
		}
		// When a cell took part and FirstColumn isn't 1 and LastColumn isn't 0, the cell operand
		// itself is returned instead of the new area, the left one if it is a cell.
		if ((left is CellReference || right is CellReference) && range.FirstColumn != 1u && range.LastColumn != 0u)
		{
			return left is CellReference ? left : right;
		}
		return range;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("͑", 60007), 59670);
	}
}
