using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class DivideToken
{
	internal override object Evaluate(object left, object right,Cell cell)
	{
		object right_object = null,left_object = ResolveOperand(left,cell);
		right_object = ResolveOperand(right,cell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;
		// right is the dividend and left the divisor, so 6 and 3 give 2. A blank divisor becomes 0
		// and gives an infinity or NaN, never an exception.
		return Convert.ToDouble(right_object) / Convert.ToDouble(left_object);
	}
}
