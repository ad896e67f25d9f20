/*
 * Percent operator: Evaluate unwraps an operand token through GetValue when needed and divides the
 * resulting number by 100.
 */
using System;

// Percentage
internal class PercentToken : UnaryOperatorToken
{
	public override string ToString()
	{
		return StringTable3.GetString("EA542E513F8B2631449A3C0238DDB2D77B4FC83A7A8D90FF4E8D594043\0F+D4FCA7D0CD152B613B0DA7FE0F191", 57874);
	}

	// Operator should be handled as between number and 100
	internal override object Evaluate(object operand)
	{
		if (operand is OperandToken)
		{
			return Convert.ToDouble(((OperandToken) operand).GetValue()) / 100.0;
		}
		else
		{
			return Convert.ToDouble(operand) / 100.0;
		}
	}

	internal PercentToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}

	internal PercentToken()
		: base(20)
	{

		paramCount = 7;
	}
}
