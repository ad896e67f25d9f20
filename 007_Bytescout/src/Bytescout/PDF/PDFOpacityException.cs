/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFOpacityException : PDFException
	{
		public PDFOpacityException()
			: base(StringLookup.agku("", 59711))
		{
		}
	}
}
