/*
 * Holds nine license values: seven strings and two 64-bit counts. Each setter is internal, so code
 * outside this assembly can only read them. ToString joins all nine into one text through a
 * decoded format string.
 */
namespace Bytescout.BarCode
{
	public class LicenseInfo
	{
		private string licenseType;

		private string updatesExpireOn;

		private string limitType;

		private string limitTerm;

		private long limit;

		private long remainder;

		private string licenseKey;

		private string dllVersion;

		private string hardwareId;

		public string LicenseType
		{
			get
			{
				return licenseType;
			}
			// The other eight setters are also internal, so outside callers get a read-only record
			// filled in by this assembly.
			internal set
			{
				licenseType = value;
			}
		}

		public string UpdatesExpireOn
		{
			get
			{
				return updatesExpireOn;
			}
			internal set
			{
				updatesExpireOn = value;
			}
		}

		public string LimitType
		{
			get
			{
				return limitType;
			}
			internal set
			{
				limitType = value;
			}
		}

		public string LimitTerm
		{
			get
			{
				return limitTerm;
			}
			internal set
			{
				limitTerm = value;
			}
		}

		public long Limit
		{
			get
			{
				return limit;
			}
			internal set
			{
				limit = value;
			}
		}

		public long Remainder
		{
			get
			{
				return remainder;
			}
			internal set
			{
				remainder = value;
			}
		}

		public string LicenseKey
		{
			get
			{
				return licenseKey;
			}
			internal set
			{
				licenseKey = value;
			}
		}

		public string DLLVersion
		{
			get
			{
				return dllVersion;
			}
			internal set
			{
				dllVersion = value;
			}
		}

		public string HardwareID
		{
			get
			{
				return hardwareId;
			}
			internal set
			{
				hardwareId = value;
			}
		}

		public override string ToString()
		{
			// string.Format takes the arguments by position: index 0 is LicenseType and index 8 is
			// HardwareID, so placeholders in the decoded format must follow this order.
			return string.Format(ResourceStrings.Decode("p\u007f\u0012'c'UwG-ahC#\u000b", 62244), LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
		}
	}
}
