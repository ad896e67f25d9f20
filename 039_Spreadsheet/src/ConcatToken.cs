/*
 * Text concatenation operator: Evaluate unwraps operand tokens through GetValue, converts both
 * values with Convert.ToString and joins them with the second operand's text in front.
 */
using System;

// Concatenation.
internal class ConcatToken : OperatorToken
{
	public override string ToString()
	{
		return StringTable3.GetString("43CB52F0DE61B2308A7E1AD20E1+1AEE87114D35BF048003EFAC33F", 60908);
	}

	internal override object Evaluate(object first, object second, Bytescout.Spreadsheet.Cell cell)
	{
		object firstValue;
		object firstOperand;

		if (first is OperandToken)
		{
			firstOperand = ((OperandToken) first).GetValue();
		}
		else
		{
			firstOperand = first;
		}

		firstValue = firstOperand;
		object secondOperand;
		if (second is OperandToken)
		{
			secondOperand = ((OperandToken) second).GetValue();
		}
		else
		{
			secondOperand = second;
		}

		var secondValue = secondOperand;
		// With first "b" and second "a" the result is "ab"; a null value converts to empty text.
		return Convert.ToString(secondValue) + Convert.ToString(firstValue);
	}

	internal ConcatToken()
		: base(8)
	{

		paramCount = 3;
	}

	internal ConcatToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}
}
