/*
 * Returns its operand: a ValueRecord is unwrapped and converted to double, and anything else comes
 * back unchanged.
 */
using System;

internal class UnaryPlusOperator : UnaryOperator
{
	internal UnaryPlusOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal UnaryPlusOperator() : base(18)
	{
		base.Precedence = 8;
	}

	internal override object Evaluate(object operand)
	{
		if (operand is ValueRecord)
		{
			return Convert.ToDouble(((ValueRecord)operand).GetValue());
		}
		// Unlike negation and percent, a plain operand such as a string is not converted to a
		// number.
		return operand;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("ᦕ", 62739), 60589);
	}
}
