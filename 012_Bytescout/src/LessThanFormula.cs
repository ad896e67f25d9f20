using System;
using Bytescout.Spreadsheet;

internal class LessThanFormula:FormulaOperator
{
	internal LessThanFormula(byte[] bytes,ushort offset):base(bytes,offset){}

	internal LessThanFormula():base(0x09)
	{
		m_return_size = 0x2;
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


		if(left_object is string && right_object is string)
			return string.Compare((string)right_object, (string)left_object, true) < 0;
		return Convert.ToDouble(right_object) < Convert.ToDouble(left_object);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4429);
	}
}
