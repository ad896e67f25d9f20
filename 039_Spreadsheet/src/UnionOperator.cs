/*
 * Evaluates a reference operator whose Combine intersects its operands. Evaluate returns null when
 * both sides are ReferenceList objects. When one side is a list, it replaces each item in place
 * with that item's intersection with the other operand and returns the same list, so the caller's
 * list is changed. Combine intersects two SheetRange3D values by shared sheets and overlapping
 * bounds, and returns an empty AreaRange when only one side is a SheetRange3D. Otherwise it
 * intersects single-sheet cells and areas, starting from the right operand's bounds.
 */
using System;
using Bytescout.Spreadsheet;

/// <summary>
/// Binary operators &lt;column ref&gt;  &lt;column ref&gt;. 
/// </summary>
internal class UnionOperator : FormulaToken
{
	internal UnionOperator(byte[] bytes, ushort size) : base(bytes, size)
	{
	}

	internal override object Evaluate(object left, object right, Cell target)
	{
		ReferenceList list1 = left as ReferenceList;
		ReferenceList list2 = right as ReferenceList;

		if(list1 != null && list2 != null) return null;

		ReferenceList list3 = left as ReferenceList;
		if(list3 != null)
		{
			list3 = (ReferenceList)left;
			// left is List, right is simple value
			for(int i = 0; i < list3.Items.Count; i++)
			{
				list3.Items[i] = Combine(list3.Items[i], right);
			}
			return list3;
		}

		if(right is ReferenceList)
		{
		    ReferenceList rightList = (ReferenceList) right;
		    for(int x=0;x<rightList.Items.Count;x++)
			{
				// left is simple value, right is List
                rightList.Items[x] = Combine(left, rightList.Items[x]);
			}
			return rightList;
		}

		return Combine(left, right);
	}

	private object Combine(object left, object right)
	{
		// Intersects two references. An empty result is marked by inverted bounds: FirstColumn 1 above
		// LastColumn 0, and FirstRow 1 above LastRow 0.
		SheetRange3D leftRange = left as SheetRange3D;
		SheetRange3D rightRange = right as SheetRange3D;
		if(leftRange != null && rightRange != null)
		{
			// both left and right are references to several sheets
			SheetRange3D result3D = new SheetRange3D();
			((AreaBase)result3D).FirstColumn = ((AreaBase)rightRange).FirstColumn;
			result3D.LastColumn = ((AreaBase)rightRange).LastColumn;
			result3D.FirstRow = rightRange.FirstRow;
			result3D.LastRow = rightRange.LastRow;
			result3D.Sheets = rightRange.Sheets;
			bool found = false;
			// A null or empty sheet array on either side leaves found false, so the result is the
			// empty marker.
			if(result3D.Sheets != null && result3D.Sheets.Length > 0 && leftRange.Sheets != null && leftRange.Sheets.Length > 0)
			{
				// Shared sheets are collected in the left operand's order.
				SheetList common = new SheetList();
				for(int i = 0; i < leftRange.Sheets.Length; i++)
					if(Array.IndexOf(result3D.Sheets, leftRange.Sheets[i]) > -1)
						common.Add(leftRange.Sheets[i]);
				// An overlap needs at least one shared sheet and both spans to touch. The result
				// then keeps the larger first bounds and the smaller last bounds. Example: a right
				// range of columns 2–5, rows 1–10 and a left range of columns 4–8, rows 6–12 give
				// columns 4–5, rows 6–10.
				if(common.afuj > 0 &&
					((AreaBase)result3D).FirstColumn <= ((AreaBase)leftRange).LastColumn &&
					((AreaBase)result3D).LastColumn >= ((AreaBase)leftRange).FirstColumn &&
					result3D.FirstRow <= leftRange.LastRow &&
					result3D.LastRow >= leftRange.FirstRow)
				{
					result3D.Sheets = common.ToArray();
					((AreaBase)result3D).FirstColumn = Math.Max(((AreaBase)result3D).FirstColumn, ((AreaBase)leftRange).FirstColumn);
					result3D.LastColumn = Math.Min(((AreaBase)result3D).LastColumn, ((AreaBase)leftRange).LastColumn);
					result3D.FirstRow = Math.Max(result3D.FirstRow, leftRange.FirstRow);
					result3D.LastRow = Math.Min(result3D.LastRow, leftRange.LastRow);
					found = true;
				}
			}
			if(!found)
			{
				((AreaBase)result3D).FirstColumn = 1;
				result3D.LastColumn = 0;
				result3D.FirstRow = 1;
				result3D.LastRow = 0;
			}
			return result3D;
		}

		// Mixing a SheetRange3D with a single-sheet reference gives an empty AreaRange, not a
		// SheetRange3D.
		if(left is SheetRange3D || right is SheetRange3D)
		{
			AreaRange emptyRange = new AreaRange();
			((AreaBase)emptyRange).FirstColumn = 1;
			emptyRange.LastColumn = 0;
			emptyRange.FirstRow = 1;
			emptyRange.LastRow = 0;
			return emptyRange;
		}

		// both left and right are single references
		AreaRange resultValue = new AreaRange();
		if(right is CellReference)
		{
		    CellReference vr = (CellReference)right;
		    resultValue.agfm = vr.aggp;
		    resultValue.LastRow = vr.Row;
			resultValue.FirstRow = vr.Row;
			resultValue.LastColumn = vr.Column;
			((AreaBase)resultValue).FirstColumn = vr.Column;
		}
		else if(right is AreaRange)
		{
		    AreaRange fr = (AreaRange)right;
		    resultValue.LastRow = fr.LastRow;
			resultValue.FirstRow = fr.FirstRow;
			resultValue.LastColumn = ((AreaBase)fr).LastColumn;
			((AreaBase)resultValue).FirstColumn = ((AreaBase)fr).FirstColumn;
			resultValue.agfm = fr.agfm;
		}

		// A left cell inside the area collapses the result to that cell. A cell outside it gives
		// the empty marker.
		if(left is CellReference)
		{
		    CellReference vl = (CellReference)left;
		    if(((AreaBase)resultValue).FirstColumn > vl.Column ||
				((AreaBase)resultValue).LastColumn < vl.Column ||
				resultValue.FirstRow > vl.Row ||
				resultValue.LastRow < vl.Row)
			{
				((AreaBase)resultValue).FirstColumn = 1;
				resultValue.LastColumn = 0;
				resultValue.FirstRow = 1;
				resultValue.LastRow = 0;
			}
			else
			{
				((AreaBase)resultValue).FirstColumn = vl.Column;
				resultValue.LastColumn = vl.Column;
				resultValue.FirstRow = vl.Row;
				resultValue.LastRow = vl.Row;
			}
		}
		else if(left is AreaRange)
		{
		    AreaRange fl = (AreaRange)left;
		    // Two areas overlap unless one ends before the other begins on either axis.
		    if(((AreaBase)resultValue).FirstColumn > ((AreaBase)fl).LastColumn ||
		        ((AreaBase)resultValue).LastColumn < ((AreaBase)fl).FirstColumn ||
				resultValue.FirstRow > fl.LastRow ||
				resultValue.LastRow < fl.FirstRow)
			{
				((AreaBase)resultValue).FirstColumn = 1;
				resultValue.LastColumn = 0;
				resultValue.FirstRow = 1;
				resultValue.LastRow = 0;
			}
			else
			{
				((AreaBase)resultValue).FirstColumn = Math.Max(((AreaBase)resultValue).FirstColumn, ((AreaBase)fl).FirstColumn);
				resultValue.LastColumn = Math.Min(((AreaBase)resultValue).LastColumn, ((AreaBase)fl).LastColumn);
				resultValue.FirstRow = Math.Max(resultValue.FirstRow, fl.FirstRow);
				resultValue.LastRow = Math.Min(resultValue.LastRow, fl.LastRow);
			}
		}
		// When a cell is involved and the result has neither FirstColumn 1 nor LastColumn 0, the cell operand
		// itself is returned instead of the new area.
		if(left is CellReference || right is CellReference)
		    if(((AreaBase)resultValue).FirstColumn != 1 && ((AreaBase)resultValue).LastColumn != 0)
				return left is CellReference ? left : right;
		return resultValue;
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(2923);
	}
}
