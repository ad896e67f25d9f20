using System;
using Bytescout.Spreadsheet;

internal class ConcatFormula:FormulaOperator
{

	internal ConcatFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal ConcatFormula():base(0x08)
	{
		m_return_size = 0x3;
	}

	internal override object Evaluate(object obj1, object obj2, Cell relativeCell)
	{
		object right_object = null;
		if(obj1 is CellReference)
			obj1 = (obj1 as CellReference).GetValue();

		object left_object = obj1;


		if(obj2 is CellReference)
			right_object = (obj2 as CellReference).GetValue();
		else
			right_object = obj2;


		// obj2's text comes first, then obj1's; a null value becomes an empty string.
		return Convert.ToString(right_object)+Convert.ToString(left_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4694);
	}
}
