/*
 * Holds license details as nine values that outside callers can read but only code in the same
 * assembly can set, since every setter is internal; ToString renders all of them as labelled
 * lines.
 */
namespace ByteScout.TextRecognition
{
    public class LicenseInfo
    {
        /// <summary>
        /// Backing fields keep their defaults, null for strings and zero for the two long counts,
        /// until an internal setter assigns them.
        /// </summary>
        private string licenseType;
        private string updatesExpireOn;
        private string limitType;
        private string limitTerm;
        private long limit;
        private long remainder;
        private string licenseKey;
        private string dllVersion;
        private string hardwareID;

        public string LicenseType
        {
            get { return licenseType; }
            internal set { licenseType = value; }
        }

        public string UpdatesExpireOn
        {
            get { return updatesExpireOn; }
            internal set { updatesExpireOn = value; }
        }

        public string LimitType
        {
            get { return limitType; }
            internal set { limitType = value; }
        }

        public string LimitTerm
        {
            get { return limitTerm; }
            internal set { limitTerm = value; }
        }

        public long Limit
        {
            get { return limit; }
            internal set { limit = value; }
        }

        public long Remainder
        {
            get { return remainder; }
            internal set { remainder = value; }
        }

        public string LicenseKey
        {
            get { return licenseKey; }
            internal set { licenseKey = value; }
        }

        public string DLLVersion
        {
            get { return dllVersion; }
            internal set { dllVersion = value; }
        }

        public string HardwareID
        {
            get { return hardwareID; }
            internal set { hardwareID = value; }
        }

        public override string ToString()
        {
            // Entries are joined by a bare carriage return with no line feed, a null string shows
            // as empty text after its label, and Limit and Remainder print as plain integers.
            return string.Format("LicenseType: {0}\rUpdatesExpireOn: {1}\rLimitType: {2}\rLimitTerm: {3}\rLimit: {4}\rRemainder: {5}\rLicenseKey: {6}\rDLLVersion: {7}\rHardwareID: {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
        }
    }
}
