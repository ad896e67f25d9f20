/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFNotEqualColorspacesException : PDFException
	{
		public PDFNotEqualColorspacesException()
			: base(StringLookup.agku("", 58580))
		{
		}
	}
}
