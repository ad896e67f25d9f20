/*
 * Implements addition, division and multiplication as binary formula operator tokens, each built
 * either over a token buffer position or from its opcode with a precedence. Evaluate resolves both
 * operands through EvaluateOperand and returns the c_xx_prev error first if either is a
 * FORMULAERROR. It then treats empty strings as zero, converts both operands to double, and turns
 * any conversion failure into #VALUE.
 */
using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// ADDITION
/// </summary>
internal class AddOperator : OperatorToken
{
	internal AddOperator( byte[] a, ushort aU )
		: base( a, aU )
	{
	}

	internal AddOperator()
		: base( 3 )
	{
		// This ranks below multiplication and division, which use 5.
		precedence = 4;
	}

	internal override object Evaluate( object c_xx_prev, object c_xx, Cell cell )
	{
		object lvalueData = EvaluateOperand( c_xx_prev, cell );
		object rvalueData = EvaluateOperand( c_xx, cell );

		// When both operands are errors, the one from c_xx_prev wins.
		if (lvalueData is FORMULAERROR)
		{
			return lvalueData;
		}
		if (rvalueData is FORMULAERROR)
		{
			return rvalueData;
		}
		// An empty string counts as zero, so "" + 5 gives 5. Any other text must convert to a
		// number, or the result is #VALUE.
		if (lvalueData is string && (string) lvalueData == "")
			lvalueData = 0;
		if (rvalueData is string && (string) rvalueData == "")
			rvalueData = 0;

		try
		{
			return (Convert.ToDouble(rvalueData) + Convert.ToDouble(lvalueData));
		}
		catch (System.Exception)
		{
			return FORMULAERROR.VALUE;
		}
	}

	public override string ToString()
	{
		//  EXCEL opcode 0x03
		return "+";
	}
}

/// <summary>
/// DIVISION
/// </summary>
internal class DivideOperator : OperatorToken
{
	internal DivideOperator( byte[] a, ushort aU )
		: base( a, aU )
	{
	}

	internal DivideOperator()
		: base( 6 )
	{
		// This is the same precedence as multiplication and above addition.
		precedence = 5;
	}

	internal override object Evaluate( object c_xx_prev, object c_xx, Cell cell )
	{
		object lvalueData = EvaluateOperand( c_xx_prev, cell );
		object rvalueData = EvaluateOperand( c_xx, cell );

		if (lvalueData is FORMULAERROR)
		{
			return lvalueData;
		}
		if (rvalueData is FORMULAERROR)
		{
			return rvalueData;
		}
		if (lvalueData is string && (string) lvalueData == "")
			lvalueData = 0;
		if (rvalueData is string && (string) rvalueData == "")
			rvalueData = 0;

		try
		{
			// Divides the c_xx operand by the c_xx_prev operand. A zero divisor does not throw for
			// doubles; it yields infinity or NaN rather than #VALUE.
			return (Convert.ToDouble(rvalueData) / Convert.ToDouble(lvalueData));
		}
		catch (System.Exception)
		{
			return FORMULAERROR.VALUE;
		}
	}

	public override string ToString()
	{
		//  EXCEL opcode 0x06
		return "/";
	}
}

/// <summary>
/// MULTIPLICATION
/// </summary>
internal class MultiplyOperator : OperatorToken
{
	internal MultiplyOperator( byte[] a, ushort aU )
		: base( a, aU )
	{
	}

	internal MultiplyOperator()
		: base( 5 )
	{
		precedence = 5;
	}

	internal override object Evaluate( object c_xx_prev, object c_xx, Cell cell )
	{
		object lvalueData = EvaluateOperand( c_xx_prev, cell );
		object rvalueData = EvaluateOperand( c_xx, cell );

		if (lvalueData is FORMULAERROR)
		{
			return lvalueData;
		}
		if (rvalueData is FORMULAERROR)
		{
			return rvalueData;
		}
		if (lvalueData is string && (string) lvalueData == "")
			lvalueData = 0;
		if (rvalueData is string && (string) rvalueData == "")
			rvalueData = 0;

		try
		{
			return (Convert.ToDouble(rvalueData) * Convert.ToDouble(lvalueData));
		}
		catch (System.Exception)
		{
			return FORMULAERROR.VALUE;
		}
	}

	public override string ToString()
	{
		//  EXCEL opcode 0x05
		return "*";
	}
}
