/*
 * Formula token with default code 241 and one parameter; the byte constructor instead stores the
 * given code as its only byte.
 */
using Bytescout.Spreadsheet.Constants;
namespace Bytescout.Spreadsheet
{
	internal class ConstantOneOperator : TokenBase
	{
		internal ConstantOneOperator()
			: base(241)
		{
			paramCount = 1;
		}

		internal ConstantOneOperator(byte code)
			: base(code)
		{
			tokenBytes = new byte[] { code };
		}
	}
}
