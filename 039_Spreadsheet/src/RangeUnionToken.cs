/*
 * Evaluates the range operator by building one range that spans both operands. CombineRange seeds
 * the bounds from second and widens them with first. If either side is a MultiSheetRange or
 * Area3DRef the result is a MultiSheetRange whose sheets merge both sides; otherwise it is an
 * AbsoluteRangeReference on second's sheet. Evaluate folds CombineRange across the operands of a
 * UnionListToken, so a union list collapses into a single range.
 */
using Bytescout.Spreadsheet;

// Range
internal class RangeUnionToken : OperatorToken
{
	public override string ToString()
	{
		return StringTable3.GetString("301100D6C3B0E49D41B812E64BFFCD2E1B95AB2A76145EB\0CA7F8AB1BD026B7E1725A6EB74A2676C3B", 61952);
	}

	internal override object Evaluate(object first, object second, Cell cell)
	{
		if (first is UnionListToken && second is UnionListToken)
		{
			// Two union lists give null.
			return null;
		}
		else if (first is UnionListToken)
		{
			var firstList = (UnionListToken) first;
			// Operands[0] is read without a count check, so an empty list throws
			// ArgumentOutOfRangeException.
			object result = CombineRange(firstList.Operands[0], second);
			for (int i = 1; i < firstList.Operands.Count; i++)
			{
				// Each list item is passed as first and the running result as second, so the
				// accumulated range seeds the bounds and the item widens them.
				result = CombineRange(firstList.Operands[i], result);
			}

			return result;
		}
		else if (second is UnionListToken)
		{
			var secondList = (UnionListToken) second;
			object result = CombineRange(first, secondList.Operands[0]);
			for (int i = 1; i < secondList.Operands.Count; i++)
			{
				// The order is reversed in this branch: the running result is first and each item
				// is second, so the item seeds the bounds.
				result = CombineRange(result, secondList.Operands[i]);
			}

			return result;
		}
		else
		{
			return CombineRange(first, second);
		}
	}

	private object CombineRange(object first, object second)
	{
		if (first is MultiSheetRange ||
			second is MultiSheetRange ||
			first is Area3DRef ||
			second is Area3DRef)
		{
			var multiRange = new MultiSheetRange();
			// Area3DRef is handled inside the CellBase branch, so its bounds are read as a single
			// cell and its sheet array is copied.
			if (second is CellBase)
			{
				var secondCell = (CellBase) second;
				multiRange.ColStart = secondCell.Column;
				multiRange.ColEnd = secondCell.Column;
				multiRange.RowStart = secondCell.Row;
				multiRange.RowEnd = secondCell.Row;
				if (second is Area3DRef)
				{
					multiRange.Sheets = ((Area3DRef) second).Sheets;
				}
			}
			else if (second is RangeRecordBase)
			{
				// Only a MultiSheetRange contributes a sheet array; other range records give
				// bounds only.
				var secondRange = (RangeRecordBase) second;
				multiRange.ColStart = secondRange.ColStart;
				multiRange.ColEnd = secondRange.ColEnd;
				multiRange.RowStart = secondRange.RowStart;
				multiRange.RowEnd = secondRange.RowEnd;
				if (second is MultiSheetRange)
				{
					multiRange.Sheets = ((MultiSheetRange) second).Sheets;
				}
			}

			if (first is CellBase)
			{
				var firstCell = (CellBase) first;
				// A column left of the range moves ColStart; any other column is written to
				// ColEnd, and rows follow the same rule.
				if (multiRange.ColStart > firstCell.Column)
				{
					multiRange.ColStart = firstCell.Column;
				}
				else
				{
					multiRange.ColEnd = firstCell.Column;
				}

				if (multiRange.RowStart > firstCell.Row)
				{
					multiRange.RowStart = firstCell.Row;
				}
				else
				{
					multiRange.RowEnd = firstCell.Row;
				}

				if (first is Area3DRef)
				{
					var firstArea = (Area3DRef) first;
					WorksheetList sheets;
					// When sheets already exist, first's sheets are added only if ContainsSheet
					// reports them missing; otherwise all of first's sheets are copied as they
					// are, repeats included.
					if (multiRange.Sheets != null && multiRange.Sheets.Length > 0)
					{
						sheets = new WorksheetList(multiRange.Sheets);
						if (firstArea.Sheets != null)
						{
							for (int i = 0; i < firstArea.Sheets.Length; i++)
							{
								if (!sheets.ContainsSheet(firstArea.Sheets[i]))
								{
									sheets.Add(firstArea.Sheets[i]);
								}
							}
						}
					}
					else
					{
						sheets = new WorksheetList();
						if (firstArea.Sheets != null)
						{
							for (int i = 0; i < firstArea.Sheets.Length; i++)
							{
								sheets.Add(firstArea.Sheets[i]);
							}
						}
					}

					// The merged list replaces Sheets even when first's array was null.
					multiRange.Sheets = sheets.ToWorksheetArray();
				}
			}
			else if (first is RangeRecordBase)
			{
				var firstRange = (RangeRecordBase) first;
				// Each bound only moves outward here: columns 2–5 combined with 4–8 give 2–8.
				if (multiRange.ColStart > firstRange.ColStart)
				{
					multiRange.ColStart = firstRange.ColStart;
				}

				if (multiRange.ColEnd < firstRange.ColEnd)
				{
					multiRange.ColEnd = firstRange.ColEnd;
				}

				if (multiRange.RowStart > firstRange.RowStart)
				{
					multiRange.RowStart = firstRange.RowStart;
				}

				if (multiRange.RowEnd < firstRange.RowEnd)
				{
					multiRange.RowEnd = firstRange.RowEnd;
				}

				if (first is MultiSheetRange)
				{
					var firstMulti = (MultiSheetRange) first;
					WorksheetList sheets;
					if (multiRange.Sheets != null && multiRange.Sheets.Length > 0)
					{
						sheets = new WorksheetList(multiRange.Sheets);
						if (firstMulti.Sheets != null)
						{
							for (int i = 0; i < firstMulti.Sheets.Length; i++)
							{
								if (!sheets.ContainsSheet(firstMulti.Sheets[i]))
								{
									sheets.Add(firstMulti.Sheets[i]);
								}
							}
						}
					}
					else
					{
						sheets = new WorksheetList();
						if (firstMulti.Sheets != null)
						{
							for (int i = 0; i < firstMulti.Sheets.Length; i++)
							{
								sheets.Add(firstMulti.Sheets[i]);
							}
						}
					}

					multiRange.Sheets = sheets.ToWorksheetArray();
				}
			}

			return multiRange;
		}

		// On the single-sheet path the result takes second's Sheet; first's sheet is not
		// consulted.
		var range = new AbsoluteRangeReference();
		if (second is CellRefToken)
		{
			var secondCell = (CellRefToken) second;
			range.ColStart = secondCell.Column;
			range.ColEnd = secondCell.Column;
			range.RowStart = secondCell.Row;
			range.RowEnd = secondCell.Row;
			range.Sheet = secondCell.Sheet;
		}
		else if (second is AbsoluteRangeReference)
		{
			var secondRange = (AbsoluteRangeReference) second;
			range.ColStart = secondRange.ColStart;
			range.ColEnd = secondRange.ColEnd;
			range.RowStart = secondRange.RowStart;
			range.RowEnd = secondRange.RowEnd;
			range.Sheet = secondRange.Sheet;
		}

		if (first is CellRefToken)
		{
			var firstCell = (CellRefToken) first;
			if (range.ColStart > firstCell.Column)
			{
				range.ColStart = firstCell.Column;
			}
			else
			{
				range.ColEnd = firstCell.Column;
			}

			if (range.RowStart > firstCell.Row)
			{
				range.RowStart = firstCell.Row;
			}
			else
			{
				range.RowEnd = firstCell.Row;
			}
		}
		else if (first is AbsoluteRangeReference)
		{
			var firstRange = (AbsoluteRangeReference) first;
			if (range.ColStart > firstRange.ColStart)
			{
				range.ColStart = firstRange.ColStart;
			}

			if (range.ColEnd < firstRange.ColEnd)
			{
				range.ColEnd = firstRange.ColEnd;
			}

			if (range.RowStart > firstRange.RowStart)
			{
				range.RowStart = firstRange.RowStart;
			}

			if (range.RowEnd < firstRange.RowEnd)
			{
				range.RowEnd = firstRange.RowEnd;
			}
		}

		// If a cell ref takes part and the result is a single cell, first itself is returned; a
		// cell combined with the same cell gives back the first token, not a new range.
		if ((first is CellRefToken || second is CellRefToken) && (range.ColStart == range.ColEnd && range.RowStart == range.RowEnd))
		{
			return first;
		}

		return range;
	}

	internal RangeUnionToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}

	internal RangeUnionToken()
		: base(17)
	{

		paramCount = 11;
	}
}
