namespace Bytescout.PDF2HTML
{
    /// <summary>
    /// Provides information about the PDF2HTML license.
    /// </summary>
    public class LicenseInfo
    {
        #region -- Properties --
        
        /// <summary>
        /// Gets license type.
        /// </summary>
        public string LicenseType { get; internal set; }
		
        /// <summary>
        /// Gets the date till the updates expire in the form of date only string in current culture. If updates are no expired, empty string is returned.
        /// </summary>
        public string UpdatesExpireOn { get; internal set; }
		
        /// <summary>
        /// Gets the type of the usage limit in one of the following: pages, users, devices, servers.
        /// </summary>
        public string LimitType { get; internal set; }
		
        /// <summary>
        /// Gets the usage limit term in one of the following: day or month.
        /// </summary>
        public string LimitTerm { get; internal set; }

        /// <summary>
        /// Gets the total amount of <see cref="LimitType"/> that can be consumed per <see cref="LimitTerm"/>.
        /// </summary>
        public long Limit { get; internal set; }

        /// <summary>
        /// Gets the remaining amount of <see cref="LimitType"/> that can be consumed in current <see cref="LimitTerm"/>.
        /// </summary>
        public long Remainder { get; internal set; }
		
        /// <summary>
        /// Gets license key. May be empty for product than do not need linense keys.
        /// </summary>
        public string LicenseKey { get; internal set; }
		
        /// <summary>
        /// Gets DLL version.
        /// </summary>
        public string DLLVersion { get; internal set; }

        /// <summary>
        /// Gets Hardware ID that is calculated for this computer and is used for associating it and all other computers in network according to current usage limit.
        /// </summary>
        public string HardwareID { get; internal set; }
        #endregion -- Properties --

        #region -- ToString() --

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format(@"LicenseType: {0}
UpdatesExpireOn: {1}
LimitType: {2}
LimitTerm: {3}
Limit: {4}
Remainder: {5}
LicenseKey: {6}
DLLVersion: {7}
HardwareID: {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
        }
        #endregion  -- ToString() --
    }
}
