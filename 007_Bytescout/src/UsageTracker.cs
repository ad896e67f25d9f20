/*
 * Keeps per-key usage counters shared across the process, each holding a limit and an amount used.
 * A key must go through RegisterKey before the other methods are called with it. The registry lock
 * guards only the dictionary lookup, and each entry's own lock guards its counters. The two locks
 * are taken one after the other, never nested, so callers cannot deadlock on lock order.
 */
using System;
using System.Collections.Generic;

static class UsageTracker
{
    private static readonly object registryLock = new object();
    /// <summary>
    /// Keys are compared with the default ordinal, case-sensitive string comparer.
    /// </summary>
    private static readonly Dictionary<string, UsageEntry> entries = new Dictionary<string, UsageEntry>();

    private class UsageEntry
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly object syncRoot = new object();
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private long limit = 0;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private long used = 0;

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public long Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public long Used
        {
            get { return used; }
            set { used = value; }
        }
    }

    public static void RegisterKey(string key)
    {
        lock (registryLock)
        {
            // Registering a key twice keeps the first entry and its counts.
            if (!entries.TryGetValue(key, out UsageEntry entry))
            {
                entry = new UsageEntry();
                entries.Add(key, entry);
            }
        }
        // The hook runs outside the registry lock, so it can call back into this class without
        // blocking other lookups.
        OnKeyRegistered(key);
    }

    private static void OnKeyRegistered(string key)
    {
    }
    private static void OnUsageChanged(string key)
    {
    }

    internal static long GetLimit(string key)
    {
        UsageEntry entry = null;

        lock (registryLock)
        {
            entries.TryGetValue(key, out entry);
        }

        // An unregistered key leaves entry null, and locking on null throws ArgumentNullException.
        lock (entry.SyncRoot)
        {
            return entry.Limit;
        }
    }

    internal static void AddUsage(string key, long amount)
    {
        // Zero and negative amounts are ignored, so Used can only grow until ResetUsage.
        if (amount <= 0)
            return;

        UsageEntry entry = null;
        lock (registryLock)
        {
            entries.TryGetValue(key, out entry);
        }

        lock (entry.SyncRoot)
        {
            entry.Used += amount;
        }

        OnUsageChanged(key);
    }

    internal static long GetUsed(string key)
    {
        UsageEntry entry = null;

        lock (registryLock)
        {
            entries.TryGetValue(key, out entry);
        }

        lock (entry.SyncRoot)
        {
            return entry.Used;
        }
    }

    internal static void ResetUsage(string key)
    {
        UsageEntry entry = null;

        lock (registryLock)
        {
            entries.TryGetValue(key, out entry);
        }

        lock (entry.SyncRoot)
        {
            // Only Used is cleared; Limit keeps its value.
            entry.Used = 0;
        }

        OnUsageChanged(key);
    }

    private static void ThrowRestrictedEnvironment()
    {
        // The product name fills the {0} slot of the same message format that LicenseGuard
        // defines.
        throw new Exception(string.Format("{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.bytescout.com", "PDF SDK"));
    }

    private static string XorString(string text, string key)
    {
        var builder = new System.Text.StringBuilder();
        for (int index = 0; index < text.Length; index++)
        {
            // The key repeats over the text: a five-character text with a two-character key uses
            // key positions 0, 1, 0, 1, 0. Applying the method again with the same key restores
            // the text. An empty key makes the modulo throw DivideByZeroException.
            builder.Append((char)(text[index] ^ key[index % key.Length]));
        }
        return builder.ToString();
    }
}
