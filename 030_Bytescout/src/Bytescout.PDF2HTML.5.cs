/*
 * Tracks the SDK's license state and keeps a process-wide table of usage totals per key. Reading
 * LicenseChecker.IsValid runs CheckEnvironment on first use, and that check can throw on server
 * systems. RecordUsage passes amounts to UsageTracker only when the license is valid and a trial.
 * UsageTracker guards its dictionary with one static lock, and each entry's counters with the
 * entry's own lock, so a key must be registered before its totals are read or changed. The output
 * helpers write the same text to both the console and trace listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Bytescout.PDF2HTML;

internal class LicenseChecker
{
	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string licenseKey;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string updatesExpireOn;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string hardwareId;

	/// <summary>
	/// Set together with isValid at the end of CheckEnvironment; while it is false, every read of
	/// IsValid runs the check again, so a check that threw is retried on the next read.
	/// </summary>
	private bool isChecked;

	private bool isValid;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime lastChecked;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isLicensed;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isTrial;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LicenseKind licenseType;

	[CompilerGenerated]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int requestCount;

	private string usageKey;

	internal const string ProductName = "PDF to HTML SDK";

	internal const int DefaultTimeout = 120000;

	internal const int MaxTimeout = 300000;

	internal const int RetryDelay = 20000;

	internal const string RestrictedMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.example";

	/// <summary>
	/// Static, so every checker in the process shares it; CountUsage uses it as a once-only flag
	/// that moves from 0 to 1.
	/// </summary>
	private static long usageCounter;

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

	internal string UpdatesExpireOn
	{
		get
		{
			return updatesExpireOn;
		}
		set
		{
			updatesExpireOn = value;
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

	/// <summary>
	/// The first read can throw PDF2HTMLException from CheckEnvironment rather than return false.
	/// </summary>
	internal bool IsValid
	{
		get
		{
			if (!isChecked)
			{
				CheckEnvironment();
			}
			return isValid;
		}
	}

	internal DateTime LastChecked
	{
		get
		{
			return lastChecked;
		}
		set
		{
			lastChecked = value;
		}
	}

	internal bool IsLicensed
	{
		get
		{
			return isLicensed;
		}
		set
		{
			isLicensed = value;
		}
	}

	internal bool IsTrial
	{
		get
		{
			return isTrial;
		}
		set
		{
			isTrial = value;
		}
	}

	internal LicenseKind LicenseType
	{
		get
		{
			return licenseType;
		}
		set
		{
			licenseType = value;
		}
	}

	internal int RequestCount
	{
		get
		{
			return requestCount;
		}
		set
		{
			requestCount = value;
		}
	}

	internal enum LicenseKind
	{
		Standard,
		Limited
	}

	/// <summary>
	/// The native call writes into both StringBuilders, so each size argument must not exceed that
	/// builder's capacity.
	/// </summary>
	[DllImport("kernel32", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern bool GetVolumeInformation([In][MarshalAs(UnmanagedType.LPTStr)] string rootPathName, [Out][MarshalAs(UnmanagedType.LPTStr)] StringBuilder volumeNameBuffer, [In] int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out FileSystemFlags fileSystemFlags, [Out][MarshalAs(UnmanagedType.LPTStr)] StringBuilder fileSystemNameBuffer, [In] int fileSystemNameSize);

	/// <summary>
	/// Bit values that the volume query returns through its out parameter; several can be set at
	/// once and combined with bitwise OR.
	/// </summary>
	[Flags]
	private enum FileSystemFlags : uint
	{
		CaseSensitiveSearch = 0x1u,
		CasePreservedNames = 0x2u,
		UnicodeOnDisk = 0x4u,
		PersistentAcls = 0x8u,
		FileCompression = 0x10u,
		FileQuotas = 0x20u,
		SupportsSparseFiles = 0x40u,
		SupportsReparsePoints = 0x80u,
		VolumeIsCompressed = 0x8000u,
		SupportsObjectIds = 0x10000u,
		SupportsEncryption = 0x20000u,
		SupportsNamedStreams = 0x40000u,
		SupportsTransactions = 0x80000u,
		SequentialWriteOnce = 0x100000u,
		SupportsExtendedAttributes = 0x200000u
	}

	internal LicenseChecker()
	{
	}

	internal string BuildLicenseText()
	{
		string text = "";
		// Joins the executing assembly's four-part version string with the fixed text around it.
		return "" + GetVersion() + "" + text;
	}

	private static string GetVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	internal void CheckEnvironment()
	{
		// The query below runs only on a server system, and only when none of the variables
		// checked by IsBuildEnvironment is set.
		if (WindowsVersion.IsServerOs && !IsBuildEnvironment())
		{
			using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = new ManagementObjectSearcher("").Get().GetEnumerator())
			{
				// Only the first result is inspected; if the query returns nothing, the check
				// passes.
				if (managementObjectEnumerator.MoveNext())
				{
					ManagementBaseObject managementBaseObject = managementObjectEnumerator.Current;
					// The value is unboxed as uint, so the property must be a 32-bit unsigned
					// value; 2 passes, while 3 or more throws.
					if ((uint)managementBaseObject.Properties[""].Value > 2u)
					{
						throw new PDF2HTMLException(string.Format("", 2) + "" + GetVersion());
					}
				}
			}
		}
		// Reached only when nothing threw, so a failed check leaves isChecked false.
		isValid = true;
		isChecked = true;
	}

	internal static void LogInfo()
	{
		string text = "";
		Console.WriteLine(text);
		Trace.WriteLine(text);
	}

	internal static void LogDetail()
	{
		string text = "";
		Console.WriteLine(text);
		Trace.WriteLine(text);
	}

	internal void CountUsage()
	{
		// Only a call that finds the shared counter at 0 increments it and makes the call below;
		// once the counter is 1, later calls do nothing.
		if (Interlocked.Read(ref usageCounter) == 0L)
		{
			Interlocked.Increment(ref usageCounter);
			btq.aayh("");
		}
	}

	internal void RecordUsage(long amount)
	{
		// Reading IsValid may run the environment check first, and an exception from it propagates
		// out of RecordUsage.
		if (IsValid && IsTrial)
		{
			UsageTracker.Add(usageKey, amount);
		}
	}

	internal void Wait(long elapsed = 0L)
	{
		// The pause is fixed at 20000 ms, which is 20 seconds, the same as RetryDelay.
		int num = 20000;
		string text = "";
		Console.WriteLine(text);
		Trace.WriteLine(text);
		if (num <= 0)
		{
			return;
		}
		// Nothing else can signal this fresh, unsignaled event, so WaitOne blocks the calling
		// thread for the full timeout.
		using (AutoResetEvent autoResetEvent = new AutoResetEvent(false))
		{
			autoResetEvent.WaitOne(num);
		}
	}

	/// <summary>
	/// Limit and remainder come back as -1; only the DLL version and the hardware id reflect live
	/// state, and a null HardwareId is reported as an empty string.
	/// </summary>
	internal LicenseInfo GetLicenseInfo()
	{
		string licenseTypeText = "";
		string updatesText = "";
		string limitType = "";
		string limitTerm = "";
		long limit = -1L;
		long remainder = -1L;
		string key = "";
		return new LicenseInfo
		{
			LicenseType = licenseTypeText,
			UpdatesExpireOn = updatesText,
			LimitType = limitType,
			LimitTerm = limitTerm,
			Limit = limit,
			Remainder = remainder,
			LicenseKey = key,
			DLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
			HardwareID = HardwareId ?? ""
		};
	}

	private bool IsExempt()
	{
		return false;
	}

	private bool IsBuildEnvironment()
	{
		string[] array = new string[9]
		{
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			""
		};
		// Returns true as soon as any listed variable exists, whatever its value, even an empty
		// one; GetEnvironmentVariable returns null only for an unset variable.
		for (int num = 0; num < array.Length; num++)
		{
			string environmentVariable = array[num];
			if (Environment.GetEnvironmentVariable(environmentVariable) != null)
			{
				return true;
			}
		}
		return false;
	}
}
internal static class UsageTracker
{
	/// <summary>
	/// Each entry has its own lock, so changing one key's counters does not hold the global
	/// dictionary lock.
	/// </summary>
	private class UsageEntry
	{
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly object syncRoot = new object();

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long created = 0L;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long total = 0L;

		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}

		public long Created
		{
			get
			{
				return created;
			}
			set
			{
				created = value;
			}
		}

		public long Total
		{
			get
			{
				return total;
			}
			set
			{
				total = value;
			}
		}
	}

	private static readonly object entriesLock = new object();

	private static readonly Dictionary<string, UsageEntry> entries = new Dictionary<string, UsageEntry>();

	public static void Register(string key)
	{
		lock (entriesLock)
		{
			UsageEntry value;
			// Registering a key that already exists leaves its counters as they are.
			if (!entries.TryGetValue(key, out value))
			{
				value = new UsageEntry();
				entries.Add(key, value);
			}
		}
		// Called after the dictionary lock is released.
		OnRegistered(key);
	}

	private static void OnRegistered(string key)
	{
	}

	private static void OnChanged(string key)
	{
	}

	internal static long GetCreated(string key)
	{
		UsageEntry value = null;
		lock (entriesLock)
		{
			entries.TryGetValue(key, out value);
		}
		// The dictionary lock is released before the entry lock is taken, so the two locks are
		// never held together; for a key that was never registered, value is still null at this
		// point.
		lock (value.SyncRoot)
		{
			return value.Created;
		}
	}

	internal static void Add(string key, long amount)
	{
		// Zero and negative amounts are ignored, so a total only grows between resets: Add(k, 5)
		// followed by Add(k, -3) leaves 5.
		if (amount <= 0)
		{
			return;
		}
		UsageEntry value = null;
		lock (entriesLock)
		{
			entries.TryGetValue(key, out value);
		}
		lock (value.SyncRoot)
		{
			value.Total += amount;
		}
		OnChanged(key);
	}

	internal static long GetTotal(string key)
	{
		UsageEntry value = null;
		lock (entriesLock)
		{
			entries.TryGetValue(key, out value);
		}
		lock (value.SyncRoot)
		{
			return value.Total;
		}
	}

	internal static void Reset(string key)
	{
		UsageEntry value = null;
		lock (entriesLock)
		{
			entries.TryGetValue(key, out value);
		}
		lock (value.SyncRoot)
		{
			// Clears Total only; Created keeps its value.
			value.Total = 0L;
		}
		OnChanged(key);
	}

	private static void ThrowError()
	{
		throw new Exception(string.Format("", ""));
	}

	private static string Xor(string text, string key)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int num = 0;
		while (num < text.Length)
		{
			// Each character is XORed with the key character at the same index modulo the key
			// length, so a 5-character text with a 2-character key uses key indices 0, 1, 0, 1, 0.
			// Applying it twice with the same key gives back the input, and an empty key throws
			// DivideByZeroException.
			stringBuilder.Append((char)(text[num] ^ key[num % key.Length]));
			num++;
		}
		return stringBuilder.ToString();
	}
}
