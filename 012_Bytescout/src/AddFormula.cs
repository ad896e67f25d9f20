using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class AddToken
{
	internal override object Evaluate(object left, object right,Cell cell)
	{
		// Operands are resolved before the checks, so an error held in a referenced cell is seen
		// and returned unchanged.
		object right_object = null,left_object = ResolveOperand(left,cell);
		right_object = ResolveOperand(right,cell);

		if(left_object is FORMULAERROR)
			return left_object;
		if(right_object is FORMULAERROR)
			return right_object;

		// An empty string counts as 0, so adding a blank to 5 gives 5 rather than a conversion
		// failure.
		if(left_object is string && (left_object as string) == String.Empty)
			left_object = 0;
		if(right_object is string && (right_object as string) == String.Empty)
			right_object = 0;
		// right supplies the first operand and left the second; addition gives the same result in
		// either order.
		return Convert.ToDouble(right_object) + Convert.ToDouble(left_object);
	}
}
