/*
 * Decides whether two operand values are equal, after replacing any CellReference with its value.
 * The checks run in order: both numeric, both strings, both null, one null, then a general Equals
 * fallback.
 */
using System;
using Bytescout.Spreadsheet;

internal class EqualFormula:FormulaOperator
{
	internal EqualFormula(byte[] bytes,ushort offset):base(bytes,offset){}
	internal EqualFormula():base(0x0B)
	{
		m_return_size = 0x2;
	}

	internal override object Evaluate(object left, object right, Cell cell)
	{
		object right_object = null;
		if(left is CellReference)
			left = (left as CellReference).GetValue();

		object left_object = left;

		right_object = right is CellReference ? (right as CellReference).GetValue() : right;

		//Comparing two numbers
		if(NumberChecks.IsNumeric(left_object) && NumberChecks.IsNumeric(right_object))
		{
			return Convert.ToDouble(right_object) == Convert.ToDouble(left_object);
		}
		// The comparison ignores case, so "abc" equals "ABC".
		if(left_object is string && right_object is string)
		{
			return String.Compare(left_object as string,right_object as string,true) == 0;
		}
		if(left_object == null && right_object == null)
			return true;
		// A lone null matches only an empty string or a numeric zero: null against 0 is true, null
		// against 5 is false.
		if(left_object == null || right_object == null)
			if((left_object is string && (string)left_object == String.Empty)
				|| (right_object is string && (string)right_object == String.Empty)
				|| (NumberChecks.IsNumeric(left_object) && Convert.ToDouble(left_object) == 0.0)
				|| (NumberChecks.IsNumeric(right_object) && Convert.ToDouble(right_object) == 0.0))
				return true;
			else
				return false;
		// Mixed pairs such as a string and a number reach this line, and boxed values of different
		// types are unequal.
		return left_object.Equals(right_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4421);
	}
}
