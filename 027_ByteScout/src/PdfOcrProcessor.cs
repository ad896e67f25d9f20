using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Bytescout.PDFExtractor;

/// <summary>
/// Represents invoice parser.
/// </summary>
internal abstract class PdfOcrProcessor : DocumentBase2, IExtendedOcrSettings, IOcrSettings
{
	/// <summary>
	/// Analyzed pages.
	/// </summary>
	private DisposableList<HtmlPageConverter> pages;

	/// <summary>
	/// Pages
	/// </summary>
	internal override DisposableList<HtmlPageConverter> Pages2
	{
		get
		{
			if (this.pages == null && this.currentDocument != null)
			{
				this.pages = new DisposableList<HtmlPageConverter>(PageItem.CreateAll(this.currentDocument));
				this.pages.OwnsItems = this.Fit == SelectionMode.None;
			}

			return this.pages;
		}
	}

	/// <summary>
	/// Vertical distance threshold.
	/// </summary>
	private double minGapWidth = 20.0;

	/// <summary>
	/// Horizontal distance threshold.
	/// </summary>
	private double maxGapWidth = 30.0;

	/// <summary>
	/// Gets or sets vertical distance threshold.
	/// </summary>
	public double MinGapWidth { get => this.minGapWidth; set => this.minGapWidth = value; }

	/// <summary>
	/// Gets or sets horizontal distance threshold.
	/// </summary>
	public double MaxGapWidth { get => this.maxGapWidth; set => this.maxGapWidth = value; }

	/// <summary>
	/// Star color threshold.
	/// </summary>
	private int minChunkSize = 49;

	/// <summary>
	/// End color threshold.
	/// </summary>
	private int maxChunkSize = 50;

	/// <summary>
	/// Gets or sets star color threshold.
	/// </summary>
	public int MinChunkSize { get => this.minChunkSize; set => this.minChunkSize = value; }

	/// <summary>
	/// Gets or sets end color threshold.
	/// </summary>
	public int MaxChunkSize { get => this.maxChunkSize; set => this.maxChunkSize = value; }

	/// <summary>
	/// Space detection.
	/// </summary>
	private bool autoDetectLayout;

	/// <summary>
	/// Use left boundaries.
	/// </summary>
	private bool preserveTextFlow = true;

	/// <summary>
	/// Use right boundaries.
	/// </summary>
	private bool detectTables = true;

	/// <summary>
	/// Use top boundaries.
	/// </summary>
	private bool useLineBreaks = true;

	/// <summary>
	/// Use bottom boundaries.
	/// </summary>
	private bool skipBlankPages = true;

	/// <summary>
	/// Gets or sets space detection.
	/// </summary>
	public bool AutoDetectLayout { get => this.autoDetectLayout; set => this.autoDetectLayout = value; }

	/// <summary>
	/// Gets or sets use left boundaries.
	/// </summary>
	public bool PreserveTextFlow { get => this.preserveTextFlow; set => this.preserveTextFlow = value; }

	/// <summary>
	/// Gets or sets use right boundaries.
	/// </summary>
	public bool DetectTables2 { get => this.detectTables; set => this.detectTables = value; }

	/// <summary>
	/// Gets or sets use top boundaries.
	/// </summary>
	public bool UseLineBreaks { get => this.useLineBreaks; set => this.useLineBreaks = value; }

	/// <summary>
	/// Gets or sets use bottom boundaries.
	/// </summary>
	public bool SkipBlankPages { get => this.skipBlankPages; set => this.skipBlankPages = value; }

	/// <summary>
	/// Preserve white space.
	/// </summary>
	private bool allowRotation = true;

	/// <summary>
	/// Gets or sets preserve white space.
	/// </summary>
	public bool AllowRotation { get => this.allowRotation; set => this.allowRotation = value; }

	/// <summary>
	/// Should separate columns.
	/// </summary>
	private bool mergeHyphenated = true;

	/// <summary>
	/// Gets or sets should separate columns.
	/// </summary>
	public bool MergeHyphenated { get => this.mergeHyphenated; set => this.mergeHyphenated = value; }

	/// <summary>
	/// Detect lines instead of paragraphs.
	/// </summary>
	[Obsolete("DetectLinesInsteadOfParagraphs property is deprecated, use LineGroupingMode property instead.", true)]
	public bool LegacyLineDetection
	{
		get => this.LineGroupingMode == TableRole.Lines;
		set
		{
			if (value)
			{
				this.LineGroupingMode = TableRole.Lines;
			}
			else
			{
				this.LineGroupingMode = TableRole.Paragraphs;
			}
		}
	}

	/// <summary>
	/// Use separator chars.
	/// </summary>
	private bool removeWatermarks;

	/// <summary>
	/// Zoom factor.
	/// </summary>
	private float scaleFactor = 1f;

	/// <summary>
	/// If true, then line and column spaces could be more than one white space.
	/// If false, then delimiters can only be one white space.
	/// </summary>
	private bool normalizeQuotes;

	/// <summary>
	/// Get or set if whole page should be used if there are no termina blocks detected.
	/// </summary>
	private bool correctSkew;

	private bool autoCorrectText;

	/// <summary>
	/// Gets or sets should separate columns.
	/// </summary>
	public bool RemoveWatermarks { get => this.removeWatermarks; set => this.removeWatermarks = value; }

	/// <summary>
	/// Gets or sets zoom factor.
	/// </summary>
	public float ScaleFactor { get => this.scaleFactor; set => this.scaleFactor = value; }

	/// <summary>
	/// Gets or sets if true, then line and column spaces could be more then one white space. 
	/// If false, then delimiters can only be one white space.
	/// </summary>
	public bool NormalizeQuotes { get => this.normalizeQuotes; set => this.normalizeQuotes = value; }

	/// <summary>
	/// Gets or sets if whole page should be used if there are no termina blocks detected.
	/// </summary>
	public bool CorrectSkew { get => this.correctSkew; set => this.correctSkew = value; }

	public bool AutoCorrectText { get => this.autoCorrectText; set => this.autoCorrectText = value; }

	private bool showProgress = true;
	public bool ShowProgress3 { get => this.showProgress; set => this.showProgress = value; }
	private double[] columnBoundaries;
	/// <summary>
	/// Gets horizontal line Y positions.
	/// </summary>
	public double[] ColumnBoundaries { get => this.columnBoundaries; internal set => this.columnBoundaries = value; }

	/// <summary>
	/// Y coordinates to be used to separate columns.
	/// </summary>
	double[] customBounds;

	/// <summary>
	/// Gets of sets Y coordinates to be used to separate columns.
	/// </summary>
	public double[] CustomBounds { get => this.customBounds; set => this.customBounds = value; }

	/// <summary>
	///  LineGrouping mode.
	/// </summary>
	private TableRole lineGroupingMode;

	/// <summary>
	/// Gets or sets LineGrouping mode.
	/// </summary>
	public TableRole LineGroupingMode { get => this.lineGroupingMode; set => this.lineGroupingMode = value; }

	/// <summary>
	/// Drop duplicated characters and zero-width letter as GDI(+) rendering artefacts.
	/// </summary>
	private bool keepLayoutOrder;

	/// <summary>
	/// Gets or sets drop duplicated characters and zero-width letter as GDI(+) rendering artefacts.
	/// </summary>
	public bool KeepLayoutOrder { get => this.keepLayoutOrder; set => this.keepLayoutOrder = value; }

	/// <summary>
	/// Combine rectangles detected by OCRRectangleDetectionMethod.
	/// </summary>
	private bool useDictionary = true;

	/// <summary>
	/// Gets or sets combine rectangles detected by OCRRectangleDetectionMethod.
	/// </summary>
	public bool UseDictionary2 { get => this.useDictionary; set => this.useDictionary = value; }

	/// <summary>
	/// Rectangle detection method.
	/// </summary>
	private ScaleKind zoneSegmentation;

	/// <summary>
	/// Gets or sets rectangle detection method.
	/// </summary>
	public ScaleKind ZoneSegmentation { get => this.zoneSegmentation; set => this.zoneSegmentation = value; }

	/// <summary>
	/// OCR Line detection method.
	/// </summary>
	private CharacterClass spacingStrategy;

	/// <summary>
	/// Gets or sets OCR Line detection method.
	/// </summary>
	public CharacterClass SpacingStrategy { get => this.spacingStrategy; set => this.spacingStrategy = value; }

	/// <summary>
	/// Column split mode.
	/// </summary>
	private BoundaryKind punctuationHandling = BoundaryKind.Default;

	/// <summary>
	/// Gets or sets column split mode.
	/// </summary>
	public BoundaryKind PunctuationHandling { get => this.punctuationHandling; set => this.punctuationHandling = value; }

	/// <summary>
	/// Path to the folder that contains *.traineddata files to be used for text recognition.
	/// </summary>
	private string workingDirectory;

	/// <summary>
	/// Gets or sets path to the folder that contains *.traineddata files to be used for text recognition.
	/// </summary>
	public string WorkingDirectory
	{
		get => this.workingDirectory;
		set
		{
			this.workingDirectory = value == null ? this.GetDefaultWorkingDirectory() : value.TrimEnd('\\', '/');
		}
	}

	private string GetDefaultWorkingDirectory()
	{
		if (!string.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location))
		{
			var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			return Path.Combine(path, "ocrsdk");
		}
		else
		{
			return "ocrsdk";
		}
	}

	/// <summary>
	/// Used language set.
	/// </summary>
	private string languageCodes = "";

	/// <summary>
	/// Gets or sets used language set.
	/// </summary>
	public string LanguageCodes { get => this.languageCodes; set => this.languageCodes = value; }

	/// <summary>
	/// Resolution used for OCR.
	/// </summary>
	float resolution = 300;

	/// <summary>
	/// Gets or sets resolution used for OCR.
	/// </summary>
	public float Resolution { get => this.resolution; set => this.resolution = value; }

	/// <summary>
	/// Max engine count
	/// </summary>
	private int threadCount = 8;

	/// <summary>
	/// Gets or sets max engine count at a time.
	/// </summary>
	public int ThreadCount { get => this.threadCount; set => this.threadCount = value; }

	/// <summary>
	/// Block type probabilities
	/// </summary>
	readonly TokenList replacements = new TokenList();

	/// <summary>
	/// Gets list of paragraph type probabilities.
	/// </summary>
	public TokenList Replacements => this.replacements;

	/// <summary>
	/// Verify detected text on Line basis
	/// </summary>
	private bool applyCorrections;

	/// <summary>
	/// Gets or sets verify detected text on Line basis
	/// </summary>
	public bool ApplyCorrections { get => this.applyCorrections; set => this.applyCorrections = value; }

	/// <summary>
	/// Use Psm mode with orientation detection.
	/// </summary>
	private bool enableSpellCheck;

	/// <summary>
	/// Gets or sets use Psm mode with orientation detection.
	/// </summary>
	public bool EnableSpellCheck { get => this.enableSpellCheck; set => this.enableSpellCheck = value; }

	/// <summary>
	/// Gets or sets page column width average.
	/// </summary>
	public float SkewAngle { get; private protected set; }

	/// <summary>
	/// OCR Correction list.
	/// </summary>
	private OCRCorrectionList corrections = new OCRCorrectionList();

	/// <summary>
	/// Gets or sets OCR Correction list.
	/// </summary>
	public OCRCorrectionList Corrections
	{
		get => this.corrections;
		set => this.corrections = value;
	}

	/// <summary>
	/// Gets or sets OCR Text encoding
	/// </summary>
	private int codePage = 28591;

	/// <summary>
	/// Gets or sets OCR Text encoding
	/// </summary>
	public int CodePage
	{
		get => codePage;
		set => codePage = value;
	}

	/// <summary>
	/// Page rotation.
	/// </summary>
	CaptionPosition pageRotation;

	/// <summary>
	/// Gets or sets page rotation.
	/// </summary>
	public CaptionPosition PageRotation
	{
		get => this.pageRotation;
		set => this.pageRotation = value;
	}

	/// <summary>
	/// Set OCR to fail if OCR fails to get at least one line in any block.
	/// </summary>
	private bool collapseSpaces;

	/// <summary>
	/// Gets or sets OCR to fail if OCR fails to get at least one line in any block.
	/// </summary>
	public bool CollapseSpaces
	{
		get => this.collapseSpaces;
		set => this.collapseSpaces = value;
	}

	/// <summary>
	/// Should round Y coordinate while detecting tables and ignore cell width.
	/// </summary>
	private bool trimLines;

	/// <summary>
	/// Gets or sets whether should round Y coordinate while detecting tables and ignore cell width.
	/// </summary>
	public bool TrimLines
	{
		get => this.trimLines;
		set => this.trimLines = value;
	}

	/// <summary>
	/// Gets debug information related to latest recognition.
	/// </summary>
	private DocumentOptions qualityInfo;

	/// <summary>
	/// Gets debug information related to latest recognition.
	/// </summary>
	public DocumentOptions QualityInfo
	{
		get => this.qualityInfo;
		internal set => this.qualityInfo = value;
	}

	private readonly List<OcrRule> rules = new List<OcrRule>();

	/// <summary>
	/// Initializes a new instance of the <see cref="PdfOcrProcessor"/> class.
	/// </summary>
	protected PdfOcrProcessor()
		: base()
	{
		this.Initialize();
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="PdfOcrProcessor"/> class.
	/// </summary>
	protected PdfOcrProcessor(string fileName, string password)
		: base(fileName, password)
	{
		this.Initialize();
	}

	private void Initialize()
	{
		this.workingDirectory = this.GetDefaultWorkingDirectory();
	}

	/// <summary>
	/// Closes any opened pages.
	/// </summary>
	public override void Start()
	{
		this.ClearPages();
		base.Start();
	}

	internal override void LoadDocument(System.IO.Stream stream, bool leaveOpen)
	{
		if (this.PageRotation != CaptionPosition.None)
		{
			var ms = new MemoryStream();
			using (var document = new Document())
			{
				document.Load(stream, base.Caption);
				foreach (Page page in document.Pages)
				{
					var currentRotation = page.Rotation == Orientation.Rotated90 ? 90 : page.Rotation == Orientation.Rotated180 ? 180 : page.Rotation == Orientation.Rotated270 ? 270 : 0;
					var rotation = 0;

					switch (this.PageRotation)
					{
						case CaptionPosition.Rotate90:
							rotation = 90;
							break;
						case CaptionPosition.Rotate180:
							rotation = 180;
							break;
						case CaptionPosition.Rotate270:
							rotation = 270;
							break;
					}

					if (currentRotation != 0)
					{
						rotation += currentRotation;
						rotation %= 360;
					}

					page.Rotation = rotation == 270 ? Orientation.Rotated270 : rotation == 180 ? Orientation.Rotated180 : rotation == 90 ? Orientation.Rotated90 : Orientation.Normal;
				}
				document.Save(ms);
			}
			ms.Position = 0;
			stream = ms;
		}
		base.LoadDocument(stream, leaveOpen);
	}

	protected void ClearPages()
	{
		if (this.pages != null)
		{
			pages.DisposeAll();
			this.pages = null;
		}

		this.ColumnBoundaries = null;
		this.CustomBounds = null;
		this.QualityInfo = null;
	}

	/// <summary>
	/// Clears page data for specific page.
	/// </summary>
	/// <param name="pageIndex">Page to clear</param>
	public void SetPageFlag(int pageIndex)
	{
		if (this.currentDocument == null)
		{
			throw new OcrException("No active page.");
		}

		if (this.pages == null)
		{
			throw new OcrException("Forgot to analayze the page first.");
		}

		if (pageIndex < 0 | pageIndex > pages.Count - 1)
		{
			throw new OcrException("Wrong page number.");
		}

		if (pages[pageIndex] == null)
		{
			throw new OcrException("Unknown page.");
		}

		if (this.pages[pageIndex] != null)
		{
			this.pages[pageIndex].Dispose();
		}

		this.pages[pageIndex] = null;
	}

	internal override void ConfigurePage(HtmlPageConverter page)
	{
		page.MinGapWidth = this.MinGapWidth;
		page.MaxGapWidth = this.MaxGapWidth;
		page.MinChunkSize = this.MinChunkSize;
		page.MaxChunkSize = this.MaxChunkSize;
		page.AutoDetectLayout = this.AutoDetectLayout;
		page.LayoutMode = (LineGroupingKind)this.LineGroupingMode;
		page.ZoneSegmentation = (SegmentationKind)this.ZoneSegmentation;
		page.MaxGapRatio = this.ScaleFactor;
		page.AllowRotation = this.AllowRotation;
		page.BreakTextFlow = !this.PreserveTextFlow;
		page.IncludeAllGlyphs = this.DetectTables2;
		page.LineBreakTop = page.LineBreakMiddle = page.LineBreakBottom = this.UseLineBreaks;
		page.SkipBlankPages = this.SkipBlankPages;
		page.MergeHyphenated = this.MergeHyphenated;
		page.IncludeImages = false;
		page.IncludeShapes = false;
		page.IncludeAnnotations = false;
		page.KeepLayoutOrder = this.KeepLayoutOrder;
		page.UseDictionary = this.UseDictionary2;
		page.IgnoreCase = this.NormalizeQuotes;
		page.IgnoreSpacing = this.CorrectSkew;
		page.IgnorePunctuation = this.AutoCorrectText;
		page.ShowProgress = this.ShowProgress3;
		page.CodePage = this.CodePage;
		page.Region = (RegionMode)this.LayoutMode2;
		page.ZoneSegmentation = (SegmentationKind)this.ZoneSegmentation;

		page.Prepare();

		if (this.CollapseSpaces)
		{
			this.rules.Add(new RegexRule(@"(?<=[ ])[ ]+", false, true));
		}

		page.Rules.AddRange(this.rules);
		page.SpacingStrategy = (SpacingKind)this.SpacingStrategy;
		page.WorkingDirectory = this.WorkingDirectory;
		page.LanguageCodes = this.LanguageCodes;
		page.Resolution = this.Resolution;
		page.ThreadCount = this.ThreadCount;
		page.PunctuationHandling = (ColumnSplitKind)this.PunctuationHandling;
		page.ApplyCorrections = this.ApplyCorrections;
		page.EnableSpellCheck = this.EnableSpellCheck;
		page.Filters.Clear();
		page.Filters.AddRange(this.Replacements.GetEntries());

		if (this.Corrections.Count > 0)
		{
			var ocr = new ArrayList();

			foreach (OCRCorrection item in this.Corrections)
			{
				ocr.Add(new ReplacementRule(item.SearchString, item.ReplacementString, item.IsRegex, item.RegexOptions));
			}

			page.Corrections = ocr;
		}

		this.ValidateOcrSettings();
	}

	private void ValidateOcrSettings()
	{
		if (this.SpacingStrategy != CharacterClass.None)
		{
			if (!(this is TextSearch) && !base.Context.HasOcrLicense)
			{
				throw new OcrException("There is no licence for trial version.");
			}

			if (string.IsNullOrEmpty(this.WorkingDirectory) || !Directory.Exists(this.WorkingDirectory))
			{
				throw new OcrException("Specified path not found: " + this.WorkingDirectory);
			}

			if (string.IsNullOrEmpty(this.LanguageCodes))
			{
				throw new OcrException("Language not set");
			}

			var parts = this.LanguageCodes.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);

			for (var i = 0; i < parts.Length; i++)
			{
				var lang = parts[i];

				if (!File.Exists(Path.Combine(this.WorkingDirectory, lang + ".traineddata")))
				{
					throw new OcrException("Language file not found: " + this.WorkingDirectory + "\\" + lang + ".traineddata");
				}
			}
		}
	}

	/// <summary>
	/// Gets whether the specified zero-based page is enabled.
	/// </summary>
	/// <param name="pageIndex">Zero-based page number.</param>
	/// <returns></returns>
	public bool IsPageEnabled(int pageIndex)
	{
		if (this.currentDocument == null)
		{
			throw new OcrException("No active page.");
		}

		if (!IndexValidator.IsValid(this.currentDocument.Pages, pageIndex))
		{
			throw new IndexOutOfRangeException("Specified page does not exists.");
		}

		this.ConfigurePage(this.Pages2[pageIndex]);
		return this.Pages2[pageIndex].IsEnabled;
	}

	/// <summary>
	/// Adds OCR correction.
	/// </summary>
	/// <param name="searchString">Search pattern to be used to locate specific text in the source document.</param>
	/// <param name="replacementString">Replacement text to replace the filtered out string with.</param>
	/// <param name="isRegex">Controls whether regular expressions will be used to search for the required text.</param>
	/// <param name="regexOptions">Controls regular expression matching rules.</param>
	public void AddCorrection(string searchString, string replacementString, bool isRegex, bool regexOptions)
	{
		if (string.IsNullOrEmpty(searchString))
		{
			throw new ArgumentException("Null or empty parameter is not valid", "searchString");
		}

		this.rules.Add(new RegexRule(searchString, replacementString, isRegex, regexOptions));
	}

	/// <summary>
	/// Adds OCR correction.
	/// </summary>
	/// <param name="searchString">Search pattern to be used to locate specific text in the source document.</param>
	/// <param name="contourSize">Contour Size.</param>
	/// <param name="isBold">The bold properties of font to be removed.</param>
	public void AddCorrection(string searchString, int contourSize, bool isBold)
	{
		this.rules.Add(new ColorRule(contourSize, System.Drawing.Color.Empty, searchString, isBold ? RuleAction.Bold : RuleAction.Regular));
	}

	/// <summary>
	/// Adds OCR correction.
	/// </summary>
	/// <param name="searchString">Search pattern to be used to locate specific text in the source document.</param>
	/// <param name="contourSize">Contour Size.</param>
	/// <param name="r">Red</param>
	/// <param name="g">Green</param>
	/// <param name="b">Blue</param>
	/// <param name="isBold">The bold properties of font to be removed.</param>
	public void AddCorrection(string searchString, int contourSize, int r, int g, int b, bool isBold)
	{
		this.rules.Add(new ColorRule(contourSize, System.Drawing.Color.FromArgb(r, g, b), searchString, isBold ? RuleAction.Bold : RuleAction.Regular));
	}

	/// <summary>
	/// Adds OCR correction.
	/// </summary>
	/// <param name="searchString">Search pattern to be used to locate specific text in the source document.</param>
	/// <param name="contourSize">Contour Size.</param>
	/// <param name="color">Replace the text with the specified color.</param>
	/// <param name="isBold">The bold properties of font to be removed.</param>
	[ComVisible(false)]
	public void AddCorrection(string searchString, int contourSize, System.Drawing.Color color, bool isBold)
	{
		this.rules.Add(new ColorRule(contourSize, color, searchString, isBold ? RuleAction.Bold : RuleAction.Regular));
	}

	/// <summary>
	/// Adds OCR correction.
	/// </summary>
	/// <param name="searchString">Search pattern to be used to locate specific text in the source document.</param>
	/// <param name="ignoreCase">Controls case-insensitive matching.</param>
	/// <param name="isRegex">Controls whether regular expressions will be used to search for the required text.</param>
	public void AddCorrection(string searchString, bool ignoreCase, bool isRegex)
	{
		if (string.IsNullOrEmpty(searchString))
		{
			throw new ArgumentException("Null or empty parameter is not valid", "searchString");
		}

		this.rules.Add(new RegexRule(searchString, ignoreCase, isRegex));
	}

	/// <summary>
	/// Removes all defined OCR corrections.
	/// </summary>
	public void Reset2()
	{
		this.rules.Clear();
	}

	public void Apply(object[] values)
	{
		var list = new List<double>();
		for (var i = 0; i < values.Length; i++)
		{
			list.Add(Convert.ToDouble(values[i]));
		}
		this.CustomBounds = list.ToArray();
	}

	protected void ClassifyText(string text)
	{
		this.QualityInfo = new DocumentOptions();
		this.QualityInfo.Layout = text.Length < 1000 ? SearchScope.Small : SearchScope.Large;

		try
		{
			var rate = TextStatistics.GetWordRate(text);
			this.QualityInfo.IsEnabled = rate < 0.5;
			this.QualityInfo.IsVisible = rate >= TextStatistics.MinWordRate;
		}
		catch (Exception)
		{
			this.QualityInfo.Layout = SearchScope.Small;
		}
	}

	public Bitmap GetPageImage(int pageIndex)
	{
		var page = (PageItem)this.Pages2[pageIndex];

		this.ConfigurePage(page);
		this.ApplyPageLayout(page, this.contentBounds);
		var options = new PageRenderer.RenderOptions
		{
			Page = page,
			Document = this.currentDocument,
			Resolution = this.Resolution,
			SpacingStrategy = page.SpacingStrategy,
			ClipLeft = page.ClipLeft,
			ClipTop = page.ClipTop,
			ClipRight = page.ClipRight,
			ClipBottom = page.ClipBottom
		};
		options.Filters.AddRange(this.Replacements.GetEntries());

		double scale;
		var bmp = PageRenderer.Render(options, out scale);

		using (var g = Graphics.FromImage(bmp))
		{
			var watermark = @"Scout Works";
			var sf = new StringFormat
			{
				Alignment = StringAlignment.Center,
				LineAlignment = StringAlignment.Center
			};

			using (var ff = new Font("Arial Black", 0.25f * this.Resolution, FontStyle.Bold, GraphicsUnit.Point))
			{
				using (var color = new SolidBrush(Color.FromArgb(64, Color.Red)))
				{
					var p = new PointF(bmp.Width / 2f, bmp.Height / 2f);
					g.TranslateTransform(p.X, p.Y);
					g.RotateTransform(-45);
					g.DrawString(watermark, ff, color, 0, 0, sf);
					g.ResetTransform();
				}
			}
		}
		return bmp;
	}

	/// <summary>
	/// Renders specific page to bitmap and saves it to the specific location.
	/// </summary>
	/// <param name="pageNumber">Zero-based page number</param>
	/// <param name="filePath">File to save image to</param>
	public void SetPageText(int pageNumber, string filePath)
	{
		using (var bitmap = this.GetPageImage(pageNumber))
		{
			bitmap.Save(filePath, ImageFormat.Png);
		}
	}
}
