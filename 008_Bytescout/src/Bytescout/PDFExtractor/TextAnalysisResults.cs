/*
 * Carries the outcome of a text-layer check as three values that any caller can read but only code
 * in the same assembly can set, so results are filled in internally and handed out read-only.
 */
namespace Bytescout.PDFExtractor
{
    // Represent results of text analysis for detecting text layer issues
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class TextAnalysisResults
    {
        /// <summary>
        /// Until the internal setters run, these keep their defaults: the enum's zero value and
        /// false.
        /// </summary>
        TextAnalysisStatus analysisStatus;
        bool isEnglishText;
        bool isTextCorrupted;

        // Text analysis status
        public TextAnalysisStatus AnalysisStatus
        {
            get
            {
                return analysisStatus;
            }
            // Being internal, this setter is hidden from other assemblies and from COM clients,
            // which see a read-only property.
            internal set
            {
                analysisStatus = value;
            }
        }

        // Is text in English
        public bool IsEnglishText
        {
            get
            {
                return isEnglishText;
            }
            internal set { isEnglishText = value; }
        }

        // Is text corrupted
        public bool IsTextCorrupted
        {
            get
            {
                return isTextCorrupted;
            }
            internal set
            {
                isTextCorrupted = value;
            }
        }

    }
}
