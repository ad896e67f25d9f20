/*
 * Formula token with default code 240 and no parameters; the byte constructor instead stores the
 * given code as its only byte.
 */
using Bytescout.Spreadsheet.Constants;
namespace Bytescout.Spreadsheet
{
	internal class ConstantZeroOperator : TokenBase
	{
		internal ConstantZeroOperator()
			: base(240)
		{
			paramCount = 0;
		}

		internal ConstantZeroOperator(byte code)
			: base(code)
		{
			tokenBytes = new byte[] { code };
		}
	}
}
