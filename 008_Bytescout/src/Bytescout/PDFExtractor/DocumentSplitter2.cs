/*
 * Splits a PDF into parts at the pages where a search string or regular expression is found.
 * DocumentSplitter2 owns a TextExtractor. SearchText loads the document into it and collects the
 * 1-based numbers of matching pages. MakeRanges turns those numbers into a space-separated range
 * string, and a short-lived DocumentSplitter cuts the document by that string. Progress from both
 * stages goes out through one ProgressChanged event: OCR progress is halved and splitting progress
 * is mapped into 50–100. Most OCR and registration properties pass straight through to the wrapped
 * extractor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Settings holder whose constructor sets JPEG output at quality 25, no resampling and a 120
	/// resampling resolution; GrayscaleImages keeps its default of false.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptimizationOptions : IOptimizationOptions
	{
		public ImageOptimizationFormat ImageOptimizationFormat { get; set; }

		public int JPEGQuality { get; set; }

		public bool ResampleImages { get; set; }

		public bool GrayscaleImages { get; set; }

		public int ResamplingResolution { get; set; }

		public OptimizationOptions()
		{
			ImageOptimizationFormat = ImageOptimizationFormat.JPEG;
			JPEGQuality = 25;
			ResampleImages = false;
			ResamplingResolution = 120;
		}
	}

	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DocumentSplitter2 : IDocumentSplitter2, IDisposable, IBaseOCRExtractor
	{
		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose; every pass-through property
		/// dereferences it, so both constructors must run InitializeComponent first.
		/// </summary>
		private TextExtractor textExtractor;
		/// <summary>
		/// Backing delegate for ProgressChanged, raised by both the extractor and the splitter
		/// progress handlers.
		/// </summary>
		private BaseExtractor.ProgressEventHandler _progressChanged;
		/// <summary>
		/// Copied onto each DocumentSplitter that Split creates.
		/// </summary>
		private bool _optimizeSplittedDocuments;
		private bool _ocrDetectLines;
		/// <summary>
		/// Readonly and not assigned in either constructor, so the interface reports 0 for
		/// confidence and 0 for page count.
		/// </summary>
		private readonly float _ocrOverallConfidence;
		private readonly int _ocrPageCount;

		/// <summary>
		/// Subscriptions go straight onto the wrapped extractor, so handlers fire during the search
		/// stage; splitter password requests are answered by textExtractor_PasswordRequired
		/// instead.
		/// </summary>
		public event EventHandler PasswordRequired
		{
			add
			{
				textExtractor.PasswordRequired += value;
			}

			remove
			{
				textExtractor.PasswordRequired -= value;
			}
		}

		public event BaseExtractor.ProgressEventHandler ProgressChanged
		{
			add
			{
				BaseExtractor.ProgressEventHandler expected;
				BaseExtractor.ProgressEventHandler current = _progressChanged;
				// Compare-and-swap loop: if another thread changed the field between the read and
				// the swap, the loop retries with the new value, so concurrent subscriptions are
				// not lost.
				do
				{
					expected = current;
					BaseExtractor.ProgressEventHandler updated = (BaseExtractor.ProgressEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange(ref _progressChanged, updated, expected);
				}
				while ((object)current != expected);
			}

			remove
			{
				BaseExtractor.ProgressEventHandler expected;
				BaseExtractor.ProgressEventHandler current = _progressChanged;
				do
				{
					expected = current;
					BaseExtractor.ProgressEventHandler updated = (BaseExtractor.ProgressEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange(ref _progressChanged, updated, expected);
				}
				while ((object)current != expected);
			}
		}

		public string RegistrationName
		{
			get
			{
				return textExtractor.RegistrationName;
			}
			set
			{
				// Null is stored as an empty string, matching what InitializeComponent does.
				textExtractor.RegistrationName = value ?? "";
			}
		}

		public string RegistrationKey
		{
			get
			{
				return textExtractor.RegistrationKey;
			}
			set
			{
				textExtractor.RegistrationKey = value ?? "";
			}
		}

		public bool OptimizeSplittedDocuments
		{
			get
			{
				return _optimizeSplittedDocuments;
			}
			set
			{
				_optimizeSplittedDocuments = value;
			}
		}

		public bool CheckPermissions
		{
			get
			{
				return textExtractor.CheckPermissions;
			}
			set
			{
				textExtractor.CheckPermissions = value;
			}
		}

		public string Password
		{
			get
			{
				return textExtractor.Password;
			}
			set
			{
				textExtractor.Password = value;
			}
		}

		public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		/// <summary>
		/// The license manager is reached through the BaseExtractor base type of the wrapped
		/// extractor.
		/// </summary>
		public LicenseInfo LicenseInfo => ((BaseExtractor)textExtractor).licenseManager.GetLicenseInfo();

		public OCRMode OCRMode
		{
			get
			{
				return textExtractor.OCRMode;
			}
			set
			{
				textExtractor.OCRMode = value;
			}
		}

		OCRCacheMode IBaseOCRExtractor.OCRCacheMode
		{
			get
			{
				return textExtractor.OCRCacheMode;
			}
			set
			{
				textExtractor.OCRCacheMode = value;
			}
		}

		public string OCRLanguageDataFolder
		{
			get
			{
				return textExtractor.OCRLanguageDataFolder;
			}
			set
			{
				textExtractor.OCRLanguageDataFolder = value;
			}
		}

		public string OCRLanguage
		{
			get
			{
				return textExtractor.OCRLanguage;
			}
			set
			{
				textExtractor.OCRLanguage = value;
			}
		}

		public float OCRResolution
		{
			get
			{
				return textExtractor.OCRResolution;
			}
			set
			{
				textExtractor.OCRResolution = value;
			}
		}

		public int OCRAutoModeMinExistingTextLength
		{
			get
			{
				return textExtractor.OCRAutoModeMinExistingTextLength;
			}
			set
			{
				textExtractor.OCRAutoModeMinExistingTextLength = value;
			}
		}

		public bool OCRDetectPageRotation
		{
			get
			{
				return textExtractor.OCRDetectPageRotation;
			}
			set
			{
				textExtractor.OCRDetectPageRotation = value;
			}
		}

		public bool OCRMaximizeCPUUtilization
		{
			get
			{
				return textExtractor.OCRMaximizeCPUUtilization;
			}
			set
			{
				textExtractor.OCRMaximizeCPUUtilization = value;
			}
		}

		bool IBaseOCRExtractor.OCRDetectLines
		{
			get
			{
				return _ocrDetectLines;
			}
			set
			{
				_ocrDetectLines = value;
			}
		}

		float IBaseOCRExtractor.OCROverallConfidence => _ocrOverallConfidence;

		int IBaseOCRExtractor.OCRPageCount => _ocrPageCount;

		public ImagePreprocessingFiltersCollection OCRImagePreprocessingFilters => textExtractor.OCRImagePreprocessingFilters;

		public OCRCorrectionList OCRCorrections
		{
			get
			{
				return textExtractor.OCRCorrections;
			}
			set
			{
				textExtractor.OCRCorrections = value;
			}
		}

		public string OCRWhiteList
		{
			get
			{
				return textExtractor.OCRWhiteList;
			}
			set
			{
				textExtractor.OCRWhiteList = value;
			}
		}

		public string OCRBlackList
		{
			get
			{
				return textExtractor.OCRBlackList;
			}
			set
			{
				textExtractor.OCRBlackList = value;
			}
		}

		public bool OCRDisableAutoSegmentation
		{
			get
			{
				return textExtractor.OCRDisableAutoSegmentation;
			}
			set
			{
				textExtractor.OCRDisableAutoSegmentation = value;
			}
		}

		public DocumentSplitter2()
		{
			InitializeComponent();
		}

		public DocumentSplitter2(string registrationName, string registrationKey)
		{
			InitializeComponent(registrationName, registrationKey);
		}

		/// <summary>
		/// Page data caching is turned off and OCR defaults to Auto; OCRMode is set through the
		/// property, so it runs only after the extractor exists.
		/// </summary>
		private void InitializeComponent(string registrationName = null, string registrationKey = null)
		{
			textExtractor = new TextExtractor
			{
				RegistrationName = registrationName ?? "",
				RegistrationKey = registrationKey ?? "",
				PageDataCaching = PageDataCaching.None,
				UseSafeDataFactory = true
			};
			textExtractor.ProgressChanged += textExtractor_ProgressChanged;
			OCRMode = Bytescout.PDFExtractor.OCRMode.Auto;
		}

		public void Dispose()
		{
			// Unsubscribes before disposing, so the extractor holds no delegate back to this
			// instance.
			textExtractor.ProgressChanged -= textExtractor_ProgressChanged;
			textExtractor.Dispose();
		}

		/// <summary>
		/// OCR progress is halved to fill the first half of the scale, for example 80% OCR is
		/// reported as 40%; other operations pass through unscaled.
		/// </summary>
		private void textExtractor_ProgressChanged(object sender, OngoingOperation operation, double percentCompleted, ref bool cancel)
		{
			if (operation == OngoingOperation.OCR)
			{
				percentCompleted /= 2.0;
			}
			_progressChanged?.Invoke(this, operation, percentCompleted, ref cancel);
		}

		private void textExtractor_PasswordRequired(object sender, string filename, ref string password)
		{
			// Hands the splitter the password already set on the extractor, so the same password
			// serves both searching and splitting.
			password = Password;
		}

		private void documentSplitter_ProgressChanged(object sender, double percentCompleted, ref bool cancel)
		{
			// Maps splitter progress into the upper half of the scale, for example 60% becomes 50
			// + 30 = 80%.
			percentCompleted = 50.0 + percentCompleted / 2.0;
			_progressChanged?.Invoke(this, OngoingOperation.DocumentProcessing, percentCompleted, ref cancel);
		}

		/// <summary>
		/// Page counting and OCR recommendation are not offered by this wrapper; these explicit
		/// interface members throw NotSupportedException.
		/// </summary>
		int IDocumentSplitter2.GetPageCount(Stream stream)
		{
			throw new NotSupportedException();
		}

		int IDocumentSplitter2.GetPageCount(string fileName)
		{
			throw new NotSupportedException();
		}

		bool IBaseOCRExtractor.IsOCRRecommendedForPage(int pageIndex)
		{
			throw new NotSupportedException();
		}

		public string[] Split(string sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText, string outputFolder = null)
		{
			int[] pageNumbers;
			// The file is opened only for the search and closed again; the DocumentSplitter
			// reopens it by path.
			using (Stream stream = File.OpenRead(sourceDocument))
			{
				pageNumbers = SearchText(stream, searchString, caseSensitive, useRegex);
			}
			// Returns null rather than an empty array when no page matches, and no splitter is
			// created.
			if (pageNumbers.Length == 0)
			{
				return null;
			}
			// GetPageCount reads the document that SearchText just loaded, so it must come after
			// the search.
			string ranges = MakeRanges(pageNumbers, textExtractor.GetPageCount(), excludePageWithFoundText);
			DocumentSplitter documentSplitter = new DocumentSplitter(RegistrationName, RegistrationKey);
			documentSplitter.OptimizeSplittedDocuments = OptimizeSplittedDocuments;
			documentSplitter.PasswordRequired += textExtractor_PasswordRequired;
			documentSplitter.ProgressChanged += documentSplitter_ProgressChanged;
			// The finally block detaches both handlers and disposes the splitter even when
			// splitting throws.
			try
			{
				return documentSplitter.Split(sourceDocument, ranges, outputFolder);
			}
			finally
			{
				documentSplitter.PasswordRequired -= textExtractor_PasswordRequired;
				documentSplitter.ProgressChanged -= documentSplitter_ProgressChanged;
				documentSplitter.Dispose();
			}
		}

		[ComVisible(false)]
		public byte[][] Split(Stream sourceStream, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText)
		{
			string ranges;
			return Split(sourceStream, searchString, caseSensitive, useRegex, excludePageWithFoundText, out ranges);
		}

		/// <summary>
		/// The same stream is used for both searching and splitting; the range string is also
		/// returned through the out parameter.
		/// </summary>
		[ComVisible(false)]
		private byte[][] Split(Stream stream, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText, out string ranges)
		{
			int[] foundPages = SearchText(stream, searchString, caseSensitive, useRegex);
			if (foundPages.Length == 0)
			{
				ranges = null;
				return null;
			}
			ranges = MakeRanges(foundPages, textExtractor.GetPageCount(), excludePageWithFoundText);
			DocumentSplitter documentSplitter = new DocumentSplitter(RegistrationName, RegistrationKey);
			documentSplitter.OptimizeSplittedDocuments = OptimizeSplittedDocuments;
			documentSplitter.PasswordRequired += textExtractor_PasswordRequired;
			documentSplitter.ProgressChanged += documentSplitter_ProgressChanged;
			try
			{
				return documentSplitter.Split(stream, ranges);
			}
			finally
			{
				documentSplitter.PasswordRequired -= textExtractor_PasswordRequired;
				documentSplitter.ProgressChanged -= documentSplitter_ProgressChanged;
				documentSplitter.Dispose();
			}
		}

		/// <summary>
		/// Copies the string array into an object array so COM clients receive a variant array;
		/// null passes through when nothing matched.
		/// </summary>
		public object SplitCOM(string sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText, string outputFolder = null)
		{
			string[] value = Split(sourceDocument, searchString, caseSensitive, useRegex, excludePageWithFoundText, outputFolder);
			if (value == null)
			{
				return null;
			}
			object[] copy = new object[value.Length];
			value.CopyTo(copy, 0);
			return copy;
		}

		/// <summary>
		/// Converts the incoming variant to a byte buffer, splits it in memory, then converts each
		/// resulting part back to a variant.
		/// </summary>
		public object SplitToVariant(object sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText)
		{
			using (MemoryStream memoryStream = new MemoryStream(ByteArrayConverter.PdfGetBufferFromVariant(sourceDocument)))
			{
				byte[][] parts = Split(memoryStream, searchString, caseSensitive, useRegex, excludePageWithFoundText);
				if (parts == null)
				{
					return null;
				}
				object[] variants = new object[parts.Length];
				for (int i = 0; i < parts.Length; i++)
				{
					variants[i] = ByteArrayConverter.PdfGetVariantFromBuffer(parts[i]);
				}
				return variants;
			}
		}

		/// <summary>
		/// Invisible text is searched and shadow-like text is not. Find takes 0-based indexes,
		/// while the results are stored 1-based in ascending order, for example hits on indexes 2
		/// and 6 return [3, 7].
		/// </summary>
		private int[] SearchText(Stream stream, string searchString, bool caseSensitive, bool useRegex)
		{
			textExtractor.LoadDocumentFromStream(stream);
			textExtractor.ExtractInvisibleText = true;
			textExtractor.ExtractShadowLikeText = false;
			textExtractor.RegexSearch = useRegex;
			int pageCount = textExtractor.GetPageCount();
			List<int> list = new List<int>();
			for (int i = 0; i < pageCount; i++)
			{
				if (textExtractor.Find(i, searchString, caseSensitive))
				{
					list.Add(i + 1);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Expects ascending page numbers, as SearchText produces. Example with found pages [3, 7]
		/// in a 10-page document. With exclusion it yields "1-2 4-6 8-", dropping the found pages.
		/// Without exclusion it yields "1-2 3-6 7-", where each found page starts a new part. A gap
		/// of one page gives a single number such as "1".
		/// </summary>
		public static string MakeRanges(int[] pageNumbers, int documentPageCount, bool excludePageWithFoundText)
		{
			List<string> list = new List<string>();
			int pageFrom = 1;
			if (excludePageWithFoundText)
			{
				foreach (int pageNumber in pageNumbers)
				{
					if (pageFrom < pageNumber)
					{
						if (pageNumber - pageFrom == 1)
						{
							list.Add($"{pageFrom}");
						}
						else
						{
							list.Add($"{pageFrom}-{pageNumber - 1}");
						}
					}
					pageFrom = pageNumber + 1;
				}
				// Omits the trailing open range when the last found page is the final page;
				// documentPageCount is used only in this branch.
				if (pageFrom <= documentPageCount)
				{
					list.Add($"{pageFrom}-");
				}
			}
			else
			{
				foreach (int pageNumber in pageNumbers)
				{
					// A match on page 1 adds nothing here, so a lone hit on page 1 gives just
					// "1-", one part covering the whole document.
					if (pageFrom < pageNumber)
					{
						if (pageNumber - pageFrom == 1)
						{
							list.Add($"{pageFrom}");
						}
						else
						{
							list.Add($"{pageFrom}-{pageNumber - 1}");
						}
						pageFrom = pageNumber;
					}
				}
				// Always ends with an open range, so an empty pageNumbers array gives "1-".
				list.Add($"{pageFrom}-");
			}
			return string.Join(" ", list.ToArray());
		}
	}
}
