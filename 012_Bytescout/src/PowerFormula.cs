using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class PowerToken
{
	internal override object Evaluate(object left, object right,Cell cell)
	{
		object right_object = null,left_object = ResolveOperand(left,cell);
		right_object = ResolveOperand(right,cell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		// Blank text counts as 0 before the power is taken.
		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;

		// right is the base and left the exponent, so 2 and 3 give 8. A blank exponent becomes 0,
		// so the result is 1.
		return Math.Pow(Convert.ToDouble(right_object),Convert.ToDouble(left_object));
	}
}
