/*
 * Holds the settings, page geometry and cached collections of a text layout built over one page of
 * a parsed PDF document, or over an image source, together with a filter pipeline for text runs.
 * The PDF-page constructor reassigns the field defaults, then reads /BBox, walks /Parent links to
 * find an inherited /MediaBox, puts each origin/extent pair in low-to-high order, reads /Rotate
 * and recomputes the scales. ApplyFilters runs the actions in Pages in list order against one run,
 * rewriting its text and per-character widths, and rejects runs through deny and allow conditions.
 * The scale properties keep HorizontalScale, ScaleY and FontScale in step with the optional
 * WidthRatio and HeightRatio. AutoWrap switches UpdateCropBox between narrowing the clip rectangle
 * to a crop box and widening the page extent from the media box.
 */
using System;

internal partial class TextLayout : System.IDisposable
{
	internal const Toggle22 DefaultFlowMode = (Toggle22)0;
	internal const Precision DefaultSpacingMode = (Precision)0;
	internal const Severity DefaultLayoutMode = (Severity)0;
	internal const Quality DefaultTextAlignment = (Quality)2;
	internal const int Latin1CodePage = 28591;
	internal const bool IgnoreHeaders = false;
	internal const bool IgnoreFooters = false;
	internal const bool KeepLineBreaks = false;
	internal const bool JoinHyphenatedWords = true;
	internal const bool TrimWhitespace = true;
	internal const bool PreserveCase = false;
	internal const int MinWordLength = 8;
	public const float DefaultScale = 1f;
	internal const int MaxLineCount = 50;
	internal const MergeKind DefaultOutputMode = (MergeKind)0;
	internal const double ScaleFactor = 0.5;
	internal const string QuoteCharacters = ".\"'“”";
	internal const char SentenceTerminator = '.';
	/// <summary>
	/// Actions that ApplyFilters applies in list order; while this list is empty, every run passes
	/// unchanged.
	/// </summary>
	public System.Collections.Generic.List<PageReference> Pages = new System.Collections.Generic.List<PageReference>();
	private bool includeStamps = false;
	public TextLayout.ProgressHandler ProgressCallback = null;
	private double currentPosition = 0;
	private bool Mirrored = false;
	public FieldType2 Alignment = (FieldType2)0;
	public string FontName = "./ocrdata";
	public string FontFamily = "eng";
	public float FontSize = 300f;
	public ClipMode Clipping = (ClipMode)0;
	public bool IsHidden = false;
	public int RetryCount = 0;
	public System.Collections.ArrayList ExtraOptions = null;
	public float Confidence = 0f;
	public string OutputFile = null;
	public string InputFile = null;
	public bool ClearCache = true;
	public bool UseThreads = false;
	public bool KeepTempFiles = false;
	public string TempDirectory = null;
	private FieldType2 savedFieldKind = (FieldType2)0;
	private string savedFontName = "";
	private string savedFontFamily = "";
	private float savedFontSize = 0f;
	public bool savedIsHidden = false;
	private double savedMinX = 0;
	private double savedMinY = 0;
	private double savedMaxX = 0;
	private double savedMaxY = 0;
	public bool Wrapping = true;
	private System.Collections.Generic.List<TextRun2> TextBlocks = null;
	protected int Depth = -1;
	protected bool HasDepth = false;
	internal int maxLength = 8;
	internal System.Collections.Generic.List<Section> Sections = new System.Collections.Generic.List<Section>();
	public double OffsetX2 = 20;
	public double OffsetY2 = 30;
	public int MergeDistance = 49;
	public double ZoomPercent = 1;
	public int Angle = 50;
	/// <summary>
	/// These readonly strings are assigned again in the constructor, which C# allows because writes
	/// to readonly fields are permitted inside constructors.
	/// </summary>
	internal readonly string StartPattern = "'''\"!?.:;)]}>-_/\\";
	internal readonly string EndPattern = "'''\"([{<-_$";
	internal Toggle22 HitTest = (Toggle22)0;
	internal bool IsExtracting = false;
	public bool UseSpaces = true;
	public bool UseTabs = true;
	public bool KeepNewlines = true;
	protected bool AllowBold = true;
	protected bool AllowItalic = true;
	protected bool AllowUnderline = true;
	protected bool AllowStrike = true;
	protected bool AllowSubscript = true;
	protected bool AllowSuperscript = true;
	protected bool AllowLinks = true;
	protected bool AllowImages = true;
	protected bool AllowTables = true;
	protected bool AllowLists = true;
	protected bool AllowHeadings = true;
	protected bool AllowCode = true;
	protected bool AllowQuotes = true;
	protected bool AllowFootnotes = true;
	protected bool AllowMath = true;
	protected bool AllowCharts = true;
	protected bool AllowForms = true;
	protected bool AllowMarks = true;
	public bool ByColumns = true;
	public bool ShowAnnotations = true;
	public bool PrintAnnotations = true;
	public bool ClipToPage = true;
	public bool CollapseWhitespace = false;
	private Switch clipRegion = (Switch)0;
	private Switch cropRegion = (Switch)0;
	private Switch trimRegion = (Switch)0;
	protected internal Token2 appearanceState = (Token2)0;
	public bool FixedColumnCount = true;
	public bool MatchUnderline = false;
	public bool MatchStrikeout = false;
	public bool MergeLines = true;
	internal bool PreserveIndent = true;
	internal int IndentUnit = 3;
	public bool ForceMerge = true;
	private bool isValid = true;
	public bool CheckOverlaps = false;
	public bool ExcludeFlagged = false;
	public bool SuppressEmptyLines = true;
	public bool SkipLayout = true;
	public bool UseCssMarkup = true;
	public bool EmitMarkup = false;
	public bool TrimLines = true;
	protected bool IsRotated = true;
	public bool IncludeAllRuns = true;
	protected internal double ClipLeft = 0f;
	protected internal double ClipBottom = 0f;
	/// <summary>
	/// The right and top clip edges start at double.MaxValue and the left and bottom at 0, so the
	/// Math.Min and Math.Max calls in UpdateCropBox adopt crop-box values that lie inside the page.
	/// </summary>
	protected internal double ClipRight = double.MaxValue;
	protected internal double ClipTop = double.MaxValue;
	public double OriginX = 0;
	public double OriginY = 0;
	public double ExtentX = 0;
	public double ExtentY = 0;
	private bool isFlipped = false;
	protected double BBoxLeft = 0;
	protected double BBoxBottom = 0;
	protected double BBoxRight = 0;
	protected double BBoxTop = 0;
	public double CharSpacing = 1;
	public Precision Mode = (Precision)0;
	internal bool IncludeHidden = false;
	internal bool MatchAscent = false;
	internal bool MatchDescent = false;
	internal bool MatchBaseline = false;
	internal bool MatchWidth = false;
	internal bool IsVisible = true;
	internal bool AlwaysMatch = true;
	internal Severity LineWrapping = (Severity)0;
	internal MergeKind MergeMode = (MergeKind)0;
	internal string WordSeparator = "\n";
	protected double HeightFactor = 0.52f;
	protected double WidthFactor = 0.31f;
	protected bool HasMatrix = false;
	/// <summary>
	/// Rotation angle read by UpdateCropBox; only the values 90 and 270 remap the crop-box margins
	/// there.
	/// </summary>
	private double pendingOffset = 0f;
	protected string SourcePath = "?";
	protected int PageNumber;
	protected PdfDocument3 Source;
	protected PdfDictionary2 acroForm;
	protected PdfDictionary2[] fieldDictionaries;
	public System.Collections.Generic.List<TextRun2> Result = null;
	internal int Identity = 0;
	protected bool HasErrors = false;
	public bool EnableJustify = true;
	public bool EnableClipping = true;
	public System.Drawing.Color BackgroundColor = System.Drawing.Color.White;
	protected System.Collections.Generic.List<int> WordStarts = new System.Collections.Generic.List<int>();
	protected System.Collections.Generic.List<int> WordEnds = new System.Collections.Generic.List<int>();
	protected PdfValueParser.ImageType ImageFormat = PdfValueParser.ImageType.png;
	protected double PageWidth = 1024f;
	public bool AutoSize = true;
	/// <summary>
	/// A value of -1 means no explicit ratio is set; the ScaleAverage setter rescales a ratio only
	/// when it differs from -1.
	/// </summary>
	public double WidthRatio = - 1;
	public double HeightRatio = - 1;
	protected double ScaleBase = 0;
	public double HorizontalScale = 1;
	public double ScaleY = 1;
	protected double FontScale = 1;
	/// <summary>
	/// Backing value of AutoWrap. UpdateCropBox runs only when AutoWrap changes, so this initial
	/// true does not apply a crop box by itself.
	/// </summary>
	private bool isMirrored = true;
	private double[] Margins = null;
	public System.Collections.Hashtable FontCache = new System.Collections.Hashtable();
	public bool StripSubsetPrefix = false;
	public bool KeepShortWords = false;
	internal bool InvertColors = false;
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private double rawWidth = double.NaN;
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private double rawHeight = double.NaN;
	private double cachedWidth = 0;
	private double cachedHeight = 0;
	protected System.Collections.Generic.List<TextRun2> Annotations = null;
	protected System.Collections.Generic.List<TextRun2> InputRuns = null;
	private System.Collections.Generic.List<TextRun2> Words = null;
	private System.Collections.Generic.List<TextRun2> Images = null;
	protected System.Collections.Generic.List<TextRun2> CacheExtra = null;
	private bool lastReadOnly = true;
	private bool lastNoView = true;
	private bool lastPrint = true;
	internal int CodePage = 28591;
	private bool cachedFirst = true;
	private bool cachedSecond = true;
	private bool cachedThird = false;
	private bool cachedFourth = false;
	protected System.Collections.Generic.List<RenderingCellInfo> Glyphs = null;
	private System.Collections.Generic.List<System.Collections.Generic.List<Bounds>> segmentGroups = null;
	private System.Text.RegularExpressions.Regex SafeCharPattern = new System.Text.RegularExpressions.Regex("[0-9A-Za-z-_.!~*'()]");
	public int MinColumns = 3;
	public int MaxColumns = 3;
	internal int CurrentColumn = 0;
	internal int CurrentRow = 0;
	internal bool IsInitialized = false;
	protected int ActiveIndex = - 1;
	public System.Collections.Generic.List<double> ColumnBounds = new System.Collections.Generic.List<double>();
	public System.Collections.Generic.List<double> ColumnBoundaries = new System.Collections.Generic.List<double>();
	private System.Collections.Generic.List<TextLayout.LineRuns> Grid = null;
	internal System.Collections.Generic.List<Bounds> Blocks = null;
	internal System.Collections.Generic.List<Bounds> Segments = null;
	internal System.Collections.Generic.List<Bounds> Figures = null;
	internal System.Collections.Generic.List<Bounds> Stamps = null;
	internal System.Collections.Generic.List<Bounds> ClippedLines = null;
	internal System.Collections.Generic.List<Bounds> SortedLines = null;
	private Bounds currentBounds = new Bounds();
	private int SearchPos = - 1;
	private string SearchText = string.Empty;
	public bool CaseSensitive = false;
	public System.Text.RegularExpressions.RegexOptions RegexFlags = System.Text.RegularExpressions.RegexOptions.None;
	public Step WholeWordMode = (Step)1;
	private bool UseRegex = false;
	internal bool UseCustomSearch = false;
	internal int CustomSearchArg = 1;
	private System.Text.RegularExpressions.Regex SearchRegex = null;
	internal string FontFamilyName = ".\"'“”";
	private System.Text.StringBuilder TextBuffer = null;
	private System.Collections.Generic.List<LineSegment2> Segments2 = null;
	private System.Text.StringBuilder MatchBuffer = null;
	internal bool NeedsRebuild = false;
	private string SourceText = null;
	protected TextLayout()
	{
	}
	/// <summary>
	/// The chained constructor runs first and sets PageNumber to -1 for PDF sources, so this
	/// assignment afterwards restores the real page number.
	/// </summary>
	protected TextLayout(int pageNumber, PdfDocument3 document) : this(document.GetDictionary(pageNumber), document)
	{
		PageNumber = pageNumber;
	}
	protected TextLayout(PdfDictionary2 page, PdfDocument3 document)
	{
		// These assignments repeat the field initializers one for one; the parameterless
		// constructor depends on the initializers alone.
		Pages = new System.Collections.Generic.List<PageReference>();
		includeStamps = false;
		ProgressCallback = null;
		currentPosition = 0;
		Mirrored = false;
		Alignment = (FieldType2)0;
		FontName = "./ocrdata";
		FontFamily = "eng";
		FontSize = 300f;
		Clipping = (ClipMode)0;
		IsHidden = false;
		RetryCount = 0;
		ExtraOptions = null;
		Confidence = 0f;
		OutputFile = null;
		InputFile = null;
		ClearCache = true;
		UseThreads = false;
		KeepTempFiles = false;
		TempDirectory = null;
		savedFieldKind = (FieldType2)0;
		savedFontName = "";
		savedFontFamily = "";
		savedFontSize = 0f;
		savedIsHidden = false;
		savedMinX = 0d;
		savedMinY = 0d;
		savedMaxX = 0d;
		savedMaxY = 0d;
		Wrapping = true;
		TextBlocks = null;
		Depth = - 1;
		HasDepth = false;
		maxLength = 8;
		Sections = new System.Collections.Generic.List<Section>();
		OffsetX2 = 20;
		OffsetY2 = 30;
		MergeDistance = 49;
		ZoomPercent = 1;
		Angle = 50;
		StartPattern = "'''\"!?.:;)]}>-_/\\";
		EndPattern = "'''\"([{<-_$";
		HitTest = (Toggle22)0;
		IsExtracting = false;
		UseSpaces = true;
		UseTabs = true;
		KeepNewlines = true;
		AllowBold = true;
		AllowItalic = true;
		AllowUnderline = true;
		AllowStrike = true;
		AllowSubscript = true;
		AllowSuperscript = true;
		AllowLinks = true;
		AllowImages = true;
		AllowTables = true;
		AllowLists = true;
		AllowHeadings = true;
		AllowCode = true;
		AllowQuotes = true;
		AllowFootnotes = true;
		AllowMath = true;
		AllowCharts = true;
		AllowForms = true;
		AllowMarks = true;
		ByColumns = true;
		ShowAnnotations = true;
		PrintAnnotations = true;
		ClipToPage = true;
		CollapseWhitespace = false;
		clipRegion = (Switch)0;
		cropRegion = (Switch)0;
		trimRegion = (Switch)0;
		appearanceState = (Token2)0;
		FixedColumnCount = true;
		MatchUnderline = false;
		MatchStrikeout = false;
		MergeLines = true;
		PreserveIndent = true;
		IndentUnit = 3;
		ForceMerge = true;
		isValid = true;
		CheckOverlaps = false;
		ExcludeFlagged = false;
		SuppressEmptyLines = true;
		SkipLayout = true;
		UseCssMarkup = true;
		EmitMarkup = false;
		TrimLines = true;
		IsRotated = true;
		IncludeAllRuns = true;
		ClipLeft = 0f;
		ClipBottom = 0f;
		ClipRight = double.MaxValue;
		ClipTop = double.MaxValue;
		OriginX = 0f;
		OriginY = 0f;
		ExtentX = 0f;
		ExtentY = 0f;
		isFlipped = false;
		BBoxLeft = 0f;
		BBoxBottom = 0f;
		BBoxRight = 0f;
		BBoxTop = 0f;
		CharSpacing = 1f;
		Mode = (Precision)0;
		IncludeHidden = false;
		MatchAscent = false;
		MatchDescent = false;
		MatchBaseline = false;
		MatchWidth = false;
		IsVisible = true;
		AlwaysMatch = true;
		LineWrapping = (Severity)0;
		MergeMode = (MergeKind)0;
		WordSeparator = "\n";
		HeightFactor = 0.52f;
		WidthFactor = 0.31f;
		HasMatrix = false;
		pendingOffset = 0f;
		SourcePath = "?";
		Result = null;
		Identity = 0;
		HasErrors = false;
		EnableJustify = true;
		EnableClipping = true;
		BackgroundColor = System.Drawing.Color.White;
		WordStarts = new System.Collections.Generic.List<int>();
		WordEnds = new System.Collections.Generic.List<int>();
		ImageFormat = PdfValueParser.ImageType.png;
		PageWidth = 1024f;
		AutoSize = true;
		WidthRatio = - 1;
		HeightRatio = - 1;
		ScaleBase = 0;
		HorizontalScale = 1;
		ScaleY = 1;
		FontScale = 1;
		isMirrored = true;
		Margins = null;
		FontCache = new System.Collections.Hashtable();
		StripSubsetPrefix = false;
		KeepShortWords = false;
		InvertColors = false;
		rawWidth = double.NaN;
		rawHeight = double.NaN;
		cachedWidth = 0;
		cachedHeight = 0;
		Annotations = null;
		InputRuns = null;
		Words = null;
		Images = null;
		CacheExtra = null;
		lastReadOnly = true;
		lastNoView = true;
		lastPrint = true;
		CodePage = 28591;
		cachedFirst = true;
		cachedSecond = true;
		cachedThird = false;
		cachedFourth = false;
		Glyphs = null;
		segmentGroups = null;
		SafeCharPattern = new System.Text.RegularExpressions.Regex("[0-9A-Za-z-_.!~*'()]");
		MinColumns = 3;
		MaxColumns = 3;
		CurrentColumn = 0;
		CurrentRow = 0;
		IsInitialized = false;
		ActiveIndex = - 1;
		ColumnBounds = new System.Collections.Generic.List<double>();
		ColumnBoundaries = new System.Collections.Generic.List<double>();
		Grid = null;
		Blocks = null;
		Segments = null;
		Figures = null;
		Stamps = null;
		ClippedLines = null;
		SortedLines = null;
		currentBounds = new Bounds();
		SearchPos = - 1;
		SearchText = string.Empty;
		CaseSensitive = false;
		RegexFlags = System.Text.RegularExpressions.RegexOptions.None;
		WholeWordMode = (Step)1;
		UseRegex = false;
		UseCustomSearch = false;
		CustomSearchArg = 1;
		SearchRegex = null;
		FontFamilyName = ".\"'“”";
		TextBuffer = null;
		Segments2 = null;
		MatchBuffer = null;
		NeedsRebuild = false;
		SourceText = null;
		Source = document;
		// For an image source, the pixel size is converted to points at 72 points per inch; for
		// example, 1700 pixels at 200 dpi gives 8.5 inches, or 612 points.
		if (document.SourceKind == Toggle2.Image)
		{
			float dpiX; float dpiY;
			var po = document.GetImageSize(out dpiX, out dpiY);
			ExtentX = (po.Width / dpiX) * 72;
			ExtentY = (po.Height / dpiY) * 72;
			pendingOffset = 0;
		}
		else
		{
			// The int-taking constructor overwrites this -1 once this body returns.
			PageNumber = - 1;
			// acroForm keeps the page dictionary passed in, because the local page variable is
			// reassigned while the /MediaBox walk below moves up through parents. The later
			// /Rotate, /CropBox and /Parent lookups read this original page.
			acroForm = page;
			fieldDictionaries = ParseAnnotationArray(document, Dictionary);
			// /BBox arrives as bracketed text. The outer brackets are dropped, and repeated double
			// spaces are collapsed so that Split(' ') gives one token per number. With fewer than
			// four tokens, the BBox fields stay 0.
			if ((object)page["/BBox"] != null)
			{
				var box = page["/BBox"];
				box = box.Substring(1, box.Length - 2).Trim();
				{
					while ((box.IndexOf("  ") > - 1)) box = PdfValueParser.CollapseSpaces(box);
				}
				string[] num = box.Split(' ');
				if (num.Length >= 4)
				{
					BBoxLeft = PdfValueParser.ParseNumber(num[0]);
					BBoxBottom = PdfValueParser.ParseNumber(num[1]);
					BBoxRight = PdfValueParser.ParseNumber(num[2]);
					BBoxTop = PdfValueParser.ParseNumber(num[3]);
				}
			}
			// /MediaBox can be inherited, so the loop follows /Parent references upward. It takes
			// the object number from the first token of a reference such as "3 0 R".
			// visitedParents stops the walk on a cycle, and a page without a parent leaves the
			// value null.
			string value = page["/MediaBox"];
			var visitedParents = new System.Collections.Generic.HashSet<int>();
			while ((object)value == null)
			{
				if ((object)page["/Parent"] == null)
				{
					break;
				}
				int id = PdfValueParser.ParseInt((page["/Parent"].Split(new char[] {' ', '\n'}))[0]);
				if (!visitedParents.Add(id))
				{
					break;
				}
				PdfDictionary2 parent = document.GetDictionary(id);
				value = parent["/MediaBox"];
				page = parent;
			}
			// Resolves an indirect reference to the array text before it is parsed.
			value = document.ResolveValue(value);
			float[] num2 = null;
			if (!string.IsNullOrEmpty(value))
			{
				num2 = PdfValueParser.ParseFloatArray(value);
			}
			// A box that is missing or has fewer than four numbers falls back to a fixed 595 by
			// 842 extent at origin 0,0.
			if (num2 != null && num2.Length >= 4)
			{
				OriginX = num2[0];
				OriginY = num2[1];
				ExtentX = num2[2];
				ExtentY = num2[3];
			}
			else
			{
				OriginX = 0;
				OriginY = 0;
				ExtentX = 595;
				ExtentY = 842;
			}
			// Puts each pair in order so that origin ≤ extent; for example, [0 792 612 0] becomes
			// OriginY 0 and ExtentY 792. Only a vertical swap sets isFlipped.
			if (OriginY > ExtentY)
			{
				double temp = OriginY;
				OriginY = ExtentY;
				ExtentY = temp;
				isFlipped = true;
			}
			if (OriginX > ExtentX)
			{
				double temp = OriginX;
				OriginX = ExtentX;
				ExtentX = temp;
			}
			// /Rotate may be a reference to a stream whose decoded data holds the number;
			// otherwise the entry holds the number directly. The value is rounded to an integer,
			// so "90.4" gives 90. Assigning IsRotatedPage recomputes the scales through its
			// setter.
			if ((object)acroForm["/Rotate"] != null)
			{
				string rorateValue = null;
				int num3 = - 1;
				if (PdfValueParser.TryParseReference(acroForm["/Rotate"], out num3))
				{
					PdfDictionary3 stream = document.GetStreamObject(num3);
					rorateValue = PdfValueParser.DecodeString(stream.Data).Trim();
				}
				else
				{
					rorateValue = acroForm["/Rotate"];
				}
				if ((object)rorateValue != null)
				{
					Rotation = (int) Math.Round(PdfValueParser.ParseNumber(rorateValue), 0);
					IsRotatedPage = (Rotation != 0);
				}
			}
			else {
				// A page without its own /Rotate takes the document-wide rotation, but only when
				// the document reports having one.
				if (document.HasRotation) {
					Rotation = document.Rotation;
					IsRotatedPage = (Rotation != 0);
				}
			}
		}
		var so = PdfValueParser.ToRadians(Rotation);
		// The ScaleAverage setter assigns the ratio PageWidth / BoundWidth to all three scale
		// factors.
		ScaleAverage = PageWidth / BoundWidth;
		UpdateCorners();
	}
	public void AddAction(PageReference action)
	{
		Pages.Add(action);
	}
	public void ClearActions()
	{
		Pages.Clear();
	}
	/// <summary>
	/// Returns false to drop the run. A replace action edits run.Text and run.CharWidths in place,
	/// so each later action sees the edited text. A deny match, or replacements that leave empty
	/// text, returns at once and skips the remaining actions.
	/// </summary>
	public bool ApplyFilters(TextRun2 run)
	{
		if (Pages.Count == 0) return true;
		// allowRules counts the allow conditions and anyAllowed records whether any one of them
		// matched. A run is rejected at the end only when at least one allow rule exists and none
		// matched.
		int allowRules = 0;
		bool anyAllowed = false;
		RegexAction action;
		foreach (PageReference item in Pages) {
			if (item.Type == ActionKind.ReplaceRegex) {
				action = (RegexAction)item;
				System.Text.StringBuilder builder = null;
				System.Collections.Generic.List<double> widths = null;
				if (action.IsRegex) {
					// The regex is compiled on first use and cached on the action. The
					// case-insensitive form also adds Singleline, which the case-sensitive form
					// does not.
					if ((object)action.CompiledRegex == null) action.CompiledRegex = new System.Text.RegularExpressions.Regex(action.Pattern, (action.CaseSensitive) ? (System.Text.RegularExpressions.RegexOptions.None) : (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline));
					var matches = action.CompiledRegex.Matches(run.Text);
					if (matches.Count > 0) {
						builder = new System.Text.StringBuilder(run.Text);
						widths = (run.CharWidths != null) ? new System.Collections.Generic.List<double>(run.CharWidths) : null;
						// Matches are applied from last to first, so edits that change the length
						// never shift the indices of matches still to be processed.
						int i = matches.Count - 1;
						while ((i >= 0)) {
							var match = matches[i];
							if (match.Success) {
								// An empty or null replacement deletes the matched characters
								// together with their widths.
								if (string.IsNullOrEmpty(action.Replacement)) {
									builder.Remove(match.Index, match.Length);
									if (widths != null) widths.RemoveRange(match.Index, match.Length);
								} else {
									builder.Replace(match.Value, action.Replacement, match.Index, match.Length);
									if (widths != null) {
										// The width list is kept the same length as the text. A
										// longer replacement is padded with copies of the width of
										// the last matched character; for example, "ab" at index 3
										// replaced by "xyz" inserts one copy of widths[4] at index
										// 5. A shorter replacement drops the surplus widths after
										// the replacement.
										if (match.Value.Length < action.Replacement.Length) {
											double[] fill = new double[action.Replacement.Length - match.Value.Length];
											PdfValueParser.Fill(fill, widths[match.Index + match.Value.Length - 1]);
											widths.InsertRange(match.Index + match.Value.Length, fill);
										} else {
											if (match.Value.Length > action.Replacement.Length) {
												widths.RemoveRange(match.Index + action.Replacement.Length, match.Value.Length - action.Replacement.Length);
											}
										}
									}
								}
							}
							i--;
						}
					}
				} else {
					// A plain-text search finds non-overlapping hits, since each hit moves the
					// start past the whole pattern; searching "aaa" for "aa" finds only index 0.
					int pos = 0;
					var positions = new System.Collections.Generic.List<int>();
					while (((pos = run.Text.IndexOf(action.Pattern, pos, (action.CaseSensitive) ? (System.StringComparison.InvariantCulture) : (System.StringComparison.InvariantCultureIgnoreCase))) != - 1)) {
						positions.Add(pos);
						pos += action.Pattern.Length;
					}
					if (positions.Count > 0) {
						builder = new System.Text.StringBuilder(run.Text);
						widths = (run.CharWidths != null) ? new System.Collections.Generic.List<double>(run.CharWidths) : null;
						// The hits are again processed from last to first, with the same width
						// padding and trimming as the regex branch.
						int j = positions.Count - 1;
						while ((j >= 0)) {
							if (string.IsNullOrEmpty(action.Replacement)) {
								builder.Remove(positions[j], action.Pattern.Length);
								if (widths != null) widths.RemoveRange(positions[j], action.Pattern.Length);
							} else {
								builder.Replace(run.Text.Substring(positions[j], action.Pattern.Length), action.Replacement, positions[j], action.Pattern.Length);
								if (widths != null) {
									if (action.Pattern.Length < action.Replacement.Length) {
										double[] fill = new double[action.Replacement.Length - action.Pattern.Length];
										PdfValueParser.Fill(fill, widths[positions[j] + action.Pattern.Length - 1]);
										widths.InsertRange(positions[j] + action.Pattern.Length, fill);
									} else {
										if (action.Pattern.Length > action.Replacement.Length) {
											widths.RemoveRange(positions[j] + action.Replacement.Length, action.Pattern.Length - action.Replacement.Length);
										}
									}
								}
							}
							j--;
						}
					}
				}
				// The builder is null when nothing matched, so the run stays untouched. When every
				// character was removed, the run is rejected.
				if (builder != null) {
					if (builder.Length == 0) return false;
					run.Text = builder.ToString();
					if (widths != null) run.CharWidths = widths;
				}
			} else {
				if (item.Type == ActionKind.Pagefilter) {
					ConditionalAction condition = (ConditionalAction)item;
					if (condition.Kind == ConditionKind.Deny) {
						// A deny condition with no criteria set never denies. Otherwise each
						// criterion that is set must match: the rounded font size, the fill colour
						// and the font family. The size test is first, so assigning its result
						// directly gives the same outcome as combining it with the others.
						bool denied = condition.FontSize > - 1 || !condition.Color.IsEmpty || !string.IsNullOrEmpty(condition.FontFamily);
						if (condition.FontSize > - 1) denied = GetRoundedFontSize(run) == condition.FontSize;
						if (!condition.Color.IsEmpty) denied = denied && run.GetFillColor() == condition.Color;
						if (!string.IsNullOrEmpty(condition.FontFamily)) denied = denied && GetFontFamily(run.Font) == condition.FontFamily;
						if (denied) return false;
					} else {
						allowRules++;
						// Allow conditions are matched the same way; one with no criteria still
						// counts in allowRules but can never match.
						bool matched = condition.FontSize > - 1 || !condition.Color.IsEmpty || !string.IsNullOrEmpty(condition.FontFamily);
						if (condition.FontSize > - 1) matched = GetRoundedFontSize(run) == condition.FontSize;
						if (!condition.Color.IsEmpty) matched = matched && run.GetFillColor() == condition.Color;
						if (!string.IsNullOrEmpty(condition.FontFamily)) matched = matched && GetFontFamily(run.Font) == condition.FontFamily;
						anyAllowed |= matched;
					}
				}
			}
		}
		if (allowRules > 0 && !anyAllowed) return false;
		return true;
	}
	public bool IsSearchable
	{
		get
		{
			return Mirrored;
		}
		set
		{
			Mirrored = value;
		}
	}
	/// <summary>
	/// Clears the result, glyph, run and grouping collections and sets them to null. After this
	/// call ColumnBounds is null instead of the empty list it starts as.
	/// </summary>
	public virtual void Dispose()
	{
		if (Result != null) Result.Clear();
		if (Glyphs != null) Glyphs.Clear();
		if (InputRuns != null) InputRuns.Clear();
		if (CacheExtra != null) CacheExtra.Clear();
		if (Annotations != null) Annotations.Clear();
		if (segmentGroups != null) segmentGroups.Clear();
		if (ColumnBounds != null) ColumnBounds.Clear();
		Result = null;
		Glyphs = null;
		InputRuns = null;
		CacheExtra = null;
		Annotations = null;
		segmentGroups = null;
		if (Grid != null)
		{
			Grid.Clear();
			Grid = null;
		}
		if (ColumnBounds != null)
		{
			ColumnBounds.Clear();
			ColumnBounds = null;
		}
		if (TextBlocks != null)
		{
			TextBlocks.Clear();
			TextBlocks = null;
		}
	}
	public Switch ClipRegion
	{
		get
		{
			return clipRegion;
		}
		set
		{
			clipRegion = value;
		}
	}
	public Switch CropRegion
	{
		get
		{
			return cropRegion;
		}
		set
		{
			cropRegion = value;
		}
	}
	public Switch TrimRegion
	{
		get
		{
			return trimRegion;
		}
		set
		{
			trimRegion = value;
		}
	}
	/// <summary>
	/// Stores the full path and, separately, the file name without its directory and extension; for
	/// example, "C:\docs\report.pdf" gives "report".
	/// </summary>
	public void SetDocumentName(string path)
	{
		Source.FilePath = path;
		Source.DocumentName = System.IO.Path.GetFileNameWithoutExtension(path);
	}
	internal double RawWidth
	{
		get
		{
			return rawWidth;
		}
		set
		{
			rawWidth = value;
		}
	}
	internal double RawHeight
	{
		get
		{
			return rawHeight;
		}
		set
		{
			rawHeight = value;
		}
	}
	/// <summary>
	/// Reads and writes the PageWidth field. Setting it recomputes all three scales as PageWidth /
	/// BoundWidth.
	/// </summary>
	public double PageHeight
	{
		get
		{
			return PageWidth;
		}
		set
		{
			this.PageWidth = value;
			ScaleAverage = PageWidth / BoundWidth;
		}
	}
	/// <summary>
	/// The getter returns the mean of the three scales. The setter assigns the same value to all
	/// three, so reading it back returns the assigned value only while nothing has changed one
	/// scale alone.
	/// </summary>
	public double ScaleAverage
	{
		get
		{
			return (HorizontalScale + ScaleY + FontScale) / 3f;
		}
		set
		{
			// An explicit ratio is rescaled so that its product with the scale stays the same. For
			// example, WidthRatio 2 with HorizontalScale 1, set to 4, becomes 2 × 1 / 4 = 0.5.
			if (WidthRatio != - 1)
			{
				WidthRatio *= HorizontalScale;
				WidthRatio /= (HorizontalScale = value);
			}
			else
			{
				HorizontalScale = value;
			}
			if (HeightRatio != - 1)
			{
				HeightRatio *= ScaleY;
				HeightRatio /= (ScaleY = value);
			}
			else
			{
				ScaleY = value;
			}
			FontScale = value;
		}
	}
	public double ScaleWidth
	{
		get
		{
			return WidthRatio;
		}
		// Stores the value divided by the current horizontal scale, and any negative value clears
		// the ratio to -1. For example, setting 600 while HorizontalScale is 2 stores 300, which
		// the getter then returns.
		set
		{
			if (value < 0)
			{
				WidthRatio = - 1;
			}
			else
			{
				WidthRatio = (value / HorizontalScale);
			}
		}
	}
	public double ScaleHeight
	{
		get
		{
			return HeightRatio;
		}
		// Works like ScaleWidth but divides by ScaleY; for example, setting 600 while ScaleY is 2
		// stores 300.
		set
		{
			if (value < 0)
			{
				HeightRatio = - 1;
			}
			else
			{
				HeightRatio = (value / ScaleY);
			}
		}
	}
	public bool IsRotatedPage
	{
		get
		{
			return HasMatrix;
		}
		// Backed by HasMatrix. Setting it also recomputes the scales from PageWidth / BoundWidth.
		set
		{
			this.HasMatrix = value;
			ScaleAverage = PageWidth / BoundWidth;
		}
	}
	public double ScaleBaseValue
	{
		get
		{
			return ScaleBase;
		}
		set
		{
			ScaleBase = value;
		}
	}
	public bool IsValid
	{
		get
		{
			return isValid;
		}
		set
		{
			isValid = value;
		}
	}
	public bool AutoWrap
	{
		get
		{
			return isMirrored;
		}
		set
		{
			// UpdateCropBox runs only on an actual change, so assigning the current value again
			// has no effect.
			if (value != isMirrored)
			{
				isMirrored = value;
				UpdateCropBox();
			}
		}
	}
	/// <summary>
	/// In crop mode, the crop box is loaded into Margins and the clip rectangle is narrowed to it.
	/// In the other mode, the media box is reloaded and the page origin and extent are widened to
	/// cover the clip rectangle.
	/// </summary>
	private void UpdateCropBox()
	{
		if (isMirrored)
		{
			Margins = null;
			// Without its own /CropBox, a page takes the parent's, found by object number. An
			// array from the parent with fewer than three entries is discarded, and the check
			// below accepts only four.
			if ((object)Dictionary["/CropBox"] == null)
			{
				if ((object)acroForm["/Parent"] != null)
				{
					int num = PdfValueParser.ParseInt((acroForm["/Parent"].Split(new char[] {' ', '\n'}))[0]);
					PdfDictionary2 parent = Source.GetDictionary(num);
					if ((object)parent["/CropBox"] != null)
					{
						var ox = Source.ResolveValue(parent["/CropBox"]);
						Margins = PdfValueParser.ParseDoubleArray(ox);
						if (Margins.Length < 3) Margins = null;
					}
				}
			}
			else
			{
				string crb = acroForm["/CropBox"];
				// A direct array must hold exactly four numbers. Otherwise the entry is tried as a
				// reference to a dictionary, and then as a reference to a value that is resolved
				// and parsed.
				if (PdfValueParser.StartsWithChar(crb, '[') && PdfValueParser.EndsWithChar(crb, ']'))
				{
					Margins = PdfValueParser.ParseDoubleArray(crb);
					if (Margins.Length != 4) Margins = null;
				}
				if (Margins == null)
				{
					PdfDictionary2 box = Source.ResolveDictionary(crb);
					if ((object)box != null)
					{
						Margins = ((object) box[""] != null) ? PdfValueParser.ParseDoubleArray(box[""]) : null;
					}
					else
					{
						if (!string.IsNullOrEmpty(crb))
						{
							crb = Source.ResolveValue(crb);
							Margins = PdfValueParser.ParseDoubleArray(crb);
						}
						else Margins = null;
					}
				}
			}
			// The crop box is applied only when it has four numbers and differs from the media
			// box. If not, isMirrored is reset, so AutoWrap reads false afterwards.
			if ((Margins != null) && (Margins.Length == 4) && ((Margins[0] != OriginX) || (Margins[1] != OriginY) || (Margins[2] != ExtentX) || (Margins[3] != ExtentY)))
			{
				double r = pendingOffset;
				// At 90 degrees the box is turned into rotated coordinates. For example, ExtentX
				// 612 and margins [10 20 600 780] give [20 12 780 602].
				if (r == 90)
				{
					double a1r1;
					a1r1 = Margins[0];
					Margins[0] = Margins[1];
					Margins[1] = ExtentX - Margins[2];
					Margins[2] = Margins[3];
					Margins[3] = ExtentX - a1r1;
				}
				else if (r == 270)
				{
					// At 270 degrees the box is remapped against ExtentY, with the original left
					// and bottom saved first because they are overwritten before they are reused.
					double a1r2, a2r2;
					a1r2 = Margins[0];
					a2r2 = Margins[1];
					Margins[0] = ExtentY - Margins[3];
					Margins[1] = a1r2;
					a1r2 = Margins[2];
					Margins[2] = ExtentY - a2r2;
					Margins[3] = a1r2;
				}
				// The clip rectangle can only shrink: each edge keeps the tighter of its current
				// value and the crop value. If bottom then exceeds top, the two are swapped.
				ClipLeft = Math.Max(Margins[0], ClipLeft);
				ClipBottom = Math.Max(Margins[1], ClipBottom);
				ClipRight = Math.Min(Margins[2], ClipRight);
				ClipTop = Math.Min(Margins[3], ClipTop);
				AutoSize = true;
				if (ClipBottom > ClipTop)
				{
					double temp = ClipBottom;
					ClipBottom = ClipTop;
					ClipTop = temp;
				}
			}
			else isMirrored = false;
		}
		else
		{
			double[] num = null;
			// The media box comes from this dictionary, or else from the parent named by the
			// /Parent entry. Here that parent is resolved as a dictionary reference, not by object
			// number.
			string str = Dictionary["/MediaBox"];
			if (string.IsNullOrEmpty(str))
			{
				string text1 = acroForm["/Parent"];
				if (!string.IsNullOrEmpty(text1))
				{
					PdfDictionary2 parent = Source.ResolveDictionary(text1);
					if ((object)parent != null)
					{
						string text2 = parent["/MediaBox"];
						if (!string.IsNullOrEmpty(text2))
						{
							text2 = Source.ResolveValue(text2);
							num = PdfValueParser.ParseDoubleArray(text2);
						}
					}
				}
			}
			else
			{
				str = Source.ResolveValue(str);
				num = PdfValueParser.ParseDoubleArray(str);
			}
			// The origin and extent are only widened to include the clip edges, and only when a
			// four-number media box differs from the current one.
			if ((num != null) && (num.Length == 4) && ((num[0] != OriginX) || (num[1] != OriginY) || (num[2] != ExtentX) || (num[3] != ExtentY)))
			{
				OriginX = Math.Min(num[0], ClipLeft);
				OriginY = Math.Min(num[1], ClipBottom);
				ExtentX = Math.Max(num[2], ClipRight);
				ExtentY = Math.Max(num[3], ClipTop);
			}
		}
	}
}
