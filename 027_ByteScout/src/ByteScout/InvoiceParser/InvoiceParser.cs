/*
 * Extracts structured invoice data from a PDF or image stream using a list of templates: built-in
 * ones loaded by the constructor plus any added from text, files or folders. Each call loads the
 * stream into two engines, a PdfEngine for text, anchor searches and page geometry and a
 * ScanEngine for cell grids, and gives both the same OCR settings. ProcessTemplates then tries the
 * sorted templates against the full document text and uses the first one whose keyword rules
 * match. It splits the text into sub-documents and fills a Result for each one with fields and
 * tables. Values are converted by culture and data type, and the results are serialized to JSON,
 * YAML, XML or CSV. The document text, the whole-page table grids and a search offset stay in
 * instance fields while the template loop runs, and problems are reported through the ParsingLog
 * event with the current template's id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using YamlDotNet.Serialization;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    ///     The .NET invoice data extraction component.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class InvoiceParser : IDisposable
    {
        /// <summary>
        /// Template that is currently used. This template can be passed to the error log handler.
        /// </summary>
        private Template _selectedTemplate;

        /// <summary>
        /// The registration pair starts as two empty strings, so the constructor's first Validate
        /// call sees an empty name and key. After that, each property setter validates the pair
        /// again.
        /// </summary>
        private string _registrationName = "";
        private string _registrationKey = "";
        /// <summary>
        /// Besides validation, this object provides LicenseInfo, records page usage and calls
        /// Throttle when ProcessTemplates extracts text. ConvertData checks its IsActivated flag
        /// before returning any value.
        /// </summary>
        private readonly LicenseManager _registry = new LicenseManager();

        /// <summary>
        /// Holds the built-in templates plus any added later. It is sorted in place at the start of
        /// every ProcessTemplates run, and the resulting order decides which matching template
        /// wins.
        /// </summary>
        private readonly TemplateList _templates = new TemplateList();
        /// <summary>
        /// Filled on the first culture lookup in ExtractValue from an embedded resource, then
        /// reused for the life of the instance.
        /// </summary>
        private List<string> _cultureNames;
        /// <summary>
        /// Receives every input document. It serves whole-document and per-page text, rectangle
        /// text, anchor searches through Find and CurrentMatch, the page count and page rectangles.
        /// </summary>
        private readonly PdfEngine _pdf = new PdfEngine();
        /// <summary>
        /// Gets the same input stream right after _pdf. It is used only by ParseCsvTable, which
        /// reads rows and cells of a page or region from it.
        /// </summary>
        private readonly ScanEngine _csv = new ScanEngine();

        /// <summary>
        /// Offset into the context text where ExtractValue's culture lookup starts searching; -1
        /// means unset. ProcessTemplates resets it to -1 for every sub-document. The first
        /// successful lookup sets it to the end of its match, so later lookups in the same
        /// sub-document search after that point.
        /// </summary>
        private int startSearch = -1;
        /// <summary>
        /// Whole-page cell grids keyed by page index, stored only for requests with an empty
        /// rectangle. ExtractResults clears it before each document, so grids never carry over from
        /// one input to the next.
        /// </summary>
        private Dictionary<int, string[][]> cacheTableData = new Dictionary<int, string[][]>();

        /// <summary>
        /// The OCR language used to produce the cached OcrText. When a template asks for a
        /// different language, ProcessTemplates clears OcrText so the text is extracted again in
        /// that language.
        /// </summary>
        private string _ocrCachedLanguage;

        /// <summary>
        /// This event is fired when an error occurs during processing of one or more documents.
        /// <param name="templateId">
        /// ID of the document template or <see langword="null"/> if the template is not defined at the time the event occured. 
        /// </param>
        /// <param name="message">
        /// Description of the error.
        /// </param>
        /// </summary>
        internal event ParsingLogEventHandler ParsingLog;

        /// <summary>
        /// Default handler for parsing errors. The component calls this method when it detects a malformed or an unsupported document.
        /// <param name="message">Description of the error.</param>
        /// </summary>
        protected virtual void Log(string message)
        {
            // The template id is that of the template ProcessTemplates last selected on this
            // instance, or null before any template has been selected.
            ParsingLog?.Invoke(this, _selectedTemplate?.TemplateId, message);
        }

        /// <summary>
        ///     License registration name.
        /// </summary>
        public string RegistrationName
        {
            // The getter returns the stored name. Assigning it stores the name and validates it
            // together with the key held at that moment.
            get { return _registrationName; }
            set
            {
                _registrationName = value;
                // In the two-argument constructor, the name is validated first with the old key.
                // The key setter then validates the complete pair.
                _registry.Validate(_registrationName, _registrationKey);
            }
        }

        /// <summary>
        ///     License registration key.
        /// </summary>
        public string RegistrationKey
        {
            get { return _registrationKey; }
            set
            {
                _registrationKey = value;
                // The same revalidation as RegistrationName, so both properties can be assigned in
                // either order and the second assignment validates the final pair.
                _registry.Validate(_registrationName, _registrationKey);
            }
        }

        /// <summary>
        /// Folder where the bundled English OCR data was extracted. It is created on the first OCR
        /// run that has no OCRLanguageDataFolder, reused by later runs, and deleted recursively in
        /// Dispose.
        /// </summary>
        private string _tempDir;

        /// <summary>
        /// templateId is null when no template has been selected yet; message is the text passed to
        /// Log.
        /// </summary>
        public delegate void ParsingLogEventHandler(object sender, string templateId, string message);

        /// <summary>
        ///     This delegate is called when a password-protected document is parsed.
        /// </summary>
        /// <param name="password">Receives the decryption password.</param>
        public delegate void PasswordEventHandler(object sender, out string password);

        /// <summary>
        ///     A handler for requesting a password from the consumer for password-protected PDF files.
        /// </summary>
        public event PasswordEventHandler PasswordRequired;

        /// <summary>
        /// When this is false, templates whose id starts with "auto" are still checked against
        /// their keywords, but a match is not used and the loop moves on to the next template.
        /// </summary>
        private bool _fallbackToGenericTemplate = true;

        /// <summary>
        ///    Whether or not to try the generic auto-detection template if the other templates do not match. Default value is True.
        /// </summary>
        public bool FallbackToGenericTemplate
        {
            get { return _fallbackToGenericTemplate; }
            set { _fallbackToGenericTemplate = value; }
        }
        
        /// <summary>
        /// Initial value of Language. Whatever it holds, ProcessTemplates treats a null or empty
        /// Language as "en".
        /// </summary>
        private string _language = StringDecoder.DecodeString("", 62259);

        /// <summary>
        /// The default language for parsing. 
        /// If this property is not specified, the auto-detection template will be fixed
        /// to English, and the default templates will try to find multiple languages.
        /// </summary>
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        
        /// <summary>
        /// The mode for OCR processing.
        /// </summary>
        public OCRMode OCRMode { get; set; } = OCRMode.Auto;
        
        /// <summary>
        /// Null by default. ExtractResults then uses the bundled English data and refuses every
        /// other OCR language with a ParserException.
        /// </summary>
        private string _ocrLanguageDataFolder = null;

        /// <summary>
        /// Path to the Tesseract data folder.
        /// </summary>
        public string OCRLanguageDataFolder
        {
            get { return _ocrLanguageDataFolder; }
            set {
                var val = value;
                // Null or empty is stored as given, which selects the bundled-data path in
                // ExtractResults.
                if (string.IsNullOrEmpty(val))
                {
                    _ocrLanguageDataFolder = val;
                    return;
                }
                // Trailing separators are removed, so "tess/data//" is stored as "tess/data" and
                // "tess\data\" as "tess\data".
                val = val.TrimEnd('\\', '/');
                _ocrLanguageDataFolder = val;
            }
        }

        /// <summary>
        /// Default OCR language passed to both engines. A template can replace it for its own
        /// extraction through Options.OcrLanguage.
        /// </summary>
        private string _ocrLanguage = StringDecoder.DecodeString("", 58533);

        /// <summary>
        /// The language for OCR processing.
        /// </summary>
        public string OCRLanguage
        {
            get { return _ocrLanguage; }
            set { _ocrLanguage = value; }
        }
        
        /// <summary>
        /// Copied to the Resolution of both engines on every extraction; 300 pixels per inch by
        /// default.
        /// </summary>
        private float _ocrResolution = 300f;

        /// <summary>
        /// The resolution in pixels per inch for OCR processing.
        /// </summary>
        public float OCRResolution
        {
            get { return _ocrResolution; }
            set { _ocrResolution = value; }
        }

        /// <summary>
        /// Whether or not to detect rotated text for OCR processing.
        /// </summary>
        public bool OCRDetectPageRotation { get; set; } = false;

        /// <summary>
        /// Each text or table extraction clears the engine's Replacements list and then adds these
        /// filters, so changes here take effect on the next extraction call.
        /// </summary>
        public ImagePreprocessingFilterList OCRImagePreprocessingFilters { get; internal set; } = new ImagePreprocessingFilterList();

        /// <summary>
        /// Passed to both engines in ExtractResults and to the separate engine in
        /// ProcessStreamToString.
        /// </summary>
        private bool _ocrMaximizeCpuUtilization;

        /// <summary>
        /// Whether or not to utilize all CPU cores for OCR processing.
        /// </summary>
        public bool OCRMaximizeCPUUtilization
        {
            get { return _ocrMaximizeCpuUtilization; }
            set { _ocrMaximizeCpuUtilization = false; }
        }

        /// <summary>
        /// Inverted into the engines' CheckPermissions flag at the start of every ExtractResults
        /// call.
        /// </summary>
        private bool _ignorePDFPermissions = false;

        /// <summary>
        /// To process the document regardless of PDF security settings, set this property to true.
        /// </summary>
        public bool IgnorePDFPermissions
        {
            get { return _ignorePDFPermissions; }
            set { _ignorePDFPermissions = value; }
        }

        public string Version
        {
            get
            {
                // Reports the version of the assembly containing this class, not that of the
                // calling application.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public LicenseInfo LicenseInfo
        {
            get
            {
                // Asks the license manager again on every read, so it reflects the most recent
                // Validate call.
                return _registry.GetLicenseInfo();
            }
        }

        /// <summary>
        ///     Constructor of this class.
        /// </summary>
        public InvoiceParser()
        {
            // The guard is keyed by this type's full name. If it reports that one is already
            // running, construction fails before any engine handler or template is set up. Dispose
            // calls Release on the same guard.
            if (EnvironmentGuard.IsAlreadyRunning(GetType().FullName))
            {
                throw new ParserException(StringDecoder.DecodeString("", 62269));
            }

            // Both engines send password requests to ShowPasswordDialog, which forwards them to
            // the public PasswordRequired event.
            _pdf.PasswordRequired += ShowPasswordDialog;
            _csv.PasswordRequired += ShowPasswordDialog;
            // The built-in templates are decrypted and parsed before the license check, so a new
            // instance can already match documents.
            ReadDefaultTemplates();
            _registry.Validate(_registrationName, _registrationKey);
        }

        /// <summary>
        ///     Constructor of this class.
        /// </summary>
        /// <param name="registrationName">The registration name string from your confirmation email.</param>
        /// <param name="registrationKey">The registration key string from your confirmation email.</param>
        public InvoiceParser(string registrationName, string registrationKey)
            : this()
        {
            // Each setter validates on its own. The second assignment is the one that validates
            // the final name-and-key pair.
            RegistrationName = registrationName;
            RegistrationKey = registrationKey;
        }

        /// <summary>
        ///     Free the resources allocated.
        /// </summary>
        public void Dispose()
        {
            // Releases the guard taken in the constructor, unhooks and disposes both engines, then
            // removes the extracted OCR folder. Clearing _tempDir afterwards makes a repeated
            // Dispose skip the deletion.
            EnvironmentGuard.Release();

            _pdf.PasswordRequired -= ShowPasswordDialog;
            _pdf.Dispose();

            _csv.PasswordRequired -= ShowPasswordDialog;
            _csv.Dispose();

            if (!string.IsNullOrEmpty(_tempDir))
            {
                try
                {
                    // Failures while deleting the folder, such as files still in use, are ignored
                    // so that Dispose itself never throws from this step.
                    Directory.Delete(_tempDir, true);
                }
                catch
                {
                }

                _tempDir = null;
            }
        }

        /// <summary>
        /// Copies the event to a local before testing it for null. Without a subscriber, the
        /// request's Password is left unchanged. The cast requires the engines to raise the event
        /// with a PasswordRequest as the sender.
        /// </summary>
        private void ShowPasswordDialog(object sender, EventArgs e)
        {
            PasswordEventHandler ev = PasswordRequired;
            if (ev != null)
            {
                string password;
                ev(this, out password);
                ((PasswordRequest)sender).Password = password;
            }
        }

        /// <summary>
        /// Only the file name, without its folder, becomes the source id, and it ends up in each
        /// Result's SourceId.
        /// </summary>
        internal void AddTemplateFile(string filePath)
        {
            var s = File.ReadAllText(filePath);
            AddTemplates(s, Path.GetFileName(filePath));
        }

        /// <summary>
        /// Templates added from raw text carry a null source id.
        /// </summary>
        internal void AddTemplateText(string s)
        {
            AddTemplates(s, null);
        }

        /// <summary>
        /// One text may hold several templates. All of them are appended with no check for an id
        /// that already exists, and their order is settled later by Sort.
        /// </summary>
        internal void AddTemplates(string s, string sourceId)
        {
            Template[] templates = Template.LoadFromString(s, sourceId);
            _templates.AddRange(templates);
        }

        /// <summary>
        /// Searches the directory and all subfolders with two file patterns. The returned count is
        /// the number of files read, not the number of templates, and a missing directory gives 0.
        /// </summary>
        internal int AddTemplateFolder(string directory)
        {
            var count = 0;
            if (Directory.Exists(directory))
            {
                String[] yamlPaths = Directory.GetFiles(directory, StringDecoder.DecodeString("", 63079), SearchOption.AllDirectories);
                foreach (String path in yamlPaths)
                {
                    AddTemplateFile(path);
                    count++;
                }

                String[] yamlJsonPaths = Directory.GetFiles(directory, StringDecoder.DecodeString("", 60441), SearchOption.AllDirectories);
                foreach (String path in yamlJsonPaths)
                {
                    AddTemplateFile(path);
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Also removes the built-in templates, so after this call only templates added later are
        /// tried.
        /// </summary>
        internal void ClearTemplates()
        {
            _templates.Clear();
        }

        /// <summary>
        ///     This function parses the specified PDF file using the specified output format.
        /// </summary>
        /// <param name="inputFileName">
        ///     The filename and path of the input PDF or image file.
        /// </param>
        /// <param name="outputFileName">
        ///     The filename and path where the result will be saved.
        /// </param>
        /// <param name="outputFormat">
        ///     Output format of the result.
        ///     <see cref="OutputFormat" />
        /// </param>
        /// <param name="generateCsvHeaders">
        ///     Generate CSV headers or not.
        /// </param>
        /// <returns>
        ///     True if succeeds. False if some error occurs.
        /// </returns>
        public bool ParseDocument(string inputFileName, string outputFileName,
            OutputFormat outputFormat = OutputFormat.JSON, bool generateCsvHeaders = true)
        {
            // The output file is created, or truncated, before parsing starts. If the inner call
            // throws, the exception leaves through the using blocks and the created file stays
            // where it is.
            bool result;
            using (var inputStream = File.OpenRead(inputFileName))
            using (var outputStream = File.Create(outputFileName))
            {
                result = ParseDocument(inputStream, outputStream, outputFormat, generateCsvHeaders);
            }

            // A false result means no template matched. The empty output file is then deleted, and
            // any failure while deleting it is ignored.
            if (!result)
            {
                try
                {
                    File.Delete(outputFileName);
                }
                catch
                {
                }
            }

            return result;
        }
        
        /// <summary>
        ///     This function parses the PDF or image document using the specified output format.
        /// </summary>
        /// <param name="inputStream">
        ///     The stream of the input PDF or image document.
        /// </param>
        /// <param name="outputStream">
        ///     The stream for writing the resulting output of parsed inputStream document.
        /// </param>
        /// <param name="outputFormat">
        ///     Output format of the result.
        ///     <see cref="OutputFormat" />
        /// </param>
        /// <param name="generateCsvHeaders">
        ///     Generate CSV headers or not.
        /// </param>
        /// <returns>
        ///     True if succeeds. False if some error occurs.
        /// </returns>
        [ComVisibleAttribute(false)]
        public bool ParseDocument(Stream inputStream, Stream outputStream,
            OutputFormat outputFormat = OutputFormat.JSON, bool generateCsvHeaders = true)
        {
            // A null string from the format overload means nothing matched. In that case nothing
            // is written and false is returned.
            string result = this.ParseDocument(inputStream, outputFormat, generateCsvHeaders);
            if (result != null)
            {
                // The writer is flushed but not disposed, so the caller's stream stays open.
                // WriteLine adds a line break after the serialized text.
                var sw = new StreamWriter(outputStream);
                sw.WriteLine(result);
                sw.Flush();
                return true;
            }

            return false;
        }

        /// <summary>
        ///     This function parses document using the specified output format.
        /// </summary>
        /// <param name="inputFileName">
        ///     The filename and path of the input PDF or image document.
        /// </param>
        /// <param name="outputFormat">
        ///     Output format of the result.
        ///     <see cref="OutputFormat" />
        /// </param>
        /// <param name="generateCsvHeaders">
        ///     Generate CSV headers or not.
        /// </param>
        /// <returns>
        ///     The blob containing the parsed result of input document.
        /// </returns>
        public string ParseDocument(string inputFileName, OutputFormat outputFormat = OutputFormat.JSON,
            bool generateCsvHeaders = true)
        {
            // The input file stays open only for the duration of the parse.
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocument(inputStream, outputFormat, generateCsvHeaders);
            }
        }

        /// <summary>
        ///     This function parses the PDF or image document using the specified output format.
        /// </summary>
        /// <param name="inputStream">
        ///     The stream of the input PDF or image document.
        /// </param>
        /// <param name="outputFormat">
        ///     Output format of the result.
        ///     <see cref="OutputFormat" />
        /// </param>
        /// <param name="generateCsvHeaders">
        ///     Generate CSV headers or not.
        /// </param>
        /// <returns>
        ///     The blob containing the parsed result of input document.
        /// </returns>
        [ComVisibleAttribute(false)]
        public string ParseDocument(Stream inputStream, OutputFormat outputFormat = OutputFormat.JSON,
            bool generateCsvHeaders = true)
        {
            // ExtractResults returns null when no template was used. The caller turns that into a
            // null string or a false result.
            Result[] result = ExtractResults(inputStream);
            if (result == null)
            {
                return null;
            }

            // A single sub-document is serialized as one object; two or more become an array.
            // Consumers therefore see a different output shape depending on how many sub-documents
            // the matched template produced.
            object resultObject = result.Length == 1 ? (object) result[0] : result;
            
            switch (outputFormat)
            {
                case OutputFormat.JSON:
                    return ToJson(resultObject);
                case OutputFormat.YAML:
                    return ToYaml(resultObject);
                case OutputFormat.XML:
                    return ToXml(resultObject);
                case OutputFormat.CSV:
                    return ToCsv(resultObject, generateCsvHeaders);
                default:
                    // Only the four listed formats are handled; any other enum value throws.
                    throw new ArgumentOutOfRangeException(nameof(outputFormat), outputFormat, null);
            }
        }

        /// <summary>
        /// Produces indented JSON, using JsonConverterSet to decide which members are written and
        /// under what names.
        /// </summary>
        internal static string ToJson(object result)
        {
            return JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings { ContractResolver = new JsonConverterSet() });
        }

        /// <summary>
        /// Builds a new serializer on each call, using the YamlConfig naming convention and
        /// wrapping the default type inspector in YamlTypeMapper.
        /// </summary>
        internal static string ToYaml(object result)
        {
            return new SerializerBuilder()
                .WithNamingConvention(new YamlConfig())
                .WithTypeInspector<YamlTypeMapper>(inner => new YamlTypeMapper(inner))
                .Build()
                .Serialize(result);
        }

        /// <summary>
        /// Serializes to JSON with the same settings as ToJson, then converts that JSON into XML
        /// under a "Result" root element. The XML therefore follows the JSON member names and
        /// nesting.
        /// </summary>
        internal static string ToXml(object result)
        {
            XmlDocument xmlDocument = JsonConvert.DeserializeXmlNode(
                JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings { ContractResolver = new JsonConverterSet() }), "Result");

            // Writes the document with indentation into an in-memory string.
            using (var sw = new StringWriter())
            using (var xw = new XmlTextWriter(sw) { Formatting = System.Xml.Formatting.Indented })
            {
                xmlDocument.Save(xw);
                return sw.ToString();
            }
        }
        
        /// <summary>
        /// Writes one CSV line per Result, containing only its Fields; tables are not written. For
        /// results A and B with fields x and y, the output is a header line "x,y" followed by A's
        /// values and then B's values. Each cell goes through QuoteCsvField.
        /// </summary>
        internal static string ToCsv(object result, bool generateCsvHeaders)
        {
            // Accepts either an array or a single Result. Any other object makes the cast throw.
            Result[] list = result as Result[] ?? new [] {(Result)result};

            var csvHead = new StringBuilder();
            var csvTxt = new StringBuilder();
            for (var i = 0; i < list.Length; i++)
            {
                Result info = list[i];
                int index = 0;
                foreach (string title in info.Fields.Keys)
                {
                    // The header is taken only from the first result's field names. Later results
                    // are written in their own key order and are not aligned to that header.
                    if (generateCsvHeaders && i == 0)
                    {
                        csvHead.Append(QuoteCsvField(title, StringDecoder.DecodeString("", 60657), ","));
                        // A separator follows every field except the last, so a line with three
                        // fields has exactly two commas.
                        if (index < info.Fields.Count - 1)
                        {
                            csvHead.Append(",");
                        }
                    }

                    // Values are formatted with the invariant culture, so a decimal 1234.5 is
                    // written as "1234.5" whatever the parse culture was. A null value becomes an
                    // empty cell.
                    var val = Convert.ToString(info.Fields[title].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                    csvTxt.Append(QuoteCsvField(val, StringDecoder.DecodeString("", 60657), ","));
                    if (index < info.Fields.Count - 1)
                    {
                        csvTxt.Append(",");
                    }

                    index++;
                }

                csvTxt.AppendLine();
            }

            if (!generateCsvHeaders)
            {
                return csvTxt.ToString();
            }
            // csvTxt already ends with a line break, and AppendLine adds another one, so output
            // with headers ends with one empty line.
            return csvHead.AppendLine().AppendLine(csvTxt.ToString()).ToString();
        }

        /// <summary>
        /// Gets the document ready in both engines and then runs the template loop. Both engines
        /// are reset, given the permission flag and loaded, then given the same OCR level, data
        /// folder, language, resolution, rotation and CPU settings. Engine-specific failures are
        /// turned into the public parser exceptions.
        /// </summary>
        internal Result[] ExtractResults(Stream inputStream)
        {
            // Whole-page grids from the previous document would otherwise be returned for the same
            // page index of this one.
            cacheTableData.Clear();
            try
            {
                _pdf.Reset();
                _csv.Reset();
                _pdf.CheckPermissions = !IgnorePDFPermissions;
                _csv.CheckPermissions = !IgnorePDFPermissions;
                // Each engine loads the same stream in turn and keeps its own document state.
                // Text, anchor and page calls go to _pdf; grid calls go to _csv.
                _pdf.Load(inputStream);
                _csv.Load(inputStream);
                // Disabled maps to OcrLevel.No, Auto to Detect and Forced to Force. Templates can
                // override this level for a single extraction.
                switch (OCRMode)
                {
                    case OCRMode.Disabled:
                        _pdf.OcrLevel = OcrLevel.No;
                        _csv.OcrLevel = OcrLevel.No;
                        break;
                    case OCRMode.Auto:
                        _pdf.OcrLevel = OcrLevel.Detect;
                        _csv.OcrLevel = OcrLevel.Detect;
                        break;
                    case OCRMode.Forced:
                        _pdf.OcrLevel = OcrLevel.Force;
                        _csv.OcrLevel = OcrLevel.Force;
                        break;
                }
                if (OCRMode != OCRMode.Disabled)
                {
                    // With no data folder configured, only "eng" is accepted. The bundled data is
                    // extracted once into _tempDir and reused by every later document on this
                    // instance.
                    if (string.IsNullOrEmpty(OCRLanguageDataFolder))
                    {
                        if (OCRLanguage != "eng")
                        {
                            throw new ParserException("Please specify the OCRLanguageDataFolder to load non-English language " + OCRLanguage + ".");
                        }
                        if (string.IsNullOrEmpty(_tempDir))
                        {
                            _tempDir = ExtractOcrData();
                        }

                        _pdf.OCRLanguageDataFolder = _tempDir;
                        _csv.OCRLanguageDataFolder = _tempDir;
                    }
                    else
                    {
                        _pdf.OCRLanguageDataFolder = OCRLanguageDataFolder;
                        _csv.OCRLanguageDataFolder = OCRLanguageDataFolder;
                    }
                }
                // These settings are assigned even when OCR is disabled, so they are always
                // current if a template raises the OCR level for one extraction.
                _pdf.OCRLanguage = OCRLanguage;
                _csv.OCRLanguage = OCRLanguage;
                _pdf.Resolution = OCRResolution;
                _csv.Resolution = OCRResolution;
                _pdf.OCRDetectPageRotation = OCRDetectPageRotation;
                _csv.OCRDetectPageRotation = OCRDetectPageRotation;
                _pdf.OCRMaximizeCPUUtilization = OCRMaximizeCPUUtilization;
                _csv.OCRMaximizeCPUUtilization = OCRMaximizeCPUUtilization;
                return ProcessTemplates();
            }
            catch (PasswordFailure)
            {
                // The specific failures are caught before the general one. Any other exception,
                // including a ParserException thrown above, is wrapped in a new ParserException
                // that keeps the message and the inner exception.
                throw new ParserInvalidPasswordException("Invalid password.");
            }
            catch (PermissionFailure exc)
            {
                throw new ParserPermissionsException(exc.Message);
            }
            catch (DamageFailure exc)
            {
                throw new ParserDamagedDocumentException(exc.Message);
            }
            catch (Exception exc)
            {
                throw new ParserException(exc.Message, exc);
            }
        }
        
        /// <summary>
        /// Passes an empty rectangle, which asks for the whole page or document.
        /// </summary>
        private string ParsePdfText(int pageIndexBegin, OcrLevel? ocrLevel, string ocrLanguage)
        {
            return ParsePdfText(RectangleF.Empty, pageIndexBegin, ocrLevel, ocrLanguage);
        }
        
        /// <summary>
        /// Builds the rectangle from separate coordinates, in the order used by the rectangle
        /// fields of templates.
        /// </summary>
        private string ParsePdfText(float x, float y, float width, float height, int pageIndexBegin, OcrLevel? ocrLevel, string ocrLanguage)
        {
            return ParsePdfText(new RectangleF(x, y, width, height), pageIndexBegin, ocrLevel, ocrLanguage);
        }

        /// <summary>
        /// Text extraction from _pdf. It sets the area, reloads the preprocessing filters and sets
        /// the OCR language, then applies the template's OCR level only for this call. Page -1 asks
        /// for the text of the whole document; any other value asks for that page. A fixed
        /// substring is removed from the result.
        /// </summary>
        private string ParsePdfText(RectangleF rect, int pageIndexBegin, OcrLevel? ocrLevel, string ocrLanguage)
        {
            _pdf.SetExtractionArea(rect);
            _pdf.Replacements.Clear();
            _pdf.Replacements.GetEntries().AddRange(OCRImagePreprocessingFilters.GetFilters());
            _pdf.OCRLanguage = ocrLanguage;
            // The previous OCR level is kept so that a per-template override does not affect later
            // extractions. The OCR language assigned above is not restored.
            OcrLevel save = _pdf.OcrLevel;
            if (ocrLevel.HasValue)
            {
                _pdf.OcrLevel = ocrLevel.Value;
            }

            string res;
            if (pageIndexBegin != -1)
            {
                res = _pdf.GetTextFromPage(pageIndexBegin).Replace(StringDecoder.DecodeString("", 58949), "");
            }
            else
            {
                res = _pdf.GetText().Replace(StringDecoder.DecodeString("", 58949), "");
            }
            _pdf.OcrLevel = save;
            return res;
        }
        
        /// <summary>
        /// Reads a cell grid from _csv. Whole-page requests, which have an empty rectangle, are
        /// cached per page index, so several structure fields on one page share a single
        /// extraction. Region requests are always extracted again. Each row keeps its own column
        /// count, so the grid can be jagged.
        /// </summary>
        private string[][] ParseCsvTable(RectangleF rect, double[] columns, int pageIx, string rowMergingRule, OcrLevel? ocrLevel = null, string ocrLanguage = null)
        {
            bool cacheable = rect.IsEmpty;
            // Only the page index identifies a cached grid. A later call for the same page with
            // other columns, row rule or OCR settings still gets the first grid.
            if (cacheable && cacheTableData.ContainsKey(pageIx))
            {
                return cacheTableData[pageIx];
            }

            if (rect.IsEmpty)
            {
                _csv.ResetExtractionArea();
            }
            else
            {
                _csv.SetExtractionArea(rect);
            }
            _csv.Replacements.Clear();
            _csv.Replacements.GetEntries().AddRange(OCRImagePreprocessingFilters.GetFilters());
            _csv.OCRLanguage = ocrLanguage;
            OcrLevel save = _csv.OcrLevel;
            if (ocrLevel.HasValue)
            {
                _csv.OcrLevel = ocrLevel.Value;
            }
            // Explicit column boundaries come from tabular tables in which every column has an X
            // position. Otherwise the engine's own column detection is used.
            if (columns != null)
            {
                _csv.CustomBounds = columns;
            }
            // The rule names are compared case-insensitively: "sameRowTop" selects SameRowTop, and
            // null or any unknown text falls back to SameRow.
            if (String.Compare(rowMergingRule, "SameRowTop", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _csv.LineGroupingMode = ColumnKind.SameRowTop;
            }
            else if (String.Compare(rowMergingRule, "SameRowBottom", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _csv.LineGroupingMode = ColumnKind.SameRowBottom;
            }
            else
            {
                _csv.LineGroupingMode = ColumnKind.SameRow;
            }
            // If the engine recommends OCR for the page and no explicit columns were given, the
            // row rule is forced back to SameRow.
            if (_csv.IsOCRRecommendedForPage(pageIx) && columns == null)
            {
                _csv.LineGroupingMode = ColumnKind.SameRow;
            }
            // The top and bottom grouping modes also switch on formatting preservation for
            // extraction.
            if (_csv.LineGroupingMode != ColumnKind.SameRow)
            {
                _csv.PreserveFormattingOnTextExtraction = true;
            }
            // Initialization for the page has to come before the row and column counts and the
            // cell reads below.
            _csv.GetCsvInitialize(pageIx);
            int rows = _csv.GetCsvRowCount(pageIx);
            var data = new string[rows][];
            for (int r = 0; r < rows; r++)
            {
                int n = _csv.GetCsvColumnCount(pageIx, r);
                var row = new string[n];
                for (int c = 0; c < n; c++)
                {
                    row[c] = _csv.GetCsvCell(pageIx, r, c);
                }
                data[r] = row;
            }
            // The OCR level is restored here, but only after all cells have been read, because the
            // grid is produced on demand by the calls above.
            _csv.OcrLevel = save;
            // The grid is cached only for whole-page requests, matching the check at the start.
            if (rect.IsEmpty)
            {
                cacheTableData[pageIx] = data;
            }
            return data;
        }
        
        /// <summary>
        /// Plain text output with no template processing; page -1 means the whole document.
        /// </summary>
        internal void ProcessFileToFile(string fileSource, string fileDest, int page = -1)
        {
            using (FileStream source = File.OpenRead(fileSource))
            using (FileStream destination = File.Create(fileDest))
            {
                ProcessStreamToStream(source, destination, page);
            }
        }

        /// <summary>
        /// The writer is flushed but not disposed, so the destination stream stays open for the
        /// caller.
        /// </summary>
        internal void ProcessStreamToStream(Stream source, Stream destination, int page = -1)
        {
            var result = ProcessStreamToString(source, page);

            StreamWriter sw = new StreamWriter(destination);
            sw.Write(result);
            sw.Flush();
        }

        /// <summary>
        /// The source file stays open until the text has been returned.
        /// </summary>
        internal string ProcessFileToString(string fileSource, int page = -1)
        {
            using (FileStream source = File.OpenRead(fileSource))
            {
                return ProcessStreamToString(source, page);
            }
        }

        /// <summary>
        /// Returns the raw document text using a new PdfEngine. This leaves the shared engines, the
        /// table cache and OcrText untouched. It applies the same OCR level and data-folder rules
        /// as ExtractResults, and the engine is always unhooked and disposed in the finally block.
        /// </summary>
        internal string ProcessStreamToString(Stream source, int page = -1)
        {
            // Open speial instance of PDF for this operation
            var pdfTemp = new PdfEngine();
            try
            {
                pdfTemp.PasswordRequired += ShowPasswordDialog;
                pdfTemp.Load(source);
                switch (OCRMode)
                {
                    case OCRMode.Disabled:
                        pdfTemp.OcrLevel = OcrLevel.No;
                        break;
                    case OCRMode.Auto:
                        pdfTemp.OcrLevel = OcrLevel.Detect;
                        break;
                    case OCRMode.Forced:
                        pdfTemp.OcrLevel = OcrLevel.Force;
                        break;
                }
                if (OCRMode != OCRMode.Disabled)
                {
                    if (string.IsNullOrEmpty(OCRLanguageDataFolder))
                    {
                        // Here the accepted language without a data folder, and the message when
                        // it is refused, are built from StringDecoder constants rather than from
                        // literals.
                        if (OCRLanguage != StringDecoder.DecodeString("", 63740))
                        {
                            throw new ParserException(StringDecoder.DecodeString("", 59930) + OCRLanguage + StringDecoder.DecodeString("", 61572));
                        }
                        if (string.IsNullOrEmpty(_tempDir))
                        {
                            _tempDir = ExtractOcrData();
                        }

                        pdfTemp.OCRLanguageDataFolder = _tempDir;
                    }
                    else
                    {
                        pdfTemp.OCRLanguageDataFolder = OCRLanguageDataFolder;
                    }
                }
                pdfTemp.OCRLanguage = OCRLanguage;
                pdfTemp.Resolution = OCRResolution;
                pdfTemp.OCRDetectPageRotation = OCRDetectPageRotation;
                pdfTemp.OCRMaximizeCPUUtilization = OCRMaximizeCPUUtilization;
                // The new engine is set to the full page and receives the preprocessing filters.
                // Its Replacements list is not cleared first, unlike the shared engines, which
                // have to clear it before reuse.
                pdfTemp.ResetExtractionArea();
                pdfTemp.Replacements.GetEntries().AddRange(OCRImagePreprocessingFilters.GetFilters());
                // Page -1 gives the text of all pages; any other value gives that single page.
                string text = page != -1 ? pdfTemp.GetTextFromPage(page) : pdfTemp.GetText();
                // A fixed substring is removed from the text, as it is in ParsePdfText.
                text = text.Replace(StringDecoder.DecodeString("", 62881), "");
                return text;
            }
            catch (PasswordFailure)
            {
                // Same exception mapping as ExtractResults, so callers handle one set of exception
                // types for both paths.
                throw new ParserInvalidPasswordException("Invalid password.");
            }
            catch (PermissionFailure exc)
            {
                throw new ParserPermissionsException(exc.Message);
            }
            catch (DamageFailure exc)
            {
                throw new ParserDamagedDocumentException(exc.Message);
            }
            catch (Exception exc)
            {
                throw new ParserException(exc.Message, exc);
            }
            finally
            {
                pdfTemp.PasswordRequired -= ShowPasswordDialog;
                pdfTemp.Dispose();
            }
        }

        /// <summary>
        /// Unpacks the gzip-compressed English OCR data embedded in this assembly into
        /// "tessdata/eng.traineddata" under the system temp folder and returns that folder. Every
        /// call writes to the same fixed path.
        /// </summary>
        internal static string ExtractOcrData()
        {
            var name = "ByteScout.AiOCR.Resources.AiOCR.Data.gz";
            var targetDir = Path.Combine(Path.GetTempPath(), "tessdata");
            var target = Path.Combine(targetDir, "eng.traineddata");
            // A missing resource means the assembly was built without the data, and this is
            // reported as a ParserException.
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                if (s == null)
                {
                    throw new ParserException("Corrupt installation, no resource.");
                }
                using (var br = new BinaryReader(s))
                using (var gz = new GZipStream(new MemoryStream(br.ReadBytes((int)s.Length)), CompressionMode.Decompress))
                {
                    // Decompressed bytes are copied in 8 KB chunks until Read returns 0.
                    byte[] buffer = new byte[8*1024];
                    int len;
                    if (!Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    // FileMode.Create replaces any existing file, so a partly written or older
                    // copy is overwritten.
                    using (FileStream output = File.Open(target, FileMode.Create))
                    {
                        while ((len = gz.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, len);
                        }
                    }
                }
            }

            return targetDir;
        }

        /// <summary>
        /// Each storage entry is a pair: the first element is the source id, and the second is
        /// encrypted template text. That text is decrypted with a fixed second argument and then
        /// parsed like any added template.
        /// </summary>
        private void ReadDefaultTemplates()
        {
            foreach (var t in Templates.Storage.Templates)
            {
                var templates = TemplateDecryptor.Decrypt(t[1], StringDecoder.DecodeString("", 61564));
                AddTemplates(templates, t[0]);
            }
        }

        /// <summary>
        /// Full document text shared by all templates within one ProcessTemplates run. It is
        /// cleared at the start of the run and whenever the OCR language changes.
        /// </summary>
        internal string OcrText { get; set; }

        /// <summary>
        /// Tries the sorted templates one after another against the document text. The first
        /// template whose keywords all match, and that passes the fallback check, produces one
        /// Result per sub-document; no later template is tried. Null means no template was used.
        /// </summary>
        private Result[] ProcessTemplates()
        {
            // The sort order decides precedence when several templates would match.
            _templates.Sort();
            // The page count is used to record usage and to set the last page of the final
            // sub-document.
            int pageCount = _pdf.GetPageCount();
            // Clearing the cache here stops the text of a previous document from being reused for
            // this one.
            OcrText = null;
            
            foreach (Template template in _templates)
            {
                // Set before any work on the template, so every Log call below reports this
                // template's id.
                _selectedTemplate = template;
                Dictionary<string, string> macros = ResolveMacros(template.TemplateMacros);
                // The language used for the "auto" filter is the Language property, or "en" when
                // it is empty.
                string cultureString = Language;
                if (string.IsNullOrEmpty(cultureString))
                {
                    cultureString = "en";
                }
                // An id such as "auto-de" gives "de", and a bare "auto" gives "en". The template
                // is skipped unless that value equals the language text exactly, ignoring case.
                // With Language "de", "auto-de" is kept while "auto" and "auto-fr" are skipped;
                // with an empty Language, "auto" and "auto-en" are kept.
                if (template.TemplateId.StartsWith("auto", StringComparison.OrdinalIgnoreCase))
                {
                    var subResult = Regex.Match(template.TemplateId, "auto-(.+)");
                    var country = subResult.Success ? subResult.Groups[1].Value : "en";
                    if (string.Compare(cultureString, country, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }
                }

                // The template's own Culture replaces the language only after the auto filter has
                // run, so it affects parsing but not which auto template is chosen.
                if (!string.IsNullOrEmpty(template.Culture))
                {
                    cultureString = template.Culture;
                }
                
                CultureInfo culture = null;
                if (!string.IsNullOrEmpty(cultureString))
                {
                    try
                    {
                        // An unknown culture name throws inside GetCultureInfo. The exception is
                        // ignored and the culture falls back to "en" below.
                        culture = CultureInfo.GetCultureInfo(cultureString);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                if (culture == null)
                {
                    culture = CultureInfo.GetCultureInfo("en");
                }

                // A culture without a country part ends the whole search with null. No later
                // template is tried. The "en" fallback is itself such a culture, so with an empty
                // Language and no template Culture this branch is taken.
                if (culture.IsNeutralCulture)
                {
                    Log("Cannot use culture code " + culture.Name + " because it does not include a country; skipping template.");
                    return null;
                }

                // A template's own OCR language takes precedence over the OCRLanguage property.
                string ocrLanguage = OCRLanguage;
                if (template.Options != null && !string.IsNullOrEmpty(template.Options.OcrLanguage)) {
                    ocrLanguage = template.Options.OcrLanguage;
                }
                // Cached text in another language would not match this template, so it is dropped
                // and extracted again below.
                if (_ocrCachedLanguage != ocrLanguage)
                {
                    _ocrCachedLanguage = ocrLanguage;
                    OcrText = null;
                }

                OcrLevel? ocrMode = null;
                // The option is lowercased and compared with three names, which map to Detect,
                // Partial and Force. Anything else, including a missing option, leaves the level
                // null, so the engine keeps the level set from OCRMode.
                string ocrModeName = (template.Options?.OcrMode ?? "").ToLower();
                if (ocrModeName == StringDecoder.DecodeString("", 58705))
                {
                    ocrMode = OcrLevel.Detect;
                }
                else if (ocrModeName == StringDecoder.DecodeString("", 60213))
                {
                    ocrMode = OcrLevel.Partial;
                }
                else if (ocrModeName == StringDecoder.DecodeString("", 61284))
                {
                    ocrMode = OcrLevel.Force;
                }

                // Text is extracted only when no usable cached text exists. Usage is recorded for
                // every page of the document and Throttle is called only on those extractions, not
                // for each template tried.
                string text = OcrText;
                if (text == null)
                {
                    text = ParsePdfText(-1, ocrMode, ocrLanguage);
                    _registry.RecordUsage(pageCount);
                    _registry.Throttle(0L);
                }

                OcrText = text;

                // Form-feed characters mark page ends. For "ab\fcd\fef" the breaks are at 2 and 5,
                // and FindPageInDocument maps offset 0 to page 0, offset 3 to page 1 and offset 6,
                // after the last break, to -1.
                var pages = Regex.Matches(text, "\f", RegexOptions.Multiline);
                int[] pageBreakIndexes;
                if (pages.Count > 0)
                {
                    pageBreakIndexes = new int[pages.Count];
                    for (int i = 0; i < pages.Count; i++)
                    {
                        pageBreakIndexes[i] = pages[i].Index;
                    }
                }
                else
                {
                    // With no form feed, the only break is the last character. Every offset before
                    // it is on page 0, and for empty text every offset maps to -1.
                    pageBreakIndexes = new[] { text.Length - 1 };
                }

                // A template with no keywords matches any document. Otherwise every keyword, after
                // macro expansion, must match somewhere in the full text.
                if (template.DetectionRules.Keywords.Count <= 0 || template.DetectionRules.Keywords.TrueForAll(
                    item => Regex.IsMatch(text, ExpandMacros(item, macros, culture), RegexOptions.Multiline)))
                {
                    // Generic templates are used only while fallback is enabled. When this check
                    // fails, the loop goes on to the next template instead of returning.
                    if (FallbackToGenericTemplate || !template.TemplateId.StartsWith("auto", StringComparison.OrdinalIgnoreCase))
                    {
                        // Without a DocumentStart match there is one sub-document that starts at
                        // offset 0 on page 0.
                        int[] indexes = new int[1];
                        int[] pageIndexes = new int[1];
                        // Each DocumentStart match starts a new sub-document. Text before the
                        // first match belongs to none of them, and each start's page is looked up
                        // from the break list.
                        if (template.DocumentStart != null)
                        {
                            var splitPositions = Regex.Matches(text, ExpandMacros(template.DocumentStart, macros, culture),
                                RegexOptions.Multiline);
                            if (splitPositions.Count > 0)
                            {
                                indexes = new int[splitPositions.Count];
                                pageIndexes = new int[splitPositions.Count];
                                for (int i = 0; i < splitPositions.Count; i++)
                                {
                                    indexes[i] = splitPositions[i].Index;
                                    pageIndexes[i] = FindPageInDocument(pageBreakIndexes, splitPositions[i].Index);
                                }
                            }
                        }

                        Result[] res = new Result[indexes.Length];
                        for (int subdoc = 0; subdoc < indexes.Length; subdoc++)
                        {
                            // Every sub-document result records which template produced it and
                            // where that template came from.
                            res[subdoc] = new Result
                            {
                                TemplateId = template.TemplateId,
                                TemplateVersion = template.TemplateVersion,
                                SourceId = template.SourceId
                            };
                            // A sub-document runs up to the next start, and the last one up to the
                            // final character. Starts at 0 and 400 in 1000 characters give the
                            // ranges 0–400 and 400–999.
                            int from = indexes[subdoc];
                            int to = subdoc < indexes.Length - 1 ? indexes[subdoc + 1] : text.Length - 1;
                            int fromPage = pageIndexes[subdoc];
                            // The pages follow the same pattern: the last sub-document reaches the
                            // document's last page, which is pageCount - 1.
                            int toPage = subdoc < pageIndexes.Length - 1 ? pageIndexes[subdoc + 1] : pageCount - 1;
                            // Each sub-document starts its culture lookups from the beginning of
                            // the text it is given.
                            startSearch = -1;
                            foreach (KeyValuePair<string, TemplateField> templateField in template.Fields)
                            {
                                string key = templateField.Key;
                                TemplateField field = templateField.Value;
                                var success = true;
                                // A field with no type is treated as regex. The change is written
                                // back to the template field, so it stays in place for later
                                // documents.
                                if (field.Type == default(TemplateFieldType))
                                {
                                    field.Type = TemplateFieldType.regex;
                                }

                                // A static field stores its Expression as a literal value with
                                // page -1; nothing is read from the document.
                                if (field.Type == TemplateFieldType.@static)
                                {
                                    res[subdoc].Fields.Add(key, new ResultEntry(field.Expression, -1));
                                }
                                else if (field.Type == TemplateFieldType.rectangle)
                                {
                                    // The Rectangle array is used as x, y, width and height. A
                                    // "csv" data type turns the region into a table; any other
                                    // data type reads the region's text.
                                    if (field.Rectangle == null)
                                    {
                                        Log("Could not parse PDF template field " + key + " as rectangle.");
                                        success = false;
                                    }
                                    else if (field.DataType == "csv")
                                    {
                                        // The Tables list is created only when the first table for
                                        // this result is added.
                                        if (res[subdoc].Tables == null)
                                        {
                                            res[subdoc].Tables = new List<ResultTable>();
                                        }

                                        // Coalescing tables: if a table already has the
                                        // CoalesceWith name and holds rows, this field is skipped.
                                        // A null Rows list counts as having rows here. An empty
                                        // table is replaced, and the new table takes its name.
                                        if (!string.IsNullOrEmpty(field.CoalesceWith))
                                        {
                                            int tableIx = res[subdoc].Tables.FindIndex(t => t.Name == field.CoalesceWith);
                                            if (tableIx != -1)
                                            {
                                                if (!(res[subdoc].Tables[tableIx].Rows?.Count == 0))
                                                {
                                                    continue;
                                                }

                                                res[subdoc].Tables.RemoveAt(tableIx);
                                                key = field.CoalesceWith;
                                            }
                                        }

                                        var csvTable = new ResultTable
                                        {
                                            Name = key,
                                            Rows = new List<Dictionary<string, ResultEntry>>()
                                        };
                                        // Region grids are always extracted fresh. Column names
                                        // are built from a format string and the 1-based column
                                        // index, and cells are trimmed. With no data type, only
                                        // the demo handling in ConvertData can change a value.
                                        foreach (string[] row in ParseCsvTable(new RectangleF(field.Rectangle[0], field.Rectangle[1], field.Rectangle[2], field.Rectangle[3]), null, field.PageIndex, field.RowMergingRule, ocrMode, ocrLanguage))
                                        {
                                            var resultRow = new Dictionary<string, ResultEntry>();
                                            for (int columnIx = 0; columnIx < row.Length; columnIx++)
                                            {
                                                string cell = row[columnIx];
                                                string columnName = string.Format(StringDecoder.DecodeString("", 59264), columnIx + 1);
                                                resultRow.Add(columnName, new ResultEntry(ConvertData(culture, null, null, null, cell.Trim()), field.PageIndex));
                                            }

                                            csvTable.Rows.Add(resultRow);
                                        }

                                        res[subdoc].Tables.Add(csvTable);
                                    }
                                    else
                                    {
                                        // The region's trimmed text is the input for this field.
                                        var value = ParsePdfText(field.Rectangle[0], field.Rectangle[1], field.Rectangle[2], field.Rectangle[3], field.PageIndex, ocrMode, ocrLanguage).Trim();
                                        if (field.Expression == null)
                                        {
                                            // Coalescing fields: if an earlier field with the
                                            // CoalesceWith name already has a value, this field is
                                            // skipped entirely; the continue also skips the empty
                                            // placeholder at the end of the loop. If the earlier
                                            // value is empty, it is replaced under that name.
                                            if (!string.IsNullOrEmpty(field.CoalesceWith) && res[subdoc].Fields.ContainsKey(field.CoalesceWith))
                                            {
                                                if (Convert.ToString(res[subdoc].Fields[field.CoalesceWith].Value).Length != 0)
                                                {
                                                    continue;
                                                }

                                                res[subdoc].Fields.Remove(field.CoalesceWith);
                                                key = field.CoalesceWith;
                                            }

                                            // With no Expression, the whole region text is the
                                            // value, converted by the field's data type and date
                                            // formats.
                                            res[subdoc].Fields.Add(key, new ResultEntry(ConvertData(culture, field.DataType, field.DateFormat, field.OutputDateFormat, value), field.PageIndex));
                                        }
                                        else
                                        {
                                            // With an Expression, it is applied to the region text
                                            // alone, because from and to are passed as -1.
                                            success = ExtractField(field, key, value, -1, -1, culture, pageBreakIndexes, macros, res[subdoc]);
                                        }
                                    }
                                }
                                else if (field.Type == TemplateFieldType.structure)
                                {
                                    // A structure field picks one cell from the cached whole-page
                                    // grid: StructureCoordinates.Y is the row and X is the column.
                                    if (field.StructureCoordinates == null)
                                    {
                                        Log("Could not parse PDF template field " + key + " as structure (table).");
                                        success = false;
                                    }
                                    else
                                    {
                                        string[][] cells = ParseCsvTable(RectangleF.Empty, null, field.PageIndex, null, ocrMode, ocrLanguage);
                                        // The row is checked before the column, so the column test
                                        // only runs on a row that exists; each row can have a
                                        // different width.
                                        if (field.StructureCoordinates.Y >= cells.Length ||
                                            field.StructureCoordinates.X >= cells[field.StructureCoordinates.Y].Length)
                                        {
                                            Log("Could not parse PDF template field " + key + " outside of (table) bounds.");
                                            success = false;
                                        }
                                        else
                                        {
                                            string cell = cells[field.StructureCoordinates.Y][field.StructureCoordinates.X]?.Trim();
                                            res[subdoc].Fields.Add(key, new ResultEntry(ConvertData(culture, field.DataType, field.DateFormat, field.OutputDateFormat, cell), field.PageIndex));
                                        }
                                    }
                                }
                                else if (field.Type == TemplateFieldType.direction)
                                {
                                    // An empty expression fails without a log message and gets the
                                    // placeholder added below.
                                    if (string.IsNullOrEmpty(field.Expression))
                                    {
                                        success = false;
                                    }
                                    else if (field.KeywordOrdinalNumber < 1)
                                    {
                                        Log("Could not parse PDF template field " + key + StringDecoder.DecodeString("", 60671));
                                        success = false;
                                    }
                                    else if (field.ValueOrdinalNumber < 1)
                                    {
                                        Log("Could not parse PDF template field " + key + StringDecoder.DecodeString("", 57384));
                                        success = false;
                                    }
                                    else
                                    {
                                        // The label pattern comes from EscapeExpression rather
                                        // than ExpandMacros, so template macros are not expanded
                                        // in direction fields.
                                        string pattern = EscapeExpression(field.Expression);
                                        int keywordOrdinal = Math.Max(1, field.KeywordOrdinalNumber);
                                        int valueOrdinal = Math.Max(1, field.ValueOrdinalNumber);
                                        var keywordRegex = new Regex(pattern, RegexOptions.Multiline);
                                        // Finds the KeywordOrdinalNumber-th label match inside the
                                        // sub-document. With ordinal 2, the second label
                                        // occurrence is used.
                                        Match keywordMatch = FindNthMatch(keywordOrdinal, keywordRegex, text, from, to);
                                        if (keywordMatch == null)
                                        {
                                            Log(string.Format(StringDecoder.DecodeString("", 59340), key, keywordOrdinal));
                                            success = false;
                                        }
                                        else
                                        {
                                            // The value pattern is fixed. Its
                                            // ValueOrdinalNumber-th match is searched from the end
                                            // of the label up to the end of the sub-document, so
                                            // ordinal 1 takes the first value token after the
                                            // label.
                                            var valueRegex = new Regex(StringDecoder.DecodeString("", 62102), RegexOptions.Multiline);
                                            int keywordEnd = keywordMatch.Index + keywordMatch.Length;
                                            Match valueMatch = FindNthMatch(valueOrdinal, valueRegex, text, keywordEnd, to);
                                            if (valueMatch == null)
                                            {
                                                Log(string.Format(StringDecoder.DecodeString("", 63643), key, valueOrdinal));
                                                success = false;
                                            }
                                            else
                                            {
                                                // Same coalescing rule as for rectangle fields.
                                                if (!string.IsNullOrEmpty(field.CoalesceWith) && res[subdoc].Fields.ContainsKey(field.CoalesceWith))
                                                {
                                                    if (Convert.ToString(res[subdoc].Fields[field.CoalesceWith].Value).Length != 0)
                                                    {
                                                        continue;
                                                    }

                                                    res[subdoc].Fields.Remove(field.CoalesceWith);
                                                    key = field.CoalesceWith;
                                                }

                                                // The page comes from the value's position, not from
                                                // field.PageIndex.
                                                res[subdoc].Fields.Add(key, new ResultEntry(ConvertData(culture, field.DataType, field.DateFormat, field.OutputDateFormat, valueMatch.Value.Trim()), FindPageInDocument(pageBreakIndexes, valueMatch.Index)));
                                            }
                                        }
                                    }
                                }
                                else if (field.Type == TemplateFieldType.macros || field.Type == TemplateFieldType.regex)
                                {
                                    // Regex and macro fields are both searched within the
                                    // sub-document's range of the full text.
                                    success = ExtractField(field, key, text, from, to, culture, pageBreakIndexes, macros, res[subdoc]);
                                }

                                // Failed fields without CoalesceWith get an empty value with page
                                // -1, so their key is always present in the output. A failed
                                // coalescing field adds nothing.
                                if (!success && string.IsNullOrEmpty(field.CoalesceWith))
                                {
                                    res[subdoc].Fields.Add(key, new ResultEntry("", -1));
                                }
                            }

                            // Tables are parsed after all fields of the sub-document, and their
                            // results are appended after any csv region tables.
                            if (template.Tables != null)
                            {
                                if (res[subdoc].Tables == null)
                                {
                                    res[subdoc].Tables = new List<ResultTable>();
                                }

                                foreach (TemplateTable templateTable in template.Tables)
                                {
                                    List<ResultTable> table;
                                    // A table is matched in the text when Start, End and Row all
                                    // have expressions; otherwise it is located by position on the
                                    // pages.
                                    if (templateTable.Start?.Expression != null &&
                                        templateTable.End?.Expression != null &&
                                        templateTable.Row?.Expression != null)
                                    {
                                        // textual table
                                        table = ParseTextTable(templateTable, text, from, to,
                                            culture, pageBreakIndexes, macros);
                                    }
                                    else
                                    {
                                        // tabular table
                                        table = ParseTabularTable(templateTable, fromPage, toPage, ocrMode,
                                            ocrLanguage, culture, macros);
                                    }

                                    // ParseTabularTable returns null when the table has no Start
                                    // definition; such a table adds nothing.
                                    if (table != null)
                                    {
                                        res[subdoc].Tables.AddRange(table);
                                    }
                                }
                            }
                        }

                        // The first template that passes every check provides the final result;
                        // the remaining templates are not examined.
                        return res;
                    }
                }
            }

            // Reached when every template was skipped or failed its keywords or the fallback
            // check.
            return null;
        }

        /// <summary>
        /// Fills one field from a regex or value lookup. from = -1 means the whole text is
        /// searched; otherwise only the range from from up to to. The method returns false when
        /// nothing was found or when a coalescing target already holds a value; the caller uses
        /// that to decide on the placeholder.
        /// </summary>
        private bool ExtractField(TemplateField field, string key, string text, int from, int to, CultureInfo culture,
            int[] indexes, Dictionary<string, string> macros, Result result)
        {
            string expression = ExpandMacros(field.Expression, macros, culture);
            // Expressions with this prefix are not regexes. The whole expanded expression is
            // passed to ExtractValue as the lookup name.
            if (expression.StartsWith(StringDecoder.DecodeString("", 58936)))
            {
                // ExtractValue works on a copy of the sub-document range, so its offsets,
                // including startSearch, are relative to that range.
                object value = from == -1
                    ? ExtractValue(expression, text, culture)
                    : ExtractValue(expression, text.Substring(from, to - from), culture);
                // The lookup result is stored without ConvertData and with field.PageIndex as its
                // page.
                if (value == null)
                {
                    return false;
                }

                // Coalescing rule: an existing non-empty value under the CoalesceWith name wins,
                // and an empty one is replaced under that name.
                if (!string.IsNullOrEmpty(field.CoalesceWith) && result.Fields.ContainsKey(field.CoalesceWith))
                {
                    if (Convert.ToString(result.Fields[field.CoalesceWith].Value).Length != 0)
                    {
                        return false;
                    }

                    result.Fields.Remove(field.CoalesceWith);
                    key = field.CoalesceWith;
                }

                result.Fields.Add(key, new ResultEntry(value, field.PageIndex));
                return true;
            }

            var regex = new Regex(expression, RegexOptions.Multiline);
            // The search is limited to the sub-document range when one is given.
            Match match = from != -1 ? regex.Match(text, from, to - from) : regex.Match(text);
            if (!match.Success)
            {
                // A coalescing field that does not match is expected to fall back to another
                // field, so its miss is not logged.
                if (string.IsNullOrEmpty(field.CoalesceWith))
                {
                    Log("Could not retrieve success for field " + key + ".");
                }

                return false;
            }

            if (!string.IsNullOrEmpty(field.CoalesceWith) && result.Fields.ContainsKey(field.CoalesceWith))
            {
                if (Convert.ToString(result.Fields[field.CoalesceWith].Value).Length != 0)
                {
                    return false;
                }

                result.Fields.Remove(field.CoalesceWith);
                key = field.CoalesceWith;
            }

            // A group with a fixed name takes priority. Without it, group 1 is used when it
            // matched, and otherwise the whole match. For "Total:\s*(\d+)" on "Total: 42" the
            // value is "42".
            Group group = match.Groups[StringDecoder.DecodeString("", 60356)];
            if (!group.Success)
            {
                group = match.Groups.Count > 1 && match.Groups[1].Success ? match.Groups[1] : match.Groups[0];
            }

            // The page is taken from the position of the chosen group in the full text.
            result.Fields.Add(key, new ResultEntry(ConvertData(culture, field.DataType, field.DateFormat, field.OutputDateFormat,
                group.Value.Trim()), FindPageInDocument(indexes, group.Index)));
            return true;
        }

        /// <summary>
        /// Resolves template macros in declaration order. A value may refer to macros declared
        /// earlier, and those references are replaced. A reference to a later or unknown macro is
        /// logged and left as written. Names are uppercased, so a repeated name, in any case, makes
        /// the OrderedDictionary Add throw.
        /// </summary>
        private Dictionary<string, string> ResolveMacros(OrderedDictionary templateMacros)
        {
            var values = new OrderedDictionary();
            if (templateMacros != null)
            {
                foreach (DictionaryEntry entry in templateMacros)
                {
                    string name = entry.Key.ToString().ToUpper();
                    string value = (string)entry.Value;
                    value = Regex.Replace(value, StringDecoder.DecodeString("", 57370), match =>
                    {
                        string macroName = match.Groups[StringDecoder.DecodeString("", 61891)].Value.ToUpper(CultureInfo.InvariantCulture);
                        // References are looked up by their uppercased name among the macros
                        // resolved so far.
                        string resolved = values[macroName] as string;
                        if (resolved != null)
                        {
                            return resolved;
                        }

                        Log(StringDecoder.DecodeString("", 63725) + match.Value + StringDecoder.DecodeString("", 60451));
                        return match.Value;
                    });
                    values.Add(name, value);
                }
            }

            // Copied into a plain dictionary keyed by the uppercased name; the declaration order
            // is not needed after resolution.
            var result = new Dictionary<string, string>();
            foreach (DictionaryEntry entry in values)
            {
                result[(string)entry.Key] = (string)entry.Value;
            }

            return result;
        }

        /// <summary>
        /// Expands a pattern in two passes. The first pass replaces template macros by uppercased
        /// name; the second replaces built-in entries from LookupTables. Because template macros go
        /// first, a template macro's value may itself contain built-in references. Unknown names in
        /// either pass are logged and left as written. A null pattern returns null.
        /// </summary>
        private string ExpandMacros(string match, Dictionary<string, string> macros, CultureInfo culture)
        {
            if (match == null)
            {
                return null;
            }

            // ExtractValue passes null here, so only the built-in pass runs for its patterns.
            if (macros != null)
            {
                match = Regex.Replace(match, StringDecoder.DecodeString("", 59381), x =>
                {
                    var name = x.Groups[StringDecoder.DecodeString("", 57482)].Value.ToUpper(CultureInfo.InvariantCulture);
                    string result;
                    if (macros.TryGetValue(name, out result))
                    {
                        return result;
                    }

                    Log("Could not find macro " + x.Value + ".");
                    return x.Value;
                });
            }

            match = Regex.Replace(match, StringDecoder.DecodeString("", 57962), x =>
            {
                var name = x.Groups[StringDecoder.DecodeString("", 59295)].Value.ToUpper(CultureInfo.InvariantCulture);
                LookupTables.LookupEntry item;
                if (!LookupTables.Entries.TryGetValue(name, out item))
                {
                    Log("Could not evaluate macro " + x.Value + ".");
                    return x.Value;
                }

                string result = item.First;
                // Two built-in entries are adjusted to the culture's number separators.
                if (name == StringDecoder.DecodeString("", 61576) ||
                    name == StringDecoder.DecodeString("", 57847))
                {
                    // Every backslash is replaced by the decimal separator with dots removed, and
                    // "TEMP_SEPARATOR" by the group separator with dots and parentheses removed.
                    // For en-US that gives "" and ","; for de-DE it gives "," and "".
                    result = result.Replace("\\", culture.NumberFormat.NumberDecimalSeparator.Replace(".", ""));
                    result = result.Replace("TEMP_SEPARATOR",
                        culture.NumberFormat.NumberGroupSeparator.Replace(".", "").Replace("(", "").Replace(")", ""));
                }

                return result;
            });
            return match;
        }

        /// <summary>
        /// Applies a fixed chain of literal replacements, in order, so each step sees the output of
        /// the ones before it. Only direction fields use it, to build their label regex.
        /// </summary>
        private string EscapeExpression(string expression)
        {
            var builder = new StringBuilder(expression);
            builder.Replace(StringDecoder.DecodeString("", 59041), StringDecoder.DecodeString("", 62940))
                .Replace(StringDecoder.DecodeString("", 58727), StringDecoder.DecodeString("", 61506))
                .Replace(StringDecoder.DecodeString("", 58526), StringDecoder.DecodeString("", 61813))
                .Replace(StringDecoder.DecodeString("", 61543), StringDecoder.DecodeString("", 62837))
                .Replace(StringDecoder.DecodeString("", 58250), StringDecoder.DecodeString("", 60688))
                .Replace(StringDecoder.DecodeString("", 57931), StringDecoder.DecodeString("", 59033))
                .Replace(StringDecoder.DecodeString("", 57963), StringDecoder.DecodeString("", 62577))
                .Replace(StringDecoder.DecodeString("", 62450), StringDecoder.DecodeString("", 60554))
                .Replace(StringDecoder.DecodeString("", 63134), StringDecoder.DecodeString("", 61308))
                .Replace(StringDecoder.DecodeString("", 58708), StringDecoder.DecodeString("", 60854))
                .Replace(StringDecoder.DecodeString("", 59864), StringDecoder.DecodeString("", 58163))
                .Replace(StringDecoder.DecodeString("", 60837), StringDecoder.DecodeString("", 62675))
                .Replace(StringDecoder.DecodeString("", 63497), StringDecoder.DecodeString("", 61611))
                .Replace(StringDecoder.DecodeString("", 59535), StringDecoder.DecodeString("", 60267))
                .Replace(StringDecoder.DecodeString("", 62904), StringDecoder.DecodeString("", 63524));
            return builder.ToString();
        }

        /// <summary>
        /// Returns the index of the first break that lies after the position, which is the
        /// position's page. A position at or after the last break returns -1.
        /// </summary>
        private static int FindPageInDocument(int[] pageBreaks, int position)
        {
            int i;
            for (i = 0; i < pageBreaks.Length; i++)
            {
                if (position < pageBreaks[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches _pdf page by page, from startPage to endPage inclusive, and returns the
        /// engine's current match for the first page that contains the pattern, or null. Resetting
        /// the area first means the whole page is searched, and the area stays reset after this
        /// call.
        /// </summary>
        private AnchorResult FindPositionTable(int startPage, int endPage, string regex)
        {
            _pdf.ResetExtractionArea();
            for (int page = startPage; page <= endPage; ++page)
            {
                if (_pdf.Find(page, regex, RegexOptions.Multiline))
                {
                    return _pdf.CurrentMatch;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses a table from the text between top and bottom. Each Start…End block becomes its
        /// own ResultTable with the table's name. Inside a block, rows are matches of the Row
        /// regex, or of that regex within sub-item ranges when both sub-item patterns exist. Named
        /// groups become columns, and Introduction groups are repeated in front of every row.
        /// Sub-expressions collect continuation lines between rows.
        /// </summary>
        private List<ResultTable> ParseTextTable(TemplateTable table, string text, int top, int bottom,
            CultureInfo culture, int[] indexes, Dictionary<string, string> macros)
        {
            string start = ExpandMacros(table.Start.Expression, macros, culture);
            string end = ExpandMacros(table.End.Expression, macros, culture);
            string itemFrom = ExpandMacros(table.Row.Expression, macros, culture);
            string subItemFrom = ExpandMacros(table.SubItemStart?.Expression, macros, culture);
            string subItemTo = ExpandMacros(table.SubItemEnd?.Expression, macros, culture);
            string middle = ExpandMacros(table.Introduction?.Expression, macros, culture);
            var startRegex = new Regex(start, RegexOptions.Multiline);
            var endRegex = new Regex(end, RegexOptions.Multiline);
            var subtables = new List<ResultTable>();
            // Moves forward after each block, so blocks never overlap.
            int searchFrom = top;
            while (true)
            {
                var subTable = new ResultTable
                {
                    Name = table.Name,
                    Rows = new List<Dictionary<string, ResultEntry>>()
                };
                // Parsing stops when no more start matches are found between searchFrom and
                // bottom.
                Match match = startRegex.Match(text, searchFrom, bottom - searchFrom);
                if (!match.Success)
                {
                    break;
                }

                searchFrom = match.Index + match.Length;
                // The end must appear after the start. Without one, parsing stops and this block
                // is dropped.
                Match endMatch = endRegex.Match(text, searchFrom, bottom - searchFrom);
                if (!endMatch.Success)
                {
                    break;
                }

                int bottomEndIndex = endMatch.Index;
                var subTableIndex = new List<int[]>();
                // Up to five continuation patterns, expanded again for every block.
                string[] subRowFrom =
                {
                    ExpandMacros(table.Row.SubExpression1, macros, culture),
                    ExpandMacros(table.Row.SubExpression2, macros, culture),
                    ExpandMacros(table.Row.SubExpression3, macros, culture),
                    ExpandMacros(table.Row.SubExpression4, macros, culture),
                    ExpandMacros(table.Row.SubExpression5, macros, culture)
                };
                // Any non-empty sub-expression enables the continuation pass, but that pass stops
                // at the first empty one. Only the leading, consecutive sub-expressions are
                // applied.
                bool hasSubexpression = !Array.TrueForAll(subRowFrom, string.IsNullOrEmpty);
                // Sub-item mode needs both patterns. Each pair of start and end matches before the
                // block's end marks one range, from the start match to the end of the end match.
                if (subItemFrom != null && subItemTo != null)
                {
                    var subItemFromRegex = new Regex(subItemFrom, RegexOptions.Multiline);
                    var subItemToRegex = new Regex(subItemTo, RegexOptions.Multiline);
                    int from = searchFrom;
                    while (true)
                    {
                        // A range is only recorded when both its start and its end are found;
                        // sub-item scanning stops at the first missing piece.
                        Match subItemFromMatch = subItemFromRegex.Match(text, from, bottomEndIndex - from);
                        if (!subItemFromMatch.Success)
                        {
                            break;
                        }

                        from = subItemFromMatch.Index + subItemFromMatch.Length;
                        Match subItemToMatch = subItemToRegex.Match(text, from, bottomEndIndex - from);
                        if (!subItemToMatch.Success)
                        {
                            break;
                        }

                        subTableIndex.Add(new[] {subItemFromMatch.Index, subItemToMatch.Index + subItemToMatch.Length});
                        from = subItemToMatch.Index + subItemToMatch.Length;
                    }

                    // With both patterns present but no pair found, the block gets no rows and a
                    // log entry.
                    if (subTableIndex.Count > 0)
                    {
                        for (int tableIx = 0; tableIx < subTableIndex.Count; tableIx++)
                        {
                            int[] subTableRange = subTableIndex[tableIx];
                            // Group names are listed by group number, so groupNames[i] names
                            // Groups[i]. Names made only of digits belong to unnamed groups and
                            // are skipped below.
                            var itemRegex = new Regex(itemFrom, RegexOptions.Multiline);
                            string[] groupNames = itemRegex.GetGroupNames();
                            var resultItems = new List<Dictionary<string, ResultEntry>>();
                            var rowRanges = new List<int[]>();
                            int rowStart = subTableRange[0];
                            var doc = new Dictionary<string, ResultEntry>();
                            // The Introduction pattern is matched once per sub-item range, and its
                            // named groups become columns for every row of that range.
                            if (middle != null)
                            {
                                var middleMatch = new Regex(middle, RegexOptions.Multiline);
                                string[] middleColumnNames = middleMatch.GetGroupNames();
                                Match foundMiddle = middleMatch.Match(text, rowStart, subTableRange[1] - rowStart);
                                if (foundMiddle.Success)
                                {
                                    for (int middleColumnIx = 1; middleColumnIx < foundMiddle.Groups.Count; middleColumnIx++)
                                    {
                                        var middleColumnKey = middleColumnNames[middleColumnIx];
                                        // In Microsoft .Net, unnamed groups have number-valued names
                                        if (Array.TrueForAll(middleColumnKey.ToCharArray(), char.IsDigit))
                                        {
                                            continue;
                                        }

                                        // Column settings such as data type and date formats are
                                        // found by a case-insensitive name comparison with the
                                        // template's columns.
                                        var model = table.Columns?.Find(h =>
                                            string.Compare(middleColumnKey, h.Name,
                                                StringComparison.InvariantCultureIgnoreCase) == 0);
                                        doc.Add(middleColumnKey,
                                            new ResultEntry(ConvertData(culture, model?.Type,
                                                    model?.DateFormat, model?.OutputDateFormat,
                                                    foundMiddle.Groups[middleColumnIx].Value.Trim()),
                                                FindPageInDocument(indexes, foundMiddle.Groups[middleColumnIx].Index)));
                                    }
                                }
                            }

                            // Rows are taken one after another, each search starting where the
                            // previous row match ended, until no further match is found before the
                            // range end.
                            while (true)
                            {
                                Match rowMatch = itemRegex.Match(text, rowStart, subTableRange[1] - rowStart);
                                if (!rowMatch.Success)
                                {
                                    break;
                                }

                                // Each row starts with the Introduction values and then adds its
                                // own groups.
                                var fields = new Dictionary<string, ResultEntry>();
                                // Middle values in front of rows
                                if (doc.Count > 0)
                                {
                                    foreach (var field in doc)
                                    {
                                        fields.Add(field.Key, field.Value);
                                    }
                                }

                                // Group 0 is the whole match and is skipped. A named group that
                                // did not take part in the match still adds its empty value here.
                                for (int columnIx = 1; columnIx < rowMatch.Groups.Count; columnIx++)
                                {
                                    var groupName = groupNames[columnIx];
                                    if (!Array.TrueForAll(groupName.ToCharArray(), char.IsDigit))
                                    {
                                        var model = table.Columns?.Find(h =>
                                            string.Compare(groupName, h.Name,
                                                StringComparison.InvariantCultureIgnoreCase) == 0);
                                        // A matched group whose column has CoalesceWith is stored
                                        // under the target column's name and uses the target's
                                        // settings. Only one level of redirection is followed.
                                        if (!string.IsNullOrEmpty(model?.CoalesceWith) && rowMatch.Groups[columnIx].Success)
                                        {
                                            // in quick search, we don't process co-alesced groups recursively
                                            groupName = model.CoalesceWith;
                                            model = table.Columns?.Find(h =>
                                                string.Compare(groupName, h.Name,
                                                    StringComparison.InvariantCultureIgnoreCase) == 0);
                                        }

                                        // The first value for a name is added; a repeated name,
                                        // such as a coalesced group or a name from the
                                        // Introduction, is appended to the existing value.
                                        if (!fields.ContainsKey(groupName))
                                        {
                                            fields.Add(groupName,
                                                new ResultEntry(ConvertData(culture, model?.Type,
                                                        model?.DateFormat, model?.OutputDateFormat,
                                                        rowMatch.Groups[columnIx].Value.Trim()),
                                                    FindPageInDocument(indexes, rowMatch.Groups[columnIx].Index)));
                                        }
                                        else
                                        {
                                            // Append already existing entry
                                            ResultEntry entry = fields[groupName];
                                            // Values are appended with a space, except when the
                                            // existing text is empty or when a digit would meet a
                                            // digit. "Blue" + "Widget" gives "Blue Widget" and
                                            // "12" + "34" gives "1234".
                                            string ob = Convert.ToString(entry.Value, culture)
                                                ?.Trim();
                                            string nb = rowMatch.Groups[columnIx].Value.Trim();
                                            string op = " ";
                                            if (string.IsNullOrEmpty(ob))
                                            {
                                                op = "";
                                            }
                                            else if (char.IsDigit(ob[ob.Length - 1]) && char.IsDigit(nb[0]))
                                            {
                                                op = "";
                                            }

                                            // The combined text is converted again, so a numeric
                                            // column is parsed from the joined string.
                                            entry.Value = ConvertData(culture, model?.Type, model?.DateFormat,
                                                model?.OutputDateFormat,
                                                ob + op + nb);
                                        }
                                    }
                                }

                                resultItems.Add(fields);
                                rowRanges.Add(new[] {rowMatch.Index, rowMatch.Index + rowMatch.Length});
                                rowStart = rowMatch.Index + rowMatch.Length;
                            }

                            // Continuation pass: for each row, the text between the end of that
                            // row and the start of the next row, or the range end, is searched
                            // with each sub-expression.
                            if (rowRanges.Count > 0 & hasSubexpression)
                            {
                                for (int rowIx = 0; rowIx < rowRanges.Count; rowIx++) {
                                    var fields = resultItems[rowIx];
                                    // The gap is closed by the next row's start, so continuation
                                    // text is never taken from a later row.
                                    int to = rowIx < rowRanges.Count - 1 ? rowRanges[rowIx + 1][0] : subTableRange[1];

                                    for (int regexSubStrIx = 0; regexSubStrIx < subRowFrom.Length; regexSubStrIx++)
                                    {
                                        var rowSubRegexText = subRowFrom[regexSubStrIx];
                                        if (string.IsNullOrEmpty(rowSubRegexText))
                                        {
                                            break;
                                        }

                                        var subRowItemRegex = new Regex(rowSubRegexText, RegexOptions.Multiline);
                                        string[] subRowItemGroupNames = subRowItemRegex.GetGroupNames();
                                        // Each sub-expression scans the whole gap again from the
                                        // row's end, independently of the others.
                                        rowStart = rowRanges[rowIx][1];
                                        while (true)
                                        {
                                            Match rowMatch = subRowItemRegex.Match(text, rowStart, to - rowStart);
                                            if (!rowMatch.Success)
                                            {
                                                break;
                                            }

                                            for (int regexGroupIx = 1; regexGroupIx < rowMatch.Groups.Count;
                                                regexGroupIx++)
                                            {
                                                // Unlike the main row loop, groups that did not take
                                                // part in the match add nothing here.
                                                if (!rowMatch.Groups[regexGroupIx].Success)
                                                {
                                                    continue;
                                                }

                                                string itemGroupName = subRowItemGroupNames[regexGroupIx];
                                                if (Array.TrueForAll(itemGroupName.ToCharArray(), char.IsDigit))
                                                {
                                                    continue;
                                                }

                                                TemplateTableColumnProperty model = table.Columns?.Find(h =>
                                                    string.Compare(itemGroupName, h.Name,
                                                        StringComparison.InvariantCultureIgnoreCase) == 0);
                                                // Coalescing applies here without a check on the
                                                // group's success, because groups that did not match
                                                // were already skipped.
                                                if (!string.IsNullOrEmpty(model?.CoalesceWith))
                                                {
                                                    // in quick search, we don't process co-alesced groups recursively
                                                    itemGroupName = model.CoalesceWith;
                                                    model = table.Columns?.Find(h =>
                                                        string.Compare(itemGroupName, h.Name,
                                                            StringComparison.InvariantCultureIgnoreCase) == 0);
                                                }

                                                if (!fields.ContainsKey(itemGroupName))
                                                {
                                                    fields.Add(itemGroupName,
                                                        new ResultEntry(ConvertData(culture, model?.Type,
                                                                model?.DateFormat, model?.OutputDateFormat,
                                                                rowMatch.Groups[regexGroupIx].Value.Trim()),
                                                            FindPageInDocument(indexes,
                                                                rowMatch.Groups[regexGroupIx].Index)));
                                                }
                                                else
                                                {
                                                    // Append already existing entry
                                                    ResultEntry entry = fields[itemGroupName];
                                                    string ob = Convert.ToString(entry.Value, culture)
                                                        ?.Trim();
                                                    string nb = rowMatch.Groups[regexGroupIx].Value.Trim();
                                                    string op = " ";
                                                    if (string.IsNullOrEmpty(ob))
                                                    {
                                                        op = "";
                                                    }
                                                    else if (char.IsDigit(ob[ob.Length - 1]) &&
                                                             char.IsDigit(nb[0]))
                                                    {
                                                        op = "";
                                                    }

                                                    entry.Value = ConvertData(culture, model?.Type,
                                                        model?.DateFormat, model?.OutputDateFormat,
                                                        ob + op + nb);
                                                }
                                            }

                                            rowStart = rowMatch.Index + rowMatch.Length;
                                        }
                                    }
                                }
                            }

                            // The rows of all sub-item ranges are added to this block's single
                            // table.
                            subTable.Rows.AddRange(resultItems);
                        }
                    }
                    else
                    {
                        Log("Could not parse " + table.Name + " subtable matches.");
                    }
                }
                else
                {
                    // Without sub-items, the whole block between the start and end matches is
                    // parsed with the same row and continuation rules.
                    subTable.Rows = new List<Dictionary<string, ResultEntry>>();
                    var itemRegex = new Regex(itemFrom, RegexOptions.Multiline);
                    string[] groupNames = itemRegex.GetGroupNames();
                    var resultItems = new List<Dictionary<string, ResultEntry>>();
                    var rowRanges = new List<int[]>();
                    var doc = new Dictionary<string, ResultEntry>();
                    if (middle != null)
                    {
                        var middleMatch = new Regex(middle, RegexOptions.Multiline);
                        string[] middleColumnNames = middleMatch.GetGroupNames();
                        // The Introduction is searched from just after the start match to the
                        // beginning of the end match.
                        Match foundMiddle = middleMatch.Match(text, searchFrom, bottomEndIndex - searchFrom);
                        if (foundMiddle.Success)
                        {
                            for (var i = 1; i < foundMiddle.Groups.Count; i++)
                            {
                                var groupName = middleColumnNames[i];
                                if (Array.TrueForAll(groupName.ToCharArray(), char.IsDigit))
                                {
                                    continue;
                                }

                                var model = table.Columns?.Find(h =>
                                    string.Compare(groupName, h.Name,
                                        StringComparison.InvariantCultureIgnoreCase) == 0);
                                doc.Add(groupName,
                                    new ResultEntry(ConvertData(culture, model?.Type,
                                            model?.DateFormat, model?.OutputDateFormat,
                                            foundMiddle.Groups[i].Value.Trim()),
                                        FindPageInDocument(indexes, foundMiddle.Groups[i].Index)));
                            }
                        }
                    }

                    // Row searching starts right after the start match and stops before the end
                    // match.
                    int rowSearchFrom = searchFrom;
                    while (true)
                    {
                        // Each row match moves the search position past itself, so rows do not
                        // overlap.
                        Match rowMatch = itemRegex.Match(text, rowSearchFrom, bottomEndIndex - rowSearchFrom);
                        if (!rowMatch.Success)
                        {
                            break;
                        }

                        var fields = new Dictionary<string, ResultEntry>();
                        // Middle values in front of rows
                        if (doc.Count > 0)
                        {
                            foreach (var field in doc)
                            {
                                fields.Add(field.Key, field.Value);
                            }
                        }

                        for (int columnIx = 1; columnIx < rowMatch.Groups.Count; columnIx++)
                        {
                            string groupName = groupNames[columnIx];
                            if (!Array.TrueForAll(groupName.ToCharArray(), char.IsDigit))
                            {
                                TemplateTableColumnProperty model = table.Columns?.Find(h =>
                                    string.Compare(groupName, h.Name,
                                        StringComparison.InvariantCultureIgnoreCase) == 0);
                                // Same one-level coalescing as in sub-item mode: the first
                                // redirection is followed and the target's own settings are used.
                                if (!string.IsNullOrEmpty(model?.CoalesceWith) && rowMatch.Groups[columnIx].Success)
                                {
                                    // in quick search, we don't process coalesced groups recursively
                                    groupName = model.CoalesceWith;
                                    model = table.Columns?.Find(h =>
                                        string.Compare(groupName, h.Name,
                                            StringComparison.InvariantCultureIgnoreCase) == 0);
                                }

                                if (!fields.ContainsKey(groupName))
                                {
                                    fields.Add(groupName,
                                        new ResultEntry(ConvertData(culture, model?.Type,
                                                model?.DateFormat, model?.OutputDateFormat,
                                                rowMatch.Groups[columnIx].Value.Trim()),
                                            FindPageInDocument(indexes, rowMatch.Groups[columnIx].Index)));
                                }
                                else
                                {
                                    // Appends to the existing value with the same joining rule: no
                                    // space when either side is empty or when two digits meet.
                                    ResultEntry entry = fields[groupName];
                                    string ob = Convert.ToString(entry.Value, culture)?.Trim();
                                    string nb = rowMatch.Groups[columnIx].Value.Trim();
                                    string op = " ";
                                    if (string.IsNullOrEmpty(ob))
                                    {
                                        op = "";
                                    }
                                    else if (char.IsDigit(ob[ob.Length - 1]) && char.IsDigit(nb[0]))
                                    {
                                        op = "";
                                    }

                                    entry.Value = ConvertData(culture, model?.Type, model?.DateFormat,
                                        model?.OutputDateFormat,
                                        ob + op + nb);
                                }
                            }
                        }

                        resultItems.Add(fields);
                        rowRanges.Add(new[] {rowMatch.Index, rowMatch.Index + rowMatch.Length});
                        rowSearchFrom = rowMatch.Index + rowMatch.Length;
                    }

                    // Continuation lines are searched only when there are rows and at least one
                    // sub-expression.
                    if (rowRanges.Count > 0 & hasSubexpression)
                    {
                        for (int rowIx = 0; rowIx < rowRanges.Count; rowIx++)
                        {
                            Dictionary<string, ResultEntry> fields = resultItems[rowIx];
                            // The last row's gap runs to the beginning of the end match.
                            int to = rowIx < rowRanges.Count - 1 ? rowRanges[rowIx + 1][0] : bottomEndIndex;
                            for (int regexSubStrIx = 0; regexSubStrIx < subRowFrom.Length; regexSubStrIx++)
                            {
                                string rowSubRegexText = subRowFrom[regexSubStrIx];
                                if (string.IsNullOrEmpty(rowSubRegexText))
                                {
                                    break;
                                }

                                var subRowItemRegex = new Regex(rowSubRegexText, RegexOptions.Multiline);
                                string[] subRowItemGroupNames = subRowItemRegex.GetGroupNames();
                                // Each sub-expression restarts at the end of its row, so two
                                // sub-expressions may match the same gap text.
                                rowSearchFrom = rowRanges[rowIx][1];
                                while (true)
                                {
                                    // Subitem feeding on previous row
                                    Match rowMatch = subRowItemRegex.Match(text, rowSearchFrom, to - rowSearchFrom);
                                    if (!rowMatch.Success)
                                    {
                                        break;
                                    }

                                    for (int regexGroupIx = 1; regexGroupIx < rowMatch.Groups.Count;
                                        regexGroupIx++)
                                    {
                                        // Groups that did not take part add nothing, so optional
                                        // groups can be used in continuation patterns.
                                        if (!rowMatch.Groups[regexGroupIx].Success)
                                        {
                                            continue;
                                        }

                                        string subRowItemGroupName = subRowItemGroupNames[regexGroupIx];
                                        if (Array.TrueForAll(subRowItemGroupName.ToCharArray(), char.IsDigit))
                                        {
                                            continue;
                                        }

                                        TemplateTableColumnProperty model = table.Columns?.Find(h =>
                                            string.Compare(subRowItemGroupName, h.Name,
                                                StringComparison.InvariantCultureIgnoreCase) == 0);
                                        // A coalescing column sends the value to its target column
                                        // and uses that column's settings.
                                        if (!string.IsNullOrEmpty(model?.CoalesceWith))
                                        {
                                            // in quick search, we don't process co-alesced groups recursively
                                            subRowItemGroupName = model.CoalesceWith;
                                            model = table.Columns?.Find(h =>
                                                string.Compare(subRowItemGroupName, h.Name,
                                                    StringComparison.InvariantCultureIgnoreCase) == 0);
                                        }

                                        if (!fields.ContainsKey(subRowItemGroupName))
                                        {
                                            fields.Add(subRowItemGroupName,
                                                new ResultEntry(ConvertData(culture, model?.Type,
                                                        model?.DateFormat, model?.OutputDateFormat,
                                                        rowMatch.Groups[regexGroupIx].Value.Trim()),
                                                    FindPageInDocument(indexes,
                                                        rowMatch.Groups[regexGroupIx].Index)));
                                        }
                                        else
                                        {
                                            // Append already existing entry
                                            ResultEntry entry = fields[subRowItemGroupName];
                                            string ob = Convert.ToString(entry.Value, culture)?.Trim();
                                            string nb = rowMatch.Groups[regexGroupIx].Value.Trim();
                                            string op = " ";
                                            if (string.IsNullOrEmpty(ob))
                                            {
                                                op = "";
                                            }
                                            else if (char.IsDigit(ob[ob.Length - 1]) && char.IsDigit(nb[0]))
                                            {
                                                op = "";
                                            }

                                            entry.Value = ConvertData(culture, model?.Type, model?.DateFormat,
                                                model?.OutputDateFormat,
                                                ob + op + nb);
                                        }
                                    }

                                    rowSearchFrom = rowMatch.Index + rowMatch.Length;
                                }
                            }
                        }
                    }

                    subTable.Rows.AddRange(resultItems);
                }

                // An empty block is logged but still added to the result, so the output keeps one
                // table per Start…End block.
                if (subTable.Rows.Count == 0)
                {
                    Log("Could not parse " + table.Name + " table matches.");
                }

                subtables.Add(subTable);
                // The next block is searched only after this block's end match.
                searchFrom = endMatch.Index + endMatch.Length;
            }

            // The result may be empty when no start and end pair was found.
            return subtables;
        }
        
        /// <summary>
        /// Reads a table by position. For each page, the top comes from Start.Y or from just below
        /// the start anchor, and the bottom from End.Y, from just above the end anchor, or from the
        /// page bottom. The sides come from Left and Right or the page width, and columns from the
        /// template's X positions. The rows of every page are collected into one ResultTable.
        /// </summary>
        private List<ResultTable> ParseTabularTable(TemplateTable table, int fromPage, int toPage, OcrLevel? ocrLevel,
            string ocrLanguage, CultureInfo culture, Dictionary<string, string> macros)
        {
            // A tabular table without a Start definition is logged and produces no table at all.
            if (table.Start == null)
            {
                Log(StringDecoder.DecodeString("", 60271) + table.Name + StringDecoder.DecodeString("", 60978));
                return null;
            }

            string start = ExpandMacros(table.Start.Expression, macros, culture);
            // The end pattern may be null; the bottom then comes from End.Y or from the page
            // bottom.
            string end = ExpandMacros(table.End?.Expression, macros, culture);
            var resultTable = new ResultTable
            {
                Name = table.Name,
                Rows = new List<Dictionary<string, ResultEntry>>()
            };
            // The first page is the sub-document's first page, shifted by Start.PageIndex unless
            // that is -1. With fromPage 2 and PageIndex 1, the table begins on page 3.
            int tablesEndPage = fromPage + (table.Start.PageIndex != -1 ? table.Start.PageIndex : 0);
            // A multipage table continues through the sub-document's last page; otherwise only the
            // first page is read. With toPage 5, the example above covers pages 3 to 5.
            int tablesParsePage = table.Multipage ? toPage : tablesEndPage;
            for (int tableStartPage = tablesEndPage; tableStartPage <= tablesParsePage; tableStartPage += 1)
            {
                float tableStart = float.NaN;
                float tableEnd = float.NaN;
                // A fixed Y is only a starting value. A start anchor found on the page replaces
                // it.
                if (!float.IsNaN(table.Start.Y))
                {
                    tableStart = table.Start.Y;
                }

                if (start != null)
                {
                    AnchorResult startCell = FindPositionTable(tableStartPage, tableStartPage, start);
                    if (startCell != null)
                    {
                        RectangleF cell = startCell.Box;
                        // The region begins half a unit below the anchor's box, which keeps the
                        // anchor row out of the region.
                        tableStart = cell.Bottom + 0.5f;
                    }
                }

                // End.Y and an end anchor are handled like the start, with the anchor taking
                // precedence.
                if (table.End != null)
                {
                    if (!float.IsNaN(table.End.Y))
                    {
                        tableEnd = table.End.Y;
                    }

                    if (end != null)
                    {
                        AnchorResult endCell = FindPositionTable(tableStartPage, tableStartPage, end);
                        if (endCell != null)
                        {
                            RectangleF cell = endCell.Box;
                            // The region ends half a unit above the top of the end anchor.
                            tableEnd = cell.Top - 0.5f;
                        }
                    }
                }
                
                // A page with neither a Start.Y nor a found start anchor is skipped without a log
                // entry.
                if (!float.IsNaN(tableStart))
                {
                    RectangleF pageSize = _pdf.GetPageRectangle(tableStartPage);
                    if (float.IsNaN(tableEnd))
                    {
                        // Without an end position, the table reaches the bottom of the page.
                        tableEnd = pageSize.Bottom;
                    }

                    // Left and right default to the full page width when the template leaves them
                    // as NaN.
                    float tableLeft = 0f;
                    float tableRight = pageSize.Width;
                    if (!float.IsNaN(table.Left))
                    {
                        tableLeft = table.Left;
                    }

                    if (!float.IsNaN(table.Right))
                    {
                        tableRight = table.Right;
                    }

                    // Explicit column boundaries are used only when every template column has an X
                    // value. With X values 50, NaN and 300, two of three are set, so boundaries
                    // are dropped and a message is logged. With none set, the engine detects
                    // columns on its own without a message.
                    double[] columns = null;
                    if (table.Columns != null)
                    {
                        // per-table columns
                        columns = new double[table.Columns.Count];
                        int columnCount = 0;
                        for (int x = 0; x < columns.Length - 1; x++)
                        {
                            columns[x] = double.NaN;
                        }

                        for (int x = 0; x < table.Columns.Count; x++)
                        {
                            columns[x] = table.Columns[x].X;
                        }

                        Array.ForEach(columns, d =>
                        {
                            if (!double.IsNaN(d))
                            {
                                columnCount++;
                            }
                        });
                        if (columnCount == 0)
                        {
                            columns = null;
                        }

                        if (columnCount > 0 && columnCount < table.Columns.Count)
                        {
                            columns = null;
                            Log(StringDecoder.DecodeString("", 60271) + table.Name + StringDecoder.DecodeString("", 60335));
                        }
                    }

                    // The rectangle is built from the edges. Left 0, right 600, top 120.5 and
                    // bottom 700 give a region 600 wide and 579.5 high.
                    foreach (string[] row in ParseCsvTable(new RectangleF(tableLeft, tableStart, tableRight - tableLeft,
                        tableEnd - tableStart), columns, tableStartPage, table.RowMergingRule, ocrLevel, ocrLanguage))
                    {
                        var resultRow = new Dictionary<string, ResultEntry>();
                        for (int tableColumnIx = 0; tableColumnIx < row.Length; tableColumnIx++)
                        {
                            string columnCellText = row[tableColumnIx];
                            // Cells are named after their template column, or after the 1-based
                            // index when that column has no name or there is no template column
                            // for it. The page stored with each cell is the page it was read from.
                            if (table.Columns != null && tableColumnIx < table.Columns.Count)
                            {
                                TemplateTableColumnProperty property = table.Columns[tableColumnIx];
                                string name = property.Name ?? string.Format("{0}", tableColumnIx + 1);
                                resultRow.Add(name, 
                                    new ResultEntry(ConvertData(culture, property.Type, property.DateFormat,
                                            property.OutputDateFormat, columnCellText.Trim()), tableStartPage));
                            }
                            else
                            {
                                resultRow.Add(string.Format("{0}", tableColumnIx + 1),
                                    new ResultEntry(ConvertData(culture, null,
                                        null, null, columnCellText.Trim()), tableStartPage));
                            }
                        }

                        resultTable.Rows.Add(resultRow);
                    }

                    // The count includes rows from earlier pages, so the message appears only
                    // while nothing has been found on any page so far.
                    if (resultTable.Rows.Count == 0)
                    {
                        Log(string.Format("Could not parse {0} table rows on page {1}.", table.Name, tableStartPage + 1));
                    }
                }
            }

            // The list always holds exactly one table, which may have no rows.
            return new List<ResultTable> { resultTable };
        }

        /// <summary>
        /// Searches for a value in OCR text and returns retrieved
        /// formatted value.
        /// </summary>
        /// <param name="key">Type of value needed to retrieve i.e. culture or date</param>
        /// <param name="context">Text to search in.</param>
        /// <param name="culture">CultureInfo in current context</param>
        /// <returns></returns>
        internal object ExtractValue(string key, string context, CultureInfo culture)
        {
            // Dispatches on the lowercased key. One pair of names returns a culture-list entry or
            // an uppercase word; a fixed name returns the largest amount; "date" and "latest-date"
            // return a date as a 14-digit string. Any other key is logged and gives null.
            string name = key.ToLower();
            if (name == "culture" || name == StringDecoder.DecodeString("", 58609))
            {
                Assembly getResourceStreamAssembly = Assembly.GetExecutingAssembly();
                var valueSubstituteCultureName = "ByteScout.AiOCR.Resources.CultureList.txt";

                // The list is loaded once per instance. Lines are trimmed and blank lines dropped;
                // a missing resource throws a ParserException.
                if (_cultureNames == null)
                {
                    _cultureNames = new List<string>();
                    using (Stream stream =
                               getResourceStreamAssembly.GetManifestResourceStream(valueSubstituteCultureName))
                    {
                        if (stream == null)
                        {
                            throw new ParserException("Corrupt installation");
                        }

                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                line = line.Trim();
                                if (line.Length > 0)
                                {
                                    _cultureNames.Add(line);
                                }
                            }
                        }
                    }
                }

                // List entries are tried in file order, and the first entry found anywhere after
                // the start offset wins, regardless of its position in the text.
                foreach (var cultureName in _cultureNames)
                {
                    string expression = cultureName
                        .Replace(StringDecoder.DecodeString("", 60231), StringDecoder.DecodeString("", 61792))
                        .Replace(StringDecoder.DecodeString("", 62846), StringDecoder.DecodeString("", 63733))
                        .Replace(StringDecoder.DecodeString("", 61175), StringDecoder.DecodeString("", 61787))
                        .Replace(StringDecoder.DecodeString("", 60400), StringDecoder.DecodeString("", 61037))
                        .Replace(StringDecoder.DecodeString("", 59458), StringDecoder.DecodeString("", 61091))
                        .Replace(StringDecoder.DecodeString("", 59766), StringDecoder.DecodeString("", 60325))
                        .Replace(StringDecoder.DecodeString("", 63027), StringDecoder.DecodeString("", 61326))
                        .Replace(StringDecoder.DecodeString("", 58697), StringDecoder.DecodeString("", 59912))
                        .Replace(StringDecoder.DecodeString("", 62001), StringDecoder.DecodeString("", 60069))
                        .Replace(StringDecoder.DecodeString("", 59458), StringDecoder.DecodeString("", 61091))
                        .Replace(StringDecoder.DecodeString("", 59766), StringDecoder.DecodeString("", 60325));
                    // The entry has to stand alone: it must follow the start of the text or
                    // whitespace and be followed by whitespace or the end. Case is ignored.
                    var cultureRegex = new Regex(@"(^|\s|\n|\r|\f)(" + expression + @")(\s|\n|\r|\f|$)", RegexOptions.IgnoreCase);
                    Match found = cultureRegex.Match(context, startSearch != -1 ? startSearch : 0);
                    if (found.Success)
                    {
                        // Only the first successful lookup in a sub-document sets the offset.
                        // Later culture lookups in that sub-document start after it.
                        if (startSearch == -1)
                        {
                            startSearch = found.Index + found.Length;
                        }

                        return cultureName;
                    }
                }

                // Fallback when no listed entry matches: the first run of uppercase ASCII letters
                // or underscores that ends at a word boundary. For "Invoice total ABC" this gives
                // "ABC".
                Regex upperCaseWordRegex = new Regex("[A-Z_]+(?=\\b)");
                Match match = upperCaseWordRegex.Match(context, startSearch != -1 ? startSearch : 0);
                if (!match.Success)
                {
                    return null;
                }

                if (startSearch == -1)
                {
                    startSearch = match.Index + match.Length;
                }

                return match.Value;
            }

            // All matches of a fixed amount pattern, expanded with built-in macros only, are
            // parsed with the culture, and the largest wins. With en-US, "12.50" and "1,200.00"
            // give 1200.00. Null means nothing parsed.
            if (name == StringDecoder.DecodeString("", 62284))
            {
                var regex = new Regex(ExpandMacros(StringDecoder.DecodeString("", 61498), null, culture), RegexOptions.Singleline);
                MatchCollection matches = regex.Matches(context);
                decimal maximum = decimal.MinValue;
                foreach (Match match in matches)
                {
                    decimal amount;
                    if (match.Success && DecimalTryParseWithCurrencySign(match.Value, culture, out amount) && amount > maximum)
                    {
                        maximum = amount;
                    }
                }

                if (maximum != decimal.MinValue)
                {
                    return maximum;
                }

                return null;
            }

            // Keeps the greatest date among all matches of a fixed pattern. The format string
            // passed to ParseDateTime decides which candidate formats are tried.
            if (name == "date")
            {
                var regex = new Regex(ExpandMacros(StringDecoder.DecodeString("", 61850), null, culture), RegexOptions.Singleline);
                MatchCollection matches = regex.Matches(context);
                var dateTime = DateTime.MinValue;
                foreach (Match match in matches)
                {
                    DateTime foundDate;
                    if (match.Success && ParseDateTime(match.Value, "dd.MM.yyyy", culture, out foundDate) &&
                        foundDate > dateTime)
                    {
                        dateTime = foundDate;
                    }
                }

                if (dateTime != DateTime.MinValue)
                {
                    // The date is returned as year, month, day, hour, minute and second, each
                    // zero-padded, 14 digits in all.
                    return string.Format(CultureInfo.InvariantCulture, "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                        dateTime.Year, dateTime.Month, dateTime.Day,
                        dateTime.Hour, dateTime.Minute, dateTime.Second);
                }

                return null;
            }

            // Same matching as "date", but this branch keeps the smallest date found.
            if (name == "latest-date")
            {
                var regex = new Regex(ExpandMacros(StringDecoder.DecodeString("", 61850), null, culture), RegexOptions.Singleline);
                MatchCollection matches = regex.Matches(context);
                DateTime dateTime = DateTime.MaxValue;
                foreach (Match match in matches)
                {
                    DateTime foundDate;
                    if (match.Success && ParseDateTime(match.Value, "dd.MM.yyyy", culture, out foundDate) &&
                        foundDate < dateTime)
                    {
                        dateTime = foundDate;
                    }
                }

                if (dateTime != DateTime.MaxValue)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                        dateTime.Year, dateTime.Month, dateTime.Day,
                        dateTime.Hour, dateTime.Minute, dateTime.Second);
                }

                return null;
            }

            // An unknown key logs a message and gives null, so the calling field fails.
            Log("No logic to search: " + key + ".");
            return null;
        }
        
        /// <summary>
        /// Converts extracted text by data type. "numeric" gives a decimal and "integer" an int;
        /// "date" gives a date string using DateFormat, OutputDateFormat or the automatic formats.
        /// A culture name in brackets after the type, such as "numeric[de-DE]", overrides the parse
        /// culture. Text that does not parse is returned unchanged.
        /// </summary>
        private object ConvertData(CultureInfo culture, string dataType, string dateTimeFormat, string outputDateFormat,
            string @string)
        {
            // While the license is not activated, about one non-empty value in five is replaced by
            // demo text before any conversion.
            if (@string.Length > 0 && !_registry.IsActivated)
            {
                if (RandomSource.GetRandom().Next(100) < 20)
                {
                    string demo = "DEMO OUTPUT ";
                    // Values at least as long as the marker keep their tail: "Invoice total 42"
                    // becomes "DEMO OUTPUT l 42". Shorter values become the marker alone.
                    @string = @string.Length >= demo.Length ? demo + @string.Substring(demo.Length) : demo;
                    return @string;
                }
            }
            // With no data type, the text is returned as it is.
            if (string.IsNullOrEmpty(dataType))
            {
                return @string;
            }
            if (dataType.StartsWith("numeric", StringComparison.OrdinalIgnoreCase))
            {
                // With "numeric[de-DE]", the input "1.234,56" parses to 1234.56; without a
                // bracket, the template culture is used.
                CultureInfo numericCulture = GetCultureInfoFromString(dataType);
                decimal l;
                if (DecimalTryParseWithCurrencySign(@string, numericCulture ?? culture, out l))
                {
                    return l;
                }
            } else if (dataType.StartsWith("integer", StringComparison.OrdinalIgnoreCase))
            {
                CultureInfo integerCulture = GetCultureInfoFromString(dataType);
                int intValue;
                if (IntTryParseWithCurrencySign(@string, integerCulture ?? culture, out intValue))
                {
                    return intValue;
                }
            } else if (dataType.StartsWith("date", StringComparison.OrdinalIgnoreCase))
            {
                // An explicit DateFormat that starts with a fixed mode prefix goes through
                // ParseDateTime; any other DateFormat must match the text exactly.
                if (!string.IsNullOrEmpty(dateTimeFormat))
                {
                    DateTime t;
                    bool parsed = dateTimeFormat.StartsWith(StringDecoder.DecodeString("", 59383), StringComparison.OrdinalIgnoreCase)
                        ? ParseDateTime(@string, dateTimeFormat, culture, out t)
                        : DateTime.TryParseExact(@string, dateTimeFormat, culture, DateTimeStyles.None, out t);
                    if (parsed)
                    {
                        if (outputDateFormat != null)
                        {
                            // OutputDateFormat is applied with the current thread culture, so
                            // month names in the output follow the machine's settings.
                            return t.ToString(outputDateFormat);
                        }

                        // Without an output format, dates are written as the 14-digit
                        // year-to-second string.
                        return String.Format(CultureInfo.InvariantCulture,
                            "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                            t.Year, t.Month, t.Day,
                            t.Hour, t.Minute, t.Second);
                    }
                }
                else
                {
                    // Without DateFormat, the automatic format list is used, with any bracket
                    // culture taking the place of the template culture.
                    CultureInfo dateCulture = GetCultureInfoFromString(dataType);
                    DateTime dateTime;
                    if (ParseDateTime(@string, StringDecoder.DecodeString("", 59383), dateCulture ?? culture, out dateTime))
                    {
                        return String.Format(CultureInfo.InvariantCulture,
                            "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", dateTime.Year,
                            dateTime.Month, dateTime.Day,
                            dateTime.Hour, dateTime.Minute, dateTime.Second);
                    }
                }
            }
            // Text that failed to parse is returned unchanged, so a numeric field can hold a
            // string in the output.
            return @string;
        }
        
        private bool ParseDateTime(string value, string format, CultureInfo culture, out DateTime output)
        {
            // Three groups of exact date formats. The requested mode picks a single group or an
            // ordered combination of all three.
            string[] primaryFormats =
            {
                StringDecoder.DecodeString("", 60022), StringDecoder.DecodeString("", 58980),
                StringDecoder.DecodeString("", 62022), StringDecoder.DecodeString("", 60758),
                StringDecoder.DecodeString("", 59823), StringDecoder.DecodeString("", 63088),
                StringDecoder.DecodeString("", 59750), StringDecoder.DecodeString("", 58600),
                StringDecoder.DecodeString("", 62088), StringDecoder.DecodeString("", 59756),
                StringDecoder.DecodeString("", 60517), StringDecoder.DecodeString("", 59907),
                StringDecoder.DecodeString("", 57894), StringDecoder.DecodeString("", 61192)
            };
            string[] secondaryFormats =
            {
                StringDecoder.DecodeString("", 59673), StringDecoder.DecodeString("", 59758),
                StringDecoder.DecodeString("", 62962), StringDecoder.DecodeString("", 60368),
                StringDecoder.DecodeString("", 58342), StringDecoder.DecodeString("", 60554),
                StringDecoder.DecodeString("", 60116), StringDecoder.DecodeString("", 62007),
                StringDecoder.DecodeString("", 59036), StringDecoder.DecodeString("", 57765),
                StringDecoder.DecodeString("", 58060), StringDecoder.DecodeString("", 59934),
                StringDecoder.DecodeString("", 63428), StringDecoder.DecodeString("", 57570),
                StringDecoder.DecodeString("", 62042), StringDecoder.DecodeString("", 61094),
                StringDecoder.DecodeString("", 57433), StringDecoder.DecodeString("", 61935),
                StringDecoder.DecodeString("", 59646), StringDecoder.DecodeString("", 57782)
            };
            string[] tertiaryFormats =
            {
                StringDecoder.DecodeString("", 63086), StringDecoder.DecodeString("", 59035),
                StringDecoder.DecodeString("", 61735), StringDecoder.DecodeString("", 61206),
                StringDecoder.DecodeString("", 58196), StringDecoder.DecodeString("", 60772),
                StringDecoder.DecodeString("", 61990), StringDecoder.DecodeString("", 62824),
                StringDecoder.DecodeString("", 57429), StringDecoder.DecodeString("", 60080),
                StringDecoder.DecodeString("", 62799)
            };

            // An unrecognized mode leaves the list empty, so parsing always fails.
            string[] supported = new string[0];
            string mode = format.ToLowerInvariant();
            // Combined mode: the invariant culture tries the groups in their declared order. Other
            // cultures order them by the start of their short date pattern, so ambiguous dates
            // follow the culture's day and month order.
            if (mode == StringDecoder.DecodeString("", 59286))
            {
                var ordered = new List<string>();
                if (Equals(culture, CultureInfo.InvariantCulture))
                {
                    ordered.AddRange(primaryFormats);
                    ordered.AddRange(secondaryFormats);
                    ordered.AddRange(tertiaryFormats);
                }
                else
                {
                    // A culture whose short date pattern starts with none of the three prefixes
                    // gets an empty list, and nothing parses.
                    string pattern = culture.DateTimeFormat.ShortDatePattern;
                    if (pattern.StartsWith(StringDecoder.DecodeString("", 57804)))
                    {
                        ordered.AddRange(secondaryFormats);
                        ordered.AddRange(tertiaryFormats);
                        ordered.AddRange(primaryFormats);
                    }
                    else if (pattern.StartsWith(StringDecoder.DecodeString("", 58988)))
                    {
                        ordered.AddRange(primaryFormats);
                        ordered.AddRange(tertiaryFormats);
                        ordered.AddRange(secondaryFormats);
                    }
                    else if (pattern.StartsWith(StringDecoder.DecodeString("", 60771)))
                    {
                        ordered.AddRange(tertiaryFormats);
                        ordered.AddRange(primaryFormats);
                        ordered.AddRange(secondaryFormats);
                    }
                }

                supported = ordered.ToArray();
            }
            else if (mode == StringDecoder.DecodeString("", 59849))
            {
                supported = primaryFormats;
            }
            else if (mode == StringDecoder.DecodeString("", 61556))
            {
                supported = secondaryFormats;
            }
            else if (mode == StringDecoder.DecodeString("", 57940))
            {
                supported = tertiaryFormats;
            }

            // The first format that parses exactly wins, so the order of the list resolves
            // ambiguous input.
            foreach (string candidate in supported)
            {
                DateTime result;
                if (DateTime.TryParseExact(value, candidate, culture, DateTimeStyles.None, out result))
                {
                    output = result;
                    return true;
                }
            }

            // On failure, the output is DateTime.MinValue.
            output = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// First tries a parse that allows signs, currency symbols, separators and parentheses. If
        /// that fails, it keeps only digits, dots and commas and tries again. "USD 1,200" in en-US
        /// gives 1200; "-5 kg" gives 5, because the sign is dropped. A second failure gives 0 and
        /// false.
        /// </summary>
        private bool IntTryParseWithCurrencySign(string value, CultureInfo culture, out int result)
        {
            int parsed;
            bool success = int.TryParse(value, NumberStyles.Any, culture, out parsed);
            if (!success)
            {
                var digits = new StringBuilder();
                foreach (char c in value)
                {
                    if (char.IsDigit(c) || c == '.' || c == ',')
                    {
                        digits.Append(c);
                    }
                }

                string cleaned = digits.ToString();
                // The retry happens only if the cleanup removed something, which avoids repeating
                // an identical parse.
                if (cleaned != value)
                {
                    success = int.TryParse(cleaned, NumberStyles.Any, culture, out parsed);
                }
            }

            result = success ? parsed : 0;
            return success;
        }

        /// <summary>
        /// Same two-step parse as the integer version. "Total: 1.234,56 EUR" with de-DE fails
        /// first, then "1.234,56" gives 1234.56.
        /// </summary>
        private bool DecimalTryParseWithCurrencySign(string value, CultureInfo culture, out decimal result)
        {
            decimal parsed;
            bool success = decimal.TryParse(value, NumberStyles.Any, culture, out parsed);
            if (!success)
            {
                var digits = new StringBuilder();
                foreach (char c in value)
                {
                    if (char.IsDigit(c) || c == '.' || c == ',')
                    {
                        digits.Append(c);
                    }
                }

                string cleaned = digits.ToString();
                if (cleaned != value)
                {
                    success = decimal.TryParse(cleaned, NumberStyles.Any, culture, out parsed);
                }
            }

            // Failure gives zero and false; ExtractValue ignores such matches when picking the
            // maximum.
            result = success ? parsed : decimal.Zero;
            return success;
        }

        /// <summary>
        /// Takes the text inside the first pair of square brackets. "date[fr-FR]" gives fr-FR,
        /// while an unknown name or a type without brackets gives null, so callers fall back to the
        /// template culture. Only the first bracket is ever tried.
        /// </summary>
        private CultureInfo GetCultureInfoFromString(string @string)
        {
            Match result = Regex.Match(@string, "\\[([\\w\\-_]+)\\]");
            while (true)
            {
                if (!result.Success)
                {
                    break;
                }

                var v = result.Groups[1].Value;
                try
                {
                    return CultureInfo.GetCultureInfo(v);
                }
                catch
                {
                    // ignored
                }

                break;
            }

            return null;
        }

        /// <summary>
        /// Runs the worker on a new thread and waits up to the given time. On timeout, it aborts
        /// the thread and waits about 20 more milliseconds, then returns whatever result was
        /// assigned, usually the default value. An exception from the worker is rethrown on the
        /// calling thread.
        /// </summary>
        internal static T0 RunWithTimeout<T0>(Func<T0> worker, TimeSpan time)
        {
            T0 result = default(T0);
            Exception e = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = worker();
                }
                catch (Exception ex)
                {
                    e = ex;
                }
            });

            thread.Start();
            if (!thread.Join(time))
            {
                thread.Abort();
                int attempts = 0;
                // At most 20 one-millisecond joins after the abort.
                while (!thread.Join(1) && attempts < 20)
                {
                    attempts++;
                }
            }

            // An exception captured from the worker takes precedence over any result.
            if (e != null)
            {
                throw e;
            }

            return result;
        }

        internal static string QuoteCsvField(string value, string quote, string separator)
        {
            // A value is quoted if it contains the quote, the separator or one more fixed
            // substring.
            bool needsQuotes = value.IndexOf(quote, StringComparison.Ordinal) != -1 ||
                               value.IndexOf(separator, StringComparison.Ordinal) != -1 ||
                               value.IndexOf(StringDecoder.DecodeString("", 61321), StringComparison.Ordinal) != -1;
            if (needsQuotes)
            {
                // Embedded quotes are doubled inside the quotes: with quote Q and separator ",",
                // the value x,yQz becomes Qx,yQQzQ. An empty quote string leaves the value as it
                // is.
                return quote + (quote.Length > 0 ? value.Replace(quote, quote + quote) : value) + quote;
            }

            return value;
        }

        /// <summary>
        /// Returns the ordinal-th match within the range from start to end, counting left to right.
        /// Each search starts right after the previous match, so matches do not overlap. Fewer
        /// matches than the ordinal, or an ordinal below 1, give null; for example, ordinal 3 with
        /// two matches gives null.
        /// </summary>
        internal static Match FindNthMatch(int ordinal, Regex regex, string text, int start, int end)
        {
            int count = 0;
            while (true)
            {
                count++;
                Match match = regex.Match(text, start, end - start);
                if (!match.Success)
                {
                    return null;
                }

                if (count == ordinal)
                {
                    return match;
                }

                // The next search starts at the end of this match, and the end limit stays fixed.
                start = match.Index + match.Length;
            }
        }
    }
}
