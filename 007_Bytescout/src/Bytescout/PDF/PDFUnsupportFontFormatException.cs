/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUnsupportFontFormatException : PDFException
	{
		public PDFUnsupportFontFormatException()
			: base(StringLookup.agku("", 61274))
		{
		}
	}
}
