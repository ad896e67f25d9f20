/*
 * Names four font encodings, coded 0 to 3 in reverse order.
 */
namespace Bytescout.PDF
{
	public enum FontEncodingType
	{
		Standard = 3,
		MacRoman = 2,
		WinAnsi = 1,
		PDFDoc = 0
	}
}
