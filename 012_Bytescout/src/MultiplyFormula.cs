/*
 * Multiplies two operands after ResolveOperand. An error value on either side is returned
 * unchanged, and a blank string counts as 0.
 */
using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class MultiplyToken
{
	internal override object Evaluate(object left, object right,Cell cell)
	{
		object right_object = null,left_object = ResolveOperand(left,cell);
		right_object = ResolveOperand(right,cell);

		// When both operands are errors, the left error is the one returned.
		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;
		// A blank counts as zero, so a blank times 7 gives 0.
		return Convert.ToDouble(right_object) * Convert.ToDouble(left_object);
	}
}
