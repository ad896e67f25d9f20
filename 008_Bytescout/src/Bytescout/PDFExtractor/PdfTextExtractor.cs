using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Bytescout.PDFExtractor
{
    internal class PdfTextExtractor: IBaseExtractor, IDisposable, IBaseOCRExtractor
    {
        private TextExtractor textExtractor;
        private Dictionary<string, List<PatternMatcher>> correctionRules;
        private bool ocrDetectLines;
        private readonly float ocrOverallConfidence;
        private readonly int ocrPageCount;

        ComHelpers IBaseExtractor.ComHelpers => null;

        event BaseExtractor.ProgressEventHandler IBaseExtractor.ProgressChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public string RegistrationName
        {
            get => this.textExtractor.RegistrationName;

            set => this.textExtractor.RegistrationName = value ?? "";
        }

        public string RegistrationKey
        {
            get => this.textExtractor.RegistrationKey;

            set => this.textExtractor.RegistrationKey = value ?? "";
        }

        public event EventHandler PasswordRequired
        {
            add => this.textExtractor.PasswordRequired += value;

            remove => this.textExtractor.PasswordRequired -= value;
        }

        public event BaseExtractor.ParsingErrorEventHandler ParsingError
        {
            add => this.textExtractor.ParsingError += value;

            remove => this.textExtractor.ParsingError -= value;
        }

        public string Password
        {
            get => this.textExtractor.Password;

            set => this.textExtractor.Password = value;
        }

        public string Version => this.textExtractor.Version;

        public LicenseInfo LicenseInfo => this.textExtractor.bilb.aipx();

        PageDataCaching IBaseExtractor.PageDataCaching
        {
            get => this.textExtractor.PageDataCaching;

            set => this.textExtractor.PageDataCaching = value;
        }

        PDFContentType IBaseExtractor.ContentType => this.textExtractor.ContentType;

        public bool CheckPermissions
        {
            get => this.textExtractor.CheckPermissions;

            set => this.textExtractor.CheckPermissions = value;
        }

        public bool IsDocumentLoaded => this.textExtractor.IsDocumentLoaded;

        public OCRMode OCRMode
        {
            get => this.textExtractor.OCRMode;

            set => this.textExtractor.OCRMode = value;
        }

        OCRCacheMode IBaseOCRExtractor.OCRCacheMode
        {
            get => this.textExtractor.OCRCacheMode;

            set => this.textExtractor.OCRCacheMode = value;
        }

        public string OCRLanguageDataFolder
        {
            get => this.textExtractor.OCRLanguageDataFolder;

            set => this.textExtractor.OCRLanguageDataFolder = value;
        }

        public string OCRLanguage
        {
            get => this.textExtractor.OCRLanguage;

            set => this.textExtractor.OCRLanguage = value;
        }

        public float OCRResolution
        {
            get => this.textExtractor.OCRResolution;

            set => this.textExtractor.OCRResolution = value;
        }

        public int OCRAutoModeMinExistingTextLength
        {
            get => this.textExtractor.OCRAutoModeMinExistingTextLength;

            set => this.textExtractor.OCRAutoModeMinExistingTextLength = value;
        }

        public bool OCRDetectPageRotation
        {
            get => this.textExtractor.OCRDetectPageRotation;

            set => this.textExtractor.OCRDetectPageRotation = value;
        }

        public bool OCRMaximizeCPUUtilization
        {
            get => this.textExtractor.OCRMaximizeCPUUtilization;

            set => this.textExtractor.OCRMaximizeCPUUtilization = value;
        }

        bool IBaseOCRExtractor.OCRDetectLines
        {
            get => this.ocrDetectLines;

            set => this.ocrDetectLines = value;
        }

        float IBaseOCRExtractor.OCROverallConfidence => this.ocrOverallConfidence;

        int IBaseOCRExtractor.OCRPageCount => this.ocrPageCount;

        public ImagePreprocessingFiltersCollection OCRImagePreprocessingFilters => this.textExtractor.OCRImagePreprocessingFilters;

        public OCRCorrectionList OCRCorrections
        {
            get => this.textExtractor.OCRCorrections;

            set => this.textExtractor.OCRCorrections = value;
        }

        public bool IsOCRRecommendedForPage(int pageIndex) => this.textExtractor.IsOCRRecommendedForPage(pageIndex);

        public string OCRWhiteList
        {
            get => this.textExtractor.OCRWhiteList;

            set => this.textExtractor.OCRWhiteList = value;
        }

        public string OCRBlackList
        {
            get => this.textExtractor.OCRBlackList;

            set => this.textExtractor.OCRBlackList = value;
        }

        public bool OCRDisableAutoSegmentation
        {
            get => this.textExtractor.OCRDisableAutoSegmentation;

            set => this.textExtractor.OCRDisableAutoSegmentation = value;
        }

        public PdfTextExtractor()
        {
            this.Initialize(null, null);
        }

        public PdfTextExtractor(string registrationName, string registrationKey): this()
        {
            this.Initialize(registrationName, registrationKey);
        }

        private void Initialize(string registrationName = null, string registrationKey = null)
        {
            // just init and disable text decoding stuff
            this.correctionRules = new Dictionary<string, List<PatternMatcher>>();
            this.textExtractor = new TextExtractor() { RegistrationName = registrationName ?? "", RegistrationKey = registrationKey ?? "", PageDataCaching = PageDataCaching.None, CheckPermissions = false, ahrp = true };
            this.OCRMode = OCRMode.Auto;
        }

        public void Dispose() => this.textExtractor.Dispose();

        public void Reset()
        {
            this.correctionRules = new Dictionary<string, List<PatternMatcher>>();
            this.textExtractor.Reset();
        }

        public void LoadDocumentFromFile(string fileName) => this.textExtractor.LoadDocumentFromFile(fileName);

        public void LoadDocumentFromStream(Stream documentFileStream) => this.textExtractor.LoadDocumentFromStream(documentFileStream);

        public void LoadDocumentFromVariant(object variant) => this.textExtractor.LoadDocumentFromVariant(variant);

        public int GetPageCount() => this.textExtractor.GetPageCount();

        int IBaseExtractor.GetPageRotationAngle(int pageIndex) => this.textExtractor.GetPageRotationAngle(pageIndex);

        RectangleF IBaseExtractor.GetPageRectangle(int pageIndex) => this.textExtractor.GetPageRectangle(pageIndex);
        RectangleF IBaseExtractor.GetPageRectangle(int pageIndex, bool ignoreCropBox) => this.textExtractor.GetPageRectangle(pageIndex, ignoreCropBox);
        float IBaseExtractor.GetPageRect_Left(int pageIndex) => this.textExtractor.GetPageRect_Left(pageIndex);
        float IBaseExtractor.GetPageRect_Top(int pageIndex) => this.textExtractor.GetPageRect_Top(pageIndex);
        float IBaseExtractor.GetPageRect_Width(int pageIndex) => this.textExtractor.GetPageRect_Width(pageIndex);
        float IBaseExtractor.GetPageRect_Height(int pageIndex) => this.textExtractor.GetPageRect_Height(pageIndex);

        public bool IsEncrypted()
        {
            return this.textExtractor.IsEncrypted();
        }

        public void AddCorrectionRule(string scriptText, MatchMode matchCondition, ICollection<string> lookups, bool stopOnMatch = true)
        {
            if (string.IsNullOrEmpty(scriptText) || lookups == null || lookups.Count == 0)
                return;


            if (this.correctionRules
                    .ContainsKey(scriptText))
            {
                this.correctionRules[scriptText]
                    .Add(new PatternMatcher(matchCondition, lookups, stopOnMatch));
            } else
            {
                this.correctionRules.Add(scriptText, new List<PatternMatcher> { new PatternMatcher(matchCondition, lookups, stopOnMatch) });
            }
        }

        public void LoadCorrectionRulesFromFile(string fileName, bool stopOnMatch = true)
        {
            using (Stream stream = File.OpenRead(fileName))
            {
                this.LoadCorrectionRulesFromStream(stream, stopOnMatch);
            }
        }

        public void LoadCorrectionRulesFromStream(Stream stream, bool stopOnMatch = true)
        {
            ArchiveWriter workbook = new ArchiveWriter();
            workbook.__ne030171dd6989e47234ef4a3(stream);

            SpreadsheetSheet sheet = workbook.__n39be70bf3e17435f3b2002e0(0);

            MatchMode matchCondition;
            string scriptText;

            for (int j = 0; j <= sheet.bjoy; j++)
            {
                scriptText = sheet.__nbddb71a2a0af6d29d915a821(j, 0).bivt;

                var matchConditionField = sheet.__nbddb71a2a0af6d29d915a821(j, 1).bivt.Trim();

                // optional
                int offset = 1;
                if (string.Compare(matchConditionField, "OR", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    matchCondition = MatchMode.OR;
                    offset = 2;
                } else if (string.Compare(matchConditionField, "AND", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    matchCondition = MatchMode.AND;
                    offset = 2;
                } else
                {
                    matchCondition = MatchMode.AND;
                }

                var lookups = new List<string>();

                for (int colIndex = offset; colIndex <= sheet.bjpa; colIndex++)
                {
                    var lookup = sheet.__nbddb71a2a0af6d29d915a821(j, colIndex).bivt.Trim();

                    if (!string.IsNullOrEmpty(lookup))
                    {
                        lookups.Add(lookup);
                    }
                }

                this.AddCorrectionRule(scriptText, matchCondition, lookups, stopOnMatch);
            }
        }

        public string[] ExtractTextFromFile(string inputFilePath)
        {
            this.textExtractor.LoadDocumentFromFile(inputFilePath);

            return this.ExtractMatches(this.textExtractor);
        }

        public string[] ExtractTextFromStream(Stream inputFileStream)
        {
            this.textExtractor.LoadDocumentFromStream(inputFileStream);

            return this.ExtractMatches(this.textExtractor);
        }

        private string[] ExtractMatches(TextExtractor inPDFExt)
        {
            List<string> cache = new List<string>();

            int pageCount = inPDFExt.GetPageCount();
            {
                string pageData = inPDFExt.GetText();

                int hashCode;

                foreach (string conditionContext in this.correctionRules.Keys)
                {
                    foreach (PatternMatcher matchCondition in this.correctionRules[conditionContext]) // AND/OR Lookups Loop
                    {
                        if (matchCondition.TryMatch(pageData, out hashCode))
                        {
                            cache.Add(conditionContext);
                        }
                    }
                }

                this.textExtractor.bilb.aipu(pageCount);
            }

            this.textExtractor.bilb.aipv(0);

            return cache.ToArray();
        }
    }
}
