/*
 * Negates EqualFormula's result for the same two values. Every equality rule carries over,
 * including case-insensitive strings and a null matching zero.
 */
using Bytescout.Spreadsheet;

internal class NotEqualFormula:FormulaOperator
{
	internal NotEqualFormula(byte[] bytes,ushort offset):base(bytes,offset){}
	internal NotEqualFormula():base(0x0E)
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


		// The values are already resolved before the call. As a result, null against "" gives
		// false here.
		return !(bool)new EqualFormula().Evaluate(left_object,right_object,cell);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4431);
	}
}
