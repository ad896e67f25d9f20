/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFVolumeException : PDFException
	{
		public PDFVolumeException()
			: base(StringLookup.agku("", 57870))
		{
		}
	}
}
