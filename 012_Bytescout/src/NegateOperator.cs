/*
 * Negates one operand as a double, unwrapping a ValueRecord through GetValue first.
 */
using System;

internal class NegateOperator : UnaryOperator
{
	internal NegateOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal NegateOperator() : base(19)
	{
		base.Precedence = 8;
	}

	internal override object Evaluate(object operand)
	{
		if (operand is ValueRecord)
		{
			return -(Convert.ToDouble(((ValueRecord)operand).GetValue()));
		}

            return -(Convert.ToDouble(operand));
        }

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("᱅", 62989), 60005);
	}
}
