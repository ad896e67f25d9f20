/*
 * Defines the binary operator tokens of a parsed formula and how the comparison operators evaluate
 * them. Each token is built either from a buffer and offset or from its one-byte code. It is
 * marked as an operator view and given a precedence rank. The comparison tokens first unwrap
 * ValueRecord operands to their values. They then either test equality directly or turn the shared
 * Compare ordering into a boolean, while ResolveOperand reduces an area operand to one value for
 * the cell being computed.
 */
using System;
using System.Globalization;
using Bytescout.Spreadsheet;

#region ComparisonToken
/// <summary>
/// Abstract class for all operators (+,-,*, etc).
/// </summary>
abstract class ComparisonToken : ConstantToken 
{
	#region constructor

	/// <summary>
	/// Precedence is not assigned on this path, so it stays 0 unless a subclass constructor sets
	/// it.
	/// </summary>
	internal ComparisonToken(byte[] buffer, ushort offset) : base(buffer, offset) 
	{
		options = ViewKind.Operator;
	}

	internal ComparisonToken(byte code) : base(code) 
	{
		// A token created from its code alone keeps that single byte as its data.
		this.data = new byte[] {code};
		options = ViewKind.Operator;
	}

	#endregion

	/// <summary>
	/// Combines two operand values into a result for the given cell; the comparison subclasses
	/// return a boxed bool.
	/// </summary>
	internal abstract object Evaluate(object left, object right, Cell cell);

	/// <summary>
	/// Picks from an area the value on the formula cell's own row. For an area covering rows 2 to
	/// 10 and a cell on row 5, it reads Sheet[5, FirstColumn]. ValueRecord operands are unwrapped,
	/// and anything else is returned unchanged.
	/// </summary>
	internal object ResolveOperand(object operand, Cell cell)
	{
		Area3DPtg area = operand as Area3DPtg;
		if (area != null)
		{
			// An area wider than one column cannot give a single value and yields the #VALUE
			// error; for example, columns 2 to 3 give a difference of 1.
			if (area.LastColumn - area.FirstColumn > 0)
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			// A cell whose row falls outside the area has no matching value, which also gives
			// #VALUE.
			if (cell.RowIndex < area.FirstRow || cell.RowIndex > area.LastRow)
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			return area.Sheet[cell.RowIndex, (int)area.FirstColumn].Value;
		}
		ValueRecord record = operand as ValueRecord;
		if (record != null)
			return record.GetValue();
		return operand;
	}
    
	#region Matching

    /// <summary>
    /// Orders two operands for the relational tokens; only the sign of the result matters. The
    /// checks run in a fixed sequence, and the first one that matches decides the result.
    /// </summary>
    internal static int Compare(object left, object right, Cell cell)
	{
        ValueRecord record = left as ValueRecord;
        if (record != null)
            left = record.GetValue();
        record = right as ValueRecord;
        if (record != null)
            right = record.GetValue();

		CultureInfo culture = cell.worksheet.parentWorkbook.Locale;
		// A number against a boolean compares as truth values: nonzero counts as true, and true
		// sorts after false. So Compare(0, true) is -1 and Compare(5, true) is 0.
		if (CellConversionHelper.IsNumeric(left) && right is bool)
		{
			bool leftFlag = Convert.ToDouble(left) != 0;
			bool rightFlag = (bool)right;
			if (leftFlag == rightFlag)
				return 0;
			return leftFlag ? 1 : -1;
		}
		if (left is bool && CellConversionHelper.IsNumeric(right))
		{
			bool leftFlag = (bool)left;
			bool rightFlag = Convert.ToDouble(right) != 0;
			if (leftFlag == rightFlag)
				return 0;
			return leftFlag ? 1 : -1;
		}

		double d_left, d_right;
		// Operands that both convert to double under the workbook's locale compare numerically.
		// This runs after the number/boolean cases, so those keep their truth-value ordering.
		if (CellConversionHelper.TryConvertToDouble(left, culture, out d_left) && CellConversionHelper.TryConvertToDouble(right, culture, out d_right))
		{
			if (d_left < d_right)
				return -1;
			if (d_left > d_right)
				return +1;
			else
				return 0;
		}

		// Two strings compare case-insensitively under the workbook's locale, so "abc" and "ABC"
		// give 0.
		if (left is string && right is string)
			return string.Compare((string)left, (string)right, true, culture);

		// Null sorts before every non-null value, and two nulls are equal.
		if (left == null && right == null)
			return 0;
        if (left == null)
		{
			return -1;
		}
		if (right == null)
			return 1;

		if (left.Equals(right))
			return 0;

		// Remaining mixed types that are not Equals fall back to a case-insensitive comparison of
		// their text forms.
		string leftStr = left.ToString();
		string rightStr = right.ToString();

		return string.Compare(leftStr, rightStr, true, culture);
	}
	#endregion 
}
#endregion

#region AddToken
partial class AddToken : ComparisonToken 
{
	internal AddToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal AddToken() : base(0x03) 
	{
		// Rank 4 is shared with subtraction; multiply and divide use 5, power uses 6 and the
		// comparison tokens use 2.
		Precedence = 4;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〩૬❪఩ጳ器", 62739), 60589);
    }
}
#endregion AddToken

#region SubtractToken
partial class SubtractToken : ComparisonToken 
{
	internal SubtractToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal SubtractToken() : base(0x04) 
	{
		Precedence = 4;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〭૶❰఩ጦ噲", 62989), 60005);
    }
}
#endregion SubtractToken

#region MultiplyToken
partial class MultiplyToken : ComparisonToken 
{
	internal MultiplyToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal MultiplyToken() : base(0x05) 
	{
		Precedence = 5;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〯૲❶఩ጷ噤", 61017), 61247);
    }
}
#endregion MultiplyToken

#region DivideToken
partial class DivideToken : ComparisonToken 
{
	internal DivideToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal DivideToken() : base(0x06) 
	{
		Precedence = 5;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〹૩❾఩ጰ器", 57444), 63265);
    }
}
#endregion DivideToken

#region PowerToken
partial class PowerToken : ComparisonToken 
{
	internal PowerToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal PowerToken() : base(7) 
	{
		Precedence = 6;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〿૰❼఩ጬ噪", 61923), 58063);
    }
}
#endregion PowerToken

#region EqualToken
class EqualToken : ComparisonToken 
{
	internal EqualToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal EqualToken() : base(0x0b) 
	{
		Precedence = 2;
	}
	/// <summary>
	/// Unwraps ValueRecord operands, then tries several type pairings in order and returns a boxed
	/// bool.
	/// </summary>
	internal override object Evaluate(object left, object right, Cell cell)
	{
        ValueRecord record = left as ValueRecord;
        if (record != null)
            left = record.GetValue();
        record = right as ValueRecord;
        if (record != null)
            right = record.GetValue();

		// Two numbers are equal when their double values match, so 1 and 1.0 give true.
		if (CellConversionHelper.IsNumeric(left) && CellConversionHelper.IsNumeric(right)) 
			return Convert.ToDouble(right) == Convert.ToDouble(left);
		// Two strings match case-insensitively. This overload uses the current culture rather than
		// the workbook locale that Compare uses.
		if (left is string && right is string) 
			return String.Compare((string)left, (string)right, true) == 0;
        if (left == null && right == null) return true;
		if (left != null && right != null) 
		{
            // A number against a boolean becomes a truth value first, so 2 = TRUE gives true and 0
            // = TRUE gives false.
            if (CellConversionHelper.IsNumeric(left) && right is bool)
                left = !(Convert.ToDouble(left) == 0);
			else if (left is bool && CellConversionHelper.IsNumeric(right))
				right = !(Convert.ToDouble(right) == 0);
			return left.Equals(right);
		}
        // Reached only when exactly one side is null: an empty string or a zero matches it. So
        // null = 0 is true, while null = "a" is false.
        if (left is string && (string)left == string.Empty)
            return true;
        if (right is string && (string)right == string.Empty)
            return true;
        if (CellConversionHelper.IsNumeric(left) && Convert.ToDouble(left) == 0) 
			return true;
		if (CellConversionHelper.IsNumeric(right) && Convert.ToDouble(right) == 0)
			return true;
		return false;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〷૪❞఩ጾ噥", 59681), 62453);
    }
}
#endregion EqualToken

#region LessEqualToken
class LessEqualToken : ComparisonToken 
{
	internal LessEqualToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal LessEqualToken() : base(12) 
	{
		Precedence = 2;
	}
	internal override object Evaluate(object left, object right, Cell cell)
	{
		// These relational tokens all take their ordering from Compare, so they share its number,
		// boolean, string and null rules.
		return Compare(left, right, cell) <= 0;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〰૿❠఩ጿ噩", 60454), 62230);
    }
}
#endregion LessEqualToken

#region LessThanToken
class LessThanToken : ComparisonToken 
{
	internal LessThanToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal LessThanToken() : base(13) 
	{
		Precedence = 2;
	}
	internal override object Evaluate(object left, object right, Cell cell)
	{
		return Compare(left, right, cell) < 0;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〳ૻ❮఩ጻ器", 59839), 62909);
    }
}
#endregion LessThanToken

#region GreaterEqualToken
class GreaterEqualToken : ComparisonToken 
{
	internal GreaterEqualToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal GreaterEqualToken() : base(0x0a) 
	{
		Precedence = 2;
	}
	internal override object Evaluate(object left, object right, Cell cell)
	{
		return Compare(left, right, cell) >= 0;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〴૽❭఩ጽ噭", 58187), 62014);
    }
}
#endregion GreaterEqualToken

#region GreaterThanToken
class GreaterThanToken : ComparisonToken 
{
	internal GreaterThanToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal GreaterThanToken() : base(0x09) 
	{
		Precedence = 2;
	}
	internal override object Evaluate(object left, object right, Cell cell)
	{
		return Compare(left, right, cell) > 0;
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〵ૼ❬఩ጼ器", 62845), 63164);
    }
}
#endregion GreaterThanToken

#region NotEqualToken
class NotEqualToken : ComparisonToken 
{
	internal NotEqualToken(byte[] buffer, ushort offset) : base(buffer, offset) {}
	internal NotEqualToken() : base(0x0e) 
	{
		Precedence = 2;
	}
	internal override object Evaluate(object left, object right, Cell cell)
	{
        ValueRecord record = left as ValueRecord;
        if (record != null)
            left = record.GetValue();
        record = right as ValueRecord;
        if (record != null)
            right = record.GetValue();

		// Inequality is the negation of EqualToken's result, so null <> "" gives false because
		// EqualToken treats an empty string as equal to null.
		return !(bool)new EqualToken().Evaluate(left, right, cell);
	}
    public override string ToString()
    {
        return StringDecoder.Decode(XorHelper.XorString("〶૫❷఩ጶ噣", 59836), 59388);
    }
}
#endregion NotEqualToken
