/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFInvalidDocumentException : PDFException
	{
		public PDFInvalidDocumentException()
			: base(StringLookup.agku("", 61039))
		{
		}
	}
}
