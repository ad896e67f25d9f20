using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// The SUM, MIN, MAX and AVERAGE handlers of the name tables: ranges and arrays give their
/// numbers (CollectNumbers), other arguments are read as numbers; the first error is returned.
/// </summary>
internal partial class SumFunctionRegistry
{
	internal static object SumValues(object[] args, Cell cell)
	{
		object collected = CollectArguments(args, cell);
		if (!(collected is double[]))
			return collected;
		double sum = 0;
		foreach (double value in (double[])collected)
			sum += value;
		return sum;
	}

	internal static object MinValues(object[] args, Cell cell)
	{
		object collected = CollectArguments(args, cell);
		if (!(collected is double[]))
			return collected;
		double[] values = (double[])collected;
		if (values.Length == 0)
			return 0d;
		double result = values[0];
		foreach (double value in values)
			if (value < result)
				result = value;
		return result;
	}

	internal static object MaxValues(object[] args, Cell cell)
	{
		object collected = CollectArguments(args, cell);
		if (!(collected is double[]))
			return collected;
		double[] values = (double[])collected;
		if (values.Length == 0)
			return 0d;
		double result = values[0];
		foreach (double value in values)
			if (value > result)
				result = value;
		return result;
	}

	internal static object AverageValues(object[] args, Cell cell)
	{
		object collected = CollectArguments(args, cell);
		if (!(collected is double[]))
			return collected;
		double[] values = (double[])collected;
		if (values.Length == 0)
			return FORMULAERROR.DIV0;
		double sum = 0;
		foreach (double value in values)
			sum += value;
		return sum / values.Length;
	}

	private static object CollectArguments(object[] args, Cell cell)
	{
		NumberCollector collector = new NumberCollector();
		foreach (object arg in args)
		{
			if (arg is Area3DPtg || arg is ExternArea3DPtg || arg is ArrayPtg)
			{
				object numbers = CollectNumbers(arg);
				if (!(numbers is double[]))
					return numbers;
				collector.AddRange((double[])numbers);
				continue;
			}
			object value = FormulaFunctions.CoerceToNumber(arg, cell);
			if (!(value is double))
				return value;
			collector.Add((double)value);
		}
		return collector.ToArray();
	}
}
