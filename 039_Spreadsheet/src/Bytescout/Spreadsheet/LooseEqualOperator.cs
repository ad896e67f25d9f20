/*
 * Equality token that unwraps both operands and checks, in order, numbers, text, nulls,
 * number-against-boolean, and finally plain object equality.
 */
using System;
namespace Bytescout.Spreadsheet
{
	internal class LooseEqualOperator : OperatorToken
	{
		internal LooseEqualOperator(byte[] data, ushort value)
			: base(data, value)
		{
		}

		internal LooseEqualOperator()
			: base(11)
		{
			paramCount = 2;
		}

		internal override object Evaluate(object first, object second, Cell cell)
		{
			object firstValue = first;
			// OperandToken values are unwrapped with GetValue, without using the cell.
			if (firstValue is OperandToken)
			{
				firstValue = ((OperandToken)first).GetValue();
			}
			object secondValue = second;
			if (secondValue is OperandToken)
			{
				secondValue = ((OperandToken)second).GetValue();
			}
			// Numbers of any type are compared as doubles, so an int 2 equals a double 2.0.
			if (SpreadsheetUtils.IsNumber(firstValue) && SpreadsheetUtils.IsNumber(secondValue))
			{
				return Convert.ToDouble(secondValue) == Convert.ToDouble(firstValue);
			}
			// Text is compared ignoring case, so "abc" equals "ABC".
			if (firstValue is string && secondValue is string)
			{
				return string.Compare((string)firstValue, (string)secondValue, true) == 0;
			}
			if (firstValue == null && secondValue == null)
			{
				return true;
			}
			if (firstValue == null || secondValue == null)
			{
				// When only one side is null, the result is true only if the other side is an
				// empty string or a numeric zero; for example, null against 0 is true and null
				// against "a" is false.
				if ((!(firstValue is string) || !((string)firstValue == string.Empty)) && (!(secondValue is string) || !((string)secondValue == string.Empty)) && (!SpreadsheetUtils.IsNumber(firstValue) || Convert.ToDouble(firstValue) != 0.0) && (!SpreadsheetUtils.IsNumber(secondValue) || Convert.ToDouble(secondValue) != 0.0))
				{
					return false;
				}
				return true;
			}
			// The number is turned into a boolean, with any nonzero value becoming true, so 5
			// equals true.
			if (SpreadsheetUtils.IsNumber(firstValue) && secondValue is bool)
			{
				firstValue = !(Convert.ToDouble(firstValue) == 0.0);
			}
			else if (firstValue is bool && SpreadsheetUtils.IsNumber(secondValue))
			{
				secondValue = !(Convert.ToDouble(secondValue) == 0.0);
			}
			// Any other mix, such as text against a number, is left to Equals.
			return firstValue.Equals(secondValue);
		}

		public override string ToString()
		{
			return StringTable3.GetString("", 59302);
		}
	}
}
