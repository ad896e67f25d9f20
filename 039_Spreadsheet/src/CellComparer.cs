using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Compares cells for sorting
/// </summary>
internal class CellComparer : IComparer 
{
	private SortOrder sortOrder = SortOrder.Ascending;
	private SortDataOption dataOption = SortDataOption.SortNormal;
	private bool matchCase = true;

	/// <summary>
	/// Constructs new cell comparer
	/// </summary>
	/// <param name="sortOrder">Sorting order (ascending or descending)</param>
	/// <param name="sortMode">Sorting mode</param>
	/// <param name="matchCase">Whether text comparison is case sensitive</param>
	public CellComparer(SortOrder sortOrder, SortDataOption sortMode, bool matchCase)
	{
		this.sortOrder = sortOrder;
		this.dataOption = sortMode;
		this.matchCase = matchCase;
	}

	/// <summary>
	/// Compares two cells
	/// </summary>
	/// <param name="obj1">First cell to compare</param>
	/// <param name="obj2">Second cell to compare</param>
	int IComparer.Compare(object obj1, object obj2) 
	{
		try 
		{
			return CompareCells((Cell)obj1, (Cell)obj2, this.sortOrder, this.dataOption, this.matchCase);				
		} 
		catch (Exception)
		{
			throw;
		}
	}
    
	/// <summary>
	/// Compares two cells according to passed data
	/// </summary>
	/// <param name="Cell1">First Cell</param>
	/// <param name="Cell2">Second Cell</param>
	/// <returns>1, -1 or 0</returns>
	internal static int CompareCells(Cell Cell1, Cell Cell2, SortOrder sortOrder, SortDataOption dataOption, bool matchCase)
	{
		object o1 = Cell1.Value;
		object o2 = Cell2.Value;
		
		if(o1 == null) 
			return (o2 == null) ? 0 : 1;
		
		if(o2 == null) 
			return -1;
		
		int order = (sortOrder == SortOrder.Ascending) ? 1 : -1;

		// convert to numbers 
		if(dataOption == SortDataOption.SortTextAsNumbers) 
		{
			CultureInfo locale = Cell1.Worksheet.Workbook.Locale;
			double dblValue;
			if(o1 is string && SpreadsheetUtils.TryConvertToDouble(o1, locale, out dblValue)) 
				o1 = dblValue;
			if(o2 is string && SpreadsheetUtils.TryConvertToDouble(o2, locale, out dblValue)) 
				o2 = dblValue;
		}

		// apply different compare operators depends on O1 & O2
		if(o1 is double)
		{
			// Double comparison 
			
			if(o2 is double) 
			{
				double dbl1 = (double)o1, dbl2 = (double)o2;
				if(dbl1 < dbl2) return -1 * order;
				if(dbl1 > dbl2) return 1 * order;
				return 0;
			} 
			else 
				if(o2 is string) return -1 * order;				
			else if(o2 is bool) return -1 * order;				
			else if(o2 is FORMULAERROR) return -1 * order;
		}
		else if(o1 is string)
		{
			// String comparison 
			if(o2 is string) 
			{		
				return string.Compare((string)o1, (string)o2, !matchCase) * order;	
			}
			else if(o2 is double) return 1 * order;				
			else if(o2 is bool) return -1 * order;				
			else if(o2 is FORMULAERROR) return -1 * order;
		}
		else if(o1 is bool)
		{
			if(o2 is bool) 
			{
				// Boolean comparison 
				bool b1 = (bool)o1, b2 = (bool)o2;

				if(b1 && !b2) return 1 * order;
				if(!b1 && b2) return -1 * order;
				return 0;
			}
			else if(o2 is double) return 1 * order;				
			else if(o2 is string) return 1 * order;				
			else if(o2 is FORMULAERROR) return -1 * order;
		}
		else if(o1 is FORMULAERROR)
		{
			if(o2 is double || o2 is string || o2 is bool) return 1 * order;				
		}

		return 0;
	}
}
