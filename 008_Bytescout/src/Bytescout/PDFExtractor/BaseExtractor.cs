using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using PDFCore;
using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Base of the extractors: registration, document loading (passwords, damaged files),
	/// page geometry and the extraction area, over the PDFCore engine.
	/// </summary>
	[ComVisible(false)]
	public abstract class BaseExtractor : IBaseExtractor
	{
		/// <summary>
		/// Fired on errors detected while parsing the document; set <paramref name="abort"/> to stop.
		/// </summary>
		public delegate void ParsingErrorEventHandler(object sender, string exceptionInfo, ref bool abort);

		/// <summary>
		/// Fired while a long operation runs; set <paramref name="cancel"/> to stop it.
		/// </summary>
		public delegate void ProgressEventHandler(object sender, OngoingOperation operation, double progress, ref bool cancel);

		public event EventHandler PasswordRequired;
		public event ParsingErrorEventHandler ParsingError;
		public event ProgressEventHandler ProgressChanged;

		internal DocumentFinisher licenseManager = new DocumentFinisher();

		internal DocumentFinisher OcrSessionState { get { return licenseManager; } }

		/// <summary>
		/// The loaded document as the detectors read it.
		/// </summary>
		internal Document _sourceDocument { get { return Document == null ? null : new Document(Document); } }

		/// <summary>
		/// Page layouts an extractor keeps for its pages (the line detector's).
		/// </summary>
		internal virtual DisposableList<GraphLayout> Lines { get { return null; } }

		internal virtual DisposableList<GraphLayout> PageItems { get { return null; } }

		internal RectangleF ExtractionAreaInternal { get { return ExtractionArea; } }

		/// <summary>
		/// Sets a page layout up with the extractor's settings (the text extractors' ones).
		/// </summary>
		internal virtual void PrepareReader(ContentReader reader)
		{
		}

		internal bool ApplyExtractionArea(PDFConverterBase page, RectangleF area)
		{
			if (area != RectangleF.Empty)
			{
				page.PageSetExtractionArea(area.Left, area.Top, area.Width, area.Height);
				return true;
			}
			if (!page.IsExtractingWholePage())
			{
				page.PageResetExtractionArea();
				return true;
			}
			return false;
		}

		internal bool ApplyExtractionArea(ContentReader reader, RectangleF area)
		{
			if (!ApplyExtractionArea(reader.Page, area))
				return false;
			reader.Page.FilterByExtractionAreaOnParsing = true;
			reader.NeedsRefresh = true;
			return true;
		}

		/// <summary>
		/// The pages are shared by every setting of the extractor, so their grouping is redone for each extraction.
		/// </summary>
		internal bool RequiresProcessing()
		{
			return true;
		}

		internal void ThrowOnEvaluationExpired()
		{
			if (licenseManager.isTimeoutRestrictionsEnabled)
				throw new PDFExtractorException("The evaluation period has expired.");
		}
		internal PDFDocument Document;
		private Stream _documentStream;
		private string _password = string.Empty;
		private bool _checkPermissions = true;
		private PageDataCaching _pageDataCaching = PageDataCaching.KeepAllPages;
		private ExtractionAreaUsageMode _extractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
		internal RectangleF ExtractionArea = RectangleF.Empty;
		private ComHelpers _comHelpers;

		protected BaseExtractor()
		{
		}

		protected BaseExtractor(string registrationName, string registrationKey)
		{
			RegistrationName = registrationName;
			RegistrationKey = registrationKey;
		}

		public string RegistrationName
		{
			get { return licenseManager.RegistrationName; }
			set { licenseManager.RegistrationName = value ?? ""; }
		}

		public string RegistrationKey
		{
			get { return licenseManager.RegistrationKey; }
			set { licenseManager.RegistrationKey = value ?? ""; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value ?? string.Empty; }
		}

		public string Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		public LicenseInfo LicenseInfo
		{
			get { return licenseManager.GetLicenseInfo(); }
		}

		public ComHelpers ComHelpers
		{
			get { return _comHelpers ?? (_comHelpers = new ComHelpers(this)); }
		}

		public bool CheckPermissions
		{
			get { return _checkPermissions; }
			set { _checkPermissions = value; }
		}

		public PageDataCaching PageDataCaching
		{
			get { return _pageDataCaching; }
			set { _pageDataCaching = value; }
		}

		public ExtractionAreaUsageMode ExtractionAreaUsageMode
		{
			get { return _extractionAreaUsageMode; }
			set { _extractionAreaUsageMode = value; }
		}

		/// <summary>
		/// Asks for the per-page data to be kept apart between calls (set by the splitter).
		/// </summary>
		public bool UseSafeDataFactory { get; set; }

		/// <summary>
		/// Set by a wrapping component once it has configured the extractor; kept only.
		/// </summary>
		internal bool init_after_construction;

		public bool IsDocumentLoaded
		{
			get { return Document != null; }
		}

		/// <summary>
		/// A document that holds only an XFA form or a portfolio of files says so here.
		/// </summary>
		public PDFContentType ContentType
		{
			get
			{
				CheckDocumentLoaded();
				PDFDictionary root = Document.getDictionaryFromString(Document.Trailer["/Root"]);
				if (root != null && root["/Collection"] != null)
					return PDFContentType.Portfolio;
				PDFDictionary acroForm = root == null ? null : Document.getDictionaryFromString(root["/AcroForm"]);
				if (acroForm != null && acroForm["/XFA"] != null && Document.Pages.Count <= 1)
					return PDFContentType.XFAForm;
				return PDFContentType.Document;
			}
		}

		public int EmbeddedFileCount
		{
			get
			{
				CheckDocumentLoaded();
				PDFDictionary root = Document.getDictionaryFromString(Document.Trailer["/Root"]);
				PDFDictionary names = root == null ? null : Document.getDictionaryFromString(root["/Names"]);
				PDFDictionary files = names == null ? null : Document.getDictionaryFromString(names["/EmbeddedFiles"]);
				if (files == null || files["/Names"] == null)
					return 0;
				return PDFUtils.PDFArrayToStringArray(Document.getObjectAsStringFromString(files["/Names"])).Length / 2;
			}
		}

		public bool IsEncrypted()
		{
			CheckDocumentLoaded();
			return Document.Encrypted;
		}

		internal virtual void CheckRegInfo()
		{
		}

		/// <summary>
		/// Releases the loaded document; the extractor can load the next one afterwards.
		/// </summary>
		public virtual void Reset()
		{
			if (Document != null)
			{
				Document.ParsingError = null;
				Document.Dispose();
				Document = null;
			}
			if (_documentStream != null)
			{
				_documentStream.Dispose();
				_documentStream = null;
			}
		}

		public void Dispose()
		{
			Reset();
		}

		public void LoadDocumentFromFile(string fileName)
		{
			Reset();
			try
			{
				// The file is read into memory so that it is not kept locked while loaded.
				MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName));
				_documentStream = ms;
				LoadDocumentFromStream(ms);
				Document.filename = fileName;
			}
			catch (PDFExtractorException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to load document:\r\n" + ex.Message, ex);
			}
		}

		public void LoadDocumentFromStream(Stream documentFileStream)
		{
			CheckRegInfo();
			if (documentFileStream != _documentStream)
				Reset();

			FireProgress(OngoingOperation.DocumentLoading, 0);
			try
			{
				try
				{
					documentFileStream.Position = 0;
					Document = new PDFDocument(documentFileStream, Password);
				}
				catch (InvalidPasswordException)
				{
					// The handler gets one chance to set Password; a second failure is final.
					if (PasswordRequired == null)
						throw new PDFExtractorInvalidPasswordException("Invalid password. Set the Password property or handle the PasswordRequired event.");
					PasswordRequired(this, EventArgs.Empty);
					try
					{
						documentFileStream.Position = 0;
						Document = new PDFDocument(documentFileStream, Password);
					}
					catch (InvalidPasswordException)
					{
						throw new PDFExtractorInvalidPasswordException("Invalid password. Set the Password property or handle the PasswordRequired event.");
					}
				}
				Document.ParsingError = OnParsingErrorCallback;
				if (CheckPermissions && Document.Encrypted && !Document.CanCopy)
					throw new PDFExtractorPermissionsException("Permission to access the contents of the document denied.");
			}
			catch (PDFExtractorException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Document = null;
				throw new PDFExtractorDamagedDocumentException("Not a PDF document or the document is damaged: " + ex.Message, ex);
			}
			FireProgress(OngoingOperation.DocumentLoading, 100);
		}

		public void LoadDocumentFromVariant(object documentData)
		{
			byte[] data = documentData as byte[];
			if (data == null)
				throw new PDFExtractorException("Document data must be an array of bytes.");
			Reset();
			MemoryStream ms = new MemoryStream(data);
			_documentStream = ms;
			LoadDocumentFromStream(ms);
		}

		public int GetPageCount()
		{
			CheckDocumentLoaded();
			return Document.Pages.Count;
		}

		public RectangleF GetPageRectangle(int pageIndex)
		{
			return GetPageRectangle(pageIndex, false);
		}

		/// <summary>
		/// The page box (CropBox, or MediaBox when <paramref name="ignoreCropBox"/> is set) in points.
		/// </summary>
		public RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox)
		{
			CheckDocumentLoaded();
			if (pageIndex < 0 || pageIndex >= Document.Pages.Count)
				throw new ArgumentOutOfRangeException("pageIndex", "Invalid page index.");
			using (PDFTextConverter page = PDFTextConverter.getTextPage(Document.Pages[pageIndex].Id, Document))
			{
				RectangleF box = page.ActualBox(ignoreCropBox);
				return new RectangleF(0, 0, (float)Math.Round(box.Width, 2), (float)Math.Round(box.Height, 2));
			}
		}

		private string InheritedValue(PDFDictionary page, string key)
		{
			for (int depth = 0; page != null && depth < 32; depth++)
			{
				if (page[key] != null)
					return page[key];
				page = Document.getDictionaryFromString(page["/Parent"]);
			}
			return null;
		}

		public float GetPageRect_Left(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Left;
		}

		public float GetPageRect_Top(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Top;
		}

		public float GetPageRect_Width(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Width;
		}

		public float GetPageRect_Height(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Height;
		}

		/// <summary>
		/// The page's /Rotate value in degrees (0, 90, 180 or 270).
		/// </summary>
		public int GetPageRotationAngle(int pageIndex)
		{
			CheckDocumentLoaded();
			if (pageIndex < 0 || pageIndex >= Document.Pages.Count)
				throw new ArgumentOutOfRangeException("pageIndex", "Invalid page index.");
			string rotate = InheritedValue(Document.Pages[pageIndex].Dictionary, "/Rotate");
			int angle = rotate == null ? 0 : (int)PDFUtils.FloatParse(Document.getObjectAsStringFromString(rotate).Trim());
			return ((angle % 360) + 360) % 360;
		}

		[ComVisible(false)]
		public void SetExtractionArea(RectangleF rectangle)
		{
			ExtractionArea = rectangle;
		}

		public void SetExtractionArea(float left, float top, float width, float height)
		{
			ExtractionArea = new RectangleF(left, top, width, height);
		}

		public void ResetExtractionArea()
		{
			ExtractionArea = RectangleF.Empty;
		}

		internal void CheckDocumentLoaded()
		{
			if (Document == null)
				throw new PDFExtractorException("Document is not loaded.");
		}

		private void OnParsingErrorCallback(string message, ref bool stop)
		{
			ParsingErrorEventHandler h = ParsingError;
			if (h != null)
				h(this, message, ref stop);
		}

		/// <summary>
		/// Reports progress (0..100) and throws <see cref="PDFExtractorCancellationException"/>
		/// when a handler cancels.
		/// </summary>
		internal void FireProgress(OngoingOperation operation, double progress)
		{
			ProgressEventHandler h = ProgressChanged;
			if (h == null)
				return;
			bool cancel = false;
			h(this, operation, Math.Round(progress, 2, MidpointRounding.AwayFromZero), ref cancel);
			if (cancel)
				throw new PDFExtractorCancellationException();
		}
	}
}
