namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Licence details reported by the extractors.
    /// </summary>
    public class LicenseInfo
    {
        public string LicenseType { get; internal set; }
        public string UpdatesExpireOn { get; internal set; }
        public string LimitType { get; internal set; }
        public string LimitTerm { get; internal set; }
        public long Limit { get; internal set; }
        public long Remainder { get; internal set; }
        public string LicenseKey { get; internal set; }
        public string DLLVersion { get; internal set; }
        public string HardwareID { get; internal set; }

        public override string ToString()
        {
            return string.Format("LicenseType: {0}\rUpdatesExpireOn: {1}\rLimitType: {2}\rLimitTerm: {3}\rLimit: {4}\rRemainder: {5}\rLicenseKey: {6}\rDLLVersion: {7}\rHardwareID: {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
        }
    }
}
