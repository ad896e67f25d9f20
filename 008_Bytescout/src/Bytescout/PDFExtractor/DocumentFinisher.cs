using System.Reflection;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Licence state of the extractor classes. Stand-in for the licence client, which is not
    /// part of this source: it never registers a key, so every caller runs in demo mode
    /// (demo restrictions on, no timeout), and its usage counters only count.
    /// </summary>
    internal class DocumentFinisher
    {
        internal string RegistrationName = "";
        internal string RegistrationKey = "";
        internal long ProcessedPages;
        internal long Results;

        internal bool IsRegistered
        {
            get { return false; }
        }

        internal bool RequiresRegistration
        {
            get { return true; }
        }

        internal bool isDemoRestrictionsEnabled
        {
            get { return true; }
        }

        internal bool isTimeoutRestrictionsEnabled
        {
            get { return false; }
        }

        internal void addPages(long count)
        {
            ProcessedPages += count;
        }

        internal void addResult(long count)
        {
            Results += count;
        }

        /// <summary>
        /// Stamps the licence attributes into a written document: an unregistered copy stamps none.
        /// </summary>
        internal static void addAttributesToPdf(PdfDocument document)
        {
        }

        internal void SetRemainingPagesCounter(long pages)
        {
            ProcessedPages += pages;
        }

        internal void SetRemainingMillisecondsCounter(long milliseconds)
        {
        }

        internal LicenseInfo GetLicenseInfo()
        {
            return new LicenseInfo
            {
                LicenseType = "Unregistered",
                LimitType = "None",
                LicenseKey = RegistrationKey,
                DLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                HardwareID = ""
            };
        }
    }

    /// <summary>
    /// Messages of the demo mode.
    /// </summary>
    internal static class DemoRestrictions
    {
        internal const string MessageDemoRestrictions = "This function is not available in the demo version. Please register the SDK to use it.";
    }
}
