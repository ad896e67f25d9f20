/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFInvalidICCException : PDFException
	{
		public PDFInvalidICCException()
			: base(StringLookup.agku("", 59626))
		{
		}
	}
}
