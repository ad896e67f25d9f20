/*
 * Holds usage and licensing state for a document. UpdateState resets the slot, limit and status
 * and asks UsageTracker to clear the slot's byte total when its stored count differs from the
 * current month. GetStatistics reports ElapsedSeconds as the limit and the unused remainder,
 * floored at zero. DocumentBase calls UpdateState on construction and on every Title or Author
 * change.
 */
using System;
using System.Diagnostics;
using System.Reflection;

internal class Settings {
	internal const int ShortIntervalMs = 120000;
	internal const int LongIntervalMs = 300000;
	internal const int ShortRetryMs = 120000;
	internal const int LongRetryMs = 300000;
	internal const string ProductName = "PDF Rendering SDK";

	private static long totalElapsed;

	private int usageSlot;
	private bool isEnabled = true;
	private bool isActive = true;

	internal bool IsReleaseBuild { get; set; }

	internal DateTime StartTime { get; set; }

	internal bool IsExpired { get; set; }

	internal bool IsFlagged { get; set; }

	internal LicenseStatus Status { get; set; }

	internal int ElapsedSeconds { get; set; }

	internal bool IsEnabled {
		get {
			return isEnabled;
		}

		set {
			isEnabled = value;
		}
	}

	internal bool IsActive {
		get {
			return isActive;
		}

		set {
			isActive = value;
		}
	}

	static Settings() {
	}

	internal Settings() {
	}

	internal string GetProductTag() {
		string suffix = EmbeddedStringDecoder.DecodeString("", 61255);
		return EmbeddedStringDecoder.DecodeString("", 63149) + GetAssemblyVersion() + EmbeddedStringDecoder.DecodeString("", 58172) + suffix;
	}

	private static string GetAssemblyVersion() {
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	/// <summary>
	/// Each call overwrites these with fixed values: slot 1, limit 50 and Unlicensed. Anything set
	/// on them earlier is lost after a Title or Author change.
	/// </summary>
	internal void UpdateState(string title, string author) {
		usageSlot = 1;
		ElapsedSeconds = 50;
		Status = LicenseStatus.Unlicensed;
		IsReleaseBuild = !Debugger.IsAttached;

		UsageTracker.EnsureEntry(usageSlot);
		// The stored count is compared with the month number, 1 to 12. A mismatch clears the
		// slot's bytes.
		if (UsageTracker.GetCount(usageSlot) != DateTime.Now.Month)
			UsageTracker.ResetBytes(usageSlot);

		if (Debugger.IsAttached)
			HandleDebugger();
	}

	internal void HandleDebugger() {
	}

	internal void AddElapsed(long elapsed) {
	}

	internal void Checkpoint(long elapsed = 0L) {
	}

	internal PackageInfo GetStatistics() {
		string name = EmbeddedStringDecoder.DecodeString("", 63281);
		string first = EmbeddedStringDecoder.DecodeString("", 61173);
		string second = EmbeddedStringDecoder.DecodeString("", 61666);
		string third = EmbeddedStringDecoder.DecodeString("", 58844);
		long limit = ElapsedSeconds;
		// With the limit of 50, 20 used bytes give 30 remaining, and 70 used bytes give 0.
		long remaining = Math.Max(0L, limit - UsageTracker.GetBytes(usageSlot));
		return new PackageInfo(name, first, second, third, limit, remaining);
	}

	internal enum LicenseStatus : int {
		Unlicensed = 0,
		Licensed = 1,
	}
}
