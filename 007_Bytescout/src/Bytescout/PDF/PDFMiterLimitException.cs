/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFMiterLimitException : PDFException
	{
		public PDFMiterLimitException()
			: base(StringLookup.agku("", 58537))
		{
		}
	}
}
