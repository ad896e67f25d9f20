using System;

using Bytescout.Spreadsheet;

internal class RangeIntersectOperator : ComparisonToken
{
	internal RangeIntersectOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal override object Evaluate(object b, object c, Cell g)
	{
		ReferenceUnion leftUnion = b as ReferenceUnion;
		if (leftUnion != null)
		{
			ReferenceUnion rightUnion = c as ReferenceUnion;
			if (rightUnion != null)
			{
				return null;
			}
			for (int i = 0; i < leftUnion.References.Count; i++)
			{
				leftUnion.References[i] = this.Intersect(leftUnion.References[i], c);
			}
			return leftUnion;
		}
		if (c is ReferenceUnion)
		{
			ReferenceUnion union = (ReferenceUnion)c;
			for (int x = 0; x < union.References.Count; x++)
			{
				union.References[x] = this.Intersect(b, union.References[x]);
			}
			return union;
		}
		return this.Intersect(b, c);
	}

	private object Intersect(object b, object c)
	{
		ExternArea3DPtg left = b as ExternArea3DPtg;
		if (left != null && c is ExternArea3DPtg)
		{
			ExternArea3DPtg result = new ExternArea3DPtg();
			ExternArea3DPtg right = (ExternArea3DPtg)c;
			result.FirstColumn = right.FirstColumn;
			result.LastColumn = right.LastColumn;
			result.FirstRow = right.FirstRow;
			result.LastRow = right.LastRow;
			result.Sheets = right.Sheets;
			bool overlaps = false;
			if (result.Sheets != null && result.Sheets.Length > 0 && left.Sheets != null && left.Sheets.Length > 0)
			{
				SheetList common = new SheetList();
				for (int s = 0; s < left.Sheets.Length; s++)
				{
					if (Array.IndexOf(result.Sheets, left.Sheets[s]) > -1)
					{
						common.Add(left.Sheets[s]);
					}
				}
				if (common.Count > 0 && result.FirstColumn <= left.LastColumn && result.LastColumn >= left.FirstColumn && result.FirstRow <= left.LastRow && result.LastRow >= left.FirstRow)
				{
					overlaps = true;
					result.Sheets = common.ToArray();
					result.FirstColumn = result.FirstColumn > left.FirstColumn ? result.FirstColumn : left.FirstColumn;
					result.LastColumn = result.LastColumn < left.LastColumn ? result.LastColumn : left.LastColumn;
					result.FirstRow = result.FirstRow > left.FirstRow ? result.FirstRow : left.FirstRow;
					result.LastRow = result.LastRow < left.LastRow ? result.LastRow : left.LastRow;
				}
			}
			if (!overlaps)
			{
				result.FirstColumn = 1u;
				result.LastColumn = 0u;
				result.FirstRow = 1u;
				result.LastRow = 0u;
			}
			return result;
		}
		if (b is ExternArea3DPtg || c is ExternArea3DPtg)
		{
			Area3DPtg empty = new Area3DPtg();
			empty.FirstColumn = 1u;
			empty.LastColumn = 0u;
			empty.FirstRow = 1u;
			empty.LastRow = 0u;
			return empty;
		}
		Area3DPtg range = new Area3DPtg();
		if (c is CellReference)
		{
			CellReference rightCell = (CellReference)c;
			range.FirstColumn = rightCell.Column;
			range.LastColumn = rightCell.Column;
			range.FirstRow = rightCell.Row;
			range.LastRow = rightCell.Row;
			range.Sheet = rightCell.Sheet;
		}
		else if (c is Area3DPtg)
		{
			Area3DPtg rightArea = (Area3DPtg)c;
			range.FirstColumn = rightArea.FirstColumn;
			range.LastColumn = rightArea.LastColumn;
			range.FirstRow = rightArea.FirstRow;
			range.LastRow = rightArea.LastRow;
			range.Sheet = rightArea.Sheet;
		}
		if (b is CellReference)
		{
			CellReference leftCell = (CellReference)b;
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
		else if (b is Area3DPtg)
		{
			Area3DPtg leftArea = (Area3DPtg)b;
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
		if ((b is CellReference || c is CellReference) && range.FirstColumn != 1u && range.LastColumn != 0u)
		{
			return b is CellReference ? b : c;
		}
		return range;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("͑", 60007), 59670);
	}
}
