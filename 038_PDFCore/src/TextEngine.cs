using System;
using System.Drawing;
using System.IO;

/// <summary>
/// Text search and text of selected areas for the viewer control (TextExtractor.cs implements it
/// over the extractor's Bytescout.PDFExtractor.TextExtractor).
/// </summary>
internal interface ITextExtractor : IDisposable
{
	bool IsLoaded();

	void LoadFile(string fileName);

	void LoadStream(Stream stream);

	bool Find(int pageIndex, string text, bool highlightAll);

	bool FindNext();

	RectangleF GetFoundRectangle();

	string GetText(DocumentSource document, int pageIndex, RectangleF[] areas, bool keepFormatting);

	void Reset();
}
