/*
 * Registers spreadsheet function names against handler delegates in three sorted tables, and
 * supplies helpers that turn formula operands into number arrays and discount dated cash flows.
 * The static constructor fills every table once, before the class is first used, and links the
 * second and third tables to ushort kind keys in HandlerTablesByKind. CollectNumbers and
 * CollectNumbersAndDates walk area, external area or array operands cell by cell and return either
 * a double array or a FORMULAERROR value. ComputeXnpv works on plain arrays and does not touch the
 * tables.
 */
using Bytescout.Spreadsheet.Constants;
using System;
using System.Collections;

internal partial class SumFunctionRegistry
{
	/// <summary>
	/// Keyed by function name; SortedList.Add throws on a name already in the same list, but one
	/// name may appear in different lists.
	/// </summary>
	public static SortedList PrimaryHandlers;

	public static SortedList SecondaryHandlers;

	public static SortedList TertiaryHandlers;

	/// <summary>
	/// Keys are boxed ushort values, so a lookup must also pass a ushort: a boxed int of the same
	/// number does not match.
	/// </summary>
	public static Hashtable HandlerTablesByKind;

	static SumFunctionRegistry()
	{
		PrimaryHandlers = new SortedList();
		SecondaryHandlers = new SortedList();
		TertiaryHandlers = new SortedList();
		HandlerTablesByKind = new Hashtable();
		PrimaryHandlers.Add("SUM", new CellFunctionHandler(SumValues));
		SecondaryHandlers.Add("SUMIF", new CellFunctionHandler(SumValues));
		TertiaryHandlers.Add("SUMIFS", new CellFunctionHandler(SumValues));
		PrimaryHandlers.Add("MIN", new CellFunctionHandler(MinValues));
		SecondaryHandlers.Add("MINIFS", new CellFunctionHandler(MinValues));
		TertiaryHandlers.Add("MINIFS", new CellFunctionHandler(MinValues));
		PrimaryHandlers.Add("MAX", new CellFunctionHandler(MaxValues));
		SecondaryHandlers.Add("MAXIFS", new CellFunctionHandler(MaxValues));
		TertiaryHandlers.Add("MAXIFS", new CellFunctionHandler(MaxValues));
		PrimaryHandlers.Add("NUMBERVALUE", new CellFunctionHandler(AverageValues));
		SecondaryHandlers.Add("AVERAGEIF", new CellFunctionHandler(AverageValues));
		TertiaryHandlers.Add("AVERAGEIFS", new CellFunctionHandler(AverageValues));
		HandlerTablesByKind.Add((ushort)7, SecondaryHandlers);
		HandlerTablesByKind.Add((ushort)49, TertiaryHandlers);
	}

	/// <summary>
	/// Returns a double array built from the operand, or FORMULAERROR.NUM for operand types it does
	/// not handle. Area bounds are inclusive, so rows 1..2 by columns 0..1 visit 4 cells. Cells
	/// that TryGetNumber rejects are skipped silently.
	/// </summary>
	private static object CollectNumbers(object operand)
	{
		NumberCollector collector = new NumberCollector();
		double number = double.NaN;
		Area3DPtg area = operand as Area3DPtg;
		if (area != null)
		{
			for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
			{
				for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
				{
					if (FormulaFunctions.TryGetNumber(area.Sheet[row, column], out number))
					{
						collector.Add(number);
					}
				}
			}
			return collector.ToArray();
		}
		if (operand is ExternArea3DPtg)
		{
			ExternArea3DPtg externArea = (ExternArea3DPtg)operand;
			// Every sheet in the external range is scanned over the same row and column bounds.
			for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
			{
				for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
				{
					for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
					{
						if (FormulaFunctions.TryGetNumber(externArea.Sheets[sheet][row, column], out number))
						{
							collector.Add(number);
						}
					}
				}
			}
			return collector.ToArray();
		}
		if (operand is ArrayPtg)
		{
			object[,] array = (object[,])((ArrayPtg)operand).GetValue();
			for (int i = 0; i < array.GetLength(0); i++)
			{
				for (int j = 0; j < array.GetLength(1); j++)
				{
					if (!CellConversionHelper.IsNumber(array[i, j]))
					{
						// A single non-numeric element discards everything collected so far and
						// fails the whole array.
						return FORMULAERROR.VALUE;
					}
					collector.Add(Convert.ToDouble(array[i, j]));
				}
			}
			return collector.ToArray();
		}
		return FORMULAERROR.NUM;
	}

	/// <summary>
	/// Like CollectNumbers, but text cells that parse as dates also contribute their OLE Automation
	/// day number. It has no array branch, so an ArrayPtg yields FORMULAERROR.NUM.
	/// </summary>
	private static object CollectNumbersAndDates(object operand)
	{
		NumberCollector collector = new NumberCollector();
		double number = double.NaN;
		DateTime dateTime;
		Area3DPtg area = operand as Area3DPtg;
		if (area != null)
		{
			for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
			{
				for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
				{
					if (FormulaFunctions.TryGetNumber(area.Sheet[row, column], out number))
					{
						collector.Add(number);
					}
					if (area.Sheet[row, column].cellKind == CellType.LABEL || area.Sheet[row, column].cellKind == CellType.LABELSST)
					{
						if (FormulaFunctions.TryParseDate(Convert.ToString(area.Sheet[row, column].Value), out dateTime))
						{
							collector.Add(dateTime.ToOADate());
						}
					}
				}
			}
			return collector.ToArray();
		}
		if (!(operand is ExternArea3DPtg))
		{
			return FORMULAERROR.NUM;
		}
		ExternArea3DPtg externArea = (ExternArea3DPtg)operand;
		for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
		{
			for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
			{
				for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
				{
					if (FormulaFunctions.TryGetNumber(externArea.Sheets[sheet][row, column], out number))
					{
						collector.Add(number);
					}
					if (externArea.Sheets[sheet][row, column].cellKind == CellType.LABEL || externArea.Sheets[sheet][row, column].cellKind == CellType.LABELSST)
					{
						if (FormulaFunctions.TryParseDate(Convert.ToString(externArea.Sheets[sheet][row, column].Value), out dateTime))
						{
							collector.Add(dateTime.ToOADate());
						}
					}
				}
			}
		}
		return collector.ToArray();
	}

	/// <summary>
	/// Adds values[0] undiscounted, then divides each later value by (1+rate) raised to its day
	/// offset from dates[0] over 365. For values {-100, 110}, dates 365 days apart and rate 0.1:
	/// -100 + 110/1.1 = 0. It needs a non-empty values array and a dates array at least as long.
	/// </summary>
	internal static double ComputeXnpv(double[] values, double[] dates, double rate)
	{
		if (rate <= -1.0)
		{
			// Keeps 1+rate positive, since Math.Pow of zero or a negative base with a fractional
			// exponent gives infinity or NaN.
			rate = -0.99999999;
		}
		double total = values[0];
		for (int i = 1; i < values.Length; i++)
		{
			total += values[i] / Math.Pow(1.0 + rate, (dates[i] - dates[0]) / 365.0);
		}
		return total;
	}
}
