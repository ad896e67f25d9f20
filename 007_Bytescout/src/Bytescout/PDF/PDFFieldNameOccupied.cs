/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFFieldNameOccupied : PDFException
	{
		public PDFFieldNameOccupied()
			: base(StringLookup.agku("", 63498))
		{
		}
	}
}
