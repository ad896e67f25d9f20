using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDF2HTML
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HTMLExtractor : BaseExtractor, IHTMLExtractor
    {
        private DisposableList<PDFConverterBase> _mupdfPages;
        private DisposableList<PDFConverterBase> _oldMupdfPages;

        private const float _DEFAULT_DETECT_NEW_COLUMN_BY_SPACES_RATIO = 1.2f;

        private string outputFileName = "";
        private bool _extractColumnByColumn = false;
        private bool _extractShadowLikeText = true;
        private bool _extractAnnotations = true;
        private bool _unwrap = false;
        private bool _removeHyphenation = true;
        private float _detectNewColumnBySpacesRatio = _DEFAULT_DETECT_NEW_COLUMN_BY_SPACES_RATIO;
        private bool _extractInvisibleText = true;
        private bool _preserveFormattingOnTextExtraction = true;
        private ColumnDetectionMode _columnDetectionMode = ColumnDetectionMode.ContentGroupsAndBorders;
        private LineGroupingMode _lineGroupingMode = LineGroupingMode.None;
        private bool _trimSpaces = true;
        private OutputImageFormat _outputImageFormat = OutputImageFormat.PNG;
        private bool _keepOriginalFontNames;
        private HTMLExtractionMode _extractionMode = HTMLExtractionMode.HTMLWithCSS;
        private bool _optimizeImages = true;
        private ImageHandling _saveImages = ImageHandling.OuterFile;
        private int _outputPageWidth = 1024;
        private bool _highPrecisionTextPositioning = false;
        private bool _addFontStyleHTMLTagsToText = true;
        private bool _controlsAsText = false;
        private bool _detectHyperLinks = true;
        private bool _detectUnderlineTextStyle = false;
        private bool _detectStrikeoutTextStyle = false;
        private string _additionalCssStyles;

        public HTMLExtractor()
        {
        }

        public HTMLExtractor(string registrationName, string registrationKey)
            : base(registrationName, registrationKey)
        {
        }

        /// <summary>
        /// Sets whether to reflow a text arranged in column layout (like a newspaper). Works only with 'Plain HTML' extraction mode.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to reflow a text arranged in column layout (like a newspaper). Works only with 'Plain HTML' extraction mode.")]
        [DefaultValue(false)]
        public bool ExtractColumnByColumn
        {
            get { return _extractColumnByColumn; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to extract shadow-like text from a PDF document (when the same text is drawn twice with small offset).
        /// </summary>
        [Category("Text Extraction")]
        [Description("Sets whether to extract shadow-like text from a PDF document (when the same text is drawn twice with small offset).")]
        [DefaultValue(true)]
        public bool ExtractShadowLikeText
        {
            get { return _extractShadowLikeText; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to extract text from annotation objects. Default is 'true'.
        /// </summary>
        [Category("Text Extraction")]
        [Description("Sets whether to extract text from annotation objects. Default is 'true'.")]
        [DefaultValue(true)]
        public bool ExtractAnnotations
        {
            get { return _extractAnnotations; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public bool Unwrap
        {
            get { return _unwrap; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public bool RemoveHyphenation
        {
            get { return _removeHyphenation; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public float DetectNewColumnBySpacesRatio
        {
            get { return _detectNewColumnBySpacesRatio; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to extract invisible text from a PDF document.
        /// </summary>
        [Category("Text Extraction")]
        [Description("Sets whether to extract invisible text from a PDF document.")]
        [DefaultValue(true)]
        public bool ExtractInvisibleText
        {
            get { return _extractInvisibleText; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public bool PreserveFormattingOnTextExtraction
        {
            get { return _preserveFormattingOnTextExtraction; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public ColumnDetectionMode ColumnDetectionMode
        {
            get { return _columnDetectionMode; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        public LineGroupingMode LineGroupingMode
        {
            get { return _lineGroupingMode; }
            set { LicenseChecker.LogInfo(); }
        }

        [Browsable(false)]
        [Obsolete("DetectLinesInsteadOfParagraphs property is deprecated, please use LineGroupingMode property instead.", true)]
        public bool DetectLinesInsteadOfParagraphs
        {
            get
            {
                return LineGroupingMode == LineGroupingMode.None;
            }
            set
            {
                LineGroupingMode = value ? LineGroupingMode.None : LineGroupingMode.GroupByRows;
            }
        }


        [Browsable(false)]
        public bool TrimSpaces
        {
            get { return _trimSpaces; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets format of extracted images.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets format of extracted images.")]
        [DefaultValue(OutputImageFormat.PNG)]
        public OutputImageFormat OutputImageFormat
        {
            get { return _outputImageFormat; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to keep original font names. By default HTMLExtractor replaces names of embedded fonts with standard (or 'descendant') fonts similar by metrics and typeface.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to keep original font names. By default HTMLExtractor replaces names of embedded fonts with standard (or 'descendant') fonts similar by metrics and typeface.")]
        [DefaultValue(false)]
        public bool KeepOriginalFontNames
        {
            get { return _keepOriginalFontNames; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Set the extraction mode: formatted HTML with CSS or plain HTML with simplified layout.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Set the extraction mode: formatted HTML with CSS or plain HTML with simplified layout.")]
        [DefaultValue(HTMLExtractionMode.HTMLWithCSS)]
        public HTMLExtractionMode ExtractionMode
        {
            get { return _extractionMode; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to optimize images. If 'true', large images will be resampled to display resolution.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to optimize images. If 'true', large images will be resampled to display resolution.")]
        [DefaultValue(true)]
        public bool OptimizeImages
        {
            get { return _optimizeImages; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets how to save images (skip, embed, or save to outer file).
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets how to save images (skip, embed, or save to outer file).")]
        [DefaultValue(ImageHandling.OuterFile)]
        public ImageHandling SaveImages
        {
            get { return _saveImages; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Set width (in pixels) of the output HTML pages.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Set width (in pixels) of the output HTML pages.")]
        [DefaultValue(1024)]
        public int OutputPageWidth
        {
            get { return _outputPageWidth; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to use the high precision text positioning. Every symbol will be positioned individually providing better look but reduce HTML parsing convenience.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to use the high precision text positioning. Every symbol will be positioned individually providing better look but reduce HTML parsing convenience.")]
        [DefaultValue(false)]
        public bool HighPrecisionTextPositioning
        {
            get { return _highPrecisionTextPositioning; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to add font style information to extracted text objects.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to add font style information to extracted text objects.")]
        [DefaultValue(true)]
        public bool AddFontStyleHTMLTagsToText
        {
            get { return _addFontStyleHTMLTagsToText; }
            set { LicenseChecker.LogInfo(); }
        }

        [ComVisible(false)]
        [Browsable(false)]
        public Dictionary<string, string> FontSubstitutionMap { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets whether to extract form controls as plain text objects.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to extract form controls as plain text objects.")]
        [DefaultValue(false)]
        public bool ControlsAsText
        {
            get { return _controlsAsText; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to detect URLs and present them as clickable links.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to detect URLs and present them as clickable links.")]
        [DefaultValue(true)]
        public bool DetectHyperLinks
        {
            get { return _detectHyperLinks; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to detect the 'underline' text style.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to detect the 'underline' text style.")]
        [DefaultValue(false)]
        public bool DetectUnderlineTextStyle
        {
            get { return _detectUnderlineTextStyle; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets whether to detect the 'strikeout' text style.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets whether to detect the 'strikeout' text style.")]
        [DefaultValue(false)]
        public bool DetectStrikeoutTextStyle
        {
            get { return _detectStrikeoutTextStyle; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Sets additional CSS styles. Works only with 'HTMLWithCSS' extraction mode.
        /// </summary>
        [Category("HTML Extraction")]
        [Description("Sets additional CSS styles. Works only with 'HTMLWithCSS' extraction mode.")]
        public string AdditionalCssStyles
        {
            get { return _additionalCssStyles; }
            set
            {
                LicenseChecker.LogInfo();
            }
        }

        internal override DisposableList<PDFConverterBase> Pages
        {
            get
            {
                if (ExtractionMode == HTMLExtractionMode.PlainHTML)
                {
                    if (_mupdfPages == null && parser != null)
                    {
                        _mupdfPages = new DisposableList<PDFConverterBase>(
                            PDFHTMLConverter.getHTMLPages(parser, ToImageType(this.OutputImageFormat))
                        );
                        _mupdfPages.OwnsItems = this.PageDataCaching == PageDataCaching.None;
                    }

                    return _mupdfPages;
                }

                if (_oldMupdfPages == null && parser != null)
                {
                    _oldMupdfPages = new DisposableList<PDFConverterBase>(
                        PDFCSSConverter.getCSSPages(parser, ToImageType(this.OutputImageFormat))
                    );
                    _oldMupdfPages.OwnsItems = this.PageDataCaching == PageDataCaching.None;
                }

                return _oldMupdfPages;
            }
        }

        public override void Reset()
        {
            if (_mupdfPages != null)
            {
                foreach (PDFHTMLConverter htmlPage in _mupdfPages)
                    if (htmlPage != null) htmlPage.Dispose();
                _mupdfPages = null;
            }

            if (_oldMupdfPages != null)
            {
                foreach (PDFCSSConverter cssPage in _oldMupdfPages)
                    if (cssPage != null) cssPage.Dispose();
                _oldMupdfPages = null;
            }

            base.Reset();
        }

        public void DisposePage(int pageIndex)
        {
            if (ExtractionMode == HTMLExtractionMode.PlainHTML)
            {
                if (parser == null || _mupdfPages == null)
                    throw new PDF2HTMLException("No file has been loaded");
                if (pageIndex < 0 || pageIndex > _mupdfPages.Count - 1)
                    throw new PDF2HTMLException("Page index is out of range");
                if (_mupdfPages[pageIndex] == null)
                    throw new PDF2HTMLException("Page with specified index has been disposed already");

                _mupdfPages[pageIndex]?.Dispose();
                _mupdfPages[pageIndex] = null;
            }
            else
            {
                if (parser == null || _oldMupdfPages == null)
                    throw new PDF2HTMLException("No file has been loaded");
                if (pageIndex < 0 || pageIndex > _oldMupdfPages.Count - 1)
                    throw new PDF2HTMLException("Page index is out of range");
                if (_oldMupdfPages[pageIndex] == null)
                    throw new PDF2HTMLException("Page with specified index has been disposed already");

                PDFConverterBase page = _oldMupdfPages[pageIndex];
                if (page != null)
                {
                    page.Dispose();
                }

                _oldMupdfPages[pageIndex] = null;
            }
        }

        internal override void ConfigurePage(PDFConverterBase page)
        {
            page.skipinvisibletext = !ExtractInvisibleText;
            page.SpaceWidthMultipleNewColumn = DetectNewColumnBySpacesRatio;
            page.PreserveFormattingOnTextExtraction = PreserveFormattingOnTextExtraction;
            page.AddFontStyleHTMLTagsToText = AddFontStyleHTMLTagsToText;
            page.UseCSSStyles = true;
            page.EnableImagesLayer = this.SaveImages != 0;
            page.EnableVectorImagesLayer = this.SaveImages != 0;
            page.GroupingObjectsSkipImages = false;

            if (!string.IsNullOrEmpty(outputFileName)) page.SetFileName(Path.GetFullPath(outputFileName));

            page.OutputPageWidth = OutputPageWidth;
            page.DetectHyperlinks = DetectHyperLinks;
#if PDF2HTML_ENGINE
            page.collapseSpaces = DetectUnderlineTextStyle;
            page.matchStrikethrough = DetectStrikeoutTextStyle;
#endif
            page.ConsiderFontNames = true;
            page.ConsiderFontSizes = true;
            page.ConsiderFontColors = true;
            page.ColumnDetectionMode = (PDFCore.Converter.ColumnDetectionMode)ColumnDetectionMode;
            page.LineGroupingMode = (PDFCore.Converter.LineGroupingMode)LineGroupingMode;
            page.ExtractShadowLikeText = ExtractShadowLikeText;
            page.ExtractAnnotations = ExtractAnnotations;
            page.AutoRemoveHyphenation = RemoveHyphenation;
            page.UnwrapText = Unwrap;

            ApplyPageArea(page, ExtractionAreaInternal);
        }

        /// <summary>
        /// Returns HTML height of page with specified number corresponding to current settings
        /// values (such as page resizing)
        /// </summary>
        public int GetOutputHTMLPageHeight(int pageIndex)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            if (!TextUtils.IsInRange(parser.Pages, pageIndex))
                throw new IndexOutOfRangeException("Page index is out of range");

            if (ExtractionMode == HTMLExtractionMode.PlainHTML)
            {
                PDFHTMLConverter htmlPage = (PDFHTMLConverter)Pages[pageIndex];
                return PDFUtils.PDFCoordinateRound(htmlPage.Height * ((float)this.OutputPageWidth / htmlPage.Width));
            }

            PDFCSSConverter cssPage = (PDFCSSConverter)Pages[pageIndex];
            return PDFUtils.PDFCoordinateRound(cssPage.Height * ((float)this.OutputPageWidth / cssPage.Width));
        }

        /// <summary>
        /// Returns height of page with specified number in points.
        /// </summary>
        public int GetPageHeight(int pageIndex)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            if (!TextUtils.IsInRange(parser.Pages, pageIndex))
                throw new IndexOutOfRangeException("Page index is out of range");

            if (ExtractionMode == HTMLExtractionMode.PlainHTML)
            {
                PDFHTMLConverter htmlPage = (PDFHTMLConverter)Pages[pageIndex];
                return PDFUtils.PDFCoordinateRound(htmlPage.Height);
            }

            PDFCSSConverter cssPage = (PDFCSSConverter)Pages[pageIndex];
            return PDFUtils.PDFCoordinateRound(cssPage.Height);
        }

        /// <summary>
        /// Returns width of page with specified number in points.
        /// </summary>
        public int GetPageWidth(int pageIndex)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            if (!TextUtils.IsInRange(parser.Pages, pageIndex))
                throw new IndexOutOfRangeException("Page index is out of range");

            if (ExtractionMode == HTMLExtractionMode.PlainHTML)
            {
                PDFHTMLConverter htmlPage = (PDFHTMLConverter)Pages[pageIndex];
                return PDFUtils.PDFCoordinateRound(htmlPage.Width);
            }

            PDFCSSConverter cssPage = (PDFCSSConverter)Pages[pageIndex];
            return PDFUtils.PDFCoordinateRound(cssPage.Width);
        }

        /// <summary>
        /// Returns extracted HTML for range of pages of opened PDF file
        /// </summary>
        public string GetHTML(int startPage, int endPage)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            var pageIndexList = new List<int>();
            if (startPage < 0)
                startPage = 0;
            if (endPage < 0 || endPage > Pages.Count - 1)
                endPage = Pages.Count - 1;

            if (startPage > endPage)
                throw new PDF2HTMLException("Start page number is greater than end page number");

            for (int pageIndex = startPage; pageIndex <= endPage; pageIndex++)
                pageIndexList.Add(pageIndex);

            return GetHTML(pageIndexList);
        }

        /// <summary>
        /// Returns text converted to HTML from all currently loaded PDF pages which fit ranges,
        /// specified in "page1,page2,page3,page4-pageN" format
        /// </summary>
        public string GetHTML(string ranges)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            return GetHTML(TextUtils.ParseIndexList(ranges, Pages.Count));
        }

        /// <summary>
        /// Returns text converted to HTML from all currently loaded PDF pages which fit list,
        /// containing page indexes
        /// </summary>
        public string GetHTML(IList<int> pageIndices)
        {
            if (parser == null)
                throw new PDF2HTMLException("No file has been loaded");

            if (pageIndices == null)
                throw new PDF2HTMLException("List of pages to extract from is not specified");

            LicenseChecker.LogDetail();

            pageIndices = new int[1];

            var rnd = new Random();
            string prefix = ExtractionMode == HTMLExtractionMode.HTMLWithCSS && HighPrecisionTextPositioning ? "" : "";

            try
            {
                string cssTextPattern = @"(?<tagEnd>style=""[^""]+position:absolute; ?);(?<matchPrefix>[^;]{0,10})(?<withText>[^""]+)""";
                string plainTextPattern =
                    "<span style=\"position:absolute;(?<matchPrefix>[^:]{0,10}):(?<content>[^<]+)</span>";

                StringBuilder htmlBuilder;

                if (ExtractionMode == HTMLExtractionMode.PlainHTML)
                {
                    htmlBuilder = new StringBuilder();

                    if (!Registration.IsValid)
                    {
                        htmlBuilder.AppendLine(
                            Registration.BuildLicenseText());
                        htmlBuilder.AppendLine("<style>." + prefix +
                                                ".Page>img{height:100%;width:100%}@media (min-width:100px){.Page{position:absolute;background-color:#fff}"
                        );
                    }

                    for (int docPageIndex = 0; docPageIndex < pageIndices.Count; docPageIndex++)
                    {
                        PDFHTMLConverter pageMarkup = (PDFHTMLConverter)Pages[pageIndices[docPageIndex]];

#if PDF2HTML_ENGINE
                        pageMarkup.UseFlowLayout = ExtractColumnByColumn;
                        pageMarkup.InlineImages = SaveImages == ImageHandling.Embed;
                        pageMarkup.ResizeImages = OptimizeImages;
#endif
                        pageMarkup.KeepOriginalFontNames = KeepOriginalFontNames;
#if PDF2HTML_ENGINE
                        pageMarkup.collapseSpaces = DetectUnderlineTextStyle;
                        pageMarkup.matchStrikethrough = DetectStrikeoutTextStyle;
#endif

                        ConfigurePage(pageMarkup);
                        ApplyFontSubstitutions(pageMarkup);

                        string html = pageMarkup.Parse();

                        if (html.Length > 0 && !Registration.IsValid)
                        {
                            Regex re = new Regex(plainTextPattern, RegexOptions.Multiline);
                            html = re.Replace(html, delegate(Match match)
                            {
                                return rnd.Next(100) >= 10
                                    ? match.Value
                                    : prefix + match.Value.Substring(prefix.Length);
                            });
                        }

                        htmlBuilder.AppendLine(html);
                        CollectFontSubstitutions(pageMarkup);
                        if (!Registration.IsValid)
                            htmlBuilder.AppendLine(Registration.BuildLicenseText());
                    }

                    Registration.RecordUsage(pageIndices.Count);
                    Registration.Wait(0L);
                    return htmlBuilder.ToString();
                }

                htmlBuilder = new StringBuilder();

                if (!Registration.IsValid)
                {
                    htmlBuilder.AppendLine(
                        Registration.BuildLicenseText());
                    htmlBuilder.AppendLine("<style>." + prefix +
                                            ".Page>img{height:100%;width:100%}@media (min-width:100px){.Page{position:absolute;background-color:#fff}");
                }

                for (int i = 0; i < pageIndices.Count; i++)
                {
                    PDFCSSConverter pageMarkup =
                        (PDFCSSConverter)Pages[pageIndices[i]];

#if PDF2HTML_ENGINE
                    pageMarkup.EnableHtml = true;
#endif
                    pageMarkup.HighPrecisionTextCSSPositioning = HighPrecisionTextPositioning;
                    pageMarkup.controlAsText = ControlsAsText;
                    pageMarkup.EmbedImagesInDataURI = SaveImages == ImageHandling.Embed;
                    pageMarkup.OptimizeImages = OptimizeImages;
                    pageMarkup.KeepOriginalFontNames = KeepOriginalFontNames;
#if PDF2HTML_ENGINE
                    pageMarkup.collapseSpaces = DetectUnderlineTextStyle;
                    pageMarkup.matchStrikethrough = DetectStrikeoutTextStyle;
#endif

                    ConfigurePage(pageMarkup);
                    ApplyFontSubstitutions(pageMarkup);
                    string s = pageMarkup.Parse();

                    if (s.Length > 0 && !Registration.IsValid)
                    {
                        if (!HighPrecisionTextPositioning)
                        {
                            Regex re = new Regex(cssTextPattern, RegexOptions.Multiline);
                            s = re.Replace(s, delegate(Match match)
                            {
                                return rnd.Next(100) >= 10
                                    ? match.Value
                                    : prefix + match.Value.Substring(prefix.Length);
                            });
                        }
                        else
                        {
                            Regex r = new Regex(@"(?<openTag><span[^>]+>)(?<data>[^<]+)</span>",
                                                  RegexOptions.Multiline);

                            MatchCollection matches = r.Matches(s);

                            if (matches.Count > 3)
                            {
                                var sb = new StringBuilder(s);

                                for (int j = 0; j < matches.Count - 3; j += 3)
                                    if (rnd.Next(100) == 1)
                                        for (int k = 0; k < prefix.Length; k++)
                                            sb[matches[j + k].Groups["openTag"].Index] = prefix[k];

                                s = sb.ToString();
                            }
                        }
                    }

                    htmlBuilder.AppendLine(s);
                    CollectFontSubstitutions(pageMarkup);
                    if (!Registration.IsValid)
                        htmlBuilder.AppendLine(Registration.BuildLicenseText());
                }

                Registration.RecordUsage(pageIndices.Count);
                Registration.Wait(0L);
                return htmlBuilder.ToString();
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException(e.Message, e);
            }
        }

        /// <summary>
        /// Returns HTML from all currently loaded PDF pages
        /// </summary>
        public string GetHTML()
        {
            return GetHTML(0, -1);
        }

        /// <summary>
        /// Returns HTML from page with specified index in currently loaded PDF file
        /// </summary>
        public string GetHTMLPage(int pageIndex)
        {
            return GetHTML(pageIndex, pageIndex);
        }

        /// <summary>
        /// Saves extracted HTML from the specified range of pages of opened PDF file into specified file
        /// </summary>
        public void SaveHtmlToFile(int startPage, int endPage, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new PDF2HTMLException("No HTML file name specified");

            outputFileName = fileName;

            string document = BuildHtmlDocument(GetHTML(startPage, endPage));

            try
            {
                using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(document);
                }
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into file", e);
            }
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages into the specified file
        /// </summary>
        public void SaveHtmlToFile(string fileName)
        {
            SaveHtmlToFile(0, -1, fileName);
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages which fit ranges,
        /// specified in "page1,page2,page3,page4-pageN" format
        /// </summary>
        public void SaveHtmlToFile(string ranges, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new PDF2HTMLException("No HTML file name specified");

            outputFileName = fileName;

            string document = BuildHtmlDocument(GetHTML(ranges));

            try
            {
                using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(document);
                }
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into file", e);
            }
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages into the specified file,
        /// list contains page indexes
        /// </summary>
        public void SaveHtmlToFile(IList<int> pageIndices, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new PDF2HTMLException("No HTML file name specified");

            outputFileName = fileName;

            string document = BuildHtmlDocument(GetHTML(pageIndices));

            try
            {
                using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(document);
                }
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into file", e);
            }
        }

        private string BuildHtmlDocument(string htmlBody)
        {
            return ExtractionMode == HTMLExtractionMode.PlainHTML
                ? BuildPlainHtmlDocument(htmlBody)
                : BuildCssHtmlDocument(htmlBody);
        }

        /// <summary>
        /// Saves HTML from page with specified index in currently loaded PDF file into a specified file
        /// </summary>
        public void SaveHtmlPageToFile(int pageIndex, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new PDF2HTMLException("No HTML file name specified");

            string tempDir = Directory.GetCurrentDirectory();

            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));

            try
            {
                outputFileName = fileName;

                string document = BuildHtmlDocument(GetHTML(pageIndex, pageIndex));

                try
                {
                    using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                    {
                        sw.Write(document);
                    }
                }
                catch (Exception e)
                {
                    throw new PDF2HTMLException("Error while writing HTML into file", e);
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(tempDir);
            }
        }

        private string BuildCssHtmlDocument(string htmlBody)
        {
            return new StringBuilder()
                   .AppendLine(
                       @"<!doctype html public ""-//W3C//DTD HTML 4.0//EN"" ""http://www.w3.org/TR/REC-html40/strict.dtd"">")
                   .AppendLine("<html>")
                   .AppendLine("<head>")
                   .AppendLine("\t<title>Document converted to HTML with Bytescout PDF2HTML</title>")
                   .Append("\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=").Append(WebUtility.HtmlEncode(parser.Title))
                   .AppendLine(@""">")
                   .AppendLine(PDFCSSConverter.GetStaticStyles() + AdditionalCssStyles)
                   .AppendLine(@"</head>")
                   .AppendLine("<body>")
                   .AppendLine(@"<div class=""page"">")
                   .AppendLine()
                   .AppendLine(htmlBody)
                   .AppendLine(@"</div>")
                   .AppendLine("</body>")
                   .AppendLine("</html>").ToString();
        }

        private string BuildPlainHtmlDocument(string htmlBody)
        {
            return new StringBuilder()
                   .AppendLine("<!DOCTYPE html>")
                   .AppendLine("<html>")
                   .AppendLine(@"<head><meta name=""viewport"" content=""height=device-height, width=device-width initial-scale=1, maximum-scale=1"" />")
                   .AppendLine("<!-- Licensed for trial use only -->")
                   .Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=").Append(WebUtility.HtmlEncode(parser.Title))
                   .AppendLine(@""">")
                   .AppendLine(@"<title>Document converted to HTML with Bytescout PDF2HTML</title>")
                   .AppendLine("")
                   .AppendLine("</head>")
                   .AppendLine()
                   .AppendLine(htmlBody)
                   .AppendLine("")
                   .AppendLine("")
                   .AppendLine(@"</html>").ToString();
        }


        /// <summary>
        /// Saves extracted HTML from the specified range of pages of opened PDF file into specified stream
        /// </summary>
        public void SaveHtmlToStream(int startPage, int endPage, Stream stream)
        {
            if (stream == null)
                throw new PDF2HTMLException("Stream isn't specified");

            string document = BuildHtmlDocument(GetHTML(startPage, endPage));

            try
            {
                var streamWriter = new StreamWriter(stream, Encoding.UTF8);
                streamWriter.Write(document);
                streamWriter.Flush();
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into stream", e);
            }
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages into the specified stream
        /// </summary>
        public void SaveHtmlToStream(Stream stream)
        {
            SaveHtmlToStream(0, -1, stream);
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages which fit ranges,
        /// specified in "page1,page2,page3,page4-pageN" format
        /// </summary>
        public void SaveHtmlToStream(string ranges, Stream stream)
        {
            if (stream == null)
                throw new PDF2HTMLException("Stream isn't specified");

            string document = BuildHtmlDocument(GetHTML(ranges));

            try
            {
                var streamWriter = new StreamWriter(stream, Encoding.UTF8);
                streamWriter.Write(document);
                streamWriter.Flush();
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into stream", e);
            }
        }

        /// <summary>
        /// Saves HTML from all currently loaded PDF pages into the specified stream,
        /// list contains page indexes
        /// </summary>
        public void SaveHtmlToStream(IList<int> pageIndices, Stream stream)
        {
            if (stream == null)
                throw new PDF2HTMLException("Stream isn't specified");

            string document = BuildHtmlDocument(GetHTML(pageIndices));

            try
            {
                var streamWriter = new StreamWriter(stream, Encoding.UTF8);
                streamWriter.Write(document);
                streamWriter.Flush();
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into stream", e);
            }
        }

        /// <summary>
        /// Saves HTML from page with specified index in currently loaded PDF file into a specified stream
        /// </summary>
        public void SaveHtmlPageToStream(int pageIndex, Stream stream)
        {
            if (stream == null)
                throw new PDF2HTMLException("Stream isn't specified");

            string document = BuildHtmlDocument(GetHTML(pageIndex, pageIndex));

            try
            {
                var streamWriter = new StreamWriter(stream, Encoding.UTF8);
                streamWriter.Write(document);
                streamWriter.Flush();
            }
            catch (Exception e)
            {
                throw new PDF2HTMLException("Error while writing HTML into stream", e);
            }
        }

        private void ApplyFontSubstitutions(PDFConverterBase page)
        {
            foreach (var kvp in FontSubstitutionMap)
                page.FontSubstitutionMap[kvp.Key] = kvp.Value;
        }

        private void CollectFontSubstitutions(PDFConverterBase page)
        {
            foreach (DictionaryEntry pair in page.FontSubstitutionMap)
                FontSubstitutionMap[(string)pair.Key] = (string)pair.Value;
        }

        internal override JObject BuildProfileNodes()
        {
            var fields = base.BuildProfileNodes();

            if (ExtractColumnByColumn)
                fields.Add("extractColumnByColumn", (JValue)ExtractColumnByColumn);

            if (!ExtractAnnotations)
                fields.Add("extractAnnotations", (JValue)ExtractAnnotations);

            if (!ExtractShadowLikeText)
                fields.Add("extractShadowLikeText", (JValue)ExtractShadowLikeText);

            if (!ExtractInvisibleText)
                fields.Add("extractInvisibleText", (JValue)ExtractInvisibleText);

            if (OutputImageFormat != default(OutputImageFormat))
                fields.Add("outputImageFormat", (JValue)OutputImageFormat.ToString());

            if (KeepOriginalFontNames)
                fields.Add("keepOriginalFontNames", (JValue)KeepOriginalFontNames);

            if (ExtractionMode != HTMLExtractionMode.HTMLWithCSS)
                fields.Add("extractionMode", (JValue)ExtractionMode.ToString());

            if (!OptimizeImages)
                fields.Add("optimizeImages", (JValue)OptimizeImages);

            if (SaveImages != ImageHandling.OuterFile)
                fields.Add("saveImages", (JValue)SaveImages.ToString());

            if (OutputPageWidth != 1024)
                fields.Add("outputPageWidth", (JValue)OutputPageWidth);

            if (HighPrecisionTextPositioning)
                fields.Add("highPrecisionTextPositioning", (JValue)HighPrecisionTextPositioning);

            if (!AddFontStyleHTMLTagsToText)
                fields.Add("addFontStyleHTMLTagsToText", (JValue)AddFontStyleHTMLTagsToText);

            if (ControlsAsText)
                fields.Add("controlsAsText", (JValue)ControlsAsText);

            if (!DetectHyperLinks)
                fields.Add("detectHyperLinks", (JValue)DetectHyperLinks);

            if (DetectUnderlineTextStyle)
                fields.Add("detectUnderlineTextStyle", (JValue)DetectUnderlineTextStyle);

            if (DetectStrikeoutTextStyle)
                fields.Add("detectStrikeoutTextStyle", (JValue)DetectStrikeoutTextStyle);

            return fields;
        }
    }
}
