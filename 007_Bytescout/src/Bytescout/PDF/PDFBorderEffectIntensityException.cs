/*
 * Exception created with a fixed message taken from StringLookup.
 */
namespace Bytescout.PDF
{
	public class PDFBorderEffectIntensityException : PDFException
	{
		public PDFBorderEffectIntensityException()
			: base(StringLookup.agku("", 61076))
		{
		}
	}
}
