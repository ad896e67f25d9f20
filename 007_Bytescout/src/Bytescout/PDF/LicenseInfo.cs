/*
 * Carries license and usage-limit details whose setters are internal, so only this assembly fills
 * them in while callers just read them.
 */
namespace Bytescout.PDF
{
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
			// Emits the nine properties in declaration order as Name: value lines joined by CRLF,
			// with no trailing line break.
			return string.Format("LicenseType: {0}\r\nUpdatesExpireOn: {1}\r\nLimitType: {2}\r\nLimitTerm: {3}\r\nLimit: {4}\r\nRemainder: {5}\r\nLicenseKey: {6}\r\nDLLVersion: {7}\r\nHardwareID: {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
		}
	}
}
