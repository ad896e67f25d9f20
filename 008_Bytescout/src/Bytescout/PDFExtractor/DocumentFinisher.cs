using System.Reflection;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Licence state of the extractor classes. Stand-in for the licence client, which is not
    /// part of this source: it never registers a key, so every caller runs in demo mode
    /// (demo restrictions on, no timeout), and its usage counters only count.
    /// </summary>
    internal partial class DocumentFinisher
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

        // The names the JSON extractor and the detectors use for this state.
        internal bool IsLicensed { get { return IsRegistered; } }
        internal bool IsLicenseValid { get { return IsRegistered; } }
        internal string RegistrationErrorMessage { get { return "The registration key is not valid."; } }

        /// <summary>An operation of this licence is running (none is tracked here).</summary>
        internal bool IsActive { get { return false; } }
        internal bool IsReentrant { get { return true; } }

        internal void AddUsage(long count)
        {
            addPages(count);
        }

        internal void SetPending(long count)
        {
            SetRemainingPagesCounter(count);
        }

        internal long ProcessedBytes;

        internal void AddProcessedPages(long count)
        {
            addPages(count);
        }

        internal void AddProcessedBytes(long count)
        {
            ProcessedBytes += count;
        }

        internal void RegisterProcessedPages(long count)
        {
            addPages(count);
        }

        internal void SetRemainingPages(long count)
        {
            SetRemainingPagesCounter(count);
        }

        /// <summary>
        /// The notice that unregistered output carries.
        /// </summary>
        internal string GetInfo()
        {
            return new RegInfo().GetDemoWarningString();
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
