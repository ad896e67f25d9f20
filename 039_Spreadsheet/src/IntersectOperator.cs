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

	/// <summary>
	/// Builds the smallest reference that spans both operands. Two lists yield null.
	/// </summary>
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
			// Folds the list into one span, keeping each item as the left operand. An empty list
			// throws on Items[0].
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
			// The same fold with the list on the right, so each item stays the right operand.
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
		// If either side spans sheets, so does the result. It starts from the right operand's
		// bounds and sheets.
		if(left is SheetRange3D || right is SheetRange3D)
		{
		    SheetRange3D resultValue = new SheetRange3D();
		    if(right is CellReference)
			{
			    CellReference rightptg = (CellReference)right;
			    ((AreaBase)resultValue).afmn = rightptg.aggm;
			    resultValue.afmo = rightptg.aggm;
			    resultValue.FirstRow = rightptg.aggl;
				resultValue.LastRow = rightptg.aggl;
			}
            else if(right is AreaBase)
			{
			    AreaBase rightptg = (AreaBase)right;
			    resultValue.FirstRow = rightptg.FirstRow;
				resultValue.LastRow = rightptg.LastRow;
				resultValue.afmo = rightptg.afmo;
				((AreaBase)resultValue).afmn = rightptg.afmn;
				if(right is SheetRange3D) resultValue.agfu = ((SheetRange3D)right).agfu;
			}

			if(left is CellReference)
			{
			    CellReference leftptg = (CellReference)left;
			    // A cell moves only one bound of each pair: below afmn it replaces afmn, above afmo
			    // it replaces afmo. Rows follow the same rule.
			    if(((AreaBase)resultValue).afmn > leftptg.aggm)
			        ((AreaBase)resultValue).afmn = leftptg.aggm;
			    else if(((AreaBase)resultValue).afmo < leftptg.aggm)
			        resultValue.afmo = leftptg.aggm;
				if(resultValue.FirstRow > leftptg.aggl)
			        resultValue.FirstRow = leftptg.aggl;
			    else if(resultValue.LastRow < leftptg.aggl)
			        resultValue.LastRow = leftptg.aggl;
			}
            else if(left is AreaBase)
			{
			    AreaBase leftptg = (AreaBase)left;
			    if(((AreaBase)resultValue).afmn > leftptg.afmn)
					((AreaBase)resultValue).afmn = leftptg.afmn;
				if(((AreaBase)resultValue).afmo < leftptg.afmo)
					resultValue.afmo = leftptg.afmo;
				if(resultValue.FirstRow > leftptg.FirstRow)
					resultValue.FirstRow = leftptg.FirstRow;
				if(resultValue.LastRow < leftptg.LastRow)
					resultValue.LastRow = leftptg.LastRow;
			    // merge worksheets;
			    if(left is SheetRange3D)
			    {
			        SheetRange3D catleft = (SheetRange3D) left;
			        // The left's sheets are added only when missing, after the right's. With no
			        // sheets on the right, the left's are copied.
			        if(resultValue.agfu != null && resultValue.agfu.Length > 0)
			        {
			            SheetList wss = new SheetList(resultValue.agfu);
			            if(catleft.agfu != null)
			                for(int i=0;i<catleft.agfu.Length;i++)
			                    if(!wss.ahhl(catleft.agfu[i]))
			                        wss.xka(catleft.agfu[i]);
			            resultValue.agfu = wss.ahhm();
			        }
			        else
			        {
			            SheetList wss = new SheetList();
			            if(catleft.agfu != null)
			            for(int i=0;i<catleft.agfu.Length;i++)
			                wss.xka(catleft.agfu[i]);
			            resultValue.agfu = wss.ahhm();
                    }
			    }
			}
			return resultValue;
		}

		// Single-sheet case: starts from the right operand, then widens the bounds to take in the
		// left one.
		AreaRange rangeValue = new AreaRange();
		if(right is CellReference)
		{
			CellReference rightCell = (CellReference)right;
			rangeValue.LastRow = rightCell.aggl;
			rangeValue.afmo = rightCell.aggm;
			rangeValue.FirstRow = rightCell.aggl;
			rangeValue.agfm = rightCell.aggp;
			((AreaBase)rangeValue).afmn = rightCell.aggm;
		}
		else if(right is AreaRange)
		{
			AreaRange rightArea = (AreaRange)right;
			rangeValue.LastRow = rightArea.LastRow;
			rangeValue.afmo = ((AreaBase)rightArea).afmo;
			rangeValue.FirstRow = rightArea.FirstRow;
			((AreaBase)rangeValue).afmn = ((AreaBase)rightArea).afmn;
			rangeValue.agfm = rightArea.agfm;
		}

		if(left is CellReference)
		{
			CellReference leftCell = (CellReference)left;
			if(((AreaBase)rangeValue).afmn > leftCell.aggm)
				((AreaBase)rangeValue).afmn = leftCell.aggm;
			else if(((AreaBase)rangeValue).afmo < leftCell.aggm)
				rangeValue.afmo = leftCell.aggm;
			if(rangeValue.FirstRow > leftCell.aggl)
				rangeValue.FirstRow = leftCell.aggl;
			else if(rangeValue.LastRow < leftCell.aggl)
				rangeValue.LastRow = leftCell.aggl;
		}
		else if(left is AreaRange)
		{
			AreaRange leftArea = (AreaRange)left;
			if(((AreaBase)rangeValue).afmn > ((AreaBase)leftArea).afmn)
				((AreaBase)rangeValue).afmn = ((AreaBase)leftArea).afmn;
			if(((AreaBase)rangeValue).afmo < ((AreaBase)leftArea).afmo)
				rangeValue.afmo = ((AreaBase)leftArea).afmo;
			if(rangeValue.FirstRow > leftArea.FirstRow)
				rangeValue.FirstRow = leftArea.FirstRow;
			if(rangeValue.LastRow < leftArea.LastRow)
				rangeValue.LastRow = leftArea.LastRow;
		}

		// When a cell is involved and the span is a single cell, left itself is returned.
		if(left is CellReference || right is CellReference)
			if(((AreaBase)rangeValue).afmn == ((AreaBase)rangeValue).afmo && rangeValue.FirstRow == rangeValue.LastRow)
				return left;
		return rangeValue;
	}

	public override string ToString()
	{
		return ResourceLookup.abeh(5518);
	}
}
