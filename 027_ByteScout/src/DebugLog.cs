/*
 * Writes timestamped text lines to one log file once logging is switched on. Initialize picks the
 * file path, creates its folder and writes a header of build, assembly and process-bitness
 * details. AppendLog adds a line and ResetLog replaces the whole file with one line. Both do
 * nothing until Initialize has run, share SyncLock for file access and swallow any file error.
 */
using System;
using System.IO;
using System.Reflection;


// ReSharper disable InconsistentNaming
internal static class DebugLog
// ReSharper restore InconsistentNaming
{

	#region Private

	private static Boolean initialized = false;

	private static Object SyncLock = new Object();

	private static String logPath = null;

	#endregion // Private



	public static void Initialize(String path = null)
	{
		if (initialized)
			return;

		// Set before the lock is taken, so any later call returns at once, and the header lines
		// below pass AppendLog's own check.
		initialized = true;

		lock (SyncLock)
		{
			// A null path falls back to the built-in default.
			logPath = path ?? EmbeddedStringDecoder.DecodeString("", 62609);

			try
			{
				var directory = Path.GetDirectoryName(logPath);
				// Path.GetDirectoryName returns null for a root path, so no folder is created in
				// that case.
				if (directory != null)
					Directory.CreateDirectory(directory);
			}
			catch
			{
			}
		}

		AppendLog(EmbeddedStringDecoder.DecodeString("", 60987));
		AppendLog(EmbeddedStringDecoder.DecodeString("", 60023) + BuildInfo.bgwh);
		AppendLog(String.Format(EmbeddedStringDecoder.DecodeString("", 59783), BuildInfo.bgwe));

		var assembly = Assembly.GetExecutingAssembly();

		var descriptions = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
		if (descriptions.Length > 0)
			AppendLog(EmbeddedStringDecoder.DecodeString("", 62882) + ((AssemblyDescriptionAttribute)descriptions[0]).Description);

		AppendLog(String.Format(EmbeddedStringDecoder.DecodeString("", 62206), assembly.GetName()));

		var versions = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
		if (versions.Length > 0)
			AppendLog(EmbeddedStringDecoder.DecodeString("", 58539) + ((AssemblyInformationalVersionAttribute)versions[0]).InformationalVersion);

		// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
		AppendLog(EmbeddedStringDecoder.DecodeString("", 59205) + (IntPtr.Size == 4 ? EmbeddedStringDecoder.DecodeString("", 57554) : EmbeddedStringDecoder.DecodeString("", 59627)));
	}



	internal static void AppendLog(String format, params Object[] args)
	{
		if (!initialized)
			return;

		var now = DateTime.Now;

		// The message always goes through String.Format, so a literal brace must be written as {{
		// or }} even when no args are passed, or String.Format throws.
		var line = now.ToLongTimeString() + EmbeddedStringDecoder.DecodeString("", 60226) + String.Format(format, args) + EmbeddedStringDecoder.DecodeString("", 61609);

		lock (SyncLock)
			try
			{
				File.AppendAllText(logPath, line);
			}
			catch
			{
			}
	}



	internal static void ResetLog(String format, params Object[] args)
	{
		if (!initialized)
			return;

		var now = DateTime.Now;

		var line = now.ToLongTimeString() + EmbeddedStringDecoder.DecodeString("", 62404) + String.Format(format, args) + EmbeddedStringDecoder.DecodeString("", 59269);

		lock (SyncLock)
			try
			{
				// WriteAllText drops everything logged so far and leaves only this line.
				File.WriteAllText(logPath, line);
			}
			catch
			{
			}
	}

}
