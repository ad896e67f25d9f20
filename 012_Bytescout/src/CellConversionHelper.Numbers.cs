using System;

internal partial class CellConversionHelper
{
	/// <summary>True for the numeric value types a cell or a formula operand can hold.</summary>
	public static bool IsNumeric(object value)
	{
		return value is double || value is float || value is decimal || value is int || value is uint
			|| value is short || value is ushort || value is long || value is ulong || value is byte || value is sbyte;
	}

	public static bool IsNumber(object value)
	{
		return IsNumeric(value);
	}

	/// <summary>
	/// Orders two values: numbers by value, anything else by its text, ignoring case.
	/// </summary>
	public static int CompareObjects(object left, object right)
	{
		if (IsNumeric(left) && IsNumeric(right))
			return Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
		return String.Compare(Convert.ToString(left), Convert.ToString(right), StringComparison.OrdinalIgnoreCase);
	}
}
