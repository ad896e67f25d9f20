using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class SubtractToken
{
	internal override object Evaluate(object left, object right,Cell cell)
	{
		object right_object = null,left_object = ResolveOperand(left,cell);
		right_object = ResolveOperand(right,cell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		// A blank operand counts as 0; formula errors have already been returned above.
		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;
		// right is the minuend and left the subtrahend, so 10 and 4 give 6; swapping the arguments
		// flips the sign.
		return Convert.ToDouble(right_object) - Convert.ToDouble(left_object);
	}
}
