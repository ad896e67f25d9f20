using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Represents Sensitive Data Detector.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SensitiveDataDetector : IBaseExtractor, IDisposable, IBaseOCRExtractor, ISensitiveDataDetector
    {
        TextExtractor m_TextExtractor = null;
        private SensitiveDataConfig m_Config;

        // see method IBaseOCRExtractor.OCRDetectLines
        private bool m_OCRDetectLines = false;

        ComHelpers IBaseExtractor.ComHelpers
        {
            get { return null; }
        }

        event BaseExtractor.ProgressEventHandler IBaseExtractor.ProgressChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Gets or sets the registration name. The registration name can be obtained at 'My Account' page.
        /// </summary>
        public string RegistrationName
        {
            get
            {
                return m_TextExtractor.RegistrationName;
            }
            set
            {
                m_TextExtractor.RegistrationName = value ?? "";
            }
        }

        /// <summary>
        /// Gets or sets the registration key. The registration key can be obtained at 'My Account' page.
        /// </summary>
        public string RegistrationKey
        {
            get
            {
                return m_TextExtractor.RegistrationKey;
            }
            set
            {
                m_TextExtractor.RegistrationKey = value ?? "";
            }
        }
        
        /// <summary>
        /// Occurs when the component needs to find out the password to decrypt the PDF document.
        /// </summary>
        public event EventHandler PasswordRequired
        {
            add
            {
                m_TextExtractor.PasswordRequired += value;
            }
            remove
            {
                m_TextExtractor.PasswordRequired -= value;
            }

        }

        public event BaseExtractor.ParsingErrorEventHandler ParsingError
        {
            add
            {
                m_TextExtractor.ParsingError += value;
            }
            remove
            {
                m_TextExtractor.ParsingError -= value;
            }

        }

        /// <summary>
        /// Gets or sets the password to use to decrypt the PDF document.
        /// </summary>
        public string Password
        {
            get
            {
                return m_TextExtractor.Password;
            }
            set
            {
                m_TextExtractor.Password = value;
            }
        }

        /// <summary>
        /// Gets the version of the component.
        /// </summary>
        public string Version
        {
            get
            {
                return m_TextExtractor.Version;
            }
        }

        /// <summary>
        /// Gets license info object that represents information about application license
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            get
            {
                return ((BaseExtractor)m_TextExtractor).licenseManager.GetLicenseInfo();
            }
        }

        /// <summary>
        /// Turns on or off caching of intermediate text extraction data.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This flag defines if the intermediate text extraction data such as individual characters, 
        /// words and text blocks is cached (saved in memory for later reuse). Caching can greatly improve text 
        /// extraction performance provided a document will be processed more than once and enough 
        /// memory is available. For example, caching will have a positive effect if a program 
        /// extracts text from a document, then searches for text in the document and then highlights
        /// found text.
        /// </para>
        /// </remarks>
        PageDataCaching IBaseExtractor.PageDataCaching
        {
            get
            {
                return m_TextExtractor.PageDataCaching;
            }
            set
            {
                m_TextExtractor.PageDataCaching = value;
            }
        }

        /// <summary>
        /// Gets the PDF content type.
        /// </summary>
        PDFContentType IBaseExtractor.ContentType
        {
            get
            {
                return m_TextExtractor.ContentType;
            }
        }

        /// <summary>
        /// Determines whether to check document permission for text extraction or not.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property defines whether to check a document's permission for text extraction or not.
        /// </para>
        /// </remarks>
        public bool CheckPermissions
        {
            get
            {
                return m_TextExtractor.CheckPermissions;
            }
            set
            {
                m_TextExtractor.CheckPermissions = value;
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether a document is loaded.
        /// </summary>
        public bool IsDocumentLoaded
        {
            get
            {
                return m_TextExtractor.IsDocumentLoaded;
            }
        }

        /// <summary>
        /// Gets or sets OCR mode
        /// </summary>
        public OCRMode OCRMode
        {
            get
            {
                return m_TextExtractor.OCRMode;
            }
            set
            {
                m_TextExtractor.OCRMode = value;
            }
        }

        /// <summary>
        /// Gets or sets OCR cache mode
        /// </summary>
        OCRCacheMode IBaseOCRExtractor.OCRCacheMode
        {
            get
            {
                return m_TextExtractor.OCRCacheMode;
            }
            set
            {
                m_TextExtractor.OCRCacheMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the language data folder
        /// </summary>
        public string OCRLanguageDataFolder
        {
            get
            {
                return m_TextExtractor.OCRLanguageDataFolder;
            }
            set
            {
                m_TextExtractor.OCRLanguageDataFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets the comma-separated list of OCR languages
        /// </summary>
        public string OCRLanguage
        {
            get
            {
                return m_TextExtractor.OCRLanguage;
            }
            set
            {
                m_TextExtractor.OCRLanguage = value;
            }
        }


        /// <summary>
        /// Gets or sets OCR resolution in pixels per inch (PPI)
        /// </summary>
        public float OCRResolution
        {
            get
            {
                return m_TextExtractor.OCRResolution;
            }
            set
            {
                m_TextExtractor.OCRResolution = value;
            }
        }

        /// <summary>
        /// Gets or sets minimum size of existing text in characters that must be present in document, used in OCR Auto Mode
        /// </summary>
        public int OCRAutoModeMinExistingTextLength
        {
            get
            {
                return m_TextExtractor.OCRAutoModeMinExistingTextLength;
            }
            set
            {
                m_TextExtractor.OCRAutoModeMinExistingTextLength = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to automatically detect page rotation
        /// </summary>
        public bool OCRDetectPageRotation
        {
            get
            {
                return m_TextExtractor.OCRDetectPageRotation;
            }
            set
            {
                m_TextExtractor.OCRDetectPageRotation = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to maximize CPU utilization in multi-core CPU environment
        /// </summary>
        public bool OCRMaximizeCPUUtilization
        {
            get
            {
                return m_TextExtractor.OCRMaximizeCPUUtilization;
            }
            set
            {
                m_TextExtractor.OCRMaximizeCPUUtilization = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to detect existing lines and separator when performing OCR
        /// </summary>
        bool IBaseOCRExtractor.OCRDetectLines
        {
            get
            {
                return m_OCRDetectLines;
            }
            set
            {
                m_OCRDetectLines = value;
            }
        }

        /// <summary>
        /// Gets overall OCR confidence in percents of all recognized text.
        /// </summary>
        float IBaseOCRExtractor.OCROverallConfidence
        {
            get
            {
                return m_OverallConfidence;
            }
        }

        private readonly float m_OverallConfidence;

        /// <summary>
        /// Gets number of recognized OCR pages
        /// </summary>
        int IBaseOCRExtractor.OCRPageCount
        {
            get
            {
                return m_OcrPageCount;
            }
        }

        private readonly int m_OcrPageCount = 0;

        /// <summary>
        /// Gets preprocessing filters collection
        /// </summary>
        public ImagePreprocessingFiltersCollection OCRImagePreprocessingFilters
        {
            get
            {
                return m_TextExtractor.OCRImagePreprocessingFilters;
            }
        }

        /// <summary>
        /// Gets or sets OCR correction list
        /// </summary>
        public OCRCorrectionList OCRCorrections
        {
            get
            {
                return m_TextExtractor.OCRCorrections;
            }
            set
            {
                m_TextExtractor.OCRCorrections = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the OCR is recommended for the specified page.
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page.</param>
        /// <returns>
        ///   <c>true</c> if the OCR is recommended for the specified page; otherwise, <c>false</c>.
        /// </returns>
        public bool IsOCRRecommendedForPage(int pageIndex)
        {
            return m_TextExtractor.IsOCRRecommendedForPage(pageIndex);
        }

        /// <summary>
        /// Gets or sets one or more Unicode-compliant UTF-16 characters comprising OCR White List. All other characters not in the list will not be recognized.
        /// </summary>
        public string OCRWhiteList
        {
            get
            {
                return m_TextExtractor.OCRWhiteList;
            }
            set
            {
                m_TextExtractor.OCRWhiteList = value;
            }
        }

        /// <summary>
        /// Gets or sets OCR Black List
        /// </summary>
        public string OCRBlackList
        {
            get
            {
                return m_TextExtractor.OCRBlackList;
            }
            set
            {
                m_TextExtractor.OCRBlackList = value;
            }
        }

        /// <summary>
        /// Disables automatic OCR text blocks segmentation. This can greatly improve OCR text extraction spreed.
        /// Useful in cases if OCR has to be performed on full page text or on large portion of page text.
        /// </summary>
        public bool OCRDisableAutoSegmentation
        {
            get
            {
                return m_TextExtractor.OCRDisableAutoSegmentation;
            }
            set
            {
                m_TextExtractor.OCRDisableAutoSegmentation = value;
            }
        }

        /// <summary>
        /// Represents the constructor of Bytescout.PDFExtractor.SensitiveDataDetector class.
        /// </summary>
        public SensitiveDataDetector()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Bytescout.PDFExtractor.SensitiveDataDetector" /> class.
        /// </summary>
        /// <param name="registrationName">The name of the registration specified.</param>
        /// <param name="registrationKey">The registration key specified.</param>
        public SensitiveDataDetector(string registrationName, string registrationKey)
        {
            Init(registrationName, registrationKey);
        }

        private void Init(string registrationName = null, string registrationKey = null)
        {
            m_TextExtractor = new TextExtractor { RegistrationName = registrationName ?? "", RegistrationKey = registrationKey ?? "" }; 
			m_TextExtractor.PageDataCaching = PageDataCaching.None;
            m_TextExtractor.RegexSearch = true;
            m_TextExtractor.CheckPermissions = false;
            m_TextExtractor.init_after_construction = true;

            OCRMode = Bytescout.PDFExtractor.OCRMode.Auto;

            LoadDataPolices();
        }

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        public void Dispose()
        {
            m_TextExtractor.Dispose();
        }

        /// <summary>
        /// Resets all the component's settings to the default. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method resets all the component's settings to the default (registration name and key are not cleared).
        /// If any document is loaded, it unloads it.
        /// </para>
        /// </remarks>
        public void Reset()
        {
            m_TextExtractor.Reset();
        }

        /// <summary>
        /// Loads from the specified PDF file.
        /// </summary>
        /// <param name="fileName">The name of PDF document to load.</param>
        /// <exception cref="T:Bytescout.PDFExtractor.PDFExtractorException">if failed to Load from the specified PDF document.</exception>
        public void LoadDocumentFromFile(string fileName)
        {
            m_TextExtractor.LoadDocumentFromFile(fileName);
        }

        /// <summary>
        /// Loads from the specified PDF document stream.
        /// </summary>
        /// <param name="documentFileStream">PDF document stream to load.</param>
        /// <exception cref="T:System.ArgumentNullException">documentStream is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="T:Bytescout.PDFExtractor.PDFExtractorException"></exception>
        public void LoadDocumentFromStream(Stream documentFileStream)
        {
            m_TextExtractor.LoadDocumentFromStream(documentFileStream);
        }

        public void LoadDocumentFromVariant(System.Object variant)
        {
            m_TextExtractor.LoadDocumentFromVariant(variant);
        }

        /// <summary>
        /// Gets the actual page count.
        /// </summary>
        /// <returns>
        /// the actual page count.
        /// </returns>
        public int GetPageCount()
        {
            return m_TextExtractor.GetPageCount();
        }

        int IBaseExtractor.GetPageRotationAngle(int pageIndex)
        {
            return m_TextExtractor.GetPageRotationAngle(pageIndex);
        }

        RectangleF IBaseExtractor.GetPageRectangle(int pageIndex)
        {
            return m_TextExtractor.GetPageRectangle(pageIndex);
        }

        RectangleF IBaseExtractor.GetPageRectangle(int pageIndex, bool ignoreCropBox)
        {
            return m_TextExtractor.GetPageRectangle(pageIndex, ignoreCropBox);
        }

        float IBaseExtractor.GetPageRect_Left(int pageIndex)
        {
            return m_TextExtractor.GetPageRect_Left(pageIndex);
        }

        float IBaseExtractor.GetPageRect_Top(int pageIndex)
        {
            return m_TextExtractor.GetPageRect_Top(pageIndex);
        }

        float IBaseExtractor.GetPageRect_Width(int pageIndex)
        {
            return m_TextExtractor.GetPageRect_Width(pageIndex);
        }

        float IBaseExtractor.GetPageRect_Height(int pageIndex)
        {
            return m_TextExtractor.GetPageRect_Height(pageIndex);
        }

        /// <summary>
        /// Determines whether a document is encrypted.
        /// </summary>
        /// <returns>
        /// True if a document is encrypted, false otherwise.
        /// </returns>
        /// <exception cref="T:Bytescout.PDFExtractor.PDFExtractorException"></exception>
        public bool IsEncrypted()
        {
            return m_TextExtractor.IsEncrypted();
        }

        #region SensitiveDataDetector implementation

        private void LoadDataPolices()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                foreach (var resName in assembly.GetManifestResourceNames())
                {
                    if (resName.EndsWith("SensitiveDataPolicies.json"))
                    {
                        using (var stream = assembly.GetManifestResourceStream(resName))
                        using (var textReader = new StreamReader(stream))
                        {
                            var json = textReader.ReadToEnd();
                            m_Config = JsonSerializer.Deserialize<SensitiveDataConfig>(json, new JsonOptions { ContractResolver = new ContractResolver() });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new PDFExtractorProfileException("Could not find internal configuration file", ex);
            }
        }

        /// <summary>
        /// Gets all sensitive data policies to check
        /// </summary>
        /// <returns></returns>
        public SensitiveDataPolicy[] GetSensitiveDataPolicies()
        {
            List<SensitiveDataPolicy> policies = new List<SensitiveDataPolicy>();
            foreach (SensitiveDataPolicyInternal policy in m_Config.Policies)
            {
                policies.Add(new SensitiveDataPolicy()
                {
                    Id = policy.Id,
                    Description = policy.Description,
                    Locale = policy.Locale
                });
            }

            return policies.ToArray();
        }

        /// <summary>
        /// Gets all sensitive data policies to check as string array.
        /// </summary>
        /// <returns></returns>
        public string[] GetSensitiveDataPoliciesStr()
        {
            var policies = new List<string>();
            foreach (var policy in m_Config.Policies)
            {
                var s = policy.Id + " - " + policy.Description;
                if (!string.IsNullOrEmpty(policy.Locale))
                {
                    s += " - " + policy.Locale;
                }
                policies.Add(s);
            }

            return policies.ToArray();
        }

        /// <summary>
        /// Performs a detection of sensitive data within a specified range of pages
            /// specified string for a specified sensitive data policies and within optional locales.
            /// <param name="startPage">The index of the document's first page to start detection from (inclusive).</param>
            /// <param name="endPage">The index of the document's last page to stop detection at (inclusive).
            /// If the endPage parameter is -1 (default value), a text extraction process stops at the document's last page.</param>
            /// <param name="policies">The comma-separated list of policies to look for. If null or empty string, all policies should be applied.</param>
            /// <param name="locales">The comma-separated list of locales within the policies to restrict to. If null or empty string, all locales should be applied.</param>
        /// </summary>
        public SensitiveDataDetectionResults PerformDetection(int startPage = 0, int endPage = -1, string policies = null, string locales = null)
        {
            if (!IsDocumentLoaded)
            {
                throw new PDFExtractorException("Document not loaded");
            }

            var pageCount = m_TextExtractor.GetPageCount();

            if (startPage < 0)
            {
                startPage = 0;
            }

            if (endPage < 0 || endPage > pageCount - 1)
            {
                endPage = pageCount - 1;
            }

            if (startPage > endPage)
            {
                throw new PDFExtractorException("start page cannot be greater end page");
            }

			List<DetectedSensitiveItem> detectedItems = new List<DetectedSensitiveItem>();
            List<double> percentOfSensitiveDataByPage = new List<double>();

            SensitiveDataDetectionResults results = new SensitiveDataDetectionResults
            {
                FileName = m_TextExtractor.Document.filename,
                NumberOfPagesInDocument = pageCount,
                NumberOfProcessedPages = (endPage - startPage) + 1
            };

            string[] policiesArr = null;
            if (!string.IsNullOrEmpty(policies))
            {
                policiesArr = policies.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);    
            }

            string[] localesArr = null;
            if (!string.IsNullOrEmpty(locales))
            {
                localesArr = locales.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }

            for (int pageIndex = startPage; pageIndex <= endPage; pageIndex++)
            {
                int pageDataItemsCount = Regex.Matches(m_TextExtractor.GetTextFromPage(pageIndex), @"\w+").Count;
			    int pageDetectedDataItemsCount = 0;

				System.Random rnd = ByteArrayConverter.Instance.GetRandom();

                foreach (SensitiveDataPolicyInternal policy in m_Config.Policies)
                {
                    if (policiesArr != null && Array.FindIndex(policiesArr, str => str == policy.Id) == -1)
                    {
                        continue;
                    }

                    if (localesArr != null && Array.FindIndex(localesArr, str => string.Equals(str, policy.Locale, StringComparison.InvariantCultureIgnoreCase)) == -1)
                    {
                        continue;
                    }

                    foreach (SensitiveDataPattern pattern in policy.Patterns)
                    {
                        int keywordCount = 0;
                        if (pattern.Keywords != null && pattern.Keywords.Length != 0)
                        {
                            foreach (string keyword in pattern.Keywords)
                            {
                                if(m_TextExtractor.Find(pageIndex, keyword, false))
                                {
                                    keywordCount++;
                                }
                            }
                        }

                        foreach (ISearchResult result in m_TextExtractor.FindAll(pageIndex, pattern.Expression, false))
                    {
                        bool inExclusions = false;
                        if (pattern.Exclusions != null)
                        {
                            foreach (string exclusion in pattern.Exclusions)
                            {
                                if (string.Compare(exclusion, result.Text, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    inExclusions = true;
                                    break;
                                }
                            }
                        }

                        if (!inExclusions)
                        {
                            int itemConfidence = pattern.Confidence;
                            if (pattern.Keywords != null && pattern.Keywords.Length != 0
                                && keywordCount == 0)
                            {
                                itemConfidence = 50;
                            }

                            DetectedSensitiveItem detectedItem = new DetectedSensitiveItem
                            {
                                Type = policy.Id,
                                Description = policy.Description,
                                Locale = policy.Locale,
                                Confidence = itemConfidence,
                                PageIndex = pageIndex,
                                Rectangle = result.Bounds,
                                Text = result.Text
                            };

                            // hide detected text for Trial version so its real value 
                            // cannot be used after application restart
                            if (detectedItem.Text.Length > 0
                                && !((BaseExtractor)this.m_TextExtractor).licenseManager.IsRegistered
                                && rnd.Next(100) < 30)
                            {
                                const string dot = "...";
                                detectedItem.Text = (detectedItem.Text.Length >= dot.Length)
                                    ? dot + detectedItem.Text.Substring(dot.Length)
                                    : dot;
                            }

                            pageDetectedDataItemsCount += 1;
                            detectedItems.Add(detectedItem);
                        }
                    }
                }
                }

                percentOfSensitiveDataByPage.Add(pageDataItemsCount > 0 ? Math.Round((double)pageDetectedDataItemsCount/pageDataItemsCount*100, 2) : 0);
            }

            ((BaseExtractor)this.m_TextExtractor).licenseManager.SetRemainingPagesCounter((endPage - startPage) + 1);
            ((BaseExtractor)this.m_TextExtractor).licenseManager.SetRemainingMillisecondsCounter(0);

            results.DetectedItems = detectedItems.ToArray();
            results.PercentOfSensitiveDataByPage = percentOfSensitiveDataByPage.ToArray();

            double sum = 0.0;
            Array.ForEach(results.PercentOfSensitiveDataByPage, value => sum += value);

            results.PercentOfSensitiveDataInDocument = sum / results.NumberOfProcessedPages;

            return results;
        }

        /// <summary>
        /// Generates a report for a specified detection results
        /// </summary>
        /// <param name="results">The detection results to report from.</param>
        /// <param name="format">The report format.</param>
        public string GenerateReport(SensitiveDataDetectionResults results, SensitiveDataReportFormat format)
        {
            if(format == SensitiveDataReportFormat.JSON)
            {
                return JsonSerializer.Serialize(results, Formatting.Indented, new JsonOptions { ContractResolver = new ContractResolver() });
            }
            else if (format == SensitiveDataReportFormat.TXT)
            {
                var builder = new StringBuilder();
                builder.AppendLine("File Name: " + results.FileName);
                builder.AppendLine(string.Format("Number of pages processed: {0}", results.NumberOfProcessedPages));
                builder.AppendLine(string.Format("Percent of sensitive data in document: {0}", results.PercentOfSensitiveDataInDocument));
                if (results.DetectedItems.Length != 0)
                {
                    builder.AppendLine(string.Format("Detected {0} sensitive data items:", results.DetectedItems.Length));
                }
                else
                {
                    builder.AppendLine(string.Format("Detected {0} sensitive data items", results.DetectedItems.Length));
                }

                foreach (var item in results.DetectedItems)
                {
                    builder.AppendLine();
                    builder.AppendLine(string.Format("Page {0}: Rectangle: {1}", item.PageIndex + 1, FormatRectangle(item.Rectangle)));
                    builder.AppendLine(string.Format("Confidence: {0}, Locale: {1}", item.Confidence,
                        !string.IsNullOrEmpty(item.Locale) ? item.Locale : "Not Set"));
                    builder.AppendLine("Policy: " + item.Description + " found in text:");
                    builder.AppendLine("\"" + item.Text + "\"");
                }

                return builder.ToString();
            }

            throw new ArgumentOutOfRangeException("format", format, null);
        }

        internal static string FormatRectangle(RectangleF rect)
        {
            return string.Format(CultureInfo.InvariantCulture, "X: {0}, Y: {1}, Width {2}, Height {3}", rect.X, rect.Y, rect.Width, rect.Height);
        }

        #endregion
    }

    class SensitiveDataConfig
    {
        public SensitiveDataPolicyInternal[] Policies { get; set; }    
    }

    class SensitiveDataPolicyInternal
    {
        public string Id { get; set; }
        public string Description { get; set; }
        [IgnoreConditionAttribute(Condition = IgnoreCondition.WhenNull)]
        public string Locale { get; set; }
        public SensitiveDataPattern[] Patterns { get; set; }
    }

    class SensitiveDataPattern
    {
        [IgnoreConditionAttribute(Condition = IgnoreCondition.WhenNull)]
        public string[] Keywords { get; set; }
        public string Expression { get; set; }
        public string[] Exclusions { get; set; }
        public int Confidence { get; set; }
    }
}
