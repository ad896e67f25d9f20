/*
 * Binary comparison token that returns true only when OperatorToken.CompareOperands gives a
 * strictly positive value, so equal operands yield false.
 */
namespace Bytescout.Spreadsheet
{
	internal class GreaterThanOperator : OperatorToken
	{
		internal GreaterThanOperator(byte[] data, ushort value)
			: base(data, value)
		{
		}

		internal GreaterThanOperator()
			: base(9)
		{
			paramCount = 2;
		}

		internal override object Evaluate(object first, object second, Cell cell)
		{
			return OperatorToken.CompareOperands(first, second, cell) > 0;
		}

		public override string ToString()
		{
			// The display text is looked up in a string table.
			return StringTable3.GetString("", 61189);
		}
	}
}
