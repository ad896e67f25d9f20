/*
 * Inequality token that returns true for any nonzero result from OperatorToken.CompareOperands. It
 * does not reuse LooseEqualOperator's rules.
 */
namespace Bytescout.Spreadsheet
{
	internal class NotEqualOperator : OperatorToken
	{
		internal NotEqualOperator(byte[] data, ushort value)
			: base(data, value)
		{
		}

		internal NotEqualOperator()
			: base(14)
		{
			paramCount = 2;
		}

		internal override object Evaluate(object first, object second, Cell cell)
		{
			int result = OperatorToken.CompareOperands(first, second, cell);
			return result != 0;
		}

		public override string ToString()
		{
			// The display text is looked up in a string table.
			return StringTable3.GetString("", 60251);
		}
	}
}
