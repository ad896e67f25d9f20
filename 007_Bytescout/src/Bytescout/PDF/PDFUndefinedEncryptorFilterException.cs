/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUndefinedEncryptorFilterException : PDFException
	{
		public PDFUndefinedEncryptorFilterException()
			: base(StringLookup.agku("", 59710))
		{
		}
	}
}
