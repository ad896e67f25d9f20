/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUnsupportEncryptorException : PDFException
	{
		public PDFUnsupportEncryptorException()
			: base(StringLookup.agku("", 58750))
		{
		}
	}
}
