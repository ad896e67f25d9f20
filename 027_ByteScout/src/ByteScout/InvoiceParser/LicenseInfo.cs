using System;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// Invoice Parser SDK license info object. 
    /// </summary>
    public class LicenseInfo
    {
        private readonly string licenseType;

        /// <summary>
        /// Gets license type, e.g., "Evaluation", "Personal", etc. 
        /// </summary>
        public string LicenseType
        {
            get { return licenseType; }
        }

        private readonly string updatesExpireOn;

        /// <summary>
        /// Gets the date when update period expires. 
        /// </summary>
        public string UpdatesExpireOn
        {
            get { return updatesExpireOn; }
        }

        private readonly string limitType;

        /// <summary>
        /// Gets license limit type, e.g., "Times", "Pages", etc. 
        /// </summary>
        public string LimitType
        {
            get { return limitType; }
        }

        private readonly string limitTerm;

        /// <summary>
        /// Gets license limit term, e.g., "Per Day", "Per Month", etc. 
        /// </summary>
        public string LimitTerm
        {
            get { return limitTerm; }
        }

        private readonly long limit;

        /// <summary>
        /// Gets license limit as total amount of actions which typically are: "pages", "requests" to process. 
        /// </summary>
        public long Limit
        {
            get { return limit; }
        }

        private readonly long remainder;

        /// <summary>
        /// Gets the reminder which represents the amount of actions typically "pages" or "requests" left to process. 
        /// </summary>
        public long Remainder
        {
            get { return remainder; }
        }

        /// <summary>
        /// Initializes a new instance of the LicenseInfo class. 
        /// </summary>
        /// <param name="type">License type. </param>
        /// <param name="updatesExpireOn">Update expiration date string. </param>
        /// <param name="limitType">License limit type. </param>
        /// <param name="limitTerm">License limit term. </param>
        /// <param name="limit">License limit. </param>
        /// <param name="remainder">Reminder. </param>
        internal LicenseInfo(string type, string updatesExpireOn, string limitType, string limitTerm, long limit, long remainder)
        {
            this.licenseType = type;
            this.updatesExpireOn = updatesExpireOn;
            this.limitType = limitType;
            this.limitTerm = limitTerm;
            this.limit = limit;
            this.remainder = remainder;
        }

        /// <summary>
        /// Returns a string that represents the current license info. 
        /// </summary>
        /// <returns>
        /// A string that represents the current license info.
        /// </returns>
        public override string ToString()
        {
            return String.Format(EmbeddedStringDecoder.DecodeString("", 61047), LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder);
        }
    }
}
