/*
 * Converts a loaded PDF into JSON text and delivers it as a string, a file, a stream or a
 * byte-array variant. Every output method calls GetJSONData with a page selection. GetJSONData
 * picks one of two builders from OutputStructure: Legacy builds an XmlDocument through
 * XMLExtractor, and every other value builds a ParameterCollection tree through BuildPageResult
 * and WriteFieldRect. The builders share state with the base extractor: OCR statistics, column
 * edges, the raw text buffer for text analysis, and the output file name used to resolve relative
 * image folders. Progress callbacks and the final 100% progress event can cancel the run;
 * OperationCancelled turns that into a CancellationSignal, which the builders rethrow as
 * PDFExtractorCancellationException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Xml;

namespace Bytescout.PDFExtractor
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents a utility for conversion of PDF to JSON.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class JSONExtractor : BaseTextExtractor, IJSONExtractor
    {
        /// <summary>
        /// Identifies this extractor to the base class as the JSON format.
        /// </summary>
        internal override ExtractorKind FormatKind { get { return ExtractorKind.Json; } }

        /// <summary>
        /// Target path of the current file save, or null for stream output. BuildPageResult and the
        /// legacy image options use it to place images from a relative ImageFolder next to the
        /// output file. GetJSONData itself does not touch it, so a direct call sees whatever the
        /// last save method or Reset left.
        /// </summary>
        private string m_outputFileName;
        /// <summary>
        /// Collects extracted cell text, separated by spaces, for PerformTextAnalysis. It is
        /// recreated at the start of each extraction only when analysis (or font-repair OCR in the
        /// legacy path) is requested; otherwise it keeps its previous value.
        /// </summary>
        private StringBuilder m_rawTextJS;
        /// <summary>
        /// Both flags default to true here, and the registration constructor sets them to true
        /// again.
        /// </summary>
        private bool m_cleanJSON = true;
        private bool m_indentedJSON = true;
        /// <summary>
        /// Zero-initialised, so a new instance starts with the enum's default member until the
        /// property is set.
        /// </summary>
        private OutputStructure m_outputStructure;
        /// <summary>
        /// Random source for AddXMLCrackingNoise. It is readonly but assigned again in the
        /// registration constructor, which the language allows inside a constructor.
        /// </summary>
        private readonly Random m_rand = ByteArrayConverter.Instance.GetRandom();
        /// <summary>
        /// Sets the method for saving document images to the generated JSON. 
        /// </summary>
        [DefaultValue(ImageHandling.None)]
        [Description("Sets the method for saving document images to the generated JSON.")]
        [Category("JSON Format")]
        public ImageHandling SaveImages { get; set; }
        /// <summary>
        /// Sets the folder to put extracted images when 'SaveImages' is set to 'OuterFile'.
        /// </summary>
        [DefaultValue("images")]
        [Description("Sets the folder to put extracted images when 'SaveImages' is set to 'OuterFile'.")]
        [Category("JSON Format")]
        public string ImageFolder { get; set; } = "";
        /// <summary>
        ///  Sets the image format for extracted images.
        /// </summary> 
        [DefaultValue(OutputImageFormat.PNG)]
        [Description("Sets the image format for extracted images. ")]
        [Category("JSON Format")]
        public OutputImageFormat ImageFormat { get; set; }
        /// <summary>
        ///  Sets whether to keep embedded font names during text extraction.
        /// </summary>
        [DefaultValue(false)]
        [Description("By default JSONExtractor replaces names of embedded fonts with standard (or 'descendant') fonts similar by metrics and typeface. This is because embedded fonts differ from fonts installed into your system or absent there at all. Set this property to 'true' if you want to keep the original font names.")]
        [Category("JSON Format")]
        public bool KeepOriginalFontNames { get; set; }
        /// <summary>
        /// Sets whether to allow standalone punctuation characters. If 'false', they will be merged with nearest text object.
        /// </summary>
        [DefaultValue(false)]
        [Description("Sets whether to allow standalone punctuation characters. If 'false', they will be merged with nearest text object.")]
        [Category("Text Extraction")]
        public bool AllowStandalonePunctuation { get; set; }
        /// <summary>
        /// Sets whether to save vector objects to the generated JSON. 
        /// </summary>
        [DefaultValue(false)]
        [Description("Sets whether to save vector objects to the generated JSON. ")]
        [Category("JSON Format")]
        public bool SaveVectors { get; set; }
        /// <summary>
        /// Sets whether to detect the 'underline' text style.
        /// </summary>
        [DefaultValue(false)]
        [Description("Sets whether to detect the 'underline' text style.")]
        [Category("Text Extraction")]
        public bool DetectUnderlineTextStyle { get; set; }
        /// <summary>
        /// Sets whether to detect the 'strikeout' text style.
        /// </summary>
        [DefaultValue(false)]
        [Description("Sets whether to detect the 'strikeout' text style.")]
        [Category("Text Extraction")]
        public bool DetectStrikeoutTextStyle { get; set; }
        /// <summary>
        /// Sets whether to output pretty clean JSON
        /// </summary>
        [Browsable(false)]

        public bool CleanJSON
        {
            get
            {
                return m_cleanJSON;
            }
            set
            {
                // When true, GetJSONData serializes through a JsonSerializerFactory serializer
                // with a custom ContractResolver and a JsonPrefixWriter; when false, through
                // JsonSerializer.SerializeObject.
                m_cleanJSON = value;
            }
        }
        /// <summary>
        ///  Sets whether to generate indented JSON. 
        /// </summary>
        [DefaultValue(true)]
        [Description("Sets whether to generate indented JSON.")]
        [Category("JSON Format")]
        public bool IndentedJSON
        {
            get
            {
                return m_indentedJSON;
            }
            set
            {
                // Applies to both serializer paths in GetJSONData, mapping to Formatting.Indented
                // or Formatting.None.
                m_indentedJSON = value;
            }
        }
        /// <summary>
        /// Sets the structure of output JSON data.
        /// </summary>
        [DefaultValue(OutputStructure.Legacy)]
        [Description("Sets the structure of output JSON data.")]
        [Category("JSON Format")]
        public OutputStructure OutputStructure
        {
            get
            {
                return m_outputStructure;
            }
            set
            {
                // Legacy routes GetJSONData to GetJSONDataLegacy; any other value goes to
                // GetJSONDataObject and changes which keys BuildPageResult emits.
                // OutputTransformation is applied only in the non-Legacy path.
                m_outputStructure = value;
            }
        }
        /// <summary>
        /// Sets JSONPath ('XPath for JSON') expression that you can use to transform the output JSON.
        /// </summary>
        [Description("Sets JSONPath ('XPath for JSON') expression that you can use to transform the output JSON.")]
        [Category("JSON Format")]
        public string OutputTransformation { get; set; }
        /// <summary>
        /// Initializes a new instance of the JSONExtractor class.
        /// </summary>
        public JSONExtractor()
        { }
        /// <summary>
        /// Initializes a new instance of the JSONExtractor class.
        /// </summary>
        /// <param name="registrationName">Your registration name to avoid evaluation warnings.</param>
        /// <param name="registrationKey">Your registration key to avoid evaluation warnings.</param>
        public JSONExtractor(string registrationName, string registrationKey) : base(registrationName, registrationKey)
        {
            // Repeats the field initialisers, so both constructors start with an empty image
            // folder, clean indented output and a random source.
            ImageFolder = "";
            m_cleanJSON = true;
            m_indentedJSON = true;
            m_rand = ByteArrayConverter.Instance.GetRandom();
        }
        /// <summary>
        /// Frees up all the resources and returns to clean state.
        /// </summary>
        public override void Reset()
        {
            // The JSON-specific state is cleared before the base reset.
            ResetJSON();
            base.Reset();
        }
        /// <summary>
        /// Clears all the temporary data.
        /// </summary>
        private void ResetJSON()
        {
            m_outputFileName = null;
        }
        /// <summary>
        /// Extracts all pages to a string. 
        /// </summary>
        public string GetJSONData()
        {
            // An end index of -1 is clamped to the last page by the range overload, so this covers
            // every page.
            return GetJSONData(0, -1);
        }
        /// <summary>
        /// Extracts pages from `startPage' to `endPage', inclusively, to a string.
        /// </summary>
        /// <param name="startPage">0-based index of the first page</param>
        /// <param name="endPage">0-based index of the last page</param>
        public string GetJSONData(int startPage, int endPage)
        {
            // Checked first because PagesInternal is read below for clamping.
            if (DocumentInternal == null)
                throw new PDFExtractorException("Document is not loaded.");

            List<int> pageNumbers = new List<int>();
            // Clamping rule: a negative start becomes 0, and a negative or too-large end becomes
            // the last page. For a 10-page document, (3, -1) gives pages 3..9 and (-2, 50) gives
            // 0..9. (5, 2) still throws after clamping. With zero pages the end becomes -1, so any
            // start of 0 or more throws.
            if (startPage < 0)
                startPage = 0;
            if (endPage < 0 || endPage > PagesInternal.Count - 1)
                endPage = PagesInternal.Count - 1;
            if (startPage > endPage)
                throw new PDFExtractorException("Start page number must be less or equal than end one.");
            // Expands the inclusive range into an explicit index list for the list overload.
            for (int i = startPage; i <= endPage; i++)
                pageNumbers.Add(i);

            return GetJSONData(pageNumbers);
        }
        /// <summary>
        /// Extracts page by its index to a string. 
        /// </summary>
        /// <param name="pageIndex">0-based index of the page</param>
        public string GetJSONData(int pageIndex)
        {
            // A single page is the inclusive range from pageIndex to pageIndex, so an out-of-range
            // index is clamped rather than rejected. For a 10-page document, index 12 becomes 9..9
            // after the end is clamped, and the start of 12 is then greater, so it throws.
            return GetJSONData(pageIndex, pageIndex);

        }
        /// <summary>
        /// Extracts pages using page index ranges definition ('1-5, 8, 11-13')
        /// </summary>
        /// <param name="ranges">Page index ranges definition for extraction.</param>
        public string GetJSONData(string ranges)
        {
            if (DocumentInternal == null)
                throw new PDFExtractorException("Document is not loaded.");
            // The range string is converted against the current page count; GetJSONDataObject and
            // GetJSONDataLegacy then index pages and cached images directly with the resulting
            // indices.
            return GetJSONData(ByteArrayConverter.ConvertPageIndexRangesToPageIndices(ranges, PagesInternal.Count));
        }
        /// <summary>
        /// Extracts pages using page indices in List&lt;int&gt;.
        /// </summary>
        /// <param name="pageIndices">0-based numbers of pages to extract from.</param>
        [ComVisible(false)]
        public string GetJSONData(IList<Int32> pageIndices)
        {
            object json;
            // Legacy yields an XmlDocument and every other structure yields a ParameterCollection
            // (or the JsonSelect result of one). The serializer below receives either as a plain
            // object.
            if (OutputStructure == OutputStructure.Legacy)
                json = GetJSONDataLegacy(pageIndices);
            else
                json = GetJSONDataObject(pageIndices);

            if (CleanJSON)
            {
                var sb = new StringBuilder();
                var options = new JsonOptions()
                {
                    Formatting = IndentedJSON ? Formatting.Indented : Formatting.None,
                    ContractResolver = new ContractResolver()
                };
                // The serializer writes through JsonPrefixWriter into the StringBuilder, so each
                // line it writes passes that writer's leading-'=' handling before it reaches the
                // result string.
                JsonSerializerFactory.Create(options).Serialize(new JsonPrefixWriter(new StringWriter(sb)), json);
                return sb.ToString();
            }
            else
            {
                return JsonSerializer.SerializeObject(json, IndentedJSON ? Formatting.Indented : Formatting.None);
            }
        }
        /// <summary>
        /// Extracts all pages to the file.
        /// </summary>
        /// <param name="fileName">Full path and name of the output file.</param>
        public void SaveJSONToFile(string fileName)
        {
            // Recorded before extraction so a relative ImageFolder resolves next to this file.
            m_outputFileName = fileName;
            // The whole JSON string is built before the file is opened. Extraction errors
            // propagate unchanged and leave no file touched; only write failures are wrapped
            // below.
            string jsonString = GetJSONData();
            try
            {
                // Append is false, so an existing file is overwritten. Encoding.UTF8 makes
                // StreamWriter emit a UTF-8 byte order mark.
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(jsonString);
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Could not save output file.", ex);
            }
        }
        /// <summary>
        /// Extracts pages from `startPage' to `endPage', inclusively, to the file.
        /// </summary>
        /// <param name="startPage">0-based index of the first page</param>
        /// <param name="endPage">0-based index of the last page</param>
        /// <param name="fileName">Full path and name of the output file.</param>
        public void SaveJSONToFile(int startPage, int endPage, string fileName)
        {
            // Same flow as the all-pages save: record the path, build the full string, then write
            // it, wrapping only I/O errors.
            m_outputFileName = fileName;
            string jsonString = GetJSONData(startPage, endPage);
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(jsonString);
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Could not save output file.", ex);
            }
        }
        /// <summary>
        /// Extracts page by its index to the file.
        /// </summary>
        /// <param name="pageIndex">0-based index of the page</param>
        /// <param name="fileName">Full path and name of the output file.</param>
        public void SaveJSONToFile(int pageIndex, string fileName)
        {
            // Same flow as the other file saves, for a single page clamped as in GetJSONData(int).
            m_outputFileName = fileName;
            string jsonString = GetJSONData(pageIndex);
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(jsonString);
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Could not save output file.", ex);
            }
        }
        /// <summary>
        /// Extracts pages using page index ranges definition ('1-5, 8, 11-13-) to the file.
        /// </summary>
        /// <param name="ranges">Page index ranges definition for extraction.</param>
        /// <param name="fileName">Full path and name of the output file.</param>
        public void SaveJSONToFile(string ranges, string fileName)
        {
            // Same flow as the other file saves; the range string is parsed inside
            // GetJSONData(string).
            m_outputFileName = fileName;
            string jsonString = GetJSONData(ranges);
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(jsonString);
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Could not save output file.", ex);
            }
        }
        /// <summary>
        /// Extracts pages using page indices in List&lt;int&gt; to the file.
        /// </summary>
        /// <param name="pageIndices">0-based numbers of pages to extract from.</param>
        /// <param name="fileName">Full path and name of the output file.</param>
        [ComVisible(false)]
        public void SaveJSONToFile(IList<Int32> pageIndices, string fileName)
        {
            // Same flow as the other file saves, using the caller's index list as given.
            m_outputFileName = fileName;
            string jsonString = GetJSONData(pageIndices);
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.Write(jsonString);
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Could not save output file.", ex);
            }
        }
        /// <summary>
        /// Extracts all pages and puts the result to the stream.
        /// </summary>
        /// <param name="stream">The output IStream to put the resulting JSON data.</param>
        [ComVisible(false)]
        public void SaveJSONToStream(Stream stream)
        {
            // Cleared so a relative ImageFolder resolves under the temp path instead of next to an
            // earlier output file.
            m_outputFileName = null;
            string jsonString = GetJSONData();
            try
            {
                // The writer uses StreamWriter's default UTF-8 encoding without a byte order mark
                // and is flushed but not disposed, so the caller's stream stays open and
                // positioned after the JSON.
                var sw = new StreamWriter(stream);
                sw.Write(jsonString);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Can not save output data to output stream", ex);
            }
        }

        /// <summary>
        /// Extracts pages from `startPage' to `endPage' and puts the result to the stream.
        /// </summary>
        /// <param name="startPage">0-based index of the first page</param>
        /// <param name="endPage">0-based index of the last page</param>
        /// <param name="stream">The output IStream to put the resulting JSON data.</param>
        [ComVisible(false)]
        public void SaveJSONToStream(int startPage, int endPage, Stream stream)
        {
            // Same stream flow as the all-pages variant: no output file name, full string built
            // first, flushed writer left undisposed.
            m_outputFileName = null;
            string jsonString = GetJSONData(startPage, endPage);
            try
            {
                var sw = new StreamWriter(stream);
                sw.Write(jsonString);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Can not save output data to output stream", ex);
            }
        }

        /// <summary>
        /// Extracts page by its index and puts the result to the stream.
        /// </summary>
        /// <param name="pageIndex">0-based index of the page</param>
        /// <param name="stream">The output IStream to put the resulting JSON data.</param>
        [ComVisible(false)]
        public void SaveJSONToStream(int pageIndex, Stream stream)
        {
            // Same stream flow as the all-pages variant for one page.
            m_outputFileName = null;
            string jsonString = GetJSONData(pageIndex);
            try
            {
                var sw = new StreamWriter(stream);
                sw.Write(jsonString);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Can not save output data to output stream", ex);
            }
        }
        /// <summary>
        /// Extracts pages using page index ranges definition ('1-5, 8, 11-13') and puts the resulting JSON data to the stream.
        /// </summary>
        /// <param name="ranges">Page index ranges definition for extraction.</param>
        /// <param name="stream">The output IStream to put the resulting JSON data.</param>
        [ComVisible(false)]
        public void SaveJSONToStream(string ranges, Stream stream)
        {
            // Same stream flow as the all-pages variant for a range string.
            m_outputFileName = null;
            string jsonString = GetJSONData(ranges);
            try
            {
                var sw = new StreamWriter(stream);
                sw.Write(jsonString);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Can not save output data to output stream", ex);
            } 
        }
        /// <summary>
        /// Extracts pages using page indices in List&lt;int&gt; and puts the result to the stream.
        /// </summary>
        /// <param name="pageIndices">0-based numbers of pages to extract from.</param>
        /// <param name="stream">The output IStream to put the resulting JSON data.</param>
        [ComVisible(false)]
        public void SaveJSONToStream(IList<Int32> pageIndices, Stream stream)
        {
            // Same stream flow as the all-pages variant for an explicit index list.
            m_outputFileName = null;
            string jsonString = GetJSONData(pageIndices);
            try
            {
                var sw = new StreamWriter(stream);
                sw.Write(jsonString);
                sw.Flush();
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Can not save output data to output stream", ex);
            }
        }
        /// <summary>
        /// Extracts all pages to byte array and returns it.
        /// </summary>
        /// <returns>JSON data in UTF-8 encoded byte array.</returns>
        public object GetJSONAsVariant()
        {
            // SaveJSONToStream flushes its writer, so ToArray holds the complete UTF-8 bytes
            // before the stream is disposed.
            using (MemoryStream mem = new MemoryStream())
            {
                SaveJSONToStream(mem);
                return ByteArrayConverter.ToVariant(mem.ToArray());
            }
        }
        /// <summary>
        /// Extracts pages from `startPage' to `endPage', inclusively, to byte array and returns it.
        /// </summary>
        /// <param name="startPage">0-based index of the first page</param>
        /// <param name="endPage">0-based index of the last page</param>
        /// <returns>JSON data in UTF-8 encoded byte array.</returns>
        public object GetJSONAsVariant(int startPage, int endPage)
        {
            // Same as the all-pages variant, over the clamped inclusive page range.
            using (MemoryStream mem = new MemoryStream())
            {
                SaveJSONToStream(startPage, endPage, mem);
                return ByteArrayConverter.ToVariant(mem.ToArray());
            }
        }
        /// <summary>
        /// Extracts pages using page index ranges definition ('1-5, 8, 11-13') to byte array and returns it.
        /// </summary>
        /// <param name="ranges">Page index ranges definition for extraction.</param>
        /// <returns>JSON data in UTF-8 encoded byte array.</returns>
        public object GetJSONAsVariant(string ranges)
        {
            // Same as the all-pages variant, over pages parsed from the range string.
            using (MemoryStream mem = new MemoryStream())
            {
                SaveJSONToStream(ranges, mem);
                return ByteArrayConverter.ToVariant(mem.ToArray());
            }
        }
        /// <summary>
        /// Builds the Legacy output as an XmlDocument with a "document" root holding one element
        /// per requested page, produced by XMLExtractor.ExtractPageXML. If OCRMode is
        /// AutoRepairFonts and text analysis reports corrupted text, it runs the whole extraction a
        /// second time with font-repairing OCR. needOCR is cleared for that pass, so there are at
        /// most two passes.
        /// </summary>
        XmlDocument GetJSONDataLegacy(IList<Int32> pageIndices)
        {
            // The license check runs before the document and argument checks.
            if (OcrSessionState.IsLicensed && !OcrSessionState.IsLicenseValid)
                throw new PDFExtractorException(RegInformation.RegistrationErrorMessage);
            if (DocumentInternal == null)
                throw new PDFExtractorException("Document is not loaded.");
            if (pageIndices == null)
                throw new ArgumentException("Page indices cannot be null.");
            // Runs before the first page is read; the retry pass does not call it again.
            PrepareForOperation();
            bool needOCR = (OCRMode == OCRMode.AutoRepairFonts);
            // Saved so the mode switched for the retry pass can be restored before returning.
            OCRMode curOCRMode = OCRMode;

            // The loop repeats only through the continue below; every other path returns or
            // throws.
            while (true)
            {
                // Performing extraction for each page
                XmlDocument res = new XmlDocument();
                XmlElement documentElem = res.CreateElement("document");
                res.AppendChild(documentElem);

                Boolean cancel = false;
                float fTotalConfidence = 0;
                int countConfidence = 0;
                // Font-repair mode needs the raw text even when EnableTextAnalysis is off, because
                // the retry decision depends on the analysis result.
                if (EnableTextAnalysis || needOCR)
                {
                    m_rawTextJS = new StringBuilder();
                }

                PageImages[] cachedImages = null;
                if (SaveImages != ImageHandling.None)
                {
                    // Images for the whole document are loaded once and indexed by page number.
                    // This requires every requested index to be a valid document page.
                    cachedImages = PageImages.LoadAll(DocumentInternal, Geometry.ImageType.png);
                }

                try
                {
                    for (int i = 0; i < pageIndices.Count; i++)
                    {
                        var xcallback = new XmlProgressState();
                        xcallback.Extractor = this;

                        XMLExtractor.XmlImageOptions pageimgparams = null;
                        PageImages pageImage = null;
                        if (SaveImages != ImageHandling.None)
                        {
                            // Each page's image set is handed to the XML builder and disposed
                            // after the page. The cached array itself is reloaded on each pass.
                            pageImage = cachedImages[pageIndices[i]];
                            pageimgparams = new XMLExtractor.XmlImageOptions()
                            {
                                OutputFileName = m_outputFileName,
                                PageImage = pageImage,
                                SaveBase64 = SaveImages == ImageHandling.Embed,
                                ImageFormat = ImageFormat,
                                ImageFolder = ImageFolder
                            };
                        }
                        // Pages are looked up by document index, while the progress callback uses
                        // the position i in the request list.
                        ContentReader page = (ContentReader)PagesInternal[pageIndices[i]];

                        // Setting up text extraction callback
                        xcallback.PageIndex = i;
                        xcallback.PageCount = pageIndices.Count;
                        // Installs the progress callback for this page; it is removed after the
                        // page, so later reads of the page report nothing.
                        page.Mode = xcallback.ReportProgress;
                        // OVERRIDE COLUMNS CUSTOM PARAMS
                        if (CustomExtractionColumns != null && CustomExtractionColumns.Length > 0)
                        {
                            // Custom column edges replace any edges the page already had before
                            // the page is laid out.
                            page.presetEdges.Clear();
                            page.presetEdges.AddRange(CustomExtractionColumns);
                        }
                        XmlElement pageElem = XMLExtractor.ExtractPageXML(this, page, pageimgparams, res, pageIndices[i],
                            KeepOriginalFontNames, AllowStandalonePunctuation, SaveVectors,
                            DetectUnderlineTextStyle, DetectStrikeoutTextStyle, m_rawTextJS);
                        // Tolerance is summed for every page but counted only when positive. For
                        // tolerances 80, 0 and 90 the total is 170 over 2 pages, so the average
                        // below is 85.
                        fTotalConfidence += page.Tolerance;
                        countConfidence += ((page.Tolerance > 0) ? 1 : 0);
                        // Overwritten on each page, so after the loop these hold the last page's
                        // columns and text regions.
                        ExtractionColumns = page.ColumnEdges.ToArray();
                        OCREngineErrorMessage = page.textRegions;
                        documentElem.AppendChild(pageElem);

                        page.Mode = null;
                        if (pageImage != null) pageImage.Dispose();
                    }
                    OCRPageCount = countConfidence;
                    // Averages only over pages with a positive tolerance, and yields 0 when there
                    // are none instead of dividing by zero.
                    OCROverallConfidence = countConfidence > 0 ? fTotalConfidence / countConfidence : 0;
                    documentElem.SetAttribute("page_count", pageIndices.Count.ToString());
                    documentElem.SetAttribute("ocr_page_count", OCRPageCount.ToString());
                    if (OCROverallConfidence > 0)
                        documentElem.SetAttribute("ocr_confidence", OCROverallConfidence.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

                    OcrSessionState.RegisterProcessedPages(pageIndices.Count);
                    OcrSessionState.SetRemainingPages(0);
                    // A final 100% event gives the caller one more chance to cancel after all
                    // pages are done; OperationCancelled throws, skipping analysis and return.
                    FireProgressChanged(OngoingOperation.DocumentProcessing, 100, ref cancel);
                    if (cancel)
                        OperationCancelled();
                    if (EnableTextAnalysis || needOCR)
                    {
                        PerformTextAnalysis(m_rawTextJS.ToString());
                    }
                    // The retry runs only when analysis produced a valid result that marks the
                    // text as corrupted. Pages and the cached text pages are discarded so the next
                    // pass re-reads them under the new OCR mode.
                    if (needOCR && TextAnalysisResults.AnalysisStatus == TextAnalysisStatus.Valid && TextAnalysisResults.IsTextCorrupted)
                    {
                        OCRMode = OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
                        needOCR = false;
                        PagesInternal.Clear();
                        _cachedTextPages = null;
                        continue;
                    }
                    // Restores the caller's OCR mode before returning.
                    OCRMode = curOCRMode;
                    return res;
                }
                catch (CancellationSignal)
                {
                    // Internal cancellation from the callbacks or the final progress event is
                    // rethrown as the public cancellation exception.
                    throw new PDFExtractorCancellationException();
                }
            }
        }

        /// <summary>
        /// Builds the object tree for all non-Legacy structures: {"document": {..., "pages":
        /// [...]}}, with one ParameterCollection per requested page from BuildPageResult. If
        /// OutputTransformation is set, it returns the JsonSelect result of that tree instead of
        /// the tree itself. Unlike the legacy path there is no font-repair retry, so the raw text
        /// buffer is created only for EnableTextAnalysis.
        /// </summary>
        object GetJSONDataObject(IList<Int32> pageIndices)
        {
            if (OcrSessionState.IsLicensed && !OcrSessionState.IsLicenseValid)
                throw new PDFExtractorException(RegInformation.RegistrationErrorMessage);
            if (DocumentInternal == null)
                throw new PDFExtractorException("Document is not loaded.");
            if (pageIndices == null)
                throw new ArgumentException("Page indices cannot be null.");
            PrepareForOperation();

            // Performing extraction for each page
            var result = new ParameterCollection();
            List<ParameterCollection> pages = new List<ParameterCollection>();

            Boolean cancel = false;
            float fTotalConfidence = 0;
            int countConfidence = 0;
            if (EnableTextAnalysis)
            {
                m_rawTextJS = new StringBuilder();
            }

            PageImages[] cachedImages = null;
            if (SaveImages != ImageHandling.None)
            {
                // Loaded for any SaveImages other than None, though BuildPageResult writes image
                // entries only for LegacyFixed.
                cachedImages = PageImages.LoadAll(DocumentInternal, Geometry.ImageType.png);
            }
            try
            {
                for (int i = 0; i < pageIndices.Count; i++)
                {
                    var xcallback = new ObjectProgressState();
                    xcallback.Extractor = this;

                    // Images are looked up by document page index; the progress callback below
                    // uses the list position.
                    var pageImage = SaveImages != ImageHandling.None ? cachedImages[pageIndices[i]] : null;
                    var page = (ContentReader)PagesInternal[pageIndices[i]];

                    // Setting up text extraction callback
                    xcallback.PageIndex = i;
                    xcallback.PageCount = pageIndices.Count;
                    page.Mode = xcallback.ReportProgress;

                    // OVERRIDE COLUMNS CUSTOM PARAMS
                    if (CustomExtractionColumns != null && CustomExtractionColumns.Length > 0)
                    {
                        page.presetEdges.Clear();
                        page.presetEdges.AddRange(CustomExtractionColumns);
                    }

                    // BuildPageResult applies the extraction area, runs table detection and writes
                    // the rows, annotations, images and vectors, so the page statistics read below
                    // are valid only after it returns.
                    var pageJson = BuildPageResult(page, pageImage, pageIndices[i]);

                    pages.Add(pageJson);
                    fTotalConfidence += page.Tolerance;
                    countConfidence += ((page.Tolerance > 0) ? 1 : 0);
                    ExtractionColumns = page.ColumnEdges.ToArray();
                    OCREngineErrorMessage = page.textRegions;

                    page.Mode = null;
                    // The page's image set is disposed here after BuildPageResult has used it, not
                    // inside BuildPageResult.
                    if (pageImage != null) pageImage.Dispose();
                }
                OCRPageCount = countConfidence;
                // Same averaging as the legacy path: only pages with positive tolerance count, and
                // 0 when none did.
                OCROverallConfidence = countConfidence > 0 ? fTotalConfidence / countConfidence : 0;

                OcrSessionState.RegisterProcessedPages(pageIndices.Count);
                OcrSessionState.SetRemainingPages(0);
                FireProgressChanged(OngoingOperation.DocumentProcessing, 100, ref cancel);
                if (cancel)
                    OperationCancelled();
                if (EnableTextAnalysis)
                {
                    PerformTextAnalysis(m_rawTextJS.ToString());
                }

                var doc = new ParameterCollection();
                // Only LegacyFixed adds document-level counts; the other structures carry just the
                // pages array.
                if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
                {
                    doc.Add(new JsonEntry("page_count", pageIndices.Count.ToString()));
                    doc.Add(new JsonEntry("ocr_page_count", OCRPageCount.ToString()));
                    if (OCROverallConfidence > 0)
                        doc.Add(new JsonEntry("ocr_confidence", OCROverallConfidence.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                }
                // Pages keep request order, so the array follows pageIndices, including repeated
                // indices.
                doc.Add(new JsonEntry("pages", new JsonArray(pages)));

                result.Add(new JsonEntry("document", doc));
                if (!string.IsNullOrEmpty(this.OutputTransformation))
                {
                    // The JSONPath expression is applied to the full tree including the "document"
                    // wrapper, so paths must start from that root.
                    return result.JsonSelect(this.OutputTransformation);
                }
                return result;
            }
            catch (CancellationSignal)
            {
                throw new PDFExtractorCancellationException();
            }
        }

        /// <summary>
        /// Text writer used on the CleanJSON path that removes a single leading '=' from any line
        /// passed to WriteLine before writing it; other lines pass through unchanged.
        /// </summary>
        internal class JsonPrefixWriter : JsonTextWriterBase
        {
            public JsonPrefixWriter(TextWriter writer) : base(writer)
            {
            }
            public override void WriteLine(string value)
            {
                // Only the first character is dropped: "=abc" is written as "abc" and "==x" as
                // "=x".
                if (value.StartsWith("=") || value.StartsWith("="))
                {
                    base.WriteLine(value.Substring(1));
                    return;
                }
                base.WriteLine(value);
            }
        }

        /// <summary>
        /// Builds one page's object for the non-Legacy structures. It sets the reader's extraction
        /// area and options, detects the table layout, then walks rows and cells into entries whose
        /// keys depend on OutputStructure. LegacyFixed can also receive annotations, images,
        /// vectors and page metrics. Side effects: it updates ExtractionColumns and
        /// OCREngineErrorMessage, and it appends cell text to the raw text buffer when that buffer
        /// exists.
        /// </summary>
        internal ParameterCollection BuildPageResult(ContentReader reader, PageImages pageImages, int pageIndex)
        {
            PrepareReader(reader);

            // With no extraction area set, the whole page is used: a page with Left 0, Right 612,
            // Bottom 0 and Top 792 gets a 612 by 792 rectangle at origin 0,0.
            bool needsExtraction = ExtractionAreaInternal == Rectangle.Empty;
            if (!needsExtraction)
            {
                ApplyExtractionArea(reader, ExtractionAreaInternal);
            }
            else
            {
                float x = 0, y = 0;
                float w = (float)(reader.Right - reader.Left);
                float h = (float)(reader.Top - reader.Bottom);
                ApplyExtractionArea(reader, new RectangleF(x, y, w, h));
            }
            if (RequiresProcessing())
            {
                // Marks the reader as needing its content rebuilt when the base settings require
                // extra processing.
                reader.NeedsRefresh = true;
            }

            ParameterCollection page = new ParameterCollection();
            page.Add(new JsonEntry("index", pageIndex.ToString()));
            if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
            {
                page.Add(new JsonEntry("width", reader.PageWidthPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                page.Add(new JsonEntry("height", reader.PageHeightPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }

            List<ParameterCollection> rows = new List<ParameterCollection>();

            // OVERRIDE COLUMNS CUSTOM PARAMS
            if (CustomExtractionColumns != null && CustomExtractionColumns.Length > 0)
            {
                reader.presetEdges.Clear();
                reader.presetEdges.AddRange(CustomExtractionColumns);
            }

            // Reader options must be set before TryDetectTable, which builds the cell grid read
            // below.
            reader.KeepOriginalFontNames = KeepOriginalFontNames;
            reader.AllowStandalonePunctuation = AllowStandalonePunctuation;
            reader.DetectUnderlineTextStyle = DetectUnderlineTextStyle;
            reader.DetectStrikeoutTextStyle = DetectStrikeoutTextStyle;

            reader.TryDetectTable(false);

            ExtractionColumns = reader.ColumnEdges.ToArray();
            OCREngineErrorMessage = reader.textRegions;

            if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
            {
                // Written as "True" or "False" from bool.ToString, not as a JSON boolean.
                page.Add(new JsonEntry("OCRWasPerformed", (reader.Tolerance > 0).ToString()));
                if (reader.Tolerance > 0)
                    page.Add(new JsonEntry("OCROverallConfidence", reader.Tolerance.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
            }

            int rowscount = reader.CellRowCount;
            bool first = true;
            // Only these four structures produce a "row" array; OnlyAnnotations and OnlyLinks skip
            // the cell grid entirely.
            if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyText || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.FieldValue || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyFormFields)
            {
                for (int row = 0; row < rowscount; row++)
                {
                    ParameterCollection reco = new ParameterCollection();
                    List<ParameterCollection> cols = new List<ParameterCollection>();
                    // horizontal text groups
                    int colscount = reader.GetCellCount(row);
                    bool any = false;
                    for (int col = 0; col < colscount; col++)
                    {
                        // vertical text groups
                        CellEntry vgroup = reader.GetItem(row, col);
                        bool isControl = false;
                        // A null result becomes an empty string so the length checks below are
                        // safe. Trimming and normalising happen before the text is recorded.
                        string text = reader.GetVerticalGroupText(vgroup, false, false) ?? "";
                        if (this.TrimSpaces)
                            text = text.Trim();
                        if (this.NormalizeText)
                            text = ByteArrayConverter.NormalizeString(text);
                        // The raw text is captured before AddXMLCrackingNoise, so text analysis
                        // sees the real page text, not the replaced message.
                        m_rawTextJS?.Append(text).Append(' ');
                        text = AddXMLCrackingNoise(text, OcrSessionState.IsLicensed);
                        // Empty grid positions and empty non-control cells are skipped unless
                        // formatting is preserved; form controls are kept even with no text.
                        if (vgroup == null)
                        {
                            if (!this.PreserveFormattingOnTextExtraction)
                                continue;
                        }
                        else
                        {
                            if (!vgroup.Sheet.IsControl && !PreserveFormattingOnTextExtraction && text.Length == 0)
                                continue;
                            isControl = vgroup.Sheet.IsControl;
                        }

                        // OnlyFormFields keeps only control cells; every other structure keeps all
                        // cells that survived the skips above.
                        if (this.OutputStructure != Bytescout.PDFExtractor.OutputStructure.OnlyFormFields || isControl)
                        {
                            // any marks a row that has real content, and decides the leading-row
                            // trimming below.
                            if (text.Length > 0 | isControl)
                                any = true;

                            if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
                            {
                                ParameterCollection tmpObj = new ParameterCollection();
                                // In LegacyFixed a cell with content gets its metrics from
                                // WriteFieldRect, wrapped as {"text": {...}} for text or
                                // {"control": {...}} for a form field. A kept empty cell becomes
                                // {"text": ""} with no metrics.
                                if (text.Length > 0 | isControl)
                                {
                                    WriteFieldRect(reader, vgroup, ref tmpObj);
                                    tmpObj.Add(new JsonEntry("text", text));
                                    if (!isControl)
                                    {
                                        cols.Add(new ParameterCollection() {
                                            new JsonEntry("text", tmpObj)
                                        });
                                    }
                                    else
                                    {
                                        cols.Add(new ParameterCollection { new JsonEntry("control", tmpObj) });
                                    }
                                }
                                else
                                {
                                    cols.Add(new ParameterCollection {
                                            new JsonEntry("text", "")
                                        });
                                }
                            }
                            if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyFormFields)
                            {
                                ParameterCollection tmpObj = new ParameterCollection();
                                // OnlyFormFields puts the field metrics and text directly in the
                                // column object, without the "text" or "control" wrapper used by
                                // LegacyFixed.
                                if (text.Length > 0 | isControl)
                                    WriteFieldRect(reader, vgroup, ref tmpObj);
                                tmpObj.Add(new JsonEntry("text", text));
                                cols.Add(tmpObj);
                            }
                            else if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyText)
                            {
                                ParameterCollection tmpObj = new ParameterCollection { new JsonEntry("text", text) };
                                cols.Add(tmpObj);
                            }
                            else if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.FieldValue)
                            {
                                // Keys use the grid column index, so skipped cells leave gaps: a
                                // row whose column 1 was empty yields "column0" and "column2"
                                // only.
                                reco.Add(new JsonEntry($"column{col}", text));
                            }
                        }
                    }
                    bool doAdd = true;
                    // With TrimSpaces, rows are dropped only until the first row with content;
                    // later empty rows are kept. Rows [empty, empty, "A", empty] produce ["A",
                    // empty].
                    if (TrimSpaces)
                    {
                        if (first)
                        {
                            // first line removal needed
                            if (any)
                            {
                                // stop removal
                                first = false;
                            }
                            else
                            {
                                doAdd = false;
                            }
                        }
                    }
                    if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyFormFields)
                    {
                        // In OnlyFormFields a row without any control cell is dropped.
                        if (cols.Count == 0)
                            doAdd = false;
                    }
                    if (doAdd)
                    {
                        if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyText || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyFormFields)
                        {
                            // FieldValue rows already hold their columnN entries directly, so only
                            // the other three structures wrap cells in a "column" array.
                            reco.Add(new JsonEntry("column", new JsonArray(cols)));
                        }
                        rows.Add(reco);
                    }
                }
                page.Add(new JsonEntry("row", new JsonArray(rows)));
            }

            if (ExtractAnnotations)
            {
                if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyAnnotations || this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyLinks)
                {
                    List<ParameterCollection> annots = new List<ParameterCollection>();
                    foreach (GraphLayout.Annotation an in reader.GetAnnotations())
                    {
                        // OnlyLinks keeps only annotations whose type is exactly "Link";
                        // LegacyFixed and OnlyAnnotations keep every annotation.
                        if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.OnlyLinks && an.Type != "Link")
                            continue;

                        ParameterCollection annObj = new ParameterCollection();
                        annObj.Add(new JsonEntry("type", an.Type));
                        annObj.Add(new JsonEntry("id", an.Name));
                        annObj.Add(new JsonEntry("title", an.Title));
                        annObj.Add(new JsonEntry("text", an.Text));
                        // Geometry keys are omitted for annotations with an empty rectangle.
                        if (!an.Rect.IsEmpty)
                        {
                            annObj.Add(new JsonEntry("x", an.Rect.X.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            annObj.Add(new JsonEntry("y", an.Rect.Y.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            annObj.Add(new JsonEntry("width", an.Rect.Width.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            annObj.Add(new JsonEntry("height", an.Rect.Height.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        annots.Add(annObj);
                    }
                    // The "annotations" key is added only when at least one annotation passed the
                    // filter.
                    if (annots.Count > 0)
                        page.Add(new JsonEntry("annotations", new JsonArray(annots)));
                }
            }

            if (SaveImages != ImageHandling.None && this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
            {
                // Image selection follows the extraction area when one is set, so only images in
                // that area are listed.
                if (!ExtractionAreaInternal.IsEmpty)
                {
                    RectangleF rc = ExtractionAreaInternal;
                    pageImages.SelectArea(rc.Left, rc.Top, rc.Width, rc.Height);
                }
                else
                    pageImages.SelectAll();

                int cc = pageImages.GetImageCount();
                List<ParameterCollection> imgs = new List<ParameterCollection>();
                for (int imgidx = 0; imgidx < cc; imgidx++)
                {
                    Bitmap img = pageImages.GetImage(imgidx, false);
                    RectangleF ir = pageImages.GetImageRect(imgidx, false);

                    ParameterCollection imgObj = new ParameterCollection();
                    {
                        // Embed writes the encoded bytes as base64 under "data"; any other
                        // non-None mode writes a file and puts its path under "data".
                        if (SaveImages == ImageHandling.Embed)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                img.Save(ms, XMLExtractor.GetImageFormat(ImageFormat));
                                ms.Flush();
                                imgObj.Add(new JsonEntry("x", ir.X.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("y", ir.Y.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("width", ir.Width.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("height", ir.Height.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("type", "base64encoded"));
                                imgObj.Add(new JsonEntry("format", XMLExtractor.GetImageExtension(ImageFormat).ToLower()));
                                imgObj.Add(new JsonEntry("data", Convert.ToBase64String(ms.ToArray())));
                            }
                        }
                        else
                        {
                            // File names combine page index, image index and the extension for
                            // ImageFormat, so page 2's first image becomes "img-2-0." plus that
                            // extension, overwriting any file with the same name.
                            string filename = String.Format("img-{0}-{1}.{2}", pageIndex, imgidx, XMLExtractor.GetImageExtension(ImageFormat));
                            string definitiveFolder;
                            string fullpath;
                            string imguri;
                            if (!string.IsNullOrEmpty(ImageFolder))
                            {
                                if (Uri.TryCreate(ImageFolder, UriKind.RelativeOrAbsolute, out Uri target))
                                {
                                    // A relative folder is placed under the output file's
                                    // directory, or under the temp path when there is no output
                                    // file. The JSON keeps the relative path so it stays valid
                                    // beside the output.
                                    if (!target.IsAbsoluteUri)
                                    {
                                        definitiveFolder = Path.Combine(!string.IsNullOrEmpty(m_outputFileName) ? Path.GetDirectoryName(Path.GetFullPath(m_outputFileName)) : Path.GetTempPath(), ImageFolder);
                                        fullpath = Path.Combine(definitiveFolder, filename);
                                        imguri = Path.Combine(ImageFolder, filename); // output folder is relative and we don't need get local folder
                                    }
                                    else if (target.IsFile)
                                    {
                                        definitiveFolder = ImageFolder; // output folder is absolute
                                        fullpath = Path.Combine(ImageFolder, filename);
                                        imguri = fullpath;
                                    }
                                    else
                                    {
                                        // Absolute URIs that are not file paths, and strings that
                                        // do not parse as a URI, are both rejected.
                                        throw new PDFExtractorException("Invalid ImageFolder specified.");
                                    }
                                }
                                else
                                {
                                    throw new PDFExtractorException("Invalid ImageFolder specified.");
                                }
                            }
                            else
                            {
                                // With no folder set, images go to the process's current directory
                                // and the JSON stores just the file name.
                                definitiveFolder = Directory.GetCurrentDirectory(); // output to current folder
                                fullpath = Path.Combine(definitiveFolder, filename);
                                imguri = filename;
                            }
                            // The target folder is created when missing; a failure there is
                            // wrapped as a PDFExtractorException.
                            if (!Directory.Exists(definitiveFolder))
                            {
                                try
                                {
                                    Directory.CreateDirectory(definitiveFolder);
                                }
                                catch (Exception ex)
                                {
                                    throw new PDFExtractorException("Could not create folder for images.", ex);
                                }
                            }
                            {
                                img.Save(fullpath, XMLExtractor.GetImageFormat(ImageFormat));
                                imgObj.Add(new JsonEntry("x", ir.X.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("y", ir.Y.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("width", ir.Width.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("height", ir.Height.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                                imgObj.Add(new JsonEntry("type", "file"));
                                imgObj.Add(new JsonEntry("format", XMLExtractor.GetImageExtension(ImageFormat).ToLower()));
                                imgObj.Add(new JsonEntry("data", imguri));
                            }
                        }
                    }
                    imgs.Add(imgObj);
                }
                page.Add(new JsonEntry("image", new JsonArray(imgs)));
            }
            if (SaveVectors)
            {
                if (this.OutputStructure == Bytescout.PDFExtractor.OutputStructure.LegacyFixed)
                {
                    List<ParameterCollection> vecs = new List<ParameterCollection>();
                    // Vector output, LegacyFixed only, lists the bounds of each cell returned by
                    // CollectCells.
                    foreach (Band v in reader.CollectCells())
                    {
                        {
                            ParameterCollection vecObj = new ParameterCollection();
                            vecObj.Add(new JsonEntry("x", v.X.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            vecObj.Add(new JsonEntry("y", v.Y.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            vecObj.Add(new JsonEntry("width", v.Width.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            vecObj.Add(new JsonEntry("height", v.Height.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
                            vecs.Add(vecObj);
                        }
                    }
                    page.Add(new JsonEntry("vector", new JsonArray(vecs)));
                }
            }
            if (!OcrSessionState.IsLicensed)
            {
                if (page.Count > 0)
                {
                    // An "info" entry from the session state is appended to each non-empty page
                    // when no license is active.
                    page.Add(new JsonEntry("info", OcrSessionState.GetInfo()));
                }
            }
            return page;
        }

        /// <summary>
        /// Adds one cell's form-field description (for controls), font, colours, OCR confidence and
        /// position to obj. vgroup must not be null, because both the control check and the bounds
        /// dereference it.
        /// </summary>
        private void WriteFieldRect(ContentReader reader, CellEntry vgroup, ref ParameterCollection obj)
        {
            if (vgroup.Sheet.IsControl)
            {
                if (vgroup.Sheet.FieldType == FormFieldType.EditBox)
                {
                    obj.Add(new JsonEntry("type", "editbox"));
                    obj.Add(new JsonEntry("id", vgroup.Sheet.FieldName));
                }
                else if (vgroup.Sheet.FieldType == FormFieldType.CheckBox)
                {
                    obj.Add(new JsonEntry("type", "checkbox"));
                    obj.Add(new JsonEntry("id", vgroup.Sheet.FieldName));
                    // State is written with ToString of whatever type State has.
                    obj.Add(new JsonEntry("state", vgroup.Sheet.State.ToString()));
                }
                else if (vgroup.Sheet.FieldType == FormFieldType.RadioButton)
                {
                    obj.Add(new JsonEntry("type", "radiobutton"));
                    obj.Add(new JsonEntry("id", vgroup.Sheet.FieldName));
                    obj.Add(new JsonEntry("state", vgroup.Sheet.State.ToString()));
                    obj.Add(new JsonEntry("value", vgroup.Sheet.Value));
                }
                else if (vgroup.Sheet.FieldType == FormFieldType.ComboBox || vgroup.Sheet.FieldType == FormFieldType.ListBox)
                {
                    obj.Add(new JsonEntry("type", vgroup.Sheet.FieldType == FormFieldType.ComboBox ? "combobox" : "listbox"));
                    obj.Add(new JsonEntry("id", vgroup.Sheet.FieldName));
                    List<ParameterCollection> values = new List<ParameterCollection>();
                    int itemIndex = 0;
                    if (vgroup.Sheet.Items != null)
                    {
                        // Each list item is a string array: element 0 is the value and an optional
                        // non-null element 1 the label. "selected" is added only for items the
                        // sheet reports as selected, so unselected items have no such key.
                        foreach (string[] item in vgroup.Sheet.Items)
                        {
                            ParameterCollection valueObj = new ParameterCollection();
                            valueObj.Add(new JsonEntry("value", AddXMLCrackingNoise(item[0], OcrSessionState.IsLicensed)));
                            if (item.Length > 1 && item[1] != null)
                                valueObj.Add(new JsonEntry("label", AddXMLCrackingNoise(item[1], OcrSessionState.IsLicensed)));
                            if (vgroup.Sheet.IsItemSelected(itemIndex))
                                valueObj.Add(new JsonEntry("selected", true));
                            values.Add(valueObj);
                            itemIndex++;
                        }
                    }
                    obj.Add(new JsonEntry("values", new JsonArray(values)));
                }
                else if (vgroup.Sheet.FieldType == FormFieldType.Button)
                {
                    obj.Add(new JsonEntry("type", "button"));
                    obj.Add(new JsonEntry("id", vgroup.Sheet.FieldName));
                }
            }

            string fontName = reader.GetFontName(vgroup);
            // fontSize is an int, so the F1 format below always ends in ".0", for example 12
            // becomes "12.0".
            int fontSize = reader.GetFontSize(vgroup);
            Color color = reader.GetTextColor(vgroup);
            Color backColor = reader.GetBackColor(vgroup);
            FontStyle fontStyle = reader.GetFontStyle(vgroup);
            Band bounds = vgroup.Target;
            double x = bounds.X;
            double y = bounds.Y;
            // Cell bounds are shifted from reader coordinates to output coordinates. With an
            // extraction area set, x gains the area's X plus MinGap minus Left, and y is shifted
            // only when MaxGap is non-negative. Without one, y is shifted differently depending on
            // the sign of MaxGap.
            if (ExtractionAreaInternal != RectangleF.Empty)
            {
                x += ExtractionAreaInternal.X + reader.MinGap - reader.Left;
                if (reader.MaxGap >= 0)
                    y += ExtractionAreaInternal.Y - reader.MaxGap + reader.Top - reader.PageHeightPoints;
            }
            else
            {
                x += reader.MinGap - reader.Left;
                if (reader.MaxGap < 0)
                    y += reader.PageHeightPoints + reader.MaxGap - reader.Bottom;
                else
                    y += reader.MaxGap - reader.Bottom;
            }
            double width = bounds.Width;
            double height = bounds.Height;

            // Font, style and colour keys are written only when the reader reports a font name.
            if (fontName != null)
            {
                obj.Add(new JsonEntry("fontName", fontName));
                obj.Add(new JsonEntry("fontSize", fontSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)));
                if (fontStyle != FontStyle.Regular)
                    obj.Add(new JsonEntry("fontStyle", fontStyle.ToString("g")));
                // Opaque black is treated as the default and omitted. Opaque colours become hex,
                // for example 255,0,0 becomes "#FF0000". Translucent colours become rgba with
                // alpha scaled to one decimal, so alpha 128 gives "rgba(255,0,0,0.5)".
                if (color.R != 0 || color.G != 0 || color.B != 0 || color.A != 255)
                {
                    string colorText;
                    if (color.A == 255)
                        colorText = string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
                    else
                        colorText = string.Format("rgba({0},{1},{2},{3})", color.R, color.G, color.B,
                            (color.A / 255f).ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
                    obj.Add(new JsonEntry("color", colorText));
                }
            }
            if (ConsiderBackgroundColors)
            {
                // Background colour is written only when requested and not black; its alpha is
                // ignored.
                if (backColor.R != 0 || backColor.G != 0 || backColor.B != 0)
                    obj.Add(new JsonEntry("backColor", string.Format("#{0:X2}{1:X2}{2:X2}", backColor.R, backColor.G, backColor.B)));
            }
            if (this.OCRMode != Bytescout.PDFExtractor.OCRMode.Off)
            {
                float confidence = reader.GetOCRConfidence(vgroup);
                // Confidence is written only when it is meaningfully above zero, and only when OCR
                // is not off.
                if (confidence > float.Epsilon)
                    obj.Add(new JsonEntry("OCRConfidence", confidence.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
            }
            // Coordinates and sizes use two decimals in the invariant culture, independent of the
            // thread culture.
            obj.Add(new JsonEntry("x", x.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
            obj.Add(new JsonEntry("y", y.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
            obj.Add(new JsonEntry("width", width.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
            obj.Add(new JsonEntry("height", height.ToString("F", System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Used when no license is active: for non-empty text, about one call in ten
        /// (m_rand.Next(100) below 10) swaps in the configured message. Text shorter than the
        /// message is replaced by the whole message. Longer text has its first characters
        /// overwritten, so with a 20-character message a 50-character text becomes the message plus
        /// its last 30 characters.
        /// </summary>
        private string AddXMLCrackingNoise(string text, bool licensed)
        {
            if (text.Length > 0 && !licensed && m_rand.Next(100) < 10)
            {
                var messsage = settings.SHARE_UPDATE_MESSAGE;
                if (text.Length < messsage.Length)
                {
                    return messsage;
                }
                return messsage + text.Substring(messsage.Length);
            }
            return text;
        }
        /// <summary>
        /// Clears the JSON and base extraction state, then throws the internal signal that the
        /// builders translate into PDFExtractorCancellationException. It never returns normally.
        /// </summary>
        private void OperationCancelled()
        {
            ResetJSON();
            ResetBaseExtractionData();
            throw new CancellationSignal();
        }
        /// <summary>
        /// Extends the base settings summary with this class's options, each added only when it
        /// differs from its default. CleanJSON is listed only when false, OutputStructure only when
        /// not Legacy, and OutputTransformation whenever it is non-null, even if empty.
        /// </summary>
        internal override ParameterCollection BuildSettingsInfo()
        {
            var res = base.BuildSettingsInfo();
            if (SaveImages != ImageHandling.None)
                res.Add("SaveImages", (JsonValue)SaveImages.ToString());
            if (ImageFolder != "")
                res.Add("ImageFolder", (JsonValue)ImageFolder);
            if (ImageFormat != OutputImageFormat.PNG)
                res.Add("ImageFormat", (JsonValue)ImageFormat.ToString());
            if (KeepOriginalFontNames)
                res.Add("KeepOriginalFontNames", (JsonValue)KeepOriginalFontNames);
            if (AllowStandalonePunctuation)
                res.Add("AllowStandalonePunctuation", (JsonValue)AllowStandalonePunctuation);
            if (SaveVectors)
                res.Add("SaveVectors", (JsonValue)SaveVectors);
            if (DetectUnderlineTextStyle)
                res.Add("DetectUnderlineTextStyle", (JsonValue)DetectUnderlineTextStyle);
            if (DetectStrikeoutTextStyle)
                res.Add("DetectStrikeoutTextStyle", (JsonValue)DetectStrikeoutTextStyle);
            if (!CleanJSON)
                res.Add("CleanJSON", (JsonValue)CleanJSON);
            if (this.OutputStructure != Bytescout.PDFExtractor.OutputStructure.Legacy)
                res.Add("OutputStructure", (JsonValue)this.OutputStructure.ToString());
            if (OutputTransformation != null)
                res.Add("OutputTransformation", (JsonValue)OutputTransformation);
            return res;
        }

        /// <summary>
        /// Progress adapter for the legacy path: it maps one page's percentage into the overall run
        /// and cancels through the extractor.
        /// </summary>
        private sealed class XmlProgressState
        {
            public int PageIndex;
            public int PageCount;
            public JSONExtractor Extractor;

            internal void ReportProgress(double percentComplete, ref bool cancel)
            {
                // Overall position = page share already done plus the scaled page progress. For
                // page 1 of 4 at 50%, that is 100/4 + 50/4 = 25 + 12.5 = 37.5.
                double pos = (float)(PageIndex * 100) / (float)PageCount + percentComplete / PageCount;
                Extractor.FireProgressChanged(OngoingOperation.OCR, pos, ref cancel);
                if (cancel)
                    Extractor.OperationCancelled();
            }
        }

        /// <summary>
        /// Progress adapter for the object path, with the same mapping and cancellation as the
        /// legacy one.
        /// </summary>
        private sealed class ObjectProgressState
        {
            public int PageIndex;
            public int PageCount;
            public JSONExtractor Extractor;

            internal void ReportProgress(double percentComplete, ref bool cancel)
            {
                // Same mapping: for page 3 of 4 at 20%, 300/4 + 20/4 = 75 + 5 = 80.
                double pos = (float)(PageIndex * 100) / (float)PageCount + percentComplete / PageCount;
                Extractor.FireProgressChanged(OngoingOperation.OCR, pos, ref cancel);
                if (cancel)
                    Extractor.OperationCancelled();
            }
        }
    }
}
