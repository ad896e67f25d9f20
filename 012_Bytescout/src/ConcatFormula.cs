/*
 * Evaluates the text-joining operator. Each operand that is a CellReference is replaced by its
 * value, then the two values are turned into strings and joined.
 */
using System;
using Bytescout.Spreadsheet;

internal class ConcatFormula:FormulaOperator
{

	internal ConcatFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal ConcatFormula():base(0x08)
	{
		m_return_size = 0x3;
	}

	/// <summary>
	/// There is no error check or blank-to-zero step here, unlike the arithmetic tokens; every
	/// value goes straight through Convert.ToString.
	/// </summary>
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


		// right's text comes first, then left's; a null value becomes an empty string.
		return Convert.ToString(right_object)+Convert.ToString(left_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4694);
	}
}
