/*
 * Exponent token that resolves both operands against the cell, treats empty strings as zero, and
 * raises second to the power of first.
 */
using System;
using Bytescout.Spreadsheet.Constants;
namespace Bytescout.Spreadsheet
{
	internal class PowerOperator : OperatorToken
	{
		internal PowerOperator(byte[] data, ushort value)
			: base(data, value)
		{
		}

		internal PowerOperator()
			: base(7)
		{
			paramCount = 6;
		}

		internal override object Evaluate(object first, object second, Cell cell)
		{
			object firstValue = ResolveOperand(first, cell);
			object secondValue = ResolveOperand(second, cell);
			if (!(firstValue is FORMULAERROR) && !(secondValue is FORMULAERROR))
			{
				if (firstValue is string && (string)firstValue == "")
				{
					firstValue = 0;
				}
				if (secondValue is string && (string)secondValue == "")
				{
					secondValue = 0;
				}
				try
				{
					// The base is second and the exponent is first; for example, first=3 and
					// second=2 give 8.
					return Math.Pow(Convert.ToDouble(secondValue), Convert.ToDouble(firstValue));
				}
				catch (Exception)
				{
					// An operand that cannot be converted to double gives a #VALUE error instead
					// of throwing.
					return FORMULAERROR.VALUE;
				}
			}
			// When both operands are errors, the error in first is returned.
			if (firstValue is FORMULAERROR)
			{
				return firstValue;
			}
			return secondValue;
		}

		public override string ToString()
		{
			return StringTable3.GetString("", 61611);
		}
	}
}
