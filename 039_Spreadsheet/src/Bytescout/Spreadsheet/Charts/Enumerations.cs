/*
 * Defines the enumerations used by chart settings for axes, grouping, bubble sizing, line dash
 * styles, blank cells, labels, legend placement and tick marks.
 */
using System;

namespace Bytescout.Spreadsheet.Charts
{
	public enum AxisCrossingPoint
	{
		ExactValue = 0,
		AutoZero = 1,
		Max = 2,
		Min = 3
	}

	public enum AxisOrientation
	{
		MaxMin = 0,
		MinMax = 1
	}

	public enum AxisPosition
	{
		Bottom = 0,
		Left = 1,
		Right = 2,
		Top = 3
	}

	public enum BarGrouping
	{
		Clustered = 0,
		PercentStacked = 1,
		Stacked = 2,
		Standard = 3
	}

	public enum BubbleSizeRepresents
	{
		Area = 0,
		Width = 1
	}

	/// <summary>
	/// Dash is 0, so default(ChartLineStyle) is Dash, not Solid.
	/// </summary>
	public enum ChartLineStyle
	{
		Dash = 0,
		DashDot = 1,
		Dot = 2,
		LgDash = 3,
		LgDashDot = 4,
		LgDashDotDot = 5,
		Solid = 6,
		SysDash = 7,
		SysDashDot = 8,
		SysDashDotDot = 9,
		SysDot = 10
	}

	public enum DisplayBlanksAs
	{
		Gap = 0,
		Span = 1,
		Zero = 2
	}

	/// <summary>
	/// Grouping shares member names with BarGrouping but not their values. PercentStacked is 0 here
	/// and 1 in BarGrouping, so converting between the two through an int changes the meaning.
	/// </summary>
	public enum Grouping
	{
		PercentStacked = 0,
		Stacked = 1,
		Standard = 2
	}

	public enum LabelAlignment
	{
		Center = 0,
		Left = 1,
		Right = 2
	}

	public enum LegendPosition
	{
		Bottom = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		TopRight = 4
	}

	public enum TickLabelPosition
	{
		High = 0,
		Low = 1,
		NextTo = 2,
		None = 3
	}

	public enum TickMark
	{
		Cross = 0,
		Inside = 1,
		None = 2,
		Outside = 3
	}

	/// <summary>
	/// XlAxisType is short and has no zero member, so default(XlAxisType) is 0 with no name. Its
	/// members are not declared in value order.
	/// </summary>
	public enum XlAxisType : short
	{
		xlCategory = 1,
		xlSeriesAxis = 3,
		xlValue = 2
	}
}
