/*
 * Holds the per-page settings and state used to read text from one PDF page or image. The
 * constructor reads the page's MediaBox, BBox and Rotate entries, walking up /Parent nodes when
 * the MediaBox is absent. It then sets the page bounds and derives the scale factors from
 * ReferenceHeight and RotatedWidth. ApplyPageBoxes narrows or widens these bounds from the CropBox
 * or MediaBox whenever HasCropBox changes. Text items pass through ApplyElementFilters, which
 * rewrites or drops them by the rules queued in PendingItems. Dispose empties the cached item and
 * layout lists and drops them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Path = System.IO.Path;

internal partial class FormFieldWidgets : IDisposable
{
    #region Data members
    /// <summary>
    /// The first three defaults are the zero value of their enum types.
    /// </summary>
    internal const HitTestMode DefaultZoneKind = default(HitTestMode);
    internal const LayoutMode DefaultTextDirection = default(LayoutMode);
    internal const AppearanceMode DefaultAlignment = default(AppearanceMode);
    internal const SpanMode DefaultFlagKind = SpanMode.Paragraph;
    /// <summary>
    /// 28591 is the Windows code page number for ISO-8859-1; CodePage below starts with the same
    /// value.
    /// </summary>
    internal const int LatinCodePage = 28591;
    internal const bool EnableLegacyParsing = false;
    internal const bool EnableTableDetection = false;
    internal const bool EnableHeadingDetection = false;
    internal const bool UseTextCache = true;
    internal const bool UseLayoutCache = true;
    internal const bool UseGlyphCache = false;
    internal const int DefaultFontSize = 8;
    public const float DefaultScale = 1f;
    internal const int DefaultPageLimit = 50;
    internal const AlignDirection DefaultReadingOrderKind = default(AlignDirection);
    internal const double LineRatioThreshold = 0.5;
    internal const string QuoteCharacters = ".\"'“”";
    internal const char SentenceDelimiter = '.';

    /// <summary>
    /// Stays at the int default in the dictionary constructor's own path, is set to -1 inside it,
    /// and is overwritten with the real index only by the index constructor.
    /// </summary>
    protected int PageIndex;
    protected PdfDocument2 Document;
    protected PdfDictionary DefaultResources;
    protected PdfDictionary[] AnnotationDicts;

    /// <summary>
    /// Filter rules read by ApplyElementFilters in insertion order, so a pattern rule earlier in
    /// the list changes the text that later rules see.
    /// </summary>
    public List<FormElement> PendingItems = new List<FormElement>();
    private bool alternateMode = false;
    public ProgressCallback2 ProgressCallback = null;
    private double position = 0;
    private bool useAdjustedWidths = false;
    public FieldKind Mode = default(FieldKind);
    public string LabelText = "./ocrdata";
    public string HelpText = "eng";
    public float LineScale = 300;
    public LayoutMode2 Layout = default(LayoutMode2);
    public bool IsChecked = false;
    public int ColumnCount = 0;
    public ArrayList Annotations = null;
    public float MinimumFontSize = 0.0f;
    public string Title = null;
    public string Subject = null;
    public bool ExtractImages = true;
    public bool SkipHiddenText = false;
    public bool KeepLineBreaks = false;
    private FieldKind CachedWidgetKind = default(FieldKind);
    private string CachedLabel = "";
    private string CachedHelp = "";
    private float CachedScale = 0.0f;
    public bool CachedChecked = false;
    private double CachedLeft = 0;
    private double CachedTop = 0;
    private double CachedRight = 0;
    private double CachedBottom = 0;
    public bool IsReversed = true;
    private List<ContentItem> textLines = null;
    protected int VisibleCount = -1;
    protected bool IsTruncated = false;
    internal int MaxLength = 8;
    internal List<ImageFilter> Blocks = new List<ImageFilter>();
    public double TolerancePercent = 20;
    public double baseline = 30;
    public int OverlapLimit = 49;
    public double WidthPercent = 1;
    public int level = 50;
    internal readonly string startToken = @"'''""!?.:;)]}>-_/\";
    internal readonly string endToken = @"'''""([{<-_$";
    internal HitTestMode HitTestMode = DefaultZoneKind;
    internal bool HasColumns = false;
    public bool ShowAnnotations = true;
    public bool IncludeTitles = true;
    public bool IncludeAppearance = true;
    protected bool IncludeLinkTitles = true;
    protected bool IncludeLinkUris = true;
    protected bool IncludeLinkAppearance = true;
    protected bool StripControlChars = true;
    protected bool NormalizeQuotes = true;
    protected bool TrimWhitespace = true;
    protected bool CollapseSpaces = true;
    protected bool ReadRightToLeft = true;
    protected bool UseCmapLookup = true;
    protected bool FallbackToDefaults = true;
    protected bool EmbedFonts = true;
    protected bool SubsetFonts = true;
    protected bool CheckEncoding = true;
    protected bool RepairStreams = true;
    protected bool IgnoreInvalidGlyphs = true;
    protected bool IncludeFieldNames = true;
    protected bool IncludeFieldValues = true;
    protected bool IncludeFieldAppearance = true;
    public bool SnapToGrid = true;
    public bool ForceRegenerate = true;
    public bool PreserveOriginal = true;
    public bool ShowBorders = true;
    public bool KeepAppearance = false;
    private PageOffset strokeColor = default(PageOffset);
    private PageOffset fillColor = default(PageOffset);
    private PageOffset textColor = default(PageOffset);
    public bool FixedColumnCount = true;
    public bool collapseSpaces = false;
    public bool matchStrikethrough = false;
    public bool UsePrecisePositions = true;
    internal bool EnableIndentation = true;
    internal int IndentUnit = 3;
    public bool UseDefaults = true;
    private bool isVisible = true;
    public bool checkObstacles = false;
    public bool AllowEmptyPages = true;
    public bool disabled = true;
    public bool useCssStyles = true;
    public bool emitMarkup = false;
    public bool TrimText = true;
    protected bool IncludeAll = true;
    public bool ClipToRegion = true;
    /// <summary>
    /// Clip rectangle: it starts unbounded above, so the first crop box intersection in
    /// ApplyPageBoxes takes the crop box values, except that a left or bottom below 0 is raised to
    /// 0.
    /// </summary>
    protected internal double ClipLeft = 0;
    protected internal double ClipBottom = 0;
    protected internal double ClipRight = double.MaxValue;
    protected internal double ClipTop = double.MaxValue;
    /// <summary>
    /// Lower-left x, lower-left y, upper-right x and upper-right y of the page box, filled from
    /// MediaBox entries 0 to 3 in that order.
    /// </summary>
    public double OffsetX = 0;
    public double OffsetY = 0;
    public double MarginRight = 0;
    public double Height = 0;
    private bool isFlipped = false;
    protected double BoxLeft = 0;
    protected double BoxTop = 0;
    protected double BoxRight = 0;
    protected double BoxBottom = 0;
    public double CharSpacing = 1.0;
    public LayoutMode Mode2 = DefaultTextDirection;
    internal bool allowUnrestrictedBreak = false;
    internal bool CompareColor = false;
    internal bool CheckHorizontal = false;
    internal bool CheckVertical = false;
    internal bool CheckColor = false;
    internal bool UseObstacles = true;
    internal bool allowAnyWrap = true;
    internal AppearanceMode AppearanceSetting = DefaultAlignment;
    internal AlignDirection AlignMode = DefaultReadingOrderKind;
    internal string LineBreak = "\n";
    protected double heightFactor = 0.52f;
    protected double widthFactor = 0.31f;
    protected bool IsTransformed = false;
    /// <summary>
    /// Compared with 90 and 270 in ApplyPageBoxes to choose how the crop box is rotated; the image
    /// constructor sets it to 0.
    /// </summary>
    private double pendingOffset = 0;
    protected string DocumentName = "?";
    public List<ContentItem> segments = null;
    internal int LineIndex = 0;
    protected bool VisibleFlag = false;
    public bool PreserveFormatting = true;
    public bool NeedsRebuild = true;
    public Color BackgroundColor = Color.White;
    protected List<int> ColumnBreaks = new List<int>();
    protected List<int> RowBreaks = new List<int>();
    protected PdfUtil.ImageType imageKind = PdfUtil.ImageType.Png2;
    /// <summary>
    /// Target value for AverageScale, which is set to ReferenceHeight / RotatedWidth.
    /// </summary>
    protected double ReferenceHeight = 1024.0;
    public bool UseAccurateScale = true;
    /// <summary>
    /// -1 means "not set"; any other value is stored divided by the current ScaleX or ScaleY, and
    /// the AverageScale setter keeps it relative when the scale changes.
    /// </summary>
    public double WidthScale = -1;
    public double HeightScale = -1;
    protected double BaselineOffsetValue = 0;
    public double ScaleX = 1;
    public double ScaleY = 1;
    protected double FontScaleFactor = 1;
    /// <summary>
    /// Starts true; ApplyPageBoxes sets it to false when no usable crop box differs from the page
    /// box.
    /// </summary>
    private bool cropBoxActive = true;
    /// <summary>
    /// Four crop box numbers (left, bottom, right, top) after rotation, or null when no valid crop
    /// box was found.
    /// </summary>
    private double[] ClipBounds = null;
    public Hashtable FontNames = new Hashtable();
    public bool StripSubsetPrefix = false;
    public bool allowShortWords = false;
    internal bool InvertColors = false;
    private double rotatedWidth = 0;
    private double rotatedHeight = 0;
    protected List<ContentItem> Widgets = null;
    protected List<ContentItem> HeaderItems = null;
    private List<ContentItem> workingSegments = null;
    private List<ContentItem> BodyItems = null;
    protected List<ContentItem> Items = null;
    private bool CachedFlagOne = true;
    private bool CachedOnlyVisible = true;
    private bool CachedSkipHidden = true;
    internal int CodePage = 28591;
    private bool cachedFirst = true;
    private bool cachedSecond = true;
    private bool cachedThird = false;
    private bool cachedFourth = false;
    protected List<CharacterRun> CachedItems = null;
    private List<List<LayoutBox>> gridRows = null;
    private Regex SafeCharPattern = new Regex("[0-9A-Za-z-_.!~*'()]");
    public int MinimumColumns = 3;
    public int MaximumColumns = 3;
    internal int FirstPageIndex = 0;
    internal int LastPageIndex = 0;
    internal bool IsSealed = false;
    protected int currentIndex = -1;
    public List<double> Boundaries = new List<double>();
    public List<double> PresetBoundaries = new List<double>();
    private List<CellRow> CellMatrix = null;
    internal List<LayoutBox> Obstacles = null;
    internal List<LayoutBox> Guides = null;
    internal List<LayoutBox> BottomRuns = null;
    internal List<LayoutBox> RightRuns = null;
    internal List<LayoutBox> ExtraTopRuns = null;
    internal List<LayoutBox> ExtraLeftRuns = null;
    private LayoutBox SharedBox = new LayoutBox();
    private int searchPosition = -1;
    /// <summary>
    /// Public name for the useAdjustedWidths flag; reads and writes go straight through to that
    /// field.
    /// </summary>
    public bool IsCompleted { get { return useAdjustedWidths; } set { useAdjustedWidths = value; } }
    #endregion

    #region Class implementing IDisposable

    private string searchText = string.Empty;
    private Regex compiledRegex = null;

    /// <summary>
    /// Each cached list is cleared and then set to null, so a second call skips all of them. Lists
    /// not handled here, such as PendingItems, Blocks and PresetBoundaries, keep their contents.
    /// Boundaries is null afterwards rather than the empty list it started as.
    /// </summary>
    public virtual void Dispose() // Implementing IDisposable
    {
        if (segments != null)
        {
            segments.Clear();
            segments = null;
        }

        if (CachedItems != null)
        {
            CachedItems.Clear();
            CachedItems = null;
        }

        if (HeaderItems != null)
        {
            HeaderItems.Clear();
            HeaderItems = null;
        }

        if (Items != null)
        {
            Items.Clear();
            Items = null;
        }

        if (Obstacles != null)
        {
            Obstacles.Clear();
            Obstacles = null;
        }

        if (Guides != null)
        {
            Guides.Clear();
            Guides = null;
        }

        if (BottomRuns != null)
        {
            BottomRuns.Clear();
            BottomRuns = null;
        }

        if (RightRuns != null)
        {
            RightRuns.Clear();
            RightRuns = null;
        }

        if (Widgets != null)
        {
            Widgets.Clear();
            Widgets = null;
        }

        if (gridRows != null)
        {
            gridRows.Clear();
            gridRows = null;
        }

        if (CellMatrix != null)
        {
            CellMatrix.Clear();
            CellMatrix = null;
        }

        if (Boundaries != null)
        {
            Boundaries.Clear();
            Boundaries = null;
        }

        if (textLines != null)
        {
            textLines.Clear();
            textLines = null;
        }
    }

    #endregion

    #region Rendering area, crop-box, page size

    public PageOffset StrokeColor { get { return strokeColor; } set { strokeColor = value; } }
    public PageOffset FillColor { get { return fillColor; } set { fillColor = value; } }
    public PageOffset TextColor { get { return textColor; } set { textColor = value; } }

    /// <summary>
    /// Needs Document to be set; for a path such as "C:\docs\report.pdf" the FileName becomes
    /// "report".
    /// </summary>
    public void SetDocumentName(string path) { Document.FilePath = path; Document.FileName = Path.GetFileNameWithoutExtension(path); }

    /// <summary>
    /// Setting it also sets AverageScale and so changes ScaleX, ScaleY and FontScaleFactor; with
    /// 1024 here and a RotatedWidth of 512, all three become 2.
    /// </summary>
    public double PageHeight { get { return ReferenceHeight; } set { ReferenceHeight = value; AverageScale = ReferenceHeight / RotatedWidth; } }

    public double AverageScale
    {
        // The setter gives all three factors the same value, so reading right after a set returns
        // that value unless one factor was changed on its own since then.
        get { return (ScaleX + ScaleY + FontScaleFactor) / 3.0; }
        set
        {
            // The absolute width is recovered by multiplying by the old ScaleX and is then divided
            // by the new one; for example, 600 stored at ScaleX 1 becomes 300 after the scale is
            // set to 2. The -1 sentinel is left as it is.
            if (WidthScale != -1) { WidthScale *= ScaleX; ScaleX = value; WidthScale /= ScaleX; }
            else ScaleX = value;
            if (HeightScale != -1) { HeightScale *= ScaleY; ScaleY = value; HeightScale /= ScaleY; }
            else ScaleY = value;
            FontScaleFactor = value;
        }
    }

    public double NormalizedWidth
    {
        get
        {
            return WidthScale;
        }
        set
        {
            // A negative input resets to the -1 sentinel; otherwise the value is stored relative
            // to ScaleX, so 600 at ScaleX 2 is stored as 300.
            if (value < 0)
                WidthScale = -1;
            else
                WidthScale = value / ScaleX;
        }
    }


    public double NormalizedHeight
    {
        get
        {
            return HeightScale;
        }
        set
        {
            if (value < 0)
                HeightScale = -1;
            else
                HeightScale = value / ScaleY;
        }
    }


    /// <summary>
    /// Setting the flag reapplies AverageScale from ReferenceHeight / RotatedWidth, so the scale is
    /// recomputed after every assignment.
    /// </summary>
    public bool IsRotated { get { return IsTransformed; } set { IsTransformed = value; AverageScale = ReferenceHeight / RotatedWidth; } }


    public double BaselineShift
    {
        get { return BaselineOffsetValue; }
        set { BaselineOffsetValue = value; }
    }
    #endregion

    #region Text rendering parameters
    public bool IsVisible2
    {
        get
        {
            return isVisible;
        }
        set
        {
            isVisible = value;
        }
    }

    /// <summary>
    /// ApplyPageBoxes runs only when the value actually changes, so assigning the current value
    /// does nothing.
    /// </summary>
    public bool HasCropBox { get { return cropBoxActive; } set { if (cropBoxActive != value) { cropBoxActive = value; ApplyPageBoxes(); } } }
    /// <summary>
    /// When the crop box is active, it finds the CropBox on the page or its parent, rotates it for
    /// 90 or 270 degree pages and intersects it with the clip rectangle. When it is inactive, it
    /// re-reads the MediaBox and widens the page bounds to cover the clip rectangle.
    /// </summary>
    private void ApplyPageBoxes()
    {
        if (cropBoxActive)
        {
            // Cleared first so that bounds from an earlier call cannot survive when no crop box is
            // found now.
            ClipBounds = null;

            if (PageObject["/CropBox"] == null)
            {
                if (DefaultResources["/Parent"] != null)
                {
                    // The object number is the first token of the /Parent reference; for "12 0 R"
                    // it is 12.
                    int parentId = PdfUtil.fxd(DefaultResources["/Parent"].Split(new char[] { ' ', '\n' })[0]);
                    PdfDictionary parent = Document.GetDictionary(parentId);
                    if (parent["/CropBox"] != null)
                    {
                        string parentBox = Document.ResolveReference(parent["/CropBox"]);
                        ClipBounds = PdfUtil.fxn(parentBox);
                        // A result with fewer than three numbers is dropped; the later check also
                        // needs exactly four.
                        if (ClipBounds.Length < 3) ClipBounds = null;
                    }
                }
            }
            else
            {
                string cropBox = DefaultResources["/CropBox"];
                if (PdfUtil.fyw(cropBox, '[') && PdfUtil.fzu(cropBox, ']'))
                {
                    // Only a result of exactly four numbers is kept; otherwise the value is tried
                    // below as a dictionary and then as an indirect reference.
                    ClipBounds = PdfUtil.fxn(cropBox);
                    if (ClipBounds.Length != 4) ClipBounds = null;
                }

                if (ClipBounds == null)
                {
                    PdfDictionary box = Document.ResolveDictionary(cropBox);
                    if (box != null)
                    {
                        ClipBounds = box[""] != null ? PdfUtil.fxn(box[""]) : null;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(cropBox))
                        {

                            cropBox = Document.ResolveReference(cropBox);

                            ClipBounds = PdfUtil.fxn(cropBox);

                        }
                        else ClipBounds = null;
                    }
                }



            }

            // The crop box is applied only when it has four numbers and differs from the current
            // page box; a crop box equal to the page box switches cropBoxActive off.
            if (ClipBounds != null && ClipBounds.Length == 4 && (ClipBounds[0] != OffsetX || ClipBounds[1] != OffsetY || ClipBounds[2] != MarginRight || ClipBounds[3] != Height))
            {
                // At 90 degrees, the new left is the old bottom, the new bottom is MarginRight
                // minus the old right, the new right is the old top and the new top is MarginRight
                // minus the old left. On a 600 by 800 page, crop 50 100 550 600 becomes 100 50 600
                // 550.
                if (pendingOffset == 90)
                {
                    double x = ClipBounds[0];
                    double y = ClipBounds[1];
                    ClipBounds[0] = ClipBounds[1];
                    ClipBounds[1] = MarginRight - ClipBounds[2];
                    ClipBounds[2] = ClipBounds[3];
                    ClipBounds[3] = MarginRight - x;
                }
                else if (pendingOffset == 270)
                {
                    // At 270 degrees, the new left is Height minus the old top, the new bottom is
                    // the old left, the new right is Height minus the old bottom and the new top
                    // is the old right. On a 600 by 800 page, crop 50 100 550 600 becomes 200 50
                    // 700 550.
                    double x = ClipBounds[0];
                    double y = ClipBounds[1];
                    ClipBounds[0] = Height - ClipBounds[3];
                    ClipBounds[1] = x;
                    x = ClipBounds[2];
                    ClipBounds[2] = Height - y;
                    ClipBounds[3] = x;
                }

                // Intersection with the current clip rectangle: the larger left and bottom and the
                // smaller right and top are kept, so repeated calls can only shrink it.
                ClipLeft = System.Math.Max(ClipBounds[0], ClipLeft);
                ClipBottom = System.Math.Max(ClipBounds[1], ClipBottom);
                ClipRight = System.Math.Min(ClipBounds[2], ClipRight);
                ClipTop = System.Math.Min(ClipBounds[3], ClipTop);
                UseAccurateScale = true;
                // Keeps ClipBottom no larger than ClipTop when the numbers arrive in inverted
                // vertical order.
                if (ClipBottom > ClipTop)
                {
                    double swap = ClipBottom; ClipBottom = ClipTop; ClipTop = swap;
                }


            }
            else cropBoxActive = false;
        }
        else
        {
            double[] mediaBox = null;
            string mediaBoxText = PageObject["/MediaBox"];

            // With no MediaBox on the page, the parent node's MediaBox is used after resolving it
            // if it is indirect.
            if (string.IsNullOrEmpty(mediaBoxText))
            {

                string parentRef = DefaultResources["/Parent"];
                if (!string.IsNullOrEmpty(parentRef))
                {
                    PdfDictionary parentDict = Document.ResolveDictionary(parentRef);
                    if (parentDict != null)
                    {
                        string parentBox = parentDict["/MediaBox"];
                        if (!string.IsNullOrEmpty(parentBox))
                        {

                            parentBox = Document.ResolveReference(parentBox);


                            mediaBox = PdfUtil.fxn(parentBox);
                        }
                    }
                }

            }
            else
            {
                mediaBoxText = Document.ResolveReference(mediaBoxText);
                mediaBox = PdfUtil.fxn(mediaBoxText);
            }

            // The page bounds are widened to enclose the clip rectangle: the smaller lower-left
            // and the larger upper-right values are kept.
            if (mediaBox != null && mediaBox.Length == 4 && (mediaBox[0] != OffsetX || mediaBox[1] != OffsetY || mediaBox[2] != MarginRight || mediaBox[3] != Height))
            {
                OffsetX = System.Math.Min(mediaBox[0], ClipLeft);
                OffsetY = System.Math.Min(mediaBox[1], ClipBottom);
                MarginRight = System.Math.Max(mediaBox[2], ClipRight);
                Height = System.Math.Max(mediaBox[3], ClipTop);
            }

        }
    }
    #endregion

    #region Search state
    public bool IgnoreCase = false;
    public RegexOptions RegexFlags = RegexOptions.None;
    public MatchKind MatchMode = MatchKind.Partial;


    private bool useRegex = false;
    internal bool UseFastSearch = false;
    internal int SearchFlags = 1;
    internal string SpaceSeparator = ".\"'“”";
    private StringBuilder textBuffer = null;
    private List<Segment> segments2 = null;
    private StringBuilder outputBuffer = null;
    internal bool IsBuilt = false;
    private string builtText = null;
    #endregion

    #region Protected constructors

    /// <summary>
    /// For internal use only.
    /// </summary>
    protected FormFieldWidgets()
    {
    }

    /// <summary>
    /// The chained dictionary constructor runs first and sets PageIndex to -1; this assignment then
    /// stores the real index.
    /// </summary>
    protected FormFieldWidgets(int pageIndex, PdfDocument2 document) : this(document.GetDictionary(pageIndex), document)
    {
        PageIndex = pageIndex;
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    protected FormFieldWidgets(PdfDictionary page, PdfDocument2 document)
    {
        Document = document;
        if (document.documentType == DocumentState.Image)
        {
            float dpiX, dpiY;
            Size imageSize = document.GetImageSize(out dpiX, out dpiY);
            // Image size is converted from pixels to points at 72 per inch; for example, 1200
            // pixels at 300 dpi gives 288 points.
            MarginRight = imageSize.Width / dpiX * 72f;
            Height = imageSize.Height / dpiY * 72f;
            pendingOffset = 0;
        }
        else
        {
            PageIndex = -1;
            // Assigned before the annotation lookup and the /BBox, /Parent and /Rotate reads
            // below, all of which go through this dictionary or PageObject.
            DefaultResources = page;
            AnnotationDicts = GetAnnotations(document, PageObject);
            if (page["/BBox"] != null)
            {
                string bbox = page["/BBox"];
                // The outer brackets are removed and the loop repeats until no double space
                // remains, so splitting on single spaces gives one number per part, for example
                // "[0  0 612 792]" becomes "0 0 612 792".
                bbox = bbox.Substring(1, bbox.Length - 2).Trim();
                while (bbox.IndexOf("  ") > -1) bbox = PdfUtil.gap(bbox);
                string[] parts = bbox.Split(' ');
                BoxLeft = PdfUtil.fyh(parts[0]);
                BoxTop = PdfUtil.fyh(parts[1]);
                BoxRight = PdfUtil.fyh(parts[2]);
                BoxBottom = PdfUtil.fyh(parts[3]);
            }

            string mediaBox = page["/MediaBox"];
            // Walks up the page tree until a node has a MediaBox or has no /Parent. The local page
            // variable moves up, but DefaultResources still points at the original page for the
            // /Rotate lookup below.
            while (mediaBox == null)
            {

                if (page["/Parent"] == null)
                {
                    break;
                }

                int parentId = PdfUtil.fxd(page["/Parent"].Split(new char[] { ' ', '\n' })[0]);
                PdfDictionary parent = document.GetDictionary(parentId);
                mediaBox = parent["/MediaBox"];
                page = parent;
            }

            // An indirect MediaBox is resolved before parsing, and its four numbers are taken in
            // order.
            mediaBox = document.ResolveReference(mediaBox);
            if (!string.IsNullOrEmpty(mediaBox))
            {
                float[] box = PdfUtil.fxm(mediaBox);
                OffsetX = box[0];
                OffsetY = box[1];
                MarginRight = box[2];
                Height = box[3];
            }
            else
            {
                OffsetX = 0;
                OffsetY = 0;
                MarginRight = 595; // A4
                Height = 842; // A4
            }

            // Normalizes the box so the lower y is not above the upper y; only the vertical swap
            // is recorded in isFlipped.
            if (OffsetY > Height)
            {
                double swap = OffsetY; OffsetY = Height; Height = swap; isFlipped = true;
            }

            if (OffsetX > MarginRight)
            {
                double swap = OffsetX; OffsetX = MarginRight; MarginRight = swap;
            }

            if (DefaultResources["/Rotate"] != null)
            {
                string rotation = null;
                int objectId = -1;
                // When fwx yields an object number, the rotation is read from that object's data;
                // otherwise the entry's own text is used.
                if (PdfUtil.fwx(DefaultResources["/Rotate"], out objectId))
                {
                    PdfObject indirect = document.GetObject(objectId);
                    rotation = PdfUtil.fyj(indirect.Data).Trim();
                }
                else
                {
                    rotation = DefaultResources["/Rotate"];
                }

                if (rotation != null)
                {
                    // The value is rounded to a whole number of degrees, so "90.0" gives 90;
                    // IsRotated also recomputes AverageScale.
                    Rotation = (int)System.Math.Round(PdfUtil.fyh(rotation), 0);
                    IsRotated = Rotation != 0;
                }
            }
            else if (document.hasRotation)
            {
                // The document-level rotation applies only when the page has no /Rotate entry of
                // its own.
                Rotation = document.Rotation;
                IsRotated = Rotation != 0;
            }
        }

        double angle = PdfUtil.fxt(Rotation);

        // Runs for both image and PDF pages and is computed before ApplyRotation is called.
        AverageScale = ReferenceHeight / RotatedWidth;

        ApplyRotation();
    }
    #endregion

    #region Text chunks collection and filtering
    /// <summary>
    /// Rules are appended, and ApplyElementFilters applies them in this order.
    /// </summary>
    public void AddElement(FormElement element)
    {
        PendingItems.Add(element);
    }

    /// <summary>
    /// With the list empty, ApplyElementFilters returns true and leaves every item unchanged.
    /// </summary>
    public void ClearElements()
    {
        PendingItems.Clear();
    }

    /// <summary>
    /// Applies replace and filter settings to a text element.
    /// </summary>
    /// <param name="item">A text element.</param>
    /// <returns>True if element should stay in the source text, false otherwise (i.e. filtered by excluding).</returns>
    public bool ApplyElementFilters(ContentItem item)
    {
        // Pattern rules rewrite item.alkw and keep item.haa at one entry per character. Exclude
        // color rules drop matching items, and include rules keep an item only if at least one of
        // them matches. An early false can come after earlier rules have already changed the item.
        if (PendingItems.Count != 0)
        {
            int includeRules = 0;
            bool anyIncluded = false;
            foreach (FormElement element in PendingItems)
            {
                if (element.Type == ElementKind.Pattern)
                {
                    PatternElement pattern = (PatternElement)element;
                    StringBuilder text = null;
                    List<double> positions = null;
                    if (pattern.IsGlobal)
                    {
                        if (pattern.Matcher == null)
                            pattern.Matcher = new Regex(pattern.Pattern, pattern.IgnoreCase ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        MatchCollection matches = pattern.Matcher.Matches(item.alkw);
                        if (matches.Count > 0)
                        {
                            text = new StringBuilder(item.alkw);
                            positions = item.haa != null ? new List<double>(item.haa) : null;

                            // Matches are handled from last to first so that removing or inserting
                            // text does not shift the indices of matches still to be handled.
                            for (int i = matches.Count - 1; i >= 0; i--)
                            {
                                Match match = matches[i];
                                if (match.Success)
                                {
                                    // An empty replacement deletes the matched text together with
                                    // its entries in the positions list.
                                    if (String.IsNullOrEmpty(pattern.Replacement))
                                    {
                                        text.Remove(match.Index, match.Length);
                                        if (positions != null) positions.RemoveRange(match.Index, match.Length);
                                    }
                                    else
                                    {
                                        text.Replace(match.Value, pattern.Replacement, match.Index, match.Length);
                                        if (positions != null)
                                        {
                                            // Keeps positions the same length as the text. A
                                            // longer replacement inserts a new array of the
                                            // missing length after the match, passed to fwn with
                                            // the last matched character's position; a shorter one
                                            // removes the surplus entries. For example, "ab"
                                            // replaced by "xyz" adds one entry.
                                            if (match.Value.Length < pattern.Replacement.Length) // needs extension
                                            {
                                                double[] extension = new double[pattern.Replacement.Length - match.Value.Length];
                                                if (positions.Count > 0) PdfUtil.fwn(extension, positions[System.Math.Max(match.Index + match.Value.Length - 1, 0)]);
                                                positions.InsertRange(match.Index + match.Value.Length, extension);
                                            }
                                            else if (match.Value.Length > pattern.Replacement.Length)
                                            {
                                                positions.RemoveRange(match.Index + pattern.Replacement.Length, match.Value.Length - pattern.Replacement.Length);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        int index = 0;
                        List<int> hits = new List<int>();
                        // Finds non-overlapping occurrences by moving past each hit by the pattern
                        // length, so "aa" in "aaaa" gives hits at 0 and 2.
                        while ((index = item.alkw.IndexOf(pattern.Pattern, index, pattern.IgnoreCase ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase)) != -1)
                        {
                            hits.Add(index);
                            index += pattern.Pattern.Length;
                        }

                        if (hits.Count > 0)
                        {
                            text = new StringBuilder(item.alkw);
                            positions = item.haa != null ? new List<double>(item.haa) : null;

                            // Hits are again handled from last to first so that the earlier
                            // indices stay valid.
                            for (int j = hits.Count - 1; j >= 0; j--)
                            {
                                if (String.IsNullOrEmpty(pattern.Replacement))
                                {
                                    text.Remove(hits[j], pattern.Pattern.Length);
                                    if (positions != null) positions.RemoveRange(hits[j], pattern.Pattern.Length);
                                }
                                else
                                {
                                    // The replacement is limited to the hit's own range, so
                                    // identical text elsewhere is not touched.
                                    text.Replace(item.alkw.Substring(hits[j], pattern.Pattern.Length), pattern.Replacement, hits[j], pattern.Pattern.Length);
                                    if (positions != null)
                                    {
                                        if (pattern.Pattern.Length < pattern.Replacement.Length) // needs extension
                                        {
                                            double[] extension = new double[pattern.Replacement.Length - pattern.Pattern.Length];
                                            PdfUtil.fwn(extension, positions[hits[j] + pattern.Pattern.Length - 1]);
                                            positions.InsertRange(hits[j] + pattern.Pattern.Length, extension);
                                        }
                                        else if (pattern.Pattern.Length > pattern.Replacement.Length)
                                        {
                                            positions.RemoveRange(hits[j] + pattern.Replacement.Length, pattern.Pattern.Length - pattern.Replacement.Length);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // text stays null when nothing matched, leaving the item unchanged; text that
                    // becomes empty drops the item.
                    if (text != null)
                    {
                        if (text.Length == 0)
                            return false;

                        item.alkw = text.ToString();

                        if (positions != null)
                            item.haa = positions;
                    }
                }
                else if (element.Type == ElementKind.Color)
                {
                    ColorElement rule = (ColorElement)element;
                    if (rule.Alignment == global::MatchMode.Exclude)
                    {
                        // The rule's criteria are combined with AND, and a rule with no size,
                        // color or label never excludes. For example, Size 12 with a red color
                        // drops only 12-point red items.
                        bool excluded = rule.Size > -1 || !rule.Color.IsEmpty || !String.IsNullOrEmpty(rule.Label);
                        if (rule.Size > -1)
                            excluded = GetFontSize(item) == rule.Size;

                        if (!rule.Color.IsEmpty)
                            excluded = excluded && item.hdm() == rule.Color;

                        if (!String.IsNullOrEmpty(rule.Label))
                            excluded = excluded && GetFontFamilyName(item.allm) == rule.Label;

                        if (excluded)
                            return false;
                    }
                    else
                    {
                        // Counted so that an item can be dropped later when include rules exist
                        // but none of them matched.
                        includeRules++;

                        bool matched = rule.Size > -1 || !rule.Color.IsEmpty || !String.IsNullOrEmpty(rule.Label);

                        if (rule.Size > -1)
                            matched = GetFontSize(item) == rule.Size;

                        if (!rule.Color.IsEmpty)
                            matched = matched && item.hdm() == rule.Color;

                        if (!String.IsNullOrEmpty(rule.Label))
                            matched = matched && GetFontFamilyName(item.allm) == rule.Label;

                        anyIncluded |= matched;
                    }
                }
            }

            // An item that faces only pattern or exclude rules is kept unless it was already
            // dropped above.
            if (includeRules > 0 && !anyIncluded)
                return false;
        }

        return true;
    }
    #endregion
}
