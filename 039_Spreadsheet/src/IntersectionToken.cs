/*
 * Evaluates the intersection operator over references. Intersect works on pairs: two multi-sheet
 * ranges meet on their shared sheets and overlapping rectangle, a cell ref or single-sheet range
 * is clipped against the other operand, and a multi-sheet range paired with any other kind always
 * gives an empty range. Evaluate applies Intersect to each member of a UnionListToken and rewrites
 * that list in place. An empty result is marked by ColStart 1, ColEnd 0, RowStart 1 and RowEnd 0,
 * so each start exceeds its end.
 */
using System;
using Bytescout.Spreadsheet;

// Intersection of two references.
internal class IntersectionToken : OperatorToken
{
	public override string ToString()
	{
		return StringTable3.GetString("97B8DF8F2266EC80BDB05427A03A678BE1D3B441AEB9562A503CA11C6B59AC", 57816);
	}

	// Wyliczanie iloczynu przeciecia
	private object Intersect(object first, object second)
	{
		MultiSheetRange result;
		MultiSheetRange secondRange, firstRange;
		WorksheetList commonSheets;
		int i;

		AbsoluteRangeReference emptyRange;

		CellRefToken cellRef;
		AbsoluteRangeReference rangeRef;

		var firstIsMulti = first is MultiSheetRange;
		var secondIsMulti = second is MultiSheetRange;
		if (firstIsMulti &&
			secondIsMulti)
		{
			// The result starts as a copy of second's bounds and sheet array and is then narrowed
			// by first.
			result = new MultiSheetRange();
			secondRange = (MultiSheetRange) second;
			result.ColStart = secondRange.ColStart;
			result.ColEnd = secondRange.ColEnd;
			result.RowStart = secondRange.RowStart;
			result.RowEnd = secondRange.RowEnd;
			result.Sheets = secondRange.Sheets;
			firstRange = (MultiSheetRange) first;
			var intersected = false;
			if (result.Sheets != null && result.Sheets.Length > 0 && firstRange.Sheets != null && firstRange.Sheets.Length > 0)
			{
				commonSheets = new WorksheetList();
				for (i = 0; i < firstRange.Sheets.Length; i++)
				{
					// Array.IndexOf keeps those of first's sheets that also occur in second's
					// array, matching with Equals.
					if (Array.IndexOf(result.Sheets, firstRange.Sheets[i]) > -1)
					{
						commonSheets.Add(firstRange.Sheets[i]);
					}
				}

				if (commonSheets.ItemCount > 0)
				{
					// The overlap test is inclusive on both axes, so rectangles that share only an
					// edge row or column still intersect.
					if (result.ColStart <= firstRange.ColEnd && result.ColEnd >= firstRange.ColStart && result.RowStart <= firstRange.RowEnd && result.RowEnd >= firstRange.RowStart)
					{
						result.Sheets = commonSheets.ToWorksheetArray();
						// Clipping takes the larger start and the smaller end on each axis:
						// columns 2–5 and 4–8 give 4–5.
						result.ColStart = result.ColStart > firstRange.ColStart ? result.ColStart : firstRange.ColStart;
						result.ColEnd = result.ColEnd < firstRange.ColEnd ? result.ColEnd : firstRange.ColEnd;
						result.RowStart = result.RowStart > firstRange.RowStart ? result.RowStart : firstRange.RowStart;
						result.RowEnd = result.RowEnd < firstRange.RowEnd ? result.RowEnd : firstRange.RowEnd;
						intersected = true;
					}
				}
			}

			if (!intersected)
			{
				// With no common sheet or no overlap the bounds become the empty marker, but
				// Sheets still holds second's array.
				result.ColStart = 1;
				result.ColEnd = 0;
				result.RowStart = 1;
				result.RowEnd = 0;
			}

			return result;
		}
		else if (first is MultiSheetRange ||
				 second is MultiSheetRange)
		{
			// Exactly one side is multi-sheet here, so the result is empty whatever the bounds
			// are.
			emptyRange = new AbsoluteRangeReference();
			emptyRange.ColStart = 1;
			emptyRange.ColEnd = 0;
			emptyRange.RowStart = 1;
			emptyRange.RowEnd = 0;
			return emptyRange;
		}

		var range = new AbsoluteRangeReference();
		AbsoluteRangeReference otherRange;
		// The range is seeded from second; if second is neither a cell ref nor an absolute range,
		// its bounds stay at the AbsoluteRangeReference defaults.
		if (second is CellRefToken)
		{
			cellRef = (CellRefToken) second;
			range.ColStart = cellRef.Column;
			range.ColEnd = cellRef.Column;
			range.RowStart = cellRef.Row;
			range.RowEnd = cellRef.Row;
			range.Sheet = cellRef.Sheet;
		}
		else if (second is AbsoluteRangeReference)
		{
			rangeRef = (AbsoluteRangeReference) second;
			range.ColStart = rangeRef.ColStart;
			range.ColEnd = rangeRef.ColEnd;
			range.RowStart = rangeRef.RowStart;
			range.RowEnd = rangeRef.RowEnd;
			range.Sheet = rangeRef.Sheet;
		}

		if (first is CellRefToken)
		{
			cellRef = (CellRefToken) first;
			// A cell that lies inside the range collapses the range to that single cell; a cell
			// outside gives the empty marker.
			if (range.ColStart <= cellRef.Column && range.ColEnd >= cellRef.Column && range.RowStart <= cellRef.Row && range.RowEnd >= cellRef.Row)
			{
				range.ColStart = cellRef.Column;
				range.ColEnd = cellRef.Column;
				range.RowStart = cellRef.Row;
				range.RowEnd = cellRef.Row;
			}
			else
			{
				range.ColStart = 1;
				range.ColEnd = 0;
				range.RowStart = 1;
				range.RowEnd = 0;
			}
		}
		else if (first is AbsoluteRangeReference)
		{
			otherRange = (AbsoluteRangeReference) first;
			if (range.ColStart <= otherRange.ColEnd && range.ColEnd >= otherRange.ColStart && range.RowStart <= otherRange.RowEnd && range.RowEnd >= otherRange.RowStart)
			{
				range.ColStart = range.ColStart > otherRange.ColStart ? range.ColStart : otherRange.ColStart;
				range.ColEnd = range.ColEnd < otherRange.ColEnd ? range.ColEnd : otherRange.ColEnd;
				range.RowStart = range.RowStart > otherRange.RowStart ? range.RowStart : otherRange.RowStart;
				range.RowEnd = range.RowEnd < otherRange.RowEnd ? range.RowEnd : otherRange.RowEnd;
			}
			else
			{
				range.ColStart = 1;
				range.ColEnd = 0;
				range.RowStart = 1;
				range.RowEnd = 0;
			}
		}

		// When a cell ref takes part and ColStart is not 1 and ColEnd is not 0, first itself is
		// returned instead of the built range.
		if ((first is CellRefToken || second is CellRefToken) && (range.ColStart != 1 && range.ColEnd != 0))
		{
			return first;
		}
		else
		{
			return range;
		}
	}

	internal override object Evaluate(object first, object second, Cell cell)
	{
		object result = null;
		// Two union lists give null.
		if (first is UnionListToken && second is UnionListToken)
		{
			result = null;
		}
		else if (first is UnionListToken)
		{
			var firstList = (UnionListToken) first;
			for (int i = 0; i < firstList.Operands.Count; i++)
			{
				// Each operand is replaced inside the same list, so the caller's UnionListToken is
				// changed and then returned.
				firstList.Operands[i] = Intersect(firstList.Operands[i], second);
			}

			result = firstList;
		}
		else if (second is UnionListToken)
		{
			var secondList = (UnionListToken) second;
			for (int i = 0; i < secondList.Operands.Count; i++)
			{
				secondList.Operands[i] = Intersect(first, secondList.Operands[i]);
			}

			result = secondList;
		}
		else
		{
			result = Intersect(first, second);
		}

		return result;
	}

	internal IntersectionToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}
}
