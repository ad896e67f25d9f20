using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using PDFCore.Parser;
using PDFCore.Rendering;
using PDFCore.TextExtractionHelpers;
using PDFCore.Utils;
using PDFCore.Interactive;
using PDFCore.Encryption;

namespace PDFCore.Converter
{
	#region PDFConverterBase
	/// <summary>
	/// Base of pdf conversion class.
	/// </summary>
	internal partial class PDFConverterBase : IDisposable
    {
        #region data
        public OCRMode OCRModeToUse = OCRMode._auto;
        /// <summary>
        /// Language data folder containing OCR language files.
        /// </summary>		
        public string OCRLanguageDataFolder = "";
        /// <summary>
        /// Comma-separated list of languages to use. Example: "eng" or "eng,fra,spa".
        /// </summary>
        public string OCRLanguage = "eng";
        /// <summary>
        /// Minimal recommeded number of characters per page that should be parsed from PDF, otherwise OCR will be used on that page.
        /// </summary>
        private const int MIN_REQUIRED_PAGE_TEXT_LENGTH_RECOMMENDED_FOR_OCR = 8;
        /// <summary>
        /// OCR image resolution.
        /// </summary>
        public float OCRResolution = 200;
        private OCRMode OCRModePrev = OCRMode._auto;
        private string OCRLanguagePrev = "eng";
        private float OCRResolutionPrev = 200;
        private double OCRextractionx0Prev = 0;
        private double OCRextractionx1Prev = double.MaxValue;
        private double OCRextractiony0Prev = 0;
        private double OCRextractiony1Prev = double.MaxValue;

        private List<PDFRenderingSnapshot> ocrGeneratedTextSnapshots;

        // Result of OCR of raster images found on the page.
        protected bool OCR_IsPageContainingSmallAmountOfText = false;
        protected int OCR_NumberOfRasterOrVectorImageFoundOnPage = -1;

        /// <summary>
        /// Vertical distance in points below which two text elements are
        /// consider as a single text line. Defaults to 20.
        /// If you set this property to a very small value, extracted text
        /// will have more line breaks. On the contrary, if you set it very large,
        /// text will look more like a single-line text with spaces instead of line breaks.
        /// </summary>
        public double XCoordinateComparisionTolerance = 20f;

        /// <summary>
		/// Horizontal distance in points after which two text elements are
		/// considered degenerated into one element. Defaults to 30.
		/// If you set a value that is too small, you will obtain more space
		/// characters since wider spaces will be considered as a sign of
		/// two separated lines.
        /// </summary>
        public double YCoordinateComparisionTolerance = 30f;

        /// <summary>
        /// Minimum width of range that is considered as a table cell, expressed in points.
        /// </summary>
        public int TableXMinIntersectionRequiredInPercents = 20;

        /// <summary>
        /// Minimum height of range that is considered as a table row, expressed in points.
        /// </summary>
        public int TableYMinIntersectionRequiredInPercents = 50;

        /// <summary>
        /// When set, annotation titles (text found in Popup Windows) are extracted.
        /// </summary>
        protected bool ExtractAnnotationTitles = true;

        /// <summary>
        /// When set, annotation actions are extracted.
        /// </summary>
        protected bool ExtractAnnotationActions = true;

        /// <summary>
        /// When set, link annotation titles are extracted.
        /// </summary>
        protected bool ExtractLinkAnnotationTitles = true;

        /// <summary>
        /// When set, link annotations are extracted.
        /// </summary>
        protected bool ExtractLinkAnnotations = true;

        /// <summary>
        /// When set, link annotation actions are extracted.
        /// </summary>
        protected bool ExtractLinkAnnotationActions = true;

        /// <summary>
        /// When set, TextBox (editbox) is extracted.
        /// </summary>
        protected bool ExtractEditBoxes = true;

        /// <summary>
        /// When set, TextBox (editbox) values are extracted
        /// </summary>
        protected bool ExtractEditBoxValues = true;

        /// <summary>
        /// When set, TextBox (editbox) actions are extracted.
        /// </summary>
        protected bool ExtractEditBoxActions = true;

        /// <summary>
        /// When set, CheckBox LABELs are extracted.
        /// </summary>
        protected bool ExtractCheckBoxes = true;

        /// <summary>
        /// When set, CheckBox values are extracted
        /// </summary>
        protected bool ExtractCheckBoxValues = true;

        /// <summary>
        /// When set, CheckBox actions are extracted.
        /// </summary>
        protected bool ExtractCheckBoxActions = true;

        /// <summary>
        /// When set, Button LABELs are extracted
        /// </summary>
        protected bool ExtractButtons = true;

        /// <summary>
        /// When set, Button values are extracted
        /// </summary>
        protected bool ExtractButtonValues = true;

        /// <summary>
        /// When set, Button actions are extracted
        /// </summary>
        protected bool ExtractButtonActions = true;

        /// <summary>
        /// When set, Radio button values are extracted
        /// </summary>
        protected bool ExtractRadios = true;

        /// <summary>
        /// When set, Radio button values are extracted
        /// </summary>
        protected bool ExtractRadioValues = true;

        /// <summary>
        /// When set, radio button actions is extracted
        /// </summary>
        protected bool ExtractRadioActions = true;

        /// <summary>
        /// When set, combobox values are extracted
        /// </summary>
        protected bool ExtractCombobox = true;

        /// <summary>
        /// When set, combobox values are extracted
        /// </summary>
        protected bool ExtractComboboxValues = true;

        /// <summary>
        /// When set, combobox actions are extracted
        /// </summary>
        protected bool ExtractComboboxActions = true;

        /// <summary>
        /// When set, annotations are extracted
        /// </summary>
        protected bool ExtractAnnotations = true;

        internal bool EnableControlObjectsMerging;
        internal bool EnableCheckForSameFontNameWhenMerging;
        internal bool EnableCheckForSameFontSizeWhenMerging;
        internal bool EnableCheckForSameFontColorWhenMerging;

        /// <summary>
        /// Controls table column autodetection. Autodetection algorithm is based on table headers. If this property is set,
        /// values under headers are aligned to column they belong to. This results in more accurate detection.
        /// </summary>
        public bool AutoAlignColumnsToHeader = true;

        /// <summary>
        /// Gets or sets whether the images layer is generated and included in the output.
        /// </summary>
        public bool EnableImagesLayer = true;

        /// <summary>
        /// Gets or sets whether the vector images (shapes) layer is generated and included in the output.
        /// </summary>
        public bool EnableVectorImagesLayer = true;

        /// <summary>
        /// Gets or sets whether the text layer is generated and included in the output.
        /// </summary>
        public bool EnableTextLayer = true;

        public bool RTLTextAutoDetectionEnabled;

        public bool SkipInvisibleText;

        private GraphicsTransformationQuality _textSmoothingMode = GraphicsTransformationQuality.HighQuality;
        private GraphicsTransformationQuality _vectorSmoothingMode = GraphicsTransformationQuality.HighQuality;
        private GraphicsTransformationQuality _imageInterpolationMode = GraphicsTransformationQuality.HighQuality;

		public bool PreserveFormattingOnTextExtraction = true;

		internal bool PreserveFormattingOnTextExtraction_recreateLineBreaks = true;
		internal int PreserveFormattingOnTextExtraction_IntervalsPerLineBreak = 3;

        public bool AddFontStyleHTMLTagsToText = false;

        /// <summary>
        /// When set, RGB color is extracted for all text parsed from PDF and added to HTML text layer as inline CSS.
        /// This affects both CSS and DIV HTML modes. This only takes effect when "UseCSSStyles" property is also set to true.
        /// </summary>
        public bool UseCSSStyles = true;

        /// <summary>
        /// When set, text that is purely transparent will ignored when parsing PDF.
        /// </summary>
        public bool ExtractShadowLikeText = true;

        /// <summary>
        /// When set, leading and trailing whitespaces for each line of text are trimmed.
        /// </summary>
        public bool TrimSpaces = true;

        /// <summary>
        /// When set, a space is inserted if Tc operator is used during content stream parsing. This property is on by default due to compatibility with previous versions.
        /// </summary>
        protected bool ExtractTcSpace = true;

        public bool RectanglePrecisionChar = true;

        /// <summary>
        /// Horizontal extraction coordinate that limits extracted text.
        /// </summary>
        protected double extractionx0 = 0;

        protected double extractionx1 = double.MaxValue;

        /// <summary>
        /// Vertical extraction coordinate that limits extracted text.
        /// </summary>
        protected double extractiony0 = 0;

        protected double extractiony1 = double.MaxValue;

        /// <summary>
        /// Minimal width of space between words, defined as multiple of space width of current font.
        /// </summary>
        public double SpaceWidthMultipleNewColumn = 1.0;

        /// <summary>
        /// Any extra line break character. Same as "TableDelimiter" but used in another algorithm.
        /// </summary>
        internal string NewLineSeparator = "\n";

        /// <summary>
        /// Density of the rectangle used to find spaces depending on the font size of the text being displayed.
        /// </summary>
        public const float SpaceDetectionDensity = 1f;

        /// <summary>
        /// Coordinate scaling factor used to look for spaces, depending on current font size.
        /// Default value is 0.52. Value 0.0 produces too many spaces between words.
        /// Value 1.0 produces single space between words regardless of how many spaces actually was at particular text location.
        /// </summary>
        protected double SpaceScalingFactor = 0.52f;

        /// <summary>
        /// Coordinate scaling factor used to look for objects contained in the WORD, depending on current font size.
        /// </summary>
        protected double CharScalingFactor = 0.31f;

        /// <summary>
        /// Initial value: ".\"'“”"
        /// </summary> 
        internal const string WORD_MATCHING_PUNCTUATION_MARKS_INIT = ".\"'“”";

        /// <summary>
        /// Punctuation marks that should be stripped from search phrase start/end when matching text.
        /// </summary>
        internal string search_wordMatchingPunctuationMarks = WORD_MATCHING_PUNCTUATION_MARKS_INIT;

        /// <summary>
        /// For <see cref="WordMatchingMode"/> options: DontMatch and SmartMatch - search phrase end is set to PARAGRAPH_END.
        /// </summary>
        internal const char PARAGRAPH_END_PUNCTUATION_MARK = '.';

        /// <summary>
        /// Unknown character replacement for text from Type 3 fonts without Encoding.
        /// </summary>
        protected string unknownchar = "?";

        /// <summary>
        /// Enable or disable auto removal of hyphens when using line adjustment.
        /// </summary>
        public bool AutoRemoveHyphenation = true;

        /// <summary>
        /// When set, images won't be included in extracted text by PDF.ToText methods.
        /// </summary>
        public bool GroupingObjectsSkipImages = true;

        /// <summary>
        /// Background color for images with transparency.
        /// </summary>
        public Color ImageBackgroundColor = Color.White;

        /// <summary>
        /// Case sensitive search in converted PDF.
        /// </summary>
        public bool search_casesensitive = false;

        /// <summary>
        /// Wheather to use regex or now.
        /// </summary>
        bool search_useregex = false;

        /// <summary>
        /// Build regex to find
        /// </summary>
        Regex search_regex;

        /// <summary>
        /// Full page text used for search.
        /// </summary>
        private StringBuilder search_fullPageText;

        /// <summary>
        /// Full page text as string used for search.
        /// </summary>
        private string search_fullPageTextCachedAsString;

        /// <summary>
        /// Holds records that are actual text.
        /// </summary>		
        private List<TextMapElementForSearch> search_fullPageTextObjectsIndexesMap;

        /// <summary>
        /// This is not thread safe variable// used for indexing
        /// </summary>
        private StringBuilder search_FoundText;

        /// <summary>
        /// Last found index
        /// </summary>
        private int search_lastFoundEndIndex = -1;

        /// <summary>
        /// String to find
        /// </summary>
        private string search_stringToFind = string.Empty;

        /// <summary>
        /// Word matching mode to use when using par
        /// </summary>
        public WordMatchingMode search_wordMatchingMode = WordMatchingMode.SmartMatch;

        /// <summary>
        /// Building text coordinates map can double memory usage, only build when needed
        /// </summary>
        internal bool search_EnableTextCoordinatesMapGeneration = false;

        /// <summary>
        /// Minimal number of columns for table to be detected as table.
        /// </summary>
        public int TableDetectionMinNumberOfColumns = 3;

        /// <summary>
        /// Minimal number of rows for table to be detected as table.
        /// </summary>
        public int TableDetectionMinNumberOfRows = 3;

        /// <summary>
        /// This defines how many invalid rows in table can be merged into one row by TableDetectionMaxNumberOfInvalidSubsequentRowsAllowed.
        /// This is result of multi-line row which are now going to be treated as single line row.
        /// </summary>
        internal int TableDetectionMaxNumberOfInvalidSubsequentRowsAllowed;

        /// <summary>
        /// Special option used to automatically separate tables on same page if this value is same or greater than number of line breaks between two tables.
        /// For example, if two tables are X lines appart then set it to that number to automatically separate tables.
        /// </summary>
        internal int TableDetectionMinNumberOfLinesBreaksBetweenTables;

        /// <summary>
        /// Last processed PDF row.
        /// </summary>
        protected int TableDetectionLastRowScanned = -1;

        private Regex Unreserved = new Regex("[0-9A-Za-z-_.!~*'()]");
        #endregion

        #region properties
        /// <summary>
        /// Gets value indicating whether HTML hyperlinks are detected.
        /// </summary>
        public bool DetectHyperlinks
        {
            get
            {
                return detecthyperlinks;
            }

            set
            {
                detecthyperlinks = value;
            }
        }
        private bool detecthyperlinks = true;

        public GraphicsTransformationQuality TextSmoothingMode
        {
            get { return _textSmoothingMode; }
            set
            {
                _textSmoothingMode = value;
            }
        }

        public GraphicsTransformationQuality VectorSmoothingMode
        {
            get { return _vectorSmoothingMode; }
            set
            {
                _vectorSmoothingMode = value;
            }
        }

        public GraphicsTransformationQuality ImageInterpolationMode
        {
            get { return _imageInterpolationMode; }
            set
            {
                _imageInterpolationMode = value;
            }
        }

        public void SetFileName(string newFileName)
        {
            // Only the base name without its extension is kept. An empty result leaves the
            // document's file name unchanged.
            newFileName = Path.GetFileNameWithoutExtension(newFileName);

            if (newFileName != "")
            {
                doc.ChangeFilename(newFileName);
            }
        }

        /// <summary>
        /// Gets or sets the supposed output page width.
        /// </summary>
        /// <remarks>
        /// This value, together with input document size,
        /// determinates scale factor.
        /// </remarks>
        public double OutputPageWidth
        {
            get
            {
                return outputpagewidth;
            }

            set
            {
                outputpagewidth = value;
                // Setting the output width recomputes the scale as the output width divided by the
                // page Width.
                ScaleFactor = outputpagewidth / Width;
            }
        }

        /// <summary>
        /// Gets or sets page scale factor.
        /// </summary>
        public double ScaleFactor
        {
            get
            {
                // Reading ScaleFactor averages three factors. It equals the value that was set
                // only while coordinatescalex and coordinatescaley have not been changed on their
                // own.
                return (coordinatescalex + coordinatescaley + fontscale) / 3;
            }

            // A margin is stored in PDF units, which is device units divided by the scale. When
            // the scale changes, the margin is turned back into device units with the old scale
            // and then divided by the new one, so its on-screen position stays the same. Example:
            // leftmargin 10 at scale 2 is 20 device units; with a new scale of 4 it becomes 5. A
            // value of -1 means unset, and it is never rescaled.
            set
            {
                if (leftmargin != -1)
                {
                    // was already set, convert to device coordinates.
                    leftmargin *= coordinatescalex;
                    // set new scale
                    coordinatescalex = value;
                    // convert back to pdf coordinates.
                    leftmargin /= coordinatescalex;
                }
                else
                {
                    // Set value.
                    coordinatescalex = value;
                }


                if (topmargin != -1)
                {
                    // was already set, convert to device coordinates.
                    topmargin *= coordinatescaley;
                    // set new scale
                    coordinatescaley = value;
                    // convert back to pdf coordinates.
                    topmargin /= coordinatescaley;
                }
                else
                {
                    // Set value.
                    coordinatescaley = value;
                }

                fontscale = value;
            }
        }

        /// <summary>
        /// Gets or Sets left margin.
        /// </summary>
        public double LeftMargin
        {
            get
            {
                return leftmargin;
            }

            // A negative value marks the margin unset (-1). Any other value is given in device
            // units and stored divided by the current x scale.
            set
            {
                if (value < 0)
                {
                    leftmargin = -1;
                }
                else
                {
                    leftmargin = value / coordinatescalex;
                }
            }
        }

        /// <summary>
        /// Gets or Sets top margin.
        /// </summary>
        public double TopMargin
        {
            get
            {
                return topmargin;
            }

            // Same rule as LeftMargin, but using the y scale.
            set
            {
                if (value < 0)
                {
                    topmargin = -1;
                }
                else
                {
                    topmargin = value / coordinatescaley;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 
        /// page has to be rotated to fit perfectly into output image.
        /// </summary>
        public bool AutoRotate
        {
            get
            {
                return autoRotate;
            }

            set
            {
                autoRotate = value;
                // The scale is recomputed because rotation can change which dimension Width
                // reports.
                ScaleFactor = outputpagewidth / Width;
            }
        }
        protected bool autoRotate = false;

        private double autoRotateAngle = 0;

        /// <summary>
        /// Gets or sets an extra offet used during rendering.
        /// </summary>
        public double ExtraOffset
        {
            get
            {
                return extrayoffset;
            }

            set
            {
                extrayoffset = value;
            }
        }

        /// <summary>
        /// Controls grouping of objects by each line.
        /// </summary>
        public bool EachLineDifferentGroup = false;

        /// <summary>
        /// Gets or sets a value indicating whether extracted text is unwrapped after convert procedure is run or not.
        /// </summary>
        protected bool _unwrapText = false;

        /// <summary>
        /// Gets or sets a value indicating whether extraction area must be calculated based on document crop box.
        /// </summary>
        public bool UseCropBox
        {
            get
            {
                return usecropbox;
            }

            // Turning the crop box on narrows the extraction area to the CropBox. Turning it off
            // widens the bounding box back out to the MediaBox. Setting the current value again
            // does nothing.
            set
            {
                if (value == usecropbox)
                {
                    return;
                }

                usecropbox = value;

                if (usecropbox)
                {
                    double[] cropbox = null;
                    // If the page has no /CropBox, only the direct /Parent is checked, not the
                    // whole ancestor chain. Arrays with fewer than 3 numbers are discarded.
                    if (Dictionary["/CropBox"] == null)
                    {
                        if (dict["/Parent"] != null)
                        {
                            int parent = PDFUtils.IntParseFast(dict["/Parent"].Split(new char[] { ' ' })[0]);
                            PDFDictionary d = doc.getDictionaryFromID(parent);

                            if (d["/CropBox"] != null)
                            {
                                string rs1 = doc.getObjectAsStringFromString(d["/CropBox"]);
                                cropbox = PDFUtils.PDFArrayToDoubleArray(rs1);
                                if (cropbox.Length < 3)
                                {
                                    cropbox = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        string crop = dict["/CropBox"];
                        PDFDictionary d1 = doc.getDictionaryFromString(crop);
                        if (d1 != null)
                        {
                            cropbox = d1[""] != null ? PDFUtils.PDFArrayToDoubleArray(d1[""]) : null;
                        }
                        else if (!String.IsNullOrEmpty(crop))
                        {
                            crop = doc.getObjectAsStringFromString(crop);
                            cropbox = PDFUtils.PDFArrayToDoubleArray(crop);
                        }
                        else
                        {
                            cropbox = null;
                        }
                    }

                    // The crop box is used only when it has exactly 4 numbers and differs from the
                    // current bounding box. In every other case usecropbox is set back to false,
                    // so the property reads false after the setter finishes.
                    if (cropbox != null)
                    {
                        if (cropbox.Length == 4)
                        {
                            if (cropbox[0] != boundingx0 ||
                                cropbox[1] != boundingy0 ||
                                cropbox[2] != boundingx1 ||
                                cropbox[3] != boundingy1)
                            {
                                // Under rotation, the upper corner is replaced by the extent of
                                // the rotated box: |sin|·h + |cos|·w and |cos|·h + |sin|·w.
                                // Example: at 90 degrees, a 612 x 792 corner becomes 792 x 612.
                                if (autoRotateAngle > 0)
                                {
                                    double t1 = Math.Abs(PDFUtils.Sind(AutoRotateAngle)) * cropbox[3] + Math.Abs(PDFUtils.Cosd(AutoRotateAngle)) * cropbox[2];
                                    double t2 = Math.Abs(PDFUtils.Cosd(AutoRotateAngle)) * cropbox[3] + Math.Abs(PDFUtils.Sind(AutoRotateAngle)) * cropbox[2];
                                    cropbox[2] = t1;
                                    cropbox[3] = t2;
                                }

                                // The crop box is intersected with the current extraction area, so
                                // it can only shrink it, never enlarge it.
                                extractionx0 = Math.Max(cropbox[0], extractionx0);
                                extractiony0 = Math.Max(cropbox[1], extractiony0);
                                extractionx1 = Math.Min(cropbox[2], extractionx1);
                                extractiony1 = Math.Min(cropbox[3], extractiony1);

                                CropExtractionRectangle = true;

                                return;
                            }
                        }
                    }
                    usecropbox = false;
                }
                else
                {
                    // The MediaBox comes from the page or from its direct /Parent. The bounding
                    // box is grown to cover both the MediaBox and the current extraction area.
                    double[] b = null;
                    string mediabox = Dictionary["/MediaBox"];
                    if (string.IsNullOrEmpty(mediabox))
                    {
                        string parentObject = dict["/Parent"];
                        if (!string.IsNullOrEmpty(parentObject))
                        {
                            PDFDictionary parent = doc.getDictionaryFromString(parentObject);
                            if (parent != null)
                            {
                                string mediaboxString = parent["/MediaBox"];
                                if (!string.IsNullOrEmpty(mediaboxString))
                                {
                                    mediaboxString = doc.getObjectAsStringFromString(mediaboxString);
                                    b = PDFUtils.PDFArrayToDoubleArray(mediaboxString);
                                }
                            }
                        }
                    }
                    else
                    {
                        mediabox = doc.getObjectAsStringFromString(mediabox);
                        b = PDFUtils.PDFArrayToDoubleArray(mediabox);
                    }

                    if (b != null)
                    {
                        if (b.Length == 4)
                        {
                            if (b[0] != boundingx0 ||
                                b[1] != boundingy0 ||
                                b[2] != boundingx1 ||
                                b[3] != boundingy1)
                            {
                                boundingx0 = Math.Min(b[0], extractionx0);
                                boundingy0 = Math.Min(b[1], extractiony0);
                                boundingx1 = Math.Max(b[2], extractionx1);
                                boundingy1 = Math.Max(b[3], extractiony1);
                            }
                        }
                    }
                }
            }
        }
        private bool usecropbox;

        /// <summary>
        /// Gets or sets a value indicating the source of extraction area. possible values are from-dictionary or from converter pparametrs.
        /// </summary>

        public bool FilterByExtractionAreaOnParsing;
        protected PDFUtils.ImageType imagetype = PDFUtils.ImageType.png;

        #endregion

        #region private fields	

        protected double extrayoffset = 0;

        internal ExtractionAreaUsageMode extractionAreaUsageMode = ExtractionAreaUsageMode.DefaultPDFConverter;

        /// <summary>
        /// Extracted raster images identifiers.
        /// </summary>
        protected List<int> ExtractedImages = new List<int>();

        /// <summary>
        /// Extracted raster inline images identifiers.
        /// </summary>
        protected List<int> ExtractedImagesInline = new List<int>();

        /// <summary>
        /// Supposed output page width.
        /// </summary>
        protected double outputpagewidth = 1024;

        bool saved_tcspace = true;
        bool saved_sortmiddle = true;
        bool saved_SeparateTextObjects = true;

        bool Cached_tcspace = true;
        bool Cached_sortmiddle = true;

        public bool CropExtractionRectangle = true;
        public double leftmargin = -1;
        public double topmargin = -1;

        public double coordinatescalex = 1;
        public double coordinatescaley = 1;
        protected double fontscale = 1;

        public System.Collections.Hashtable FontSubstitutionMap = new Hashtable();

        private bool Cached_SeparateTextObjects;

        public bool IsRendering = true;
        private bool Cached_DoExtractShadowLikeText;

        private double Width_cached;
        private double Height_cached;

        #endregion
        #region protected fields
        public double boundingx0;
        public double boundingy0;
        public double boundingx1;
        public double boundingy1;

        protected double bboxx0 = 0;
        protected double bboxy0 = 0;
        protected double bboxx1 = 0;
        protected double bboxy1 = 0;

        protected int offset;
        protected int objid;
        protected PDFDocument doc;
        protected PDFDictionary dict;
        public bool skipinvisibletext;
        protected PDFDictionary[] annots;
        public List<PDFRenderingSnapshot> contentstreamobjects;
        protected List<PDFRenderingSnapshot> parsedpageobjects;
        protected List<PDFRenderingSnapshot> normalizedpageobjects;
        protected ArrayList groupedpageobjects;
        protected int PageNumber = -1;
        protected Image StoredImage;

        /// <summary>
        /// Columns count encounterned in table header.
        /// First column is full (eg. "Team / Result" for result as in example below vs 
        /// two merged columns in HTML output.
        /// </summary>
        protected ArrayList tableHeaderColumns = new ArrayList();

        /// <summary>
        /// Tracks columns count per each row so language for automatic can be created.
        /// </summary>
        protected ArrayList RowColumnsCountArray = new ArrayList();

        /// <summary>
        /// Rectangles which fall into between table separators.
        /// </summary>
        internal List<RectangleF> tableSeparatorRectangles;
        #endregion

        ArrayList PageRowsPDFCoordinatesInfo;
        ArrayList TableArray;

        #region public methods
        /// <summary>
        /// Clears and drops every cached page-object list so large snapshot graphs can be
        /// collected. Calling it twice is harmless, because each list is checked for null first.
        /// </summary>
        public virtual void Dispose()
        {
            if (contentstreamobjects != null)
            {
                contentstreamobjects.Clear();
            }
            if (groupedpageobjects != null)
            {
                groupedpageobjects.Clear();
            }
            if (normalizedpageobjects != null)
            {
                normalizedpageobjects.Clear();
            }
            if (tableSeparatorRectangles != null)
            {
                tableSeparatorRectangles.Clear();
                tableSeparatorRectangles = null;
            }

            if (parsedpageobjects != null)
            {
                parsedpageobjects.Clear();
            }

            if (PageRowsPDFCoordinatesInfo != null)
            {
                PageRowsPDFCoordinatesInfo.Clear();
            }

            if (tableHeaderColumns != null)
            {
                tableHeaderColumns.Clear();
            }
            contentstreamobjects = null;
            groupedpageobjects = null;
            normalizedpageobjects = null;
            parsedpageobjects = null;
            PageRowsPDFCoordinatesInfo = null;

            if (TableArray != null)
            {
                this.TableArrayClear();
                TableArray = null;
            }

            if (tableHeaderColumns != null)
            {
                tableHeaderColumns.Clear();
                tableHeaderColumns = null;
            }

            if (ocrGeneratedTextSnapshots != null)
            {
                ocrGeneratedTextSnapshots.Clear();
                ocrGeneratedTextSnapshots = null;
            }
        }

        private void TableArrayClear()
        {
            if (TableArray != null)
            {
                // Each row list is cleared before the outer list, so no inner list stays reachable
                // through a copied reference.
                for (int i = TableArray.Count - 1; i >= 0; i--)
                {
                    ArrayList al = (ArrayList)TableArray[i];
                    al.Clear();
                    al = null;
                    TableArray[i] = null;
                }
                TableArray.Clear();
            }
            TableArray = null;
        }

		protected PDFConverterBase()
		{
		}

        /// <summary>
        /// Builds a converter for a form XObject, not a page. /Contents is overwritten to point at
        /// the form's own object, so the form's stream is parsed as page content.
        /// </summary>
        private PDFConverterBase(int formid, PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            dict = doc.getDictionaryFromID(formid);
            dict["/Contents"] = "[ " + formid + " 0 R ]";
            offset = doc.getOffsetFromID(formid);
            objid = formid;
            this.doc = doc;

            ExtractAnnotations = true;

            PageNumber = -1;

            string bbox = dict["/BBox"];
            bbox = doc.getObjectAsStringFromString(bbox);
            double[] box = PDFUtils.PDFArrayToDoubleArray(bbox);
            // /BBox corners are normalized with Min and Max so the box is ordered even if its
            // corners are listed reversed.
            boundingx0 = Math.Min(box[0], box[2]);
            boundingy0 = Math.Min(box[1], box[3]);         
            boundingy1 = Math.Max(box[1], box[3]);
            boundingx1 = Math.Max(box[0], box[2]);

            PageResetExtractionArea();

            // The scales are assigned directly, not through ScaleFactor, so the margins are not
            // rescaled and fontscale keeps its value.
            coordinatescalex = coordscalex;
            coordinatescaley = coordscaley;
        }
        #region Constructors
        protected PDFConverterBase(int objectID, PDFDocument doc)
        {
            this.doc = doc;

            if (doc.DocumentType == DocumentType.Image)
            {
                StoredImage = Image.FromFile(doc.filenameFullPath);
                boundingx1 = StoredImage.Width / StoredImage.HorizontalResolution * 72f;
                boundingy1 = StoredImage.Height / StoredImage.VerticalResolution * 72f;  
                autoRotateAngle = 0;
            }
            else
            {
                offset = doc.getOffsetFromID(objectID);
                objid = objectID;
                dict = doc.getDictionaryFromID(objectID);

                PDFDictionary page = dict;
                annots = getAnnots(doc, Dictionary);

                string size;
                if (page["/BBox"] != null)
                {
                    size = page["/BBox"];
                    size = size.Substring(1, size.Length - 2).Trim();
                    // Runs of spaces are collapsed so the split yields exactly the four numbers.
                    while (size.IndexOf("  ") > -1)
                        size = size.Replace("  ", " ");
                    string[] sizestrings = size.Split(new char[] { ' ' });
                    bboxx0 = PDFUtils.FloatParse(sizestrings[0]);
                    bboxy0 = PDFUtils.FloatParse(sizestrings[1]);
                    bboxx1 = PDFUtils.FloatParse(sizestrings[2]);
                    bboxy1 = PDFUtils.FloatParse(sizestrings[3]);
                    
                }

                // The MediaBox is inheritable, so the lookup walks up the /Parent chain until a
                // node has one. It stops at the root or at a node already seen, and size can still be null there.
                size = page["/MediaBox"];											// search the parrent, since the content does not contain a MediaBox
                HashSet<int> visited = new HashSet<int>();
                while (size == null)
                {
                    if (page["/Parent"] == null || !visited.Add(PDFUtils.IntParseFast(page["/Parent"].Split(new char[] { ' ' })[0])))
                        break;
                    int pid = PDFUtils.IntParseFast(page["/Parent"].Split(new char[] { ' ' })[0]);
                    PDFDictionary d2 = doc.getDictionaryFromID(pid);
                    size = d2["/MediaBox"];
                    page = d2;
                }

                size = doc.getObjectAsStringFromString(size);

                // If neither the page nor any ancestor gives a MediaBox, the box falls back to 595
                // x 842 points.
                if (!string.IsNullOrEmpty(size))
                {
                    float[] val = PDFUtils.PDFArrayToFloatArray(size);
                    boundingx0 = val[0];
                    boundingy0 = val[1];
                    boundingx1 = val[2];
                    boundingy1 = val[3];
                }
                else
                {
                    //default to A4
                    boundingx0 = 0;
                    boundingy0 = 0;
                    boundingx1 = 595;
                    boundingy1 = 842;
                }


                // Boxes may list their corners in any order. Sorting them here keeps x0 <= x1 and
                // y0 <= y1, which the extraction clamps and the crop-box comparison rely on.
                if (boundingy0 > boundingy1)
                {
                    double temp = boundingy0;
                    boundingy0 = boundingy1;
                    boundingy1 = temp;
                }
                if (boundingx0 > boundingx1)
                {
                    double temp = boundingx0;
                    boundingx0 = boundingx1;
                    boundingx1 = temp;
                }

                // /Rotate is read as a float and rounded to whole degrees. AutoRotate turns on
                // only for a nonzero angle.
                if (dict["/Rotate"] != null)
                {
                    AutoRotateAngle = (int)(Math.Round(PDFUtils.FloatParse(dict["/Rotate"])));
                    AutoRotate = (AutoRotateAngle != 0);
                }

                // The document-wide rotation is added on top of the page's own /Rotate, so the two
                // combine.
                if (doc.AutoRotate)
                {
                    AutoRotateAngle += doc.AutoRotateAngle;
                    AutoRotate = (Math.Abs(AutoRotateAngle) >= float.Epsilon);
                }
            }

            // ScaleFactor must be set after the box and rotation are known, because Width depends
            // on them. Example: the default output width of 1024 on a 612-point-wide page gives a
            // scale of about 1.673.
            float width = (float)OutputPageWidth;
            double scale = width / Width;

            PDFUtils.Deg2Rad(AutoRotateAngle);
            ScaleFactor = scale;

            // The extraction area is reset last, so it starts from the final normalized bounding
            // box.
            PageResetExtractionArea();
        }
        #endregion
        #region processed annotations
        /// <summary>
        /// Extracts the text of form controls found in the page annotations.
        /// </summary>
        protected virtual string ParseControlText()
        {
            StringBuilder buffer = new StringBuilder();

            // Only /Widget annotations are examined. Choice fields (/FT /Ch) produce text. Text,
            // button and checkbox fields are deliberately left out.
            foreach (PDFDictionary annotation in annots)
            {
                if (annotation.IsSubtype("/Widget"))
                {
                    if (annotation["/FT"] != null)
                    {
                        if (annotation["/FT"] == "/Ch")
                        {
                            ArrayList values = new ArrayList();

                            // could be with refs... expand
                            if (annotation["/Opt"] != null)
                            {
                                // /Opt may be an indirect reference such as "12 0 R". Only the
                                // object number before the first space is used to expand it.
                                string opt = annotation["/Opt"];
                                if (!PDFUtils.StartsWith(opt, '['))
                                {
                                    opt = doc.ExpandObject(PDFUtils.IntParseFast(opt.Split(new char[] { ' ' })[0]));
                                }

                                // This scans the parenthesized PDF strings in /Opt. A backslash
                                // and the character after it are copied together, so an escaped
                                // ")" does not end the string. A trailing backslash at the very
                                // end is copied alone.
                                bool open = false;
                                StringBuilder txt = new StringBuilder();
                                for (int i = 0; i < opt.Length; i++)
                                {
                                    char c = opt[i];
                                    if (!open && c == '(')
                                    {
                                        open = true;
                                    }
                                    else if (open)
                                    {
                                        if (c == ')')
                                        {
                                            // The collected text is added to the list as a string,
                                            // and the StringBuilder is then cleared and reused.
                                            values.Add(txt.ToString());
                                            txt.Length = 0;
                                            open = false;
                                        }
                                        else if (c == '\\')
                                        {
                                            txt.Append(c);
                                            if (i + 1 < opt.Length)
                                            {
                                                txt.Append(opt[i + 1]);
                                            }
                                            i++;
                                        }
                                        else
                                        {
                                            txt.Append(c);
                                        }
                                    }
                                }
                            }

                            string[] strvalues = new string[values.Count];

                            for (int i = 0; i < values.Count; i++)
                            {
                                // Each option is wrapped back in parentheses so StringReader
                                // decodes it as a PDF literal string, handling escapes and
                                // encoding.
                                strvalues[i] = doc.StringReader("(" + values[i] + ")");
                            }

                            // Output starts as "[ComboBox <name>]".
                            if (this.ExtractComboboxValues || this.ExtractCombobox || this.ExtractComboboxActions)
                            {
                                buffer.Append("[ComboBox");
                            }
                            if (this.ExtractCombobox)
                            {
                                if (annotation["/T"] != null)
                                {
                                    buffer.Append(" ");
                                    buffer.Append(doc.StringReader(annotation["/T"]));
                                }
                            }
                            if (this.ExtractComboboxValues || this.ExtractCombobox || this.ExtractComboboxActions)
                            {
                                buffer.Append("]");
                            }

                            if (this.ExtractComboboxValues)
                            {
                                // selected item.
                                if (annotation["/V"] != null)
                                {
                                    buffer.Append(" ");
                                    buffer.Append(doc.StringReader(annotation["/V"]));
                                }
                            }
                            // /I, the indices of the selected options, is used only when /V is
                            // missing. Indices outside the options list are skipped rather than
                            // throwing.
                            if (this.ExtractComboboxValues)
                            {
                                if (annotation["/V"] == null)
                                {
                                    if (annotation["/I"] != null)
                                    {
                                        string optindex = annotation["/I"];
                                        if (!PDFUtils.StartsWith(optindex, '['))
                                        {
                                            optindex = doc.ExpandObject(PDFUtils.IntParseFast(optindex.Split(new char[] { ' ' })[0]));
                                        }

                                        // Strips the surrounding brackets before the indices are
                                        // split on spaces. Empty pieces are dropped, so runs of
                                        // spaces are harmless.
                                        optindex = optindex.Substring(1, optindex.Length - 2).Trim();


                                        foreach (string i in optindex.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                                        {
                                            int selectedIndex = PDFUtils.IntParseFast(i);
                                            if (selectedIndex < 0 || selectedIndex >= strvalues.Length)
                                            {
                                                continue;
                                            }
                                            buffer.Append(" ");
                                            buffer.Append(strvalues[selectedIndex]);
                                        }
                                    }
                                }
                            }

                            // Every option follows on its own CRLF-separated line, after the
                            // selected value.
                            if (this.ExtractCombobox)
                            {
                                // Print all items.
                                foreach (string val in strvalues)
                                {
                                    buffer.Append("\r\n");
                                    buffer.Append(val);
                                }
                            }
                            if (this.ExtractComboboxActions)
                            {
                                if (annotation["/AP"] != null)
                                {
                                    buffer.Append("\r\n");
                                    buffer.Append(parseAP(annotation["/AP"]));
                                }
                            }
                        }
                        else if (annotation["/FT"] == "/Tx")
                        {
                            // Text edit box is ignored inside forms.
                        }
                        else if (annotation["/FT"] == "/Btn")
                        {
                            if (annotation["/AP"] != null)
                            {
                                if (annotation["/AP"].IndexOf("/Yes") > -1) // Checkbox.
                                {
                                    // Checkboxes inside forms are ignored.
                                }
                                else if (annotation["/Ff"] != null)
                                {
                                    // Bit 17 of /Ff, mask 1 << 16, marks a pushbutton.
                                    if ((PDFUtils.IntParseFast(annotation["/Ff"]) & (1 << 16)) != 0)
                                    {
                                        // Pushbutton inside form is ignored.
                                    }
                                }
                                else
                                {
                                    // Button inside form is ignored.
                                }
                            }
                            else
                            {
                                // This is a language selection control like TH's form.
                            }
                        }
                    }
                    else if (annotation["/Parent"] != null)
                    {
                        string parentid = annotation["/Parent"];
                        parentid = parentid.Split(new char[] { ' ' })[0];
                        PDFDictionary parent = doc.getDictionaryFromID(PDFUtils.IntParseFast(parentid));
                        if (parent["/Ff"] != null)
                        {
                            // Bit 16 of /Ff, mask 1 << 15, marks a radio button.
                            bool isRadio = (PDFUtils.IntParseFast(parent["/Ff"]) & (1 << 15)) != 0;
                        }
                    }
                }

                // Each annotation's output is made to end with CRLF, so the entries for separate
                // controls do not run together.
                if (buffer.Length > 0)
                {
                    if (!PDFUtils.EndsWithCRLF(buffer))
                    {
                        buffer.Append("\r\n");
                    }
                }
            }

            return buffer.ToString();
        }
        protected string parseAP(string ap)
        {
            return parseAP(ap, "");
        }
        #endregion
        #endregion
    }
    #endregion
}
