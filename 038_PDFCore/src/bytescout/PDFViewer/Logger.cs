/*
 * Writes timestamped entries to one log file shared across the process, but only after
 * EnableLogging has switched logging on; until then AppendLog and WriteLog return at once.
 * EnableLogging fixes the file path, tries to create its directory, and writes a header with
 * version, build, description and process bitness. A shared lock serializes file writes, and any
 * I/O error is silently dropped.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Bytescout.PDFViewer
{
	public static class Logger
	{
		private static bool _enabled = false;
		private static readonly object _lock = new object();
		private static string _logFile = null;

		/// <summary>
		/// Only the first call takes effect, so its path wins; a null path selects a relative
		/// default file name.
		/// </summary>
		public static void EnableLogging(string logFile = null)
		{
			if (_enabled)
				return;

			lock (_lock)
			{
				_enabled = true;
				_logFile = logFile ?? "bytescout.log";
				try
				{
					// A failure to create the directory is ignored; later writes also ignore their
					// own errors.
					var dirParh = Path.GetDirectoryName(_logFile);
					if (dirParh != null)
						Directory.CreateDirectory(dirParh);
				}
				catch
				{
				}


			}


			AppendLog("Bytescout PDF Framework C# log file");

			AppendLog("Component version " + ComponentUtil.AssemblyFileVersion);
			AppendLog(string.Format(Messages.Get("", 59565), ComponentUtil.BuildInfo));


			var asm = Assembly.GetExecutingAssembly();
			var attrs = asm.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
			if (attrs.Length > 0)
			{
				AppendLog("Description: " + ((AssemblyDescriptionAttribute)attrs[0]).Description);
			}

			AppendLog(string.Format("Assembly {0}", asm.GetName()));

			attrs = asm.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
			if (attrs.Length > 0)
			{
				AppendLog("InformationalVersion: " + ((AssemblyInformationalVersionAttribute)attrs[0]).InformationalVersion);
			}
			
			// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
			AppendLog("Platform " + (IntPtr.Size == 4 ? "x32" : "x64"));



		}



		internal static void AppendLog(string text, params object[] args)
		{
			if (!_enabled)
				return;
			var now = DateTime.Now;

			// The text is a format string filled from args, so "Page {0}" with 3 gives "Page 3";
			// the milliseconds are not zero-padded.
			var textForLog =now.ToLongTimeString() + "." + now.Millisecond + " " + string.Format(text, args) + Environment.NewLine;
			lock (_lock)
			{

			
				try
				{
					File.AppendAllText(_logFile, textForLog);
				}
				catch
				{
				}
			}
			

		}

		internal static void WriteLog(string text, params object[] args)
		{
			if (!_enabled)
				return;
			var now = DateTime.Now;


			// Unlike AppendLog, the entry ends with a space instead of a newline, so the next
			// entry continues on the same line.
			var textForLog = now.ToLongTimeString() + "." + now.Millisecond + " " + string.Format(text, args) + " ";
			lock (_lock)
			{

			
				try
				{
					File.AppendAllText(_logFile, textForLog);
				}
				catch
				{
				}
			}
			
		}
	}
}
