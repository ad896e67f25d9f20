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

	internal override object Evaluate(object b)
	{
		if (b is ValueRecord)
		{
			return -(Convert.ToDouble(((ValueRecord)b).GetValue()));
		}

            return -(Convert.ToDouble(b));
        }

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("᱅", 62989), 60005);
	}
}
