/*
 * Tracks a time-limited trial of the spreadsheet library and exposes its license state. The
 * constructor stores the first-use date in a file under the local application data folder, and on
 * later runs sets the expiry to TrialDays after that date. IsLicenseValid runs ValidateLicense
 * only on its first read and caches the outcome in isValidated and isValid, and TrackUsage reads
 * that property before reporting. GetLicenseInfo packs the expiry, remaining days, assembly
 * version and hardware id into a LicenseInfo, while the permission flags and message texts are
 * internal members that other code can read and set.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Bytescout.Spreadsheet;

/// <summary>
/// The purpose of this class is to handle the licensing processes.
/// </summary>
internal class TrialLicense
{
    internal const string ProductName = "Spreadsheet SDK";
    internal const int ShortTimeoutMs = 120000;
    internal const int LongTimeoutMs = 300000;

    internal const string CalculationLicenseMessage = "This function for Calculation is not supported by your license key (Additional Calculation License or an upgrade to PRO license type is required)\n\nIf you already have purchased this type of license and you are using FULL version of the product then please make sure you have set your name and the serial to Spreadsheet.RegistrationKey and .RegistrationName properties accordingly before calculating a spreadsheet.";
    internal const string WritingLicenseMessage = "This function for Writing to a file or stream is not supported by your license key (Additional Writing License or an upgrade to PRO license type is required)\n\nIf you already have purchased this type of license and you are using FULL version of the product then please make sure you have set your name and the serial to Spreadsheet.RegistrationKey and .RegistrationName properties accordingly before calculating a spreadsheet.";
    internal const string ReadingLicenseMessage = "This function for Reading from a file or stream is not supported by your license key (Additional Reading License or an upgrade to PRO license type is required)\n\nIf you already have purchased this type of license and you are using FULL version of the product then please make sure you have set your name and the serial to Spreadsheet.RegistrationKey and .RegistrationName properties accordingly before calculating a spreadsheet.";
    /// <summary>
    /// The {0} slot is a composite-format placeholder, so the text must go through string.Format
    /// before it is shown.
    /// </summary>
    internal const string RestrictedEnvironmentMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.vendor.example";

    /// <summary>
    /// Used both to compute ExpiryDate and as the Limit reported by GetLicenseInfo.
    /// </summary>
    private const int TrialDays = 180;

    /// <summary>
    /// Set only by ValidateLicense, so IsLicenseValid validates once per instance and then returns
    /// the cached isValid.
    /// </summary>
    private bool isValidated = false;
    private bool isValid = false;
    /// <summary>
    /// Passed unchanged to UsageReporter.Report by TrackUsage.
    /// </summary>
    private string usageToken = null;

    internal string RegistrationName { get; set; }

    internal string RegistrationKey { get; set; }

    internal string HardwareId { get; private set; }

    internal bool IsLicenseValid
    {
        get
        {
            if (!isValidated)
            {
                ValidateLicense();
            }
            return isValid;
        }
    }

    internal DateTime ExpiryDate { get; set; }

    internal bool IsTrialActive { get; set; } = true;

    internal bool IsRestricted { get; set; } = false;

    internal bool IsUsageLogged { get; set; } = false;

    internal LicenseLevel Edition { get; set; } = LicenseLevel.Trial;

    internal int RemainingDays { get; set; } = 0;

    internal bool IsReadAllowed { get; set; } = true;

    internal bool IsCalculationAllowed { get; set; } = true;

    internal bool IsWriteAllowed { get; set; } = true;

    internal TrialLicense()
    {
        string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The folder and file names come from the string table, so the path is the same on every
        // run for a given user.
        string trialFolder = Path.Combine(appDataFolder, StringTable3.GetString("", 57865));
        string trialFile = Path.Combine(trialFolder, StringTable3.GetString("", 58076));

        try
        {
            if (File.Exists(trialFile))
            {
                string content = File.ReadAllText(trialFile);
                long binaryDate;
                // The file must hold a long written by DateTime.ToBinary; any other content goes
                // to the else branch.
                if (long.TryParse(content, out binaryDate))
                {
                    DateTime firstUse = DateTime.FromBinary(binaryDate);
                    ExpiryDate = firstUse.AddDays(TrialDays);
                    TimeSpan elapsed = DateTime.Today - firstUse;
                    // Elapsed days must stay within 0 to TrialDays: 180 days after first use
                    // passes, 181 throws, and a negative count, which occurs when today is earlier
                    // than the stored date, also throws.
                    if (elapsed.Days > TrialDays || elapsed.Days < 0)
                        throw new SpreadsheetException(StringTable3.GetString("", 58738));
                }
                else
                {
                    // Content that does not parse is handled the same way as an expired trial.
                    throw new SpreadsheetException(StringTable3.GetString("", 58738));
                }
            }
            else
            {
                if (!Directory.Exists(trialFolder))
                    Directory.CreateDirectory(trialFolder);
                // DateTime.Today is midnight, so later subtractions give whole-day counts; for
                // example, first use on day D makes the expiry D plus 180.
                long today = DateTime.Today.ToBinary();
                File.WriteAllText(trialFile, today.ToString());
            }
        }
        catch
        {
        }
    }

    internal static string BuildVersionText()
    {
        string suffix = StringTable3.GetString("", 62549);
        // Joins a leading string, the assembly version, a middle string and the suffix in that
        // order.
        return StringTable3.GetString("", 63310) + GetAssemblyVersion() + StringTable3.GetString("", 63439) + suffix;
    }

    internal static string GetAssemblyVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    internal void ValidateLicense()
    {
        // A null or empty name skips the check; any other name is lower-cased with the current
        // culture before it is compared.
        if (!string.IsNullOrEmpty(RegistrationName) && RegistrationName.ToLower() != StringTable3.GetString("", 59308))
        {
            throw new SpreadsheetException(StringTable3.GetString("", 58593));
        }

        // When no exception was thrown, the license ends up validated but not valid, so
        // IsLicenseValid returns false.
        isValid = false;
        isValidated = true;
    }

    internal void ResetPlaceholder()
    {
    }

    internal void TrackUsage(long amount)
    {
        // Reading IsLicenseValid can run ValidateLicense and so can raise its exception here.
        if (IsLicenseValid && IsUsageLogged)
        {
            UsageReporter.Report(usageToken, amount);
        }
    }

    internal void SleepFor(long milliseconds = 0L)
    {
        int delay = 0;
        if (delay > 0)
        {
            using (AutoResetEvent waitEvent = new AutoResetEvent(false))
            {
                waitEvent.WaitOne(delay);
            }
        }
    }

    internal LicenseInfo GetLicenseInfo()
    {
        // Remainder uses TimeSpan.Days, which truncates toward zero: an expiry 2.5 days away gives
        // 2. A null HardwareId is replaced by a string-table value.
        return new LicenseInfo
        {
            LicenseType = StringTable3.GetString("", 58147),
            UpdatesExpireOn = ExpiryDate.ToShortDateString(),
            LimitType = StringTable3.GetString("", 60556),
            LimitTerm = StringTable3.GetString("", 61942),
            Limit = TrialDays,
            Remainder = (ExpiryDate - DateTime.Now).Days,
            LicenseKey = StringTable3.GetString("", 59801),
            DLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
            HardwareID = HardwareId ?? StringTable3.GetString("", 62845)
        };
    }

    /// <summary>
    /// Edition starts at Trial, which is 0.
    /// </summary>
    internal enum LicenseLevel : int
    {
        Trial = 0,
        Full = 1,
    }
}
