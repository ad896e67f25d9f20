/*
 * Declares internal contracts for rendering pages to images, holding OCR and conversion settings,
 * reading and writing text, and exposing positioned lines and chunks of text. The interfaces
 * connect through their member types: ITextDocument exposes ITextLine, which exposes ITextChunk,
 * and IExtendedOcrSettings extends IOcrSettings. Many members come as overload families that
 * differ by target (file name or Stream), by size (resolution or width and height) and by an
 * optional options or Encoding argument. Members using System.Drawing, Stream, Encoding or
 * RegexOptions types are often marked ComVisible(false), which hides them from COM while leaving
 * them callable from .NET.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

/// <summary>
/// Combines IDocumentBase with IDisposable, so callers should dispose an exporter, for example in a
/// using block.
/// </summary>
internal interface IPageImageExporter : IDocumentBase, IDisposable
{
	/// <summary>
	/// Returns a System.Drawing.Image, hence ComVisible(false). The resolution overloads take a
	/// float, while the region overloads take integer width and height.
	/// </summary>
	[ComVisible(false)]
	Image RenderPage(int pageIndex, float resolution);

	[ComVisible(false)]
	Image RenderPage(int pageIndex, float resolution, RenderOptions3 options);

	[ComVisible(false)]
	Image RenderPageRegion(int pageIndex, int width, int height);

	[ComVisible(false)]
	Image RenderPageRegion(int pageIndex, int width, int height, RenderOptions3 options);

	/// <summary>
	/// SaveImage has eight overloads: file name or Stream, resolution or width and height, each
	/// with or without RenderOptions3. Only the Stream ones are ComVisible(false).
	/// </summary>
	void SaveImage(string fileName, ImageFormat2 format, int pageIndex, float resolution);

	void SaveImage(string fileName, ImageFormat2 format, int pageIndex, float resolution, RenderOptions3 options);

	void SaveImage(string fileName, ImageFormat2 format, int pageIndex, int width, int height);

	void SaveImage(string fileName, ImageFormat2 format, int pageIndex, int width, int height, RenderOptions3 options);

	[ComVisible(false)]
	void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, float resolution);

	[ComVisible(false)]
	void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, float resolution, RenderOptions3 options);

	[ComVisible(false)]
	void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, int width, int height);

	[ComVisible(false)]
	void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, int width, int height, RenderOptions3 options);

	/// <summary>
	/// SaveImageArea repeats that eight-way grid, but it adds imageIndex after pageIndex and takes
	/// no ImageFormat2 argument.
	/// </summary>
	void SaveImageArea(string fileName, int pageIndex, int imageIndex, float resolution);

	void SaveImageArea(string fileName, int pageIndex, int imageIndex, float resolution, RenderOptions3 options);

	void SaveImageArea(string fileName, int pageIndex, int imageIndex, int width, int height);

	void SaveImageArea(string fileName, int pageIndex, int imageIndex, int width, int height, RenderOptions3 options);

	[ComVisible(false)]
	void SaveImageArea(Stream stream, int pageIndex, int imageIndex, float resolution);

	[ComVisible(false)]
	void SaveImageArea(Stream stream, int pageIndex, int imageIndex, float resolution, RenderOptions3 options);

	[ComVisible(false)]
	void SaveImageArea(Stream stream, int pageIndex, int imageIndex, int width, int height);

	[ComVisible(false)]
	void SaveImageArea(Stream stream, int pageIndex, int imageIndex, int width, int height, RenderOptions3 options);
}

/// <summary>
/// A settable property bag with no methods, typed partly by enums from ExtractorEnums.cs.
/// </summary>
internal interface IConversionOptions
{
	PageOrientation InputPageSize { get; set; }

	PageOrientation OutputPageSize { get; set; }

	PageOrientation MarginBox { get; set; }

	bool KeepAspectRatio { get; set; }

	bool AutoRotate { get; set; }

	bool Grayscale { get; set; }

	bool EmbedFonts { get; set; }

	bool CompressImages { get; set; }

	int Quality { get; set; }

	RotationAngle Orientation { get; set; }

	/// <summary>
	/// ColorDepth's Low and plain names share values, so setting Depth8Low and reading it back
	/// compares equal to Depth8 (both are 3).
	/// </summary>
	ColorDepth ColorDepth { get; set; }

	TextAlignment Compression { get; set; }

	LineBreakMode Resolution { get; set; }

	ReadingOrder Alignment { get; set; }

	float Scale { get; set; }

	bool PreserveLayout { get; set; }
}

/// <summary>
/// Disposable. Progress uses plain EventHandler, while TextRecognized and Completed use delegate
/// types nested in DocumentBase2. DefaultLanguage, Pages, IsBusy, Statistics and Status are
/// get-only.
/// </summary>
internal interface IOcrDocument : IDisposable
{
	event EventHandler Progress;

	event DocumentBase2.ProgressHandler TextRecognized;

	event DocumentBase2.CancelableTextHandler Completed;

	string SourcePath { get; set; }

	string OutputPath { get; set; }

	string Language { get; set; }

	string DefaultLanguage { get; }

	TrialInfo Pages { get; }

	SelectionMode Mode { get; set; }

	bool IsBusy { get; }

	ImageFormats Statistics { get; }

	void Start();

	/// <summary>
	/// A document can be loaded either from a file name or from a Stream.
	/// </summary>
	void Load(string fileName);

	void LoadFromStream(Stream stream);

	int GetPageCount();

	int GetPageWidth(int pageIndex);

	[ComVisible(false)]
	RectangleF GetPageBounds(int pageIndex);

	[ComVisible(false)]
	RectangleF GetPageBounds(int pageIndex, bool rotated);

	float GetPageScale(int pageIndex);

	float GetPageRotation(int pageIndex);

	float GetPageDpi(int pageIndex);

	float GetPageHeight(int pageIndex);

	ColumnKind Status { get; }

	bool Cancel();

	bool IsEnabled { get; set; }
}

/// <summary>
/// DrawRegion takes either a RectangleF, hidden from COM, or the same left, top, width and height
/// as four floats.
/// </summary>
internal interface IDrawingSurface
{
	[ComVisible(false)]
	void DrawRegion(RectangleF region);

	void DrawRegion(float left, float top, float width, float height);

	void Reset();

	VisibilityState Visibility { get; set; }
}

internal interface ITextHolder
{
	string Text { get; set; }

	void AppendText(string text);

	void InsertText(string text);

	void RemoveText(string text);

	void ReplaceAll(string oldText, string newText);

	string Find(string text);
}

/// <summary>
/// ElapsedSeconds and Report are get-only, and IsPageEnabled answers for one page index at a time.
/// </summary>
internal interface IOcrSettings
{
	CharacterClass Direction { get; set; }

	BoundaryKind Scope { get; set; }

	string Title { get; set; }

	string Subtitle { get; set; }

	float Threshold { get; set; }

	int MaxPages { get; set; }

	bool DetectTables { get; set; }

	bool DetectColumns { get; set; }

	float ElapsedSeconds { get; }

	TokenList Report { get; }

	Bytescout.PDFExtractor.OCRCorrectionList CorrectionList { get; set; }

	bool IsPageEnabled(int pageIndex);
}

/// <summary>
/// Implementers must also supply every IOcrSettings member. PageSizes is get-only, while
/// PageOffsets can be replaced.
/// </summary>
internal interface IExtendedOcrSettings : IOcrSettings
{
	double Skew { get; set; }

	double Deskew { get; set; }

	int Dpi { get; set; }

	int Contrast { get; set; }

	bool UseDictionary { get; set; }

	bool KeepLineBreaks { get; set; }

	bool AutoCorrect { get; set; }

	bool RemoveNoise { get; set; }

	bool Binarize { get; set; }

	TableRole RecognitionLevel { get; set; }

	ScaleKind LayoutMode { get; set; }

	bool EnableCache { get; set; }

	float Sharpness { get; set; }

	bool ExportImages { get; set; }

	bool ExportText { get; set; }

	bool ExportTables { get; set; }

	bool ShowProgress { get; set; }

	bool Verbose { get; set; }

	int RetryCount { get; set; }

	CaptionPosition Filter { get; set; }

	bool ReadOnly { get; set; }

	bool Overwrite { get; set; }

	bool Compress { get; set; }

	bool Encrypt { get; set; }

	void SetPageFlag(int pageIndex);

	double[] PageSizes { get; }

	double[] PageOffsets { get; set; }

	bool IsDirty { get; set; }

	/// <summary>
	/// The five AddMarker overloads all start with the text and all take caseSensitive. They differ
	/// by wholeWord, a replacement string, a page index, an integer left/top/width/height box, or a
	/// page plus a Color; the Color overload is hidden from COM.
	/// </summary>
	void AddMarker(string text, bool caseSensitive, bool wholeWord);

	void AddMarker(string text, string replacement, bool caseSensitive, bool wholeWord);

	void AddMarker(string text, int pageIndex, bool caseSensitive);

	void AddMarker(string text, int left, int top, int width, int height, bool caseSensitive);

	[ComVisible(false)]
	void AddMarker(string text, int pageIndex, Color color, bool caseSensitive);

	void Reset2();

	void Apply(object[] values);

	/// <summary>
	/// Returns a Bitmap, so it is ComVisible(false), like the Color overload of AddMarker.
	/// </summary>
	[ComVisible(false)]
	Bitmap GetPageImage(int pageIndex);

	void SetPageText(int pageIndex, string text);
}

/// <summary>
/// Every overload here that takes a Stream or a System.Text.Encoding is ComVisible(false). Ranged
/// writes take start and count before the destination.
/// </summary>
internal interface ITextFile
{
	string FilePath { get; set; }

	string Encoding { get; set; }

	bool IsOpen { get; set; }

	string ReadAll();

	string ReadRange(int start, int count);

	string ReadLine(int lineIndex);

	void Write(string fileName);

	[ComVisible(false)]
	void Write(string fileName, System.Text.Encoding encoding);

	void WriteAt(int start, int count, string fileName);

	[ComVisible(false)]
	void WriteAt(int start, int count, string fileName, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStream(Stream stream);

	[ComVisible(false)]
	void WriteStream(Stream stream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStream(int start, int count, Stream stream);

	[ComVisible(false)]
	void WriteStream(int start, int count, Stream stream, System.Text.Encoding encoding);

	void WriteLine(int lineIndex, string fileName);

	[ComVisible(false)]
	void WriteLine(int lineIndex, string fileName, System.Text.Encoding encoding);

	[ComVisible(false)]
	void ReadStreamLine(int lineIndex, Stream stream);

	[ComVisible(false)]
	void ReadStreamLine(int lineIndex, Stream stream, System.Text.Encoding encoding);
}

/// <summary>
/// Read-only. The box is given both as double X, Y, Width and Height and as a RectangleF Bounds,
/// which is hidden from COM.
/// </summary>
internal interface ITextChunk
{
	int Index { get; }

	double X { get; }

	double Y { get; }

	double Width { get; }

	double Height { get; }

	double FontSize { get; }

	string FontName { get; }

	bool IsBold { get; }

	bool IsItalic { get; }

	bool IsUnderlined { get; }

	string Content { get; }

	int Length { get; }

	[ComVisible(false)]
	Color Color { get; }

	int Rotation { get; }

	string Language { get; }

	[ComVisible(false)]
	RectangleF Bounds { get; }
}

/// <summary>
/// Chunks exposes the whole List, and GetChunk takes an index. StartIndex and EndIndex are ints
/// alongside the double geometry.
/// </summary>
internal interface ITextLine
{
	string Content { get; }

	double X { get; }

	double Y { get; }

	double Width { get; }

	double Height { get; }

	int StartIndex { get; }

	int EndIndex { get; }

	[ComVisible(false)]
	List<ITextChunk> Chunks { get; }

	ITextChunk GetChunk(int index);

	[ComVisible(false)]
	RectangleF Box { get; }
}

/// <summary>
/// GetCellIndex takes only a row and a column, whereas GetCellText also takes a table index.
/// </summary>
internal interface IGridAnalyzer
{
	void SetColumnCount(int count);

	int GetColumnWidth(int columnIndex);

	int GetCellIndex(int rowIndex, int columnIndex);

	string GetCellText(int tableIndex, int rowIndex, int columnIndex);
}

/// <summary>
/// Repeats ITextFile's read and write members without inheriting ITextFile, so an object of one
/// type cannot be passed as the other unless it implements both.
/// </summary>
internal interface ITextDocument
{
	ITextLine Lines { get; }

	bool IsModified2 { get; set; }

	string Title3 { get; set; }

	AlignmentMode Format { get; set; }

	string Path { get; set; }

	string ReadAll();

	string ReadRange(int start, int count);

	string ReadLine(int lineIndex);

	void Write(string fileName);

	[ComVisible(false)]
	void Write(string fileName, System.Text.Encoding encoding);

	void WriteAt(int start, int count, string fileName);

	[ComVisible(false)]
	void WriteAt(int start, int count, string fileName, System.Text.Encoding encoding);

	/// <summary>
	/// Unlike in ITextFile, the Stream overloads here that take no Encoding carry no ComVisible
	/// attribute.
	/// </summary>
	void WriteStream(Stream stream);

	[ComVisible(false)]
	void WriteStream(Stream stream, System.Text.Encoding encoding);

	void WriteStream(int start, int count, Stream stream);

	[ComVisible(false)]
	void WriteStream(int start, int count, Stream stream, System.Text.Encoding encoding);

	void WriteLine(int lineIndex, string fileName);

	[ComVisible(false)]
	void WriteLine(int lineIndex, string fileName, System.Text.Encoding encoding);

	void ReadStreamLine(int lineIndex, Stream stream);

	[ComVisible(false)]
	void ReadStreamLine(int lineIndex, Stream stream, System.Text.Encoding encoding);

	/// <summary>
	/// Find matches using either a caseSensitive flag or RegexOptions; the RegexOptions overload is
	/// hidden from COM. FindLines returns an ITextLine array for a page.
	/// </summary>
	bool Find(int pageIndex, string pattern, bool caseSensitive);

	[ComVisible(false)]
	bool Find(int pageIndex, string pattern, RegexOptions options);

	bool IsEmpty();

	ITextLine[] FindLines(int pageIndex, string pattern, bool caseSensitive);

	string ReplaceInLines(int pageIndex, string pattern, bool caseSensitive);
}

/// <summary>
/// Disposable. Recognize returns void and reports its outcome through out parameters, so callers
/// must supply variables for status and confidence.
/// </summary>
internal interface IOcrEngine : IDisposable
{
	void Recognize(Image image, string language, string dataPath, out ParseStatus status, out float confidence);

	MatchLocation[] ExtractTables(Image image, string language);
}
