/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFWrongFontFileException : PDFException
	{
		public PDFWrongFontFileException()
			: base(StringLookup.agku("", 60842))
		{
		}
	}
}
