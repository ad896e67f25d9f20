/*
 * Nests an error type whose base message comes from two lookups keyed by its code.
 */
using System.Windows.Forms;
internal class Errors
{
	private class ErrorWithCode : ErrorBase
	{
		internal ErrorWithCode(int code) : base(ErrorBase.zql(code), ErrorBase.lmb(code))
		{
		}
	}
}
