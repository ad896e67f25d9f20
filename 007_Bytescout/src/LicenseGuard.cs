/*
 * Tracks an evaluation period, checks a license key and reports license details for the PDF
 * component. The constructor reads or creates a first-run stamp file and derives ExpiryDate from
 * it. Reading IsLicensed runs ValidateLicenseKey once and caches the result. RecordUsage feeds
 * UsageTracker only when both IsLicensed and IsUsageCounted are true. GetLicenseInfo builds a
 * LicenseInfo from ExpiryDate, HardwareId and fixed values.
 */
using Bytescout.PDF;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

internal class LicenseGuard
{
    internal const string ProductName = "PDF SDK";
    /// <summary>
    /// Two minutes in milliseconds; LongIntervalMs below is five minutes.
    /// </summary>
    internal const int ShortIntervalMs = 120000;
    internal const int LongIntervalMs = 300000;
    /// <summary>
    /// Format string whose {0} placeholder takes the product name.
    /// </summary>
    internal const string RestrictedEnvironmentMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.vendor.example";

    /// <summary>
    /// DebuggerBrowsable Never hides this and the other marked fields from debugger variable
    /// windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string licenseKey;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string activationCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string hardwareId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime expiryDate;

    private static long usageStamp;

    bool isValidated = false;
    bool isLicensed = false;

    internal string LicenseKey
    {
        get
        {
            return licenseKey;
        }
        set
        {
            licenseKey = value;
        }
    }

    internal string ActivationCode
    {
        get
        {
            return activationCode;
        }
        set
        {
            activationCode = value;
        }
    }

    internal string HardwareId
    {
        get
        {
            return hardwareId;
        }
        private set
        {
            hardwareId = value;
        }
    }

    internal bool IsLicensed
    {
        get
        {
            // Validation runs lazily on the first read; later reads return the cached flag until
            // isValidated changes.
            if (!isValidated)
                ValidateLicenseKey();
            return isLicensed;
        }
    }

    internal DateTime ExpiryDate
    {
        get
        {
            return expiryDate;
        }
        set
        {
            expiryDate = value;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isRestricted = false;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isUsageCounted = false;

    internal bool IsRestricted
    {
        get
        {
            return isRestricted;
        }
        set
        {
            isRestricted = value;
        }
    }

    internal bool IsUsageCounted
    {
        get
        {
            return isUsageCounted;
        }
        set
        {
            isUsageCounted = value;
        }
    }

    internal LicenseMode2 LicenseMode
    {
        get
        {
            return licenseMode;
        }
        set
        {
            licenseMode = value;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LicenseMode2 licenseMode = LicenseMode2.Standard;

    internal int UsageCount
    {
        get
        {
            return usageCount;
        }
        set
        {
            usageCount = value;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int usageCount = 0;

    private string usageKey = null;

    internal LicenseGuard()
    {
        // The stamp file sits under the user's local application data folder, so each Windows user
        // gets a separate evaluation start date.
        string baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string productFolder = Path.Combine(baseFolder, "bytescout");
        string stampFile = Path.Combine(productFolder, "pdf");

        try
        {
            if (File.Exists(stampFile))
            {
                string content = File.ReadAllText(stampFile);
                // The file holds DateTime.ToBinary of the first-run day; FromBinary turns it back
                // into the same date and kind.
                if (long.TryParse(content, out long binaryDate))
                {
                    DateTime firstRun = DateTime.FromBinary(binaryDate);
                    ExpiryDate = firstRun.AddDays(180);

                    // A first run on day D gives 181 days on D+181, which is past the limit. A
                    // negative count means the stamp lies in the future, as when the clock was set
                    // back. Both count as expired.
                    TimeSpan elapsed = DateTime.Today - firstRun;
                    if (elapsed.Days > 180 || elapsed.Days < 0)
                        throw new PDFException("evaluation period is expired");
                }
                else
                    throw new PDFException("evaluation period is expired");
            }
            else
            {
                if (!Directory.Exists(productFolder))
                    Directory.CreateDirectory(productFolder);

                // A first run stores today's date, so the 180-day window starts at local midnight
                // of that day.
                long today = DateTime.Today.ToBinary();
                File.WriteAllText(stampFile, today.ToString());
            }
        }
        catch
        {
            // ignore
        }
    }

    internal string GetVersionedMessage()
    {
        string server = "https://pdf-api.bytescout.com/api/";
        return "&sdk=PDF%20SDK" + GetAssemblyVersion() + "&isguid=1&server=" + server;
    }

    private static string GetAssemblyVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    internal void ValidateLicenseKey()
    {
        // A null or empty key passes without an exception. A non-empty key is lower-cased before
        // the comparison, so the match ignores case.
        if (!string.IsNullOrEmpty(LicenseKey) && LicenseKey.ToLower() != StringLookup.agku("", 62779))
            throw new PDFException("license is invalid");

        // Reaching this point marks validation as done, and IsLicensed stops calling this method.
        isLicensed = false;
        isValidated = true;
    }

    internal void ResetState()
    {
    }

    internal enum LicenseMode2
    {
        Standard,
        Extended
    }

    [Flags]
    private enum FileSystemFlags : uint
    {
        FileCaseSensitiveSearch = 1,
        FileCasePreservedNames = 2,
        FileUnicodeOnDisk = 4,
        FilePersistentAcls = 8,
        FileFileCompression = 0x10,
        FileVolumeQuotas = 0x20,
        FileSupportsSparseFiles = 0x40,
        FileSupportsReparsePoints = 0x80,
        FileVolumeIsCompressed = 0x8000,
        FileSupportsObjectIds = 0x10000,
        FileSupportsEncryption = 0x20000,
        FileNamedStreams = 0x40000,
        FileReadOnlyVolume = 0x80000,
        FileSequentialWriteOnce = 0x100000,
        FileSupportsTransactions = 0x200000,
    }

    [DllImportAttribute("Kernel32.dll", EntryPoint = "GetVolumeInformation", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out FileSystemFlags fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

    internal void RecordUsage(long amount)
    {
        // Reading IsLicensed here can trigger validation, which may throw for a bad key.
        if (!IsLicensed)
            return;
        if (!IsUsageCounted)
            return;

        // usageKey must already be registered with UsageTracker; otherwise the lookup there fails.
        UsageTracker.AddUsage(usageKey, amount);
    }

    internal void WaitBeforeRetry(long delay = 0)
    {
        int timeout = 0;

        if (timeout <= 0)
            return;

        using (AutoResetEvent waitEvent = new AutoResetEvent(false))
        {
            waitEvent.WaitOne(timeout);
        }
    }

    internal LicenseInfo GetLicenseInfo()
    {
        string licenseType = "limited";
        DateTime expiry = ExpiryDate;

        string limitType = "NoAPI";
        string updatesExpireOn = expiry.ToShortDateString();
        string limitTerm = "month";
        long limit = 180;
        // TimeSpan.Days truncates toward zero: 10.7 days left gives 10, and the value turns
        // negative once the expiry has passed.
        long remainder = (ExpiryDate - DateTime.Now).Days;
        string licenseKeyText = StringLookup.agku("", 62341);
        string dllVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        // A HardwareId that was never set is reported as "n/a".
        string hardware = HardwareId ?? "n/a";
        return new LicenseInfo
        {
            LicenseType = licenseType,
            UpdatesExpireOn = updatesExpireOn,

            LimitType = limitType,
            LimitTerm = limitTerm,
            Limit = limit,
            Remainder = remainder,

            LicenseKey = licenseKeyText,
            DLLVersion = dllVersion,
            HardwareID = hardware
        };
    }

    private bool IsRestrictedMachine()
    {
        return false;
    }

    private bool HasRestrictedEnvironmentVariables()
    {
        // The names are compared as given; Windows treats environment variable names without
        // regard to case.
        string[] variableNames = new string[]
        {
            "VMWARE",
            "VBOX",
            "VIRTUALBOX",
            "VIRTUAL",
            "HYPER-V",
            "VS2013_IDE",
            "COMPILER",
            "ArcGIS",
            "ArcGISDesktop"
        };

        foreach (string variableName in variableNames)
        {
            // Any defined variable counts, whatever its value, and the first match ends the scan.
            if (Environment.GetEnvironmentVariable(variableName) != null)
                return true;
        }
        return false;
    }
}
