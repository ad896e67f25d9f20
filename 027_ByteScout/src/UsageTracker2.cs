/*
 * Keeps a month and a usage count per numeric id, in memory and in one XOR-encoded file per id
 * under the local application data folder. EnsureEntry must be called for an id before any other
 * method, because the rest look the record up and dereference it. A dictionary guarded by syncRoot
 * maps ids to records, and each record has its own lock for its fields. AddUsage and ResetCount
 * rewrite the file after changing the count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

internal static class UsageTracker2
{
    private static readonly object syncRoot = new object();

    /// <summary>
    /// Entries are added only by EnsureEntry and never removed.
    /// </summary>
    private static readonly Dictionary<int, UsageRecord> records = new Dictionary<int, UsageRecord>();

    private class UsageRecord
    {
        private readonly object
            syncLock = new object();

        /// <summary>
        /// Both stay 0 until LoadRecord reads a file.
        /// </summary>
        private long month, count;

        public object SyncLock
        {
            get { return syncLock; }
        }

        public long Month
        {
            get { return month; }
            set { month = value; }
        }

        public long Count
        {
            get { return count; }
            set { count = value; }
        }
    }

    public static void EnsureEntry(int id)
    {
        lock (syncRoot)
        {
            UsageRecord record;

            if (!records.TryGetValue(id, out record))
            {
                record = new UsageRecord();
                records.Add(id, record);
            }
        }

        // Runs outside syncRoot; with no file the record keeps month 0 and count 0.
        LoadRecord(id);
    }

    private static void LoadRecord(int id)
    {
        UsageRecord record;
        string fileName, filePath;

        lock (syncRoot)
            records.TryGetValue(id, out record);

        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), EmbeddedStringDecoder.DecodeString("", 58065));
        // The name combines a hash of the assembly's full name and the id, each formatted with the
        // same decoded format and upper-cased.
        fileName = String.Format(EmbeddedStringDecoder.DecodeString("", 57480), Assembly.GetExecutingAssembly().FullName.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 62966)).ToUpper(), id.ToString(EmbeddedStringDecoder.DecodeString("", 62966)).ToUpper());

        filePath = folder + EmbeddedStringDecoder.DecodeString("", 62223) + fileName;

        if (File.Exists(filePath))
        {
            // Only security and access-denied errors are caught, and they are rethrown as a
            // generic exception; other IO errors reach the caller.
            try
            {
                lock (record.SyncLock)
                {
                    // The whole file is XOR-decoded and split on '|'; only exactly two fields are
                    // used, month then count.
                    string[] parts = XorCipher(File.ReadAllText(filePath), EmbeddedStringDecoder.DecodeString("", 57720)).Split('|');

                    if (parts.Length == 2)
                    {
                        // Parse errors are swallowed: if the month parses but the count does not,
                        // the new month is kept and the count keeps its earlier value. An empty
                        // count field reads as 0.
                        try
                        {
                            record.Month = int.Parse(parts[0]);
                            record.Count = (parts[1].Length > 0) ? long.Parse(parts[1]) : 0;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
                ThrowInsufficientPrivileges();
            }
            catch (System.UnauthorizedAccessException)
            {
                ThrowInsufficientPrivileges();
            }
        }
    }

    private static void SaveRecord(int id)
    {
        UsageRecord record;
        string folder, fileName, filePath;

        lock (syncRoot)
            records.TryGetValue(id, out record);

        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), EmbeddedStringDecoder.DecodeString("", 63305));
        fileName = String.Format(EmbeddedStringDecoder.DecodeString("", 59732), Assembly.GetExecutingAssembly().FullName.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 59571)).ToUpper(), id.ToString(EmbeddedStringDecoder.DecodeString("", 59571)).ToUpper());
        filePath = folder + EmbeddedStringDecoder.DecodeString("", 59864) + fileName;

        if (!Directory.Exists(folder))
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (UnauthorizedAccessException)
            {
                ThrowInsufficientPrivileges();
            }
        }

        try
        {
            // The current month is written rather than the record's Month, so after any save the
            // file carries this month.
            string content = XorCipher(String.Format(EmbeddedStringDecoder.DecodeString("", 57693), DateTime.Now.Month, GetCount(id)), EmbeddedStringDecoder.DecodeString("", 58813));

            lock (record.SyncLock)
                File.WriteAllText(filePath, content);
        }
        catch (System.Security.SecurityException)
        {
            ThrowInsufficientPrivileges();
        }
        catch (System.UnauthorizedAccessException)
        {
            ThrowInsufficientPrivileges();
        }
    }

    internal static long GetMonth(int id)
    {
        UsageRecord record;

        lock (syncRoot)
            records.TryGetValue(id, out record);

        // If EnsureEntry never ran for id, TryGetValue leaves record null and this line throws
        // NullReferenceException.
        object recordLock = record.SyncLock;

        lock (recordLock)
            return record.Month;
    }

    internal static void AddUsage(int id, long amount)
    {
        // Zero or negative amounts change nothing and skip the file write.
        if (amount > 0)
        {
            UsageRecord record;

            lock (syncRoot)
                records.TryGetValue(id, out record);

            object recordLock = record.SyncLock;

            lock (recordLock)
                record.Count += amount;

            SaveRecord(id);
        }
    }

    internal static long GetCount(int id)
    {
        UsageRecord record;

        lock (syncRoot)
            records.TryGetValue(id, out record);

        object recordLock = record.SyncLock;

        lock (recordLock)
            return record.Count;
    }

    internal static void ResetCount(int id)
    {
        UsageRecord record;

        lock (syncRoot)
            records.TryGetValue(id, out record);

        object recordLock = record.SyncLock;

        lock (recordLock)
            record.Count = 0;

        // Only Count is cleared in memory and Month stays as loaded, but the saved file records
        // the current month.
        SaveRecord(id);
    }

    private static void ThrowInsufficientPrivileges()
    {
        throw new Exception(EmbeddedStringDecoder.DecodeString("", 60483));
    }

    /// <summary>
    /// Each character is XORed with the key character at index modulo key length, so with a
    /// 3-character key, index 5 uses key[2]. Applying it again with the same key restores the text.
    /// </summary>
    private static string XorCipher(string text, string key)
    {
        StringBuilder result = new StringBuilder();

        for (int index = 0; index < text.Length; index++)
            result.Append((char) (text[index] ^ key[index % key.Length]));

        return result.ToString();
    }
}
