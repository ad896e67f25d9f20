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

	/// <summary>
	/// Two lists yield null. When one side is a list, each of its items is combined with the other
	/// operand.
	/// </summary>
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
				// Items are replaced in place, so the list passed in is changed and then returned.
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
		// Intersects two references. An empty result is marked by inverted bounds: afmn 1 above
		// afmo 0, and FirstRow 1 above LastRow 0.
		SheetRange3D leftRange = left as SheetRange3D;
		SheetRange3D rightRange = right as SheetRange3D;
		if(leftRange != null && rightRange != null)
		{
			// both left and right are references to several sheets
			SheetRange3D result3D = new SheetRange3D();
			((AreaBase)result3D).afmn = ((AreaBase)rightRange).afmn;
			result3D.afmo = ((AreaBase)rightRange).afmo;
			result3D.FirstRow = rightRange.FirstRow;
			result3D.LastRow = rightRange.LastRow;
			result3D.agfu = rightRange.agfu;
			bool found = false;
			// The result keeps only the sheets both sides share, and only when their bounds also
			// overlap. Otherwise it is marked empty.
			if(result3D.agfu != null && result3D.agfu.Length > 0 && leftRange.agfu != null && leftRange.agfu.Length > 0)
			{
				SheetList common = new SheetList();
				for(int i = 0; i < leftRange.agfu.Length; i++)
					if(Array.IndexOf(result3D.agfu, leftRange.agfu[i]) > -1)
						common.xka(leftRange.agfu[i]);
				if(common.afuj > 0 &&
					((AreaBase)result3D).afmn <= ((AreaBase)leftRange).afmo &&
					((AreaBase)result3D).afmo >= ((AreaBase)leftRange).afmn &&
					result3D.FirstRow <= leftRange.LastRow &&
					result3D.LastRow >= leftRange.FirstRow)
				{
					result3D.agfu = common.ahhm();
					((AreaBase)result3D).afmn = Math.Max(((AreaBase)result3D).afmn, ((AreaBase)leftRange).afmn);
					result3D.afmo = Math.Min(((AreaBase)result3D).afmo, ((AreaBase)leftRange).afmo);
					result3D.FirstRow = Math.Max(result3D.FirstRow, leftRange.FirstRow);
					result3D.LastRow = Math.Min(result3D.LastRow, leftRange.LastRow);
					found = true;
				}
			}
			if(!found)
			{
				((AreaBase)result3D).afmn = 1;
				result3D.afmo = 0;
				result3D.FirstRow = 1;
				result3D.LastRow = 0;
			}
			return result3D;
		}

		// A multi-sheet reference paired with any other operand gives an empty area.
		if(left is SheetRange3D || right is SheetRange3D)
		{
			AreaRange emptyRange = new AreaRange();
			((AreaBase)emptyRange).afmn = 1;
			emptyRange.afmo = 0;
			emptyRange.FirstRow = 1;
			emptyRange.LastRow = 0;
			return emptyRange;
		}

		// both left and right are single references
		AreaRange resultValue = new AreaRange();
		// Starts from the right operand's bounds and agfm, then narrows them by the left one. Any
		// other right operand leaves the new area's fields unset.
		if(right is CellReference)
		{
		    CellReference vr = (CellReference)right;
		    resultValue.agfm = vr.aggp;
		    resultValue.LastRow = vr.aggl;
			resultValue.FirstRow = vr.aggl;
			resultValue.afmo = vr.aggm;
			((AreaBase)resultValue).afmn = vr.aggm;
		}
		else if(right is AreaRange)
		{
		    AreaRange fr = (AreaRange)right;
		    resultValue.LastRow = fr.LastRow;
			resultValue.FirstRow = fr.FirstRow;
			resultValue.afmo = ((AreaBase)fr).afmo;
			((AreaBase)resultValue).afmn = ((AreaBase)fr).afmn;
			resultValue.agfm = fr.agfm;
		}

		if(left is CellReference)
		{
		    CellReference vl = (CellReference)left;
		    if(((AreaBase)resultValue).afmn > vl.aggm ||
				((AreaBase)resultValue).afmo < vl.aggm ||
				resultValue.FirstRow > vl.aggl ||
				resultValue.LastRow < vl.aggl)
			{
				((AreaBase)resultValue).afmn = 1;
				resultValue.afmo = 0;
				resultValue.FirstRow = 1;
				resultValue.LastRow = 0;
			}
			else
			{
				((AreaBase)resultValue).afmn = vl.aggm;
				resultValue.afmo = vl.aggm;
				resultValue.FirstRow = vl.aggl;
				resultValue.LastRow = vl.aggl;
			}
		}
		else if(left is AreaRange)
		{
		    AreaRange fl = (AreaRange)left;
		    if(((AreaBase)resultValue).afmn > ((AreaBase)fl).afmo ||
		        ((AreaBase)resultValue).afmo < ((AreaBase)fl).afmn ||
				resultValue.FirstRow > fl.LastRow ||
				resultValue.LastRow < fl.FirstRow)
			{
				((AreaBase)resultValue).afmn = 1;
				resultValue.afmo = 0;
				resultValue.FirstRow = 1;
				resultValue.LastRow = 0;
			}
			else
			{
				((AreaBase)resultValue).afmn = Math.Max(((AreaBase)resultValue).afmn, ((AreaBase)fl).afmn);
				resultValue.afmo = Math.Min(((AreaBase)resultValue).afmo, ((AreaBase)fl).afmo);
				resultValue.FirstRow = Math.Max(resultValue.FirstRow, fl.FirstRow);
				resultValue.LastRow = Math.Min(resultValue.LastRow, fl.LastRow);
			}
		}
		// When a cell is involved and the result has neither afmn 1 nor afmo 0, the cell operand
		// itself is returned instead of the new area.
		if(left is CellReference || right is CellReference)
		    if(((AreaBase)resultValue).afmn != 1 && ((AreaBase)resultValue).afmo != 0)
				return left is CellReference ? left : right;
		return resultValue;
	}

	public override string ToString()
	{
		return ResourceLookup.abeh(2923);
	}
}
