/*
 * Writes timestamped debug lines to one log file once EnableLogging has run; until then both
 * writers return at once. EnableLogging picks the path, creates its folder, then records build and
 * assembly details. The shared lock serializes file access, and file errors are swallowed.
 */
using System;
using System.IO;
using System.Reflection;

namespace Bytescout.PDF
{
	/// <summary>
	/// Debug logger class which writes debug messages to a log file.
	/// </summary>
	public static class Logger
	{
		static bool enabled = false;
		static readonly object locker = new object();
		static string fnLog = null;

		/// <summary>
		/// Enables logging debug messages to a file.
		/// If logFile is null, "&lt;temp&gt;\SDKexceptionRefl.txt" will be used;
		/// otherwise, use specified file.
		/// </summary>
		public static void EnableLogging(string logFile = null)
		{
			// Only the first call takes effect; later calls keep its path.
			if (enabled) return;

			enabled = true;

			lock (locker)
			{
				fnLog = logFile ?? Path.Combine(Path.GetTempPath(), "SDKexceptionRefl.txt");
				try
				{
					var dir = Path.GetDirectoryName(fnLog);
					if (dir != null) Directory.CreateDirectory(dir);
				}
				catch
				{
				}
			}

			AppendLog("PDF NET SDK version ");
			AppendLog("Build: " + PlatformInfo.VersionString);
			AppendLog(string.Format("File version: {0}", PlatformInfo.IsDesktopWindows));

			var assembly = Assembly.GetExecutingAssembly();
			var att = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
			if (att.Length > 0) AppendLog("Description: " + ((AssemblyDescriptionAttribute)att[0]).Description);
			AppendLog(string.Format("Name: {0}", assembly.GetName()));
			att = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
			if (att.Length > 0)
				AppendLog("Version: " + ((AssemblyInformationalVersionAttribute)att[0]).InformationalVersion);

			// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, giving x86 or x64.
			AppendLog("x" + (IntPtr.Size == 4 ? "86" : "64"));
		}

		internal static void AppendLog(string msg, params object[] p)
		{
			if (!enabled) return;

			// msg is a composite format string, so literal braces must be doubled even when p is
			// empty.
			var log = DateTime.Now.ToLongTimeString() + "\t" + string.Format(msg, p) + Environment.NewLine;
			lock (locker) {
				try {
					File.AppendAllText(fnLog, log);
				} catch {
				} 
			}
		}

		internal static void WriteLog(string msg, params object[] p)
		{
			if (!enabled)
				return;

			var log = DateTime.Now.ToLongTimeString() + ": " + string.Format(msg, p) + Environment.NewLine + Environment.NewLine;

			lock (locker) {
				try {
					// Unlike AppendLog, this replaces the whole file, so earlier lines are lost,
					// and the entry ends with a blank line.
					File.WriteAllText(fnLog, log);
				} catch {
				} 
			}
		}
	}
}
