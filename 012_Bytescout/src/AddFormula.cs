using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class AddFormula:FormulaOperator
{
	internal AddFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal AddFormula():base(0x03)
	{
		m_return_size = 0x4;
	}

	internal override object Evaluate(object obj1, object obj2,Cell relativeCell)
	{
		// Operands are resolved before the checks, so an error held in a referenced cell is seen
		// and returned unchanged.
		object right_object = null,left_object = Resolve(obj1,relativeCell);
		right_object = Resolve(obj2,relativeCell);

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
		// obj2 supplies the first operand and obj1 the second; addition gives the same result in
		// either order.
		return Convert.ToDouble(right_object) + Convert.ToDouble(left_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4411);
	}
}
