using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class MultiplyToken
{
	internal override object Evaluate(object obj1, object obj2,Cell relativeCell)
	{
		object right_object = null,left_object = ResolveOperand(obj1,relativeCell);
		right_object = ResolveOperand(obj2,relativeCell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;
		// obj2 is the dividend and obj1 the divisor, so 6 and 3 give 2. A blank divisor becomes 0
		// and gives an infinity or NaN, never an exception.
		return Convert.ToDouble(right_object) / Convert.ToDouble(left_object);
	}
}
