/*
 * Binary comparison token that returns true when OperatorToken.CompareOperands gives zero or a
 * positive value for the two operands in the context of the cell.
 */
namespace Bytescout.Spreadsheet
{
	internal class GreaterOrEqualOperator : OperatorToken
	{
		internal GreaterOrEqualOperator(byte[] data, ushort value)
			: base(data, value)
		{
		}

		internal GreaterOrEqualOperator()
			: base(10)
		{
			paramCount = 2;
		}

		internal override object Evaluate(object first, object second, Cell cell)
		{
			return OperatorToken.CompareOperands(first, second, cell) >= 0;
		}

		public override string ToString()
		{
			// The display text is looked up in a string table, not written as a literal.
			return StringTable3.GetString("", 62564);
		}
	}
}
