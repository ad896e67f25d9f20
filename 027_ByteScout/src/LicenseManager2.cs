/*
 * Holds trial license state and ties it to a persisted monthly usage counter in UsageTracker2.
 * Validate must run first: it sets counter 1, a limit of 50 and trial mode, then loads that
 * counter and zeroes it when its stored month is not the current one. RecordUsage adds to the
 * counter, GetLicenseInfo reports the limit and what is left, and Throttle blocks the caller for
 * two or five minutes unless a debugger is attached.
 */
using System;
using System.Threading;
using System.Reflection;

using ByteScout.InvoiceParser;

internal class LicenseManager2
{
    internal const int ShortWaitMs = 2 * 60 * 1000;
    internal const int LongWaitMs = 5 * 60 * 1000;
    internal const int ShortDelayMs = 2 * 60 * 1000;
    internal const int LongDelayMs = 5 * 60 * 1000;
    internal bool IsActivated = false, IsEnabled = true;
    private DateTime lastCheck;
    internal bool IsLicenseValid = false;
    private bool isBlocked;
    private LicenseMode mode;
    private int usageLimit;
    private int counterId;
    internal const string ProductName = "Invoice Parser SDK";
    private static long expiredNoticeCount = 0;

    internal DateTime LastCheck
    {
        get { return lastCheck; }
        set { lastCheck = value; }
    }

    internal bool IsBlocked
    {
        get { return isBlocked; }
        set { isBlocked = value; }
    }

    internal LicenseMode Mode
    {
        get { return mode; }
        set { mode = value; }
    }

    internal int UsageLimit
    {
        get { return usageLimit; }
        set { usageLimit = value; }
    }

    /// <summary>
    /// Throws ParserException whenever BuildSettings.bhhs is set.
    /// </summary>
    internal LicenseManager2()
    {
        if (BuildSettings.bhhs)
            throw new ParserException(EmbeddedStringDecoder.DecodeString("", 61004));
    }

    internal static string BuildVersionString()
    {
        string suffix = EmbeddedStringDecoder.DecodeString("", 59772);

        return EmbeddedStringDecoder.DecodeString("", 62183) + GetVersion() + EmbeddedStringDecoder.DecodeString("", 58196) + suffix;
    }


    /// <summary />
    internal static string GetVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString(); 
    }

    /// <summary>
    /// The UsageTracker2 calls in RecordUsage, Throttle and GetLicenseInfo dereference the entry
    /// that EnsureEntry creates here, so those methods fail if Validate has not run.
    /// </summary>
    internal void Validate(string populatecache, string activationkey)
    {
        counterId = 1;
        UsageLimit = 50;
        Mode = LicenseMode.Trial;
        IsActivated = true;

        UsageTracker2.EnsureEntry(counterId);

        // A new entry with no file has month 0, which never matches DateTime.Month (1 to 12), so
        // it is reset; a stored 3 read in April is reset too.
        if (UsageTracker2.GetMonth(counterId) != DateTime.Now.Month)
            UsageTracker2.ResetCount(counterId);

        if (System.Diagnostics.Debugger.IsAttached)
            MarkPending();
    }

    internal void MarkPending()
    {
        // The notice is written only while the shared static counter is still zero.
        if (Interlocked.Read(ref expiredNoticeCount) == 0)
        {
            Interlocked.Increment(ref expiredNoticeCount);

            TraceWriter.aylw(EmbeddedStringDecoder.DecodeString("", 58305));
        }
    }

    internal void RecordUsage(long count)
    {
        UsageTracker2.AddUsage(counterId, count);
    }

    internal void Throttle(long count = 0)
    {
        int delay = 0;
        bool attached = System.Diagnostics.Debugger.IsAttached;
        if (!attached)
        {
            long used = UsageTracker2.GetCount(counterId);
            long limit = UsageLimit;

            // With limit 50, a count of 50 waits two minutes and a count of 51 waits five; under a
            // debugger delay stays 0 and nothing waits.
            delay = used > limit ? LongWaitMs : ShortWaitMs;

            Console.WriteLine(EmbeddedStringDecoder.DecodeString("", 60652));
        }

        // Nothing signals the event, so WaitOne simply sleeps for delay milliseconds.
        if (delay > 0)
            using (AutoResetEvent waitEvent = new AutoResetEvent(false))
                waitEvent.WaitOne(delay);
    }

    internal LicenseInfo GetLicenseInfo()
    {
        string licenseType = EmbeddedStringDecoder.DecodeString("", 59438);
        string updatesExpireOn = EmbeddedStringDecoder.DecodeString("", 63064);
        string limitType = EmbeddedStringDecoder.DecodeString("", 61244);
        string limitTerm = EmbeddedStringDecoder.DecodeString("", 60740);
        // Remainder is clamped at zero: limit 50 with 12 used gives 38, and with 60 used gives 0.
        long limit = UsageLimit, remainder = Math.Max(0, limit - UsageTracker2.GetCount(counterId));

        return new LicenseInfo(licenseType, updatesExpireOn, limitType, limitTerm, limit, remainder);
    }

    internal enum LicenseMode
    {
        Trial,
        Licensed,
    }
}
