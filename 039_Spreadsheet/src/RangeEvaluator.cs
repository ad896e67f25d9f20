/*
 * Merges two reference operands of a formula into one rectangular range that covers both, and
 * renders itself as "+". Evaluate accepts cell references, ranges or a FormulaNode whose operands
 * it folds one at a time through Addition, which does the actual widening. Addition treats its
 * arguments unequally: the second operand seeds the new range and the first only widens it. Item
 * lists merge in only from the first operand, and the Group value comes only from the second. The
 * result is a RangeWithItems when either side is one, and otherwise a RangeWithGroup, unless the
 * merge covers a single cell.
 */
using System;
using Bytescout.Spreadsheet;

internal class RangeEvaluator : FormulaBase
{
	internal RangeEvaluator(byte[] data, ushort code) : base(data, code)
	{
	}

	/// <summary>
	/// Two FormulaNode operands give null; otherwise a node's operands are folded left to right
	/// into one range.
	/// </summary>
	internal override object Evaluate(object interim1, object interim2, Cell cell)
	{
		object result = null;
		object result1 = null;
		int i = 0;
		
		if (interim1 is FormulaNode && interim2 is FormulaNode)
		{
			return null;
		}
		
		if (interim1 is FormulaNode || interim2 is FormulaNode)
		{
			FormulaNode topBinaryOperator;
			topBinaryOperator = interim1 as FormulaNode;
			
			if (topBinaryOperator != null)
			{
				// The running result is passed as the second argument, so it seeds each Addition
				// and the next operand widens it.
				result = Addition( topBinaryOperator.operands[0], interim2);
				
				for (i = 1; i < topBinaryOperator.operands.Count; i++)
				{
					result = Addition( topBinaryOperator.operands[i], result);
				}
			}
			else
			{
				topBinaryOperator = interim2 as FormulaNode;
				// Here the running result is the first argument, so each following operand seeds
				// the new range and the accumulated range widens it.
				result1 = Addition( interim1, topBinaryOperator.operands[0]);
				
				for (i = 1; i < topBinaryOperator.operands.Count; i++)
				{
					result1 = Addition( result1, topBinaryOperator.operands[i]);
				}
				
				return result1;
			}
			return result;
		}
		else return(Addition( interim1, interim2));
	}
	
	/// <summary>
	/// Builds a new range object rather than changing either operand, though the seed shares
	/// interim2's Items array until a merge replaces it.
	/// </summary>
	private object Addition( object interim1, object interim2)
	{
		int i = 0;
		int j = 0;
		
		if (interim1 is RangeWithItems || interim2 is RangeWithItems)
		{
			// If either operand is a RangeWithItems, the result is one too, whatever the other
			// operand is.
			RangeWithItems sumreference = new RangeWithItems();
			
			if (interim2 is CellRef)
			{
				CellRef ref1 = (CellRef)interim2;
				sumreference.FromColumn = ref1.ColumnIndex;
				sumreference.ToColumn = ref1.ColumnIndex;
				sumreference.FirstRow = ref1.RowIndex;
				sumreference.LastRow = ref1.RowIndex;
			}
			else if (interim2 is ColumnRange)
			{
				ColumnRange reference2 = (ColumnRange)interim2;
				sumreference.FromColumn = reference2.FromColumn;
				sumreference.ToColumn = reference2.ToColumn;
				sumreference.FirstRow = reference2.FirstRow;
				sumreference.LastRow = reference2.LastRow;
				
				if (interim2 is RangeWithItems)
				{
					sumreference.Items = ((RangeWithItems)interim2).Items;
				}
			}
			
			// Each bound only moves outward: a seed at column 1, row 1 and a first operand at
			// column 3, row 0 give columns 1 to 3 and rows 0 to 1.
			if (interim1 is CellRef)
			{
				CellRef cell2 = (CellRef)interim1;
				
				if (sumreference.FromColumn> cell2.ColumnIndex)
				{
					sumreference.FromColumn = cell2.ColumnIndex;
				}
				if (sumreference.ToColumn< cell2.ColumnIndex)
				{
					sumreference.ToColumn = cell2.ColumnIndex;
				}
				if (sumreference.FirstRow> cell2.RowIndex)
				{
					sumreference.FirstRow = cell2.RowIndex;
				}
				if (sumreference.LastRow< cell2.RowIndex)
				{
					sumreference.LastRow= cell2.RowIndex;
				}
			}
			else if (interim1 is ColumnRange)
			{
				ColumnRange reference = (ColumnRange) interim1;
				
				if (sumreference.FromColumn > reference.FromColumn)
				{
					sumreference.FromColumn = reference.FromColumn;
				}
				if (sumreference.ToColumn < reference.ToColumn)
				{
					sumreference.ToColumn = reference.ToColumn;
				}
				if (sumreference.FirstRow > reference.FirstRow)
				{
					sumreference.FirstRow = reference.FirstRow;
				}
				if (sumreference.LastRow < reference.LastRow)
				{
					sumreference.LastRow = reference.LastRow;
				}
				
				if (interim1 is RangeWithItems)
				{
					RangeWithItems rnumeric = (RangeWithItems)interim1;
					ItemSet l;
					
					// When the seed has items, only items not already in the set are added, so
					// duplicates between the two sides are dropped; when it has none, all of
					// interim1's items are copied without that check.
					if (sumreference.Items != null &&  sumreference.Items.Length > 0)
					{
						l = new ItemSet( sumreference.Items);
						
						if (rnumeric.Items != null)
						{
							for (i = 0; i < rnumeric.Items.Length; i++)
							{
								if (!l.Contains(rnumeric.Items[i]))
								{
									l.Add(rnumeric.Items[i]);
								}
							}
						}
					}
					else
					{
						l = new ItemSet();
						
						if (rnumeric.Items != null)
						{
							for (j = 0; j < rnumeric.Items.Length; j++)
							{
								l.Add(rnumeric.Items[j]);
							}
						}
					}
					
					sumreference.Items = l.ToArray();
				}
			}
			
			return sumreference;
		}
		
		// Neither operand carries items, so the result keeps a Group instead, copied only from
		// interim2.
		RangeWithGroup numreference = new RangeWithGroup();
		
		if (interim2 is CellRef)
		{
			CellRef ref3 = (CellRef)interim2;
			numreference.FromColumn = ref3.ColumnIndex;
			numreference.ToColumn = ref3.ColumnIndex;
			numreference.FirstRow = ref3.RowIndex;
			numreference.LastRow = ref3.RowIndex;
			numreference.Group = ref3.Group;
		}
		
		// When interim2 is neither a CellRef nor a RangeWithGroup, the fields stay as the
		// constructor left them before widening.
		if (interim2 is RangeWithGroup)
		{
			RangeWithGroup num2 = (RangeWithGroup)interim2;
			numreference.FromColumn = num2.FromColumn;
			numreference.ToColumn = num2.ToColumn;
			numreference.FirstRow = num2.FirstRow;
			numreference.LastRow = num2.LastRow;
			numreference.Group = num2.Group;
		}
		
		if (interim1 is CellRef)
		{
			CellRef cellref2 = (CellRef)interim1;
			
			if (numreference.FromColumn> cellref2.ColumnIndex)
			{
				numreference.FromColumn = cellref2.ColumnIndex;
			}
			if (numreference.ToColumn< cellref2.ColumnIndex)
			{
				numreference.ToColumn = cellref2.ColumnIndex;
			}
			if (numreference.FirstRow> cellref2.RowIndex)
			{
				numreference.FirstRow = cellref2.RowIndex;
			}
			if (numreference.LastRow< cellref2.RowIndex)
			{
				numreference.LastRow= cellref2.RowIndex;
			}
		}
		else if (interim1 is RangeWithGroup)
		{
			RangeWithGroup num1 = (RangeWithGroup)interim1;
			
			if (numreference.FromColumn > num1.FromColumn)
			{
				numreference.FromColumn = num1.FromColumn;
			}
			if (numreference.ToColumn < num1.ToColumn)
			{
				numreference.ToColumn = num1.ToColumn;
			}
			if (numreference.FirstRow > num1.FirstRow)
			{
				numreference.FirstRow = num1.FirstRow;
			}
			if (numreference.LastRow < num1.LastRow)
			{
				numreference.LastRow = num1.LastRow;
			}
		}
		
		// When a CellRef takes part and the combined range is one cell, interim1 is returned
		// unchanged, so A1 merged with A1 yields the original reference and not a new range.
		if ((interim1 is CellRef || interim2 is CellRef)
			&& numreference.FromColumn == numreference.ToColumn
			&& numreference.FirstRow == numreference.LastRow)
		{
			return interim1;
		}
		
		return(numreference);
	}
	
	/// <summary>
	/// Gives this operator's text form.
	/// </summary>
	public override string ToString()
	{
		return "+";
	}
}
