/*
 * Turns a loaded document page into OCR results and text. GetOCRObjects renders a page and cuts it
 * into recognition areas. It runs the configured image filters and optional orientation detection
 * on each area, picks a Tesseract 3 or 4 engine from the language data files, and collects each
 * recognized object with bounds, text, confidence and color. GetText calls GetOCRObjects page by
 * page and builds either layout-preserving text with padded spaces and blank rows, or plain joined
 * lines, then applies corrections and optional unindenting. The JSON, XML and save methods
 * serialize or write those results, and a document must be loaded before any of them is called.
 */
namespace ByteScout.TextRecognition
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using PDFCore.Converter;

    using Tesseract;

    /// <summary>
    /// The text recognizer.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class TextRecognizer : BaseRecognizer
    {
        /// <summary>
        /// Gets or sets the COM helpers.
        /// </summary>
        /// <value>
        /// The COM helpers.
        /// </value>
        public ComHelpers ComHelpers { get; private set; }

        /// <summary>
        /// GetText writes this after each page's text through AppendLine, so every page is followed
        /// by the separator and a line break. The final TrimEnd in GetText strips trailing
        /// whitespace after the last page, so with the default newline separator nothing follows
        /// the last page.
        /// </summary>
        private string pageSeparator = Environment.NewLine;

        /// <summary>
        /// Gets or sets the page separator.
        /// </summary>
        /// <value>
        /// The page separator.
        /// </value>
        public string PageSeparator
        {
            get { return this.pageSeparator; }
            set { this.pageSeparator = value; }
        }

        /// <summary>
        /// GetOCRObjects reads these areas for every page. When the list is empty, the whole
        /// rendered page is recognized as one area instead.
        /// </summary>
        private RecognitionAreaList recognitionAreas = new RecognitionAreaList();

        /// <summary>
        /// Gets or sets the recognition areas.
        /// </summary>
        /// <value>
        /// The recognition areas.
        /// </value>
        public RecognitionAreaList RecognitionAreas
        {
            get { return this.recognitionAreas; }
            set { this.recognitionAreas = value; }
        }

        /// <summary>
        /// Search and replace rules that GetText runs over the finished text in list order, each on
        /// the output of the one before. They see page separators and any evaluation notice as well
        /// as the recognized text.
        /// </summary>
        private CorrectionList corrections = new CorrectionList();

        /// <summary>
        /// Gets or sets the corrections.
        /// </summary>
        /// <value>
        /// The corrections.
        /// </value>
        public CorrectionList Corrections
        {
            get { return this.corrections; }
            set { this.corrections = value; }
        }

        /// <summary>
        /// Filters run in list order by GetOCRObjects on each area bitmap and by
        /// GetPreprocessedPageBitmap on the whole page. An entry whose type has no case in those
        /// switches is skipped without error.
        /// </summary>
        private ImagePreprocessingFilterList imagePreprocessingFilters = new ImagePreprocessingFilterList();

        /// <summary>
        /// Gets the image preprocessing filters.
        /// </summary>
        /// <value>
        /// The image preprocessing filters.
        /// </value>
        public ImagePreprocessingFilterList ImagePreprocessingFilters
        {
            get { return this.imagePreprocessingFilters; }
            // The setter is internal, so outside callers can change the list's contents but cannot
            // replace the list itself.
            internal set { this.imagePreprocessingFilters = value; }
        }

        /// <summary>
        /// When set, each area bitmap is checked for orientation after filtering and turned upright
        /// before recognition. For any engine other than version 3, GetOCRObjects then requires
        /// osd.traineddata in the language data folder.
        /// </summary>
        private bool autoDetectPageRotation;

        /// <summary>
        /// Gets or sets a value indicating whether [automatic detect page rotation].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic detect page rotation]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoDetectPageRotation
        {
            get { return this.autoDetectPageRotation; }
            set { this.autoDetectPageRotation = value; }
        }

        /// <summary>
        /// Selects the GetText path. True rebuilds the layout from word boxes with padded spaces
        /// and blank rows; false joins engine lines with single spaces or line breaks. It also
        /// gates TrimLeadingSpaces.
        /// </summary>
        private bool keepTextFormatting = true;

        /// <summary>
        /// Gets or sets a value indicating whether to [keep text formatting].
        /// </summary>
        /// <value>
        /// <c>true</c> if text should be formatted; otherwise, <c>false</c>.
        /// </value>
        public bool KeepTextFormatting
        {
            get { return this.keepTextFormatting; }
            set { this.keepTextFormatting = value; }
        }

        /// <summary>
        /// Read only on the layout path of GetText. There it can keep a line that ends past three
        /// quarters of the page width on the same text row as the next line.
        /// </summary>
        private bool unwrapParagraphs;

        /// <summary>
        /// Gets or sets a value indicating whether to [unwrap paragraphs.
        /// </summary>
        /// <value>
        /// <c>true</c> if paragraphs should be unwrapped; otherwise, <c>false</c>.
        /// </value>
        public bool UnwrapParagraphs
        {
            get { return this.unwrapParagraphs; }
            set { this.unwrapParagraphs = value; }
        }

        /// <summary>
        /// Takes effect only when KeepTextFormatting is also true. It then removes the smallest
        /// number of leading spaces found on any non-empty line from every line.
        /// </summary>
        private bool trimLeadingSpaces;

        /// <summary>
        /// Gets or sets a value indicating whether to [trim leading spaces].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [trim leading spaces]; otherwise, <c>false</c>.
        /// </value>
        public bool TrimLeadingSpaces
        {
            get { return this.trimLeadingSpaces; }
            set { this.trimLeadingSpaces = value; }
        }

        /// <summary>
        /// Copied onto the engine's WhiteList at the start of every GetOCRObjects call, so a change
        /// takes effect on the next recognition.
        /// </summary>
        private string whiteList;

        /// <summary>
        /// Gets or sets the list of characters, that can be recognized.
        /// </summary>
        /// <value>
        /// The white list.
        /// </value>
        public string WhiteList
        {
            get { return this.whiteList; }
            set { this.whiteList = value; }
        }

        /// <summary>
        /// Copied onto the engine's BlackList at the start of every GetOCRObjects call, alongside
        /// WhiteList.
        /// </summary>
        private string blackList;

        /// <summary>
        /// Gets or sets the list of characters, that can NOT be recognized.
        /// </summary>
        /// <value>
        /// The black list.
        /// </value>
        public string BlackList
        {
            get { return this.blackList; }
            set { this.blackList = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextRecognizer" /> class.
        /// </summary>
        public TextRecognizer()
        {
            // Both constructors go through Init, so ComHelpers exists whichever constructor is
            // used.
            this.Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextRecognizer" /> class.
        /// </summary>
        /// <param name="registrationName">Name of the registration.</param>
        /// <param name="registrationKey">The registration key.</param>
        public TextRecognizer(string registrationName, string registrationKey) : base(registrationName, registrationKey)
        {
            // Registration data reaches the base constructor first; Init runs after it.
            this.Init();
        }

        /// <summary>
        /// Initializes data, that can not be initialized via class field initializers.
        /// </summary>
        private void Init()
        {
            // ComHelpers receives this instance, and a field initializer cannot reference this, so
            // it is created here rather than beside the other fields.
            this.ComHelpers = new ComHelpers(this);
        }

        /// <summary>
        /// Serializes with indentation and a DefaultContractResolver, so property names appear
        /// exactly as declared on the types.
        /// </summary>
        internal static string ToJson(object input)
        {
            return JsonConvert.SerializeObject(input, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
        }

        internal static string ToXml(object input)
        {
            // The object is serialized to JSON first and then converted into an XML document whose
            // root element is named OCRObject. The XML therefore follows the JSON shape property
            // by property.
            var jsonDoc =
             JsonConvert.DeserializeXmlNode(
                    JsonConvert.SerializeObject(input, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                    {
                        ContractResolver = new DefaultContractResolver()
                    }),
                    "OCRObject");
            // The XmlTextWriter writes indented XML into the StringWriter, and the string is read
            // back before either writer is disposed.
            using (StringWriter stringWriter = new StringWriter())
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter) { Formatting = System.Xml.Formatting.Indented })
            {
                jsonDoc.Save(xmlTextWriter);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Gets the OCR objects.
        /// </summary>
        /// <param name="pageIndex">Zero-based page index.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns></returns>
        public OCRObjectList GetOCRObjects(int pageIndex, OCRObjectType objectType = OCRObjectType.Word)
        {
            // Fails before any engine or language file is touched. pageIndex must lie from 0 to
            // PageCount - 1.
            if (!this.IsDocumentLoaded)
                throw new TextRecognizerException("Please load the document first");

            if (pageIndex < 0 || pageIndex >= this.PageCount)
                throw new IndexOutOfRangeException("pageIndex is out of range");

            this.CheckOCRComponents();

            // Trailing slashes are removed so the tessdata suffix test and Path.Combine behave the
            // same whether or not the folder was given with a trailing separator.
            string ocrLanguageDataFolder = this.OCRLanguageDataFolder.TrimEnd('\\', '/');
            // The engine version comes from the language files themselves. A result of 0, meaning
            // no listed language file was found, falls into the non-3 branches below, as version 4
            // does.
            int engineVersion = DetectEngineVersionBasedOnFileNameLocationAndContent(this.OCRLanguage, this.OCRLanguageDataFolder);
            if (engineVersion == 3)
            {
                // This is a case-sensitive suffix test on the trimmed folder path.
                if (!ocrLanguageDataFolder.EndsWith("tessdata"))
                    throw new TextRecognizerException($"Tesseract 3.x engine requires that the language file or files are located in tessdata folder.");
            }
            else
            {
                // Orientation detection needs osd.traineddata next to the language files. It is
                // checked up front so the failure comes before any page is rendered.
                if (this.AutoDetectPageRotation)
                {
                    if (!File.Exists(Path.Combine(ocrLanguageDataFolder, "osd.traineddata")))
                    {
                        throw new TextRecognizerException($"File osd.traineddata is not found in {ocrLanguageDataFolder}. OCRLanguageDataFolder property should point to the tessdata folder.\r\n\r\nYou can download it from https://downloads.example/dictionaries/osd.traineddata");
                    }
                }
            }

            // Collects objects from every area: in area order, then in the order the engine
            // returns them.
            OCRObjectList result = new OCRObjectList();

            // The finally block at the end of this try disposes the engine once recognition ends,
            // whether normally or by exception.
            TesseractEngine ocr = null;
            // One generator serves every area and object in this call for the evaluation
            // replacement below.
            Random rand = new Random();
            try
            {
                if (engineVersion == 3)
                {
                    // The version 3 engine takes only the folder.
                    ocr = new Tesseract3Engine(ocrLanguageDataFolder);
                }
                else
                {
                    // The other engine also receives MaximizeCPUUtilization.
                    ocr = new Tesseract4Engine(ocrLanguageDataFolder, this.MaximizeCPUUtilization);
                }

                ocr.WhiteList = this.WhiteList;
                ocr.BlackList = this.BlackList;

                // The page is rendered once and shared by all areas. Each area bitmap is drawn
                // into a new bitmap, so disposing the page at the end of this block leaves the
                // area bitmaps unaffected.
                using (var pageBitmap = this.RenderPage(pageIndex))
                {
                    var areas = this.RecognitionAreas.GetGenericList();

                    // With no configured areas, one area covering the full rendered page with
                    // automatic content type is used. Its rotation value is applied through the
                    // cast in GetAreaBitmap.
                    if (areas.Count == 0)
                    {
                        areas.Add(new RecognitionArea(0, 0, pageBitmap.Width, pageBitmap.Height, AreaRotation.Rotate180FlipXY, OCRProposedContentType.Auto));
                    }

                    foreach (var area in areas)
                    {
                        // A new bitmap owned by this iteration and disposed in the inner finally.
                        var bitmap = GetAreaBitmap(pageBitmap, area);

                        // Pixel rows are captured before any filter or rotation runs. Color
                        // sampling later works from this unfiltered area image, not from the
                        // processed bitmap.
                        uint[][] verticalDistribution = BaseRecognizer.ToPixelRows(bitmap);
                        // Stays 0 unless orientation detection rotates the bitmap below.
                        int autoRotationAngle = 0;

                        try
                        {
                            // Each tool takes the bitmap by ref and may replace it. The inner
                            // finally therefore disposes whatever bitmap the variable holds after
                            // the whole chain.
                            foreach (ImageFilter filter in this.ImagePreprocessingFilters)
                            {
                                switch (filter.Type)
                                {
                                // Each case casts Parameters to the options type of its filter. A
                                // mismatched options object throws InvalidCastException and aborts
                                // recognition of the page.
                                case ImageProcessingFilterType.Deskew:
                                    DeskewTool.DeskewImage(ref bitmap, ((DeskewFilterOptions)filter.Parameters).MinAngle);
                                    break;

                                case ImageProcessingFilterType.Dilate:
                                    DilateTool.Dilate(ref bitmap);
                                    break;

                                case ImageProcessingFilterType.RemoveVerticalLines:
                                    LineRemovalTool.RemoveLines(ref bitmap, true);
                                    break;

                                case ImageProcessingFilterType.RemoveHorizontalLines:
                                    LineRemovalTool.RemoveLines(ref bitmap, false);
                                    break;

                                case ImageProcessingFilterType.Median:
                                    // The same block size is passed for width and height, giving a
                                    // square window.
                                    var size = ((MedianFilterOptions)filter.Parameters).BlockSize;
                                    MedianTool.Median(ref bitmap, size, size);
                                    break;

                                case ImageProcessingFilterType.Gamma:
                                    var gamma = ((GammaFilterOptions)filter.Parameters).Gamma;
                                    GammaTool.Gamma(ref bitmap, gamma);
                                    break;

                                case ImageProcessingFilterType.Contrast:
                                    var contrast = ((ContrastFilterOptions)filter.Parameters).Contrast;
                                    ContrastTool.Contrast(ref bitmap, contrast);
                                    break;

                                case ImageProcessingFilterType.Grayscale:
                                    GrayscaleTool.Grayscale(ref bitmap);
                                    break;

                                case ImageProcessingFilterType.Invert:
                                    InvertTool.Invert(ref bitmap);
                                    break;

                                case ImageProcessingFilterType.Scale:
                                    var scaleFactor = ((ScaleFilter)filter.Parameters).ScaleFactor;

                                    // A factor equal to 1 within double.Epsilon skips the resize
                                    // entirely.
                                    if (Math.Abs(scaleFactor - 1) > double.Epsilon)
                                        ScaleTool.Scale(ref bitmap, scaleFactor, ((ScaleFilter)filter.Parameters).InterpolationMode);

                                    break;

                                case ImageProcessingFilterType.Fit:
                                    var info = (FitFilter)filter.Parameters;
                                    // Only bitmaps with a side above MaxSideLength are shrunk,
                                    // scaling the longer side down to that length. Example: 4000 x
                                    // 3000 with MaxSideLength 2000 gives 2000 / 4000 = 0.5, so the
                                    // result is 2000 x 1500. A square bitmap takes the height
                                    // branch.
                                    if (bitmap.Width > info.MaxSideLength || bitmap.Height > info.MaxSideLength)
                                    {
                                        double fitScale;
                                        if (bitmap.Width > bitmap.Height)
                                        {
                                            fitScale = ((float)info.MaxSideLength) / (float)bitmap.Width;
                                        }
                                        else
                                        {
                                            fitScale = ((float)info.MaxSideLength) / (float)bitmap.Height;
                                        }

                                        if (Math.Abs(fitScale - 1) > double.Epsilon)
                                            ScaleTool.Scale(ref bitmap, fitScale, ((FitFilter)filter.Parameters).InterpolationMode);
                                    }

                                    break;
                                }
                            }

                            if (AutoDetectPageRotation)
                            {
                                PageRotation detectedOrientation;
                                float detectedScriptConfidence;

                                ocr.DetectOrientation(bitmap, this.OCRLanguageDataFolder, this.OCRLanguage, out detectedOrientation, out detectedScriptConfidence);

                                // The rotation is applied only when the page is not already
                                // upright and the reported script confidence is at least 5. Lower
                                // confidence leaves the bitmap as filtered.
                                if (detectedOrientation != PageRotation.Up && detectedScriptConfidence >= 5.0f)
                                {
                                    switch (detectedOrientation)
                                    {
                                    // Left is fixed by a 270 degree turn, Down by 180 and Right by
                                    // 90. The angle is recorded for color sampling, because the
                                    // captured pixel rows are unrotated.
                                    case PageRotation.Left:
                                        bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                        autoRotationAngle = 270;
                                        break;

                                    case PageRotation.Down:
                                        bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                        autoRotationAngle = 180;
                                        break;

                                    case PageRotation.Right:
                                        bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                        autoRotationAngle = 90;
                                        break;
                                    }
                                }
                            }

                            Bytescout.PDFExtractor.OCRExtension.OCRData[] recognizedObjects = null;
                            // The two engine branches differ only in the enum types they map to
                            // and in the engine cast. Both must be kept in step when a new object
                            // or content type is added.
                            if (engineVersion == 3)
                            {
                                // Maps the requested object granularity to the engine's page
                                // iteration level. An unknown value throws before any recognition
                                // runs.
                                var pageIterationLevel = Tesseract.PageIteratorLevel.Symbol;
                                switch (objectType)
                                {
                                case OCRObjectType.Paragraph:
                                    pageIterationLevel = Tesseract.PageIteratorLevel.Para;
                                    break;

                                case OCRObjectType.Block:
                                    pageIterationLevel = Tesseract.PageIteratorLevel.Block;
                                    break;

                                case OCRObjectType.Line:
                                    pageIterationLevel = Tesseract.PageIteratorLevel.TextLine;
                                    break;

                                case OCRObjectType.Word:
                                    pageIterationLevel = Tesseract.PageIteratorLevel.Word;
                                    break;

                                case OCRObjectType.Symbol:
                                    pageIterationLevel = Tesseract.PageIteratorLevel.Symbol;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException(nameof(objectType), objectType, null);
                                }

                                // Maps the area's proposed content type to a page segmentation
                                // mode, for example SingleLine for a one-line field.
                                var pageSegMode = Tesseract.PageSegMode.Auto;
                                switch (area.ProposedContentType)
                                {
                                case OCRProposedContentType.Auto:
                                    pageSegMode = Tesseract.PageSegMode.Auto;
                                    break;

                                case OCRProposedContentType.SingleBlock:
                                    pageSegMode = Tesseract.PageSegMode.SingleBlock;
                                    break;

                                case OCRProposedContentType.SingleLine:
                                    pageSegMode = Tesseract.PageSegMode.SingleLine;
                                    break;

                                case OCRProposedContentType.SingleWord:
                                    pageSegMode = Tesseract.PageSegMode.SingleWord;
                                    break;

                                case OCRProposedContentType.SingleCharacter:
                                    pageSegMode = Tesseract.PageSegMode.SingleChar;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException();
                                }

                                // The cast matches the constructor chosen above for engineVersion
                                // 3.
                                recognizedObjects = ((Tesseract3Engine)ocr).ProcessBitmap(bitmap, this.OCRLanguage, pageSegMode, pageIterationLevel);
                            }
                            else
                            {
                                // Same mappings as the version 3 branch, but to the separate
                                // Tesseract4 enum types.
                                var pageIterationLevel = Tesseract4.PageIteratorLevel.Symbol;
                                switch (objectType)
                                {
                                case OCRObjectType.Paragraph:
                                    pageIterationLevel = Tesseract4.PageIteratorLevel.Para;
                                    break;

                                case OCRObjectType.Block:
                                    pageIterationLevel = Tesseract4.PageIteratorLevel.Block;
                                    break;

                                case OCRObjectType.Line:
                                    pageIterationLevel = Tesseract4.PageIteratorLevel.TextLine;
                                    break;

                                case OCRObjectType.Word:
                                    pageIterationLevel = Tesseract4.PageIteratorLevel.Word;
                                    break;

                                case OCRObjectType.Symbol:
                                    pageIterationLevel = Tesseract4.PageIteratorLevel.Symbol;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException(nameof(objectType), objectType, null);
                                }
                                Tesseract4.PageSegMode pageSegMode = Tesseract4.PageSegMode.Auto;
                                switch (area.ProposedContentType)
                                {
                                case OCRProposedContentType.Auto:
                                    pageSegMode = Tesseract4.PageSegMode.Auto;
                                    break;

                                case OCRProposedContentType.SingleBlock:
                                    pageSegMode = Tesseract4.PageSegMode.SingleBlock;
                                    break;

                                case OCRProposedContentType.SingleLine:
                                    pageSegMode = Tesseract4.PageSegMode.SingleLine;
                                    break;

                                case OCRProposedContentType.SingleWord:
                                    pageSegMode = Tesseract4.PageSegMode.SingleWord;
                                    break;

                                case OCRProposedContentType.SingleCharacter:
                                    pageSegMode = Tesseract4.PageSegMode.SingleChar;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException();
                                }

                                // Used for version 4 and also for version 0, when no language file
                                // was found.
                                recognizedObjects = ((Tesseract4Engine)ocr).ProcessBitmap(bitmap, this.OCRLanguage, pageSegMode, pageIterationLevel);
                            }

                            foreach (var recognizedObject in recognizedObjects)
                            {
                                // Trailing whitespace is trimmed before the length test and before
                                // storing the text.
                                string text = recognizedObject.Text.TrimEnd();

                                // When not registered, about one in ten non-empty objects
                                // (rand.Next(100) below 10) has its text overwritten by a fixed
                                // notice. If the text is at least as long as the notice, the
                                // notice replaces its leading characters and the rest is kept;
                                // otherwise the whole text becomes the notice.
                                if (text.Length > 0 && !this.licenseState.IsRegistered && rand.Next(100) < 10)
                                {
                                    string referenceText = "If you need OCR functions just reach out to us https://support.example/questions";

                                    if (text.Length >= referenceText.Length)
                                        text = referenceText + text.Substring(referenceText.Length);
                                    else
                                        text = referenceText;
                                }

                                // Color is computed from the rows captured before filtering, using
                                // the object bounds and the auto-rotation angle.
                                recognizedObject.Color = BaseRecognizer.GetDominantColor(verticalDistribution, recognizedObject.Bounds, autoRotationAngle);

                                // Bounds are stored as the engine reports them for the processed
                                // area bitmap. No area offset or filter scaling is undone here.
                                result.Add(
                                    objectType,
                                    recognizedObject.Bounds.X,
                                    recognizedObject.Bounds.Y,
                                    recognizedObject.Bounds.Width,
                                    recognizedObject.Bounds.Height,
                                    text,
                                    recognizedObject.Confidence,
                                    recognizedObject.Color);
                            }
                        }
                        finally
                        {
                            // Frees the area bitmap even when a filter, detection or recognition
                            // throws.
                            bitmap.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // Releases the engine after all areas are done or after the first failure.
                ocr.Dispose();
            }

            // Runs once per call, only after every area has been recognized and the engine freed.
            // An exception anywhere above skips it.
            this.licenseState.SmallPagesLeftCorrection(1);

            return result;
        }

        /// <summary>
        /// Detects Tesseract engine version based on files located in OCR language data folder.
        /// It is not very fast as it reads the first byte of files with language data. So don't call it too often.
        /// </summary>
        /// <param name="ocrLanguage">Language id, e.g. English.</param>
        /// <param name="ocrLanguageDataFolder">Path to folder with language data, e.g. C:\Program Files\ByteScout TextRecognizer SDK\tessdata.</param>
        private static int DetectEngineVersionBasedOnFileNameLocationAndContent(string ocrLanguage, string ocrLanguageDataFolder)
        {
            // Detect version by OCRLanguageDataFolder (e.g. C:\Program Files\ByteScout TextRecognizer SDK\tessdata)
            // If one of the files in folder with language data (like eng.traineddata) has version number label as first byte than this a Tesseract 4 language data
            string[] ocrLanguages = ocrLanguage.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);

            // 0 means no language file has been seen yet. The first existing file sets the
            // version, and every later file must agree with it.
            int engineVersion = 0;
            // Languages come from splitting on '+', so "eng+deu" checks eng.traineddata and then
            // deu.traineddata in the folder. Empty entries such as those from "++" are dropped by
            // the split.
            foreach (string language in ocrLanguages)
            {
                string language1DataFilePath = Path.Combine(ocrLanguageDataFolder, $"{language}.traineddata");
                // Missing files are skipped rather than treated as errors.
                if (!File.Exists(language1DataFilePath))
                    continue;

                using (FileStream fs = File.OpenRead(language1DataFilePath))
                {
                    // Only the first byte is read. A value of 24 marks version 4, and any other
                    // byte, or end of file (-1) on an empty file, marks version 3.
                    int fileVersion = (fs.ReadByte() == 24) ? 4 : 3;
                    // A mix of version 3 and 4 files in one language list is rejected, since one
                    // engine has to load all of them.
                    if (engineVersion != 0 && engineVersion != fileVersion)
                    {
                        throw new TextRecognizerException($"Some of the files Tesseract OCR engine is using for language detection contain information for Tesseract 4 while some are for Tesseract 3. Please make sure either all language files have Tesseract 3 or Tesseract 4 compatible data.");
                    }

                    engineVersion = fileVersion;
                }
            }

            // Returns 3, 4, or 0 when none of the listed files exist.
            return engineVersion;
        }

        /// <summary>
        /// Gets the OCR objects, serialized as JSON string
        /// </summary>
        /// <param name="pageIndex">Page index.</param>
        /// <param name="objectType">The type of the objects to retrieve.</param>
        /// <returns>OCR objects as JSON</returns>
        public string GetOCRObjectsAsJSON(int pageIndex, OCRObjectType objectType)
        {
            // Runs a full recognition on every call; nothing is cached between calls.
            OCRObjectList ocrObjects = this.GetOCRObjects(pageIndex, objectType);
            return ToJson(ocrObjects);
        }

        /// <summary>
        /// Saves the OCR objects JSON to file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="pageIndex">Zero-based page index.</param>
        /// <param name="objectType">Type of the object to retrieve.</param>
        public void SaveOCRObjectsAsJSON(string fileName, int pageIndex, OCRObjectType objectType)
        {
            // Overwrites any existing file. File.WriteAllText without an encoding writes UTF-8
            // without a byte order mark.
            File.WriteAllText(fileName, this.GetOCRObjectsAsJSON(pageIndex, objectType));
        }

        /// <summary>
        /// Gets the list of OCR objects retrieved from the document page, serialized as XML document.
        /// </summary>
        /// <param name="pageIndex">Zero-based page index.</param>
        /// <param name="objectType">Type of the object to retrieve.</param>
        /// <returns></returns>
        public string GetOCRObjectsAsXML(int pageIndex, OCRObjectType objectType)
        {
            // The container gives the list a named Objects property, which becomes the Objects
            // element under the OCRObject root.
            return ToXml(new OCRObjectsContainer { Objects = this.GetOCRObjects(pageIndex, objectType) });
        }

        /// <summary>
        /// Saves the OCR objects retrieved from the document page to text file, serialized as string XML document.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="pageIndex">Zero-based page index.</param>
        /// <param name="objectType">Type of the objects to retrieve.</param>
        public void SaveOCRObjectsAsXML(string fileName, int pageIndex, OCRObjectType objectType)
        {
            // Overwrites any existing file with the XML string.
            File.WriteAllText(fileName, this.GetOCRObjectsAsXML(pageIndex, objectType));
        }

        /// <summary>
        /// Gets text, recognized from the loaded document pages specified by pages index range.
        /// </summary>
        /// <param name="startPage">Zero-based page index, of the first page to retrieve text from.</param>
        /// <param name="endPage">Zero-based page index, of the last page to retrieve text from. If -1 is specified than
        /// this parameter will be set to the index of the last page of the document.</param>
        /// <returns></returns>
        public string GetText(int startPage = 0, int endPage = -1)
        {
            // Bounds are checked only after the loaded check, because PageCount is needed for
            // clamping.
            if (!this.IsDocumentLoaded)
                throw new TextRecognizerException("Please load the document first");

            // Out-of-range bounds are clamped rather than rejected. A negative start becomes 0,
            // and a negative or too large end becomes the last page: with PageCount 5, endPage -1
            // or 9 both give 4.
            if (startPage < 0)
                startPage = 0;

            if (endPage < 0 || endPage > this.PageCount - 1)
                endPage = this.PageCount - 1;

            // Only a start past the clamped end throws. With PageCount 0 the end becomes -1, so
            // any start throws here.
            if (startPage > endPage)
                throw new IndexOutOfRangeException("startPage can't gram than endPage");

            StringBuilder builder = new StringBuilder();
            // Both paths produce, per page: page text, the evaluation notice when unregistered,
            // then the separator.
            if (this.KeepTextFormatting)
            {
                for (int i = startPage; i <= endPage; i++)
                {
                    StringBuilder pageTextBuilder = new StringBuilder();

                    // Words rather than lines are fetched so spacing can be rebuilt from their
                    // boxes. They are sorted first because the grouping below compares each word
                    // only with the one just before it.
                    OCRObjectList recognizedWords = this.GetOCRObjects(i, OCRObjectType.Word);
                    recognizedWords.SortWithTolerance(0.2f, 0.5f);

                    // The rightmost word edge on the page sets the horizontal scale.
                    int maxTextX = 0;
                    foreach (OCRObject word in recognizedWords)
                    {
                        maxTextX = Math.Max(maxTextX, word.X + word.Width);
                    }

                    Size pageSize = this.GetPageSize(i);
                    // Portrait pages are given 110 character columns across the text width,
                    // landscape pages 160.
                    int maxLength = pageSize.Width < pageSize.Height ? 110 : 160;

                    // Pixels per character column. Example: a rightmost edge of 2200 on a portrait
                    // page gives 2200 / 110 = 20, so a 45 pixel gap later becomes (int)(45 / 20) =
                    // 2 spaces. With no words, maxTextX and space are both 0.
                    float space = ((float)maxTextX) / maxLength;

                    List<OCRObject> recognizedLines = new List<OCRObject>();
                    OCRObject previousWord = null;
                    OCRObject currentLine = null;

                    // Merges words into line fragments. A word starts a new fragment when its
                    // center is more than half the previous word's height away vertically, or when
                    // its gap from the previous word exceeds space. Otherwise it is appended after
                    // one space.
                    foreach (OCRObject recognizedWord in recognizedWords)
                    {
                        if (previousWord == null)
                        {
                            currentLine = new OCRObject(OCRObjectType.Line, recognizedWord.X, recognizedWord.Y, recognizedWord.Width, recognizedWord.Height, recognizedWord.Text, 0, recognizedWord.Color);
                            recognizedLines.Add(currentLine);
                        }
                        else if ((((float)Math.Abs(previousWord.CenterY - recognizedWord.CenterY)) / previousWord.Height) > 0.5)
                        {
                            currentLine = new OCRObject(OCRObjectType.Line, recognizedWord.X, recognizedWord.Y, recognizedWord.Width, recognizedWord.Height, recognizedWord.Text, 0, recognizedWord.Color);
                            recognizedLines.Add(currentLine);
                        }
                        else
                        {
                            int spaceLength = recognizedWord.X - (previousWord.X + previousWord.Width);

                            // Example with space 20: a word 15 pixels after the previous one joins
                            // the fragment. One 30 pixels after starts a new fragment on the same
                            // visual line, and that fragment later gets a wider run of spaces in
                            // front of it.
                            if (spaceLength <= space)
                            {
                                currentLine.Text += " " + recognizedWord.Text;
                                // Only the width grows. The fragment keeps the first word's X, Y,
                                // height and color.
                                currentLine.Width = recognizedWord.X + recognizedWord.Width - currentLine.X;
                            }
                            else
                            {
                                currentLine = new OCRObject(OCRObjectType.Line, recognizedWord.X, recognizedWord.Y, recognizedWord.Width, recognizedWord.Height, recognizedWord.Text, 0, recognizedWord.Color);
                                recognizedLines.Add(currentLine);
                            }
                        }

                        previousWord = recognizedWord;
                    }

                    // Places fragments into text rows. A row break uses the same half-height
                    // center rule as the word grouping above, so fragments on one visual line
                    // share a row.
                    List<StringBuilder> rows = new List<StringBuilder>();
                    OCRObject previousLine = null;
                    StringBuilder currentRow = null;
                    foreach (OCRObject recognizedLine in recognizedLines)
                    {
                        if (previousLine == null)
                        {
                            currentRow = new StringBuilder();
                            rows.Add(currentRow);
                        }
                        else if ((((float)Math.Abs(previousLine.CenterY - recognizedLine.CenterY)) / previousLine.Height) > 0.5)
                        {
                            // Example: previous line at Y 100 with height 30, current line at Y
                            // 190 with height 30. The gap is 190 - 130 = 60, and 60 / (30 * 0.7) =
                            // 2.86 truncates to 2 new rows, leaving one blank row. Gaps that are
                            // negative or smaller than 0.7 line heights still give 1.
                            int verticalSpace = recognizedLine.Y - (previousLine.Y + previousLine.Height);
                            int verticalSpaceFixedByLineHeight = (int)Math.Max(1f, verticalSpace / (recognizedLine.Height * 0.7f));
                            // With UnwrapParagraphs, a single-row break after a line reaching past
                            // 75% of the page width adds no row. The next line then continues the
                            // current row, as wrapped paragraph text.
                            if (verticalSpaceFixedByLineHeight == 1 && this.UnwrapParagraphs && previousLine.X + previousLine.Width > (pageSize.Width * 0.75))
                                verticalSpaceFixedByLineHeight = 0;

                            for (int c = 0; c < verticalSpaceFixedByLineHeight; c++)
                            {
                                currentRow = new StringBuilder();
                                rows.Add(currentRow);
                            }
                        }

                        // Example: X 100 with space 20 gives 5 columns, and the first fragment on
                        // a row gets 4 spaces in front. Columns are counted from the page's left
                        // edge, not from the text's.
                        int leadingSpace = (int)(recognizedLine.X / space);
                        string text = recognizedLine.Text;

                        if (currentRow.Length == 0)
                        {
                            if (leadingSpace > 0)
                                currentRow.Append(' ', leadingSpace - 1);

                            currentRow.Append(text);
                        }
                        else
                        {
                            // Gap between fragments on the same row, with at least one space. A
                            // negative or small gap, such as after an unwrapped line, still
                            // produces exactly one space.
                            int dist = recognizedLine.X - (previousLine.X + previousLine.Width);

                            int horizontalSpace = Math.Max(1, (int)(dist / space));
                            currentRow.Append(' ', horizontalSpace);
                            currentRow.Append(text);
                        }

                        previousLine = recognizedLine;
                    }

                    foreach (StringBuilder row in rows)
                    {
                        pageTextBuilder.AppendLine(row.ToString());
                    }

                    // When unregistered, each page's text passes through SmallPagesRightCorrection
                    // before the evaluation notice is appended.
                    if (!this.licenseState.IsRegistered && pageTextBuilder != null && pageTextBuilder.Length > 0)
                        this.SmallPagesRightCorrection(ref pageTextBuilder);

                    builder.AppendLine(pageTextBuilder.ToString());

                    // The notice follows every page when unregistered, so corrections below also
                    // run over it.
                    if (!this.licenseState.IsRegistered)
                        builder.AppendLine(LicenseState.GetEvaluationNotice());

                    builder.AppendLine(PageSeparator);
                }
            }
            else
            {
                for (int i = startPage; i <= endPage; i++)
                {
                    StringBuilder pageTextBuilder = new StringBuilder();

                    // Line objects come straight from the engine and are sorted with the same
                    // tolerances as the words above.
                    OCRObjectList recognizedLines = this.GetOCRObjects(i, OCRObjectType.Line);
                    recognizedLines.SortWithTolerance(0.2f, 0.5f);

                    OCRObject previousLine = null;
                    foreach (OCRObject recognizedLine in recognizedLines)
                    {
                        if (previousLine != null)
                        {
                            // Lines whose centers differ by more than half the previous line's
                            // height start a new output line. Closer ones share the line,
                            // separated by one space, and no indentation or blank rows are kept.
                            if ((((float)Math.Abs(previousLine.CenterY - recognizedLine.CenterY)) / previousLine.Height) > 0.5)
                            {
                                pageTextBuilder.AppendLine();
                            }
                            else
                            {
                                pageTextBuilder.Append(" ");
                            }
                        }

                        // Each line's own leading and trailing whitespace is dropped.
                        pageTextBuilder.Append(recognizedLine.Text.Trim());

                        previousLine = recognizedLine;
                    }

                    if (!this.licenseState.IsRegistered && pageTextBuilder.Length > 0)
                        this.SmallPagesRightCorrection(ref pageTextBuilder);

                    builder.AppendLine(pageTextBuilder.ToString());

                    if (!this.licenseState.IsRegistered)
                        builder.AppendLine(LicenseState.GetEvaluationNotice());

                    builder.AppendLine(PageSeparator);
                }
            }

            // TrimEnd strips the whitespace left after the last page separator before corrections
            // run.
            string result = builder.ToString().TrimEnd();
            foreach (var correction in this.Corrections)
            {
                // Regex corrections use their own RegexOptions. Plain ones use string.Replace,
                // which is ordinal and case-sensitive.
                result = correction.IsRegex ? Regex.Replace(result, correction.SearchString, correction.ReplacementString, correction.RegexOptions) : result.Replace(correction.SearchString, correction.ReplacementString);
            }

            // Two passes: the first finds the smallest leading space count over non-empty lines,
            // the second strips that many spaces from each non-empty line.
            if (this.KeepTextFormatting && this.TrimLeadingSpaces)
            {
                int minLeadingSpaces = int.MaxValue;

                using (StringReader reader = new StringReader(result))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Empty lines are ignored so blank rows do not force the minimum to 0. A
                        // line of only spaces counts its full length.
                        if (line.Length > 0)
                        {
                            minLeadingSpaces = Math.Min(minLeadingSpaces, CountLeadingSpaces(line));
                        }
                    }
                }

                // Skipped when some non-empty line has no leading space. If every line is empty,
                // the minimum stays int.MaxValue and the second pass only copies empty lines.
                if (minLeadingSpaces > 0)
                {
                    StringBuilder unindented = new StringBuilder();
                    using (StringReader reader = new StringReader(result))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Length > 0)
                            {
                                // Substring cannot run past the line, because every non-empty line
                                // starts with at least minLeadingSpaces spaces.
                                unindented.AppendLine(line.Substring(minLeadingSpaces));
                            }
                            else
                            {
                                unindented.AppendLine();
                            }
                        }
                    }

                    // The rebuilt text ends with a line break after its last line, unlike the
                    // trimmed result returned when no unindenting happens.
                    result = unindented.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the text, recognized from the loaded document pages specified by pages index range to the specified text file.
        /// </summary>
        /// <param name="fileName">Name of the text file, to save the recognized text to.</param>
        /// <param name="startPage">Zero-based page index, of the first page to retrieve text from.</param>
        /// <param name="endPage">Zero-based page index, of the last page to retrieve text from. If -1 is specified than this parameter will be set to the index of the last page of the document.</param>
        /// <param name="encoding">Sets the character <see cref="T:System.Text.Encoding" /> for the document.</param>
        public void SaveText(string fileName, int startPage = 0, int endPage = -1, Encoding encoding = null)
        {
            // Text is produced before the try, so recognition errors propagate unwrapped. Only
            // failures while writing become TextRecognizerException.
            string text = this.GetText(startPage, endPage);
            try
            {
                // Overwrites any existing file. Without an encoding, Encoding.UTF8 is used, which
                // writes a byte order mark.
                using (var sw = new StreamWriter(fileName, false, encoding ?? System.Text.Encoding.UTF8))
                {
                    sw.Write(text);
                }
            }
            catch (Exception ex)
            {
                throw new TextRecognizerException("Failed to save text to file", ex);
            }
        }

        /// <summary>
        /// Saves the text, recognized from the loaded document pages specified by pages index range to the specified text file stream.
        /// </summary>
        /// <param name="outputStream">The <see cref="T:System.IO.Stream" />, to save resulted text to.</param>
        /// <param name="startPage">Zero-based page index, of the first page to retrieve text from.</param>
        /// <param name="endPage">Zero-based page index, of the last page to retrieve text from. If -1 is specified than this parameter will be set to the index of the last page of the document.</param>
        /// <param name="encoding">Sets the character <see cref="T:System.Text.Encoding" /> for the document.</param>
        [ComVisible(false)]
        public void SaveText(Stream outputStream, int startPage = 0, int endPage = -1, Encoding encoding = null)
        {
            // Recognition runs outside the try, so its errors reach the caller unwrapped, as in
            // the file overload.
            string text = this.GetText(startPage, endPage);
            try
            {
                // The writer is flushed but not disposed, so the caller's stream stays open with
                // its position after the text. Without an encoding, StreamWriter uses its default
                // UTF-8 without a byte order mark.
                StreamWriter sw = encoding == null ? new StreamWriter(outputStream) : new StreamWriter(outputStream, encoding);
                sw.Write(text);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new TextRecognizerException($"Failed to save text to stream", ex);
            }
        }

        /// <summary>
        /// Copies one recognition area out of the page into a new 32 bpp ARGB bitmap with the
        /// page's resolution, then applies the area's rotation or flip. The caller owns and
        /// disposes the returned bitmap.
        /// </summary>
        private Bitmap GetAreaBitmap(Image img, RecognitionArea recognitionArea)
        {
            Bitmap tmpBitmap = new Bitmap(recognitionArea.Width, recognitionArea.Height, PixelFormat.Format32bppArgb);
            Bitmap result = tmpBitmap;
            float resolution = img.HorizontalResolution;
            float verticalResolution = img.VerticalResolution;

            result.SetResolution(resolution, verticalResolution);

            using (Graphics gfx = Graphics.FromImage(tmpBitmap))
            {
                // The white fill keeps any part of the area lying outside the page white rather
                // than transparent.
                gfx.Clear(Color.White);
                // Source and destination rectangles have the same size in pixels, so the area is
                // copied 1:1 without scaling.
                gfx.DrawImage(img, new Rectangle(0, 0, recognitionArea.Width, recognitionArea.Height), new Rectangle(recognitionArea.X, recognitionArea.Y, recognitionArea.Width, recognitionArea.Height), GraphicsUnit.Pixel);
            }

            if (recognitionArea.Rotation != AreaRotation.NoRotation)
            {
                // AreaRotation is cast directly to RotateFlipType, so its numeric values must line
                // up with that enum.
                tmpBitmap.RotateFlip((RotateFlipType)recognitionArea.Rotation);
            }

            return tmpBitmap;
        }

        /// <summary>
        /// Overwrites characters of unregistered page text in place with a fixed sentence at word
        /// starts. There is one overwrite per ten words, and at least one when any word exists: 35
        /// words give 3, 4 words give 1, and no words give none. The builder's length never
        /// changes, since writing stops at its end.
        /// </summary>
        private void SmallPagesRightCorrection(ref StringBuilder recognizedText)
        {
            Random rand = new Random();
            string sampleText = "We recommend that you register!";

            // (\S+) matches each run of non-whitespace characters, so every match is one word with
            // its start index.
            var matches = Regex.Matches(recognizedText.ToString(), "(\\S+)", RegexOptions.Compiled);

            int multiplier = matches.Count / 10;

            int cycleCounter = 0;
            if (multiplier == 0 && matches.Count > 0)
                multiplier = 1;

            while (cycleCounter < multiplier)
            {
                // Next(matches.Count - 1) yields an index from 0 to Count - 2, or 0 when there is
                // a single match. The same word can be chosen more than once.
                int insertionIndex = matches[rand.Next(matches.Count - 1)].Index;

                // Stops at whichever ends first, the sentence or the builder, so an overwrite near
                // the end is cut short.
                for (int i = 0; i < sampleText.Length && insertionIndex + i < recognizedText.Length; ++i)
                {
                    recognizedText[insertionIndex + i] = sampleText[i];
                }

                cycleCounter++;
            }
        }

        /// <summary>
        /// Gets the preprocessed page bitmap.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public Bitmap GetPreprocessedPageBitmap(int pageIndex)
        {
            // Same loaded and range checks as GetOCRObjects, but written as PageCount - 1.
            if (!this.IsDocumentLoaded)
                throw new TextRecognizerException("Please load the document first");

            if (pageIndex < 0 || pageIndex > this.PageCount - 1)
            {
                throw new IndexOutOfRangeException("pageIndex is out of range");
            }

            // The whole page is filtered, not per area, and no orientation detection runs. The
            // caller owns the returned bitmap.
            Bitmap pageBitmap = this.RenderPage(pageIndex);

            // Same filter chain and rules as in GetOCRObjects, including the ref replacement of
            // the bitmap and the skipped resize for a factor of 1.
            foreach (ImageFilter filter in this.ImagePreprocessingFilters)
            {
                switch (filter.Type)
                {
                case ImageProcessingFilterType.Deskew:
                    DeskewTool.DeskewImage(ref pageBitmap, ((DeskewFilterOptions)filter.Parameters).MinAngle);
                    break;

                case ImageProcessingFilterType.Dilate:
                    DilateTool.Dilate(ref pageBitmap);
                    break;

                case ImageProcessingFilterType.RemoveVerticalLines:
                    LineRemovalTool.RemoveLines(ref pageBitmap, true);
                    break;

                case ImageProcessingFilterType.RemoveHorizontalLines:
                    LineRemovalTool.RemoveLines(ref pageBitmap, false);
                    break;

                case ImageProcessingFilterType.Median:
                    var size = ((MedianFilterOptions)filter.Parameters).BlockSize;
                    MedianTool.Median(ref pageBitmap, size, size);
                    break;

                case ImageProcessingFilterType.Gamma:
                    var gamma = ((GammaFilterOptions)filter.Parameters).Gamma;
                    GammaTool.Gamma(ref pageBitmap, gamma);
                    break;

                case ImageProcessingFilterType.Contrast:
                    var contrast = ((ContrastFilterOptions)filter.Parameters).Contrast;
                    ContrastTool.Contrast(ref pageBitmap, contrast);
                    break;

                case ImageProcessingFilterType.Grayscale:
                    GrayscaleTool.Grayscale(ref pageBitmap);
                    break;

                case ImageProcessingFilterType.Invert:
                    InvertTool.Invert(ref pageBitmap);
                    break;

                case ImageProcessingFilterType.Scale:
                    var scaleFactor = ((ScaleFilter)filter.Parameters).ScaleFactor;

                    if (Math.Abs(scaleFactor - 1) > double.Epsilon)
                        ScaleTool.Scale(ref pageBitmap, scaleFactor, ((ScaleFilter)filter.Parameters).InterpolationMode);

                    break;

                case ImageProcessingFilterType.Fit:
                    var info = (FitFilter)filter.Parameters;
                    if (pageBitmap.Width > info.MaxSideLength || pageBitmap.Height > info.MaxSideLength)
                    {
                        double fitScale;
                        if (pageBitmap.Width > pageBitmap.Height)
                        {
                            fitScale = ((float)info.MaxSideLength) / (float)pageBitmap.Width;
                        }
                        else
                        {
                            fitScale = ((float)info.MaxSideLength) / (float)pageBitmap.Height;
                        }

                        if (Math.Abs(fitScale - 1) > double.Epsilon)
                            ScaleTool.Scale(ref pageBitmap, fitScale, ((FitFilter)filter.Parameters).InterpolationMode);
                    }

                    break;
                }
            }

            // The watermark is drawn on every call, whatever the license state.
            using (Graphics gfx = Graphics.FromImage(pageBitmap))
            {
                string text = "EVALUATION BUILD";
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                // Font size follows the image resolution so the mark keeps the same size relative
                // to the page: at 300 dpi it is 0.25 * 300 = 75 points.
                using (Font font = new Font("Tahoma", 0.25F * pageBitmap.HorizontalResolution, FontStyle.Bold, GraphicsUnit.Point))
                using (Brush brush = new SolidBrush(Color.FromArgb(64, Color.Red)))
                {
                    PointF center = new PointF(pageBitmap.Width / 2.0F, pageBitmap.Height / 2.0F);
                    // Moves the origin to the page center and turns it by -45 degrees, so the
                    // centered string is drawn diagonally across the middle.
                    gfx.TranslateTransform(center.X, center.Y);
                    gfx.RotateTransform(-45);
                    gfx.DrawString(text, font, brush, 0, 0, format);
                    // Resets the transform so later drawing on this Graphics is not rotated.
                    gfx.ResetTransform();
                }
            }

            return pageBitmap;
        }

        /// <summary>
        /// Saves the preprocessed page bitmap.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="fileName">Name of the file.</param>
        public void SavePreprocessedPageBitmap(int pageIndex, string fileName)
        {
            var pageBitmap = this.GetPreprocessedPageBitmap(pageIndex);
            // Writes PNG whatever the file extension.
            pageBitmap.Save(fileName, ImageFormat.Png);
        }

        /// <summary>
        /// Counts only ' ' characters, so a tab ends the count. Null gives 0, and a line made only
        /// of spaces gives its full length.
        /// </summary>
        internal static int CountLeadingSpaces(string line)
        {
            if (line == null)
                return 0;

            int spacesCount = 0;

            for (int i = 0; i < line.Length; ++i)
            {
                switch (line[i])
                {
                case ' ':
                    spacesCount++;
                    continue;

                default:

                    return spacesCount;
                }
            }

            return spacesCount;
        }

        /// <summary>
        /// Wrapper that gives the list a named Objects property. In the XML the entries therefore
        /// sit under an Objects element inside the OCRObject root.
        /// </summary>
        private class OCRObjectsContainer
        {
            public OCRObjectList Objects { get; set; }
        }
    }
}
