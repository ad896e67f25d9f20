/*
 * Evaluates a reference operator whose Combine builds the smallest area that covers both operands.
 * Evaluate returns null when both operands are ReferenceList objects. When one side is a list it
 * folds Combine across the items; otherwise it combines the pair. Combine takes its starting
 * bounds from the right operand and widens them with the left. A SheetRange3D on either side makes
 * the result a SheetRange3D with merged sheets; otherwise the result is an AreaRange.
 */
using Bytescout.Spreadsheet;

/// <summary>
/// Binary operator range association defines column/row ranges and sets from 
/// from references on both sides.
/// </summary> 
internal class IntersectOperator : FormulaToken
{
	internal IntersectOperator(byte[] bytes, ushort size) : base(bytes, size)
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
			// left is List
			list3 = (ReferenceList)left;
			// Each item is passed as the left operand, with the running result on the right. An
			// empty list makes Items[0] throw ArgumentOutOfRangeException.
			object sum = Combine(list3.Items[0], right);
            for (int i = 1; i < list3.Items.Count; i++)
			{
				sum = Combine(list3.Items[i], sum);
			}
			return sum;
		}

		ReferenceList list4 = right as ReferenceList;
		if(list4 != null)
		{
			// right is List
			list4 = (ReferenceList)right;
			// Here the running result stays on the left and each item goes on the right, so each
			// item's bounds and sheets seed its step.
			object sum = Combine(left, list4.Items[0]);
            for (int i = 1; i < list4.Items.Count; i++)
			{
				sum = Combine(sum, list4.Items[i]);
			}
			return sum;
		}

		return Combine(left, right);
	}

	private object Combine(object left, object right)
	{
		if(left is SheetRange3D || right is SheetRange3D)
		{
		    // If the right operand is neither a cell nor an area, the new SheetRange3D keeps its
		    // default bounds before the left operand is applied.
		    SheetRange3D resultValue = new SheetRange3D();
		    if(right is CellReference)
			{
			    CellReference rightptg = (CellReference)right;
			    ((AreaBase)resultValue).FirstColumn = rightptg.Column;
			    resultValue.LastColumn = rightptg.Column;
			    resultValue.FirstRow = rightptg.Row;
				resultValue.LastRow = rightptg.Row;
			}
            else if(right is AreaBase)
			{
			    AreaBase rightptg = (AreaBase)right;
			    resultValue.FirstRow = rightptg.FirstRow;
				resultValue.LastRow = rightptg.LastRow;
				resultValue.LastColumn = rightptg.LastColumn;
				((AreaBase)resultValue).FirstColumn = rightptg.FirstColumn;
				// Only a right SheetRange3D contributes sheets at this point. A plain area leaves
				// Sheets unset.
				if(right is SheetRange3D) resultValue.Sheets = ((SheetRange3D)right).Sheets;
			}

			if(left is CellReference)
			{
			    CellReference leftptg = (CellReference)left;
			    // A cell moves only one bound of each pair: below FirstColumn it replaces FirstColumn, above LastColumn
			    // it replaces LastColumn. Rows follow the same rule.
			    if(((AreaBase)resultValue).FirstColumn > leftptg.Column)
			        ((AreaBase)resultValue).FirstColumn = leftptg.Column;
			    else if(((AreaBase)resultValue).LastColumn < leftptg.Column)
			        resultValue.LastColumn = leftptg.Column;
				if(resultValue.FirstRow > leftptg.Row)
			        resultValue.FirstRow = leftptg.Row;
			    else if(resultValue.LastRow < leftptg.Row)
			        resultValue.LastRow = leftptg.Row;
			}
            else if(left is AreaBase)
			{
			    // An area widens each of the four bounds on its own, unlike the cell case above.
			    AreaBase leftptg = (AreaBase)left;
			    if(((AreaBase)resultValue).FirstColumn > leftptg.FirstColumn)
					((AreaBase)resultValue).FirstColumn = leftptg.FirstColumn;
				if(((AreaBase)resultValue).LastColumn < leftptg.LastColumn)
					resultValue.LastColumn = leftptg.LastColumn;
				if(resultValue.FirstRow > leftptg.FirstRow)
					resultValue.FirstRow = leftptg.FirstRow;
				if(resultValue.LastRow < leftptg.LastRow)
					resultValue.LastRow = leftptg.LastRow;
			    // merge worksheets;
			    if(left is SheetRange3D)
			    {
			        SheetRange3D catleft = (SheetRange3D) left;
			        // Sheets are merged as a union: the right operand's sheets keep their order,
			        // and any of the left operand's sheets not yet present are appended.
			        if(resultValue.Sheets != null && resultValue.Sheets.Length > 0)
			        {
			            SheetList wss = new SheetList(resultValue.Sheets);
			            if(catleft.Sheets != null)
			                for(int i=0;i<catleft.Sheets.Length;i++)
			                    if(!wss.Contains(catleft.Sheets[i]))
			                        wss.Add(catleft.Sheets[i]);
			            resultValue.Sheets = wss.ToArray();
			        }
			        else
			        {
			            // With no sheets from the right, the left operand's sheets are copied over
			            // unchanged.
			            SheetList wss = new SheetList();
			            if(catleft.Sheets != null)
			            for(int i=0;i<catleft.Sheets.Length;i++)
			                wss.Add(catleft.Sheets[i]);
			            resultValue.Sheets = wss.ToArray();
                    }
			    }
			}
			return resultValue;
		}

		// The same widening is applied to single-sheet references, with agfm carried from the
		// right operand's aggp or agfm. Example: a right area of columns 1–2, rows 1–2 and a left
		// cell at column 3, row 5 give columns 1–3, rows 1–5.
		AreaRange rangeValue = new AreaRange();
		if(right is CellReference)
		{
			CellReference rightCell = (CellReference)right;
			rangeValue.LastRow = rightCell.Row;
			rangeValue.LastColumn = rightCell.Column;
			rangeValue.FirstRow = rightCell.Row;
			rangeValue.agfm = rightCell.aggp;
			((AreaBase)rangeValue).FirstColumn = rightCell.Column;
		}
		else if(right is AreaRange)
		{
			AreaRange rightArea = (AreaRange)right;
			rangeValue.LastRow = rightArea.LastRow;
			rangeValue.LastColumn = ((AreaBase)rightArea).LastColumn;
			rangeValue.FirstRow = rightArea.FirstRow;
			((AreaBase)rangeValue).FirstColumn = ((AreaBase)rightArea).FirstColumn;
			rangeValue.agfm = rightArea.agfm;
		}

		if(left is CellReference)
		{
			CellReference leftCell = (CellReference)left;
			if(((AreaBase)rangeValue).FirstColumn > leftCell.Column)
				((AreaBase)rangeValue).FirstColumn = leftCell.Column;
			else if(((AreaBase)rangeValue).LastColumn < leftCell.Column)
				rangeValue.LastColumn = leftCell.Column;
			if(rangeValue.FirstRow > leftCell.Row)
				rangeValue.FirstRow = leftCell.Row;
			else if(rangeValue.LastRow < leftCell.Row)
				rangeValue.LastRow = leftCell.Row;
		}
		else if(left is AreaRange)
		{
			AreaRange leftArea = (AreaRange)left;
			if(((AreaBase)rangeValue).FirstColumn > ((AreaBase)leftArea).FirstColumn)
				((AreaBase)rangeValue).FirstColumn = ((AreaBase)leftArea).FirstColumn;
			if(((AreaBase)rangeValue).LastColumn < ((AreaBase)leftArea).LastColumn)
				rangeValue.LastColumn = ((AreaBase)leftArea).LastColumn;
			if(rangeValue.FirstRow > leftArea.FirstRow)
				rangeValue.FirstRow = leftArea.FirstRow;
			if(rangeValue.LastRow < leftArea.LastRow)
				rangeValue.LastRow = leftArea.LastRow;
		}

		// A cell combined into a one-cell area returns the left operand itself rather than the new
		// AreaRange.
		if(left is CellReference || right is CellReference)
			if(((AreaBase)rangeValue).FirstColumn == ((AreaBase)rangeValue).LastColumn && rangeValue.FirstRow == rangeValue.LastRow)
				return left;
		return rangeValue;
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(5518);
	}
}
