/*
 * Tracks the state of a trial license and per-session usage time. The LicenseState constructor
 * writes a first-use day stamp to a file under the local application data folder on first run. On
 * later runs it reads the stamp back and sets an expiration 180 days after it, which
 * GetLicenseInfo reports with the remaining days. IsValid reruns Validate on every read unless
 * mSkipValidation is set, and RegisterUsage passes ticks to UsageCounters only when the license is
 * valid and CountUsage is on. UsageCounters keeps one counter entry per session key, and
 * RegisterKey must create that entry before the other counter methods use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ByteScout.TextRecognition;

internal partial class LicenseState
{
	internal enum LicenseKind
	{
		Trial = 0,
		Full = 1
	}

	internal const string ProductName = "Text Recognition SDK";

	/// <summary>
	/// 120000 ms is two minutes.
	/// </summary>
	internal const int ShortTimeoutMs = 120000;

	/// <summary>
	/// 300000 ms is five minutes.
	/// </summary>
	internal const int LongTimeoutMs = 300000;

	private string mRegistrationName;

	private string mRegistrationKey;

	private string mHardwareId;

	private bool mSkipValidation;

	private bool mIsValid;

	private DateTime mExpirationDate;

	/// <summary>
	/// A new state counts as trial until something sets it otherwise.
	/// </summary>
	private bool mIsTrial = true;

	private bool mIsRestricted;

	private bool mCountUsage;

	private LicenseKind mKind;

	private int mLimit;

	private string mSessionId;

	internal const string RestrictedEnvironmentMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.sdkvendor.example";

	internal string RegistrationName
	{
		get
		{
			return mRegistrationName;
		}
		set
		{
			mRegistrationName = value;
		}
	}

	internal string RegistrationKey
	{
		get
		{
			return mRegistrationKey;
		}
		set
		{
			mRegistrationKey = value;
		}
	}

	internal string HardwareId
	{
		get
		{
			return mHardwareId;
		}
		private set
		{
			mHardwareId = value;
		}
	}

	/// <summary>
	/// Reading this property can throw TextRecognizerException, because Validate runs on every read
	/// while mSkipValidation is false.
	/// </summary>
	internal bool IsValid
	{
		get
		{
			if (!mSkipValidation)
			{
				Validate();
			}
			return mIsValid;
		}
	}

	internal DateTime ExpirationDate
	{
		get
		{
			return mExpirationDate;
		}
		set
		{
			mExpirationDate = value;
		}
	}

	internal bool IsTrial
	{
		get
		{
			return mIsTrial;
		}
		set
		{
			mIsTrial = value;
		}
	}

	internal bool IsRestricted
	{
		get
		{
			return mIsRestricted;
		}
		set
		{
			mIsRestricted = value;
		}
	}

	internal bool CountUsage
	{
		get
		{
			return mCountUsage;
		}
		set
		{
			mCountUsage = value;
		}
	}

	internal LicenseKind Kind
	{
		get
		{
			return mKind;
		}
		set
		{
			mKind = value;
		}
	}

	internal int Limit
	{
		get
		{
			return mLimit;
		}
		set
		{
			mLimit = value;
		}
	}

	internal LicenseState()
	{
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), MessageCatalog.bcdp("ApplicationData", 62856));
		string path2 = Path.Combine(path, MessageCatalog.bcdp("install.key", 59721));
		// Any exception in this block is caught and discarded, including the
		// TextRecognizerException thrown here for a bad stamp, so construction never throws.
		try
		{
			if (File.Exists(path2))
			{
				string text = File.ReadAllText(path2);
				long num;
				// The file holds a DateTime.ToBinary value as text, so anything that does not
				// parse as a long counts as modified.
				if (long.TryParse(text, out num))
				{
					DateTime dateTime = DateTime.FromBinary(num);
					// The expiration is set before the range check, so it stays set even when the
					// check throws.
					ExpirationDate = dateTime.AddDays(180.0);
					TimeSpan timeSpan = DateTime.Today - dateTime;
					// For example, a stamp 200 days before today gives 200 > 180, and a stamp
					// dated after today gives a negative count. Both are treated as modified.
					if (timeSpan.Days > 180 || timeSpan.Days < 0)
					{
						throw new TextRecognizerException(MessageCatalog.bcdp("key value is modified", 59412));
					}
				}
				else
				{
					throw new TextRecognizerException(MessageCatalog.bcdp("key value is modified", 59412));
				}
			}
			else
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				// DateTime.Today is midnight of the current day, so the later subtraction counts
				// whole days from the start of the first-use day.
				long num2 = DateTime.Today.ToBinary();
				File.WriteAllText(path2, num2.ToString());
			}
		}
		catch
		{
		}
	}

	internal static string GetTrialMessage()
	{
		string text = MessageCatalog.bcdp("https://bytescout.io/trial_activation", 57487);
		return MessageCatalog.bcdp("Text Recognition SDK, ver. ", 62739) + GetVersion() + MessageCatalog.bcdp(". Trial version is limited to 180 days from first use. To purchase a full version or a commercial trial, visit our online store: ", 61701) + text;
	}

	private static string GetVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	internal void Validate()
	{
		// The name is lowercased before comparing, so any letter case of the listed name is
		// rejected. A null or empty name skips the check.
		if (!string.IsNullOrEmpty(RegistrationName) && RegistrationName.ToLower() == MessageCatalog.bcdp("abc123#", 60005))
		{
			throw new TextRecognizerException(MessageCatalog.bcdp("Invalid license key", 58674));
		}
		mIsValid = true;
		mSkipValidation = false;
	}

	internal void Initialize()
	{
	}

	/// <summary>
	/// mSessionId must already be registered with UsageCounters.RegisterKey, because AddTicks
	/// dereferences the entry it looks up.
	/// </summary>
	internal void RegisterUsage(long ticks)
	{
		if (IsValid)
		{
			if (CountUsage)
			{
				UsageCounters.AddTicks(mSessionId, ticks);
			}
		}
	}

	internal void Delay(long ticks = 0L)
	{
	}

	internal LicenseInfo GetLicenseInfo()
	{
		string licenseType = MessageCatalog.bcdp("trial", 62671);
		DateTime dateTime = ExpirationDate;
		string updatesExpireOn = dateTime.ToShortDateString();
		string limitType = MessageCatalog.bcdp("days", 57671);
		string limitTerm = MessageCatalog.bcdp("from first use", 60251);
		long num = 180L;
		// This counts whole days left, measured from now. An expiration 10.5 days away gives 10,
		// and a past date gives a negative number. If the constructor never set ExpirationDate, it
		// is still default(DateTime) and the result is a large negative value.
		long num2 = (ExpirationDate - DateTime.Now).Days;
		string licenseKey = MessageCatalog.bcdp("", 59211);
		string dLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		string text = HardwareId;
		if (text == null)
		{
			text = MessageCatalog.bcdp("N/A", 63380);
		}
		string hardwareID = text;
		return new LicenseInfo
		{
			LicenseType = licenseType,
			UpdatesExpireOn = updatesExpireOn,
			LimitType = limitType,
			LimitTerm = limitTerm,
			Limit = num,
			Remainder = num2,
			LicenseKey = licenseKey,
			DLLVersion = dLLVersion,
			HardwareID = hardwareID
		};
	}
}

internal static class UsageCounters
{
	/// <summary>
	/// Each session has its own lock, so updating one counter does not hold the global lock.
	/// </summary>
	private class CounterEntry
	{
		private readonly object mSyncRoot = new object();

		private long mBaseTicks;

		private long mAccumulatedTicks;

		public object SyncRoot
		{
			get
			{
				return mSyncRoot;
			}
		}

		public long BaseTicks
		{
			get
			{
				return mBaseTicks;
			}
			set
			{
				mBaseTicks = value;
			}
		}

		public long AccumulatedTicks
		{
			get
			{
				return mAccumulatedTicks;
			}
			set
			{
				mAccumulatedTicks = value;
			}
		}
	}

	private static readonly object sLock = new object();

	private static readonly Dictionary<string, CounterEntry> sEntries = new Dictionary<string, CounterEntry>();

	public static void RegisterKey(string sess)
	{
		CounterEntry entry = null;
		// Checking and adding under one lock keeps the step atomic. Registering the same key again
		// reuses the existing entry and keeps its totals.
		lock (sLock)
		{
			if (!sEntries.TryGetValue(sess, out entry))
			{
				entry = new CounterEntry();
				sEntries.Add(sess, entry);
			}
		}
		OnRegistered(sess);
	}

	private static void OnRegistered(string sess)
	{
	}

	private static void OnChanged(string sess)
	{
	}

	internal static long GetBaseTicks(string sess)
	{
		CounterEntry entry = null;
		object syncRoot;
		// The global lock covers only the lookup; the value is then read under the entry's own
		// lock. An unregistered key leaves entry null, so reading SyncRoot throws
		// NullReferenceException.
		lock (sLock)
		{
			sEntries.TryGetValue(sess, out entry);
			syncRoot = entry.SyncRoot;
		}
		lock (syncRoot)
		{
			return entry.BaseTicks;
		}
	}

	internal static void AddTicks(string sess, long ticks)
	{
		// Zero or negative ticks return early, so this method only ever raises the total.
		if (ticks <= 0L)
		{
			return;
		}
		CounterEntry entry = null;
		object syncRoot;
		lock (sLock)
		{
			sEntries.TryGetValue(sess, out entry);
			syncRoot = entry.SyncRoot;
		}
		lock (syncRoot)
		{
			entry.AccumulatedTicks += ticks;
		}
		OnChanged(sess);
	}

	internal static long GetAccumulatedTicks(string sess)
	{
		CounterEntry entry = null;
		object syncRoot;
		lock (sLock)
		{
			sEntries.TryGetValue(sess, out entry);
			syncRoot = entry.SyncRoot;
		}
		lock (syncRoot)
		{
			return entry.AccumulatedTicks;
		}
	}

	/// <summary>
	/// Only AccumulatedTicks is cleared; BaseTicks keeps its value.
	/// </summary>
	internal static void ResetTicks(string sess)
	{
		CounterEntry entry = null;
		object syncRoot;
		lock (sLock)
		{
			sEntries.TryGetValue(sess, out entry);
			syncRoot = entry.SyncRoot;
		}
		lock (syncRoot)
		{
			entry.AccumulatedTicks = 0L;
		}
		OnChanged(sess);
	}
}
