using System;
using System.Drawing;
using System.IO;
using PDFCore;
using PDFCore.Converter;

/// <summary>
/// Text search and text of selected areas for the viewer control.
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

/// <summary>
/// The page a text search stands on and the bounds of its last match, in points from the
/// page's top left corner.
/// </summary>
internal class TextEnginePage
{
	public int Index;

	public RectangleF Bounds;
}

/// <summary>
/// Reads the text of a document's pages through PDFCore: whole pages or areas of them, and
/// searches for text page by page.
/// </summary>
internal class TextEngine : IDisposable
{
	private PDFDocument document;
	private PDFTextConverter searchConverter;
	private RectangleF? extractionArea;
	private string password = string.Empty;

	public bool UsePageCache { get; set; }

	public bool OnlySearchablePdf { get; set; }

	public bool UseRegionMode { get; set; }

	public string Password
	{
		get => password;
		set => password = value ?? string.Empty;
	}

	public bool IsDocumentLoaded => document != null;

	public TextEnginePage CurrentPage { get; private set; }

	public void LoadDocumentFromFile(string fileName)
	{
		using (FileStream stream = File.OpenRead(fileName))
			LoadDocumentFromStream(stream);
	}

	public void LoadDocumentFromStream(Stream stream)
	{
		Reset();
		if (stream.CanSeek)
			stream.Position = 0;
		MemoryStream copy = new MemoryStream();
		stream.CopyTo(copy);
		copy.Position = 0;
		document = new PDFDocument(copy, password);
	}

	/// <summary>
	/// Starts a search for the text on the page; true when it is found.
	/// </summary>
	public bool FindText(int pageIndex, string text, bool highlightAll)
	{
		searchConverter?.Dispose();
		searchConverter = PDFTextConverter.getTextPage(document.Pages[pageIndex].Id, document);
		CurrentPage = new TextEnginePage { Index = pageIndex };
		return TakeResult(searchConverter.FindNew(text, false, false));
	}

	/// <summary>
	/// Moves to the next match of the last search on the same page; false when there is none.
	/// </summary>
	public bool FindNext()
	{
		if (searchConverter == null)
			return false;
		return TakeResult(searchConverter.FindNext(false));
	}

	private bool TakeResult(SearchResult result)
	{
		if (result == null)
			return false;
		CurrentPage.Bounds = result.BoundingRectangleF;
		return true;
	}

	/// <summary>
	/// Limits GetPageText to an area given in points from the page's top left corner.
	/// </summary>
	public void SetExtractionArea(RectangleF area)
	{
		extractionArea = area;
	}

	public void ResetExtractionArea()
	{
		extractionArea = null;
	}

	public string GetPageText(int pageIndex)
	{
		using (PDFTextConverter converter = PDFTextConverter.getTextPage(document.Pages[pageIndex].Id, document))
		{
			if (extractionArea.HasValue)
				converter.PageSetExtractionArea(extractionArea.Value.X, extractionArea.Value.Y, extractionArea.Value.Width, extractionArea.Value.Height);
			return converter.Parse();
		}
	}

	public void Reset()
	{
		searchConverter?.Dispose();
		searchConverter = null;
		CurrentPage = null;
		document?.Dispose();
		document = null;
	}

	public void Dispose()
	{
		Reset();
	}
}
