// The parser's two engines are the extractor's TextExtractor (text, search) and CSVExtractor (cell grid)
// under other member names; these adapters give them those names. The extractor's load errors keep their
// own types under the names the parser catches.
global using PasswordFailure = Bytescout.PDFExtractor.PDFExtractorInvalidPasswordException;
global using PermissionFailure = Bytescout.PDFExtractor.PDFExtractorPermissionsException;
global using DamageFailure = Bytescout.PDFExtractor.PDFExtractorDamagedDocumentException;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Bytescout.PDFExtractor;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// OCR use: none, where a page needs it, on images only, or always.
    /// </summary>
    internal enum OcrLevel
    {
        No,
        Detect,
        Partial,
        Force
    }

    /// <summary>
    /// How the text lines of one table row are merged.
    /// </summary>
    internal enum ColumnKind
    {
        SameRow,
        SameRowTop,
        SameRowBottom
    }

    /// <summary>
    /// The sender of the engines' password event: the handler sets its Password.
    /// </summary>
    internal interface PasswordRequest
    {
        string Password { get; set; }
    }

    /// <summary>
    /// A text found on a page, with its bounds.
    /// </summary>
    internal class AnchorResult
    {
        public AnchorResult(string text, RectangleF box)
        {
            Text = text;
            Box = box;
        }

        public string Text { get; }

        public RectangleF Box { get; }
    }

    /// <summary>
    /// The OCR image preprocessing steps handed to an engine.
    /// </summary>
    internal class FilterChain
    {
        private readonly List<KeyValuePair<FilterType, FilterStep>> _entries = new List<KeyValuePair<FilterType, FilterStep>>();

        public List<KeyValuePair<FilterType, FilterStep>> GetEntries()
        {
            return _entries;
        }

        public void Clear()
        {
            _entries.Clear();
        }
    }

    internal abstract class EngineAdapter<T> : PasswordRequest, IDisposable where T : BaseTextExtractor, new()
    {
        protected readonly T Extractor = new T();

        protected EngineAdapter()
        {
            Extractor.PasswordRequired += (sender, e) => PasswordRequired?.Invoke(this, e);
        }

        /// <summary>
        /// Asks for the password of an encrypted document (sender: this engine, a <see cref="PasswordRequest"/>).
        /// </summary>
        public event EventHandler PasswordRequired;

        public string Password
        {
            get { return Extractor.Password; }
            set { Extractor.Password = value; }
        }

        public FilterChain Replacements { get; } = new FilterChain();

        /// <summary>
        /// Whether the document's security settings are honoured.
        /// </summary>
        public bool CheckPermissions
        {
            get { return Extractor.CheckPermissions; }
            set { Extractor.CheckPermissions = value; }
        }

        public OcrLevel OcrLevel
        {
            get
            {
                switch (Extractor.OCRMode)
                {
                    case Bytescout.PDFExtractor.OCRMode.Off:
                        return OcrLevel.No;
                    case Bytescout.PDFExtractor.OCRMode.Auto:
                        return OcrLevel.Detect;
                    case Bytescout.PDFExtractor.OCRMode.TextFromImagesAndFonts:
                        return OcrLevel.Partial;
                    default:
                        return OcrLevel.Force;
                }
            }
            set
            {
                switch (value)
                {
                    case OcrLevel.No:
                        Extractor.OCRMode = Bytescout.PDFExtractor.OCRMode.Off;
                        break;
                    case OcrLevel.Detect:
                        Extractor.OCRMode = Bytescout.PDFExtractor.OCRMode.Auto;
                        break;
                    case OcrLevel.Partial:
                        Extractor.OCRMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndFonts;
                        break;
                    default:
                        Extractor.OCRMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndFonts;
                        break;
                }
            }
        }

        public string OCRLanguageDataFolder
        {
            get { return Extractor.OCRLanguageDataFolder; }
            set { Extractor.OCRLanguageDataFolder = value; }
        }

        public string OCRLanguage
        {
            get { return Extractor.OCRLanguage; }
            set { Extractor.OCRLanguage = value; }
        }

        public float Resolution
        {
            get { return Extractor.OCRResolution; }
            set { Extractor.OCRResolution = value; }
        }

        public bool OCRDetectPageRotation
        {
            get { return Extractor.OCRDetectPageRotation; }
            set { Extractor.OCRDetectPageRotation = value; }
        }

        public bool OCRMaximizeCPUUtilization
        {
            get { return Extractor.OCRMaximizeCPUUtilization; }
            set { Extractor.OCRMaximizeCPUUtilization = value; }
        }

        /// <summary>
        /// Releases the previous document before the next one is loaded.
        /// </summary>
        public void Reset()
        {
            Extractor.Reset();
        }

        /// <summary>
        /// Loads the document from a copy of the stream, so that both engines can read the same input.
        /// </summary>
        public void Load(Stream stream)
        {
            var copy = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(copy);
            Extractor.LoadDocumentFromStream(copy);
        }

        public int GetPageCount()
        {
            return Extractor.GetPageCount();
        }

        public void SetExtractionArea(RectangleF rectangle)
        {
            Extractor.SetExtractionArea(rectangle);
        }

        /// <summary>
        /// Reads the whole page again.
        /// </summary>
        public void ResetExtractionArea()
        {
            Extractor.ResetExtractionArea();
        }

        public void Dispose()
        {
            Extractor.Dispose();
        }
    }

    /// <summary>
    /// Text engine: the extractor's TextExtractor.
    /// </summary>
    internal class PdfEngine : EngineAdapter<TextExtractor>
    {
        public AnchorResult CurrentMatch { get; private set; }

        public string GetText()
        {
            return Extractor.GetText();
        }

        public string GetTextFromPage(int pageIndex)
        {
            return Extractor.GetTextFromPage(pageIndex);
        }

        public RectangleF GetPageRectangle(int pageIndex)
        {
            return Extractor.GetPageRectangle(pageIndex);
        }

        public bool Find(int pageIndex, string regex, RegexOptions options)
        {
            CurrentMatch = null;
            Extractor.RegexSearch = true;
            if (!Extractor.Find(pageIndex, regex, (options & RegexOptions.IgnoreCase) == 0))
                return false;
            CurrentMatch = new AnchorResult(Extractor.FoundText.Text, Extractor.FoundText.Bounds);
            return true;
        }
    }

    /// <summary>
    /// Table engine: the extractor's CSVExtractor, read cell by cell.
    /// </summary>
    internal class ScanEngine : EngineAdapter<CSVExtractor>
    {
        private readonly Dictionary<int, string[][]> _grid = new Dictionary<int, string[][]>();

        /// <summary>
        /// Column positions given by the template; the extractor finds the columns itself.
        /// </summary>
        public double[] CustomBounds { get; set; }

        public ColumnKind LineGroupingMode { get; set; }

        public bool PreserveFormattingOnTextExtraction
        {
            get { return Extractor.PreserveFormattingOnTextExtraction; }
            set { Extractor.PreserveFormattingOnTextExtraction = value; }
        }

        /// <summary>
        /// A scanned page (OCR recommended) has no text lines to merge.
        /// </summary>
        public bool IsOCRRecommendedForPage(int pageIndex)
        {
            return Extractor.IsOCRRecommendedForPage(pageIndex);
        }

        public void GetCsvInitialize(int pageIndex)
        {
            int rows = Extractor.GetCSVRowCount(pageIndex);
            var grid = new string[rows][];
            for (int r = 0; r < rows; r++)
            {
                grid[r] = new string[Extractor.GetCSVColumnCount(pageIndex, r)];
                for (int c = 0; c < grid[r].Length; c++)
                    grid[r][c] = Extractor.GetCSVCell(pageIndex, r, c);
            }
            _grid[pageIndex] = grid;
        }

        public int GetCsvRowCount(int pageIndex)
        {
            return _grid[pageIndex].Length;
        }

        public int GetCsvColumnCount(int pageIndex, int rowIndex)
        {
            return _grid[pageIndex][rowIndex].Length;
        }

        public string GetCsvCell(int pageIndex, int rowIndex, int columnIndex)
        {
            return _grid[pageIndex][rowIndex][columnIndex];
        }
    }
}
