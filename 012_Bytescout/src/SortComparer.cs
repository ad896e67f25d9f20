using System;
using System.Collections;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Orders cells by value for Range.Sort: numbers, then text, then logical values, then errors;
/// blank cells stay last in both directions. With SortTextAsNumbers, text that reads as a
/// number sorts as that number. Text is compared ignoring case unless matchCase is set.
/// </summary>
internal class SortComparer : IComparer
{
	private SortOrder order;
	private SortDataOption dataOption;
	private bool matchCase;

	public SortComparer(SortOrder order, SortDataOption dataOption, bool matchCase)
	{
		this.order = order;
		this.dataOption = dataOption;
		this.matchCase = matchCase;
	}

	public int Compare(object x, object y)
	{
		return CompareValues(((Cell)x).Value, ((Cell)y).Value, order, dataOption, matchCase);
	}

	internal static int CompareValues(object left, object right, SortOrder order, SortDataOption dataOption, bool matchCase)
	{
		left = Normalize(left, dataOption);
		right = Normalize(right, dataOption);
		int leftRank = Rank(left);
		int rightRank = Rank(right);
		if (leftRank == 4 || rightRank == 4)
			return leftRank.CompareTo(rightRank);
		int result;
		if (leftRank != rightRank)
			result = leftRank.CompareTo(rightRank);
		else if (leftRank == 0)
			result = Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
		else if (leftRank == 1)
			result = String.Compare((string)left, (string)right, !matchCase, CultureInfo.CurrentCulture);
		else if (leftRank == 2)
			result = ((bool)left).CompareTo((bool)right);
		else
			result = Convert.ToInt32(left).CompareTo(Convert.ToInt32(right));
		return order == SortOrder.Descending ? -result : result;
	}

	private static object Normalize(object value, SortDataOption dataOption)
	{
		if (value is DateTime)
			return ((DateTime)value).ToOADate();
		string text = value as string;
		if (text != null && dataOption == SortDataOption.SortTextAsNumbers)
		{
			double number;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
				return number;
		}
		return value;
	}

	private static int Rank(object value)
	{
		if (value == null || (value is string && ((string)value).Length == 0))
			return 4;
		if (CellConversionHelper.IsNumeric(value))
			return 0;
		if (value is string)
			return 1;
		if (value is bool)
			return 2;
		return 3;
	}
}
