/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUnableLoadFontException : PDFException
	{
		public PDFUnableLoadFontException()
			: base(StringLookup.agku("", 58247))
		{
		}
	}
}
