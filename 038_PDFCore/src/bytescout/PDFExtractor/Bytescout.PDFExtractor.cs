using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Decides whether objects only partly inside the extraction area are included or skipped.
    /// </summary>
    public enum ExtractionAreaUsageMode
    {
        UseAllIntersectingObjects,
        UseObjectsCompetelyInsideAreaOnly
    };

    /// <summary>
    /// Disposable, so callers should wrap it in using or call Dispose when finished with it.
    /// </summary>
    [ComVisible(false)]
    public interface IBaseExtractor : IDisposable
    {
        event EventHandler PasswordRequired;

        string RegistrationName { get; set; }

        string RegistrationKey { get; set; }

        string Password { get; set; }

        string Version { get; }

        void Reset();

        void LoadDocumentFromFile(string fileName);

        void LoadDocumentFromStream(Stream documentFileStream);

        int GetPageCount();

        float GetPageRect_Left(int pageIndex);

        float GetPageRect_Top(int pageIndex);

        float GetPageRect_Width(int pageIndex);

        float GetPageRect_Height(int pageIndex);

        PDFContentType ContentType { get; }

#if OLD_EXTRACTOR_INTERFACE
        int EmbeddedFileCount { get; }
#endif

        bool IsEncrypted();

        bool CheckPermissions { get; set; }

#if OLD_EXTRACTOR_INTERFACE
        /// <summary>
        /// Hidden from COM; COM clients use the four-float overload instead.
        /// </summary>
        [ComVisible(false)]
        void SetExtractionArea(RectangleF rectangle);

        void SetExtractionArea(float left, float top, float width, float height);

        void ResetExtractionArea();

        ExtractionAreaUsageMode ExtractionAreaUsageMode { get; set; }
#endif

        ComHelpers ComHelpers { get; }

        event BaseExtractor.ProgressEventHandler ProgressChanged;

        PageDataCaching PageDataCaching { get; set; }

        int GetPageRotationAngle(int pageIndex);

        [ComVisible(false)]
        RectangleF GetPageRectangle(int pageIndex);

        [ComVisible(false)]
        RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox);
    }

    /// <summary>
    /// Does not extend IBaseExtractor or IDisposable; DisposePage is its only release hook, and it
    /// works one page index at a time.
    /// </summary>
    public interface IBaseTextExtractor
    {
        double XCoordinateToleranceFactor { get; set; }

        double YCoordinateToleranceFactor { get; set; }

        bool RTLTextAutoDetectionEnabled { get; set; }

        bool ExtractInvisibleText { get; set; }

        bool ExtractShadowLikeText { get; set; }

        bool DetectLinesInsteadOfParagraphs { get; set; }

        bool AutoAlignColumnsToHeader { get; set; }

        float DetectNewColumnBySpacesRatio { get; set; }

        bool ExtractColumnByColumn { get; set; }

        bool TrimSpaces { get; set; }

        bool Unwrap { get; set; }

        bool RemoveHyphenation { get; set; }

        bool PreserveFormattingOnTextExtraction { get; set; }

        OCRMode OCRMode { get; set; }

        string OCRLanguageDataFolder { get; set; }

        string OCRLanguage { get; set; }

        float OCRResolution { get; set; }

        /// <summary>
        /// Takes one page index, so checking a whole document means one call per page.
        /// </summary>
        bool IsOCRRecommendedForPage (int pageIndex);

        bool ConsiderFontNames { get; set; }

        bool ConsiderFontSizes { get; set; }

        bool ConsiderFontColors { get; set; }

        void DisposePage(int pageIndex);
    }

    /// <summary>
    /// A separate PDFContentType with the same members exists in Bytescout.PDFRenderer; the two are
    /// distinct types and need a cast to convert.
    /// </summary>
    public enum PDFContentType
    {
        Document,
        Portfolio,
        XFAForm
    }

    /// <summary>
    /// Explicit values make None the default, so an unset field means no word matching.
    /// </summary>
    public enum WordMatchingMode
    {
        None = 0,
        SmartMatch = 1,
        ExactMatch = 2
    }

    /// <summary>
    /// Off is 0, so default(OCRMode) and any field left unset is Off.
    /// </summary>
    public enum OCRMode
    {
        Off = 0,
        Auto = 1,
        TextFromImagesAndVectorsAndFonts = 2,
        TextFromImagesAndVectorsAndRepairedFonts = 3,
        TextFromRepairedFontsOnly = 4,
        TextFromImagesAndRepairedFonts = 5,
        TextFromImagesAndFonts = 6,
        TextFromImagesOnly = 7,
        TextFromVectorsOnly = 8,
        TextFromImagesAndVectorsOnly  = 9,
        AutoRepairFonts = 10,
        TextFromVectorsAndRepairedFonts = 11,
        TextFromVectorsAndFonts = 12
    }

#if OLD_SEARCH_RESULT_INTERFACES
    [ComVisible(false)]
    interface ISearchResult
    {
        string Text { get; }
        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }

        [ComVisible(false)]
        List<ISearchResultElement> Elements { get; }
        ISearchResultElement GetElement(int index);
        int ElementCount { get; }

        [ComVisible(false)]
        RectangleF Bounds { get; }
    }

    [ComVisible(false)]
    interface ISearchResultElement
    {
        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }

        double Angle { get; }

        string Text { get; }

        bool IsNewLine { get; }

        bool FontIsBold { get; }
        bool FontIsItalic { get; }

        string FontName { get; }
        int FontSize { get; }

        [ComVisible(false)]
        Color FontColor { get; }
        /// <summary>
        /// OLE colours keep red in the low byte, so pure red is 0x0000FF, unlike Color.ToArgb.
        /// </summary>
        int FontColorAsOleColor { get; }

        [ComVisible(false)]
        RectangleF Bounds { get; }
    }

#endif

    [ComVisible(false)] 
    public interface ITextExtractor
    {
        ISearchResult FoundText { get; }

        bool RegexSearch {get; set;}

        string PageSeparator { get; set; }

        string GetText();
        string GetText(int startPage, int endPage);

        string GetTextFromPage(int pageIndex);

        void SaveTextToFile(string fileName);
        void SaveTextToFile(int startPage, int endPage, string fileName);

        void SaveTextToStream(Stream stream);
        void SaveTextToStream(int startPage, int endPage, Stream stream);

        void SavePageTextToFile(int pageIndex, string fileName);
        void SavePageTextToStream(int pageIndex, Stream stream);

        WordMatchingMode WordMatchingMode { get; set; }

        string WordMatchingPunctuationMarks { get; set; }

        /// <summary>
        /// Takes a single page index, so searching a document means calling Find once per page.
        /// </summary>
        bool Find(int pageIndex, string text, bool caseSensitive);
        bool FindNext();
    }
}
