using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class PowerFormula:FormulaOperator
{
	internal PowerFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal PowerFormula():base(0x07)
	{
		m_return_size = 0x06;
	}

	internal override object Evaluate(object obj1, object obj2,Cell relativeCell)
	{
		object right_object = null,left_object = Resolve(obj1,relativeCell);
		right_object = Resolve(obj2,relativeCell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		// Blank text counts as 0 before the power is taken.
		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;

		// obj2 is the base and obj1 the exponent, so 2 and 3 give 8. A blank exponent becomes 0,
		// so the result is 1.
		return Math.Pow(Convert.ToDouble(right_object),Convert.ToDouble(left_object));
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4417);
	}
}
