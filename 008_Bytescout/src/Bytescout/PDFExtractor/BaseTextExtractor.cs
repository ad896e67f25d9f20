using System;
using System.Collections.Generic;
using System.Drawing;
using PDFCore;
using PDFCore.Converter;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Base of the text-based extractors: the page converters of the loaded document and the
	/// text-layout and OCR options that <see cref="SetupExtractor"/> pushes onto each page.
	/// </summary>
	public abstract class BaseTextExtractor : BaseExtractor, IBaseTextExtractor
	{
		internal RegInfo RegInfo = new RegInfo();
		private PDFConverterBase[] _pages;

		protected BaseTextExtractor()
		{
		}

		protected BaseTextExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		public double XCoordinateToleranceFactor { get; set; } = 1.0;
		public double YCoordinateToleranceFactor { get; set; } = 1.0;
		public bool RTLTextAutoDetectionEnabled { get; set; } = true;
		public bool ExtractInvisibleText { get; set; } = true;
		public bool ExtractShadowLikeText { get; set; } = true;
		public bool DetectLinesInsteadOfParagraphs { get; set; }
		public bool AutoAlignColumnsToHeader { get; set; } = true;
		public float DetectNewColumnBySpacesRatio { get; set; } = 1.0f;
		public bool ExtractColumnByColumn { get; set; }
		public bool TrimSpaces { get; set; } = true;
		public bool Unwrap { get; set; }
		public bool RemoveHyphenation { get; set; } = true;
		public bool PreserveFormattingOnTextExtraction { get; set; } = true;
		public bool ConsiderFontNames { get; set; }
		public bool ConsiderFontSizes { get; set; }
		public bool ConsiderFontColors { get; set; }
		public ColumnDetectionMode ColumnDetectionMode { get; set; } = ColumnDetectionMode.ContentGroupsAndBorders;
		public LineGroupingMode LineGroupingMode { get; set; } = LineGroupingMode.None;

		public OCRMode OCRMode { get; set; } = OCRMode.Off;
		public OCRCacheMode OCRCacheMode { get; set; } = OCRCacheMode.Off;
		public string OCRLanguage { get; set; } = "eng";
		public string OCRLanguageDataFolder { get; set; } = "./tessdata";
		public float OCRResolution { get; set; } = 300;
		public int OCRAutoModeMinExistingTextLength { get; set; } = PDFConverterBase.DEFAULT_MIN_TEXT_LENGTH_TO_ENABLE_OCR_IN_AUTO_MODE;
		public bool OCRDetectPageRotation { get; set; }
		public bool OCRMaximizeCPUUtilization { get; set; }
		public ImagePreprocessingFiltersCollection OCRImagePreprocessingFilters { get; } = new ImagePreprocessingFiltersCollection();
		public OCRCorrectionList OCRCorrections { get; set; } = new OCRCorrectionList();
		public string OCRWhiteList { get; set; }
		public string OCRBlackList { get; set; }
		public bool OCRDisableAutoSegmentation { get; set; }

		/// <summary>
		/// Checks the registration; an unregistered extractor keeps its demo flags and notices.
		/// </summary>
		internal override void CheckRegInfo()
		{
			IsDemo = !RegInfo.CheckRegInfo(RegistrationName, RegistrationKey);
		}

		/// <summary>
		/// True while the registration key is not accepted; output then carries the demo notice.
		/// </summary>
		internal bool IsDemo { get; private set; } = true;

		/// <summary>
		/// One text converter per page of the loaded document, made on first use.
		/// </summary>
		internal PDFConverterBase[] Pages
		{
			get
			{
				CheckDocumentLoaded();
				if (_pages == null)
					_pages = PDFTextConverter.getTextPages(Document);
				return _pages;
			}
		}

		// The layout-layer view of the pages and the state the JSON extractor reads and writes.
		internal List<ContentReader> _cachedTextPages;
		internal bool EnableTextAnalysis;
		internal bool ConsiderBackgroundColors;
		internal bool NormalizeText;
		internal bool ExtractAnnotations;
		internal float[] CustomExtractionColumns;
		internal float[] ExtractionColumns;
		internal string OCREngineErrorMessage;
		internal int OCRPageCount;
		internal float OCROverallConfidence;
		internal TextAnalysisResults TextAnalysisResults = new TextAnalysisResults();

		internal virtual ExtractorKind FormatKind { get { return ExtractorKind.Text; } }

		internal PDFDocument DocumentInternal { get { return Document; } }

		internal DocumentFinisher RegInformation { get { return licenseManager; } }

		internal List<ContentReader> PagesInternal
		{
			get
			{
				if (_cachedTextPages == null)
				{
					_cachedTextPages = new List<ContentReader>();
					foreach (PDFConverterBase page in Pages)
						_cachedTextPages.Add(new ContentReader(page));
				}
				return _cachedTextPages;
			}
		}

		internal void PrepareForOperation()
		{
			CheckDocumentLoaded();
		}

		internal void ResetBaseExtractionData()
		{
			_cachedTextPages = null;
			ExtractionColumns = null;
			OCREngineErrorMessage = null;
		}

		internal virtual ParameterCollection BuildSettingsInfo()
		{
			return new ParameterCollection();
		}

		internal void FireProgressChanged(OngoingOperation operation, double progress, ref bool cancel)
		{
			try
			{
				FireProgress(operation, progress);
			}
			catch (PDFExtractorCancellationException)
			{
				cancel = true;
			}
		}

		/// <summary>
		/// Checks the extracted text: too short to judge, or corrupted when most of its letters are no
		/// letters, digits, punctuation or spaces (broken font encodings), and whether it is English (Latin letters).
		/// </summary>
		internal void PerformTextAnalysis(string text)
		{
			int letters = 0, latin = 0, bad = 0;
			foreach (char c in text)
			{
				if (char.IsLetterOrDigit(c))
				{
					letters++;
					if (c < 0x80)
						latin++;
				}
				else if (!char.IsWhiteSpace(c) && !char.IsPunctuation(c) && !char.IsSymbol(c))
					bad++;
			}
			TextAnalysisResults = new TextAnalysisResults();
			if (letters + bad < 10)
			{
				TextAnalysisResults.AnalysisStatus = TextAnalysisStatus.TextIsTooShort;
				return;
			}
			TextAnalysisResults.AnalysisStatus = TextAnalysisStatus.Valid;
			TextAnalysisResults.IsTextCorrupted = bad > letters;
			TextAnalysisResults.IsEnglishText = latin * 2 > letters;
		}

		public override void Reset()
		{
			_cachedTextPages = null;
			if (_pages != null)
			{
				foreach (PDFConverterBase page in _pages)
					page.Dispose();
				_pages = null;
			}
			base.Reset();
		}

		/// <summary>
		/// Releases the parsed data of one page; it is parsed again when next used.
		/// </summary>
		public void DisposePage(int pageIndex)
		{
			if (_pages != null && pageIndex >= 0 && pageIndex < _pages.Length)
			{
				_pages[pageIndex].Dispose();
				_pages[pageIndex] = PDFTextConverter.getTextPage(Document.Pages[pageIndex].Id, Document);
				_pages[pageIndex].ScaleFactor = 1.0;
				_cachedTextPages = null;
			}
		}

		public bool IsOCRRecommendedForPage(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= Pages.Length)
				throw new ArgumentOutOfRangeException("pageIndex", "Invalid page index.");
			return Pages[pageIndex].OCRIsRecommended;
		}

		/// <summary>
		/// Pushes the extractor's options onto the page converter.
		/// </summary>
		internal override void PrepareReader(ContentReader reader)
		{
			SetupExtractor(reader.Page);
		}

		internal virtual void SetupExtractor(PDFConverterBase page)
		{
			page.XCoordinateComparisionTolerance = 20 * XCoordinateToleranceFactor;
			page.YCoordinateComparisionTolerance = 30 * YCoordinateToleranceFactor;
			page.RTLTextAutoDetectionEnabled = RTLTextAutoDetectionEnabled;
			page.skipinvisibletext = !ExtractInvisibleText;
			page.ExtractShadowLikeText = ExtractShadowLikeText;
			page.AutoAlignColumnsToHeader = AutoAlignColumnsToHeader;
			page.SpaceWidthMultipleNewColumn = DetectNewColumnBySpacesRatio;
			page.TrimSpaces = TrimSpaces;
			page.UnwrapText = Unwrap;
			page.AutoRemoveHyphenation = RemoveHyphenation;
			page.PreserveFormattingOnTextExtraction = PreserveFormattingOnTextExtraction;
			page.ConsiderFontNames = ConsiderFontNames;
			page.ConsiderFontSizes = ConsiderFontSizes;
			page.ConsiderFontColors = ConsiderFontColors;
			page.ColumnDetectionMode = ColumnDetectionMode == ColumnDetectionMode.ContentGroupsAI
				? PDFCore.Converter.ColumnDetectionMode.ContentGroups
				: (PDFCore.Converter.ColumnDetectionMode)ColumnDetectionMode;
			page.LineGroupingMode = (PDFCore.Converter.LineGroupingMode)LineGroupingMode;
			page.extractionAreaUsageMode = ExtractionAreaUsageMode == ExtractionAreaUsageMode.UseObjectsCompetelyInsideAreaOnly
				? PDFCore.Converter.ExtractionAreaUsageMode.ProcessObjectsCompletelyInsideAreaOnly
				: PDFCore.Converter.ExtractionAreaUsageMode.ProcessObjectsCrossingOrOverlappingAreaOnly;
			page.OCRModeToUse = ToCoreOCRMode(OCRMode);
			page.OCRCacheMode = OCRCacheMode == OCRCacheMode.WholePage ? PDFCore.Converter.OCRCacheMode.WholePage : PDFCore.Converter.OCRCacheMode.UseCache;
			page.OCRLanguage = OCRLanguage;
			page.OCRLanguageDataFolder = OCRLanguageDataFolder;
			page.OCRResolution = OCRResolution;
			page.OCR_AutoModeMinExistingTextLength = OCRAutoModeMinExistingTextLength;
			page.OCRDetectPageRotation = OCRDetectPageRotation;
		}

		private static PDFCore.Converter.OCRMode ToCoreOCRMode(OCRMode mode)
		{
			switch (mode)
			{
				case OCRMode.Off: return PDFCore.Converter.OCRMode.Disabled;
				case OCRMode.TextFromImagesOnly: return PDFCore.Converter.OCRMode.TextFromImagesOnly;
				case OCRMode.TextFromVectorsOnly: return PDFCore.Converter.OCRMode.TextFromVectorsOnly;
				case OCRMode.TextFromImagesAndVectorsOnly: return PDFCore.Converter.OCRMode.TextFromImagesAndVectorsOnly;
				case OCRMode.TextFromRepairedFontsOnly: return PDFCore.Converter.OCRMode.TextFromRepairedFontsOnly;
				case OCRMode.TextFromImagesAndRepairedFonts: return PDFCore.Converter.OCRMode.TextFromImagesAndRepairedFonts;
				case OCRMode.TextFromImagesAndVectorsAndRepairedFonts: return PDFCore.Converter.OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
				default: return PDFCore.Converter.OCRMode.Auto;
			}
		}

		/// <summary>
		/// Limits the page to the area (top-left origin, points); returns true when the page's
		/// area changed and its grouped objects must be rebuilt.
		/// </summary>
	}
}
