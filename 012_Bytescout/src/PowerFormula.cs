using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class PowerToken
{
	internal override object Evaluate(object obj1, object obj2,Cell relativeCell)
	{
		object right_object = null,left_object = ResolveOperand(obj1,relativeCell);
		right_object = ResolveOperand(obj2,relativeCell);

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
}
