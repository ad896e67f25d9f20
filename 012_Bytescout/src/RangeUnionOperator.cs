/*
 * Combines two references into the smallest rectangle covering both, not a list of separate
 * ranges. Evaluate folds a ReferenceUnion on either side into one rectangle member by member, and
 * Union handles one pair. If either operand is an external 3D area, the result is an external 3D
 * area whose sheet list merges both sides. Otherwise it is a plain area that takes the right
 * operand's sheet, or it is the left operand itself when the cover is a single cell.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;

internal class RangeUnionOperator : ComparisonToken
{
	internal RangeUnionOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal RangeUnionOperator() : base(17)
	{
		base.Precedence = 11;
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
			// References[0] is read first, so an empty union throws ArgumentOutOfRangeException;
			// each later member is folded into the running result.
			object result = this.Union(leftUnion.References[0], right);
			for (int i = 1; i < leftUnion.References.Count; i++)
			{
				result = this.Union(leftUnion.References[i], result);
			}
			return result;
		}
		if (right is ReferenceUnion)
		{
			ReferenceUnion union = (ReferenceUnion)right;
			object obj = this.Union(left, union.References[0]);
			for (int index = 1; index < union.References.Count; index++)
			{
				obj = this.Union(obj, union.References[index]);
			}
			return obj;
		}
		return this.Union(left, right);
	}

	private object Union(object left, object right)
	{
		if (left is ExternArea3DPtg || right is ExternArea3DPtg)
		{
			ExternArea3DPtg result = new ExternArea3DPtg();
			// The right operand seeds the bounds; if it is neither a cell nor an area, the bounds
			// keep whatever a new token starts with.
			CellReference rightCell = right as CellReference;
			if (rightCell != null)
			{
				result.FirstColumn = rightCell.Column;
				result.LastColumn = rightCell.Column;
				result.FirstRow = rightCell.Row;
				result.LastRow = rightCell.Row;
			}
			else
			{
				AreaPtgBase rightArea = right as AreaPtgBase;
				if (rightArea != null)
				{
					result.FirstColumn = rightArea.FirstColumn;
					result.LastColumn = rightArea.LastColumn;
					result.FirstRow = rightArea.FirstRow;
					result.LastRow = rightArea.LastRow;
					if (right is ExternArea3DPtg)
					{
						result.Sheets = ((ExternArea3DPtg)right).Sheets;
					}
				}
			}
			if (left is CellReference)
			{
				CellReference leftCell = (CellReference)left;
				// A left cell widens only the side it falls outside: cell A5 with a C3 seed gives
				// A3:C5.
				if (result.FirstColumn > leftCell.Column)
				{
					result.FirstColumn = leftCell.Column;
				}
				else if (result.LastColumn < leftCell.Column)
				{
					result.LastColumn = leftCell.Column;
				}
				if (result.FirstRow > leftCell.Row)
				{
					result.FirstRow = leftCell.Row;
				}
				else if (result.LastRow < leftCell.Row)
				{
					result.LastRow = leftCell.Row;
				}
			}
			else
			{
				AreaPtgBase leftArea = left as AreaPtgBase;
				if (leftArea != null)
				{
					if (result.FirstColumn > leftArea.FirstColumn)
					{
						result.FirstColumn = leftArea.FirstColumn;
					}
					if (result.LastColumn < leftArea.LastColumn)
					{
						result.LastColumn = leftArea.LastColumn;
					}
					if (result.FirstRow > leftArea.FirstRow)
					{
						result.FirstRow = leftArea.FirstRow;
					}
					if (result.LastRow < leftArea.LastRow)
					{
						result.LastRow = leftArea.LastRow;
					}
					if (left is ExternArea3DPtg)
					{
						ExternArea3DPtg leftExtern = (ExternArea3DPtg)left;
						SheetList sheets;
						// Sheets merge right first, then each left sheet not already present:
						// right {S1, S2} and left {S2, S3} give {S1, S2, S3}.
						if (result.Sheets != null && result.Sheets.Length > 0)
						{
							sheets = new SheetList(result.Sheets);
							if (leftExtern.Sheets != null)
							{
								for (int i = 0; i < leftExtern.Sheets.Length; i++)
								{
									if (!sheets.Contains(leftExtern.Sheets[i]))
									{
										sheets.Add(leftExtern.Sheets[i]);
									}
								}
							}
						}
						else
						{
							// With no right sheets, the list is just the left sheets, or empty
							// when the left has none.
							sheets = new SheetList();
							if (leftExtern.Sheets != null)
							{
								for (int index = 0; index < leftExtern.Sheets.Length; index++)
								{
									sheets.Add(leftExtern.Sheets[index]);
								}
							}
						}
						result.Sheets = sheets.ToArray();
					}
				}
			}
			return result;
		}
		// Without an external area, the plain area starts from the right operand and takes its
		// Sheet.
		Area3DPtg range = new Area3DPtg();
		CellReference cell = right as CellReference;
		if (cell != null)
		{
			range.FirstColumn = cell.Column;
			range.LastColumn = cell.Column;
			range.FirstRow = cell.Row;
			range.LastRow = cell.Row;
			range.Sheet = cell.Sheet;
		}
		else
		{
			Area3DPtg area = right as Area3DPtg;
			if (area != null)
			{
				range.FirstColumn = area.FirstColumn;
				range.LastColumn = area.LastColumn;
				range.FirstRow = area.FirstRow;
				range.LastRow = area.LastRow;
				range.Sheet = area.Sheet;
			}
		}
		if (left is CellReference)
		{
			CellReference otherCell = (CellReference)left;
			if (range.FirstColumn > otherCell.Column)
			{
				range.FirstColumn = otherCell.Column;
			}
			else if (range.LastColumn < otherCell.Column)
			{
				range.LastColumn = otherCell.Column;
			}
			if (range.FirstRow > otherCell.Row)
			{
				range.FirstRow = otherCell.Row;
			}
			else if (range.LastRow < otherCell.Row)
			{
				range.LastRow = otherCell.Row;
			}
		}
		else
		{
			Area3DPtg otherArea = left as Area3DPtg;
			if (otherArea != null)
			{
				// A left area widens each bound independently: B2:C3 on the left with D4:E5 on the
				// right gives B2:E5.
				if (range.FirstColumn > otherArea.FirstColumn)
				{
					range.FirstColumn = otherArea.FirstColumn;
				}
				if (range.LastColumn < otherArea.LastColumn)
				{
					range.LastColumn = otherArea.LastColumn;
				}
				if (range.FirstRow > otherArea.FirstRow)
				{
					range.FirstRow = otherArea.FirstRow;
				}
				if (range.LastRow < otherArea.LastRow)
				{
					range.LastRow = otherArea.LastRow;
				}
			}
		}
		// If a cell took part and the cover is one cell, as with A1 and A1, the left operand is
		// returned instead of a new area.
		if ((left is CellReference || right is CellReference) && range.FirstColumn == range.LastColumn && range.FirstRow == range.LastRow)
		{
			return left;
		}
		return range;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("Ꮳ", 59048), 62833);
	}
}
