// Stand-in for the two enums of the OCR engine's 3.x .NET wrapper (namespace Tesseract) that 029's
// TextRecognizer names; the 3.x engine itself is reached through the 4.x adapter (Tesseract3Engine).
namespace Tesseract
{
	internal enum PageSegMode
	{
		OsdOnly = 0, AutoOsd = 1, AutoOnly = 2, Auto = 3, SingleColumn = 4, SingleBlockVertText = 5,
		SingleBlock = 6, SingleLine = 7, SingleWord = 8, CircleWord = 9, SingleChar = 10,
		SparseText = 11, SparseTextOsd = 12, RawLine = 13
	}

	internal enum PageIteratorLevel { Block, Para, TextLine, Word, Symbol }
}
