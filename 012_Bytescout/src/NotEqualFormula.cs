using Bytescout.Spreadsheet;

internal class NotEqualFormula:FormulaOperator
{
	internal NotEqualFormula(byte[] bytes,ushort offset):base(bytes,offset){}
	internal NotEqualFormula():base(0x0E)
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


		// Defined as the negation of EqualFormula, so blank, zero and case-insensitive text rules
		// apply here in reverse.
		return !(bool)new EqualFormula().Evaluate(left_object,right_object,relativeCell);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4431);
	}
}
