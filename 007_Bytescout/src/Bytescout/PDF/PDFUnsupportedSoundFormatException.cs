/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFUnsupportedSoundFormatException : PDFException
	{
		public PDFUnsupportedSoundFormatException()
			: base(StringLookup.agku("", 57874))
		{
		}
	}
}
