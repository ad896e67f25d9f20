/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUnsupportImageFormat : PDFException
	{
		public PDFUnsupportImageFormat()
			: base(StringLookup.agku("", 63008))
		{
		}
	}
}
