/*
 * Evaluates the greater-or-equal comparison after resolving any CellReference. Right is treated as
 * the first operand and left as the second.
 */
using System;
using Bytescout.Spreadsheet;

internal class GreaterOrEqualFormula:FormulaOperator
{
	internal GreaterOrEqualFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal GreaterOrEqualFormula():base(0x0C)
	{
		m_return_size = 0x2;
	}

	internal override object Evaluate(object left, object right, Cell cell)
	{
		object right_object = null;
		if(left is CellReference)
			left = (left as CellReference).GetValue();

		object left_object = left;


		if(right is CellReference)
			right_object = (right as CellReference).GetValue();
		else
			right_object = right;


		// Two strings compare without regard to case, so right "b" against left "A" gives true.
		if(left_object is string && right_object is string)
			return string.Compare((string)right_object, (string)left_object, true) >= 0;
		return Convert.ToDouble(right_object) >= Convert.ToDouble(left_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4423);
	}
}
