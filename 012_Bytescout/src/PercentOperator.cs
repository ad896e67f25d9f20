/*
 * Divides one operand by 100 as a double, unwrapping a ValueRecord through GetValue first.
 */
using System;

internal class PercentOperator : UnaryOperator
{
	internal PercentOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal PercentOperator() : base(20)
	{
		base.Precedence = 7;
	}

	internal override object Evaluate(object operand)
	{
		if (operand is ValueRecord)
		{
			return Convert.ToDouble(((ValueRecord)operand).GetValue()) / 100.0;
		}
		return Convert.ToDouble(operand) / 100.0;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("ᓹ", 60606), 63586);
	}
}
